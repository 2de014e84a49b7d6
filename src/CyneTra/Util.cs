/*
 * Part of the shared Util class: an overlap test for axis-aligned rectangles, a depth-first walk
 * over child transforms, and a colour parse wrapper that logs failures.
 */
using UnityEngine;
using System;
using UT_Utility;

namespace CyneTra
{
	public partial class Util
	{
		public static Boolean IsCollsionWithRect (Rect rect1, Rect rect2)
		{
			return IsCollsionWithRect (rect1.x, rect1.y, rect1.width, rect1.height, rect2.x, rect2.y, rect2.width, rect2.height);
		}

		/// <summary>
		/// 判断矩形是否有碰撞
		/// </summary>
		public static Boolean IsCollsionWithRect (float x1, float y1, float w1, float h1, float x2, float y2, float w2, float h2)
		{
			// Edges that only touch count as no overlap: with x1=0, w1=1 and x2=1, x1+w1<=x2 holds
			// and the result is false.
			if (x1 >= x2 && x1 >= x2 + w2) //AB两个矩形的x区域不相交
				return false;
			if (x1 <= x2 && x1 + w1 <= x2) //同上
				return false;
			if (y1 >= y2 && y1 >= y2 + h2) //AB两个矩形的y区域不相交
				return false;
			if (y1 <= y2 && y1 + h1 <= y2) //同上
				return false;
			return true;
			
		}  
		
		/// <summary>
		/// 深度优先遍历所有子节点, 每个子节点先回调, 再遍历其子节点
		/// </summary>
		public static void TraverseChild (Transform tran, Action<Transform> complete)
		{
			for (int i = 0; i < tran.childCount; i++) {
				
				var child = tran.GetChild (i);
				
				// A null callback skips the whole walk, including the recursion.
				if (complete != null) {
						
					complete (child);
						
					// Pre-order: each child is visited, then its own subtree, and only then its
					// next sibling.
					TraverseChild (child, complete);
				}
			}
		}

		public static Color ToColor (string txt)
		{
			Color retval = Color.white;

			// Calls a ToColor overload that returns an error message; a non-empty message is
			// logged, and retval is returned as that overload left it.
			string retstr = ToColor (txt, out retval);

			if (! string.IsNullOrEmpty (retstr))
				Debugger.LogError (retstr);

			return retval;
			
		}
	}
}
