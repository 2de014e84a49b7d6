/*
 * Base for a network client that tracks a connection state and a login state, leaving the
 * transport work to subclasses through the abstract do* methods. connect, disconnect, login and
 * logout each act only from one resting state: they call the subclass hook and mark the step as in
 * progress. Subclasses finish each step by calling onConnected, onDisconnected, onLogin or
 * onLogout. Changes made through the ClientState and LoginState setters raise the public change
 * delegates. Queued requests are flushed only while the client is both connected and logged in.
 */
using System;
using System.Linq;
using System.Collections;
using Sfs2X;
using Sfs2X.Logging;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using com.chameleon.moba.data;

namespace com.chameleon.network
{
    public abstract class AbsNetworkClient
    {

        public delegate void LoginStateChangedHandler(UserLoginState oldState, UserLoginState newState);
        public delegate void NetworkClientStateChangedHandler(NetworkClientState oldState, NetworkClientState newState);

        public LoginStateChangedHandler LoginStateChanged{get;set;}
        public NetworkClientStateChangedHandler NetworkClientStateChanged { get; set; }


        public bool IsConnected { get { return mClientState == NetworkClientState.Connected; } }
        public bool IsLogined { get { return mLoginState == UserLoginState.Logined; } }

        public string UserName { get;protected set; }
    

       

        public void connect(IConnectInfo info)
        {
            // Stored before reconnect, so the info is already set when doConnect runs.
            mConnectInfo = info;
            reconnect();
        }

        public void reconnect()
        {
            // Acts only from None and ignores the call in any other state, so repeated calls do
            // not start a second connect.
            if ( mClientState == NetworkClientState.None )
            {
                doConnect();
                // Setting the property raises NetworkClientStateChanged, e.g. (None, Connecting).
                ClientState = NetworkClientState.Connecting;
            }
        }

        public void disconnect()
        {
            if (mClientState == NetworkClientState.Connected)
            {
                doDisconnect();
                ClientState = NetworkClientState.Disconnecting;
            }
        }

        public void login(string userName)
        {
            // UserName is updated even when the state check below skips the login.
            UserName = userName;

            if (mLoginState == UserLoginState.None)
            {
                doLogin();
                // Assigns the field directly, so no LoginStateChanged fires for LoginPending. The
                // first event comes from onLogin, as (LoginPending, Logined).
                mLoginState = UserLoginState.LoginPending;
            }
        }

        public void logout()
        {
            if ( mLoginState == UserLoginState.Logined)
            {
                doLogout();
                // As in login, the field is set directly; onLogout later raises (LogoutPending,
                // None).
                mLoginState = UserLoginState.LogoutPending; 
            }
        }

        /// <summary>
        /// Sends straight through doSendRequest, bypassing the pending queue and its connected and
        /// logged-in checks; null is ignored.
        /// </summary>
        public void postQuest( AbsMessage request )
        {
            if (request != null)
               doSendRequest(request);
        }

        public void update()
        {
            doUpdate();
        }

        public NetworkClientState ClientState
        {
            get { return mClientState;}
            protected set
            {
                // Assigning the current value raises no event, so each real change notifies
                // exactly once.
                if(mClientState != value )
                {
                    NetworkClientState oldState = mClientState;
                    mClientState = value;
                    onClientStateChanged(oldState, mClientState);
                }
            }
        }

        public UserLoginState LoginState
        {
            get { return mLoginState; }
            protected set
            {
                if (mLoginState != value)
                {

                    UserLoginState oldState = mLoginState;
                    mLoginState = value;
                    onLoginStateChanged(oldState, mLoginState);
                }
            }
        }


       
       

        /// <summary>
        /// Sends queued requests oldest first and records each in mRequestSended, keyed by the
        /// request object. Hashtable.Add throws if that same instance is already recorded.
        /// </summary>
        protected void handleRequestQueue()
        {
            if (!IsConnected)
                return;

            if (!IsLogined)
                return;

            if (mRequestPendingQueue.Count <= 0)
                return;

            while(mRequestPendingQueue.Count > 0)
            {
                AbsMessage request = (AbsMessage)mRequestPendingQueue[0];
                doSendRequest(request);
                mRequestSended.Add(request, request);
                // Removal comes after sending and recording, so a throw in doSendRequest leaves
                // that request at the head of the queue.
                mRequestPendingQueue.RemoveAt(0);
            }
        }

        /// <summary>
        /// Subclasses call this when the transport reports a connection; overrides must call base
        /// for the state change and event to happen.
        /// </summary>
        protected virtual void onConnected()
        {
            ClientState = NetworkClientState.Connected;
        }

        protected virtual void onDisconnected()
        {
            // Going back to None lets reconnect start a new connection.
            ClientState = NetworkClientState.None;
        }

        protected virtual void onLogin()
        {
            LoginState = UserLoginState.Logined;
        }

        protected virtual void onLogout()
        {
            // Going back to None lets login run again.
            LoginState = UserLoginState.None;
        }


        protected virtual void onClientStateChanged(NetworkClientState oldState, NetworkClientState newState)
        {
            if (NetworkClientStateChanged != null)
                NetworkClientStateChanged(oldState, newState);
        }

        protected virtual void onLoginStateChanged(UserLoginState oldState, UserLoginState newState)
        {
            if (LoginStateChanged != null)
                LoginStateChanged(oldState, newState);
        }

   

        protected virtual void onErrorEvent()
        {
            
        }

        protected abstract void doConnect();
        protected abstract void doDisconnect();
        protected abstract void doUpdate();
        protected abstract void doLogin();
        protected abstract void doLogout();
        protected abstract void doSendRequest(AbsMessage request);

        protected NetworkClientState mClientState;
        protected UserLoginState mLoginState;

        /// <summary>
        /// Requests waiting until the client is connected and logged in; handleRequestQueue drains
        /// it.
        /// </summary>
        protected ArrayList mRequestPendingQueue = new ArrayList();
        /// <summary>
        /// Requests already sent, each stored with itself as both key and value.
        /// </summary>
        protected Hashtable mRequestSended = new Hashtable();

        protected IConnectInfo mConnectInfo;

    }
}
