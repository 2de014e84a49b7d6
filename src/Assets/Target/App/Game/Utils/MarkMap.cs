/*
 * A generic fixed-size grid holding one reference per cell in a row-major flat array. Get and set
 * take integer or Vector2 coordinates, and BatchSetMarks stamps one mark onto cells at offsets
 * around a point. A null cell means no mark, so TryGetMark returns false for empty cells just as
 * for coordinates outside the grid.
 */
using System.Collections.Generic;
using UnityEngine;
using Log = UT_Utility.Debugger;

namespace Assets.Target.App.Game.Utils
{
    /// <summary>
    /// The class constraint lets null stand for an empty cell.
    /// </summary>
    public class MarkMap<Mark> where Mark:class
    {
        protected Mark[] mMapData;

        public MarkMap(int width, int height)
        {
            this.Width = width;
            this.Height = height;
            // Count is the cell total, for example 4 by 3 gives 12.
            this.Count = this.Width * this.Height;

            this.mMapData = new Mark[this.Count];
        }

        public int Width { get; protected set; }

        public int Height { get; protected set; }

        public int Count { get; protected set; }

        /// <summary>
        /// Only x is range-checked here; an out-of-range y gives an index outside 0 to Count-1,
        /// which callers reject, for example width 4 with (1,3) gives 13 and (1,-1) gives -3.
        /// </summary>
        protected int getIndexByPos(int x, int y)
        {
            if (x < 0 || x >= this.Width)
                return -1;
            return (y * this.Width + x);
        }

        public void Clear()
        {
            for (int i = 0; i < this.Count; ++i)
            {
                this.mMapData[i] = default(Mark);
            }
        }

        public bool TryGetMark(Vector2 pos, ref Mark mark)
        {
            // The int cast truncates toward zero, so x = -0.5 becomes 0 and is in range, unlike
            // BatchSetMarks which floors it to -1.
            return TryGetMark((int)pos.x, (int)pos.y, ref mark);
        }

        public bool TryGetMark(int x, int y, ref Mark mark)
        {
            int index = this.getIndexByPos(x, y);
            if (index >= 0 && index < this.Count)
            {
                mark = this.mMapData[index];
                // An empty cell still writes null into mark before returning false.
                if (mark == null)
                    return false;
                return true;
            }
            // Out-of-range coordinates also reset mark to null, so a false result always leaves
            // mark null.
            mark = null;
            return false;
        }

        #region
        public bool TrySetMark(Vector2 pos, ref Mark mark)
        {
            return TrySetMark((int)pos.x, (int)pos.y, ref mark);
        }

        public bool TrySetMark(int x, int y, ref Mark mark)
        {
            int index = this.getIndexByPos(x, y);
            if (index >= 0 && index < this.Count)
            {
                // Storing null clears the cell; mark itself is not changed despite being passed by
                // reference.
                this.mMapData[index] = mark;
                return true;
            }
            return false;
        }
        #endregion

        #region BatchSetMarks
        public void BatchSetMarks(Vector2 pos, List<TVector2<sbyte>> surrounds, ref Mark mark)
        {
            // Flooring keeps negative fractions on the lower cell, so -0.5 maps to -1 and is
            // rejected.
            this.BatchSetMarks((int)Mathf.Floor(pos.x), (int)Mathf.Floor(pos.y) , surrounds, ref mark);
        }


        public void BatchSetMarks(int x, int y, List<TVector2<sbyte>> surrounds, ref Mark mark)
        {
            // Offsets that land outside the grid are skipped without error, for example offset
            // (-1,0) at (0,2) writes nothing.
            foreach (TVector2<sbyte> surround in surrounds)
            {
                int surroundX = surround.x + x;
                int surroundY = surround.y + y;
                TrySetMark(surroundX, surroundY, ref mark);
            }
        }
        #endregion

    }
}
