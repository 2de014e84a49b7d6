/*
 * Draws one behavior tree Node as a draggable window, with an input pin above it and output pins
 * along its bottom, and draws Bezier links between nodes. The kind of the Node passed at creation
 * decides whether it has input and output pins. Each Render recomputes the output pin count from
 * the child count, and GetPinOutRect and RenderLine reuse that count. Pressing the mouse on an
 * output pin reports the node and pin index through selectPin. Dragging re-sorts the parent's
 * children, and deleting detaches the node from its parent and releases the lock.
 */
using System;
using UnityEngine;
using UT_UI;

namespace UT_AI
{
	public class GNode : Graph
	{
		/// <summary>
		/// Called with this node and the output pin index when the mouse goes down over that pin.
		/// </summary>
		public static Action<GNode, int> selectPin;

		protected Node m_node;
		protected int m_pinInCount;
		protected int m_pinOutCount;
		protected bool m_isPin;

		public EKind kind { get { return m_node == null ? EKind.Node : m_node.kind; } }
		public override string name { get { return m_node == null ? base.name : m_node.name; } }
		public bool havePin { get { return m_node == null ? false : m_node.spawn; } }
		public bool isPin { get { return m_isPin; } }

		protected override void OnCreate(params System.Object[] args)
		{
			// args[0] must be a Node; kinds other than Tree, Branch and Leaf get no pins at all.
			m_node = args[0] as Node;
			if (m_node.kind == EKind.Tree)
			{
				this.m_pinOutCount = 1;
			}
			else if (m_node.kind == EKind.Branch)
			{
				this.m_pinInCount  = 1;
				this.m_pinOutCount = 1;
			}
			else if (m_node.kind == EKind.Leaf)
			{
				this.m_pinInCount = 1;
			}
		}

		protected override void OnRender()
		{
			if (m_node != null)
			{
				m_node.RenderNode();
			}
		}

		protected override void OnDrag()
		{
			if (m_node != null && m_node.parent != null)
			{
				// Moving a node can change its place among its siblings, so the parent re-sorts
				// its children after every drag.
				m_node.parent.SortChildren();
			}
		}

		protected override void OnDelete()
		{
			if (m_node != null && m_node.parent != null)
			{
				// After detaching, any held lock is released so the property panel stops showing a
				// node that has left the tree.
				m_node.parent.RemoveChild(m_node);
				if (locker != null)
				{
					locker.Unlock();
				}
			}
		}

		public void RenderProperty()
		{
			if (m_node != null)
			{
				m_node.Property();
			}
		}

		public T GetComposite<T>() where T : NComposite
		{
			// Returns null when the node is not of type T.
			return m_node as T;
		}

		public Rect GetPinInRect(float width = 10, float height = 10)
		{
			Rect rect = Rect.zero;
			// The y value works out to yMin - 12, so the pin centre sits 12 px above the top edge;
			// for example, y 100 with height 50 gives a centre at (xMin + width/2, 88).
			rect.center = new Vector2(m_rect.width * 0.5f + m_rect.xMin, m_rect.yMax - m_rect.height - 12);
			rect.width  = width;
			rect.height = height;
			return rect;
		}

		public Rect GetPinOutRect(int count, int index, float width = 10, float height = 10)
		{
			Rect rect = Rect.zero;
			if (index >= 0 && index < m_pinOutCount)
			{
				rect.width  = width;
				rect.height = height;
				// Pins split the width evenly and sit 6 px below the bottom edge; for example,
				// width 120 with count 3 puts index 1 at xMin + 60. An index outside
				// 0..m_pinOutCount-1 returns Rect.zero.
				rect.center = new Vector2(m_rect.width / count * (index + 0.5f) + m_rect.xMin, m_rect.yMax + 6);
			}
			return rect;
		}

		public override void Render()
		{
			base.Render();

			if (m_pinInCount > 0)
			{
				Rect rect = new Rect(m_rect.x, m_rect.yMax - m_rect.height - 4, m_rect.width, 12);
				GUI.Box(rect, string.Empty, new GUIStyle("pin_box"));

				Rect r = GetPinInRect();
				if (m_node.parent != null)
				{
					GUI.Box(r, string.Empty, "pin_full");
				}
				else
				{
					GUI.Box(r, string.Empty, "pin_empty");
				}
			}
			if (m_pinOutCount > 0)
			{
				// One pin per child, but at least one, so a node with no children still shows a
				// free pin to drag from.
				m_pinOutCount = Math.Max(1, m_node.childCount);
				Rect rect = new Rect(m_rect.x, m_rect.yMax - 4, m_rect.width, 12);
				GUI.Box(rect, string.Empty, new GUIStyle("pin_box"));
				for (int i = 0; i < m_pinOutCount; ++i)
				{
					Rect r = GetPinOutRect(m_pinOutCount, i);
					if (m_node.childCount > 0)
					{
						GUI.Box(r, string.Empty, "pin_full");
					}
					else
					{
						GUI.Box(r, string.Empty, "pin_empty");
					}
					// Overwritten on every pass, so after the loop isPin reflects only the last
					// output pin.
					m_isPin = r.Contains(Event.current.mousePosition);
					if (m_isPin && Event.current.type == EventType.MouseDown && selectPin != null)
					{
						selectPin(this, i);
					}
				}
			}
		}

		public bool Connect(Node target)
		{
			// True only when AddChild returns the same node it was given.
			return target == m_node.AddChild(target, true);
		}

		public void RenderLine(int index, Vector2 to)
		{
			if (m_pinOutCount > 0)
			{
				Rect from = GetPinOutRect(m_pinOutCount, index);
				Vector2 fromPos = from.center;
				Color color = new Color(0.5f, 0.5f, 0.8f, 0.8f);
				// The control points equal the endpoints, so this preview link is drawn as a
				// straight line to the mouse point.
				UIHelper.DrawBezier(fromPos, to, fromPos, to, color, null, 5);
			}
		}

		public void RenderLine(GNode toNode)
		{
			if (m_pinOutCount > 0)
			{
				// The pin for a link is the child's position in this node's child list, which
				// SortChildren can change.
				int pinIndex = m_node.GetIndex(toNode.m_node);
				Rect fromRect = GetPinOutRect(m_pinOutCount, pinIndex);
				Rect toRect = toNode.GetPinInRect();
				Vector2 fromPos = fromRect.center;
				Vector2 toPos = toRect.center;
				float horzDistanceRatio = 0.8f;
				float horzDistance = Mathf.Abs(fromPos.x - toPos.x) * horzDistanceRatio;
				float vertDistance = Mathf.Abs(fromPos.y - toPos.y) * horzDistanceRatio;
				Vector2 fromOffset = Vector2.zero;
				Vector2 toOffset   = Vector2.zero;
				// Control points are pushed outward by 0.8 of the gap, only where an endpoint lies
				// on or beyond its node's edge. Example: the out pin's y is yMax + 6, which is at
				// least yMax, so fromOffset.y = +vert; the in pin's y is yMin - 12, at most
				// rect.y, so toOffset.y = -vert. The curve therefore leaves downward and enters
				// from above.
				if (fromPos.x <= m_rect.x)
				{
					fromOffset.x = -horzDistance;
				}
				else if (fromPos.x >= m_rect.xMax)
				{
					fromOffset.x = horzDistance;
				}
				if (fromPos.y <= m_rect.y)
				{
					fromOffset.y = -vertDistance;
				}
				else if (fromPos.y >= m_rect.yMax)
				{
					fromOffset.y = vertDistance;
				}
				if (toPos.x <= toNode.rect.x)
				{
					toOffset.x = -horzDistance;
				}
				else if (toPos.x >= toNode.rect.xMax)
				{
					toOffset.x = horzDistance;
				}
				if (toPos.y <= toNode.rect.y)
				{
					toOffset.y = -vertDistance;
				}
				else if (toPos.y >= toNode.rect.yMax)
				{
					toOffset.y = vertDistance;
				}
				Color color = new Color(0.5f, 0.5f, 0.8f, 0.8f);
				UIHelper.DrawBezier(fromPos, toPos, fromPos + fromOffset, toPos + toOffset, color, null, 5);
			}
		}

		private void RenderLine(Vector2 from, Vector2 to)
		{

		}
	}
}
