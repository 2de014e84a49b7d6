/*
 * Captures Unity log messages into a static list and shows them in a debug window with per-type
 * filters, clearing, saving to a timestamped file and opening the log folder. Listen must be
 * called once to hook Application.logMessageReceivedThreaded. The list is static, so entries
 * persist and are shared by every window instance. Messages may arrive on any thread, so additions
 * are locked, while rendering and saving read the list on the GUI side.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using UT_UI;

namespace UT_Tool
{
    public class LogWindow : UIWindow
    {
        public LogWindow()
        {
        }

        class LogInfo
        {
            public string condition;
            public string stackTrace;
            public int type;
        }

        /// <summary>
        /// When true, saved files include each entry's stack trace under its message.
        /// </summary>
        static bool ENABLED_WRITE_STACKTRACE = true;

        static List<LogInfo> m_LogList = new List<LogInfo>();
        static bool m_isListen = false;
        static string m_logFolder = string.Empty;
        /// <summary>
        /// Resolved once and cached: persistentDataPath on mobile, otherwise dataPath with "Assets"
        /// removed, each followed by /data/log/; the folder is created only on that first
        /// resolution.
        /// </summary>
        public static string logFolder
        {
            get
            {
                if (string.IsNullOrEmpty(m_logFolder))
                {
                    if (Application.isMobilePlatform)
                        m_logFolder = string.Format("{0}/data/log/", Application.persistentDataPath);
                    else
                        m_logFolder = string.Format("{0}/data/log/", Application.dataPath.Replace("Assets", string.Empty));

                    if (!Directory.Exists(m_logFolder))
                        Directory.CreateDirectory(m_logFolder);
                }
                return m_logFolder;
            }
        }

        /// <summary>
        /// Indexed by the LogType value stored in each entry: Error 0, Assert 1, Warning 2, Log 3,
        /// Exception 4; the toggles, labels and colours share that order.
        /// </summary>
        bool[] m_selected = new bool[5] { true, true, true, true, true};
        string[] m_bars = new string[5] { "<color=#ff0000>错误</color>", "<color=#00ffff>断言</color>", "<color=#ffff00>警告</color>", "日志", "<color=#ff00ff>异常</color>" };
        string[] m_colors = new string[5] { "<color=#ff0000>", "<color=#00ffff>", "<color=#ffff00>", "<color=#ffffff>", "<color=#ff00ff>" };

        private static void ClearLogFolder()
        {
            // Emptying the cache makes the next logFolder read recompute the path and recreate the
            // folder if missing.
            m_logFolder = string.Empty;
        }

        public static void Listen()
        {
            if(!m_isListen)
            {
                // The flag keeps repeated calls from subscribing the handler more than once, which
                // would duplicate every entry.
                Application.logMessageReceivedThreaded += ListenLog;
                m_isListen = true;
            }
        }

        protected override void OnCreate(params object[] args)
        {
            // Registers ClearLogFolder with CyneTra.Resource so the cached folder can be reset
            // through it.
            CyneTra.Resource.ListenPath(ClearLogFolder);
            base.OnCreate(args);
        }

        private static void ListenLog(string condition, string stackTrace, LogType type)
        {
            LogInfo info = new LogInfo();

            // The threaded log event can fire from worker threads, so the shared list is only
            // appended under its lock.
            lock (m_LogList)
            {
                info.condition = condition;
                info.stackTrace = stackTrace;
                info.type = (int)type;

                m_LogList.Add(info);
            }
        }

        protected override void OnBeginRender(int nID)
        {
            GUILayout.BeginHorizontal();
            {
                for(int i = 0; i < 5; i++)
                {
                    m_selected[i] = GUILayout.Toggle(m_selected[i], m_bars[i]);
                }
            }
            GUILayout.EndHorizontal();
        }

        protected override void OnRender(int nID)
        {
            int nSize = m_LogList.Count;
            for(int i = 0; i < nSize; i++)
            {
                LogInfo info = m_LogList[i];
                // Hidden types are skipped but stay in the list, so re-enabling a toggle shows
                // them again.
                if(m_selected[info.type])
                    GUILayout.Label(m_colors[info.type] + info.condition + "</color>");
            }
        }

        protected override void OnEndRender(int nID)
        {
            GUILayout.BeginHorizontal();
            {
                if (GUILayout.Button("<color=#ff0000>清空</color>"))
                {
                    MessageBox.Show(
                        () =>
                        {
                            m_LogList.Clear();
                        },
                        () =>
                        {

                        },
                        "是否清除日志?");
                }

                if (GUILayout.Button("<color=#00ff00>保存</color>"))
                {
                    // Count is taken once; entries logged while writing are left for the next
                    // save.
                    int nSize = m_LogList.Count;
                    DateTime dt = DateTime.Now;
                    // Second-resolution name; a second save within the same second appends to the
                    // same file because of AppendText.
                    string sTime = dt.ToString("yyyy.MM.dd.HH.mm.ss");
                    string fname = string.Format("{0}{1}.log", logFolder, sTime);

                    using (StreamWriter writer = File.AppendText(fname))
                    {
                        for(int i = 0; i < nSize; i++)
                        {
                            LogInfo log = m_LogList[i];
                            writer.WriteLine(log.condition);
                            if (ENABLED_WRITE_STACKTRACE)
                            {
                                // Each stack line is written tab-indented; a trailing newline
                                // leaves an empty last element, which is written as a lone tab.
                                string[] stackList = log.stackTrace.Split('\n');
                                foreach(var elem in stackList)
                                {
                                    writer.WriteLine(string.Format("\t{0}", elem));
                                }
                            }
                        }
                    }


                    MessageBox.Show("<color=#00ff00>保存[<color=#ff0000>{0}.log</color>]完毕</color>", sTime);
                }

                if (GUILayout.Button("<color=#ffff00>打开文件夹</color>"))
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(logFolder) { UseShellExecute = true });
                }

                if (GUILayout.Button("<color=#ff00ff>关闭</color>"))
                {
                    Hide();
                }
            }
            GUILayout.EndHorizontal();
        }
    }
}
