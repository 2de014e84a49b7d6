/*
 * In-battle minimap window. A camera created from the battlemapcamera prefab renders into the
 * RawImage's render texture, and the blocker mesh is drawn through a MeshFilter and MeshRenderer
 * on the blocker container. Each role can get a coloured ring marker on the battlemap layer.
 * OnInitialize caches the containers and adds the mesh components when they are missing.
 * InitMapContentRender creates the camera on first use and points it at the texture. OnFinalize
 * destroys the camera agent.
 */
using Assets.Target.App.Game.Modules;
using com.chameleon.moba.entitys;
using com.chameleon.network;
using UnityEngine;
using UnityEngine.UI;
using CyneTra;
using UT_Utility;

namespace Assets.Target.App.Game.Windows
{
	/// <summary>
	/// 战斗内的地图界面
	/// </summary>
	public class BattleMapWindow : Window
	{

		private BattleMapModule m_BattleMapModule;
		#region UIComponents
		//BattleThumbMap 中的RawImage data source
		protected RectTransform mBlockerContainer;
		//BattleThumbMap 中的RawImage character
		protected RectTransform mPlayerContainer;
		/// <summary>
		/// The m canvas render.
		/// to draw child objects
		/// </summary>
		protected CanvasRenderer mCanvasRender;

		protected MeshRenderer mBlockerMeshRender;

		protected MeshFilter mBlockerMeshFilter;

		protected static readonly string CAMERA_NAME = "BattleMapCamera";
		/// <summary>
		/// The image map content.
		/// </summary>
		protected RawImage mImageMapContent;

		protected Agent mAgentCamera;

		#endregion


		protected override void OnInitialize ()
		{
			base.OnInitialize ();

			// A direct cast, so a module of another type throws here rather than leaving a null
			// field.
			m_BattleMapModule = (BattleMapModule)m_module;

			mBlockerContainer = GetComponent<RectTransform> ("PanelBlocker/BlockerContainer");
			mPlayerContainer = GetComponent<RectTransform> ("PanelBlocker/PlayerContainer");
			mImageMapContent = GetComponent<RawImage> ("PanelBlocker/BlockerContainer/RawImage");

			mBlockerMeshFilter = mBlockerContainer.GetComponent<MeshFilter> ();

			// Adding the components when they are absent lets setBlockerMesh assign a mesh without
			// a null check.
			if (null == mBlockerMeshFilter) {
				mBlockerMeshFilter = mBlockerContainer.gameObject.AddComponent<MeshFilter> ();
			}
			mBlockerMeshRender = mBlockerContainer.GetComponent<MeshRenderer> ();
			if (null == mBlockerMeshRender) {
				mBlockerMeshRender = mBlockerContainer.gameObject.AddComponent<MeshRenderer> ();
			}
		}

		public Vector2 getThumbMapSize ()
		{
			if (null != mBlockerContainer) {
				return mBlockerContainer.sizeDelta;
			}
			// Returns zero before OnInitialize has found the container.
			return Vector2.zero;
		}

		public void setBlockerMesh (Mesh mesh)
		{
			mBlockerMeshFilter.mesh = mesh;
		}

		#region PlayerSpot
		//创建 玩家 米字光圈
		public GameObject CreatePlayerSpot (Role role)
		{
			//自己还是友军
			Faction myFaction = Role.self.GetFaction (false);
			bool isFriend = myFaction == role.GetFaction (false);

			string strManifestBundleName = "prefab/common/circle.assetbundle";
			string strAssetName = UT_Utility.Helper.GetAssetNameFromBundleName (strManifestBundleName);
			GameObject goDistribute = AssetLoader.LoadAsset<GameObject> (ManifestType.role, strManifestBundleName, strAssetName);
			// If the marker prefab fails to load, the caller gets null and no marker is created.
			if (null == goDistribute) {
				return null;
			}
			GameObject goBlock = GameObject.Instantiate (goDistribute);
			goBlock.name = "PlayerSpot";

			goBlock.layer = LayerMask.NameToLayer ("battlemap");

			// Passing false keeps the local values set below, so the marker follows the role at 1
			// unit above its origin.
			goBlock.transform.SetParent (role.transform, false);
			goBlock.transform.localPosition = new Vector3 (0, 1.0f, 0);
			goBlock.transform.localEulerAngles = new Vector3 (-90, 0, 0);
			// Reading material gives this marker its own material instance, so the colour set
			// below affects only this marker.
			goBlock.GetComponent<MeshRenderer> ().material.shader = Shader.Find ("Unlit/Color");

			// The local player's marker is larger (0.4) and green; a teammate's is 0.35 and blue;
			// an opponent's is 0.35 and red. The z scale is 0 in all three cases.
			if (role.property.mmo_user.IsMine) {
				goBlock.transform.localScale = new Vector3 (0.4f, 0.4f, 0);
				goBlock.GetComponent<MeshRenderer> ().material.color = new Color (150.0f / 255.0f, 236f / 255.0f, 44.0f / 255.0f);
			} else if (isFriend) {
				goBlock.transform.localScale = new Vector3 (0.35f, 0.35f, 0);
				goBlock.GetComponent<MeshRenderer> ().material.color = new Color (55.0f / 255.0f, 200f / 255.0f, 255.0f / 255.0f);
			} else {
				goBlock.transform.localScale = new Vector3 (0.35f, 0.35f, 0);
				goBlock.GetComponent<MeshRenderer> ().material.color = new Color (235.0f / 255.0f, 0 / 255.0f, 0.0f / 255.0f);
			}


			return goBlock;
		}
		#endregion
		#region MapContent

		public void InitMapContentRender ()
		{
			Camera cam = ensureGetMapCamera ();
			// The cast yields null if the RawImage texture is not a RenderTexture, and the camera
			// then renders to the screen.
			cam.targetTexture = mImageMapContent.mainTexture as RenderTexture;


		}

		#endregion

		protected override void OnFinalize ()
		{
			base.OnFinalize ();
			if (mAgentCamera != null) {
				// Destroying the agent and clearing the field lets a later ensureGetMapCamera call
				// build a new camera.
				mAgentCamera.Destroy ();
				mAgentCamera = null;
			}
		}

		protected Camera ensureGetMapCamera ()
		{
			if (mAgentCamera != null) {
				// Reuses the existing camera agent, so repeated calls create only one camera.
				return mAgentCamera.GetComponent<Camera> (string.Empty);
			}
			// The camera agent is created under the scene root, not under this window.
			mAgentCamera = Agent.Create<Agent> (ManifestType.scene, "prefab/common/battlemapcamera", "正交相机小地图", Agent.scenes.gameObject, true, 1, -1f);

			float yaw = 0;



			// Adds 180 degrees of yaw when the local player is on the Red faction, so the Red side
			// sees the map turned halfway round.
			if (Singleton<BattleRoomAgent>.singleton.PlayerSelf.getFaction () == Faction.Red) {
				yaw += 180;
			}
			mAgentCamera.transform.position = new Vector3 (24.4f, 30.0f, 42.0f);
			mAgentCamera.transform.rotation = Quaternion.Euler (90, yaw, 90);

			Camera cam = mAgentCamera.GetComponent<Camera> (string.Empty);
			return cam;
		}
	}
}
