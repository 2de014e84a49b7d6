/*
 * Editor window that shows five editable connection fields and, when a button is pressed, builds a
 * MySqlAdapter from their current text. One button passes the adapter to Data.ToTable for DScene,
 * and the other passes it to Table.ToData for TGrid and XmlConfig. Table.Register runs when the
 * window is created. Exceptions from reading the fields or from the transfer are caught and shown
 * in a message box.
 */
using UnityEngine;
using System;

namespace UT_Tool
{
    using UT_Database;
    using UT_Table;
    using UT_Config;
    using UT_Data;
    using UT_UI;

    public class DataWindow : UIWindow
    {
        protected override void OnCreate(params object[] args)
        {
            base.OnCreate(args);
            Table.Register();
        }

        // The adapter is built from the fields as they are when a button is pressed.
        MySqlAdapter Connect()
        {
            // The port is read from row 1; uint.Parse throws on text that is not a whole number in
            // range, and the catch in OnRender reports it.
            uint port = uint.Parse(m_AdapterData[1, 1]);
            return m_Adapter = new MySqlAdapter(m_AdapterData[0, 1], port, m_AdapterData[2, 1], m_AdapterData[3, 1], m_AdapterData[4, 1]);
        }

        protected override void OnRender(int nID)
        {
            // Length counts every cell of the five-by-two array, so halving it gives the five
            // rows.
            int count = m_AdapterData.Length / 2;
            for (int i = 0; i < count; i++)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label(m_AdapterData[i, 0], GUILayout.Width(100));
                // Each value column is replaced every frame with whatever the text field returns.
                m_AdapterData[i, 1] = GUILayout.TextField(m_AdapterData[i, 1]);
                GUILayout.EndHorizontal();
            }

            // Connect runs inside the try, so bad field text and connection failures both end in
            // the message box.
            try
            {
                if (GUILayout.Button("导入"))
                {
                    UT_Config.Data.ToTable<DScene>(Connect());
                }
                if (GUILayout.Button("导出"))
                {
                    Table.ToData<TGrid, XmlConfig>(Connect());
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("打开数据库异常:<color=#ff2222>{0}</color>", e.Message);
            }
        }

        private MySqlAdapter m_Adapter = null;
        private string[,] m_AdapterData = {{"远程数据库地址", "127.0.0.1"},
                                           {"远程数据库端口", "3306"},
                                           {"远程数据库名称", "map_editor"},
                                           {"远程数据库用户", "root"},
                                           {"远程数据库密码", "PASSWORD_PLACEHOLDER"}};
    }
}
