/*
 * Debug window listing the robots of RobotControllerModule with a per-robot activate/stop choice;
 * when the module is not found, nothing is drawn, including the close button.
 */
using UnityEngine;
using System.Collections.Generic;
using UT_UI;
using Assets.Target.App.Game.Modules;
using CyneTra;
using System;

namespace UT_Tool
{
    public class RobotStateWindow : UIWindow
    {
        public RobotStateWindow()
        {
        }

        protected override void OnRender(int nID)
        {
            RobotControllerModule module = Module.FindModule<RobotControllerModule>();
            if(module != null)
            {
                if(GUILayout.Button("关闭"))
                {
                    Hide();
                }

       
                // Fetched again every frame rather than cached.
                List<AIPlayer> robots = module.GetRobots();

                GUILayout.Label(string.Format("机器人个数:{0}", robots.Count));

                GUILayout.BeginVertical();
                {
                    foreach (AIPlayer robot in robots)
                    {
                        GUILayout.BeginHorizontal();
                        {
                            GUILayout.Label(robot.GetName(), GUILayout.Width(120));

                            GUILayout.BeginVertical();
                            {
                                // Selection 0 means active: the grid starts from the current
                                // Enabled state and its result is written back every frame, so a
                                // click changes the robot at once.
                                robot.Enabled = 0 == GUILayout.SelectionGrid(robot.Enabled ? 0 : 1, new string[]{"激活", "停止"}, 2);
                            }
                            GUILayout.EndVertical();
                        }
                        GUILayout.EndHorizontal();
                    }
                }
                GUILayout.EndVertical();

            }
        }
    }
}
