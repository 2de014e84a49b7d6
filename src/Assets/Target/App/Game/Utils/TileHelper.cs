/*
 * Enumerates 2D offsets as boxed Vector2 values by running both coordinates over a doubled index
 * range and folding each index into an alternating signed offset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Target.App.Game.Utils
{
	public class TileHelper
	{
		public class TileAroundOffsetEnumeratable: IEnumerable
		{
			protected int mMapPosX, mMapPosY;

			protected int mMin, mMax;

			protected bool mIgnoreAStarState;

			public TileAroundOffsetEnumeratable (int min, int max)
			{
				// Doubling the bounds gives each offset its own index, so successive indexes
				// alternate in sign.
				mMin = min * 2;
				mMax = max * 2 + 1;
			}

			public IEnumerator GetEnumerator ()
			{
				// Vector2 is a struct, so each yield boxes a copy, and reusing curPos does not
				// change values already returned.
				Vector2 curPos = new Vector2 ();
				for (int iY = mMin; Mathf.Abs (iY) <= mMax; iY++) {
					for (int iX = mMin; Mathf.Abs (iX) <= mMax; iX++) {
						// An odd index gives i/2 and an even one gives -i/2: for min 0 and max 1
						// the indexes 0,1,2,3 yield 0,0,-1,1.
						curPos.x = (iX % 2 != 0) ? iX / 2 : -iX / 2;
						curPos.y = (iY % 2 != 0) ? iY / 2 : -iY / 2;
						yield return curPos;
					}
				}
			}
		}

		public static TileAroundOffsetEnumeratable CreateTileAroundOffsetEnumrator(int min, int max)
		{
			return new TileAroundOffsetEnumeratable(min, max);
		}
	}
}
