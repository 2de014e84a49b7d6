/*
 * Singleton that drives one SmartFox battle-room connection and turns its events into typed
 * callbacks. join creates the client and connects; the state handlers then chain Connected to
 * login, Logined to joinRoom, and Joined to OnConnected. User and item events update id-keyed
 * entity maps and reach entity handlers looked up by runtime type name. Extension responses are
 * decoded into the message type registered for their command. Two gates hold entity notifications
 * and queue messages until the caller lifts them, and update, which must be called regularly,
 * pumps the client and replays what was held.
 */
using System;
using System.Collections.Generic;
using Assets.Target.App.Game.Utils;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UT_Utility;
using com.chameleon.moba.data;
using com.chameleon.moba.entitys;
using com.chameleon.network.smartfox;
using Assets.Target.App.Game.Network;
using Assets.Target.App.Game.Network.SmartFox;
using CyneTra;

namespace com.chameleon.network 
{
    public class BattleRoomAgent : Singleton<com.chameleon.network.BattleRoomAgent>
    {
        /// <summary>
        /// Compile-time switches for tracing message contents and connection steps; both are off.
        /// </summary>
        private static readonly bool ENABLE_MSG_LOG = false;
        private static readonly bool ENABLE_CONNECT_LOG = false;

        #region ------- Nested-Types ------
        public delegate void AgentConnectionEventHandler();
        public delegate void AgentMessageHandler<TMesage>(TMesage payload);
        public delegate void AgentEntityHandler<TEntity>(TEntity response, EntityChangedEventType changedEventType);
        /// <summary>
        /// PendingInit holds delivery, PendingInitPassed means release was requested and will take
        /// effect on the next update, and FinishInit delivers live.
        /// </summary>
        private enum PendingInitState
        {
            PendingInit,
            PendingInitPassed,
            FinishInit
        }
        #endregion
       
        #region ------- Private Data ------
        /// <summary>
        /// Queried with the extension command string in onExtensionResponseEvent; each entry also
        /// carries the message type to instantiate.
        /// </summary>
        private SFSTypeHandlerRegister<Action<SFSMessage>> mMessageTypeHandlerRegister = new SFSTypeHandlerRegister<Action<SFSMessage>>();
        /// <summary>
        /// Queried with an entity's runtime type name, and also with a fixed item type name that
        /// decides what class new items are created as.
        /// </summary>
        private SFSTypeHandlerRegister<Action<SFSMessage, EntityChangedEventType>> mEntityTypeHandlerRegister = new SFSTypeHandlerRegister<Action<SFSMessage, EntityChangedEventType>>();
        /// <summary>
        /// Keyed by the user's "Id" variable when present, otherwise by the SmartFox user id, so
        /// both map lookups and removals depend on that choice.
        /// </summary>
        private Dictionary<int, MMO_User> mUserMap = new Dictionary<int, MMO_User>();
        private Dictionary<int, MMO_BaseItem> mItemMap = new Dictionary<int, MMO_BaseItem>();
        /// <summary>
        /// Handler calls deferred while the message gate is closed, replayed in arrival order by
        /// update.
        /// </summary>
        private Queue<Action> mMessageActions = new Queue<Action>();
        private MMO_User mPlayerSelf = null;
        private SmartFoxNetClient mNetworkClient;
        private PendingInitState mPendingInitEntityState;
        private PendingInitState mPendingInitMessageState;
        private BattleRoomSession mSession = new BattleRoomSession();
        private BattleRoomConfig mConfig = new BattleRoomConfig();
        #endregion

        #region  ------- Property ------
        /// <summary>
        /// Setting false does not open the gate at once: the getter keeps returning true until the
        /// next update moves PendingInitPassed to FinishInit and replays all stored entities.
        /// </summary>
        public bool BlockEntityEvent
        {
            get
            {
                return mPendingInitEntityState != PendingInitState.FinishInit;
            }
            set
            {
                if (value)
                {
                    mPendingInitEntityState = PendingInitState.PendingInit;
                }
                else
                {
                    mPendingInitEntityState = PendingInitState.PendingInitPassed;
                }
            }
        }
        /// <summary>
        /// Same two-step release as BlockEntityEvent: false marks the queue for draining on the
        /// next update, and the getter stays true until then.
        /// </summary>
        public bool BlockMessageEvent
        {
            get
            {
                return mPendingInitMessageState != PendingInitState.FinishInit;
            }
            set
            {
                if (value)
                {
                    mPendingInitMessageState = PendingInitState.PendingInit;
                }
                else
                {
                    mPendingInitMessageState = PendingInitState.PendingInitPassed;
                }
            }
        }
        /// <summary>
        /// While true, sendRequest discards requests silently; join resets it to false.
        /// </summary>
        public bool IgnoreRequest { get; set; }
        public BattleRoomSession Session { get { return mSession;} }
        public BattleRoomConfig Config { get { return mConfig; } }
       
        #endregion

        #region ------- Public API ------
        /// <summary>
        /// Returns a copy, so later additions or removals in the map do not change a list already
        /// handed out.
        /// </summary>
        public List<MMO_User> GetAllUsers()
        {
            List<MMO_User> mmos = new List<MMO_User>();
            foreach (MMO_User mmo in mUserMap.Values)
            {
                mmos.Add(mmo);
            }
            return mmos;
        }

        /// <summary>
        /// The handler receives the base SFSMessage, so it must cast to TMessage itself.
        /// </summary>
        public void addMessageHandler<TMessage>(Action<SFSMessage> handler) where TMessage : SFSMessage
        {
            this.mMessageTypeHandlerRegister.RegisterTypeHandler<TMessage>(handler);
        }

        public void ClearMessageHandlersForType<TMessage>() where TMessage : SFSMessage
        {
            this.mMessageTypeHandlerRegister.UnregisterTypeHandlers<TMessage>();
        }

        public void clearAllMessageHandlers()
        {
            this.mMessageTypeHandlerRegister.UnregisterAll();
        }

        public void addEntityHandler<TEntity>(Action<SFSMessage, EntityChangedEventType> handler) where TEntity : SFSMessage
        {
            this.mEntityTypeHandlerRegister.RegisterTypeHandler<TEntity>(handler);
        }

        public void clearAllEntityHandlers()
        {
            this.mEntityTypeHandlerRegister.UnregisterAll();
        }


        /// <summary>
        /// True only when the client exists and is connected, logged in and inside a room, so it
        /// stays false between connect and room join.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (mNetworkClient != null)
                {
                    return mNetworkClient.IsConnected && mNetworkClient.IsLogined && mNetworkClient.IsInRoom;
                }
                return false;
            }
        }

        public int UserCount { get { return mUserMap.Count; } }

        /// <summary>
        /// Null before join and after leave, when there is no client.
        /// </summary>
        public NetworkStatistic Statistic { get { if (mNetworkClient != null) { return mNetworkClient.Statistic; } return null;} }

        public MMO_User PlayerSelf
        {
            get
            {
                return mPlayerSelf;
            }
        }

        public void join()
        {   
            if (ENABLE_CONNECT_LOG)
            {
                Debugger.Log("Connect.start");
            }

            IgnoreRequest = false;

            // A new client is built on every call from Config.Model and the session's name and
            // profession, so Session must be filled before join.
            mNetworkClient = new SmartFoxNetClient(Config.Model, Session.PlayerName, Session.Profession);
            mNetworkClient.LoginStateChanged += onLoginStateChanged;
            mNetworkClient.NetworkClientStateChanged += onNetworkClientStateChanged;
            mNetworkClient.RoomStateChanged += onSmartfoxRoomStateChanged;
            mNetworkClient.UserEvent += onUserEvent;
            mNetworkClient.ItemEvent += onItemEvent;
            mNetworkClient.ExtensionResponseEvent += onExtensionResponseEvent;
            mNetworkClient.connect(mConfig.ConnectionConfig);

            // Both gates close for the new connection, so entity and message delivery waits until
            // the caller sets the Block properties to false and update runs.
            mPendingInitEntityState = PendingInitState.PendingInit;
            mPendingInitMessageState = PendingInitState.PendingInit;
            if (ENABLE_CONNECT_LOG)
            {
                Debugger.Log("Connect.end");
            }
        }

        public void leave()
        {
            if (ENABLE_CONNECT_LOG)
            {
                Debugger.Log("Disconnect.start");
            }
            // The field is cleared first, so update, sendRequest and IsConnected stop using the
            // client from here on.
            SmartFoxNetClient client = this.mNetworkClient;
            this.mNetworkClient = null;
            if (client != null)
            {
                // Handlers are detached before disconnect, so state changes caused by the
                // disconnect never reach this agent and leave itself does not raise
                // OnDisconnected.
                client.LoginStateChanged -= onLoginStateChanged;
                client.NetworkClientStateChanged -= onNetworkClientStateChanged;
                client.RoomStateChanged -= onSmartfoxRoomStateChanged;
                client.UserEvent -= onUserEvent;
                client.ItemEvent -= onItemEvent;
                client.ExtensionResponseEvent -= onExtensionResponseEvent;
                client.disconnect();
                // Registered handlers are dropped only when a client existed; callers must
                // register them again after the next join.
                this.clearAllEntityHandlers();
                this.clearAllMessageHandlers(); 
                Debugger.Log("Disconnect.process");
            }
            if (ENABLE_CONNECT_LOG)
            {
                Debugger.Log("Disconnect.end");
            }

            // Runs even without a client, so entities, queued messages and the self reference are
            // always discarded.
            this.Clear();
        }

        /// <summary>
        /// Leaves handlers, gates and callbacks untouched; only cached entities, deferred messages
        /// and the self reference are reset.
        /// </summary>
        public void Clear()
        {
            mItemMap.Clear();
            mUserMap.Clear();
            mMessageActions.Clear();
            mPlayerSelf = null;
        }

        /// <summary>
        /// Each of the three state handlers calls this when it reaches None, so one disconnect can
        /// raise OnDisconnected more than once.
        /// </summary>
        private void notifyLeave()
        {
            if (this.OnDisconnected != null)
            {
                this.OnDisconnected();
            }   
        }

        public void update()
        {
            SmartProfiler.singleton.BeginSample(SmartProfiler.Category.Network, "update");
            if (mNetworkClient != null)
            {
                // Pumping first means events received during this pump are stored or queued before
                // the gates are checked below.
                mNetworkClient.update();
            }

            // The state is set to FinishInit before the replay, so the notify methods pass their
            // gate check. Each stored user and item is then reported once as Added, since no
            // handler saw them while blocked.
            if (mPendingInitEntityState == PendingInitState.PendingInitPassed)
            {
                mPendingInitEntityState = PendingInitState.FinishInit;
                foreach (var e in mUserMap)
                {
                    this.onMMOUserEntityChanged(e.Value, EntityChangedEventType.Added);
                }
                foreach (var e in mItemMap)
                {
                    this.onMMOItemEntityChanged(e.Value, EntityChangedEventType.Added);
                }
            }

            // The queue is drained in arrival order. Messages arriving after the state flip are
            // delivered directly instead of being queued.
            if (mPendingInitMessageState == PendingInitState.PendingInitPassed)
            {
                mPendingInitMessageState = PendingInitState.FinishInit;
                while (mMessageActions.Count > 0)
                {
                    mMessageActions.Dequeue()();
                }
            }
            SmartProfiler.singleton.EndSample(SmartProfiler.Category.Network, "update");
        }

        /// <summary>
        /// Requests are dropped without error when IgnoreRequest is set or no client exists.
        /// </summary>
        public void sendRequest<TMessage>(TMessage request) where TMessage : SFSMessage
        {
            if (IgnoreRequest)
            {
                return;
            }    
            if ( mNetworkClient != null)
            {

                if (ENABLE_MSG_LOG)
                {
                    Debugger.Log("sendRequest:{0}", request.dump());
                }

                mNetworkClient.postQuest((AbsMessage)request);
            }
        }
        #endregion

        #region ------- Private Methods -------

        private void onNetworkClientStateChanged(NetworkClientState oldState, NetworkClientState newState)
        {
            // Reaching Connected starts login with the session's player name, the next step toward
            // room join.
            if (newState == NetworkClientState.Connected)
            {

                mNetworkClient.login(Session.PlayerName);
                
            }
            else if (newState == NetworkClientState.None)
            {
                this.notifyLeave();
            }
        }
        private void onLoginStateChanged(UserLoginState oldState, UserLoginState newState)
        {
            if (newState == UserLoginState.Logined)
            {
                // The faction value from login is copied into Config before the room join is
                // requested.
                mConfig.FactionMapping = mNetworkClient.DisplayFaction;
                mNetworkClient.joinRoom();
            }
            else if (newState == UserLoginState.None)
            {
                this.notifyLeave();
            }
        }

        private void onSmartfoxRoomStateChanged(RoomState oldState, RoomState newState)
        {
            // Room join is the last step, so OnConnected fires only once the whole connect, login
            // and join chain has succeeded.
            if (newState == RoomState.Joined)
            {
                CriticalEvent.singleton.Begin(CriticalEventType.Network, "SFS connected");
                if (this.OnConnected != null)
                {
                    this.OnConnected();
                }
                CriticalEvent.singleton.End(CriticalEventType.Network, "SFS connected");
            }
            else if (newState == RoomState.None)
            {
                CriticalEvent.singleton.Begin(CriticalEventType.Network, "SFS disconnected");
                this.notifyLeave();
                CriticalEvent.singleton.End(CriticalEventType.Network, "SFS disconnected");
            }
        }

        private void onUserEvent(EntityChangedEventType evtType, User user)
        {
            SmartProfiler.singleton.BeginSample(SmartProfiler.Category.Network, "onUserEvent");
            // The "Id" variable overrides the SmartFox id when present, so the same key is used
            // for adding, updating and removing.
            int id = user.Id;
            UserVariable idVal = user.GetVariable("Id");
            if (idVal != null)
            {
                id = idVal.GetIntValue();
            }
            switch (evtType)
            {
                case EntityChangedEventType.Added:
                case EntityChangedEventType.Changed:
                    // An Added event for an id already in the map is handled as an update and
                    // reported to handlers as Changed.
                    if (this.mUserMap.ContainsKey(id))
                    {
                        MMO_User mmoUser = this.mUserMap[id];
                        mmoUser.IsMine = user.IsItMe;
                        SFSUser2EntityReader entityReader = new SFSUser2EntityReader(user);
                        mmoUser.read(entityReader);
                        this.onMMOUserEntityChanged(mmoUser, EntityChangedEventType.Changed);
                    }
                    else
                    {
                        MMO_User mmoUser = new MMO_User();
                        SFSUser2EntityReader entityReader = new SFSUser2EntityReader(user);
                        mmoUser.read(entityReader);
                        mmoUser.IsMine = user.IsItMe;
                        this.mUserMap.Add(id, mmoUser);
                        mmoUser.DisplayName = user.Name;
                        this.onMMOUserEntityChanged(mmoUser, EntityChangedEventType.Added);
                        // The self reference is set only after handlers get the Added call, so
                        // PlayerSelf does not yet point at this user inside that handler.
                        if (mmoUser.IsMine)
                        {
                            this.mPlayerSelf = mmoUser;
                        }
                    }
                    break;
                case EntityChangedEventType.Removed:
                    // A removal for an unknown id is ignored and no handler is called.
                    if (this.mUserMap.ContainsKey(id))
                    {
                        MMO_User mmoUser = this.mUserMap[id];
                        mmoUser.IsMine = user.IsItMe;
                        this.mUserMap.Remove(id);
                        this.onMMOUserEntityChanged(mmoUser, EntityChangedEventType.Removed);
                    }
                    else
                    {
                    }
                    break;
            }
            SmartProfiler.singleton.EndSample(SmartProfiler.Category.Network, "onUserEvent");
        }

        private void onMMOUserEntityChanged(MMO_User user, EntityChangedEventType eventType)
        {
            if (ENABLE_MSG_LOG)
            {
                Debugger.Log("onMMOUserEntityChanged[{0}]:{1}", eventType, user.dump());
            }
            // While the gate is closed the map is still updated but nothing is reported. For
            // example, a user added and removed before release is never seen, and a changed user
            // is reported only as Added during the replay.
            if (this.mPendingInitEntityState != PendingInitState.FinishInit)
            {
                return;
            }
            // Dispatch uses the runtime class name, so a handler must be registered for that exact
            // type to receive the event.
            var typeHandler = this.mEntityTypeHandlerRegister.GetTypeHandler(user.GetType().Name);
            if (typeHandler != null)
            {
                typeHandler.MessageProcessor.Invoke(user, eventType);
            }
        }

        private void onItemEvent(EntityChangedEventType evtType, IMMOItem item)
        {
            int id = item.Id;
            var idVal = item.GetVariable("Id");
            if (idVal != null)
            {
                id = idVal.GetIntValue();
            }
            // Every item is created as the type registered under this name. Without that
            // registration all item events, removals included, are dropped and the item map is not
            // touched.
            const string bulletId = "MMO_BulletItem";
            var typeHandler = this.mEntityTypeHandlerRegister.GetTypeHandler(bulletId);
            if (typeHandler == null)
            {
                return;
            }
            Type targetType = typeHandler.MessageType;
            switch (evtType)
            {
                case EntityChangedEventType.Added:
                case EntityChangedEventType.Changed:
                    if (this.mItemMap.ContainsKey(id))
                    {
                        MMO_BaseItem mmoItem = this.mItemMap[id];
                        SFSItem2EntityReader entityReader = new SFSItem2EntityReader(item);
                        mmoItem.read(entityReader);
                        this.onMMOItemEntityChanged(mmoItem, EntityChangedEventType.Changed);
                    }
                    else
                    {
                        // The registered type needs a public parameterless constructor and must
                        // derive from MMO_BaseItem, or creation or the cast throws.
                        MMO_BaseItem mmoItem = (MMO_BaseItem)Activator.CreateInstance(targetType);
                        SFSItem2EntityReader entityReader = new SFSItem2EntityReader(item);
                        mmoItem.read(entityReader);
                        this.mItemMap.Add(id, mmoItem);
                        this.onMMOItemEntityChanged(mmoItem, EntityChangedEventType.Added);
                    }
                    break;
                case EntityChangedEventType.Removed:
                    if (this.mItemMap.ContainsKey(id))
                    {
                        MMO_BaseItem mmoItem = this.mItemMap[id];
                        this.mItemMap.Remove(id);
                        this.onMMOItemEntityChanged(mmoItem, EntityChangedEventType.Removed);
                    }
                    else
                    {
                    }
                    break;
            }
        }

        private void onMMOItemEntityChanged(MMO_BaseItem mmoItem, EntityChangedEventType eventType)
        {
            if (ENABLE_MSG_LOG)
            {
                Debugger.Log("onMMOItemEntityChanged[{0}]:{1}", eventType, mmoItem.dump());
            }
            // Same gate as for users: stored items are replayed as Added once update releases the
            // gate.
            if (this.mPendingInitEntityState != PendingInitState.FinishInit)
            {
                return;
            }
            var typeHandler = this.mEntityTypeHandlerRegister.GetTypeHandler(mmoItem.GetType().Name);
            if (typeHandler != null)
            {
                typeHandler.MessageProcessor.Invoke(mmoItem, eventType);
            }
        }
        
        private void onExtensionResponseEvent(string cmd, ISFSObject response)
        {
            SmartProfiler.singleton.BeginSample(SmartProfiler.Category.Network, "onExtensionResponseEvent");
            if (response == null)
            {
                return;
            }
            // The message body is expected under the "data" key; responses without it are ignored.
            var payload = response.GetSFSObject("data");
            if (payload == null)
            {
                return;
            }
            // The command string selects the handler; commands with no registration are dropped.
            SFSTypeHandlerRegister<Action<SFSMessage>>.SFSTypeHandler handler = this.mMessageTypeHandlerRegister.GetTypeHandler(cmd);
            if (handler == null)
            {
                return;
            }
            // Using as means a registered type that is not an SFSMessage yields null and the
            // response is skipped.
            SFSMessage msg = Activator.CreateInstance(handler.MessageType) as SFSMessage;
            if (msg != null)
            {
                msg.decode(payload);
                if (ENABLE_MSG_LOG)
                {
                    Debugger.Log("onExtensionResponseEvent:{0}", msg.dump());
                }
                // The message is decoded before this check, so the queued closure holds the
                // finished object and replays it unchanged.
                if (this.mPendingInitMessageState != PendingInitState.FinishInit)
                {
                    //detech delay
                    this.mMessageActions.Enqueue(() => { 
                        SmartProfiler.singleton.BeginSample(SmartProfiler.Category.Network, msg.getName());
                        handler.MessageProcessor(msg);
                        SmartProfiler.singleton.EndSample(SmartProfiler.Category.Network); 
                    });
                }
                else
                {
                    SmartProfiler.singleton.BeginSample(SmartProfiler.Category.Network, msg.getName());
                    handler.MessageProcessor(msg);
                    SmartProfiler.singleton.EndSample(SmartProfiler.Category.Network); 
                }
            }
            SmartProfiler.singleton.EndSample(SmartProfiler.Category.Network, "onExtensionResponseEvent");
        }
        #endregion
        /// <summary>
        /// Plain public delegates invoked with a null check. OnConnected fires on room join, and
        /// OnDisconnected fires whenever any state handler reaches None.
        /// </summary>
        public AgentConnectionEventHandler OnConnected;
        public AgentConnectionEventHandler OnDisconnected;
    }
       
}
