/*
 * Debug window showing the local role's position, grid cell, move direction, facing, state and
 * action, plus the same data, minus the raw position, for any role whose numeric ID is typed in.
 */
using UnityEngine;
using UT_UI;
using CyneTra;
using UT_Utility;


namespace UT_Tool
{
    public class StateWindow : UIWindow
    {
        /// <summary>
        /// Kept between frames because the text field is redrawn from it each time.
        /// </summary>
        string m_roleID = string.Empty;

        public StateWindow()
        {
        }

        protected override void OnRender(int nID)
        {
            // The local role section is skipped when Role.self is null, but the lookup below still
            // renders.
            Role role = Role.self;
            if (role != null)
            {
                // Raw coordinates to three decimals, then the same position passed through
                // Helper.Cell on the next line.
                GUILayout.Label(string.Format("<color=#ff0000>位置:</color><color=#00ff00>[{0:F3},{1:F3}]</color>", role.position.x, role.position.y));
                GUILayout.Label(string.Format("<color=#00ff00>位置:</color><color=#ff0000>[{0},{1}]</color>", Helper.Cell(role.position.x), Helper.Cell(role.position.y)));
                GUILayout.Label(string.Format("<color=#ffff00>移向:</color><color=#00ff00>[{0:F3},{1:F3}]</color>", role.moveForward.x, role.moveForward.y));
                GUILayout.Label(string.Format("<color=#ffff00>面向:</color><color=#00ff00>[{0:F3},{1:F3}]</color>", role.forward.x, role.forward.y));
                GUILayout.Label(string.Format("<color=#ff0000>状态:</color><color=#00ff00>[{0}]</color>", role.GetStateType()));
                GUILayout.Label(string.Format("<color=#ff0000>行为:</color><color=#00ff00>[{0}]</color>", role.GetActionType()));
            }

            GUILayout.BeginHorizontal();
            {
                GUILayout.Label("请输入角色ID");
                m_roleID = GUILayout.TextField(m_roleID);
            }
            GUILayout.EndHorizontal();

            // Parsed every frame; empty, negative or non-numeric text fails TryParse and shows
            // nothing more.
            uint result;
            if (uint.TryParse(m_roleID, out result))
            {
                // Role.Find with the parsed ID; when it yields null no details are shown, so an
                // unknown ID draws nothing.
                role = Role.Find(result);
                if(role != null)
                {
                    GUILayout.Label(string.Format("<color=#ffff00>位置:</color><color=#00ff00>[{0},{1}]</color>", Helper.Cell(role.position.x), Helper.Cell(role.position.y)));
                    GUILayout.Label(string.Format("<color=#ffff00>移向:</color><color=#00ff00>[{0:F3},{1:F3}]</color>", role.moveForward.x, role.moveForward.y));
                    GUILayout.Label(string.Format("<color=#ffff00>面向:</color><color=#00ff00>[{0:F3},{1:F3}]</color>", role.forward.x, role.forward.y));
                    GUILayout.Label(string.Format("<color=#ffff00>状态:</color><color=#00ff00>[{0}]</color>", role.GetStateType()));
                    GUILayout.Label(string.Format("<color=#ffff00>行为:</color><color=#00ff00>[{0}]</color>", role.GetActionType()));
                }
            }

        }
    }
}
