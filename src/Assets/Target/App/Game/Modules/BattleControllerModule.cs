/*
 * Drives a battle session through a state machine and loads or unloads the other battle modules at
 * each stage. OnLoad subscribes to BattleRoomAgent connection events and battle messages.
 * beginMatch sets the mode, name and profession and joins the room. After that, two things move
 * the state forward: network handlers (connect, BattleStart, BattleOver, BattleResult, error) and
 * per-frame checks in OnBattleTicked (enough users, camera animation done, time up). Every change
 * goes through the State setter, which calls OnBattleStateChanged only when the value really
 * changes; that method registers modules, builds the room and scene, and toggles the agent's
 * blocking flags. OnUnload tears the session down in reverse.
 */
using UnityEngine;
using System;
using Assets.Target.App.Game.Windows;
using Assets.Target.App.Game.Utils;
using com.chameleon.network;
using com.chameleon.moba.entitys;
using com.chameleon.moba.data;
using BradeMex;
using UT_Config;
using CyneTra;
using UT_Modules;
using UT_Data;

namespace Assets.Target.App.Game.Modules
{
    /// <summary>
    /// The normal path runs None, Joined, RoomReady, ShowSceneAnim, Prepared, BattleStarted,
    /// BattleOvered, then BattleResult. An error message jumps straight to BattleResult.
    /// </summary>
    public class BattleControllerModule : Module
    {
        protected enum BattleState
        {
            None,
            Init,
            Joined,
            RoomReady,
            Prepared,
            ShowSceneAnim,
            BattleStarted,
            BattleOvered,
            BattleResult
        }

        /// <summary>
        /// In seconds; s2c_BattleStart overwrites it with the duration scaled by 0.001.
        /// </summary>
        protected float BattleTimeLimit = 1000f;
        /// <summary>
        /// Realtime stamp taken on entering BattleStarted, the base for the countdown in
        /// OnBattleTicked.
        /// </summary>
        protected float mBattleStartTime;

        /// <summary>
        /// Realtime stamp taken on entering Joined; the Joined case waits more than 1 s past it
        /// before moving on.
        /// </summary>
        protected float mMatchBeginTime;
        private BattleState m_battleState = BattleState.None;

        /// <summary>
        /// Set by beginMatch when model is 10 or more. It lowers the room-ready threshold to one
        /// user and lets the prepare module's callback, not s2c_BattleStart, trigger ShowSceneAnim.
        /// </summary>
        protected bool DebugDirectryJoin;

        /// <summary>
        /// Set by OnUnload so QuitBattle does not unregister this module a second time.
        /// </summary>
        protected bool mIsUnloaded;

        /// <summary>
        /// Compared with the current whole seconds left to decide whether to push a new remaining
        /// time to the in-game UI.
        /// </summary>
        protected int mLastGameTickLeft;

        protected void Log(string format, params object[] para)
        {
            UT_Utility.Debugger.Log("<color=#00FFFF>BattleControllerModule:{0}</color>", string.Format(format, para));
        }

        /// <summary>
        /// The handlers registered here are removed in OnUnload through clearAllMessageHandlers,
        /// and the two events are unsubscribed there as well.
        /// </summary>
        protected override void OnLoad()
        {
            mIsUnloaded = false;
            Singleton<BattleRoomAgent>.singleton.OnConnected += OnAgentConnected;
            Singleton<BattleRoomAgent>.singleton.OnDisconnected += OnAgentDisconnected;
            Singleton<BattleRoomAgent>.singleton.addMessageHandler<c2c_BattleLoaded>(onReceive_c2c_BattleLoaded);
            Singleton<BattleRoomAgent>.singleton.addMessageHandler<s2c_BattleStart>(onReceive_s2c_BattleStart);
            Singleton<BattleRoomAgent>.singleton.addMessageHandler<s2c_BattleOver>(onReceive_s2c_BattleOver);
            Singleton<BattleRoomAgent>.singleton.addMessageHandler<Resp_BattleReport>(onReceive_Resp_BattleReport);
            Singleton<BattleRoomAgent>.singleton.addMessageHandler<s2c_BattleResult>(onReceive_s2c_BattleResult);
            Singleton<BattleRoomAgent>.singleton.addMessageHandler<s2c_error>(onReceive_s2c_error);
        }

        protected override void OnUpdate(float deltaTime)
        {
            BattleTick(deltaTime);
        }

        /// <summary>
        /// Teardown order: detach from the agent and leave the room, reset State, remove the camera
        /// Animator, unregister the battle modules, switch off the main camera and light, kill all
        /// timers, unregister the sync module, and finally destroy the battle scene.
        /// </summary>
        protected override void OnUnload()
        {
            mIsUnloaded = true;
            Singleton<BattleRoomAgent>.singleton.OnConnected -= OnAgentConnected;
            Singleton<BattleRoomAgent>.singleton.OnDisconnected -= OnAgentDisconnected;
            Singleton<BattleRoomAgent>.singleton.clearAllEntityHandlers();
            Singleton<BattleRoomAgent>.singleton.clearAllMessageHandlers();
            Singleton<BattleRoomAgent>.singleton.leave();
            // Setting None only takes effect if the state differs; OnBattleStateChanged has no
            // case for None, so it only records the change as a critical event.
            State = BattleState.None;


            // camera animator destory
            GameObject obj_cameraent = Agent.scenes.GetGameObject("相机");
            if (null != obj_cameraent)
            {
                Animator an = obj_cameraent.GetComponent<Animator>();
                if (null != an)
                {
                    UnityEngine.Object.Destroy(an);
                }
            }

            Module.UnRegisterModule<RobotControllerModule>();
            Module.UnRegisterModule<OverModule>();
            Module.UnRegisterModule<InGameUIModule>();
            Module.UnRegisterModule<MatchModule>();
            Module.UnRegisterModule<BattleMapModule>();
            Module.UnRegisterModule<DeathViewModule>();
            Module.UnRegisterModule<PaintManagerModule>();
            Module.UnRegisterModule<HurtStateModule>();
            Module.UnRegisterModule<HUDModule>();
            Module.UnRegisterModule<BattleStartCountDownModule>();
            Module.UnRegisterModule<BatllePrepareModule>();


            SceneHelper.SetMainCameraEnable(false);
            SceneHelper.SetMainLightEnable(false);
            Timer.KillAll();
            Module.UnRegisterModule<InGameSyncModule>();
            Scene.Destroy(1);
        }

        /// <summary>
        /// Joins only when the agent is not already connected; if it is connected, only the mode,
        /// name and profession are stored. Example: model 3 means the room needs 6 users before
        /// RoomReady, while model 12 also turns on the debug join path.
        /// </summary>
        public void beginMatch(int model, string playerName, int profession)
        {
            Singleton<BattleRoomAgent>.singleton.Config.Model = model;
            Singleton<BattleRoomAgent>.singleton.Session.PlayerName = playerName;
            Singleton<BattleRoomAgent>.singleton.Session.Profession = profession;

            if (!Singleton<BattleRoomAgent>.singleton.IsConnected)
            {
                Singleton<BattleRoomAgent>.singleton.join();
                State = BattleState.None;

                if (model >= 10)
                {
                    // for AI debug
                    DebugDirectryJoin = true;
                }
            }
        }

        /// <summary>
        /// Runs the state machine each frame. In debug builds, Escape also opens a confirmation
        /// alert whose positive button quits back to role select.
        /// </summary>
        public void BattleTick(float delta)
        {
            OnBattleTicked(delta);

            if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.Escape))
            {
                AlertModule alert = Module.FindModule<AlertModule>();
                if (alert != null)
                {
                    alert.SetButtonText(AlertModule.AlertButton.Positive, "Yes");
                    alert.SetButtonText(AlertModule.AlertButton.Nagetive, "Cancel");
                    Action<AlertModule.AlertButton> action = delegate(AlertModule.AlertButton button)
                    {
                        if (button == AlertModule.AlertButton.Positive)
                        {
                            QuitBattle(true);
                        }
                    };
                    alert.ShowAlert("Do you really want to leave?", action);
                }
            }
        }

        /// <summary>
        /// Leaves the room, unregisters this module unless it is already unloading, and optionally
        /// registers the role select module.
        /// </summary>
        public void QuitBattle(bool backToRoleSelect)
        {
            Singleton<BattleRoomAgent>.singleton.leave();
            if (!mIsUnloaded)
            {
                Module.UnRegisterModule<BattleControllerModule>();
            }
            if (backToRoleSelect)
            {
                Module.RegisterModule<SelectRoleModule>(true);
            }
        }

        protected void OnAgentConnected()
        {
            State = BattleState.Joined;
        }

        /// <summary>
        /// True only in the BattleResult state; BattleOvered still counts as not over.
        /// </summary>
        protected bool isBattleOver()
        {
            var s = State;
            if (s != BattleState.BattleResult)
            {
            }
            else
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Once a result has arrived, a disconnect is expected and shows no alert; otherwise the
        /// user is told the battle ended and offered to quit.
        /// </summary>
        protected void OnAgentDisconnected()
        {
            if (isBattleOver())
            {
                return;
            }
            AlertModule alert = Module.FindModule<AlertModule>();
            if (alert != null)
            {
                alert.SetButtonText(AlertModule.AlertButton.Positive, "Quit Now");
                Action<AlertModule.AlertButton> action = delegate(AlertModule.AlertButton button)
                {
                    if (button == AlertModule.AlertButton.Positive)
                    {
                        QuitBattle(true);
                    }
                };
                alert.ShowAlert("Network Disconnected. The battle has ended.", action);
            }
        }

        /// <summary>
        /// Each loaded message from any client marks that player prepared in the prepare module, if
        /// it is registered.
        /// </summary>
        public void onReceive_c2c_BattleLoaded(SFSMessage msg)
        {
            c2c_BattleLoaded loaded = msg as c2c_BattleLoaded;

            var prepareModule = Module.FindModule<BatllePrepareModule>();
            if (prepareModule != null)
            {
                prepareModule.SetPlayerPrepared(loaded.getPlayerid());
            }
        }

        public void onReceive_s2c_BattleStart(SFSMessage msg)
        {
            s2c_BattleStart start = msg as s2c_BattleStart;

            // The duration is multiplied by 0.001; for example 180000 becomes a 180 s limit.
            BattleTimeLimit = (float) start.getDuration()*0.001f;

            // On the debug path, ShowSceneAnim comes from the prepare module's callback instead of
            // from this message.
            if (!DebugDirectryJoin)
            {
                State = BattleState.ShowSceneAnim;
            }
            Log("onReceive_s2c_BattleStart:time={0}", BattleTimeLimit);
        }

        public void onReceive_s2c_BattleOver(SFSMessage msg)
        {
            State = BattleState.BattleOvered;
        }

        public void onReceive_Resp_BattleReport(SFSMessage msg)
        {
        }

        /// <summary>
        /// The state changes before the result is read, so the OverModule registered on
        /// BattleOvered is looked up after the transition.
        /// </summary>
        public void onReceive_s2c_BattleResult(SFSMessage msg)
        {
            State = BattleState.BattleResult;
            s2c_BattleResult result = msg as s2c_BattleResult;
            var overModule = Module.FindModule<OverModule>();
            if (overModule != null)
            {
                overModule.SetShowData(result.getRed(), result.getBlue());
            }
        }

        /// <summary>
        /// Any server error ends the session: the state becomes BattleResult, which also silences
        /// the disconnect alert, and the alert's only action quits to role select.
        /// </summary>
        public void onReceive_s2c_error(SFSMessage msg)
        {
            State = BattleState.BattleResult;
            s2c_error err = msg as s2c_error;
            AlertModule alert = Module.FindModule<AlertModule>();
            if (alert != null)
            {
                Action<AlertModule.AlertButton> callback = delegate(AlertModule.AlertButton button) { QuitBattle(true); };
                alert.SetButtonText(AlertModule.AlertButton.Positive, "OK").ShowAlert("Unexpected server error occurred.", callback);
            }
        }

        /// <summary>
        /// Time values are computed before the switch but used only in the BattleStarted case.
        /// Example: limit 180 and 179.4 s elapsed give 0.6 s remaining, floored to 0, which ends
        /// the battle.
        /// </summary>
        protected void OnBattleTicked(float delta)
        {
            float timeNow = Time.realtimeSinceStartup;
            float battleElapse = timeNow - mBattleStartTime;
            float remainTime = BattleTimeLimit - battleElapse;
            int leftSec = (int) Math.Floor(remainTime);
            switch (State)
            {
                case BattleState.Joined:
                    float matchElapse = timeNow - mMatchBeginTime;
                    if (DebugDirectryJoin)
                    {
                        int usercount = Singleton<BattleRoomAgent>.singleton.UserCount;
                        // The debug path needs only one user plus more than one second in the
                        // Joined state.
                        if (usercount >= 1 && matchElapse > 1f)
                        {
                            State = BattleState.RoomReady;
                        }
                        else
                        {
                            // While waiting, the match view shows the current count against model
                            // times two.
                            MatchModule matchModule = Module.FindModule<MatchModule>();
                            if (matchModule != null)
                            {
                                matchModule.SetUserCount(usercount, Singleton<BattleRoomAgent>.singleton.Config.Model*2);
                            }
                        }
                    }
                    else
                    {
                        int usercount = Singleton<BattleRoomAgent>.singleton.UserCount;
                        // A room is ready when it holds model times two users and more than one
                        // second has passed since joining; for example, model 2 needs 4 users.
                        if (usercount >= Singleton<BattleRoomAgent>.singleton.Config.Model*2 && matchElapse > 1f)
                        {
                            State = BattleState.RoomReady;
                        }
                        else
                        {
                            MatchModule matchModule = Module.FindModule<MatchModule>();
                            if (matchModule != null)
                            {
                                matchModule.SetUserCount(usercount, Singleton<BattleRoomAgent>.singleton.Config.Model*2);
                            }
                        }
                    }
                    break;
                case BattleState.ShowSceneAnim:
                    // 等特写动画结束，由update发起状态跳转
                    Animator cameraAnimator = Camera.main.gameObject.GetComponent<Animator>();
                    if (null != cameraAnimator)
                    {
                        AnimatorStateInfo info = cameraAnimator.GetCurrentAnimatorStateInfo(0);
                        if (info.IsName("done"))
                        {
                            UnityEngine.Object.Destroy(cameraAnimator);
                            State = BattleState.Prepared;
                        }
                    }
                    break;
                case BattleState.BattleStarted:
                    // The remaining time is pushed to the UI whenever leftSec differs from
                    // mLastGameTickLeft.
                    if (mLastGameTickLeft != leftSec)
                    {
                        InGameUIModule ingameModel = Module.FindModule<InGameUIModule>();
                        if (ingameModel != null)
                        {
                            ingameModel.SetRemainTime(leftSec);
                        }
                    }
                    // When the countdown reaches zero or below, the client moves to BattleOvered
                    // on its own, whether or not the server's BattleOver message has arrived.
                    if (leftSec <= 0)
                    {
                        State = BattleState.BattleOvered;
                    }
                    break;
            }
        }

        /// <summary>
        /// Requires both the InGameUI and BattleMap modules to be registered, since the results of
        /// FindModule are used without a null check.
        /// </summary>
        protected void setBattleWindowsVisible(bool visible)
        {
            if (visible)
            {
                Module.FindModule<InGameUIModule>().mainWindow.Show();
                Module.FindModule<BattleMapModule>().mainWindow.Show();
            }
            else
            {
                Module.FindModule<InGameUIModule>().mainWindow.Hide();
                Module.FindModule<BattleMapModule>().mainWindow.Hide();
            }
        }

        /// <summary>
        /// Called on entering RoomReady. It swaps the lobby modules for the battle modules and
        /// shows the prepare window. It also starts loading the battle scene asynchronously.
        /// </summary>
        protected void prepareBattleRoom()
        {
            Module.UnRegisterModule<SelectRoleModule>();
            Module.UnRegisterModule<MatchModule>();
            Module.RegisterModule<HUDModule>(true);

            Module.RegisterModule<InGameUIModule>(false);
            InGameSyncModule ingameSync = Module.RegisterModule<InGameSyncModule>(true);
            // Player control stays disabled until the BattleStarted state turns it back on.
            ingameSync.SetControlPanelEnable(false);

            Module.RegisterModule<DeathViewModule>(false);
            Module.RegisterModule<HurtStateModule>(false);
            Module.RegisterModule<BattleStartCountDownModule>(false);

            BattleMapModule battleMapModule = Module.RegisterModule<BattleMapModule>(false);
            PaintManagerModule paintManagerModule = Module.RegisterModule<PaintManagerModule>(false);

            var batleJoinModule = Module.RegisterModule<BatllePrepareModule>(true);
            if (batleJoinModule != null)
            {
                // Outside debug mode this callback does nothing, and ShowSceneAnim comes from
                // s2c_BattleStart instead.
                Action callback = () =>
                {
                    if (DebugDirectryJoin)
                    {
                        State = BattleState.ShowSceneAnim;
                    }
                };
                batleJoinModule.ShowAndWaiting(callback, Singleton<BattleRoomAgent>.singleton.GetAllUsers(),
                    Singleton<BattleRoomAgent>.singleton.PlayerSelf, DebugDirectryJoin);
            }

            Joystick.CloseAll();

            int mapId = 1;
            // When map 1 finishes loading, the scene is placed at the origin and its lightmap
            // applied. Then the map and paint modules are initialised and this client's own loaded
            // report is sent. The report goes last, so other clients see this player as prepared
            // only after its scene is ready.
            Scene.CreateAsync(mapId, delegate(Scene scene, object[] args)
            {
                scene.MoveTo(0, 0);

                scene.gameObject.GetComponentInChildren<PrefabLightmapData>().LoadLightmap();
                

                battleMapModule.Init();
                paintManagerModule.Init();

                RequestHelper.LoadedBattle(Singleton<BattleRoomAgent>.singleton.PlayerSelf.getId());

                Log("Scene loaded");
            });
        }

        protected void ShowTravelCameraEffect()
        {
        }

        /// <summary>
        /// Each transition is wrapped in a CriticalEvent Begin and End pair that carries the old
        /// and new state names.
        /// </summary>
        protected void OnBattleStateChanged(BattleState oldState, BattleState newState)
        {
            Singleton<CriticalEvent>.singleton.Begin(CriticalEventType.BattleState,
                string.Format("StateChanged[{0} -> {1}]", oldState, newState));
            switch (newState)
            {
                case BattleState.Init:
                    Module.UnRegisterModule<OverModule>();
                    Module.RegisterModule<SelectRoleModule>(true);
                    break;
                case BattleState.Joined:
                    mMatchBeginTime = Time.realtimeSinceStartup;
                    break;
                case BattleState.RoomReady:
                    SceneHelper.SetMainCameraEnable(true);
                    SceneHelper.SetMainLightEnable(true);
                    prepareBattleRoom();
                    // Message events are unblocked only after the battle modules exist, so the
                    // loaded messages can reach the prepare module.
                    Singleton<BattleRoomAgent>.singleton.BlockMessageEvent = false;
                    break;
                case BattleState.ShowSceneAnim:
                    BatllePrepareModule prepareModule = Module.FindModule<BatllePrepareModule>();
                    if (prepareModule != null)
                    {
                        prepareModule.Hide();
                    }
                    // Entity events are unblocked once the prepare window is hidden and the camera
                    // fly-in begins.
                    Singleton<BattleRoomAgent>.singleton.BlockEntityEvent = false;

                    // camera animator check
                    if (null != Camera.main.gameObject)
                    {
                        Animator an = Camera.main.gameObject.GetComponent<Animator>();
                        if (null == an)
                        {
                            an = Camera.main.gameObject.AddComponent<Animator>();
                        }
                        // The controller depends on the local player's faction: Blue uses one
                        // travel controller and every other faction uses the other. OnBattleTicked
                        // then waits for its done state.
                        string ts_ = (Singleton<BattleRoomAgent>.singleton.PlayerSelf.getFaction() == Faction.Blue) ? "TravelCamerNorthAC" : "TravelCamerSouthAC";
                        an.runtimeAnimatorController = AssetLoader.LoadAsset<RuntimeAnimatorController>(ManifestType.scene, "camera.assetbundle", ts_);
                    }

                    break;
                case BattleState.Prepared:
                    Camera.main.fieldOfView = 60;
                    Joystick.Find("JMove").GetController<MoveController>().Restore();

                    // The countdown callback is what moves the state to BattleStarted, about 2.9 s
                    // later.
                    Module.FindModule<BattleStartCountDownModule>().CountdownStart(2.9f,
                        () => { State = BattleState.BattleStarted; });
                    setBattleWindowsVisible(true);
                    Module.FindModule<BattleMapModule>().UpdatePlayerSpot();
                    break;
                case BattleState.BattleStarted:
                    mBattleStartTime = Time.realtimeSinceStartup;

                    InGameSyncModule ingameSync = Module.FindModule<InGameSyncModule>();
                    // Robot control is registered only once the battle starts, with all users and
                    // the local player.
                    RobotControllerModule robotControllerModule = Module.RegisterModule<RobotControllerModule>(false);
                    robotControllerModule.InitWithPlayers(Singleton<BattleRoomAgent>.singleton.GetAllUsers(),
                        Singleton<BattleRoomAgent>.singleton.PlayerSelf);
                    if (ingameSync != null)
                    {
                        ingameSync.SetControlPanelEnable(true);
                    }
                    Joystick.OpenAll();
                    break;
                case BattleState.BattleOvered:
                    Module.UnRegisterModule<InGameUIModule>();
                    Module.UnRegisterModule<BattleMapModule>();
                    Module.UnRegisterModule<HUDModule>();
                    Module.RegisterModule<OverModule>(true);

                    // The agent is told to ignore requests once the battle is over, while the
                    // in-battle modules and input are shut down.
                    Singleton<BattleRoomAgent>.singleton.IgnoreRequest = true;

                    Module.UnRegisterModule<RobotControllerModule>();
                    InGameSyncModule ingameSync1 = Module.FindModule<InGameSyncModule>();
                    if (ingameSync1 != null)
                    {
                        ingameSync1.SetControlPanelEnable(false);
                    }
                    Module.UnRegisterModule<InGameSyncModule>();
                    Joystick.CloseAll();
                    break;
                case BattleState.BattleResult:
                    break;
            }
            Singleton<CriticalEvent>.singleton.End(CriticalEventType.BattleState,
                string.Format("OnBattleStateChanged[{0} -> {1}]", oldState, newState));
        }

        /// <summary>
        /// Writes go through this setter, so assigning the current value does nothing and runs no
        /// transition code.
        /// </summary>
        protected BattleState State
        {
            get { return m_battleState; }
            set
            {
                if (m_battleState != value)
                {
                    var oldState = m_battleState;
                    m_battleState = value;
                    OnBattleStateChanged(oldState, m_battleState);
                }
            }
        }

        /// <summary>
        /// True only while the state is BattleStarted.
        /// </summary>
        public bool IsInBattle
        {
            get { return m_battleState == BattleState.BattleStarted; }
        }
    }
}
