/*
 * Sets one color on the material of each object that has both a ParticleSystem and a Renderer,
 * starting with the given transform and then every transform Util.TraverseChild passes to the same
 * action.
 */
using System;
using UnityEngine;

namespace CyneTra
{
	public class ParticleSystemHelper
	{

		/// <summary>
		/// 對特效物件下得所有 ParticleSystem 材質球設置顏色
		/// 規則:所有 ParticleSystem 下的 Renderer.material 必須是實體化的(不使用 Renderer.sharedMaterial)
		/// </summary>
		public static void SetMaterialColor(Transform trans, Color color)
		{
			// Objects with only one of the two components are left untouched.
			Action<Transform> action = delegate(Transform child)
			{
				ParticleSystem ps = child.GetComponent<ParticleSystem>();
				Renderer psrenderer = child.GetComponent<Renderer>();
				if (null != ps && null != psrenderer)
				{
					// Renderer.material gives this renderer its own material instance, so shared
					// material assets keep their color.
					psrenderer.material.color = color;
				}
			};

			// The root is handled explicitly before the traversal of its children.
			action(trans);
			Util.TraverseChild(trans, action);
		}


	}
}
