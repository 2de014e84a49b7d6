/*
 * Runs AI robots for the players that the local user owns, using a behaviac workspace.
 * InitWithPlayers configures and initialises the workspace, then accepts each user whose parent id
 * equals the local user's id. For each accepted user it tries to load an AIPlayer with a fixed
 * behaviour and registers that role for ticking in RoleController. While the workspace is
 * initialised, OnUpdate sets the workspace clock from Unity time and updates every enabled
 * AIPlayer. Unloading removes all robots, disposes the workspace and resets RoleController.
 */
using Assets.Target.App.Game.Windows;
using Assets.Target.Common.Controllers;
using com.chameleon.moba.entitys;
using System.Collections.Generic;
using CyneTra;
using UT_Utility;

namespace Assets.Target.App.Game.Modules
{ 
    [Window(typeof(RobotControllerWindow), false)]
    public class RobotControllerModule : Module
    {
        protected behaviac.Workspace mBehaviorWS = new behaviac.Workspace();
        /// <summary>
        /// Every accepted robot user, keyed by user id, whether or not its behaviour loaded.
        /// </summary>
        protected Dictionary<int, MMO_User> mRobotUsers = new Dictionary<int, MMO_User>();
        /// <summary>
        /// Only robots whose AIPlayer loaded, keyed by the same user id; this is what OnUpdate
        /// drives.
        /// </summary>
        protected Dictionary<int, AIPlayer> mRobotUsePlayerMapping = new Dictionary<int, AIPlayer>();

        public RobotControllerModule() : base()
        {
        }

        protected void Log(string format, params object[] para)
        {
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            Debugger.Log("<color=#00FFFF>{0}.OnLoaded</color>", this.GetType().Name);
        }

        protected override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);

            // Nothing runs until TryInit in InitWithPlayers has initialised the workspace.
            if (mBehaviorWS.IsInited)
            {
                // The clock is set before the agents update, so this frame's behaviour trees read
                // the current frame and time.
                mBehaviorWS.FrameSinceStartup = UnityEngine.Time.frameCount;
                mBehaviorWS.TimeSinceStartup = UnityEngine.Time.time;

                foreach (KeyValuePair<int, AIPlayer> kvp in mRobotUsePlayerMapping)
                {
                    AIPlayer aiplayer = kvp.Value;
                    // SetRobotPlayerEnable toggles Enabled to pause a robot without removing it.
                    if (aiplayer == null || !aiplayer.Enabled)
                        continue;
                    aiplayer.Update(deltaTime);
                }
            }

        }

        public List<AIPlayer> GetRobots()
        {
            // Returns a new list, so callers cannot change the mapping, in the dictionary's value
            // order.
            return System.Linq.Enumerable.ToList(mRobotUsePlayerMapping.Values);
        }

        public void SetRobotPlayerEnable(Role role, bool enabled)
        {
            AIPlayer aiplayer = null;
            // Roles whose user has no loaded AIPlayer are ignored.
            if (mRobotUsePlayerMapping.TryGetValue(role.property.mmo_user.getId(), out aiplayer))
            {
                aiplayer.Enabled = enabled;
            }
        }

        public int InitWithPlayers(List<MMO_User> players, MMO_User myself)
        {
            Log("InitWithPlayers.start");

            mBehaviorWS.IsExecAgents = false;
            mBehaviorWS.FileFormat = behaviac.Workspace.EFileFormat.EFF_cs;
            behaviac.Config.IsLogging = false;
            behaviac.Config.IsLoggingFlush = false;
            // Format and logging settings are applied before TryInit so the workspace starts with
            // them.
            mBehaviorWS.TryInit();

            // Counts only newly accepted users. For example, four players with two owned by
            // myself, one of them already known, return 1.
            int added = 0;
            foreach (MMO_User player in players)
            {
                if (addPlayer(player, myself))
                {
                    added ++;
                }
            }

            Log("InitWithPlayers[{0}/{1}]", added, players.Count);
            Log("InitWithPlayers.end");
            return added;
        }

        protected bool addPlayer(MMO_User player, MMO_User myself)
        {
            // Only users whose parent is the local user become robots.
            if (myself.getId() != player.getParentid())
            {
                return false;
            }
            if (!mRobotUsers.ContainsKey(player.getId()))
            {
                mRobotUsers.Add(player.getId(), player);
                onRobotPlayerAdded(player);
                return true;
            }
            else
            {
                // A known user is only logged and does not count as added.
                onRobotPlayerChanged(player);
                return false;
            }
        }

        protected void removePlayer(MMO_User player)
        {
            // Remove returns false for unknown ids, so the removal callback runs at most once per
            // user.
            if (mRobotUsers.Remove(player.getId()))
            {
                onRobotPlayerRemoved(player);
            }
        }

        protected void onRobotPlayerAdded(MMO_User player)
        {
            Log("onRobotPlayerAdded:{0}", player.dump());
            AIPlayer aiplayer = null;
            // If Load fails, the user stays in mRobotUsers but gets no AIPlayer and is never
            // updated.
            if (!mRobotUsePlayerMapping.TryGetValue(player.getId(), out aiplayer))
            {
                string name = "NewNoneStopRunning";
                aiplayer = new AIPlayer(player, name);
                if (aiplayer.Load())
                {
                    Singleton<RoleController>.singleton.RegisterTick(aiplayer.GetRole());
                    mRobotUsePlayerMapping[player.getId()] = aiplayer;
                }
                else
                {
                    Debugger.LogError("Cannot load behavior[{0}]", name);
                }
            }
        }

        protected void onRobotPlayerChanged(MMO_User player)
        {
            Log("onRobotPlayerChanged:{0}", player.dump());
        }

        protected void onRobotPlayerRemoved(MMO_User player)
        {
            AIPlayer aiplayer = null;
            if (mRobotUsePlayerMapping.TryGetValue(player.getId(), out aiplayer))
            {
                // Stops ticking the role; the mapping entry stays until reset clears it.
                Singleton<RoleController>.singleton.UnRegisterTick(aiplayer.GetRole());
            }

            Log("onRobotPlayerRemoved:{0}", player.dump());
        }

        protected void reset()
        {
            // Iterates a snapshot because removePlayer deletes from mRobotUsers, and changing a
            // Dictionary while enumerating it throws.
            foreach (KeyValuePair<int, MMO_User> kvp in System.Linq.Enumerable.ToArray(mRobotUsers))
            {
                removePlayer(kvp.Value);
            }
            mRobotUsers.Clear();

            mRobotUsePlayerMapping.Clear();

            if (mBehaviorWS.IsInited)
            {
                mBehaviorWS.Cleanup();
                mBehaviorWS.Dispose();
            }

            // RoleController is reset last, after each robot role has been unregistered.
            Singleton<RoleController>.singleton.Reset();
        }

        protected override void OnUnload()
        {
            base.OnUnload();

            Debugger.Log("<color=#00FF00>{0}.OnUnload</color>", this.GetType().Name);

            reset();
        }
    }
}
