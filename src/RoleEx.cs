/*
 * Extension methods that drive a role's per-frame movement, moving fire and ammo recovery from
 * touch input, and derive faction data. Tick is the entry point: it turns the role toward the
 * stick direction, calls MoveStep while the move stick is held, and calls RecoverAmmoStep every
 * frame. MoveStep picks a speed from the profession config and the paint under the role, moves the
 * role, and tells the server through RequestHelper when speed or direction changes.
 * RecoverAmmoStep refills ammo up to capacity and fires once enough is stored. The faction helpers
 * read the role's mmo_user and the PaintManagerModule.
 */
using UnityEngine;
using CyneTra;
using UT_Data;
using UT_State;
using com.chameleon.moba.entitys;
using Assets.Target.App.Game.Modules;

public static class RoleEx
{
    /// <summary>
    /// Picks a directional shot from the angle between move and face direction: over 135 degrees
    /// fires back, under 45 fires forward, otherwise the sign of the 2D cross product picks right
    /// or left. For example, move (1,0) and face (0,1) give 90 degrees and f1 = 1, so the right
    /// shot fires. Without a fire touch or with zero movement, only a ready sneak is turned into a
    /// running sneak.
    /// </summary>
    public static void MoveFire(this Role role, DProfession dProfession, Vector2 fwdMove,Vector2 fwdFace)
    {
        if (role.fireTouched && fwdMove.magnitude != 0)
        {
            float f1 = fwdMove.x*fwdFace.y - fwdMove.y*fwdFace.x ;
            float f2 = Vector2.Angle(fwdMove,fwdFace);
            if (f2 > 135)
            {
                role.FireSkill(dProfession.move_back_fire);
            }
            else if (f2 < 45)
            {
                role.FireSkill(dProfession.move_forward_fire);
            }
            else
            {
                if (f1 > 0f)
                {
                    role.FireSkill(dProfession.move_right_fire);
                }
                else
                {
                    role.FireSkill(dProfession.move_left_fire);
                }
            }
            role.SetFireTime(role.restTime);
        }
        else if (role.skill == dProfession.ready_sneak)
        {
            role.FireSkill(dProfession.run_sneak);
        }
    }

	/// <summary>
	/// Returns false when the role did not actually move (the inner MoveStep returned 0), true
	/// otherwise.
	/// </summary>
	public static bool MoveStep(this Role role, DProfession profession, Vector2 forward, float deltaTime)
    {
        Map map = Map.current;

        bool isChangeSpeed = false;

        sbyte factionFactor = role.GetFactionFactorOnGround();

        float speed = role[PT.MoveSpeed];

        //是否潜行技能中
        bool isSneak = role.IsState<TSkillState>()
            && (role.skill == profession.ready_sneak
            || role.skill == profession.run_sneak);

        bool isMoveFire = role.IsState<TSkillState>()
            && (role.skill == profession.fire
            || role.skill == profession.move_forward_fire
            || role.skill == profession.move_back_fire
            || role.skill == profession.move_left_fire
            || role.skill == profession.move_right_fire);

        var state = role.FindState<TSkillState>();


        // Base speed comes from the config: sneak speed while sneaking, moving-fire speed while
        // firing or buffed, normal move speed otherwise.
        if (isSneak)
        {
            speed = profession.sneak_speed;
        }
        else if (isMoveFire||state.isBuff)
        {
            speed = profession.move_fire_speed;
        }
        else
        {
            speed = profession.move_speed;
        }
	    // A negative ground factor scales by invade_speed_k; a positive one scales by
	    // security_speed_k only while sneaking. For example, move_speed 5 with invade_speed_k 0.6
	    // gives 3, and a factor of 0 leaves the speed as is.
	    if (factionFactor < 0)
	    {
	        speed *= profession.invade_speed_k;
	    }
	    else if(factionFactor>0 && isSneak)
	    {
	        speed *= profession.security_speed_k;
	    }
	    else
	    {
	    }

		// The stored speed is written only on a real change; the same flag decides below whether a
		// move message must be resent.
		isChangeSpeed = (role[PT.MoveSpeed] != speed);

        if (isChangeSpeed)
        {
            role[PT.MoveSpeed] = speed;
        }

        float distance = deltaTime * speed;
        if (role.MoveStep(forward, distance) == 0)
        {
            return false;
        }
        else
        {
            // In the move state, only a speed change is reported to the server, with adjust code
            // 1.
            if(role.IsState<TMoveState>())
            {
                if (isChangeSpeed)
                { 
                    RequestHelper.MoveForward(role, role.position, forward, role[PT.MoveSpeed], factionFactor, role.forward, 1); 
                }
            }
            else if (role.isMoveFire)
            {
                // For unit vectors a dot product of 1 means the direction matches the one last
                // sent; a gap over 0.0001 or a speed change triggers a resend with code 2 and
                // records the new direction.
                float f = Vector2.Dot(state.moveForward, forward);

                if (isChangeSpeed || Mathf.Abs( f - 1f)>0.0001f)
                {
                    RequestHelper.MoveForward(role, role.position, forward, role[PT.MoveSpeed], factionFactor, role.forward, 2);
                    state.moveForward = forward;
                    
                }

                // While moving and firing, a directional shot is chosen again each step from the
                // current move and face directions.
                role.MoveFire(profession, forward, role.forward);
            }
            else if ((role.actionLocked && !role.isFire)
                || role.IsState<TIdleState>())
            {
                role.SwitchState<TMoveState>(forward);
            }
            return true;
        }
    }

    /// <summary>
    /// Adds bullet_recover per second times escapeTime, scaled by the same ground-factor rules as
    /// speed. For example, a recover rate of 10 over 0.1 s with factor 0 adds 1.
    /// </summary>
    public static void RecoverAmmoStep(this Role role,DProfession profession, float escapeTime)
    {
        //是否潜行技能中
        bool isSneak = role.IsState<TSkillState>()
            && (role.skill == profession.ready_sneak
            || role.skill == profession.run_sneak);

        float amount = profession.bullet_recover * escapeTime;
	    sbyte factionFactor = role.GetFactionFactorOnGround();
	    if (factionFactor < 0)
	    {
	        amount *= profession.invade_bullet_k;
	    }
	    else if (factionFactor > 0 && isSneak)
	    {
	        amount *= profession.security_bullet_k;
	    }
	    else
	    {
	    }

	    // Clamped at Capacity, so recovery beyond a full magazine is dropped.
	    role[PT.Count] = Mathf.Min(role[PT.Count] + amount, role[PT.Capacity]);

	    //开枪（摇杆触屏）
	    if (role[PT.Count] >= role[PT.Consume]
	        && !role.IsState<TSkillState>()
	        && role.fireTouched
	        && !role.isFire)
	    {
            // Firing needs at least one shot's ammo, no active skill, the fire stick held and no
            // shot in progress; a held move stick then selects a directional shot, and otherwise
            // the plain fire skill is used.
            if (role.moveTouched)
            {
                role.MoveFire(profession, role.moveForward, role.forward);
            }
            else
            {
                role.FireSkill(profession.fire);
            }
	    }
    }

    /// <summary>
    /// Each frame runs in the same order: face the stick direction, then move, then recover ammo
    /// and possibly fire.
    /// </summary>
    public static void Tick(this Role role, DProfession profession, float deltaTime)
    {
        if (role.moveTouched || role.fireTouched)
        {
            if (role.moveForward != role.forward)
            {
                // While sneaking during moving fire, a turn keeps the skill, resends movement with
                // code 2 and records the direction; any other turn switches to the move state.
                if (role.isMoveFire && ((role.skill == profession.run_sneak
                                         || role.skill == profession.ready_sneak) && role.moveForward != role.forward))
                {
                    sbyte factionFactor = role.GetFactionFactorOnGround();
                    RequestHelper.MoveForward(role, role.position, role.moveForward, role[PT.MoveSpeed], factionFactor, role.forward, 2);
                    role.FindState<TSkillState>().moveForward =role.moveForward;
                }
                else
                {
                    role.SwitchState<TMoveState>(role.moveForward);
                }
                role.Forward(role.moveForward);
            }
        }

        if (role.moveTouched)
        {
            role.MoveStep(profession, role.moveForward, deltaTime);
        }

        role.RecoverAmmoStep(profession, deltaTime);
    }

    /// <summary>
    /// With otherSide set, Red and Blue are swapped; any other faction value is returned unchanged.
    /// </summary>
    public static Faction GetFaction(this Role role,bool otherSide = false)
    {
        Faction faction = role.property.mmo_user.getFaction();
        if (otherSide)
        {
            switch (faction)
            {
                case Faction.Red:
                    faction = Faction.Blue;
                    break;
                case Faction.Blue:
                    faction = Faction.Red;
                    break;
            }
        }
        return faction;
    }

    /// <summary>
    /// The faction is cast to a byte to look up the paint manager's effect colour.
    /// </summary>
    public static Color GetEffectColor(this Role role, bool otherSide = false)
    {
        var paintManager = Module.FindModule<PaintManagerModule>();
        return paintManager.GetEffectColor((byte)GetFaction(role, otherSide));
    }
    /// <summary>
    /// Unlike GetFaction(true), this maps every faction other than Red to Red.
    /// </summary>
    public static Faction GetEnemyFaction(this Role role)
    {
        return GetFaction(role) == Faction.Red ? Faction.Blue : Faction.Red;
    }
    /// <summary>
    /// Returns 0 when no PaintManagerModule is found, which leaves speed and ammo recovery
    /// unscaled.
    /// </summary>
    public static sbyte GetFactionFactorOnGround(this Role role)
    {
        var paintManager = Module.FindModule<PaintManagerModule>();
        return paintManager == null ? (sbyte)0 : paintManager.CalcRoleFactionFactorOnGround(role);
    }
    /// <summary>
    /// True only when the target's faction equals this role's enemy faction.
    /// </summary>
    public static bool IsEnemy(this Role role, Role target)
    {
        return role.GetEnemyFaction() == target.GetFaction();
    }
}
