/*
 * Finds routes over a grid with A*. Create wraps a caller's block array, and SetBlock edits that
 * array in place. Search runs a fresh cost, parent and closed pass on each call, then Route walks
 * the parent links back from the goal and can thin out straight runs. Steps cost 10 straight and
 * 14 diagonal, and Heuristic is the matching octile distance, so the first time the goal leaves
 * the queue its route is a shortest one. m_closeList is the only state kept between searches.
 */
using System.Collections.Generic;
using UnityEngine;
using UT_Utility;

namespace CyneTra
{
    /// <summary>
    /// A* over the map grid: blocks[z * width + x], 1 = blocked, cells outside the grid blocked.
    /// 8 neighbours; a diagonal step needs both cells beside it free, so no corner is cut.
    /// </summary>
    public class AStar
    {
        /// <summary>
        /// Indexes 0-3 are the straight steps and 4-7 the diagonals; Search relies on this split
        /// both for the step cost and for the no-corner-cutting check.
        /// </summary>
        private static readonly int[] m_dx = { 1, 0, -1, 0, 1, -1, -1, 1 };
        private static readonly int[] m_dz = { 0, 1, 0, -1, 1, 1, -1, -1 };

        private int m_width;
        private int m_height;
        private byte[] m_blocks;
        private List<Vector2> m_closeList = new List<Vector2>();

        public static AStar Create(ushort width, ushort height, byte[] blocks)
        {
            AStar aStar = new AStar();
            aStar.m_width = width;
            aStar.m_height = height;
            aStar.m_blocks = blocks;
            return aStar;
        }

        /// <summary>
        /// Cells off the grid count as blocked, so Search needs no separate bounds check for
        /// neighbours.
        /// </summary>
        private bool IsBlock(int x, int z)
        {
            return x < 0 || z < 0 || x >= m_width || z >= m_height || m_blocks[z * m_width + x] == 1;
        }

        public bool IsBlock(ushort x, ushort z)
        {
            return IsBlock((int)x, (int)z);
        }

        /// <summary>
        /// Writes into the array given to Create, which is held by reference and not copied; a cell
        /// out of range returns false and changes nothing.
        /// </summary>
        public bool SetBlock(ushort x, ushort z, bool isBlock)
        {
            if (x >= m_width || z >= m_height)
            {
                return false;
            }
            m_blocks[z * m_width + x] = (byte)(isBlock ? 1 : 0);
            return true;
        }

        /// <summary>
        /// Route cells from start to goal (both included), packed Helper.Make32(x, z); null when the goal
        /// cannot be reached. isStraight keeps only the cells where the direction changes (for movement).
        /// </summary>
        public List<uint> Search(ushort xFrom, ushort zFrom, ushort xTo, ushort zTo, bool isStraight)
        {
            m_closeList.Clear();
            // Only the start's range is checked, so a blocked start still searches, while a goal
            // off the grid counts as blocked; when start equals goal the route is that single
            // cell.
            if (xFrom >= m_width || zFrom >= m_height || IsBlock(xTo, zTo))
            {
                return null;
            }
            int start = zFrom * m_width + xFrom;
            int goal = zTo * m_width + xTo;
            int[] cost = new int[m_width * m_height];
            int[] parent = new int[cost.Length];
            bool[] closed = new bool[cost.Length];
            for (int i = 0; i < cost.Length; ++i) cost[i] = int.MaxValue;
            PriorityQueue<int, int> open = new PriorityQueue<int, int>();
            cost[start] = 0;
            parent[start] = -1;
            open.Enqueue(start, Heuristic(xFrom, zFrom, xTo, zTo));
            while (open.Count > 0)
            {
                int cell = open.Dequeue();
                // A cell can be queued several times as cheaper costs are found; the stale,
                // costlier copies are skipped here.
                if (closed[cell]) continue;
                if (cell == goal)
                {
                    return Route(parent, goal, isStraight);
                }
                closed[cell] = true;
                int x = cell % m_width, z = cell / m_width;
                m_closeList.Add(new Vector2(x, z));
                for (int d = 0; d < 8; ++d)
                {
                    int nx = x + m_dx[d], nz = z + m_dz[d];
                    if (IsBlock(nx, nz) || (d >= 4 && (IsBlock(nx, z) || IsBlock(x, nz)))) continue;
                    int next = nz * m_width + nx;
                    int newCost = cost[cell] + (d < 4 ? 10 : 14);
                    if (closed[next] || newCost >= cost[next]) continue;
                    cost[next] = newCost;
                    parent[next] = cell;
                    open.Enqueue(next, newCost + Heuristic(nx, nz, xTo, zTo));
                }
            }
            return null;
        }

        private static int Heuristic(int x0, int z0, int x1, int z1)
        {
            int dx = System.Math.Abs(x1 - x0), dz = System.Math.Abs(z1 - z0);
            // Gives 14 per diagonal plus 10 per remaining straight step: dx 3, dz 1 gives 40 - 6 =
            // 34 = 14 + 20.
            return 10 * (dx + dz) - 6 * System.Math.Min(dx, dz);
        }

        private List<uint> Route(int[] parent, int goal, bool isStraight)
        {
            List<int> cells = new List<int>();
            for (int cell = goal; cell != -1; cell = parent[cell])
            {
                cells.Add(cell);
            }
            cells.Reverse();
            List<uint> route = new List<uint>();
            for (int i = 0; i < cells.Count; ++i)
            {
                int x = cells[i] % m_width, z = cells[i] / m_width;
                // A middle cell is dropped when the step into it equals the step out of it:
                // (0,0),(1,0),(2,0),(2,1) becomes (0,0),(2,0),(2,1), and both ends stay.
                if (isStraight && i > 0 && i < cells.Count - 1
                    && x - cells[i - 1] % m_width == cells[i + 1] % m_width - x
                    && z - cells[i - 1] / m_width == cells[i + 1] / m_width - z)
                {
                    continue;
                }
                route.Add(Helper.Make32((ushort)x, (ushort)z));
            }
            return route;
        }

        /// <summary>
        /// Cells closed by the last search that found no route, as (x, z).
        /// </summary>
        public List<Vector2> GetCloseList()
        {
            // Returns a copy, so changes the caller makes to it leave the search's list untouched.
            return new List<Vector2>(m_closeList);
        }

        public void Destroy()
        {
            // After this call, neither Search nor GetCloseList can run, because both use
            // m_closeList.
            m_blocks = null;
            m_closeList = null;
        }
    }
}
