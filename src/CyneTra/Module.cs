/*
 * Base class for game modules, each paired with a Window, plus a static registry keyed by the
 * module's concrete type. RegisterModule<T> creates the module, builds its window from a
 * WindowAttribute or as a plain Window, loads that window, then LoadModule runs OnLoad, which by
 * default calls the Lua side through InvokeLua; UnRegisterModule and Clean undo this. Update hands
 * the registry to Helper.RefreshMapValue with a delegate calling OnUpdate, and the static
 * invokeLua calls a function on a cached Lua module table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using uLua;
using UnityEngine;
using UT_Utility;
using Assets.Target.App.Game.Utils;

namespace CyneTra
{
    /// <summary>
    /// 模块基类
    /// </summary>
    public class Module
    {
        /// <summary>
        /// 模块名
        /// </summary>
        private string m_name;

        /// <summary>
        /// 模块名
        /// </summary>
        public string name
        {
            get { return this.m_name; }
        }

        /// <summary>
        /// 模块绑定的画面
        /// </summary>
        protected Window m_window = null;

        #region protected virtual method

        /// <summary>
        /// 加载初始化
        /// </summary>
        protected virtual void OnLoad()
        {
            InvokeLua("OnLoad");
        }

        /// <summary>
        /// 刷新
        /// </summary>
        protected virtual void OnUpdate(float deltaTime)
        {
        }

        /// <summary>
        /// 卸载清理
        /// </summary>
        protected virtual void OnUnload()
        {
            InvokeLua("OnUnload");
        }
        #endregion

        #region public method

        /// <summary>
        /// 加载模块
        /// </summary>
        /// <param name="name"></param>
        public void LoadModule(string name)
        {
            CriticalEvent.singleton.Begin(CriticalEventType.Module, string.Format("Module[{0}].load", name));
            // m_name is set before OnLoad because InvokeLua sends name to Lua.
            m_name = name;
            OnLoad();
            CriticalEvent.singleton.End(CriticalEventType.Module, string.Format("Module[{0}].load", name));
        }

        /// <summary>
        /// 卸载当前模块
        /// </summary>
        public void UnloadModule()
        {
            CriticalEvent.singleton.Begin(CriticalEventType.Module, string.Format("Module[{0}].unload", m_name));
            // OnUnload runs while m_name is still set, so its Lua call carries the name; the
            // cached Lua table under that name is then dropped so a later invokeLua fetches it
            // again.
            OnUnload();

            m_LuaModules.Remove(m_name);
            CriticalEvent.singleton.End(CriticalEventType.Module, string.Format("Module[{0}].unload", m_name));
            m_name = string.Empty;
        }

        #endregion

        #region static methods

        /// <summary>
        /// 注册模块
        /// </summary>
        /// <param name="active"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T RegisterModule<T>(bool active = false) where T : Module, new()
        {
            Type module = typeof(T);

            {
                // Registering a type twice returns the existing module; active is then ignored and
                // the window is neither shown nor hidden.
                T t = Module.FindModule<T>();
                if (t == null)
                {
                    t = new T();
                }
                else
                {
                    return t;
                }

                // Without a WindowAttribute on T a plain Window without assets is used; otherwise
                // the attribute supplies the window type and hasAsset.
                WindowAttribute winAttribute = Helper.GetAttribute<WindowAttribute>(module, false);
                bool hasAsset;
                if (winAttribute == null)
                {
                    t.m_window = new Window();
                    hasAsset = false;
                }
                else
                {
                    t.m_window = Activator.CreateInstance(winAttribute.bindWindow) as Window;
                    hasAsset = winAttribute.hasAsset;
                }

                t.m_window.module = t;
                // The module is registered before its window and Lua side load, so FindModule<T>
                // already returns it during OnLoad.
                m_moduleList.Add(module, t);

                // The type name with Module replaced by Window names the window, so BagModule
                // becomes BagWindow; every occurrence is replaced.
                string name = module.Name.Replace("Module", "Window");
                t.m_window.LoadWindow(name, hasAsset, Agent.windows.gameObject);
                t.LoadModule(module.Name);

                if (active)
                {
                    t.m_window.Show();
                }
                else
                {
                    t.m_window.Hide();
                }
                return t;
            }
        }

        /// <summary>
        /// 销毁注册的模块
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static bool UnRegisterModule<T>() where T : Module
        {
            Type module = typeof(T);

            // Returns false when T was never registered; otherwise the module unloads before its
            // window is destroyed and the links between them are cleared.
            Module t = Module.FindModule<T>();
            if (t == null) return false;

            t.UnloadModule();
            t.m_window.Destroy();

            m_moduleList.Remove(module);
            t.m_window.module = null;
            t.m_window = null;
            return true;
        }

        /// <summary>
        /// 清理所有模块
        /// </summary>
        public static void Clean()
        {
            // A module still registered here is logged as an error; entries are torn down during
            // enumeration and removed only by the Clear afterwards, because removing inside the
            // foreach would invalidate the enumerator.
            foreach (Module t in m_moduleList.Values)
            {
                UT_Utility.Debugger.LogError("<color=#FF0000>{0}</color>", string.Format("Module[{0}] should be unregister properly!", t.name));
                t.UnloadModule();
                t.m_window.Destroy();

                t.m_window.module = null;
                t.m_window = null;
            }
            m_moduleList.Clear();
        }

        /// <summary>
        /// 查找模块
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T FindModule<T>() where T : Module
        {
            Type module = typeof(T);

            Module t;
            // Lookup is by the exact type T, so a base type does not find a registered subclass;
            // null when absent.
            m_moduleList.TryGetValue(module, out t);
            return t as T;
        }

        /// <summary>
        /// 更新模块
        /// </summary>
        /// <param name="deltaTime"></param>
        public static void Update(float deltaTime)
        {
            SmartProfiler.singleton.BeginSample(SmartProfiler.Category.Update, "Module.Update");
            Helper.RefreshMapValue(m_moduleList, delegate (Module module)
            {
                module.OnUpdate(deltaTime);
            });
            SmartProfiler.singleton.EndSample(SmartProfiler.Category.Update, "Module.Update");
        }

        #endregion

        #region Lua方法


        /// <summary>
        /// 调用LUA
        /// </summary>
        /// <param name="fucName"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        protected void InvokeLua(string fucName, params object[] args)
        {
            // Three values go before the caller's args: the runtime type name, the module name and
            // the function name. Example: InvokeLua("OnLoad") on a registered BagModule sends
            // BagModule, BagModule, OnLoad to the Lua function InvokeLua.
            object[] newArgs = new object[args.Length + 3];
            newArgs[0] = GetType().Name;
            newArgs[1] = name;
            newArgs[2] = fucName;

            for (int i = 0; i < args.Length; ++i)
            {
                newArgs[i + 3] = args[i];
            }
            AppBase.InvokeLua("InvokeLua", false, newArgs);
        }

        [NoToLua]
        public static void invokeLua(string moduleName, string fucName, params object[] args)
        {
            LuaTable luaTable = null;

            // A table is fetched through the Lua FindModule once and cached by name; a lookup that
            // does not return exactly one LuaTable is not cached and is tried again on the next
            // call.
            if (!m_LuaModules.TryGetValue(moduleName, out luaTable))
            {
                object[] returnValue = AppBase.InvokeLua("FindModule", false, moduleName, true);
                if (returnValue.Length == 1)
                {
                    luaTable = returnValue[0] as LuaTable;
                    if (luaTable != null)
                    {
                        m_LuaModules.Add(moduleName, luaTable);
                    }
                }
            }

            if (luaTable != null)
            {
                // The table's module entry becomes the first argument to the function in its class
                // table, ahead of the caller's args; nothing is called when no table was found.
                object luaModule = luaTable["module"];
                LuaTable luaClass = luaTable["class"] as LuaTable;
                object[] newArgs = new object[args.Length + 1];
                newArgs[0] = luaModule;
                for (int i = 0; i < args.Length; ++i)
                {
                    newArgs[i + 1] = args[i];
                }
                AppBase.LuaCCall(luaClass, fucName, true, newArgs);
            }
        }

        /// <summary>
        /// 保存Lua模块列表
        /// </summary>
        private static Dictionary<string, LuaTable> m_LuaModules = new Dictionary<string, LuaTable>();
        #endregion

        /// <summary>
        /// 已经运行的模块
        /// </summary>
        private static Dictionary<Type, Module> m_moduleList = new Dictionary<Type, Module>();

        public static List<string> DumpAllRunningModuleDump()
        {
            // Names follow the registry's value order; a module reads an empty name after
            // UnloadModule until it is removed.
            return m_moduleList.Values.Select((module) => module.name).ToList();
        }


    }
}
