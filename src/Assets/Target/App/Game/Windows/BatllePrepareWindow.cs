/*
 * Pre-battle screen with six player header slots. InitWithUsers hides every slot, sorts the users
 * so the local player comes first, then teammates, then opponents, and fills the slots in that
 * order. Teammates fill from the first slot and others from the middle, and each filled slot is
 * recorded by user id. SetUserHeaderAsLoaded later turns on the glow of a slot found by id. Hiding
 * the window clears that mapping, so ids resolve only after InitWithUsers has run again.
 */
using com.chameleon.moba.entitys;
using com.chameleon.network;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CyneTra;
using UT_Utility;
using Assets.Target.App.Game.Modules;
using com.chameleon.moba.util;


namespace Assets.Target.App.Game.Windows
{
	/// <summary>
	/// 战斗准备窗口
	/// </summary>
	public class BatllePrepareWindow : Window
	{
		/// <summary>
		/// Slot order matters: the first half are the left slots and the second half the right
		/// slots, as InitWithUsers indexes them.
		/// </summary>
		List<GameObject> mUserHeaders = new List<GameObject> ();

		//mapTo userid
		Dictionary<int, GameObject> mUserHeadersMapping = new Dictionary<int, GameObject> ();

		protected void Log (string format, params object[] para)
		{
			Debugger.Log ("<color=#00FFFF>BatllePrepareWindow:{0}</color>", string.Format (format, para));
		}

		protected override void OnInitialize ()
		{
			base.OnInitialize ();

			mUserHeaders.Add (GetGameObject ("PlayerHeadLineLeft1"));
			mUserHeaders.Add (GetGameObject ("PlayerHeadLineLeft2"));
			mUserHeaders.Add (GetGameObject ("PlayerHeadLineLeft3"));
			mUserHeaders.Add (GetGameObject ("PlayerHeadLineRight1"));
			mUserHeaders.Add (GetGameObject ("PlayerHeadLineRight2"));
			mUserHeaders.Add (GetGameObject ("PlayerHeadLineRight3"));
		}

		protected void clear ()
		{
			mUserHeadersMapping.Clear ();
		}

		/// <summary>
		/// exclude myself, to sub
		/// </summary>
		/// <returns>The MMO user sort factor.</returns>
		/// <param name="target">Target.</param>
		protected int getMMOUserSortFactor (Faction myFaction, MMO_User target)
		{
			// Gives 0 for the local user, 10 for a teammate and 100 for an opponent; the comparer
			// subtracts these, so a teammate against an opponent gives -90 and the teammate sorts
			// first.
			if (target.IsMine) {
				return 0;
			}
			return target.getFaction () == myFaction ? 10 : 100;
		}

		public void InitWithUsers (List<MMO_User> users, MMO_User myself)
		{
			//hide all
			foreach (GameObject child in mUserHeaders) {
				child.SetActive (false);
			}

			if (myself == null)
				return;

			// Sorts the caller's list in place.
			users.Sort ((MMO_User left, MMO_User right) => {
				return getMMOUserSortFactor (myself.getFaction (), left) - getMMOUserSortFactor (myself.getFaction (), right);

			});

			// Left slots start at 0 and right slots at Count/2, which is 3 with six slots.
			int iLeft = 0, iRight = mUserHeaders.Count / 2;
			foreach (MMO_User user in users) {
				int index = 0;
				if (user.getFaction () != myself.getFaction ()) {
					index = iRight++;
				} else {
					index = iLeft++;
				}
				// Indexes are not capped per side: a fourth teammate gets index 3, the first right
				// slot, and only indexes past the last slot are skipped.
				if (index < mUserHeaders.Count) {
					GameObject goUserHandler = mUserHeaders [index];
					setUserHeader (goUserHandler, user);
					// Dictionary.Add throws on a user id that is already mapped, and the mapping
					// is emptied only on hide.
					mUserHeadersMapping.Add (user.getId (), goUserHandler);
				}
			}
			// The local player's header is marked loaded at once.
			SetUserHeaderAsLoaded (myself.getId ());
		}

		protected Sprite getSpriteByAvatarID (int avatarID)
		{
			var sprite = AssetLoader.LoadAsset<Sprite> (ManifestType.window, "texture/battle.assetbundle", string.Format ("battle_avatar_head_{0}", avatarID));
			return sprite;

		}

		protected void setUserHeader (GameObject goUserHandler, MMO_User user)
		{
			goUserHandler.SetActive (true);

			goUserHandler.GetComponentByPath<Text> ("Text", false).text = user.DisplayName;
			// The avatar id is the display value truncated to a byte, which builds the sprite name
			// battle_avatar_head_<id> in the battle texture bundle.
			goUserHandler.GetComponentByPath<Image> ("Image", false).sprite = getSpriteByAvatarID ((byte)user.getDisplay ());

			// The glow stays off until SetUserHeaderAsLoaded is called for this user's id.
			goUserHandler.GetComponentByPath<Image> ("img_glow", false).gameObject.SetActive (false);

			var paintMgrModule = Module.FindModule<PaintManagerModule> ();
			// Without a PaintManagerModule, the background keeps its prefab colour and nothing is
			// logged.
			if (paintMgrModule != null) {
				var effectColor = paintMgrModule.GetEffectColor ((byte)user.getFaction ());
				goUserHandler.GetComponentByPath<Image> ("img_bg", false).color = effectColor;

				Log ("setUserHeader[{0}]:({1}:{2})", user.DisplayName, user.getAvatar (), user.getFaction ());
			}


		}

		public void SetUserHeaderAsLoaded (int playerId)
		{
			GameObject goUserHandler = null;
			if (mUserHeadersMapping.TryGetValue (playerId, out goUserHandler)) {
				goUserHandler.GetComponentByPath<Image> ("img_glow", false).gameObject.SetActive (true);
			}
		}

		protected override void OnShow ()
		{
			base.OnShow ();
		}

		protected override void OnHide ()
		{
			base.OnHide ();
			clear ();
		}

		protected override void OnFinalize ()
		{
			base.OnFinalize ();
		}
	}
}
