/*
 * Network client that connects to a SmartFox server and logs in with the player's model, game uid
 * and profession. It then joins the room named in the login reply and exchanges extension
 * messages. doConnect creates the SmartFox instance and registers the handlers; in thread-safe
 * mode events are queued and run only when doUpdate calls ProcessEvents. Room membership is
 * tracked in mRoomState, which moves from None to Joining to Joined to Leaving and back to None on
 * exit, logout or disconnect. Outgoing messages carry a running sequence number, and incoming
 * extension and public messages both reach ExtensionResponseEvent while NetworkStatistic counts
 * traffic and records ping delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.chameleon.moba.entitys;
using com.chameleon.moba.data;
using UT_Utility;
using Sfs2X;
using Sfs2X.Util;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace com.chameleon.network.smartfox
{
    using com.chameleon.network;
    using Assets.Target.App.Game.Network.SmartFox;

    public class SmartFoxNetClient : AbsNetworkClient
    {
        public delegate void RoomStateChangedHandler(RoomState oldState, RoomState newState);
        public delegate void UserEventHandler(EntityChangedEventType evt, User user);
        public delegate void ItemEventHandler(EntityChangedEventType evt, IMMOItem item);
        public delegate void ExtensionResponseEventHandler(string cmd, ISFSObject data);
        /// <summary>
        /// Each callback is a single delegate property, so assigning one with = replaces any
        /// handler set earlier.
        /// </summary>
        public RoomStateChangedHandler RoomStateChanged { get; set; }
        public UserEventHandler UserEvent { get; set; }
        public ItemEventHandler ItemEvent { get; set; }
        public ExtensionResponseEventHandler ExtensionResponseEvent { get; set; }

        /// <summary>
        /// Null until doConnect runs; several methods return early while it is null.
        /// </summary>
        protected SmartFox mSmartFoxClient=null;

        /// <summary>
        /// Reset on each join attempt, advanced in every doUpdate, and fed by sends, receives and
        /// ping lag.
        /// </summary>
        public NetworkStatistic Statistic = new NetworkStatistic();

        /// <summary>
        /// Filled from the login reply's data object; the room name stays unset if the reply
        /// carried no data.
        /// </summary>
        protected string      mRoomName;
        protected int mDisplayFaction;
        private int m_model;
        private int m_profession;


        /// <summary>
        /// joinRoom and leaveRoom write this field directly rather than through the setter, so
        /// Joining and Leaving raise no change event.
        /// </summary>
        protected RoomState mRoomState;

        public SmartFoxNetClient(int model, string userName,int profession)
        {
            m_model = model;
            UserName = userName;
            m_profession = profession;
        }

        /// <summary>
        /// Each call builds a fresh SmartFox instance and registers all handlers; the result of the
        /// attempt arrives later in onSmartFoxConnected.
        /// </summary>
        protected override void doConnect()
        {
            Debugger.Log("SmartFoxNetClient.doConnect.begin");
            mSmartFoxClient = new SmartFox(true);
            mSmartFoxClient.AddEventListener(SFSEvent.CONNECTION, onSmartFoxConnected);
            mSmartFoxClient.AddEventListener(SFSEvent.CONNECTION_LOST, onSmartFoxDisconnected);
            mSmartFoxClient.AddEventListener(SFSEvent.LOGIN, onSmartFoxLogin);
            mSmartFoxClient.AddEventListener(SFSEvent.LOGOUT, onSmartFoxLogout);
            mSmartFoxClient.AddEventListener(SFSEvent.LOGIN_ERROR, onSmartFoxLoginError);
            mSmartFoxClient.AddEventListener(SFSEvent.ROOM_JOIN, OnSmartFoxRoomJoin);
            mSmartFoxClient.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnSmartFoxRoomJoinError);
            mSmartFoxClient.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnSmartFoxUserExitRoom);

            mSmartFoxClient.AddEventListener(SFSEvent.PROXIMITY_LIST_UPDATE, OnSmartFoxProximityListUpdate);
            mSmartFoxClient.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnSmartFoxUserVarsUpdate);
            mSmartFoxClient.AddEventListener(SFSEvent.MMOITEM_VARIABLES_UPDATE, OnSmartFoxItemVarListUpdate);

            mSmartFoxClient.AddEventListener(SFSEvent.EXTENSION_RESPONSE, onSmartFoxExtensionResponse);
            mSmartFoxClient.AddEventListener(SFSEvent.PUBLIC_MESSAGE, onSmartFoxPublicMessage);
            mSmartFoxClient.AddEventListener(SFSEvent.PING_PONG, onPingPongMessage);

            // mConnectInfo must be a SmartFoxConnectInfo, because the as-cast yields null for any
            // other type.
            SmartFoxConnectInfo connectInfo = mConnectInfo as SmartFoxConnectInfo;
            ConfigData config = new ConfigData();
            config.Host = connectInfo.Host;
            config.Port = connectInfo.Port;
            config.Zone = connectInfo.Zone;
            config.Debug = false;
            // TcpNoDelay turns off Nagle batching, so small messages go out without delay.
            config.TcpNoDelay = true;

            // In thread-safe mode SmartFox queues events until ProcessEvents, so every handler
            // below runs inside doUpdate on the calling thread.
            mSmartFoxClient.ThreadSafeMode = true;
            mSmartFoxClient.Connect(config);

            Debugger.Log("SFS2X API version: " + mSmartFoxClient.Version);
            Debugger.Log("Connection mode is: " + mSmartFoxClient.ConnectionMode);

            Debugger.Log("SmartFoxNetClient.doConnect.end");
        }

        /// <summary>
        /// Listeners are removed before Disconnect, so onSmartFoxDisconnected does not run for a
        /// disconnect requested here.
        /// </summary>
        protected override void doDisconnect()
        {
            Debugger.Log("SmartFoxNetClient.doDisconnect:");
            if (mSmartFoxClient != null)
            {
                mSmartFoxClient.RemoveAllEventListeners();
                mSmartFoxClient.Disconnect();
            }
        }

        protected override void doUpdate()
        {
            if (mSmartFoxClient != null)
            {
                // The statistic advances by the frame time before the queued events are processed.
                Statistic.Update(UnityEngine.Time.deltaTime);
                mSmartFoxClient.ProcessEvents();
            }
        }

        /// <summary>
        /// Acts only when connected and not yet logged in; the outcome arrives through
        /// onSmartFoxLogin or onSmartFoxLoginError.
        /// </summary>
        protected override void doLogin()
        {
            Debugger.Log("SmartFoxNetClient.doLogin:");
            if (mSmartFoxClient == null)
                return;

            if (!IsConnected)
                return;

            if (IsLogined)
                return;

            ISFSObject data = new SFSObject();
            data.PutInt("model", m_model);
            int gameUid;
            // TryParse leaves gameUid at 0 when UserName is not numeric, so the server then
            // receives 0.
            int.TryParse(UserName, out gameUid);
            data.PutInt("gameuid", gameUid);
            data.PutInt("role", m_profession);

            SmartFoxConnectInfo connectInfo = mConnectInfo as SmartFoxConnectInfo;
            // The login name is Player followed by the user name, with an empty password; the
            // extra data carries the model, game uid and profession.
            mSmartFoxClient.Send(new LoginRequest("Player" + this.UserName,"", connectInfo.Zone,data));
        }

        /// <summary>
        /// Sends only when connected and logged in; local state is cleared later in
        /// onSmartFoxLogout.
        /// </summary>
        protected override void doLogout()
        {
            Debugger.Log("SmartFoxNetClient.doLogout:");
            if (mSmartFoxClient == null)
                return;

            if (!IsConnected)
                return;

            if (!IsLogined)
                return;

            mSmartFoxClient.Send(new LogoutRequest());
        }

        public bool IsInRoom
        {
            get { return mRoomState == RoomState.Joined; }
        }

        /// <summary>
        /// Counts the users of the first joined room, or returns 0 when not joined or when no room
        /// list exists.
        /// </summary>
        public int UserCount
        {
            get
            {
                if (this.IsInRoom)
                {
                    var rooms = mSmartFoxClient.JoinedRooms;
                    if (rooms != null && rooms.Count > 0)
                    {
                        return rooms[0].UserCount;
                    }
                }
                return 0;
            }
        }
        public RoomState RoomState
        {
            get { return mRoomState; }
            // Calls onRoomStateChanged only on a real change, passing the old and new state.
            protected set
            {
                if (mRoomState != value)
                {
                    var oldState = mRoomState;
                    mRoomState = value;
                    onRoomStateChanged(oldState, mRoomState);
                }
            }
        }

        /// <summary>
        /// Acts only from None, so calls made while joining or joined are ignored. The room name
        /// comes from the login reply, so this needs a completed login.
        /// </summary>
        public void joinRoom()
        {
            switch (mRoomState)
            {
                case RoomState.None:
                    {
                        doJoinRoom();
                        mRoomState = RoomState.Joining;
                    }
                    break;
            }
        }
        protected void doJoinRoom()
        {
            // Statistics restart with every join attempt, so they cover only the latest room.
            Statistic.Reset();
            mSmartFoxClient.Send(new JoinRoomRequest(mRoomName));
        }

        /// <summary>
        /// Acts only when Joined; Leaving returns to None once the server reports this user's exit.
        /// </summary>
        public void leaveRoom()
        {
            switch (mRoomState)
            {
                case RoomState.Joined:
                    {
                        doLeaveRoom();
                        mRoomState = RoomState.Leaving;
                    }
                    break;
            }
        }
        protected void doLeaveRoom()
        {
            mSmartFoxClient.Send(new LeaveRoomRequest());
        }
        /// <summary>
        /// Lag monitoring starts on Joined (every 5 s, feeding onPingPongMessage) and stops on
        /// None. Both happen only when a RoomStateChanged handler is set, because the switch sits
        /// inside that check.
        /// </summary>
        protected void onRoomStateChanged(RoomState oldState, RoomState newState)
        {
            if (RoomStateChanged != null)
            {
                RoomStateChanged(oldState, newState);

                switch (newState)
                {
                    case RoomState.Joined:
                        {
                            if (this.mSmartFoxClient != null)
                            {
                                mSmartFoxClient.EnableLagMonitor(true, 5);
                            }
                        }
                        break;
                    case RoomState.None:
                        {
                            if (this.mSmartFoxClient != null)
                            {
                                mSmartFoxClient.EnableLagMonitor(false);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Starts at 0 and grows by one for each sent message over the client's lifetime; neither a
        /// room join nor a reconnect resets it.
        /// </summary>
        long     mOutMessageSeq;
        /// <summary>
        /// Wraps the encoded message under data together with seq and sends it as an extension
        /// request named after the message, so the first two sends carry seq 0 and 1.
        /// </summary>
        protected override void doSendRequest(AbsMessage request)
        {
            if (mSmartFoxClient == null)
                return;

            // The direct cast requires encode to return an ISFSObject; any other type throws
            // InvalidCastException.
            ISFSObject clientData = (ISFSObject)request.encode();

            SFSObject wraper = new SFSObject();
            wraper.PutSFSObject("data", clientData);
            wraper.PutLong("seq", mOutMessageSeq++);

            ExtensionRequest extRequest = new ExtensionRequest(request.getName(), wraper);
            mSmartFoxClient.Send(extRequest);

            Statistic.SendMsg(request.getName());
        }

        protected void onSmartFoxLog(BaseEvent evt)
        {
        }

        #region smartfox event

        /// <summary>
        /// A failed attempt takes the lost-connection path, which sets the room state to None and
        /// calls onDisconnected.
        /// </summary>
        protected void onSmartFoxConnected(BaseEvent evt)
        {
            Debugger.Log("SmartFoxNetClient.onSmartFoxConnected:{0}", evt.ToString());
            bool success = (bool)evt.Params["success"];

            if (success)
            {
                Debugger.Log("SFS2X API version: " + mSmartFoxClient.Version);
                Debugger.Log("Connection mode is: " + mSmartFoxClient.ConnectionMode);

                onConnected();
            }
            else
            {
                onSmartFoxDisconnected(null);

                Debugger.Log("Connection failed!, ConnectionMode: " + mSmartFoxClient.ConnectionMode);
            }
        }

        /// <summary>
        /// The reason is read, but every case, including idle, kick and ban, ends the same way:
        /// room state None, then onDisconnected.
        /// </summary>
        protected void onSmartFoxDisconnected(BaseEvent evt)
        {
            Debugger.Log("SmartFoxNetClient.onSmartFoxDisconnected");

            string reason = string.Empty;
            if (evt != null && evt.Params.Contains("reason"))
            {
                reason = (evt.Params["reason"] as string);
            }

            switch (reason)
            {
                case ClientDisconnectionReason.IDLE:
                case ClientDisconnectionReason.KICK:
                case ClientDisconnectionReason.BAN:
                    {
                    }
                    break;
                default:
                    { 
                    
                    }
                    break;
            }

            // Going through the setter lets RoomStateChanged listeners see the drop to None.
            this.RoomState = RoomState.None;
            onDisconnected();
        }

        /// <summary>
        /// Stores the room name and display faction before onLogin, so code reacting to the login
        /// can join the room right away; a reply with no user is treated as a logout.
        /// </summary>
        protected void onSmartFoxLogin(BaseEvent evt)
        {
            Debugger.Log("SmartFoxNetClient.onSmartFoxLogin:{0}", evt.ToString());

            User me = evt.Params["user"] as User;
            if (me != null)
            {
                string username = me.Name;

                var data = (SFSObject)evt.Params["data"];
                if(data!=null)
                {
                    mRoomName = data.GetUtfString("room_id");
                    mDisplayFaction = data.GetInt("displayFaction");
                }

                Debugger.Log("SmartFoxNetClient.onSmartFoxLogin: username:{0}", username);
                onLogin();
            }
            else
            {
                // 不应该会出现
                onSmartFoxLogout(null);
            }
        }

        /// <summary>
        /// onLogout runs before the room state drops to None, so its listeners still see the old
        /// state.
        /// </summary>
        protected void onSmartFoxLogout(BaseEvent evt)
        {
            Debugger.Log("SmartFoxNetClient.onSmartFoxLogout");

            onLogout();

            this.RoomState = RoomState.None;
        }

        /// <summary>
        /// A login error takes the same path as a logout.
        /// </summary>
        protected void onSmartFoxLoginError(BaseEvent evt)
        {
            Debugger.Log("SmartFoxNetClient.onSmartFoxLoginError");
            onSmartFoxLogout(null);
        }
        #region  room

        protected void OnSmartFoxRoomJoin(BaseEvent evt)
        {
            Debugger.Log("SmartFoxNetClient.OnSmartFoxRoomJoin");

            this.RoomState = RoomState.Joined;
        }

        /// <summary>
        /// A failed join goes through the exit handler with a null event, which resets the state to
        /// None so joinRoom can be tried again.
        /// </summary>
        protected void OnSmartFoxRoomJoinError(BaseEvent evt)
        {
            Debugger.LogError("SmartFoxNetClient.OnSmartFoxRoomJoinError:{0}", evt.Params["errorMessage"] as string);
            OnSmartFoxUserExitRoom(null);
        }
        protected void OnSmartFoxUserExitRoom(BaseEvent evt)
        {
            Debugger.Log("SmartFoxNetClient.OnSmartFoxUserExitRoom");
            // Another user's exit is ignored; a null event or this client's own exit resets the
            // room state to None.
            var exitUser = evt != null ? evt.Params["user"] as User : null;
            if (exitUser != null && !exitUser.IsItMe)
                return;
            this.RoomState = RoomState.None;
        }
        /// <summary>
        /// Removals are raised before additions, and users before items; a missing list is skipped.
        /// </summary>
        protected void OnSmartFoxProximityListUpdate(BaseEvent evt)
        {
            var removedUserList = (List<User>)evt.Params["removedUsers"];
            if (removedUserList != null && UserEvent != null)
            {
                foreach (var user in removedUserList)
                {
                    UserEvent(EntityChangedEventType.Removed, user);
                }
            }

            var newUserList = (List<User>)evt.Params["addedUsers"];
            if (newUserList != null && UserEvent != null)
            {
                foreach (var user in newUserList)
                {
                    UserEvent(EntityChangedEventType.Added, user);
                }
            }

            var removedItemList = (List<IMMOItem>)evt.Params["removedItems"];
            if (removedItemList != null && ItemEvent != null)
            {
                foreach (var item in removedItemList)
                {
                    ItemEvent(EntityChangedEventType.Removed, item);
                }
            }

            var newItemList = (List<IMMOItem>)evt.Params["addedItems"];
            if (newItemList != null && ItemEvent != null)
            {
                foreach (var item in newItemList)
                {
                    ItemEvent(EntityChangedEventType.Added, item);
                }
            }
        }
        protected void OnSmartFoxUserVarsUpdate(BaseEvent evt)
        {
            var user = evt.Params["user"] as User;
            if (user != null && UserEvent != null)
            {
                UserEvent(EntityChangedEventType.Changed, user);
            }
        }

        protected void OnSmartFoxItemVarListUpdate(BaseEvent evt)
        {
            // An event is raised only when the update carries an MMOItem.
            var item = evt.Params["mmoItem"] as MMOItem;
            if (item != null && ItemEvent != null)
            {
                ItemEvent(EntityChangedEventType.Changed, item);
            }
        }

        #endregion

        /// <summary>
        /// Each response is counted even when no handler is set; cmd and params are passed on
        /// unchanged.
        /// </summary>
        protected void onSmartFoxExtensionResponse(BaseEvent evt)
        {
            var cmd = evt.Params["cmd"] as string;
            ISFSObject data = evt.Params["params"] as ISFSObject;
            Statistic.RecieveMsg(cmd);
            if (ExtensionResponseEvent != null)
            {
                ExtensionResponseEvent(cmd, data);
            }
        }

        /// <summary>
        /// A public message's text serves as the command name, so one handler receives both kinds
        /// of message.
        /// </summary>
        protected void onSmartFoxPublicMessage(BaseEvent evt)
        {
            var cmd = evt.Params["message"] as string;
            ISFSObject data = evt.Params["params"] as ISFSObject;

            Debugger.Log("SmartFoxNetClient.onSmartFoxPublicMessage.cmd = " + cmd);
            Statistic.RecieveMsg(cmd);
            if (ExtensionResponseEvent != null)
            {
                ExtensionResponseEvent(cmd, data);
            }
        }
        protected void onPingPongMessage(BaseEvent evt)
        {
            // Half the reported lag is recorded, e.g. 120 gives 60; integer division drops the
            // remainder of odd values.
            int lagValue = (int)evt.Params["lagValue"];
            Statistic.UpdateDelay(lagValue/2);
        }
        #endregion

        /// <summary>
        /// Set from the login reply; it stays 0 until then.
        /// </summary>
        public int DisplayFaction
        {
            get { return mDisplayFaction; }
        }
    }
}
