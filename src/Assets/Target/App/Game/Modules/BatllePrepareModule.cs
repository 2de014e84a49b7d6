/*
 * Tracks which battle participants have finished loading, shows them in the prepare window, and
 * runs a callback once all are loaded. ShowAndWaiting resets the module and fills a per-user state
 * map, and SetPlayerPrepared counts each arrival. OnUpdate then does two things each frame. It
 * reports loads on behalf of users whose parent id is the local player, at most one per 0.05 s
 * tick. Once every user is prepared, or when debug mode is on, it waits PREPARED_GO_BATTLE_DELAY
 * seconds, invokes the callback and calls Reset, so the callback fires once per ShowAndWaiting.
 * Hide also calls Reset, which drops a pending callback.
 */
using System;
using System.Collections.Generic;
using Assets.Target.App.Game.Windows;
using com.chameleon.moba.entitys;
using com.chameleon.network;
using CyneTra;
using UT_Utility;

namespace Assets.Target.App.Game.Modules
{
    /// <summary>
    /// The attribute binds the module to its window; OnLoad casts m_window to that window type, and
    /// ShowAndWaiting, SetPlayerPrepared and Hide all depend on that cast having succeeded.
    /// </summary>
    [Window(typeof(BatllePrepareWindow), true)]
    public class BatllePrepareModule : Module
    {
        /// <summary>
        /// player prepare state
        /// </summary>
        protected class PlayerPrepareState
        {
            /// <summary>
            /// Set only in ShowAndWaiting; processRobotOnce reads its parent id and
            /// SetPlayerPrepared reads its display name.
            /// </summary>
            public MMO_User User { get; set; }

            public bool Prepared { get; set; }

            /// <summary>
            /// True once this client has sent a loaded report for this user, so processRobotOnce
            /// reports each user only once.
            /// </summary>
            public bool Sended { get; set; }
        }

        
        /// <summary>
        /// 全部玩家准备后绕多久进入战斗
        /// </summary>
        private static readonly float PREPARED_GO_BATTLE_DELAY = 1f;

        /// <summary>
        /// Assigned in OnLoad, so ShowAndWaiting and SetPlayerPrepared must not run before the
        /// module is loaded.
        /// </summary>
        private BatllePrepareWindow mWindow;
        private Action mAllPlayersPrepared;
        /// <summary>
        /// Seconds accumulated since the go-battle condition became true; compared against
        /// PREPARED_GO_BATTLE_DELAY.
        /// </summary>
        protected float mGoBattleDelay;

        protected float mTickTimeCounter;
        /// <summary>
        /// Incremented once per successful SetPlayerPrepared call and compared with the map size in
        /// isAllPlayersPrepared.
        /// </summary>
        protected int mPreparedPlayerCount;
        protected bool mDebug;

        /// <summary>
        /// Keyed by user id; filled by ShowAndWaiting and emptied by Reset.
        /// </summary>
        private Dictionary<int, PlayerPrepareState> mPlayerStateMap = new Dictionary<int, PlayerPrepareState>();

        protected void Log(string format, params object[] para)
        {
            UT_Utility.Debugger.Log("<color=#00FFFF>{0}:{1}</color>", GetType().Name, string.Format(format, para));
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            mWindow = m_window as BatllePrepareWindow;
        }

        /// <summary>
        /// Walks the map and sends a loaded report for the first unsent user whose parent id equals
        /// the local player's id. It then marks that user as sent and stops, so each call reports
        /// at most one user.
        /// </summary>
        protected void processRobotOnce()
        {
            foreach (var i in mPlayerStateMap)
            {
                if (!i.Value.Sended && !i.Value.Sended)
                {
                    if (i.Value.User.getParentid() == Singleton<BattleRoomAgent>.singleton.PlayerSelf.getId())
                    {
                        RequestHelper.LoadedBattle(i.Value.User.getId());
                        i.Value.Sended = true;
                        break;
                    }
                }
            }
        }

        protected override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);

            // In debug mode the delay runs whether or not anyone has loaded, so the callback fires
            // about one second after ShowAndWaiting.
            if (mDebug || isAllPlayersPrepared())
            {
                mGoBattleDelay += deltaTime;
            }

            // 竞猜任何玩家加载完毕，内部计时器
            mTickTimeCounter += deltaTime;
            // 20 per per seconds
            var delta = 0.05f;
            if (mTickTimeCounter>= delta)
            {
                // Subtracting the step instead of zeroing keeps the leftover time. Only one step
                // is consumed per frame, so a long frame still sends at most one report.
                mTickTimeCounter -= delta;
                if (!isAllPlayersPrepared())
                {
                    processRobotOnce();
                }
            }
            
            if (mGoBattleDelay >= PREPARED_GO_BATTLE_DELAY)
            {
                // 在这个地方接入开始
                if (mAllPlayersPrepared != null)
                {
                    mAllPlayersPrepared();
                }
                // Reset clears the callback and the map, so the callback cannot fire a second time
                // and isAllPlayersPrepared becomes false again.
                Reset();
            }
        }

        protected override void OnUnload()
        {
            base.OnUnload();
        }

        public void Reset()
        {
            mGoBattleDelay = 0;
            mAllPlayersPrepared = null;
            mPlayerStateMap.Clear();
            mDebug = false;
            mPreparedPlayerCount = 0;
            mTickTimeCounter = 0;
        }

        protected bool isAllPlayersPrepared()
        {
            // An empty map counts as not prepared, so nothing fires before ShowAndWaiting has
            // supplied players.
            if (mPlayerStateMap.Count <= 0)
            {
                return false;
            }
            return mPreparedPlayerCount == mPlayerStateMap.Count;
        }

        /// <summary>
        /// Reset runs first, so any earlier callback and player states are discarded. A user id
        /// that appears twice in players keeps its first state, and the repeat is only logged.
        /// </summary>
        public void ShowAndWaiting(Action callbackAllPlayerPrepared, List<MMO_User> players, MMO_User myself, bool debug)
        {
            Log("ShowAndWaiting");
            Reset();
            mDebug = debug;
            mAllPlayersPrepared = callbackAllPlayerPrepared;
            foreach (var player in players)
            {
                PlayerPrepareState state = null;
                if (!mPlayerStateMap.TryGetValue(player.getId(), out state))
                {
                    state = new PlayerPrepareState();
                    state.User = player;
                    mPlayerStateMap.Add(player.getId(), state);
                }
                else
                {
                    UT_Utility.Debugger.LogError("Battle prepare found existing user:{0}", player.dump());
                }
            }

            mWindow.InitWithUsers(players, myself);
            // Moving the window to last sibling draws it above its siblings.
            mWindow.transform.SetAsLastSibling();
            mWindow.Show();
        }

        public void Hide()
        {
            m_window.Hide();
            
            Reset();
        }

        /// <summary>
        /// Ids not in the map are logged and ignored. For a known id, the window header is marked
        /// loaded and the prepared count goes up by one.
        /// </summary>
        public void SetPlayerPrepared(int playerId)
        {
            PlayerPrepareState state = null;
            if (mPlayerStateMap.TryGetValue(playerId, out state))
            {
                state.Prepared = true;
                mWindow.SetUserHeaderAsLoaded(playerId);
                mPreparedPlayerCount++;
                Log("User:{0}({1}) is prepared", state.User.DisplayName, state.User.getId());
            }
            else
            {
                Log("Battle prepare set prepared found not exist user id:{0}", playerId);
            }
        }
    }
}
