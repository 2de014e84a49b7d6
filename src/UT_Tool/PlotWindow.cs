/*
 * Debug tool for Lua plot scripts kept in the plots folder under CyneTra.Resource.dataFolder.
 * OnCreate lists the existing files. OnRender takes an author and a new plot name, builds a Lua
 * template in m_lineList through CreatePlot and InsertLine, writes it as <name>Plot.lua, and adds
 * the name to m_actionList. Each listed plot can be entered or exited through Lua calls to LPlot,
 * or deleted after confirmation, which removes both the file and the list entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UT_Utility;
using System.IO;
using System;
using UT_UI;
using CyneTra;

namespace UT_Tool
{
    public class PlotWindow : UIWindow
    {
        public PlotWindow()
        {
        }

        string m_plotFolder = string.Empty;

        /// <summary>
        /// Plot names without the Plot suffix; drives the duplicate check and the rows drawn each
        /// frame.
        /// </summary>
        List<string> m_actionList = new List<string>();


        string m_author = string.Empty;
        string m_newPlot = string.Empty;


        public List<string> m_lineList = new List<string>();
        private int m_lastLine = -1;
        /// <summary>
        /// An out-of-range index, including -1, appends and leaves index unchanged; otherwise the
        /// line is inserted at index and index advances, so successive calls keep lines in order.
        /// Example: index 2 inserts at 2, and the next call inserts at 3.
        /// </summary>
        private void InsertLine(ref int index, string format, params object[] args)
        {
            string line = string.Format(format, args);
            if (index < 0 || index >= m_lineList.Count)
                m_lineList.Add(line);
            else
            {
                m_lineList.Insert(index , line);
                index += 1;
            }
        }
        private void CreatePlot(string scriptName, string summary, string author)
        {
            m_lineList.Clear();
            // Starting at -1 makes every InsertLine below append, building the file top to bottom.
            m_lastLine = -1;
            DateTime dt = DateTime.Now;
            InsertLine(ref m_lastLine, "--[[");
            {
                InsertLine(ref m_lastLine, "名称:{0}", scriptName);
                InsertLine(ref m_lastLine, "功能:{0}", summary);
                InsertLine(ref m_lastLine, "作者:{0}", author);
                InsertLine(ref m_lastLine, "时间:{0}", dt.ToString("yyyy-MM-dd HH:mm:ss:fff"));
            }
            InsertLine(ref m_lastLine, "--]]");

            // For scriptName "boss" this gives "bossPlot", used as the Lua local, the method owner
            // and the return value.
            string plotName = string.Format("{0}Plot", scriptName);

            InsertLine(ref m_lastLine, "local {0}=inherit(LPlot)", plotName);
            InsertLine(ref m_lastLine, string.Empty);

            InsertLine(ref m_lastLine, "function {0}:OnEnter()", plotName);
            {
                // The extra plotName argument is ignored by string.Format, since the text has no
                // placeholder.
                InsertLine(ref m_lastLine, "    --TODO:请在此添加进入剧情代码", plotName);
                InsertLine(ref m_lastLine, "    ");
            }
            InsertLine(ref m_lastLine, "end");
            InsertLine(ref m_lastLine, string.Empty);

            InsertLine(ref m_lastLine, "function {0}:OnExit()", plotName);
            {
                InsertLine(ref m_lastLine, "    --TODO:请在此添加退出剧情代码", plotName);
                InsertLine(ref m_lastLine, "    ");
            }
            InsertLine(ref m_lastLine, "end");
            InsertLine(ref m_lastLine, string.Empty);

            InsertLine(ref m_lastLine, "return {0};", plotName);
        }


        protected override void OnCreate(params object[] args)
        {
            base.OnCreate(args);

            m_plotFolder = CyneTra.Resource.dataFolder + "plots/";
            // The list is only rebuilt when the folder exists; otherwise it keeps its contents.
            if (Directory.Exists(m_plotFolder))
            {
                string[] list = Directory.GetFiles(m_plotFolder);
                m_actionList.Clear();
                foreach (var file in list)
                {
                    string plotName = UT_Utility.Helper.GetFileName(file, "Plot");
                    m_actionList.Add(plotName);
                }
            }
        }

        protected override void OnRender(int nID)
        {
            GUILayout.BeginHorizontal();
            {
                GUILayout.Label("<color=#22ff22>创建者</color>", GUILayout.Width(50));
                m_author = GUILayout.TextField(m_author);
                GUILayout.Label("<color=#22ff22>剧情名称</color>", GUILayout.Width(60));
                // Lower-cased every frame, so typed capitals never reach the file name or the
                // duplicate check.
                m_newPlot = GUILayout.TextField(m_newPlot).ToLower();
                if (GUILayout.Button("<color=#22ff22>创建</color>", GUILayout.Width(40)))
                {
                    if(m_author.Length == 0)
                    {
                        MessageBox.Show("<color=#ff2222>请输入创建者</color>");
                        return;
                    }

                    if(m_newPlot.Length == 0)
                    {
                        MessageBox.Show("<color=#ff2222>请输入剧情名称</color>");
                        return;
                    }

                    // Find yields null when no stored name equals the input, so only then is a new
                    // script written.
                    if (m_actionList.Find(
                        (item) =>
                        {
                            if (item == m_newPlot)
                                return true;
                            return false;
                        }) == null)
                    {
                        CreatePlot(m_newPlot, "剧情脚本", m_author);

                        string fname = string.Format("{0}{1}Plot.lua", m_plotFolder, m_newPlot);
                        // Creates the folder when absent, since OnCreate may have found none; has
                        // no effect otherwise.
                        Directory.CreateDirectory(m_plotFolder);
                        File.WriteAllLines(fname, m_lineList.ToArray());
                        m_actionList.Add(m_newPlot);
                        m_newPlot = string.Empty;
                    }
                    else
                        MessageBox.Show("该剧情<color=#ff2222>【{0}】</color>已存在", m_newPlot);
                }
            }
            GUILayout.EndHorizontal();

            foreach (var plot in m_actionList)
            {
                GUILayout.BeginHorizontal();
                {
                    GUILayout.Label("脚本名称", GUILayout.Width(60));
                    GUILayout.TextField(plot);
                    if (GUILayout.Button("<color=#00ff00>进入</color>", GUILayout.Width(40)))
                    {
                        // Passes the full Lua name, e.g. "boss" becomes "bossPlot", to
                        // LPlot.Create.
                        AppBase.LuaCCall("LPlot", "Create", true, plot + "Plot");
                    }

                    if (GUILayout.Button("<color=#ff0000>退出</color>", GUILayout.Width(40)))
                    {
                        AppBase.LuaCCall("LPlot", "Destroy", true, plot + "Plot");
                    }

                    if (GUILayout.Button("<color=#ffff00>删除</color>", GUILayout.Width(40)))
                    {
                        // Deletion only happens in the confirm callback; the second callback, for
                        // cancel, does nothing.
                        MessageBox.Show(
                            () =>
                            {
                                string fname = string.Format("{0}{1}Plot.lua", m_plotFolder, plot);
                                File.Delete(fname);
                                m_actionList.Remove(plot);
                            },
                            () =>
                            {

                            },
                            "是否删除<color=#ff2222>【{0}】</color>剧情",
                            plot);
                        // break skips the EndHorizontal at the end of the loop body, so the row's
                        // group is closed here; later rows are not drawn this frame.
                        GUILayout.EndHorizontal();
                        break;
                    }

                }
                GUILayout.EndHorizontal();
            }

            GUILayout.BeginHorizontal();
            {
                if (GUILayout.Button("打开剧情文件夹"))
                {
                    // Opening is skipped when the folder has not been created yet.
                    if (Directory.Exists(m_plotFolder))
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(m_plotFolder) { UseShellExecute = true });
                    }
                }

                if (GUILayout.Button("关闭"))
                {
                    Hide();
                }
            }
            GUILayout.EndHorizontal();

        }
    }
}
