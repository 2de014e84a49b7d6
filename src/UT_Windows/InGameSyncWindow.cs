/*
 * Binds the in-game controls: two on-screen joysticks, a press-and-hold sneak node and a trick
 * button, each firing skills on Role.self. Both joystick callbacks also read the LRFire axis and
 * share m_lrState. That state holds -1 after a left press starts sneak, 1 after a right press, and
 * 0 once the axis is back at rest, so a held axis does not fire again. UpatePower drives the trick
 * button from a charge value and makes it interactable only at full charge. That same flag gates
 * the right-press trick on the fire stick.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UT_Config;
using CyneTra;
using UT_Data;
using BradeMex;
using UT_Utility;

namespace UT_Windows
{
    public class InGameSyncWindow : Window
    {
        // 按钮
        private Button m_trickButton;

        // 图片
        private Image m_trickImage;

        // 冷却
        private CanvasGroup m_trickMask;
        /// <summary>
        /// Highlight and circulation are turned on together, and only at full charge.
        /// </summary>
        private GameObject m_highlight;
        private GameObject m_circulation;

        // 数据
        private DProfession m_dProfession;

        // 跳转状态
        private int m_lrState = 0;

        public InGameSyncWindow()
        {
            // UI界面窗口
        }

        // 回调函数
        private void PressKey(string hKey, string vKey, Action<float, float> pressKey)
        {
            // Each joystick reads the horizontal and vertical axes named by the keys passed in.
            float h = Input.GetAxis(hKey);
            // The axis names must be defined in Unity's Input Manager, since GetAxis throws for
            // unknown names.
            float v = Input.GetAxis(vKey);

            // The joystick's callback receives the raw axes; PressKey only reads them and passes
            // them on.
            pressKey(h, v);
        }

        // 二级界面初始化
        protected override void OnInitialize()
        {
            base.OnInitialize();

            // 摇杆-监视器
            Joystick.Register(this.gameObject, "Joystick/JMove", 100, 0.2f, 0.8f, true, true,
                delegate (Action<float, float> pressKey) {

                    // 水平移动
                    PressKey("HMove", "VMove", pressKey);

                    // 翻滚按键
                    float lr = Input.GetAxis("LRFire");

                    // 正常状态
                    if (m_lrState == 0)
                    {
                        // 向左翻滚
                        if (lr < 0)
                        {
                            // A left press from rest starts sneak with the profession's
                            // ready_sneak skill.
                            Role self = Role.self;
                            DProfession profess = Data.Find<DProfession>(self.profession);

                            // 减速前进
                            self.FireSkill(profess.ready_sneak);

                            // The -1 state stops this branch from firing again until the axis
                            // returns to exactly 0.
                            m_lrState = -1;
                        }
                    }
                    // 翻滚状态
                    // 不致于冲突
                    else if (lr == 0)
                    {
                        // 释放妖术解除减速
                        Role self = Role.self;
                        // The release clears fire time and fires skill 0, the same pair
                        // OnPointerUp uses. This branch runs whenever the state is not 0,
                        // including a 1 set by the fire stick.
                        self.SetFireTime(0);
                        self.FireSkill(0);

                        m_lrState = 0;
                    }
                }, delegate (GameObject halo, Vector2 position, bool touched)
                   {
                       // 存在焦点
                       if (touched)
                       {
                           // 改变光环的旋转
                           RectTransform trans = halo.GetComponent<RectTransform>();
                           // Only direction matters: Atan2 gives the angle in degrees, so (0, 1)
                           // gives 90 and the halo turns toward the stick.
                           position.Normalize();
                           Vector3 rotation = new Vector3(0, 0, Mathf.Atan2(position.y, position.x) * Mathf.Rad2Deg);
                           trans.transform.localRotation = Quaternion.Euler(rotation);
                       }
                   });

            // 摇杆-发射
            Joystick.Register(this.gameObject, "Joystick/JFire", 100, 0.2f, 0.8f, true, true,
                delegate (Action<float, float> pressKey) {

                    // 发射
                    PressKey("HFire", "VFire", pressKey);

                    // 翻滚按键
                    float lr = Input.GetAxis("LRFire");

                    // 正常状态向右翻滚
                    if (m_lrState == 0)
                    {
                        // A right press from rest fires the trick only while the button is
                        // interactable, which UpatePower allows only at full charge; the state
                        // moves to 1 either way.
                        if (lr > 0)
                        {
                            // 限制仅允许在绝招请求
                            if (m_trickButton.interactable)
                            {
                                Role self = Role.self;
                                DProfession profess = Data.Find<DProfession>(self.profession);
                                self.FireSkill(profess.trick);
                            }

                            m_lrState = 1;
                        }
                    }
                    // 翻滚状态
                    else if (lr == 0)
                    {
                        // Back at rest the state resets without firing anything, unlike the
                        // release branch of the move stick.
                        m_lrState = 0;
                    }
                },
                delegate (GameObject halo, Vector2 position, bool touched)
                {
                    // The fire stick's halo follows the stick position instead of rotating.
                    RectTransform trans = halo.GetComponent<RectTransform>();
                    trans.anchoredPosition = position;
                });

            // 隐身
            GameObject go = GetGameObject("sneak");
            // Holding the sneak node starts sneak, and releasing it ends sneak.
            Helper.AddTrigger(go, EventTriggerType.PointerDown, OnPointerDown);
            Helper.AddTrigger(go, EventTriggerType.PointerUp, OnPointerUp);

            // The trick button is bound here, and its parts are cached below for UpatePower.
            AttachButton("trick", OnTrick);

            m_trickButton = GetComponent<Button>("Skill/trick");
            m_trickImage = GetComponent<Image>("Skill/trick/mask");
            m_trickMask = GetComponent<CanvasGroup>("Skill/trick/halo");

            m_highlight = GetGameObject("Skill/trick/highlight");
            m_circulation = GetGameObject("Skill/trick/circulation");
        }

        protected override void OnFinalize()
        {
            base.OnFinalize();

            // 解注
            Joystick.Unregister("JMove");
            Joystick.Unregister("JFire");
        }

        // @brief 挂接战斗场景绑定：减速
        // @remark EventSystems
        private void OnPointerDown(BaseEventData data)
        {
            // The same sneak start as a left press on the move stick.
            Role self = Role.self;
            DProfession profess = Data.Find<DProfession>(self.profession);

            // 减速前进
            self.FireSkill(profess.ready_sneak);
        }

        // @brief 组件绑定：隐身
        // @remark EventSystems
        private void OnPointerUp(BaseEventData data)
        {
            // 释放妖术解除减速
            Role self = Role.self;
            // The same end-of-sneak pair as the move stick's release branch.
            self.SetFireTime(0);
            self.FireSkill(0);
        }

        // @brief 绝招
        private void OnTrick(Button button, params object[] args)
        {
            // Fires the trick whatever the charge; UpatePower keeps the button non-interactable
            // until the charge is full.
            Role self = Role.self;
            DProfession profess = Data.Find<DProfession>(self.profession);

            self.FireSkill(profess.trick);
        }

        // @brief 更新绝招充能
        internal void UpatePower(float power)
        {
            // Profession data is looked up once, on the first call, and then cached.
            if (m_dProfession == null)
            {
                m_dProfession = Data.Find<DProfession>(Role.self.profession);
            }

            // 标志
            float powerMax = m_dProfession.powerMax;
            // Charge is clamped to the maximum and then normalised: with powerMax 100, power 150
            // gives 1 and power 40 gives 0.4.
            float fillAmount = Mathf.Min(power, powerMax) / powerMax;

            if (null != m_trickImage)
            {
                m_trickImage.fillAmount = fillAmount;
            }

            // 满绝招能量
            if (fillAmount == 1)
            {
                // Because of the clamp, any power at or above powerMax reaches exactly 1 and
                // counts as full.
                m_highlight.SetActive(true);
                m_circulation.SetActive(true);

                // At full charge the halo is fully transparent.
                m_trickMask.alpha = 0.0f;
                m_trickButton.interactable = true;
            }
            else
            {
                m_highlight.SetActive(false);
                m_circulation.SetActive(false);

                // 不是"满"，也不是"空"
                if (fillAmount == 0)
                {
                    // An empty charge dims the halo to 0.1, and a partial one uses 0.5.
                    m_trickMask.alpha = 0.1f;
                }
                else
                {
                    m_trickMask.alpha = 0.5f;
                }

                // Any charge below full disables the button, which also blocks the right-press
                // trick on the fire stick.
                m_trickButton.interactable = false;
            }
        }
    }
}
