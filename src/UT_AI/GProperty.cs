/*
 * Shows the properties of the GNode that holds the graph lock, in a single panel created on first
 * use. On creation it sets itself as the Graph.lockGraph handler: locking a GNode shows that node
 * and any unlock clears the panel. Locking a graph that is not a GNode leaves the previous node
 * shown.
 */
using UnityEngine;
using UT_UI;

namespace UT_AI
{
	public class GProperty : GWindow
	{
		private static GProperty m_singleton = null;

		private GNode m_lockNode;

		public static GProperty singleton
		{
			get
			{
				if (m_singleton == null)
				{
					m_singleton = Graph.Create<GProperty>(155, 30, 200, 512, "属性面板");
				}
				return m_singleton;
			}
		}

		protected override void OnCreate(params object[] args)
		{
			base.OnCreate(args);
			// Plain assignment, so this replaces any handler set before.
			Graph.lockGraph = this.LockGraph;
		}

		private void LockGraph(Graph graph)
		{
			if (graph == null)
			{
				m_lockNode = null;
			}
			else
			{
				GNode node = graph as GNode;
				if (node != null)
				{
					m_lockNode = node;
				}
			}
		}

		protected override void OnRender()
		{
			if (m_lockNode != null)
			{
				m_lockNode.RenderProperty();
			}
		}
	}
}
