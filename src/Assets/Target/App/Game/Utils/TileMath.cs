/*
 * Builds and caches square tile neighbourhoods as lists of sbyte offset pairs, and filters one
 * offset list by another. GetTileSurroundList returns the same cached list for every call with a
 * given size, so a change made by one caller shows up in later calls. TileSlice builds a new list
 * and leaves both of its inputs unchanged.
 */
using System.Collections.Generic;

namespace Assets.Target.App.Game.Utils
{
	public static class TileMath
	{
		//tile九宫格
		private static Dictionary<int, List<TVector2<sbyte>>> mTileSurroundCache = new Dictionary<int, List<TVector2<sbyte>>> ();

		public static List<TVector2<sbyte>> GetTileSurroundList (byte surroundSize)
		{
			List<TVector2<sbyte>> tileList = null;
			if (!mTileSurroundCache.TryGetValue (surroundSize, out tileList)) {
				tileList = new List<TVector2<sbyte>> ();
				// The list is cached before it is filled; both steps happen inside this call.
				mTileSurroundCache [surroundSize] = tileList;
				// Half the size, rounded down, is the reach each way: size 3 gives -1..1 on both
				// axes (9 offsets), and size 4 gives -2..2 (25 offsets).
				sbyte offsetMin = (sbyte)(surroundSize / 2);
				sbyte offsetMax = (sbyte)(-offsetMin);
				for (sbyte iy = offsetMax; iy <= offsetMin; ++iy) {
					for (sbyte ix = offsetMax; ix <= offsetMin; ++ix) {
						tileList.Add (new TVector2<sbyte> (ix, iy));
					}
				}
			}
			return tileList;
		}

		private static int getV2Value (TVector2<sbyte> v2)
		{
			// Packs an offset into one int key as y*256+x, which is distinct for every sbyte pair
			// because x spans only 256 values; for example, (1,-1) gives -255.
			return v2.y * 256 + v2.x;
		}

		/// <summary>
		/// tiles 移除指定的 tiles, 临时用于将路点过滤不能行走的地方
		/// </summary>
		public static List<TVector2<sbyte>> TileSlice (List<TVector2<sbyte>> source, List<TVector2<sbyte>> tiles2Remove)
		{
			HashSet<int> tileswillremove = new HashSet<int> ();
			foreach (TVector2<sbyte> rm in tiles2Remove) {
				tileswillremove.Add (getV2Value (rm));
			}

			List<TVector2<sbyte>> result = new List<TVector2<sbyte>> ();

			foreach (TVector2<sbyte> pos in source) {
				int key = getV2Value (pos);

				// Matching goes by packed key because TVector2 declares no value equality here, so
				// separate instances with the same coordinates would not compare equal.
				if (!tileswillremove.Contains (key)) {
					result.Add (pos);
				}
			}

			return result;
		}
	}

	/// <summary>
	/// A mutable reference pair; instances are compared by reference unless keyed, as TileSlice
	/// does.
	/// </summary>
	public class TVector2<T>
	{
		public T x;

		public T y;

		public TVector2 ()
		{
			
		}

		public TVector2 (T x, T y)
		{
			this.x = x;
			this.y = y;
		}
	}
}
