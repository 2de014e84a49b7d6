/*
 * Shows the blackboards as a radio list in a single window that is created on first use. The
 * boards and their display names sit in two parallel lists that Add, Remove and Rename keep at the
 * same indices. The radio row index is both the selection and the index used by select. Adding a
 * board moves the selection onto it.
 */
using System.Collections.Generic;
using UnityEngine;
using UT_UI;

namespace UT_AI
{
	public class GBBList : GWindow
	{
		private static GBBList m_singleton = null;

		private List<Blackboard> m_boardList = new List<Blackboard>();

		private List<string> m_nameList = new List<string>();

		/// <summary>
		/// Selected radio row, also used as an index into m_boardList; any value out of range makes
		/// select return null.
		/// </summary>
		private int m_index;

		public static GBBList singleton
		{
			get
			{
				if (m_singleton == null)
				{
					// Created lazily at a fixed position and size; the title argument becomes the
					// window name through GWindow.OnCreate.
					m_singleton = Graph.Create<GBBList>(20, 300, 128, 256, "黑板列表");
				}
				return m_singleton;
			}
		}

		public List<Blackboard> treeList { get { return m_boardList; } }
		public Blackboard this[string name]
		{
			get
			{
				return m_boardList.Find(delegate (Blackboard target)
				{
					return target.name == name;
				});
			}
		}

		public Blackboard select
		{
			get
			{
				if (m_index >= 0 && m_index < m_boardList.Count)
				{
					return m_boardList[m_index];
				}
				return null;
			}
		}

		protected override void OnRender()
		{
			this.m_index = UIHelper.Radio(this.m_index, m_nameList.ToArray(), 1, 100, this.OnSelect);
		}

		private void OnSelect(string target)
		{
		}

		public void Add(params Blackboard[] boards)
		{
			for (int i = 0; i < boards.Length; ++i)
			{
				Blackboard board = boards[i];
				// Boards are compared by reference, so a board already listed is skipped, but two
				// different boards with the same name can both be added.
				if (m_boardList.Find(delegate (Blackboard target) { return board == target; }) == null)
				{
					this.m_index = m_boardList.Count;
					m_boardList.Add(board);
					m_nameList.Add(board.name);
				}
			}
		}

		public void Remove(params Blackboard[] boards)
		{
			for (int i = 0; i < boards.Length; ++i)
			{
				Blackboard board = boards[i];
				if (m_boardList.Find(delegate (Blackboard target) { return board == target; }) != null)
				{
					// Each removal moves the selection back one row, never below 0.
					this.m_index = Mathf.Max(0, this.m_index - 1);
					m_boardList.Remove(board);
					m_nameList.Remove(board.name);
				}
			}
		}

		public void Clear()
		{
			// m_index is left as it was, so select returns null until Add appends a board and
			// resets the index.
			m_boardList.Clear();
			m_nameList.Clear();
		}

		public void Rename(Blackboard board, string name)
		{
			int count = m_boardList.FindIndex(delegate (Blackboard target) { return board == target; });
			if (count != -1)
			{
				this.m_index = count;
				board.Rename(name);
				m_nameList[m_index] = name;
			}
		}
	}
}
