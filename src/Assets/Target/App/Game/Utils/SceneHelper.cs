/*
 * Static helpers that switch parts of the scene on or off: the main and minimap cameras, the main
 * light, the static scene objects and the window root. Each target is looked up by name or path
 * through Agent, and the call does nothing when the lookup returns null. Enabling a camera goes
 * through SetCameraEnable, which deactivates the object of each camera in Camera.allCameras,
 * activates the target, and then reactivates only those that were active and enabled beforehand.
 */
using System.Collections.Generic;
using UnityEngine;
using CyneTra;

namespace Assets.Target.App.Game.Utils
{
	/// <summary>
	/// 场景助手
	/// </summary>
	public class SceneHelper
	{
		// 使一个相机生效
		protected static void SetCameraEnable (Camera cameratoSet)
		{
			// Records which cameras were running before all of them are switched off, so that only
			// those come back afterwards.
			List<Camera> enabledCameras = new List<Camera> ();
			foreach (Camera camera in Camera.allCameras) {
				if (camera.isActiveAndEnabled)
					enabledCameras.Add (camera);
				camera.gameObject.SetActive (false);
			}
			// 在游戏中常态相机是禁用的, 这里需要启用他才能用
			cameratoSet.enabled = true;

			cameratoSet.gameObject.SetActive (true);

			// 重新初始化相机
			foreach (Camera enabledCamera in enabledCameras)
				enabledCamera.gameObject.SetActive (true);
		}

		/// <summary>
		/// 设置主相机可用
		/// </summary>
		/// <param name="enable">是否生效, 否则关闭渲染, 以节约效率.</param>
		public static void SetMainCameraEnable (bool enable)
		{
			GameObject goMainCamera = Agent.scenes.GetGameObject ("相机");
            if (null != goMainCamera)
            {
                // Disabling only turns off the Camera component; the GameObject and the other
                // cameras are left as they are.
                if (enable)
                    SetCameraEnable(goMainCamera.GetComponent<Camera>());
                else
                    goMainCamera.GetComponent<Camera>().enabled = enable;
            }
		} 

		/// <summary>
		/// must equals the operation to SetMainCameraEnable
		/// </summary>
		/// <param name="enable">If set to <c>true</c> enable.</param>
		public static void SetMiniMapCameraEnable(bool enable)
		{
            GameObject goMiniMapCamera = Agent.scenes.GetGameObject("正交相机小地图");
            if (null != goMiniMapCamera)
            {
                if (enable)
                    SetCameraEnable(goMiniMapCamera.GetComponent<Camera>());
                else
                    goMiniMapCamera.GetComponent<Camera>().enabled = enable;
            }
		}

		public static void SetMainLightEnable (bool enable)
		{
			// Unlike the cameras, the light and the static items are found by a path under the
			// scene root rather than by name through Agent.scenes.
			GameObject goMainLight = UT_Utility.Helper.FindGameObjectByPath (Agent.scenes.gameObject, "灯光");
			if (null != goMainLight) {
				goMainLight.GetComponent<Light> ().enabled = enable;
			}
		}

		public static void SetSceneStaticItemsEnable (bool enable)
		{
			
			GameObject goStaticItems = UT_Utility.Helper.FindGameObjectByPath (Agent.scenes.gameObject, "测试场景/Static");
			if (null != goStaticItems) {
				goStaticItems.SetActive (enable);
			}
		}

		public static void SetWindowEnable (bool enable)
		{
			// Toggles the whole window root object, so the windows under it become inactive or
			// active together.
			if (Agent.windows != null) {
                Agent.windows.gameObject.SetActive(enable);
			}
		}

	}
}
