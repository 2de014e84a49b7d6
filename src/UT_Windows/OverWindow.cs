/*
 * The end-of-battle screen. Each time it is shown, it hides both the win and lose images and has
 * the OverModule compute the result. It then points a top-down camera at the render texture of the
 * paint RawImage, so the map appears in the window. The camera agent is created on first use,
 * reused on later shows and destroyed in OnFinalize. The OK button calls QuitBattle(true) on the
 * battle controller.
 */
using UnityEngine;
using UnityEngine.UI;
using CyneTra;
using UT_Modules;
using UT_Utility;
namespace UT_Windows
{
    public class OverWindow : Window
    {
        protected RawImage mImageMapContent;
        /// <summary>
        /// Null until the first ensureGetMapCamera call, and reset to null after OnFinalize
        /// destroys it.
        /// </summary>
        protected Agent mAgentCamera = null;

        public OverWindow()
        {
            // UI界面窗口
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            AttachButton("btn_ok", OnClick_btn_ok);
            mImageMapContent = GetComponent<RawImage>("rowimg_paint");
        }

        // 二级界面显示
        protected override void OnShow()
        {
            base.OnShow();
            // Both result images are hidden before the module computes the result.
            GetGameObject("img_win").SetActive(false);
            GetGameObject("img_lose").SetActive(false);

            // m_module must be an OverModule, because the cast result is used without a check.
            var module = m_module as OverModule;
            module.CalculateBattleResult();

            var mapCamera = ensureGetMapCamera();
            // The RawImage's texture has to be a RenderTexture; otherwise the as-cast yields null.
            mapCamera.targetTexture = mImageMapContent.texture as RenderTexture;
        }

        /// <summary>
        /// Toggles both score labels and both divider lines together.
        /// </summary>
        public void SetScroreViewVisible(bool visible)
        {
            GetGameObject("txt_left").SetActive(visible);
            GetGameObject("txt_right").SetActive(visible);
            GetGameObject("line_left").SetActive(visible);
            GetGameObject("line_right").SetActive(visible);
        }

        private void OnClick_btn_ok(Button button, params object[] args)
        {
            Assets.Target.App.Game.Modules.BattleControllerModule module = Module.FindModule<Assets.Target.App.Game.Modules.BattleControllerModule>();
            if (module != null)
            {
                module.QuitBattle(true);
            }
        }
        /// <summary>
        /// A missing Image leaves things unchanged; otherwise colour and fill are set together.
        /// </summary>
        public void SetImageFillAmount(string goPath, Color color, float val)
        {
            Image image = this.GetComponent<Image>(goPath);
            if (image != null)
            {
                image.color = color;
                image.fillAmount = val;
            }
        }

        protected override void OnFinalize()
        {
            base.OnFinalize();

            if (mAgentCamera != null)
            {
                mAgentCamera.Destroy();
                mAgentCamera = null;
            }
        }

        protected static readonly string CAMERA_NAME = "BattleResultCamera";

        protected Camera ensureGetMapCamera()
        {
            // Reuse keeps a single camera across repeated shows.
            if (mAgentCamera != null)
            {
                return mAgentCamera.GetComponent<Camera>(string.Empty);
            }

            // The camera is created under the scene root, not under this window.
            mAgentCamera = Agent.Create<Agent>(
                ManifestType.scene,
                "prefab/common/battleresultcamera",
                "正交相机战斗结果",
                Agent.scenes.gameObject,
                true,
                1,
                -1);

            // The Red faction sees the map turned 180 degrees about Y; every other faction keeps
            // 0.
            float rotateY = 0f;
            if (RoleEx.GetFaction(Role.self) == com.chameleon.moba.entitys.Faction.Red)
            {
                rotateY = rotateY + 180;
            }

            mAgentCamera.transform.position = new Vector3(24.4f, 30.0f, 42.0f);
            mAgentCamera.transform.rotation = Quaternion.Euler(90, rotateY, 90);
            Camera gobj = mAgentCamera.GetComponent<Camera>(string.Empty);
            return gobj;
        }
    }
}
