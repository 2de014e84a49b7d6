using UnityEngine;

namespace CyneTra
{
	public partial class Util
	{
		/// <summary>
		/// Parses "r,g,b" or "r,g,b,a" with 0-255 channels; returns null when it parsed, else the error.
		/// </summary>
		public static string ToColor (string txt, out Color color)
		{
			color = Color.white;
			string[] parts = txt.Split (',');
			if (parts.Length != 3 && parts.Length != 4)
				return string.Format ("颜色[{0}]格式不对,应为r,g,b或r,g,b,a", txt);
			float[] rgba = { 255, 255, 255, 255 };
			for (int i = 0; i < parts.Length; ++i) {
				int value;
				if (!int.TryParse (parts [i].Trim (), out value))
					return string.Format ("颜色[{0}]的第{1}个分量不是整数", txt, i + 1);
				rgba [i] = value;
			}
			color = new Color (rgba [0] / 255f, rgba [1] / 255f, rgba [2] / 255f, rgba [3] / 255f);
			return null;
		}
	}
}
