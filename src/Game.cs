/*
 * Drives the game application's lifecycle on top of AppBase: debug tooling, the HTTP endpoint and
 * module setup, per-frame input and debug drawing, and teardown. OnUpdate computes the grid point
 * under the mouse and handles the F-key toggles, and OnRenderObject reads both to draw the pathing
 * and painting grids. The debug window registered with id 1 is shown and hidden through
 * ReverseShow, from both F7 and the on-screen button, and it is unregistered on exit. GameModule
 * is registered and removed only when Lua is not used.
 */
using Assets.Target.App.Game.Modules;
using Assets.Target.App.Game.Utils;
using com.chameleon.network;
using UnityEngine;
using UT_Config;
using CyneTra;
using UT_Data;
using BradeMex;
using UT_Modules;
using UT_Tool;
using UT_UI;
using UT_Utility;

/// <summary>
/// 启动引擎入口
/// 由CyneTra.AppBase继承
/// </summary>
public class Game : AppBase
{
    /// <summary>
    /// 引擎窗口显示
    /// </summary>
    private bool isEngineWindowVisible = false;

    /// <summary>
    /// 显示寻路网格
    /// </summary>
    public static bool ShowPathingGrid = false;

    /// <summary>
    /// 显示铺地网格
    /// </summary>
    public static bool ShowPaintingGrid;

    /// <summary>
    /// 显示引擎调试按钮
    /// </summary>
    public static bool ShowEngineDebugButton;

    /// <summary>
    /// 鼠标所在的网格点坐标，只能在游戏端調用
    /// </summary>
    private int X, Z;

    /// <summary>
    /// 网格显示材质
    /// </summary>
    public static Material LineMaterial;

    /// <summary>
    /// HTTP游戏服务地址
    /// </summary>
    public string httpEndpoint = "http://203.0.113.10:8881/www/json.php";

    /// <summary>
    /// 初始实例
    /// </summary>
    /// <param name="isUpdate"></param>
    protected override void OnInitInstance(bool isUpdate)
    {
        // Debug builds always get the button; in other builds the device toggle decides.
        if (UnityEngine.Debug.isDebugBuild)
        {
            //调试版本就打开入口调试按钮
            ShowEngineDebugButton = true;
        }

        if (!ShowEngineDebugButton)
        {
            //否则由设备调试开关决定是否打开入口调试按钮
            ShowEngineDebugButton = Assets.Target.App.Game.Utils.DeviceUtil.IsDebugToggleEnabled();
        }

        //注册引擎调试窗口
        UIWindow.RegisterWindow<EngineWindow>(1, "引擎窗体", 200, 400);
        // The endpoint comes from the serialized field and is set before base.OnInitInstance runs.
        Assets.Target.App.Game.Network.Http.HttpClient.singleton.Endpoint = httpEndpoint;
        base.OnInitInstance(isUpdate);

        // Mirrors OnExitInstance, which unregisters GameModule only on this same non-Lua path.
        if (!useLua)
        {
            Module.RegisterModule<GameModule>(true);
        }

        //用于寻路显示的网格渲染材质
        LineMaterial = Resources.Load<Material>("EditorLine");
        // A negative timeout (Unity's SleepTimeout.NeverSleep) keeps the device screen from
        // dimming while the game runs.
        Screen.sleepTimeout = -1;

        //隐藏相机和灯光
        SceneHelper.SetMainCameraEnable(false);
        SceneHelper.SetMainLightEnable(false);
    }

    /// <summary>
    /// 载入资源
    /// </summary>
    protected override void OnLoad()
    {
        if (useLua)
        {
            //读入角色配置文件
            Data.Load<DAsset, LuaConfig>();

            //读入技能配置文件
            Data.Load<DSkill, LuaConfig>();
        }
    }

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="deltaTime">更新时间间隔</param>
    protected override void OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);
        #region 计算鼠标所在的坐标点
        // The point is computed only while the pathing grid is shown, so X and Z keep their last
        // values otherwise.
        if (ShowPathingGrid && Camera.main != null)
        {
            Vector3 hit;
            RaycastHit result;
            Ray pickRay = Camera.main.ScreenPointToRay(Input.mousePosition);
            // NameToLayer gives a layer index, and shifting turns it into the bit mask Raycast
            // expects, limiting hits within 1500 units to the ground layer.
            int layerMask = LayerMask.NameToLayer("ground");
            if (Physics.Raycast(pickRay, out result, 1500f, 1 << layerMask))
            {
                //从射线碰撞检测得到碰撞点
                hit = result.point;
            }
            else
            {
                //当射线没有在地面上找到碰撞点，则用水平虚拟地面和射线的交点计算
                hit = Helper.Intersection(pickRay.origin, pickRay.direction, Vector3.zero, Vector3.up);
            }

            //确定鼠标点的网格X轴点
            X = (int)hit.x;

            //确定鼠标点的网格Z轴点
            Z = (int)hit.z;

            // Rounds to the nearest grid point after truncation: hit.x 3.7 gives 3, then 0.7 > 0.5
            // gives 4, while exactly 3.5 stays 3. Negative values truncate toward zero, so -2.7
            // gives -2 and stays -2.
            if (hit.x - X > 0.5f)
            {
                ++X;
            }

            if (hit.z - Z > 0.5f)
            {
                ++Z;
            }
        }
        #endregion

        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F7))
        {
            //快捷键F7显示打开引擎窗口
            ReverseShow();
        }

        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F8))
        {
            //快捷键F8显示打开寻路网格显示
            ShowPathingGrid = !ShowPathingGrid;
        }

        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F9))
        {
            ShowPaintingGrid = !ShowPaintingGrid;
        }
    }

    protected override void OnLateUpdate(float deltaTime)
    {
        base.OnLateUpdate(deltaTime);
        UIWindow.HitTest();
    }

    protected override void OnFixedUpdate(float deltaTime)
    {
        // Advances the battle room agent once per physics step.
        Singleton<BattleRoomAgent>.singleton.update();
    }

    protected override void OnExitInstance()
    {
        // Same window id 1 that OnInitInstance registered and ReverseShow toggles.
        UIWindow.UnregisterWindow(1);
        //保存数据
        Joystick.Serialize();

        // Lua builds hand teardown to the base class; otherwise GameModule, registered in
        // OnInitInstance, is removed and the module system is cleaned.
        if (useLua)
        {
            base.OnExitInstance();
        }
        else
        {
            Module.UnRegisterModule<GameModule>();
            Module.Clean();
        }
    }

    /// <summary>
    /// Unity calls this after the camera renders; the line material pass is set first so the GL
    /// grid lines below draw with it.
    /// </summary>
    private void OnRenderObject()
    {
        if (LineMaterial != null)
        {
            LineMaterial.SetPass(0);
        }

        GL.Color(Color.white);

        if (ShowPathingGrid)
        {
            // Draws a 100 by 100 grid around the point found in OnUpdate.
            Map.RenderGrid(X, Z, 100, 100, Color.green, 0.1f, false);
        }

        if (ShowPaintingGrid)
        {
            PaintManagerModule module = Module.FindModule<PaintManagerModule>();
            // The painting module may not be registered, and the debug draw is skipped in that
            // case.
            if (null != module)
            {
                module.DrawDebugState();
            }
        }
    }

    /// <summary>
    /// GUI打开显示
    /// </summary>
    protected override void OnGUI()
    {
        if (ShowEngineDebugButton)
        {
            // The label follows isEngineWindowVisible, which ReverseShow keeps in step with the
            // window.
            if (GUILayout.Button(isEngineWindowVisible ? "关闭窗口" : "打开窗口", GUILayout.Width(128), GUILayout.Height(64)))
            {
                ReverseShow();
            }
        }

        base.OnGUI();
    }

    /// <summary>
    /// 反转UIWindow的显示
    /// </summary>
    private void ReverseShow()
    {
        // The flag and the window change together, so F7 and the button always agree on whether
        // the next press shows or hides.
        isEngineWindowVisible = !isEngineWindowVisible;
        if (isEngineWindowVisible)
        {
            UIWindow.Show(1);
        }
        else
        {
            UIWindow.Hide(1);
        }
    }
}
