/*
 * Debug window that, each frame, asks CyneTra.Module for its dump of running modules and draws
 * each returned string as its own label.
 */
using UnityEngine;
using System.Collections.Generic;
using UT_UI;


namespace UT_Tool
{
    public class ModuleStateWindow : UIWindow
    {
        public ModuleStateWindow()
        {
        }

        protected override void OnRender(int nID)
        {
            List<string> list = CyneTra.Module.DumpAllRunningModuleDump();
            foreach (var elem in list)
            {
                GUILayout.Label(string.Format("{0}", elem));
            }
        }
    }
}
