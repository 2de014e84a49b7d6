/*
 * Base of every editor window: wraps GUILayout.Window and runs the begin, render and end hooks
 * inside it. Only one graph holds the static lock at a time. Locking another graph first unlocks
 * the current holder, and every lock or unlock is reported to lockGraph. Create must be used
 * instead of new, so that Adjust, the window id and OnCreate run in that order.
 */
using System;
using UnityEngine;
using CyneTra;

namespace UT_AI
{
	public class Graph
	{
		protected static Graph m_locker = null;

		protected int m_id;
		protected Rect m_rect = Rect.zero;
		protected Rect m_hitRect = Rect.zero;
		protected bool m_isHit;
		private bool m_isDrag;
		protected bool m_isLock;

		public static Action<Graph> lockGraph;

		public virtual string name { get { return "未命名"; } }
		public Rect rect { get { return m_rect; } }
		public bool isHit { get { return m_isHit; } }
		public static Graph  locker { get { return m_locker; } }

		public static T Create<T>(float x, float y, float width, float height, params object[] args) where T : Graph, new()
		{
			T t = new T();
			t.Adjust(x, y, width, height);
			// The id returned by Token<Graph>.Vaule is the window id passed to GUILayout.Window.
			t.m_id = (int)Token<Graph>.Vaule;
			t.OnCreate(args);
			return t;
		}

		protected virtual void OnCreate(params object[] args)                        { }

		protected virtual void OnBeginRender()                                       { }
		protected virtual void OnRender()                                            { }
		/// <summary>
		/// By default the whole window, through m_hitRect, acts as a drag area.
		/// </summary>
		protected virtual void OnEndRender()                                         { GUI.DragWindow(m_hitRect); }

		protected virtual void OnLock()
		{
			// Locking the graph that already holds the lock does nothing, so lockGraph is not
			// called again.
			if (m_locker != this)
			{
				if (m_locker != null)
				{
					m_locker.Unlock();
				}
				m_isLock = true;
				m_locker = this;
				if (lockGraph != null)
				{
					lockGraph(this);
				}
			}
		}
		protected virtual void OnUnlock()
		{
			m_isLock = false;
			m_locker = null;
			if (lockGraph != null)
			{
				lockGraph(null);
			}
		}
		protected virtual void OnDelete()                                            { }
		protected virtual void OnDrag()                                              { }

		public virtual void Render()
		{
			GUI.Box(m_rect, string.Empty, m_isLock ? "window_highlight" : "window_shadow");
			Rect rect = m_rect;
			this.m_rect = GUILayout.Window(m_id, m_rect, OnWindow, name, "window");
			m_isHit = m_rect.Contains(Event.current.mousePosition);
			// A rect that changed while the mouse was over it counts as a drag; OnWindow has
			// already run during this call, so OnDrag fires the next time the contents are drawn.
			if (m_isHit && m_rect != rect)
			{
				m_isDrag = true;
			}
		}

		private void OnWindow(int nID)
		{
			Event e = Event.current;
			// A left mouse press inside the window locks it; the Delete key deletes it and skips
			// drawing for that event.
			if (e.isMouse && e.button == 0 && e.type == EventType.MouseDown)
			{
				this.Lock();
			}
			if (e.isKey && e.keyCode == KeyCode.Delete && e.type == EventType.KeyDown)
			{
				this.Delete();
				return;
			}
			OnBeginRender();
			OnRender();
			OnEndRender();
			if (m_isDrag)
			{
				OnDrag();
				m_isDrag = false;
			}
		}

		public virtual void Adjust(float x, float y, float width, float height)
		{
			m_rect.Set(x, y, width, height);
			// The hit rect uses window-local coordinates and covers the whole window.
			m_hitRect.Set(0, 0, width, height);
		}

		public void Offset(float x, float y)
		{
			this.m_rect.x += x;
			this.m_rect.y += y;
		}

		public void Lock()           				  { this.OnLock(); }

		public void Unlock()         				  { this.OnUnlock(); }

		public void Delete()         				  { this.OnDelete(); }
	}
}
