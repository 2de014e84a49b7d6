/*
 * Base for the tool windows. It takes an optional title from args[0], draws a float/dock toggle
 * and a scroll view around the content, and has a resize handle in the bottom-right corner. OnLock
 * and OnUnlock are empty here, so clicking a tool window never takes the graph lock or calls
 * lockGraph.
 */
using UnityEngine;
using System;

namespace UT_AI
{
	public class GWindow : Graph
	{
		private string m_name = string.Empty;
		protected bool m_isResize;
		protected Vector2 m_scroll = Vector2.zero;
		private bool m_dockable = true;

		public static Action<GWindow> resizeWindow;

		public override string name { get { return string.IsNullOrEmpty(this.m_name) ? base.name : this.m_name; } }
		public bool isResize { get { return m_isResize; } }

		protected override void OnCreate(params object[] args)
		{
			if (args.Length > 0)
			{
				this.m_name    = args[0] as string;
			}
			// Every window starts in the non-dockable state, whatever the field initializer says.
			this.m_dockable = false;
		}

		protected override void OnLock()
		{

		}

		protected override void OnUnlock()
		{

		}

		protected override void OnBeginRender()
		{
			this.m_dockable = GUILayout.Toggle(this.m_dockable, this.m_dockable ? "<color=#00ff00>浮动</color>" : "<color=#ff0000>停靠</color>");
			// Subclass OnRender content is drawn inside this scroll view, which OnEndRender
			// closes.
			this.m_scroll  = GUILayout.BeginScrollView(this.m_scroll);
		}

		protected override void OnRender()
		{

		}

		protected override void OnEndRender()
		{
			GUILayout.EndScrollView();

			// A 16x16 handle placed 20 px in from the bottom-right corner, in the window's own
			// coordinates.
			Rect rect = new Rect(m_rect.width - 20, m_rect.height - 20, 16, 16);
			GUILayout.Space(24);
			GUI.Box(rect, string.Empty, "scale");
			m_isResize = rect.Contains(Event.current.mousePosition);
			if (resizeWindow != null)
			{
				// Sent every time the window contents are drawn: this window while the mouse is
				// over the handle, otherwise null.
				resizeWindow(m_isResize ? this : null);
			}
			if (!m_isResize)
			{
				int hotControl = GUIUtility.hotControl;
				int keyboard   = GUIUtility.keyboardControl;
				// When not dockable, the hot and keyboard controls are cleared before DragWindow
				// and put back afterwards.
				if (!this.m_dockable)
				{
					GUIUtility.hotControl     = 0;
					GUIUtility.keyboardControl = 0;
				}
				GUI.DragWindow(this.m_hitRect);
				if (!this.m_dockable)
				{
					GUIUtility.hotControl      = hotControl;
					GUIUtility.keyboardControl = keyboard;
				}
			}
		}

		public override void Adjust(float x, float y, float width, float height)
		{
			// Example: Adjust(0, 0, 100, 300) gives a 128 x 300 window, since width and height
			// never go below 128 and 256.
			width  = Math.Max(width,  128);
            height = Math.Max(height, 256);
			base.Adjust(x, y, width, height);
		}
	}
}
