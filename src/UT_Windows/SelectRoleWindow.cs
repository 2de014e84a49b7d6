/*
 * Character selection screen. It shows the player's name and points, toggles between two
 * professions, previews the chosen role model through a booth camera that renders into a RawImage,
 * and starts matchmaking through SelectRoleModule. OnShow picks the profession, loads the role and
 * booth, and asks the module to refresh the profile. OnFinalize destroys the role and booth, turns
 * the environment light back on and switches the battle audio. mAllButtons tracks the side buttons
 * so ShowAllButtons can reveal those that initButton hid.
 */
using Assets.Target.App.Game.Network;
using Assets.Target.App.Game.Network.Http;
using Assets.Target.App.Game.Utils;
using com.chameleon.network;
using System;
using System.Collections.Generic;
using UT_Config;
using CyneTra;
using UT_Data;
using UT_Modules;
using UT_Windows;
using UnityEngine;
using UnityEngine.UI;

namespace UT_Windows
{
    /// <summary>
    /// 选角窗口(匹配窗口)
    /// 配置： Window/Main/SelectRole.bytes
    /// </summary>
    public class SelectRoleWindow : Window
    {
        /// <summary>
        /// 渲染目标(显示上由左到右)
        /// </summary>
        private RawImage m_rimg = null;
        /// <summary>
        /// 展台
        /// </summary>
		private Agent mRoleBooth = null;
        /// <summary>
        /// 当前选中角色对象
        /// </summary>
        private Agent mRole = null;

		/// <summary>
		/// 开始战斗按钮
		/// </summary>
		private Button mBtnFight = null;

        /// <summary>
        /// Kept across shows, so the last choice stays when the session profession is NORMAL.
        /// </summary>
        private int m_profession = (int)Protocol.Types.Profession.SHADOW_LIPSTICK;
        
        private List<GameObject> mAllButtons = new List<GameObject>();

        /// <summary>
        /// 构造函数
        /// </summary>
        public SelectRoleWindow()
        {
            
        }

        /// <summary>
        /// 初始化设定
        /// </summary>
        protected override void OnInitialize()
        {
            // The texture of this image is used as the booth camera's render target in
            // LoadRoleCamera.
            m_rimg = GetComponent<RawImage>("layer_role/img_role");
			
            AttachButton("layer_role/btn_roleSwitch", OnSwitchRole);
            AttachButton("btn_fight", OnFight);
            mBtnFight = GetComponent<Button>("btn_fight");

            // The FAQ button starts visible; the Facebook and Feedback buttons stay hidden until
            // ShowAllButtons.
            initButton("layer_name/btn_FacebookLogin", false, onFacebookLogin);
            initButton("layer_name/btn_FAQ", true, onFAQClicked);
            initButton("layer_name/btn_Feedback", false, onFeedbackClicked);

        }

        /// <summary>
        /// The handler is attached even if the object is not found; only found buttons get their
        /// visibility set and are tracked.
        /// </summary>
        protected void initButton(string path, bool visible, Action<Button, object[]> call)
        {
            AttachButton(path, call);
            GameObject button = GetGameObject(path);
            if (null != button)
            {
                button.SetActive(visible);
                mAllButtons.Add(button);
            }
        }


        protected override void OnFinalize()
        {
            base.OnFinalize();
            // LoadRoleCamera turns the environment light off, so it is restored here and in
            // OnHide.
            enableEnvironmentLight(true);

            if (null != mRoleBooth)
            {
                mRoleBooth.Destroy();
            }

            if (null != mRole)
            {
                mRole.Destroy();
            }
            
            var module = Module.FindModule<GameModule>();
            module.StopAudio(UT_Modules.EMusic.battle_field_out);
            module.PlayAudio(UT_Modules.EMusic.battle_field_in);
            mAllButtons.Clear();
        }

        public void ShowAllButtons()
        {
			foreach(GameObject button in mAllButtons) {
				button.SetActive(true);
			}
        }
		
        protected override void OnShow()
        {
            SetText("layer_name/txt_name", string.Format("Player{0}", HttpClient.singleton.Session.UserId));
            SetText("layer_trophy/txt_trophy", string.Format("{0}", HttpClient.singleton.Session.Points));
            // The window comes back from the cache after a battle with the button still turned off.
            SetFightButtonEnable(true);
            
            // A session profession of NORMAL keeps the previous choice; any other value replaces
            // it.
            if (BattleRoomAgent.singleton.Session.Profession != (int)Assets.Target.App.Game.Network.Protocol.Types.Profession.NORMAL)
            {
                m_profession = BattleRoomAgent.singleton.Session.Profession;
            }
			
            SelectRole(m_profession);

			LoadRoleCamera();

			var module = m_module as SelectRoleModule;
			if (null != module)
			{
				module.doUpdateUserProfile();
			}
		}

        protected override void OnHide()
        {
            base.OnHide();
            enableEnvironmentLight(true);
        }

        public void updatePoints()
        {
            SetText("layer_trophy/txt_trophy", string.Format("{0}", HttpClient.singleton.Session.Points));
        }

        /// <summary>
        /// 响应角色切换
        /// </summary>
        /// <param name="button"></param>
        private void OnSwitchRole(Button button, object[] args)
        {
			// Toggles between the two professions; any other current value becomes
			// SHADOW_LIPSTICK.
			if (m_profession == (int)Assets.Target.App.Game.Network.Protocol.Types.Profession.SHADOW_LIPSTICK) 
			{
                m_profession = (int)Assets.Target.App.Game.Network.Protocol.Types.Profession.LIGHT_EJECTOR;
			} 
			else 
			{
                m_profession = (int)Assets.Target.App.Game.Network.Protocol.Types.Profession.SHADOW_LIPSTICK;
			}

			SelectRole(m_profession);
        }
        
        private void onFacebookLogin(Button button, object[] args)
        {
            FacebookAgent.singleton.Login();
        }

        private void onFAQClicked(Button button, object[] args)
        {
            HelpShiftHelper.singleton.ShowFAQ();
        }

        private void onFeedbackClicked(Button button, object[] args)
        {
            HelpShiftHelper.singleton.ShowConversation();
        }

        /// <summary>
        /// 选择角色
        /// </summary>
        /// <param name="profession"></param>
        private void SelectRole(int profession)
        {
            string filename = "";

			// LIGHT_EJECTOR uses ejector.png, and every other profession uses lipstick.png.
			if(profession == (int)Assets.Target.App.Game.Network.Protocol.Types.Profession.LIGHT_EJECTOR) 
			{
				filename = "ejector.png";
			} 
			else 
			{
				filename = "lipstick.png";
			}

			// 加载角色头标
			SetImage("layer_equip/img_equip", "texture/selectrole.assetbundle", filename);
            
			// Without a DProfession entry, only the icon changes and the current model stays.
			DProfession asset = UT_Config.Data.Find<DProfession>(profession);
			if (null != asset)
			{
				if (null != mRole)
				{
					// 销毁已存在的角色
					mRole.Destroy();
					mRole = null;
				}
				// 加载角色模型
                Role.CreateAsync<Role>((uint)(profession + 9527), profession, asset.body, asset.fashion, asset.weapon, asset.wing,
					(Role target, object[] vargs) =>
					{
						// 设置初始坐标
						DAsset dasset = UT_Config.Data.Find<DAsset>(asset.body);
						// Destroys the model again because another load may have finished while
						// this one was pending; after two quick switches, each callback replaces
						// the previous model.
						if (null != mRole)
						{
							mRole.Destroy();
						}
						mRole = target;
						mRole.MoveTo(0, 0, 0);
						mRole.RotateTo(0, 0, 0);
						// The model is scaled from the body's DAsset and put on the role layer,
						// the only layer the booth camera renders.
						mRole.ScaleTo(dasset.scale);
						mRole.SetLayer("role");
					});
			}
        }

        /// <summary>
        /// 开始匹配/创建房间
        /// </summary>
        private void OnFight(Button button, object[] args)
        {
            var module = m_module as SelectRoleModule;
            if (null != module)
            {
                module.doMatch(m_profession);
            }
            // The button stays disabled until OnShow enables it again.
            SetFightButtonEnable(false);
        }

        public void SetFightButtonEnable(bool enabled)
        {
            if(null != mBtnFight)
            {
                mBtnFight.enabled = enabled; 
            }
        }

        private void enableEnvironmentLight(bool enable)
        {
            // Looks up the agent named 灯光; if it is not found, nothing changes.
            var agent = CyneTra.Agent.FindAgent("灯光");
            if (null != agent)
            {
                agent.gameObject.SetActive(enable);
            }
        }

        /// <summary>
        /// 装载动态转场场景
        /// </summary>
        private void LoadRoleCamera()
        {
            enableEnvironmentLight(false);
            if (null != mRoleBooth)
            {
                mRoleBooth.Destroy();
            }
            // Any previous booth is destroyed first, so repeated shows keep a single booth.
            mRoleBooth = CyneTra.Agent.Create<Agent>(CyneTra.ManifestType.role, "prefab/common/rolebooth", "Role展台", CyneTra.Agent.scenes.gameObject, true, 1, -1f);
           
            // 设置层级及渲染目标
			Camera camera = mRoleBooth.GetComponent<Camera>("Camera");
            // The camera draws only the role layer into the window's image texture.
            camera.cullingMask = 1 << LayerMask.NameToLayer("role");
            camera.targetTexture = m_rimg.texture as RenderTexture;
        }
    }
}
