/*
 * Shows a message in one IMGUI window registered under id 0. Both static Show overloads fetch that
 * instance from m_WindowMap, format the text, center the window on screen and mark it shown. The
 * confirm overload also stores OK and Cancel callbacks and draws two buttons; the plain overload
 * draws one button that only hides the window. While shown, Render brings the window to the front
 * and focuses it on every call.
 */
using System;
using UnityEngine;

namespace UT_UI
{
	public class MessageBox : UIWindow
	{
		static MessageBox()
		{
			RegisterWindow<MessageBox>(0, "提示信息", 250, 100);
		}

		private string m_content = string.Empty;

		private Action m_onOK;

		private Action m_onCancel;

		private bool m_isConfrim;

		public static void Show(string format, params object[] args)
		{
			// Nothing happens if no window is registered under id 0.
			if (m_WindowMap.TryGetValue(0, out UIWindow value))
			{
				MessageBox messageBox = value as MessageBox;
				messageBox.m_isConfrim = false;
				messageBox.m_isShow = true;
				messageBox.m_content = string.Format(format, args);
				// Centering a 250-wide window on a 1920-wide screen gives x = 835.
				messageBox.m_rcWindow.x = (Screen.width - messageBox.m_rcWindow.width) * 0.5f;
				messageBox.m_rcWindow.y = (Screen.height - messageBox.m_rcWindow.height) * 0.5f;
			}
		}

		public static void Show(Action onOK, Action onCancel, string format, params object[] args)
		{
			if (m_WindowMap.TryGetValue(0, out UIWindow value))
			{
				MessageBox messageBox = value as MessageBox;
				messageBox.m_isConfrim = true;
				messageBox.m_isShow = true;
				messageBox.m_content = string.Format(format, args);
				messageBox.m_rcWindow.x = (Screen.width - messageBox.m_rcWindow.width) * 0.5f;
				messageBox.m_rcWindow.y = (Screen.height - messageBox.m_rcWindow.height) * 0.5f;
				messageBox.m_onOK = onOK;
				messageBox.m_onCancel = onCancel;
			}
		}

		protected override void Render()
		{
			if (m_isShow)
			{
				GUI.BringWindowToFront(m_ID);
				GUI.FocusWindow(m_ID);
				// The title color tells confirm mode apart from plain mode.
				m_Name = $"<color=#{(m_isConfrim ? "ffff22" : "22ff22")}>信息提示</color>";
				base.Render();
			}
		}

		protected override void OnRender(int nID)
		{
			// Text fills the window inside 10-unit side margins, and the button row sits 55 units
			// above the bottom edge.
			Rect contentRect = new Rect(10f, 5f, m_rcWindow.width - 20f, m_rcWindow.height - 30f);
			Rect buttonRect = new Rect(10f, m_rcWindow.height - 55f, m_rcWindow.width - 40f, 30f);
			GUILayout.BeginArea(contentRect);
			GUILayout.Label(m_content);
			GUILayout.EndArea();
			GUILayout.BeginArea(buttonRect);
			GUILayout.BeginHorizontal();
			if (m_isConfrim)
			{
				// Side spacing centers the buttons: a width of 250 gives 45 on each side of the
				// confirm pair, and 80 around the single plain button.
				float sideSpace = m_rcWindow.width * 0.5f - 80f;
				GUILayout.Space(sideSpace);
				if (GUILayout.Button("<color=#22ff22>确定</color>"))
				{
					Hide();
					m_onOK.Invoke();
				}
				GUILayout.Space(20f);
				if (GUILayout.Button("<color=#ff2222>取消</color>"))
				{
					Hide();
					m_onCancel.Invoke();
				}
				GUILayout.Space(sideSpace);
			}
			else
			{
				float sideSpace = m_rcWindow.width * 0.5f - 45f;
				GUILayout.Space(sideSpace);
				if (GUILayout.Button("<color=#22ff22>确认</color>"))
				{
					Hide();
				}
				GUILayout.Space(sideSpace);
			}
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}
	}
}
