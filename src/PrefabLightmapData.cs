/*
 * Restores baked lightmaps saved on a prefab: LoadLightmap installs the stored textures as the
 * scene's global lightmaps, copies each saved lightmap index and scale-offset onto the child
 * renderers, then static-batches the object. A flag turns later calls into no-ops once a load has
 * completed.
 */
using UnityEngine;
using UT_Utility;
using Log = UT_Utility.Debugger;

/// <summary>
/// 绑定
/// </summary>
public class PrefabLightmapData : MonoBehaviour
{
	[System.Serializable]
	private struct RendererInfo
	{
		public Renderer renderer;
		public int lightmapIndex;
		public Vector4 lightmapOffsetScale;
	}

	[SerializeField]
	private Texture2D[] m_lightmapColorArray;

	[SerializeField]
	private RendererInfo[] m_rendererInfoArray;

	/// <summary>
	/// Set only after batching succeeds, so an early return on missing data leaves it false and a
	/// later call tries again.
	/// </summary>
	private bool mLightmapLoaded = false;
    public void LoadLightmap()
	{
        if (mLightmapLoaded)
        {
			Log.Log("LoadingLightMap:ignore when already static batched");
            return;
        }

        Log.Log("LoadingLightMap: begin");
		if (m_lightmapColorArray == null || m_lightmapColorArray.Length == 0)
		{
			Log.LogWarning(string.Format("绑定对象<color=red>{0}</color>的光照贴图失败", gameObject.name));
			return;
		}
		// Non-directional mode needs only the color textures stored here.
		LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;
		LightmapData[] lightmaps = new LightmapData[this.m_lightmapColorArray.Length];
		for (int i = 0; i < this.m_lightmapColorArray.Length; i++)
		{
			lightmaps[i] = new LightmapData();
			lightmaps[i].lightmapColor = this.m_lightmapColorArray[i];
		}
		// Replaces the scene-wide lightmap list rather than appending to it.
		LightmapSettings.lightmaps = lightmaps;
		if (m_rendererInfoArray == null || m_rendererInfoArray.Length == 0)
		{
			Log.LogWarning(string.Format("对象<color=red>{0}</color>的光照信息为空", gameObject.name));
			return;
		}
		// Includes inactive children; renderers are matched to m_rendererInfoArray by position, so
		// the array needs at least as many entries as renderers, in the same order.
		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		for (int j = 0; j < renderers.Length; j++)
		{
			renderers[j].lightmapIndex = this.m_rendererInfoArray[j].lightmapIndex;
			renderers[j].lightmapScaleOffset = this.m_rendererInfoArray[j].lightmapOffsetScale;
		}
		// Batching runs last, after every renderer has its lightmap index and scale-offset.
		StaticBatchingUtility.Combine(gameObject);
        mLightmapLoaded = true;
        Log.Log("LoadingLightMap: end");
    }
}
