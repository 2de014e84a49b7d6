/*
 * Runs a map editor as a small state machine in which each state number is also the ID of the UI
 * window shown for it: 1 asks for database settings, 2 lists the stored maps, 3 creates a map, and
 * 4 edits the selected map. MapEditor registers those windows, switches between them through
 * SwitchState, and in state 4 tracks the cell under the mouse and forwards input and rendering to
 * the grid and jump table editors. The window classes call SwitchState to move forward or back.
 * They share state through static fields such as Adapter, X, Z and EditWindow's edit indexes.
 * Entering state 4 spawns a role with joysticks, and leaving it tears that setup down again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UT_Utility;
using CyneTra;
using UT_Tool;
using UT_Database;
using UT_MapEditor;
using UT_UI;
using UT_Table;
using UT_Config;

/// <summary>
/// Application entry that owns the editor's global state; the engine-facing hooks below drive it
/// each frame, and the window classes read and write its static members.
/// </summary>
public class MapEditor : AppBase
{

    /// <summary>
    /// Current state, which is also the ID of the window on screen; SwitchState alone changes it.
    /// </summary>
    public static int State { get; private set; }               //状态
    /// <summary>
    /// Map cell column under the mouse, recomputed every update while in state 4 and shown by
    /// EditWindow.
    /// </summary>
    public static int X { get; private set; }                //鼠标位于地图X轴
    public static int Z { get; private set; }                //鼠标位于地图Z轴
    /// <summary>
    /// Created by ReadyWindow from the entered connection settings and handed to the table editors.
    /// </summary>
    public static IAdapter Adapter;                              //数据库适配器
    public static Material LineMaterial;                         //编辑器界面的线条材质
    /// <summary>
    /// Set only by the non-Lua branch of Login; EditWindow tests it to decide whether the camera
    /// window 9527 can be toggled.
    /// </summary>
    public static BradeMex.Joystick m_jMove = null;              // 摇杆--移动
    public static BradeMex.Joystick m_jFire = null;              // 摇杆--开火
    /// <summary>
    /// Parent object for the joystick widgets; created at the end of OnInitInstance, which runs
    /// before any state-4 login can happen.
    /// </summary>
    public static Window mainWindow;  // 主场景

    public MapEditor()
    {
        

    }

    /// <summary>
    /// Moves to a new state and returns it. Entering 4 runs Login and leaving 4 runs Logout before
    /// the windows swap, so the role and joysticks exist only while the edit window is up. Because
    /// window IDs equal state numbers, hiding window State and showing window state is all the UI
    /// switch needs.
    /// </summary>
    public static int SwitchState(int state)
    {
        if (4 == state)
        {
            GetInstance<MapEditor>().Login();
            

        }
        else
        {
            if (4 == State)
            {// 当前状态为游戏场景状态，要逆向登陆
                GetInstance<MapEditor>().Logout();
            }
        }

        // Must run before State is overwritten, otherwise the previous window would stay visible.
        UIWindow.Hide(State);
        UIWindow.Show(state);
        State = state;
        return State;
    }

    /// <summary>
    /// Sets up the in-game view for editing. With Lua it only registers the camera debug window.
    /// Otherwise it builds the move and fire joysticks, spawns role 1987 asynchronously, attaches
    /// controllers to it, and registers the camera debug window with the move joystick.
    /// </summary>
    public void Login()
    {// 登陆

        if (true == useLua)
        {
            UT_UI.UIWindow.RegisterWindow<BradeMex.ThirdPersionWindow>(9527, "相机调试器", 500, 320, m_jMove);
        }
        else
        {

            // 摇杆--移动
            m_jMove = BradeMex.Joystick.Register(mainWindow.gameObject, "Joystick/JMove", 150, 0.2f, 0.8f, true, false,
                (pressKey) =>
                {// WASD按键设置方向
                    // Keyboard fallback: the WASD/arrow axes are fed to the joystick through the
                    // supplied callback, so the move stick also works without touch input.
                    float h = Input.GetAxis("Horizontal");
                    float v = Input.GetAxis("Vertical");
                    pressKey(h, v);
                },
                (halo, position, touched) =>
                {// 方向键摇杆图标改变外观
                    if (true == touched)
                    {
                        RectTransform joystick = halo.GetComponent<RectTransform>();
                        // Only the direction matters for the halo, so the offset is normalized
                        // before taking its angle; for example an offset of (0, 5) gives Atan2(1,
                        // 0) = 90 degrees of rotation about Z.
                        position.Normalize();
                        Vector3 rotation = new Vector3(0, 0, Mathf.Atan2(position.y, position.x) * Mathf.Rad2Deg);
                        joystick.transform.localRotation = Quaternion.Euler(rotation);
                    }
                });

            // 摇杆--开火
            m_jFire = BradeMex.Joystick.Register(mainWindow.gameObject, "Joystick/JFire", 150, 0.2f, 0.8f, true, true,
                null,
                (halo, position, touched) =>
               {// 方向键摇杆图标改变外观
                   // Unlike the move stick, the fire halo follows the finger: its anchored
                   // position is set to the raw offset rather than rotated.
                   RectTransform joystick = halo.GetComponent<RectTransform>();
                   joystick.anchoredPosition = position;
               });


            // Role 1987 is the same ID that Logout destroys; the setup inside the callback runs
            // only once the async creation has finished.
            Role.CreateAsync<Role>(1987, 2, 4, 5, 6, 0, (target, args) =>
            {
                target[PT.MoveSpeed] = 5;
                // 先播放待机动作,移动状态才有正在播放的动作
                target.Play(PlayID.Idle, true);
                // The tuning numbers are passed straight to the controller factories; their
                // meaning lives in those types.
                var movectrl = BradeMex.MoveController.Create(m_jFire, false, 100, 20, -35, 130, 120, 200, 7.8f, 1f, 9f, 1.29f);
                var firectrl = BradeMex.FireController.Create(m_jMove, 10);
                movectrl.AttachRole(m_jMove, target);
                firectrl.AttachRole(m_jFire, target);
                // 移动到真正的坐标
                target.MoveTo(26, 17);

            });


            UT_UI.UIWindow.RegisterWindow<BradeMex.ThirdPersionWindow>(9527, "相机调试器", 500, 320, m_jMove);
        }

    }

    /// <summary>
    /// Undoes Login when the edit state is left: removes the move joystick by its name and destroys
    /// role 1987.
    /// </summary>
    public void Logout()
    {// 登出
        BradeMex.Joystick.Unregister("JMove");
        CyneTra.Role.Destroy(1987);
    }

    /// <summary>
    /// Loads the line material, registers windows 1 to 4 with their titles and sizes, and opens
    /// state 1 so the database window is the first screen. The EditWindow reference is kept for the
    /// F8 toggle in OnUpdate.
    /// </summary>
    protected override void OnInitInstance(bool isUpdate)
    {
        LineMaterial = Resources.Load<Material>("EditorLine");
        UIWindow.RegisterWindow<ReadyWindow>(1, "选择数据库", 300, 200);
        UIWindow.RegisterWindow<LoginWindow>(2, "登陆地图", 570, 300);
        UIWindow.RegisterWindow<CreateWindow>(3, "创建地图", 200, 180);
        mEditorWindow = UIWindow.RegisterWindow<EditWindow>(4, "编辑地图", 640, 480);
        SwitchState(1);
        base.OnInitInstance(isUpdate);


        mainWindow = CyneTra.Window.Create<CyneTra.Window>("InGameSyncWindow", true, Agent.windows.gameObject);

    }

    /// <summary>
    /// Picks the config source: the Lua path loads only the asset table, while the XML path loads
    /// the asset, scene, grid, jump, transfer-point, motion and profession tables.
    /// </summary>
    protected override void OnLoad()                                               //load数据
    {

        if (useLua)
        {
            Data.Load<UT_Data.DAsset, UT_Config.LuaConfig>();
        }
        else
        {
            // 可以从*.xml加载配置数据
            Data.Load<UT_Data.DAsset, UT_Config.XmlConfig>();
            Data.Load<UT_Data.DScene, UT_Config.XmlConfig>();
            Data.Load<UT_Data.DGrid, UT_Config.XmlConfig>();
            Data.Load<UT_Data.DJump, UT_Config.XmlConfig>();
            Data.Load<UT_Data.DTranspoint, UT_Config.XmlConfig>();
            Data.Load<UT_Data.DMotion, UT_Config.XmlConfig>();
            Data.Load<UT_Data.DProfession, UT_Config.XmlConfig>();
        }

    }

    EditWindow mEditorWindow;                       //编辑器窗口

    /// <summary>
    /// Besides the base update, it converts the mouse position to a map cell in state 4 and polls
    /// the editor hotkeys, which are checked in every state.
    /// </summary>
    protected override void OnUpdate(float deltaTime)                               
    {
        base.OnUpdate(deltaTime);

        if (MapEditor.State == 4)
        {
            if (Camera.main != null)
            {// 获得鼠标在地图中的位置
                Vector3 point;
                // Prefers a hit on the "ground" layer within 1500 units. If the ray misses, it
                // falls back to Helper.Intersection with the ray and the world origin plus the up
                // axis.
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                int layer = LayerMask.NameToLayer("ground");
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, 1500, 1 << layer))
                {
                    point = hit.point;
                }
                else
                {
                    point = UT_Utility.Helper.Intersection(ray.origin, ray.direction, Vector3.zero, Vector3.up);
                }

                // 坐标是cell中心点
                X = (int)point.x;
                Z = (int)point.z;
                if (point.x - X > 0.5)
                {
                    X++;
                }
                if (point.z - Z > 0.5)
                {
                    Z++;
                }
            }
        }



        // Q, E and F6 set the grid edit mode to 0, 1 and 2, the same values as BlockEditorState
        // Set, Clean and Apply. EditWindow.OnRender notices the change and runs the apply or
        // unapply step.
        if (Input.GetKeyDown(KeyCode.Q))
        {
            EditWindow.GridEditIndex = 0;
        }
        if (Input.GetKeyDown(KeyCode.E))
        {
            EditWindow.GridEditIndex = 1;
        }
        if (Input.GetKeyDown(KeyCode.F6))
        {
            EditWindow.GridEditIndex = 2;
        }

        // F8 toggles the edit window without changing State.
        if (Input.GetKeyDown(KeyCode.F8))
        {
            if (mEditorWindow.isShow == true)
            {
                mEditorWindow.Hide();
            }
            else
            {
                mEditorWindow.Show();

            }
        }

        // The brackets step the selection area by one without bounds. The slider in EditWindow
        // pulls the value back into 1 to 10 the next time it is drawn.
        if (Input.GetKeyDown(KeyCode.RightBracket))
        {
            ++EditWindow.SelectArea;
        }
        if (Input.GetKeyDown(KeyCode.LeftBracket))
        {
            --EditWindow.SelectArea;
        }
    }

    /// <summary>
    /// In state 4, editor input is forwarded only when UIWindow.HitTest returns null, so clicks
    /// handled by a window are not also treated as map edits.
    /// </summary>
    protected override void OnLateUpdate(float deltaTime)
    {
        base.OnLateUpdate(deltaTime);


        switch (State)
        {
            case 4:
            {
                if (UIWindow.HitTest() == null)
                {
                    TableEditor<TGrid>.DispathWindowEvent();
                    TableEditor<TJump>.DispathWindowEvent();
                }
                break;
            }
        }
    }

    /// <summary>
    /// Unregisters the four state windows before the base shutdown.
    /// </summary>
    protected override void OnExitInstance()                        //退出实例时执行
    {
        UIWindow.UnregisterWindow(1);
        UIWindow.UnregisterWindow(2);
        UIWindow.UnregisterWindow(3);
        UIWindow.UnregisterWindow(4);
        base.OnExitInstance();
    }

    /// <summary>
    /// Engine callback after the camera renders; in state 4 both table editors draw their map
    /// overlays.
    /// </summary>
    void OnRenderObject()
    {

        switch (State)
        {
            case 4:
            {
                TableEditor<TGrid>.Render();
                TableEditor<TJump>.Render();
                break;
            }
        }
    }
}

namespace UT_Tool
{


    /// <summary>
    /// 欢迎页面窗口,用户在此选择数据库
    /// </summary>
    public class ReadyWindow : UIWindow
    {
        /// <summary>
        /// Five label/value rows prefilled with connection defaults. The second column is
        /// overwritten each frame by the text fields, so edits persist between frames.
        /// </summary>
        string[,] m_AdapterData =           // 数据库配置信息,方便快速开发
        {
            {"远程数据库地址","10.0.3.190"},
            {"远程数据库端口","3306"},
            {"远程数据库名称","moba_map_editor"},
            {"远程数据库用户","root"},
            {"远程数据库密码","YOUR_DB_PASSWORD"},
        };

        /// <summary>
        /// Draws one editable row per setting, then on the login button builds the adapter, opens
        /// it once to load the grid and jump editors, closes it, and moves to state 2.
        /// </summary>
        protected override void OnRender(int nID)
        {
            // Length of a two-column array counts every cell, so halving it gives the row count, 5
            // here.
            int len = m_AdapterData.Length / 2;
            for (int i = 0; i < len; i++)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label(m_AdapterData[i, 0], GUILayout.Width(100));     // 显示配置内容
                m_AdapterData[i, 1] = GUILayout.TextField(m_AdapterData[i, 1]);
                GUILayout.EndHorizontal();
            }

            // 如果点击按钮,那么选择数据库适配器
            if (GUILayout.Button("登陆"))
            {
                // Any failure here, including uint parsing of the port, is reported as a port
                // format error, and the method returns without opening anything.
                try
                {
                    uint port = uint.Parse(m_AdapterData[1, 1]);
                    MapEditor.Adapter = new MySqlAdapter(
                        m_AdapterData[0, 1],
                        port,
                        m_AdapterData[2, 1],
                        m_AdapterData[3, 1],
                        m_AdapterData[4, 1]);
                }
                catch (System.Exception e)
                {
                    MessageBox.Show("端口格式错误:<color=#ff2222>{0}</color>", e.Message);
                    return;
                }

                try
                {
                    // If Open returns false, nothing is shown and the window stays in state 1.
                    if (true == MapEditor.Adapter.Open())
                    {
                        // Tables must be registered before the editors are created from the
                        // adapter; the connection is closed right after both editors are built.
                        Table.Register();
                        TableEditor<TGrid>.CreateEditor<MapGridEditor>(MapEditor.Adapter);
                        TableEditor<TJump>.CreateEditor<MapJumpEditor>(MapEditor.Adapter);
                        MapEditor.Adapter.Close();


                        // 进入下一个界面
                        MapEditor.SwitchState(2);                       // 最先进入登陆成功,所以是状态为2

                    }
                }
                catch (System.Exception e)
                {
                    MessageBox.Show("打开数据库异常:<color=#ff2222>{0}</color>", e.Message);
                }

            }
        }
    }

    /// <summary>
    /// 登陆窗口,用户在此选择的地图登陆
    /// </summary>
    public class LoginWindow : UIWindow
    {
        /// <summary>
        /// Lists every map row from the grid editor with delete and login buttons, plus buttons to
        /// create a map or go back. Nothing is drawn until ReadyWindow has created the grid editor.
        /// </summary>
        protected override void OnRender(int nID)
        {
            if (null == TableEditor<TGrid>.Instance)
            {
                return;
            }

            // The text fields only display values; their return values are dropped, so typing here
            // changes nothing.
            foreach (var mapGrid in TableEditor<TGrid>.Instance.DataList)
            {
                GUILayout.BeginHorizontal();
                // 显示地图名称
                GUILayout.Label("名称", GUILayout.Width(30));
                GUILayout.TextField(mapGrid.name, GUILayout.Width(100));

                // 显示地图标识
                GUILayout.Label("标识", GUILayout.Width(30));
                GUILayout.TextField(mapGrid.id.ToString(), GUILayout.Width(60));
                // 显示地图宽度
                GUILayout.Label("宽度", GUILayout.Width(30));
                GUILayout.TextField(mapGrid.width.ToString(), GUILayout.Width(60));
                // 显示地图高度
                GUILayout.Label("高度", GUILayout.Width(30));
                GUILayout.TextField(mapGrid.height.ToString(), GUILayout.Width(60));

                // 如果点击按钮,那么删除该地图
                if (GUILayout.Button("删除", GUILayout.Width(50)))
                {
                    // Deletion runs only in the confirm callback of the message box, and the
                    // cancel callback does nothing.
                    MessageBox.Show(
                        () => { TableEditor<TGrid>.Instance.DeleteData(mapGrid); },
                        () => { return; },
                        "删除地图[{0}]数据", mapGrid.name);
                    // The loop stops after the dialog is opened, so no further rows are drawn in
                    // this pass.
                    break;
                }

                // 如果点击按钮,那么登陆该地图
                if (GUILayout.Button("登陆"))
                {
                    // The map must be selected before switching, because entering state 4 triggers
                    // Login and EditWindow reads the selected data.
                    TableEditor<TGrid>.Instance.SelectData(mapGrid.id);
                    MapEditor.SwitchState(4);
                }

                GUILayout.EndHorizontal();
            }

            GUILayout.BeginHorizontal();
            // 按钮进入创建界面
            if (GUILayout.Button("新建"))
            {
                MapEditor.SwitchState(3);
            }
            // 按钮退出登陆界面
            if (GUILayout.Button("返回"))
            {
                MapEditor.SwitchState(1);
            }
            GUILayout.EndHorizontal();
        }
    }

    /// <summary>
    /// 创建窗口,用户在此创建地图
    /// </summary>
    public class CreateWindow : UIWindow
    {
        /// <summary>
        /// Defaults for a new map: ID, name, width and height, each edited in place like
        /// ReadyWindow's rows.
        /// </summary>
        string[,] m_MapData = new string[,] {
            { "标识", "9527" },
            { "名称", "新建地图" },
            { "宽度", "256"},
            { "高度", "256"},
        };

        /// <summary>
        /// Validates the four inputs and asks the grid editor to add the map. On success the new
        /// map is selected and edited; on failure the duplicate is reported.
        /// </summary>
        protected override void OnRender(int nID)
        {
            if (null == TableEditor<TGrid>.Instance)
            {
                return;
            }
            int dim = m_MapData.Length / 2;
            for (int i = 0; i < dim; i++)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label(m_MapData[i, 0], GUILayout.Width(30));
                m_MapData[i, 1] = GUILayout.TextField(m_MapData[i, 1]);
                GUILayout.EndHorizontal();
            }

            // 如果点击按钮,那么创建该地图
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("创建"))
            {
                int mapID;
                // Each numeric field is parsed on its own, so the message names the first bad
                // field, and the method returns before anything is added.
                try
                {
                    mapID = int.Parse(m_MapData[0, 1]);
                }
                catch
                {
                    MessageBox.Show("请输入合法地图ID");
                    return;
                }

                string mapName = m_MapData[1, 1];

                int mapWidth;

                try
                {
                    mapWidth = int.Parse(m_MapData[2, 1]);
                }
                catch
                {
                    MessageBox.Show("请输入合法地图宽度");
                    return;
                }
                int mapHeight;
                try
                {
                    mapHeight = int.Parse(m_MapData[3, 1]);
                }
                catch
                {
                    MessageBox.Show("请输入合法地图高度");
                    return;
                }

                // 创建大地图
                if (true == TableEditor<TGrid>.Instance.AddData(mapID, mapName, mapWidth, mapHeight))
                {
                    // 选择该地图进入编辑界面
                    TableEditor<TGrid>.Instance.SelectData(mapID);
                    MapEditor.SwitchState(4);
                }
                else
                {
                    MessageBox.Show("数据库中已存在<color=#ff2222>【{0}】</color>", mapName);
                }
            }
            // 按钮退出该界面
            if (GUILayout.Button("返回"))
            {
                MapEditor.SwitchState(2);
            }
            GUILayout.EndHorizontal();
        }
    }

    /// <summary>
    /// 编辑窗口,用户在此编辑地图
    /// </summary>
    public class EditWindow : UIWindow
    {
        /// <summary>
        /// Numeric values match the order of m_editList and the Q/E/F6 hotkeys, so GridEditIndex
        /// can be compared with these members directly.
        /// </summary>
        public enum BlockEditorState            // 阻挡编辑器状态
        {
            Set = 0,                      // 设置
            Clean,                        // 清除
            Apply                       // 应用
        }

        /// <summary>
        /// Toolbar tabs: blocking points, jump points, transfer points and characters. Only the
        /// first two have content below.
        /// </summary>
        static string[] m_editorList = {
        "<color=#ee22ee>阻挡点</color>",
        "<color=#ee22ee>跳点</color>" ,
        "<color=#ee22ee>传送点</color>",
        "<color=#ee22ee>人物</color>",

    };
        static string[] m_editList = {
        "设置(Q)", //Set
        "清除(E)", //Clean
        "应用(F6)" //Apply
      };
        /// <summary>
        /// These statics are shared with MapEditor.OnUpdate, which changes GridEditIndex and
        /// SelectArea from hotkeys.
        /// </summary>
        public static int SelectEditor = 0;     // 选中编辑器
        public static int GridEditIndex = 0;        //阻挡点编辑器
        public static int JumpEditIndex = 0;        // 跳点编辑器
        public static int SelectArea = 3;     // 选择区域
        public static int DisplayArea = 100;      // 显示区域
        public static bool ShowIsland = false;        //显示孤岛


        //摇杆的相机调整功能
        bool m_isShowJoystick = false;
        /// <summary>
        /// Last mode acted on; comparing it with the radio result detects a change made by click or
        /// hotkey.
        /// </summary>
        int m_lastEditIndex = 0;                // 上次处理的阻挡点编辑状态
        public static bool EditState = false;

        /// <summary>
        /// Draws the editing panel for the selected map: the joystick toggle, the cursor cell and
        /// its height and islet values, the area sliders, then a collapsible section whose tab
        /// picks the grid or jump editor, and finally a back button.
        /// </summary>
        protected override void OnRender(int nID)
        {
            if (null == TableEditor<TGrid>.Instance)
            {
                return;
            }

            TGrid mapGrid = TableEditor<TGrid>.Instance.EditData;
            MapGridEditor e = TableEditor<TGrid>.Instance as MapGridEditor;
            string label = string.Format("<color=#{0}>摇杆控制器</color>", m_isShowJoystick ? "22ff22" : "ff2222");
            // The camera debug window 9527 is shown or hidden only when the move joystick exists.
            m_isShowJoystick = GUILayout.Toggle(m_isShowJoystick, label, GUILayout.Width(80));
            if (MapEditor.m_jMove != null)
            {
                if (true == m_isShowJoystick)
                {
                    UIWindow.Show(9527);
                }
                else
                {
                    UIWindow.Hide(9527);
                }
            }

            // 鼠标当前位置.

            float width = (m_rcWindow.width - 110) * 0.5f;
            GUILayout.BeginHorizontal();
            GUILayout.Label("X坐标", GUILayout.Width(35));
            GUILayout.TextField(MapEditor.X.ToString(), GUILayout.Width(width));
            GUILayout.Label("Z坐标", GUILayout.Width(35));
            GUILayout.TextField(MapEditor.Z.ToString(), GUILayout.Width(width));
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label("高度", GUILayout.Width(35));
            GUILayout.TextField(string.Format("{0:F2}", Helper.GetHeight("ground", MapEditor.X, MapEditor.Z)), GUILayout.Width(width));
            GUILayout.Label("孤岛", GUILayout.Width(35));
            GUILayout.TextField(string.Format("{0}", e.GetIslet(MapEditor.X, MapEditor.Z)), GUILayout.Width(width));
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label(string.Format("选择区:{0}", SelectArea), GUILayout.Width(65));
            // The slider clamps to 1 to 10, which also bounds values pushed past that range by the
            // bracket keys.
            SelectArea = (int)GUILayout.HorizontalSlider(SelectArea, 1, 10);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label(string.Format("显示区:{0}", DisplayArea), GUILayout.Width(65));
            DisplayArea = (int)GUILayout.HorizontalSlider(DisplayArea, 50, 150);
            GUILayout.EndHorizontal();
            //调整编辑器窗口


            EditState = UIHelper.DrawHeader("编辑器", GetType().Name);
            if (true == EditState)
            {
                UIHelper.BeginContents();
                SelectEditor = GUILayout.Toolbar(SelectEditor, m_editorList);

                switch (SelectEditor)
                {
                    case 0:
                        {
                            GUILayout.BeginHorizontal();
                            GUILayout.Label("<color=#88ff55>控制器</color>", GUILayout.Width(40));
                            // Radio receives GridEditIndex, so a hotkey change shows up here as a
                            // new return value even without a click.
                            int ret = UIHelper.Radio(GridEditIndex, m_editList, 1, 100, null);
                            // Work happens only when the choice changes, by the radio or by
                            // Q/E/F6. Choosing Apply saves the editor and the grid, then applies
                            // the map; switching to Set or Clean takes the applied map back off.
                            if (ret != m_lastEditIndex)
                            {
                                if ((int)BlockEditorState.Apply == ret)
                                {
                                    e.Save();
                                    mapGrid.Save();
                                    CyneTra.Map.Apply();
                                }
                                else
                                {
                                    CyneTra.Map.Unapply();
                                }
                            }
                            // Storing the result in both fields makes the change fire only once;
                            // on later frames ret equals m_lastEditIndex again.
                            GridEditIndex = m_lastEditIndex = ret;
                            GUILayout.EndHorizontal();

                            GUILayout.BeginHorizontal();
                            GUILayout.Label("标识", GUILayout.Width(30));
                            GUILayout.TextField(mapGrid.id.ToString());
                            GUILayout.EndHorizontal();

                            GUILayout.BeginHorizontal();
                            GUILayout.Label("名称", GUILayout.Width(30));
                            GUILayout.TextField(mapGrid.name);
                            GUILayout.EndHorizontal();

                            GUILayout.BeginHorizontal();
                            // Recomputed with a smaller margin for the width and height pair
                            // below; a 640-wide window gives 270.
                            width = (m_rcWindow.width - 100) * 0.5f;
                            GUILayout.Label("宽度", GUILayout.Width(28));
                            GUILayout.TextField(mapGrid.width.ToString(), GUILayout.Width(width));
                            GUILayout.Label("高度", GUILayout.Width(28));
                            GUILayout.TextField(mapGrid.height.ToString(), GUILayout.Width(width));
                            GUILayout.EndHorizontal();

                            GUILayout.BeginHorizontal();
                            label = string.Format("<color=#{0}>是否显示孤岛信息</color>", ShowIsland ? "22ff22" : "ff2222");
                            ShowIsland = GUILayout.Toggle(ShowIsland, label);
                            if (GUILayout.Button("自动计算孤岛信息"))
                            {
                                e.BuildIslet();
                            }
                            GUILayout.EndHorizontal();

                            GUILayout.BeginHorizontal();
                            // Save reports success only when it returns true. Export instead saves
                            // the grid data and always shows its message.
                            if (GUILayout.Button("保存"))
                            {
                                if (true == e.Save())
                                {
                                    MessageBox.Show("<color=#22ff22>保存成功</color>");
                                }
                            }
                            if (GUILayout.Button("导入"))
                            {
                                // 导入配置中同一标识的地图
                                if (true == e.Import(mapGrid.id))
                                {
                                    MessageBox.Show("<color=#22ff22>导入成功</color>");
                                }
                            }
                            if (GUILayout.Button("导出"))
                            {
                                mapGrid.Save();
                                MessageBox.Show("导出地图<color=#22ff22>【{0}】</color>", mapGrid.name);
                            }
                            GUILayout.EndHorizontal();
                            break;
                        }
                    case 1:
                        {
                            GUILayout.BeginHorizontal();
                            GUILayout.Label("<color=#88ff55>控制器</color>", GUILayout.Width(40));
                            // The jump editor's mode is only stored; no apply step is tied to it
                            // here.
                            JumpEditIndex = UIHelper.Radio(JumpEditIndex, m_editList, 1, 100, null);
                            GUILayout.EndHorizontal();


                            List<TJump> jumpList = TableEditor<TJump>.Instance.DataList;
                            width = (m_rcWindow.width - 100) * 0.5f;
                            foreach (var mapJump in jumpList)
                            {
                                // Only jumps whose map field equals the edited grid's ID are
                                // listed.
                                if (mapGrid.id == mapJump.map)
                                {
                                    GUILayout.BeginHorizontal();
                                    GUILayout.Label("起点:", GUILayout.Width(30));
                                    GUILayout.TextField(string.Format("({0},{1}):[{2}]", mapJump.xFrom, mapJump.zFrom, mapJump.fromID), GUILayout.Width(width));
                                    GUILayout.Label("终点:", GUILayout.Width(30));
                                    GUILayout.TextField(string.Format("({0},{1}):[{2}]", mapJump.xTo, mapJump.zTo, mapJump.toID), GUILayout.Width(width));
                                    GUILayout.EndHorizontal();
                                }
                            }
                            break;
                        }
                    case 2:
                        {

                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
                UIHelper.EndContents();
            }

            if (GUILayout.Button("返回"))
            {
                // Clears the selection before going back, and leaving state 4 runs Logout.
                TableEditor<TGrid>.Instance.SelectData(null);
                MapEditor.SwitchState(2);
            }


        }

        /// <summary>
        /// Reads a binary map file into the grid being edited, then adds its jump points to the
        /// jump editor. Layout: a packed width/height uint, one packed ushort per cell, an int
        /// count, then per jump an int ID, a string name and two packed coordinate uints.
        /// </summary>
        static public void Import(string filePath)
        {// 导入
            byte[] data = System.IO.File.ReadAllBytes(filePath);
            VelleNo.ByteStream bs = new VelleNo.ByteStream();
            bs.Create(data, null);

            TGrid mapGrid = TableEditor<TGrid>.Instance.EditData;

            // 导入地图数据
            ushort width;
            ushort height;
            // Helper.Fetch32 splits one uint into two ushorts. The grid's blocks and islets arrays
            // must already hold width * height entries, since they are not resized here.
            Helper.Fetch32(bs.ReadUInt(), out width, out height);
            mapGrid.width = width;
            mapGrid.height = height;


            // Cells are stored with the column j in the outer loop, but indexed as row k times
            // width plus j. With width 256, j = 3 and k = 2 give index 515.
            for (int j = 0; j < mapGrid.width; j++)
            {
                for (int k = 0; k < mapGrid.height; k++)
                {
                    int index = k * mapGrid.width + j;
                    // Each ushort splits into a block value and an islet value for the same cell.
                    Helper.Fetch16(bs.ReadUShort(), out mapGrid.blocks[index], out mapGrid.islets[index]);
                }
            }

            // 导入跳点数据
            int jumpNum = bs.ReadInt();
            for (int i = 0; i < jumpNum; i++)
            {
                int id = bs.ReadInt();
                string name = bs.ReadString();

                ushort xFrom, zFrom;
                Helper.Fetch32(bs.ReadUInt(), out xFrom, out zFrom);

                ushort xTo, zTo;
                Helper.Fetch32(bs.ReadUInt(), out xTo, out zTo);

                // Every jump read is attached to the edited map's ID, whatever map the file came
                // from.
                TableEditor<TJump>.Instance.AddData(id, mapGrid.id, name, xFrom, zFrom, xTo, zTo);
            }

            bs.Close();
        }
    }

}
