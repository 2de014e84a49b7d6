/*
 * Base class for UI windows that load a prefab, join the window hierarchy and forward their
 * lifecycle to Lua. Create makes the instance and calls LoadWindow, which takes the prefab from
 * the cache or the asset bundles and passes it to Agent's Create. The sealed OnCreate and
 * OnDestroy then run OnInitialize and OnFinalize, which call the Lua OnOpen and OnClose handlers.
 * Helpers set and read Text, InputField and Image components by path, and button callbacks are
 * tracked in two maps so they can be removed singly or all at once when the window closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UT_Data;
using UT_Utility;
using uLua;
using System.Reflection;
using UnityEngine.UI;

namespace CyneTra
{    
    public class Window:Agent
    {
        public static T Create<T>( string windowName, bool hasAsset, GameObject goParent) where T:Window,new()
        {
            T window=new T();
            window.LoadWindow(windowName,hasAsset, goParent);
            return window;
        }

        /// <summary>
        /// Sealed so subclasses customise through OnInitialize; without a game object the Lua
        /// OnOpen hook is skipped and an error is logged.
        /// </summary>
        protected sealed override void OnCreate()
        {
            base.OnCreate();
            if (gameObject!=null)
            {
                OnInitialize();
            }
            else
            {
                Debugger.LogError("该窗体脚本尚未关联游戏对象");
            }
        }

        /// <summary>
        /// Drops the cached Lua table for this window name before finalizing, so a reopened window
        /// looks it up again through FindWindow.
        /// </summary>
        protected sealed override void OnDestroy()
        {
            base.OnDestroy();
            if (gameObject != null)
            {
                m_LuaWindows.Remove(name);
                OnFinalize();
            }
            else
            {
                Debugger.LogError("该窗体脚本尚未关联游戏对象");
            }
        }

        protected virtual void OnInitialize()
        {
            InvokeLua("OnOpen");
        }

        protected virtual void OnFinalize()
        {
            InvokeLua("OnClose");
            DetachButtons();
        }

        private void OnExchangeData(int id, object data)
        {

        }

        protected override void OnUpdate(float deltaTime)
        {

        }

        #region 加载窗口
        /// <summary>
        /// Example: name "Bag" becomes prefab/windows/bag plus the bundle suffix. A cache hit skips
        /// loading; on a miss the named prefab is loaded, and when it is absent or hasAsset is
        /// false the shared prefab/windows/window prefab is used instead.
        /// </summary>
        public virtual void LoadWindow(string windowName, bool hasAsset, GameObject goParent)
        {
            string assetPath = string.Format("prefab/windows/{0}{1}", windowName.ToLower(), Resource.bundleSuffix);
            GameObject window = Cache.Utilize(assetPath);
            bool isCached = window != null;
            // With caching supported, the bundle path is remembered whether or not the prefab came
            // from the cache.
            if (m_supportCache)
            {
                m_bundleName = assetPath;
            }
            if (!isCached)
            {
                if (hasAsset)
                {
                    window = LoadAsset<GameObject>(ManifestType.window, assetPath);
                    if (window == null)
                    {
                        window=LoadAsset<GameObject>(ManifestType.window, "prefab/windows/window");
                    }
                }
                else
                {
                    window=LoadAsset<GameObject>(ManifestType.window, "prefab/windows/window");
                }
            }
            Create(goParent,window,windowName,true,false, isCached);
            SetLayer("UI");
            windows.AddChild(this);
        }

        /// <summary>
        /// Calls a function on the Lua class of a window by name. The Lua table is looked up
        /// through FindWindow and cached only when exactly one non-null LuaTable comes back;
        /// without a table nothing is called.
        /// </summary>
        [uLua.NoToLua]
        static public void invokeLua(string windowName, string fucName, params object[] args)
        {
            LuaTable table;
            if (!m_LuaWindows.TryGetValue(windowName, out table))
            {
                object[] rets = AppBase.InvokeLua("FindWindow", false, windowName, true);
                if (rets.Length == 1)
                {
                    table = rets[0] as LuaTable;
                    if (table!=null)
                    {
                        m_LuaWindows.Add(windowName, table);
                    }
                }
            }
            if (table!=null)
            {
                object obj = table["window"];
                LuaTable clazz = table["class"] as LuaTable;
                // The window object goes first, like a self argument: args ("a", 1) become
                // [window, "a", 1].
                object[] argv = new object[args.Length + 1];
                argv[0] = obj;
                for (int i = 0; i < args.Length; i++)
                {
                    argv[i + 1] = args[i];
                }
                AppBase.LuaCCall(clazz, fucName, true, argv);
            }
        }
        #endregion

        #region 操作常用组件
        /// <summary>
        /// Each Set helper does nothing when the component is not found at the path; the Get
        /// helpers return null then.
        /// </summary>
        public void SetText(GameObject goRoot, string goPath, string strText)
        {
            Text ui = GetComponent(goRoot, goPath, "Text") as Text;
            if (ui != null)
            {
                ui.text = strText;
            }
        }
        public void SetText(string goPath, string strText)
        {
            SetText(gameObject, goPath, strText);
        }
        public string GetText(GameObject goRoot, string goPath)
        {
            Text ui = GetComponent(goRoot, goPath, "Text") as Text;
            if (ui != null)
            {
                return ui.text;
            }
            return null;
        }
        public string GetText(string goPath)
        {
            return GetText(gameObject, goPath);
        }
        public void SetInputField(GameObject goRoot, string goPath, string strText)
        {
            InputField ui = GetComponent(goRoot, goPath, "InputField") as InputField;
            if (ui != null)
            {
                ui.text = strText;
            }
        }
        public void SetInputField(string goPath, string strText)
        {
            SetInputField(gameObject, goPath, strText);
        }
        public string GetInputField(GameObject goRoot, string goPath)
        {
            InputField ui = GetComponent(goRoot, goPath, "InputField") as InputField;
            if (ui != null)
            {
                return ui.text;
            }
            return null;
        }
        public string GetInputField(string goPath)
        {
            return GetInputField(gameObject,goPath);
        }
        public void SetImage(GameObject goRoot, string goPath, string bundleName,string assetName)
        {
            Image image = GetComponent(goRoot, goPath, "Image") as Image;
            if (image != null)
            {
                // A missing sprite hides the image instead of leaving the old sprite visible.
                Sprite sprite = AssetLoader.LoadAsset<Sprite>(ManifestType.window, bundleName, assetName);
                if (sprite != null)
                {
                    image.enabled=true;
                    image.sprite = sprite;
                    // Resizes the image's rect to the sprite's own pixel size.
                    image.SetNativeSize();
                }
                else
                {
                    image.enabled = false;
                }
            }
        }
        public void SetImage(string goPath, string bundleName, string assetName)
        {
            SetImage(gameObject, goPath, bundleName, assetName);
        }
        #endregion

        #region 添加/分离控件事件
        /// <summary>
        /// One wrapper action is kept per button, so the same callback shared across buttons
        /// reports each button with its own arguments.
        /// </summary>
        public bool AttachButton(string goPath, System.Action<Button, object[]> call, params object[] args)
        {

            Button button = GetComponent<Button>(goPath);
            if (button != null)
            {
                UnityEngine.Events.UnityAction action = () =>
                {
                    if (call != null)
                    {
                        call(button, args);
                    }
                };
                button.onClick.AddListener(action);
                // Dictionary.Add throws if the button is already attached, so each button takes
                // one attach until DetachButton or DetachButtons removes it.
                m_buttonEvents.Add(button, call);
                m_buttonActions[button] = action;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Removes by callback; the button's wrapper is dropped and a later attach creates a new
        /// one.
        /// </summary>
        public void DetachButton(string goPath, System.Action<Button, object[]> call)
        {
            Button button = GetComponent<Button>(goPath);
            if (button != null)
            {
                UnityEngine.Events.UnityAction action;
                System.Action<Button, object[]> attached;
                // Removes only when the given callback equals the one stored for this button;
                // otherwise the listener stays attached.
                if (m_buttonEvents.TryGetValue(button, out attached) && attached == call && m_buttonActions.TryGetValue(button, out action))
                {
                    button.onClick.RemoveListener(action);
                    m_buttonEvents.Remove(button);
                    m_buttonActions.Remove(button);
                }
            }
        }
        /// <summary>
        /// Only listeners added through AttachButton are removed; other onClick listeners on the
        /// same buttons remain.
        /// </summary>
        public void DetachButtons()
        {
            foreach(var item in m_buttonEvents)
            {
                UnityEngine.Events.UnityAction action;
                if (m_buttonActions.TryGetValue(item.Key, out action))
                {
                    item.Key.onClick.RemoveListener(action);
                }
            }
            m_buttonEvents.Clear();
            m_buttonActions.Clear();
        }

        #endregion
        /// <summary>
        /// Static and keyed by window name, so windows sharing a name share one cached Lua table.
        /// </summary>
        static Dictionary<string, LuaTable> m_LuaWindows = new Dictionary<string, LuaTable>();

        #region 数据

        protected Module m_module;
        //-组件监听事件列表
        private Dictionary<Button, System.Action<Button, object[]>> m_buttonEvents = new Dictionary<Button, System.Action<Button, object[]>>();
        private Dictionary<Button, UnityEngine.Events.UnityAction> m_buttonActions = new Dictionary<Button, UnityEngine.Events.UnityAction>();

        #endregion
        /// <summary>
        /// Write-only; the value is kept in m_module for subclasses.
        /// </summary>
        public Module module { set { m_module = value; } }
    }
}
