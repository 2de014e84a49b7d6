/*
 * Owns the floating per-role head bars drawn on the UI canvas. AttachHUD, or Refresh on first use,
 * creates one Agent per role from a prefab, names it hud_{id}, and keeps it in mHudAgentMapping
 * until DetachHUD removes it. OnUpdate calls the HUD module's Refresh every frame. Refresh(Role)
 * places a bar by projecting a point above the role through the main camera and back through the
 * canvas camera. The other setters address child nodes by the hud_{id} path, and several of them
 * skip roles outside the local player's faction.
 */
using UnityEngine;
using UnityEngine.UI;

using CyneTra;
using UT_Config;
using UT_Data;
using UT_Utility;
using System.Collections.Generic;
using com.chameleon.moba.entitys;
using com.chameleon.network;
using Assets.Target.App.Game.Modules;

namespace UT_Windows
{
    public class HUDWindow : Window
    {
        private Canvas m_canvas;
        /// <summary>
        /// The canvas Z offset is copied into every bar position so that the bars stay on the
        /// canvas plane.
        /// </summary>
        private float m_depth;
        private Camera m_worldCamera;
        /// <summary>
        /// Assigned in OnInitialize from m_module; OnUpdate dereferences it without a check, so the
        /// module has to be a HUDModule.
        /// </summary>
        private UT_Modules.HUDModule m_mdlHUD;

        // 映射：角色 ∮ 代理
        private Dictionary<Role, Agent> mHudAgentMapping = new Dictionary<Role, Agent>();

        public HUDWindow()
        {
            // 三级窗口
        }

        // 二级界面初始化
        protected override void OnInitialize()
        {
            base.OnInitialize();

            // 代理
            this.m_canvas = Agent.windows.GetComponent<Canvas>((string)null);

            // Depth and camera are read once here, and later bar placement uses these cached
            // values.
            RectTransform trans = m_canvas.GetComponent<RectTransform>();
            m_depth = trans.anchoredPosition3D.z;
            this.m_worldCamera = m_canvas.worldCamera;

            // HUD管理器
            // 由于模块先于窗口被实例化，于是可以在窗口初始化之后为模块赋值。
            m_mdlHUD = m_module as UT_Modules.HUDModule;
        }

        // 二级界面显示
        protected override void OnShow()
        {
            base.OnShow();
        }

        protected override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);

            // 统一的刷新
            m_mdlHUD.Refresh();
        }

        protected override void OnHide()
        {
            base.OnHide();
        }

        protected override void OnFinalize()
        {
            base.OnFinalize();
        }

        // @brief 刷新HUD
        // @remark HUD的移动必须随着角色的移动而移动。
        internal void Refresh(Role role)
        {
            // 代理
            Agent agent = null;

            // 没有发现映射
            if (!mHudAgentMapping.TryGetValue(role, out agent))
            {
                // AttachHUD adds the mapping when it is missing, so the indexer below finds the
                // new agent.
                AttachHUD(role);
                agent = mHudAgentMapping[role];
            }

            // 节点不支持访问本地变量
            Vector3 p = role.gameObject.transform.position;
            Vector3 s = role.scale;
            // The anchor sits above the role's origin in proportion to its vertical scale: with
            // scale.y = 1.5 the offset is 2.2 × 1.5 = 3.3 world units.
            p.y += 2.2f * s.y;
            // The projection gives pixels in x and y and distance in z; a negative z means the
            // point is behind the main camera.
            Vector3 worldPosition = Camera.main.WorldToScreenPoint(p);

            // 屏幕位置
            if (worldPosition.z < 0)
            {
                agent.Hide();
            }
            else
            {
                agent.Show();

                // The screen point, z included, is turned back into a world point by the canvas
                // camera, so the bar lands where the role appears on screen.
                Vector3 position = m_worldCamera.ScreenToWorldPoint(worldPosition);
                // Overriding z with the cached canvas depth keeps every bar on the canvas plane,
                // whatever the role's distance.
                position.z = m_depth;

                agent.MoveTo(position);
            }
        }

        /// <summary>
        /// Colours the own role green, roles in the same faction blue, and everyone else white. The
        /// faction here comes from the battle room's own player, while AttachHUD and SetTitle use
        /// Role.self.
        /// </summary>
        public static Color FactionGetColor(Role role)
        {
            Color color = Color.white;

            Faction faction = CyneTra.Singleton<BattleRoomAgent>.singleton.PlayerSelf.getFaction();
            bool isSameCamp = faction == RoleEx.GetFaction(role);

            // 本人
            if (role.property.mmo_user.IsMine)
            {
                // GREEN
                color = new Color(0x08/255f, 0xA1/255f, 0x00);
            }
            else if (isSameCamp)
            {
                // BLUE
                color = new Color(0x0F/255f, 0x98/255f, 0xE6/255f);
            }

            return color;
        }

        // @brief 附着HUD
        internal void AttachHUD(Role role)
        {
            // 事件多发处进行了非空判断
            string name = string.Format("hud_{0}", role.id);

            // 代理
            Agent agent = null;

            // 没有发现映射
            if (!mHudAgentMapping.TryGetValue(role, out agent))
            {
                // 资源很小，不必回收
                agent = Agent.Create<Agent>(ManifestType.window, "prefab/common/hudbar", name, null, true, 10, 10);

                // The agent becomes a child of this window, which lets the path lookups below find
                // it under hud_{id}.
                AddChild(agent);
                mHudAgentMapping.Add(role, agent);
            }

            // The styling below runs on every call, even when the agent already existed, so
            // calling AttachHUD again re-applies title, colours and visibility.
            bool isSameCamp = false;
            Faction faction = RoleEx.GetFaction(Role.self);

            if (faction == RoleEx.GetFaction(role))
            {
                isSameCamp = true;
                
                // For allies, the storage bar takes its faction colour from PaintManagerModule,
                // with the faction cast to byte for that lookup.
                Assets.Target.App.Game.Modules.PaintManagerModule paintManagerModule = CyneTra.Module.FindModule<Assets.Target.App.Game.Modules.PaintManagerModule>();
                Color c = paintManagerModule.GetFactionColor( (byte)faction );

                Image image = GetComponent<Image>(name + "/bag/progress");
                image.color = c;
            }

            // The storage bar and prompt start hidden; ShowBag and ShowPrompt reveal them later.
            GetGameObject(name + "/bag").SetActive(false);
            GetGameObject(name + "/prompt").SetActive(false);
            // The title is shown only for roles in the local player's faction and is tinted by
            // FactionGetColor.
            Text text = GetComponent(gameObject, name + "/Title", "Text") as Text;
            text.gameObject.SetActive(isSameCamp);
            text.color = FactionGetColor(role);

            // 文字信息
            text.text = role.property.mmo_user.DisplayName;

            // 血量
            bool isBattle = false;
            // With isBattle false, the HP and MP bars and texts are hidden here.
            GetGameObject(name + "/HPBar").SetActive(isBattle);
            GetGameObject(name + "/MPBar").SetActive(isBattle);
            GetGameObject(name + "/txt_hp").SetActive(isBattle);
            GetGameObject(name + "/txt_mp").SetActive(isBattle);
        }

        // @brief 分离HUD
        // @remark 由于进程机制，RPC到达时可能早就已经离线。
        internal void DetachHUD(Role role)
        {
            Agent agent = null;

            string name = string.Format("hud_{0}", role.id);

            // Only a mapped role is removed, so a late or repeated detach for an unknown role does
            // nothing.
            if (mHudAgentMapping.TryGetValue(role, out agent))
            {
                // The child is removed by its hud_{id} name, the same name given in AttachHUD.
                RemoveChild(name);
                mHudAgentMapping.Remove(role);
            }
        }

        // @brief 设置标题
        // @date 2018年8月15日
        // @version 1.0
        internal void SetTitle(Role role, string title)
        {
            bool isSameCamp = false;
            Faction faction = RoleEx.GetFaction(Role.self);
            isSameCamp = faction == RoleEx.GetFaction(role);

            // Titles of other factions are not changed; AttachHUD left them hidden.
            if (!isSameCamp)
            {
                return;
            }

            string path = string.Format("hud_{0}/Title", role.id);

            Text text = GetComponent<Text>(path);
            // When no Text is found at the path, the title is left untouched.
            if (text != null)
            {
                text.text = title;
                text.color = FactionGetColor(role);
            }
        }

        internal void SetHp(Role role, float hp)
        {
            bool isBattle = false;
            if (!isBattle)
            {
                return;
            }

            string name = string.Format("hud_{0}", role.id);

            DProfession profession = Data.Find<DProfession>(role.profession);

            Image image = GetComponent<Image>(name + "/HPBar");
            if (image != null)
            {
                // Fill is the fraction of the profession maximum: 300 hp against lifeMax 600 gives
                // 0.5.
                image.fillAmount = hp / profession.lifeMax;
            }

            SetText(name + "/txt_hp", string.Format("HP:{0}", hp));
        }

        internal void SetMp(Role role, float mp)
        {
            bool isBattle = false;
            if (!isBattle)
            {
                return;
            }

            string name = string.Format("hud_{0}", role.id);

            DProfession profession = Data.Find<DProfession>(role.profession);

            Image image = GetComponent<Image>(name + "/MPBar");
            if (image != null)
            {
                // Same ratio as HP, against powerMax.
                image.fillAmount = mp / profession.powerMax;
            }

            SetText(name + "/txt_mp", string.Format("MP:{0}", mp));
        }

        // @brief 显示储能
        internal void ShowBag(Role role, bool isShow, float progress)
        {
            // 不显示敌方
            Role mainRole = Role.self;
            // Other factions are skipped; when Role.self is null the check is bypassed and the
            // call goes through.
            if (mainRole != null && mainRole.GetFaction() != role.GetFaction())
            {
                return;
            }

            // The bag node path is reused for its progress child and for showing and hiding.
            string name = string.Format("hud_{0}/bag", role.id);

            if (isShow)
            {
                // progress goes straight into fillAmount, so callers pass a 0–1 fraction.
                Image image = GetComponent<Image>(name + "/progress");

                // 直接使用值
                image.fillAmount = progress;

                // Showing the bag then hides the prompt; that ShowPrompt(false) call takes its
                // hide branch, so the two methods do not keep calling each other.
                ShowNode(new string[] { name });

                // 储能和气泡窗口互斥
                ShowPrompt(role, false);
            }
            else
            {
                HideNode(new string[] { name });
            }
        }

        internal void ShowPrompt(Role role, bool isShow)
        {
            // 不显示敌方
            Role mainRole = Role.self;
            if (mainRole != null && mainRole.GetFaction() != role.GetFaction())
            {
                return;
            }

            string name = string.Format("hud_{0}/prompt", role.id);

            if (isShow)
            {
                // Mirrors ShowBag: the nested ShowBag(role, false, 0) only hides, which ends the
                // exchange after one step.
                ShowNode(new string[] { name });

                // 储能和气泡窗口互斥
                ShowBag(role, false, 0);
            }
            else
            {
                HideNode(new string[] { name });
            }
        }
    }
}
