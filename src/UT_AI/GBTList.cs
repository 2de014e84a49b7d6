/*
 * Shows the loaded behavior trees as a radio list in a single window, with the same parallel tree
 * and name lists as the blackboard list. Choosing a row or clearing the list also unlocks
 * whichever graph holds the lock. Through Graph.lockGraph, that unlock clears the node the
 * property panel is showing.
 */
using UnityEngine;
using UT_UI;

namespace UT_AI
{
	public class GBTList : GWindow
	{
		private static GBTList m_singleton = null;

		private System.Collections.Generic.List<NBehaviorTree> m_treeList = new System.Collections.Generic.List<NBehaviorTree>();

		private System.Collections.Generic.List<string> m_nameList = new System.Collections.Generic.List<string>();

		private int m_index;

		public static GBTList singleton
		{
			get
			{
				if (m_singleton == null)
				{
					m_singleton = Graph.Create<GBTList>(20, 30, 128, 512, "行为树列表");
				}
				return m_singleton;
			}
		}

		public System.Collections.Generic.List<NBehaviorTree> treeList { get { return m_treeList; } }
		public NBehaviorTree this[string name]
		{
			get
			{
				return m_treeList.Find(delegate (NBehaviorTree target)
				{
					return target.name == name;
				});
			}
		}

		public NBehaviorTree select
		{
			get
			{
				if (m_index >= 0 && m_index < m_treeList.Count)
				{
					return m_treeList[m_index];
				}
				return null;
			}
		}

		protected override void OnRender()
		{
			this.m_index = UIHelper.Radio(this.m_index, m_nameList.ToArray(), 1, 100, this.OnSelect);
		}

		/// <summary>
		/// Passed as the callback to UIHelper.Radio; it releases the current lock so no node stays
		/// selected across the change of row.
		/// </summary>
		private void OnSelect(string target)
		{
			if (Graph.locker != null)
			{
				Graph.locker.Unlock();
			}
		}

		public void Add(params NBehaviorTree[] trees)
		{
			for (int i = 0; i < trees.Length; ++i)
			{
				NBehaviorTree tree = trees[i];
				// Compared by reference, so listing the same tree twice is ignored.
				if (m_treeList.Find(delegate (NBehaviorTree target) { return tree == target; }) == null)
				{
					// Example: with two trees listed, adding a third sets m_index to 2 before
					// appending, so the new tree becomes selected.
					this.m_index = m_treeList.Count;
					m_treeList.Add(tree);
					m_nameList.Add(tree.name);
				}
			}
		}

		public void Remove(params NBehaviorTree[] trees)
		{
			for (int i = 0; i < trees.Length; ++i)
			{
				NBehaviorTree tree = trees[i];
				if (m_treeList.Find(delegate (NBehaviorTree target) { return tree == target; }) != null)
				{
					// Example: with m_index 2, removing one tree sets it to 1, and removing from
					// index 0 leaves it at 0.
					this.m_index = Mathf.Max(0, this.m_index - 1);
					m_treeList.Remove(tree);
					m_nameList.Remove(tree.name);
				}
			}
		}

		public void Clear()
		{
			m_treeList.Clear();
			m_nameList.Clear();
			if (Graph.locker != null)
			{
				Graph.locker.Unlock();
			}
		}

		public void Rename(NBehaviorTree tree, string name)
		{
			int count = m_treeList.FindIndex(delegate (NBehaviorTree target) { return tree == target; });
			if (count != -1)
			{
				// The renamed tree becomes selected, and its name slot is updated at that same
				// index so the two lists stay aligned.
				this.m_index = count;
				tree.Rename(name);
				m_nameList[m_index] = name;
			}
		}
	}
}
