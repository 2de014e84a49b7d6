/*
 * Keeps remote and local players in step with the battle room. OnLoad registers handlers for
 * player entity changes and for move, stop, skill, face, hurt, rebirth and death messages. Added
 * users become roles loaded asynchronously. The local user also gets joystick controllers and a
 * repeating timer that refills ammo and auto-fires. OnUnload reverses all of this. It kills the
 * timer, stops and destroys roles and leftover bullets, and detaches controllers. It then clears
 * the handlers by message type.
 */
using System.Collections.Generic;
using UnityEngine;
using CyneTra;
using UT_Windows;
using BradeMex;
using UT_Data;
using UT_State;
using com.chameleon.moba.entitys;
using com.chameleon.network;
using com.chameleon.moba.data;
using UT_Config;
using Assets.Target.App.Game.Modules;


namespace UT_Modules
{
    [CyneTra.Window(typeof(UT_Windows.InGameSyncWindow), true)]
    public class InGameSyncModule : CyneTra.Module
	{
		/// <summary>
		/// Id of the ammo-recovery timer started in CreateUser and killed in OnUnload.
		/// </summary>
		private static readonly int TIMER_ID_HUD = 1;
		
		/// <summary>
		/// Local player's role and profession, set in CreateUser when the user is marked as mine.
		/// OnRecover reads both and assumes they are set.
		/// </summary>
		private Role m_role;
		private HUDModule m_mdlHUD;
		private Joystick m_jFire;
		private FireController m_cFire;
		private Joystick m_jMove;
		private MoveController m_cMove;
		private DProfession m_dProfession;

		private InGameSyncWindow m_targetWindow;
		
		public InGameSyncModule() 
			: base()
		{
		}

		/// <summary>
		/// Looks up the HUD module on first use and caches it. OnUnload drops the cache so a later
		/// load looks it up again.
		/// </summary>
		protected HUDModule mdlHUD
		{
			get
			{
				if (m_mdlHUD == null)
				{
					m_mdlHUD = FindModule<HUDModule>();
				}
				return m_mdlHUD;
			}
		}


		#region implement
		/// <summary>
		/// Each handler added here has a matching clear in OnUnload. The clears act by message
		/// type, so they also remove handlers that other code registered for the same types.
		/// </summary>
		protected override void OnLoad()
		{
			m_targetWindow = m_window as InGameSyncWindow;

			// handle others coming
			BattleRoomAgent.singleton.addEntityHandler<MMO_User>(OnMMOUser);			
			
			// Sync
			BattleRoomAgent.singleton.addMessageHandler<c2c_move>(on_c2c_move);
			BattleRoomAgent.singleton.addMessageHandler<c2c_stop>(on_c2c_stop);
			BattleRoomAgent.singleton.addMessageHandler<c2c_skill>(on_c2c_skill);
			BattleRoomAgent.singleton.addMessageHandler<c2c_faceto>(on_c2c_faceto);

            BattleRoomAgent.singleton.addMessageHandler<c2c_hurt>(on_c2c_hurt);
            BattleRoomAgent.singleton.addMessageHandler<s2c_PlayerRebirth>(on_s2c_born);
            BattleRoomAgent.singleton.addMessageHandler<s2c_PlayerDie>(on_s2c_death);
		}
		
		protected override void OnUnload()
		{
			// Killed first so OnRecover cannot run while roles are being stopped and destroyed.
			Timer.KillTimer(TIMER_ID_HUD);

			// destroy HUD
			m_mdlHUD = null;
			
			// destroy Role
			List<Role> listRoles = Agent.FindAgents<Role>
			(
				role =>
				{
					if (role.IsState<TSkillState>())
					{
						role.CancelAllAction();
						role.SwitchState<TIdleState>();
					}
					else
					{
						role.Stop();
					}
					return true;
				}
			);
			
			// destroy Bullet
			List<Agent> bullets = Agent.FindAgentsByLayer<Agent>("bullet");
			// Bullets still alive at this point are logged with their count and then destroyed.
			int numBullets = bullets.Count;
			if (numBullets > 0)
			{
				UT_Utility.Debugger.Log("<color=#ff0000>哥们,你还有{0}颗子弹还没释放,咋搞的?</color>", numBullets);
				for (int i = 0; i < numBullets; i++)
				{
					bullets[i].Destroy();
				}
			}
			

			// remove controller
			if (m_cFire != null)
			{
				m_cFire.DetachRole();
			}
			if (m_cMove != null)
			{
				m_cMove.DetachRole();
			}
			
			// destroy agents
			foreach (Role role in listRoles)
			{
				role.Destroy();
			}

            // unregister player event
			BattleRoomAgent.singleton.ClearMessageHandlersForType<c2c_move>();
			BattleRoomAgent.singleton.ClearMessageHandlersForType<c2c_stop>();
			BattleRoomAgent.singleton.ClearMessageHandlersForType<c2c_skill>();
			BattleRoomAgent.singleton.ClearMessageHandlersForType<c2c_faceto>();

			BattleRoomAgent.singleton.ClearMessageHandlersForType<c2c_hurt>();
            BattleRoomAgent.singleton.ClearMessageHandlersForType<s2c_PlayerRebirth>();
            BattleRoomAgent.singleton.ClearMessageHandlersForType<s2c_PlayerDie>();
		}
		
		protected override void OnUpdate(float deltaTime)
		{

		}
		#endregion implement


		#region api


		/// <summary>
		/// Routes entity events for a player to create, remove or update. Other event types are
		/// ignored.
		/// </summary>
		public void OnMMOUser(SFSMessage msg, EntityChangedEventType eventType)
		{
			MMO_User user = msg as MMO_User;

			switch (eventType)
			{
			case EntityChangedEventType.Added:
				CreateUser(user);
				break;

			case EntityChangedEventType.Removed:
				RemoveUser(user);
				break;

			case EntityChangedEventType.Changed:
				UpdateUser(user);
				break;
			}
		}

		public void CreateUser(MMO_User user)
		{
			// The display value is both the profession key and the display id passed to the new
			// role.
			int display = (int)user.getDisplay();
			DProfession profession = Data.Find<DProfession>(display);

			// The lambda runs after the role's assets have loaded. Until then, Role.Find for this
			// id may return nothing, so messages for it are skipped.
			Role.CreateAsync<Role>(
				(uint)user.getId(),
				display,
				profession.body,
				profession.fashion,
				profession.weapon,
				profession.wing,
				(Role target, object[] args) =>
				{
					target.property.mmo_user = user;
					DAsset d = Data.Find<DAsset>(profession.body);
					target.ScaleTo(d.scale);

					target[PT.MoveSpeed] = profession.move_speed;
					target[PT.Capacity] = profession.bullet_capacity;
					// Ammo count starts equal to capacity, so a new role spawns fully loaded.
					target[PT.Count] = profession.bullet_capacity;
					target[PT.Consume] = profession.bullet_consume;
					target[PT.Hp] = user.getLife();
					target[PT.Mp] = user.getPower();

					if (user.IsMine)
					{
						// attach
						m_jFire = Joystick.Find("JFire");
						m_jMove = Joystick.Find("JMove");
						// Base controller rotation is -35. A Red local player adds 180, giving
						// 145, which turns the control frame for the opposite side.
						float rotate = -35;
						if (BattleRoomAgent.singleton.PlayerSelf.getFaction() == Faction.Red)
						{
							rotate += 180;
						}
						m_cMove = MoveController.Create(m_jFire, false, 100.0f, 20.0f, rotate, 130.0f, 120.0f, 200.0f, 7.8f, 1.0f, 9.0f, 1.29f);
						m_cFire = FireController.Create(m_jMove, 10f);

						m_cMove.AttachRole(m_jMove, target);
						m_cFire.AttachRole(m_jFire, target);

						// set timer
						m_role = target;
						m_dProfession = profession;
						// Starts the repeating OnRecover callback with interval 100. It runs only
						// for the local user, so m_role and m_dProfession are set before the first
						// tick.
						Timer.SetTimer(TIMER_ID_HUD, 100L, OnRecover);
						UT_Utility.Debugger.Log("Install controller for player:{0}", target.property.mmo_user.DisplayName);
					}

					// attach HUD
					mdlHUD.Attach(target);
					mdlHUD.SetTitle(target, target.name);
					mdlHUD.ShowBag(target, false, 1);
					mdlHUD.ShowPrompt(target, false);

					// Only the local role's HUD gets HP and MP values at creation. Remote roles
					// get them later through UpdateUser.
					if (target.isSelf)
					{
						// set ui button
						mdlHUD.SetHp(target, target[PT.Hp]);
						mdlHUD.SetMp(target, target[PT.Mp]);
					}

					// color the team
					Assets.Target.App.Game.Modules.PaintManagerModule paintManagerModule = Module.FindModule<Assets.Target.App.Game.Modules.PaintManagerModule>();
					// The faction colour goes into the _Color_R shader property, and the outline
					// is set to 0. This is done on both the body and the weapon mesh, and each is
					// skipped if its renderer isn't found.
					Color color = paintManagerModule.GetFactionColor((byte)RoleEx.GetFaction(target, false));
					Renderer rend = target.GetComponent<Renderer>(profession.bodyMeshPath);
					if (rend != null)
					{
						rend.material.SetColor("_Color_R", color);
						rend.material.SetFloat("_Outline", 0.0f);
					}
					Renderer lend = target.GetComponent<Renderer>(profession.weaponMeshPath);
					if (lend != null)
					{
						lend.material.SetColor("_Color_R", color);
						lend.material.SetFloat("_Outline", 0.0f);
					}

					// Spawns the role through the born state at the server's position and facing.
					target.SwitchState<TBornState>(user.getX(), user.getZ(), user.getFwdfacex(), user.getFwdfacez());
				}
			);

		}

		private void RemoveUser(MMO_User user)
		{
			Role target = Role.Find((uint)user.getId());
			if (target != null)
			{
				// HUD detach comes before destroying the role, so the window is not left with an
				// overlay for a destroyed role.
				mdlHUD.Detach(target);
				target.Destroy();
			}
		}

		private void UpdateUser(MMO_User user)
		{
			Role target = Role.Find((uint)user.getId());
			if (target != null)
			{
				// Stats are always copied, but the HUD is refreshed only while the role is not
				// dead. A dead role's bars therefore keep their last values.
				target[PT.Hp] = user.getLife();
				target[PT.Mp] = user.getPower();
                if ((!target.IsState<TDeathState>()) && (mdlHUD != null))
                {
                    mdlHUD.SetHp(target, target[PT.Hp]);
                    mdlHUD.SetMp(target, target[PT.Mp]);
                }
			}
		}

        /** 设置自己的愤怒值*/
        public void UpatePower(float power)
        {
            m_targetWindow.UpatePower(power);
        }

		
		#endregion api

		


		#region process others

		
		/// <summary>
		/// Speed, facing and target position are always applied. Isadjust 0 enters the move state
		/// along the move direction. Isadjust 2 only redirects the movement of the current skill
		/// state. Any other value applies no state change.
		/// </summary>
		private void on_c2c_move(SFSMessage msg)
		{
			c2c_move m = msg as c2c_move;
			Role target = Role.Find((uint)m.getPlayerid());
			if (target != null)
			{
				Vector2 pos = target.position;
				Vector2 tar = new Vector2(m.getX(), m.getZ());
				Vector2 forward = new Vector2(m.getFwdmovex(), m.getFwdmovez());

				target[PT.MoveSpeed] = m.getMovespeed();
				target.Forward(m.getFwdfacex(), m.getFwdfacez());
				target.MoveTo(tar);
				
				if (m.getIsadjust() == 0)
				{
					target.SwitchState<TMoveState>(forward);
				}
				else if (m.getIsadjust() == 2)
				{
					TSkillState state = target.FindState<TSkillState>();
					state.moveForward = forward;
				}
			}
		}
		
		private void on_c2c_stop(SFSMessage msg)
		{
			c2c_stop m = msg as c2c_stop;
			Role target = Role.Find((uint)m.getPlayerid());
			if (target != null)
			{
				target[PT.MoveSpeed] = m.getMovespeed();
				target.MoveTo(m.getX(), m.getZ());
				target.Forward(m.getFwdfacex(), m.getFwdfacez());
				target.SwitchState<TIdleState>();
			}
		}
		

		private void on_c2c_skill(SFSMessage msg)
		{
			c2c_skill m = msg as c2c_skill;
			Role target = Role.Find((uint)m.getPlayerid());
			if (target != null)
			{
				target.Forward(m.getFwdfacex(), m.getFwdfacez());
				target.FireSkill(m.getSkillid());
			}
		}

		/// <summary>
		/// The target id is the role that gets hurt. The player id and skill id are passed into the
		/// hurt state.
		/// </summary>
		public void on_c2c_hurt(SFSMessage msg)
		{
			c2c_hurt m = msg as c2c_hurt;
            Role target = Role.Find((uint)m.getTargetid());
			if (target != null)
			{
                target.SwitchState<THurtState>(m.getPlayerid(), m.getSkillid());
			}
		}
		

		
		private void on_c2c_faceto(SFSMessage msg)
		{
			c2c_faceto m = msg as c2c_faceto;
			Role target = Role.Find((uint)m.getPlayerid());
			if (target != null)
			{
				target.Forward(m.getFwdfacex(), m.getFwdfacez());
			}
		}
		
		private void on_s2c_born(SFSMessage msg)
		{
			s2c_PlayerRebirth m = msg as s2c_PlayerRebirth;
			Role target = Role.Find((uint)m.getPlayerid());
			if (target != null)
            {
                target.SwitchState<TBornState>(m.getX(), m.getZ(), m.getFwdfacex(), m.getFwdfacez());
			}
		}
		
		/// <summary>
		/// Every matching role enters the death state. The death view opens only for the local
		/// player, using the rebirth value from the message as its duration and the hitter's name
		/// as the killer.
		/// </summary>
		private void on_s2c_death(SFSMessage msg)
		{
			s2c_PlayerDie m = msg as s2c_PlayerDie;
			Role target = Role.Find((uint)m.getPlayerid());
			if (target != null)
            {
                target.SwitchState<TDeathState>();
                DeathViewModule mdlDeathView = Module.FindModule<DeathViewModule>();
                if (mdlDeathView != null && target.isSelf)
                {
	                mdlDeathView.showDeathView(m.getRebirthcfg(), m.getHitPlayerName());
                }
			}
		}
		
		#endregion process others
		

		/// <summary>
		/// Adds bullet_recover × escapeTime to the ammo count. On enemy ground (negative faction
		/// factor) it is scaled by invade_bullet_k. On friendly ground while holding a sneak skill
		/// it is scaled by security_bullet_k. For example, bullet_recover 10, escapeTime 0.1 and
		/// invade_bullet_k 0.5 give 0.5.
		/// </summary>
		private void OnRecover(int id, float escapeTime)
		{
			bool isSkillReadyState = m_role.IsState<TSkillState>()
				&& (m_role.skill == m_dProfession.ready_sneak || m_role.skill == m_dProfession.run_sneak);

			float recover = m_dProfession.bullet_recover * escapeTime;
			sbyte factionFactor = RoleEx.GetFactionFactorOnGround(m_role);
			if (factionFactor < 0)
			{
				recover *= m_dProfession.invade_bullet_k;
			}
			else if (factionFactor > 0 && isSkillReadyState)
			{
				recover *= m_dProfession.security_bullet_k;
			}
			else
			{
				// nothing
			}

			// Clamped so bullets never rise above capacity (PT.Capacity).
			m_role[PT.Count] = Mathf.Min(m_role[PT.Count] + recover, m_role[PT.Capacity]);

			// The bag bar shows only during a sneak skill, as the fraction Count/Capacity. For
			// example, 30 of 100 gives 0.3.
			if (isSkillReadyState)
			{
				mdlHUD.ShowBag(m_role, true, m_role[PT.Count]/m_role[PT.Capacity]);
			}

			// Only auto-fire when there are enough bullets for one shot (PT.Consume).
			if (m_role[PT.Count] >= m_role[PT.Consume])
			{
				mdlHUD.ShowPrompt(m_role, false);

				// Auto-fire happens only outside a skill, while fire is held and not already
				// firing. If the player is also moving it fires while moving, otherwise it fires
				// the profession's fire skill in place.
				if (!m_role.IsState<TSkillState>())
				{
					if (m_role.fireTouched && !m_role.isFire)
					{
						if (m_role.moveTouched)
						{
							RoleEx.MoveFire(m_role, m_dProfession, m_role.moveForward, m_role.forward);
						}
						else
						{
							m_role.FireSkill(m_dProfession.fire);
						}
					}
				}
			}
		}

        /// <summary>
        /// Opens or closes every joystick together with the window's Skill node.
        /// </summary>
        public void SetControlPanelEnable(bool enable) {
            if (enable)
            {
                Joystick.OpenAll();
                m_window.ShowNode("Skill");
            }
            else 
            {
                Joystick.CloseAll();
                m_window.HideNode("Skill");
            }	   
        }
	

	}

}
