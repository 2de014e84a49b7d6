/*
 * Runs a role while it fires a skill. OnSwitch accepts or refuses a skill request, starts a type 3
 * buff without entering the state, or falls back to move or idle when the id is 0 or ammo is
 * short. OnEnter loads the skill data and plays its effect and motion, using trick motions while
 * the buff runs. For the controlled role it also starts a one-second sync timer, clears per-shot
 * data and sends the fire request. Animation events hooked per profession in OnRegister call the
 * paint handlers, which consume ammo, paint the ground and report power or hits. OnExit stops
 * effects and, unless the next state is another skill state, drops the skill data, the sync timer
 * and the move direction.
 */
using System.Collections.Generic;
using UnityEngine;
using CyneTra;
using UT_Data;
using UT_Modules;
using Assets.Target.App.Game.Modules;

namespace UT_State
{
	public class TSkillState : TState
	{
		/// <summary>
		/// Timer id shared by SetTimer in OnEnter and KillTimer in OnExit.
		/// </summary>
		private const int m_synchronous_id = 124;

		private DSkill m_dSkill;

		private HUDModule m_mdlHUD;

		private PaintManagerModule m_mdlPaint;

		private DProfession m_dProfession;

		/// <summary>
		/// Direction of movement while firing; remote roles step along it in OnUpdate, and
		/// OnSynchronous sends it.
		/// </summary>
		private Vector2 m_fwdMove;

		private Effect m_effect;

		private Color m_color;

		private Transform m_bulletBone;

		private Effect m_buffEffect;

		/// <summary>
		/// Radius for finding roles around each paint point, read once at registration from the
		/// profession's brush level.
		/// </summary>
		private float m_brushRadius;

		/// <summary>
		/// Result of the latest Paint call, sent along with power and hurt requests.
		/// </summary>
		private float m_paintCount;

		private FiniteTime m_moveFireTimer = new FiniteTime();

		/// <summary>
		/// Started for a type 3 skill's fireTime; isBuff stays true until it ends.
		/// </summary>
		private FiniteTime m_buff = new FiniteTime();

		/// <summary>
		/// Combo delay during the buff; each time it ends, OnUpdate fires another buffed shot for
		/// type 1 skills.
		/// </summary>
		private FiniteTime m_delay = new FiniteTime();

		/// <summary>
		/// Roles already reported as hit since the last ClearData, so OnHurt reports each one only
		/// once.
		/// </summary>
		private Dictionary<Role, int> m_hurtRole = new Dictionary<Role, int>();

		/// <summary>
		/// Lets OnWomanFirePaintEvent consume ammo once between ClearData calls, however often the
		/// event fires.
		/// </summary>
		private int m_consumeTime;

		public Vector2 moveForward
		{
			get
			{
				return m_fwdMove;
			}
			set
			{
				m_fwdMove = value;
				// Setting a direction also restarts m_moveFireTimer for one second.
				m_moveFireTimer.Start(1f, 0f, false);
			}
		}

		public bool isBuff => !m_buff.isEnd;

		private int currentSkill
		{
			get
			{
				// No skill data, before the first OnEnter or after leaving for a non-skill state,
				// reads as skill 0.
				if (m_dSkill == null)
				{
					return 0;
				}
				return m_dSkill.id;
			}
		}

		private bool isSneak
		{
			get
			{
				// True when the current skill is either of the profession's sneak skills; these
				// may restart while a skill is already running.
				int id = currentSkill;
				return m_dProfession.ready_sneak == id || m_dProfession.run_sneak == id;
			}
		}

		/// <summary>
		/// Caches profession data and modules, then hooks fire and trick motions to paint handlers:
		/// profession 1 uses OnManFirePaintEvent on every fire and trick motion, and profession 2
		/// uses OnWomanFirePaintEvent on its fire motions and OnWomanTrickPaintEvent on trick.
		/// </summary>
		internal override void OnRegister(Role owner)
		{
			base.OnRegister(owner);
			m_dProfession = UT_Config.Data.Find<DProfession>(m_owner.profession);
			m_mdlHUD = CyneTra.Module.FindModule<HUDModule>();
			m_mdlPaint = CyneTra.Module.FindModule<PaintManagerModule>();
			if (m_mdlPaint != null)
			{
				m_brushRadius = m_mdlPaint.GetBrushColliderRadius(1, m_dProfession.brushLevel);
			}
			if (m_owner.profession == 1)
			{
				m_bulletBone = m_owner.GetGameObject("Dummy005").transform;
				m_owner.AddEvent(MotionKey.stand_and_fire, 1, true, (float progress) => true, OnManFirePaintEvent, m_bulletBone).AddEvent(MotionKey.move_and_fire_forward, 1, true, (float progress) => true, OnManFirePaintEvent, m_bulletBone).AddEvent(MotionKey.move_and_fire_back, 1, true, (float progress) => true, OnManFirePaintEvent, m_bulletBone).AddEvent(MotionKey.move_and_fire_left, 1, true, (float progress) => true, OnManFirePaintEvent, m_bulletBone).AddEvent(MotionKey.move_and_fire_right, 1, true, (float progress) => true, OnManFirePaintEvent, m_bulletBone).AddEvent(MotionKey.trick, 1, true, (float progress) => true, OnManFirePaintEvent, m_bulletBone).AddEvent(MotionKey.trick_forwad, 1, true, (float progress) => true, OnManFirePaintEvent, m_bulletBone)
					.AddEvent(MotionKey.trick_back, 1, true, (float progress) => true, OnManFirePaintEvent, m_bulletBone)
					.AddEvent(MotionKey.trick_left, 1, true, (float progress) => true, OnManFirePaintEvent, m_bulletBone)
					.AddEvent(MotionKey.trick_right, 1, true, (float progress) => true, OnManFirePaintEvent, m_bulletBone);
			}
			else if (m_owner.profession == 2)
			{
				Transform bulletBone = m_owner.GetGameObject("Dummy003").transform;
				// Standing fire only passes the progress filter in two windows, 0.292 to 0.375 and
				// 0.542 to 0.625; moving fire passes at any progress, and trick only between 0.8
				// and 1.
				m_owner.AddEvent(MotionKey.stand_and_fire, 1, false, (float progress) => (progress > 0.292f && progress < 0.375f) || (progress > 0.542f && progress < 0.625f), OnWomanFirePaintEvent, bulletBone).AddEvent(MotionKey.move_and_fire_forward, 1, false, (float progress) => true, OnWomanFirePaintEvent, bulletBone).AddEvent(MotionKey.move_and_fire_back, 1, false, (float progress) => true, OnWomanFirePaintEvent, bulletBone)
					.AddEvent(MotionKey.move_and_fire_left, 1, false, (float progress) => true, OnWomanFirePaintEvent, bulletBone)
					.AddEvent(MotionKey.move_and_fire_right, 1, false, (float progress) => true, OnWomanFirePaintEvent, bulletBone)
					.AddEvent(MotionKey.trick, 1, true, (float progress) => progress > 0.8f && progress < 1f, OnWomanTrickPaintEvent);
			}
		}

		/// <summary>
		/// Returns true only when the base state accepts the switch; false means the request was
		/// refused or fully handled here.
		/// </summary>
		internal override bool OnSwitch(params object[] args)
		{
			// The color is captured before any branch, so a buff effect started below is tinted
			// too.
			m_color = m_owner.GetEffectColor();
			int skillId = (int)args[0];
			// Skill 0, or trying to keep firing with too little ammo (PT.Count below PT.Consume), ends
			// the skill and returns to move or idle.
			if (skillId == 0 || (m_owner.controlled && m_owner.fireTouched && m_owner[PT.Count] < m_owner[PT.Consume]))
			{
				// A self role still holding move input keeps moving in its input direction; any
				// other role goes idle.
				if (m_owner.isSelf && m_owner.moveTouched)
				{
					m_owner.Forward(m_owner.moveForward);
					m_owner.SwitchState<TMoveState>(m_owner.forward);
				}
				else
				{
					m_owner.SwitchState<TIdleState>();
				}
				if (m_owner.isSelf)
				{
					// Self roles see the low-ammo prompt when ammo is short; otherwise the bag
					// display is hidden.
					if (m_owner[PT.Count] < m_owner[PT.Consume])
					{
						m_mdlHUD.ShowPrompt(m_owner, true);
					}
					else
					{
						m_mdlHUD.ShowBag(m_owner, false, 0);
					}
				}
				return false;
			}
			object[] skillArgs = (object[])args[1];
			DSkill dSkill = UT_Config.Data.Find<DSkill>(skillId);
			// Type 3 skills start the buff timer, the combo delay and the effect without entering
			// the state; a repeat request during the buff is ignored.
			if (dSkill.type == 3)
			{
				if (m_buff.isEnd)
				{
					m_buff.Start(dSkill.fireTime, 0f, false);
					m_delay.Start(dSkill.comboDelay, 0f);
					StopEffect(ref m_effect, false);
					PlayEffect(dSkill.effect);
					if (m_owner.controlled)
					{
						RequestHelper.SkillFire(m_owner, skillId, skillArgs);
					}
				}
				return false;
			}
			// Refuses a sustained non-sneak skill over a running skill state while isEnd is false,
			// and a one-shot skill during hurt or while isFire is set.
			if ((dSkill.sustained == 1 && !isSneak && m_owner.IsState<TSkillState>() && !m_owner.isEnd) || (dSkill.sustained == 0 && (m_owner.IsState<THurtState>() || m_owner.isFire)))
			{
				return false;
			}
			return base.OnSwitch(args);
		}

		internal override void OnEnter(params object[] args)
		{
			// The previous skill id is read before m_dSkill is replaced, for the sustained restart
			// check below.
			int lastSkill = currentSkill;
			int skillId = (int)args[0];
			if (skillId == m_dProfession.trick && m_owner.isSelf)
			{
				m_mdlHUD.SetMp(m_owner, 0f);
			}
			object[] skillArgs = (object[])args[1];
			m_dSkill = UT_Config.Data.Find<DSkill>(skillId);
			if (m_dSkill == null)
			{
				return;
			}
			// A type 1 skill under the buff plays effect 1002 and keeps it in m_buffEffect, so
			// leaving for death can force it off.
			if (isBuff && m_dSkill.type == 1)
			{
				PlayEffect(1002);
				m_buffEffect = m_effect;
			}
			else
			{
				PlayEffect(m_dSkill.effect);
			}
			m_owner.SetFixedTime(m_dSkill.fixedTime);
			m_owner.SetFireTime(m_dSkill.fireTime);
			int motion = m_dSkill.motion;
			// During the buff, each fire motion becomes its trick counterpart, for example
			// move_and_fire_left becomes trick_left, and other motions stay as they are.
			if (isBuff)
			{
				if (motion == MotionKey.stand_and_fire)
				{
					motion = MotionKey.trick;
				}
				else if (motion == MotionKey.move_and_fire_forward)
				{
					motion = MotionKey.trick_forwad;
				}
				else if (motion == MotionKey.move_and_fire_back)
				{
					motion = MotionKey.trick_back;
				}
				else if (motion == MotionKey.move_and_fire_left)
				{
					motion = MotionKey.trick_left;
				}
				else if (motion == MotionKey.move_and_fire_right)
				{
					motion = MotionKey.trick_right;
				}
				m_delay.Reset(0f, false);
			}
			TAction tAction = null;
			// A sustained skill already in the skill state plays its motion at once; otherwise the
			// motion starts in the begin callback of a TDelay lasting fireTime.
			if (m_dSkill.sustained == 1)
			{
				if (m_owner.IsState<TSkillState>() && lastSkill != m_dSkill.id)
				{
					m_owner.Play(motion, true);
				}
				else if (m_owner.IsState<TSkillState>())
				{
					m_owner.Play(motion, true);
				}
				else
				{
					tAction = UT_Action.TDelay.Create(m_dSkill.fireTime).SetBegin((TAction action, bool isPlay, object[] argsv) => m_owner.Play(motion, isPlay));
				}
				if (isSneak && m_owner.isSelf)
				{
					// The bag fill is Count over Capacity, so 30 of 100 shows 0.3.
					m_mdlHUD.ShowBag(m_owner, true, m_owner[PT.Count] / m_owner[PT.Capacity]);
				}
			}
			else
			{
				tAction = UT_Action.TDelay.Create(m_dSkill.fireTime).SetBegin((TAction action, bool isPlay, object[] argsv) => m_owner.Play(motion, isPlay));
			}
			m_owner.PostAction(tAction);
			// Only the controlled role syncs movement every 1000 ms, resets per-shot hit data and
			// sends the fire request.
			if (m_owner.controlled)
			{
				Timer.SetTimer(m_synchronous_id, 1000L, OnSynchronous);
				ClearData();
				RequestHelper.SkillFire(m_owner, skillId, skillArgs);
			}
		}

		/// <summary>
		/// Timer callback that reports position, move direction, speed, ground faction factor and
		/// facing while the skill runs.
		/// </summary>
		private void OnSynchronous(int id, float escapeTime)
		{
			sbyte factionFactorOnGround = m_owner.GetFactionFactorOnGround();
			RequestHelper.MoveForward(m_owner, m_owner.position, m_fwdMove, m_owner[PT.MoveSpeed], factionFactorOnGround, m_owner.forward, 1);
		}

		internal override void OnUpdate(float deltaTime)
		{
			base.OnUpdate(deltaTime);
			// Remote roles that move while firing are stepped locally by speed (PT.MoveSpeed) times
			// deltaTime.
			if (!m_owner.controlled && m_owner.isMoveFire && m_fwdMove.sqrMagnitude > 0.0001f)
			{
				float offset = m_owner[PT.MoveSpeed] * deltaTime;
				m_owner.MoveStep(m_fwdMove, offset);
			}
			if (m_dSkill == null)
			{
				return;
			}
			// Holding fire re-fires a sustained skill once isEnd is set, but not during the buff;
			// releasing fire sends FireSkill(0), which OnSwitch turns into move or idle, unless
			// actions are locked.
			if (m_owner.controlled)
			{
				if (m_owner.fireTouched)
				{
					if (m_dSkill.sustained == 1 && m_buff.isEnd)
					{
						if (m_owner.isEnd)
						{
							m_owner.FireSkill(m_owner.skill);
						}
					}
				}
				else if (m_dSkill.sustained == 1 && !m_owner.actionLocked)
				{
					m_owner.FireSkill(0);
				}
			}
			// Each time the combo delay ends during the buff, a type 1 skill restarts effect 1002,
			// clears hit data and fires another shot from m_bulletBone.
			if (isBuff && m_delay.isEnd && m_dSkill != null && m_dSkill.type == 1)
			{
				m_delay.Reset(0f, false);
				StopEffect(ref m_effect, false);
				PlayEffect(1002);
				ClearData();
				OnManFirePaintEvent(m_owner, m_bulletBone);
			}
		}

		internal override void OnExit(TState next)
		{
			// Interruptible skills force-stop their effect and clear queued actions; other skills
			// stop only effects with duration -1.
			bool isInterrupt = m_dSkill != null && m_dSkill.interrupt == 1;
			StopEffect(ref m_effect, isInterrupt);
			// Switching to another skill keeps the skill data, timer and direction; leaving for
			// death also ends the buff, cancels bullets in flight and force-stops the buff effect.
			if (!(next is TSkillState))
			{
				if (next is TDeathState)
				{
					m_buff.Stop();
					m_owner.CancelAction<UT_Action.TBullet>();
					StopEffect(ref m_buffEffect, true);
					m_buffEffect = null;
				}
				if (isSneak)
				{
					StopEffect(ref m_effect, true);
				}
				m_dSkill = null;
				if (m_owner.controlled)
				{
					Timer.KillTimer(m_synchronous_id);
				}
				m_fwdMove = Vector2.zero;
			}
			if (isInterrupt)
			{
				m_owner.ClearAction();
			}
			base.OnExit(next);
		}

		private void ConsumeBullet()
		{
			// Each fire costs PT.Consume from PT.Count, clamped at 0; the buff fires for free.
			if (m_owner.controlled && !isBuff)
			{
				m_owner.PlayAudio(m_dSkill.audio);
				float value = m_owner[PT.Count] - m_owner[PT.Consume];
				m_owner[PT.Count] = Mathf.Max(value, 0f);
			}
		}

		private void PlayEffect(int effect)
		{
			m_effect = CyneTra.Effect.Create(effect, m_owner);
			if (m_effect != null)
			{
				m_effect.SetColor(m_color);
				m_effect.Play();
			}
		}

		/// <summary>
		/// Stops the effect and nulls the caller's field only when it has duration -1 or isForce is
		/// set; otherwise the reference is kept.
		/// </summary>
		private void StopEffect(ref CyneTra.Effect effect, bool isForce)
		{
			if (effect != null && (effect.duration == -1f || isForce))
			{
				effect.Stop();
				effect = null;
			}
		}

		/// <summary>
		/// theta is the full cone angle, so 90 allows up to 45 degrees either side of
		/// caster.forward, and the target must also be nearer than radius.
		/// </summary>
		private bool IsInSector(Agent caster, Agent target, float theta, float radius)
		{
			if (target != null && caster != null)
			{
				Vector2 forward = caster.forward;
				Vector2 offset = target.position - caster.position;
				return Vector2.Angle(forward, offset) < 0.5f * theta && offset.magnitude < radius;
			}
			return false;
		}

		/// <summary>
		/// Paints under the owner and reports power, then launches a TBullet from the bone at speed
		/// 36 along the bone's -forward under gravity 9.8. On a hit, painting and hurting wait the
		/// fall time sqrt(height / 4.9), which is 1 second for height 4.9.
		/// </summary>
		private void OnManFirePaintEvent(Agent agent, params object[] args)
		{
			Role owner = agent as Role;
			Transform transform = args[0] as Transform;
			if (m_dSkill == null)
			{
				return;
			}
			ConsumeBullet();
			Vector3 position = transform.position;
			Vector3 velocity = -transform.forward * 36f;
			Vector3 gravity = new Vector3(0f, -9.8f, 0f);
			m_paintCount = m_mdlPaint.Paint(owner.position, owner.GetFaction(), m_dProfession.brushLevel);
			int skill = m_dSkill.id;
			if (m_owner.controlled)
			{
				RequestHelper.AddPower(m_owner, skill, 0, m_paintCount);
			}
			UT_Action.TBullet tAction = UT_Action.TBullet.Create(5f, 9001, m_color, position, velocity, gravity, 0.5f, m_dSkill.distance, delegate(Agent target)
			{
				float fallTime = Mathf.Pow(target.height / 4.9f, 0.5f);
				// The impact point is captured at hit time, so the delayed paint lands there even
				// if the target moves.
				Vector2 impact = target.position;
				owner.RunAction(UT_Action.TDelay.Create(fallTime).SetEnd(delegate(TAction action, bool isPaly, object[] vargs)
				{
					if (isPaly)
					{
						m_paintCount = m_mdlPaint.Paint(impact, owner.GetFaction(), m_dProfession.brushLevel);
						List<Role> targets = Agent.FindTargets<Role>(impact, m_brushRadius);
						int count = targets.Count;
						// When no role is near the impact, power is credited for the paint alone,
						// except during the buff.
						if (count == 0)
						{
							if (m_owner.controlled && !isBuff)
							{
								RequestHelper.AddPower(m_owner, skill, 0, m_paintCount);
							}
						}
						else
						{
							for (int i = 0; i < count; i++)
							{
								OnHurt(targets[i], skill, m_paintCount);
							}
						}
					}
					return 0f;
				}));
			});
			owner.RunAction(tAction);
		}

		/// <summary>
		/// Paints a line from the bone's ground position along its flattened facing, one unit per
		/// step for distance steps, and stops at the first blocked point. Distance 5 checks offsets
		/// 0 to 4, and each point either reports power or passes nearby roles to OnHurt.
		/// </summary>
		private void OnWomanFirePaintEvent(Agent agent, params object[] args)
		{
			if (m_dSkill == null)
			{
				return;
			}
			Role role = agent as Role;
			float progress = agent.progress;
			if (role.controlled && m_consumeTime == 0)
			{
				m_consumeTime++;
				ConsumeBullet();
			}
			Transform transform = args[0] as Transform;
			if (transform != null)
			{
				// The transform's x and z map onto the 2D ground plane used by the map and paint
				// module.
				Vector2 origin = new Vector2(transform.position.x, transform.position.z);
				Vector2 normalized = new Vector2(transform.forward.x, transform.forward.z).normalized;
				m_paintCount = m_mdlPaint.Paint(role.position, role.GetFaction(), m_dProfession.brushLevel);
				for (int i = 0; i < m_dSkill.distance; i++)
				{
					Vector2 point = origin + normalized * i;
					if (Map.current.IsBlock(point.x, point.y))
					{
						break;
					}
					m_paintCount = m_mdlPaint.Paint(point, role.GetFaction(), m_dProfession.brushLevel);
					List<Role> targets = Agent.FindTargets<Role>(point, m_brushRadius);
					int count = targets.Count;
					if (count == 0)
					{
						if (m_owner.controlled)
						{
							RequestHelper.AddPower(m_owner, m_dSkill.id, 0, m_paintCount);
						}
					}
					else
					{
						for (int j = 0; j < count; j++)
						{
							OnHurt(targets[j], m_dSkill.id, m_paintCount);
						}
					}
				}
			}
		}

		/// <summary>
		/// Paints a circle of radius distance around the agent and passes every role inside that
		/// same radius to OnHurt.
		/// </summary>
		private void OnWomanTrickPaintEvent(Agent agent, params object[] args)
		{
			if (m_dSkill != null)
			{
				ConsumeBullet();
				m_paintCount = m_mdlPaint.PaintCircle(agent.position, m_dSkill.distance, m_dProfession.brushLevel, m_owner.GetFaction());
				List<Role> targets = Agent.FindTargets<Role>(agent.position, m_dSkill.distance);
				int count = targets.Count;
				if (count == 0)
				{
					if (m_owner.controlled)
					{
						RequestHelper.AddPower(m_owner, m_dSkill.id, 0, m_paintCount);
					}
				}
				else
				{
					for (int i = 0; i < count; i++)
					{
						OnHurt(targets[i], m_dSkill.id, m_paintCount);
					}
				}
			}
		}

		/// <summary>
		/// Works only for the controlled owner and skips allies, roles being born or dead, and
		/// roles already hit since the last ClearData; power for a hit is sent with flag 1 unless
		/// the buff runs.
		/// </summary>
		private void OnHurt(Role target, int skill, float paintCount)
		{
			if (m_owner.controlled && m_owner.GetFaction() != target.GetFaction() && !target.IsState<TBornState>() && !target.IsState<TDeathState>() && !m_hurtRole.ContainsKey(target))
			{
				m_hurtRole.Add(target, 1);
				RequestHelper.SkillHurt(m_owner, skill, (int)target.id, target.property.mmo_user.getLifeframe());
				if (!isBuff)
				{
					RequestHelper.AddPower(m_owner, skill, 1, paintCount);
				}
			}
		}

		/// <summary>
		/// Resets per-shot state; OnEnter calls it when a controlled skill starts, and OnUpdate
		/// calls it on each buffed re-fire.
		/// </summary>
		private void ClearData()
		{
			m_hurtRole.Clear();
			m_consumeTime = 0;
			m_paintCount = 0f;
		}
	}
}
