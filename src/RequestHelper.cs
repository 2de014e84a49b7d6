/*
 * Builds battle-room messages from a role's state and sends each through the BattleRoomAgent
 * singleton, so every method is fire-and-forget and returns nothing. Vector2 arguments live on the
 * ground plane, so their y component is always written to the message's z field. Movement and
 * facing messages are stamped with local clock ticks. RoleEx calls MoveForward from its per-frame
 * movement code, and the other senders are called when skills fire, land or add paint, and when a
 * battle is loaded or reported.
 */
using UnityEngine;
using CyneTra;
using UT_Data;
using com.chameleon.moba.entitys;
using com.chameleon.network;
using Assets.Target.App.Game.Modules;
using Assets.Target.App.Game.Managers;

public static class RequestHelper
{
    /// <summary>
    /// Sends the role's position, move direction, facing, speed and ground faction factor. adjust
    /// defaults to 0; RoleEx passes 1 for a speed change in the move state and 2 for a resend
    /// during moving fire or sneaking.
    /// </summary>
    public static void MoveForward(Role role, Vector2 position, Vector2 fwdMove, float speed, sbyte factionFactor, Vector2 fwdFace, int adjust = 0)
    {
        c2c_move c2cmove = new c2c_move();
        c2cmove.setPlayerid((int)role.id);
        c2cmove.setX(position.x);
        // The 2D y maps to world z here and in every other message built in this class.
        c2cmove.setZ(position.y);
        c2cmove.setMovespeed(speed);
        c2cmove.setFactionFactor(factionFactor);

        c2cmove.setFwdmovex(fwdMove.x);
        c2cmove.setFwdmovez(fwdMove.y);
        c2cmove.setFwdfacex(fwdFace.x);
        c2cmove.setFwdfacez(fwdFace.y);
        c2cmove.setIsadjust(adjust);
		
		// DateTime.Now.Ticks is local wall-clock time in 100 ns units, not a server or frame time.
		c2cmove.setTime(System.DateTime.Now.Ticks);

        Singleton<BattleRoomAgent>.singleton.sendRequest(c2cmove);
    }

    public static void MoveStop(Role role, Vector2 position, Vector2 fwdFace, float speed, sbyte factionFactor)
    {
        c2c_stop c2cstop = new c2c_stop();
        c2cstop.setPlayerid((int)role.id);

        c2cstop.setX(position.x);
        c2cstop.setZ(position.y);
        c2cstop.setFwdfacex(fwdFace.x);
        c2cstop.setFwdfacez(fwdFace.y);

        c2cstop.setMovespeed(speed);
        c2cstop.setFactionFactor(factionFactor);
        c2cstop.setTime(System.DateTime.Now.Ticks);

        Singleton<BattleRoomAgent>.singleton.sendRequest(c2cstop);
    }

    public static void FaceTo(Role role, Vector2 fwdFace)
    {
        c2c_faceto c2cfaceto = new c2c_faceto();
        c2cfaceto.setPlayerid((int)role.id);
        c2cfaceto.setFwdfacex(fwdFace.x);
        c2cfaceto.setFwdfacez(fwdFace.y);
        c2cfaceto.setTime(System.DateTime.Now.Ticks);

        Singleton<BattleRoomAgent>.singleton.sendRequest(c2cfaceto);
    }

    /// <summary>
    /// Only the skill id and the role's current facing are written, so the shot goes the way the
    /// role already faces.
    /// </summary>
    public static void SkillFire(Role role, int id, params object[] args)
    {
        c2c_skill c2cskill = new c2c_skill();
        c2cskill.setPlayerid((int)role.id);
        c2cskill.setSkillid(id);

        c2cskill.setFwdfacex(role.forward.x);
        c2cskill.setFwdfacez(role.forward.y);
        
        Singleton<BattleRoomAgent>.singleton.sendRequest(c2cskill);
    }

    /// <summary>
    /// Reports that the role's skill hit targetID; lifeFrame is passed through unchanged as the
    /// target's life frame.
    /// </summary>
    public static void SkillHurt(Role role, int skillID, int targetID,int lifeFrame)
    {
        c2c_hurt c2churt = new c2c_hurt();
        c2churt.setPlayerid((int)role.id);
        c2churt.setTargetid(targetID);
        c2churt.setSkillid(skillID);
        c2churt.setTargetlifeframe(lifeFrame);
        Singleton<BattleRoomAgent>.singleton.sendRequest(c2churt);
    }

	/// <summary>
	/// Sends nothing when paintCount is zero or negative, or when the scaled count rounds down to
	/// zero.
	/// </summary>
	public static void AddPower(Role role, int skillID, int targetType, float paintCount)
    {
	    if (paintCount > 0)
        {
		    c2s_AddPower power = new c2s_AddPower();
		    power.setPlayerid((int)role.id);
		    power.setSkillid(skillID);
            power.setTargetType(targetType);
            // Target type 1 always counts as one unit; otherwise the count is scaled and rounded,
            // e.g. paintCount 2.4 with a scale of 2 gives Round(4.8) = 5.
            int x = targetType == 1 ? 1 : (int)Mathf.Round(paintCount * PaintMarkManager.BrushCountScale);//数量乘以倍率
            power.setGroundModify(x);
            if (x>0)
            {
                Singleton<BattleRoomAgent>.singleton.sendRequest(power);
            }

        }
    }

    public static void LoadedBattle(int playerId)
    {
        c2c_BattleLoaded msg = new c2c_BattleLoaded();
        msg.setPlayerid(playerId);
        Singleton<BattleRoomAgent>.singleton.sendRequest(msg);
    }

    /// <summary>
    /// Attaches the agent's min, max and average network delay, each truncated to an int, to the
    /// owner and enemy values.
    /// </summary>
    public static void ReportBattle(int playerId, float owner, float enemy)
    {
        Req_BattleReport msg = new Req_BattleReport();
        msg.setPlayerid(playerId);
        msg.setOwner(owner);
        msg.setEnemy(enemy);
        msg.setNetmin((int)Singleton<BattleRoomAgent>.singleton.Statistic.DelayStatistic.Min);
        msg.setNetmax((int)Singleton<BattleRoomAgent>.singleton.Statistic.DelayStatistic.Max);
        msg.setNetavg((int)Singleton<BattleRoomAgent>.singleton.Statistic.DelayStatistic.Avg);
        Singleton<BattleRoomAgent>.singleton.sendRequest(msg);
    }
}
