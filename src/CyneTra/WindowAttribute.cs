/*
 * Carries the Window subclass and asset flag that Module.RegisterModule reads from a module type.
 * The constructor accepts only types assignable to Window; a null or non-window type is logged as
 * an error and leaves bindWindow null and hasAsset false.
 */
using UnityEngine;
using UT_Utility;

namespace CyneTra
{
    /// <summary>
    /// Window特性标记,用于在使用RegisterModule的时候指定自定义的Window类型
    /// </summary>
    public class WindowAttribute : System.Attribute
    {
        /// <summary>
        /// window类定义
        /// </summary>
        private System.Type m_bindWindw;

        /// <summary>
        /// window类定义
        /// </summary>
        public System.Type bindWindow
        {
            get { return m_bindWindw; }
        }

        /// <summary>
        /// 是否有资源
        /// </summary>
        private bool m_hasAsset;

        /// <summary>
        /// 是否有资源
        /// </summary>
        public bool hasAsset
        {
            get { return m_hasAsset; }
        }

        /// <summary>
        /// 用来限制模块绑定的WindowAttribute类
        /// </summary>
        private static System.Type windowType = typeof(Window);

        /// <summary>
        /// hasAsset defaults to true and is stored only together with a valid window type.
        /// </summary>
        public WindowAttribute(System.Type bindWindow, bool hasAsset = true)
        {
            if (bindWindow == null)
            {
                UT_Utility.Debugger.LogError("请关联有效的窗体类型!");
            }
            else if (windowType.IsAssignableFrom(bindWindow))
            {
                m_bindWindw = bindWindow;
                m_hasAsset = hasAsset;
            }
            else
            {
                UT_Utility.Debugger.LogError("{0}不是窗体类!", bindWindow.Name);
            }
        }
    }
}
