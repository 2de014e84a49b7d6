/*
 * Counts sent and received messages, both overall and per message name, and records delay samples,
 * all in FloatCounter objects. Update must be fed elapsed time. Once more than CalcDuration has
 * gone by since the last calculation, the running send and receive counts are published through
 * SendStatistic and RecieveStatistic and then restarted, which gives totals per window. The
 * per-name details are cleared only by Reset or ResetMessageDetail, so they keep growing across
 * windows. While Enabled is false, every method except UpdateDelay returns without doing anything.
 */
namespace Assets.Target.App.Game.Network.SmartFox
{
    using System.Collections.Generic;
    using Assets.Target.App.Game.Utils;

    using CyneTra;
    using UnityEngine;

    public class NetworkStatistic
    {
        protected float mTime = 0f;
        protected float mLastCalcTime = 0f;

        /// <summary>
        /// Static, so the window length is shared by every instance.
        /// </summary>
        public static float CalcDuration = 1f;
        /// <summary>
        /// Defaults to on only in debug builds.
        /// </summary>
        public bool Enabled = Debug.isDebugBuild;

        protected FloatCounter mSendMessageCounter = new FloatCounter();
        protected FloatCounter mLastCalcSendMsgCounter = new FloatCounter();

        protected FloatCounter mRecieveMessageCounter = new FloatCounter();
        protected FloatCounter mLastCalcRecieveMsgCounter = new FloatCounter();

        protected FloatCounter mNetworkDelayCounter = new FloatCounter();

        /// <summary>
        /// Public fields and also exposed through the detail properties; keyed by message name.
        /// </summary>
        public Dictionary<string, FloatCounter> mInDurationSendMsgCounter = new Dictionary<string, FloatCounter>();
        public Dictionary<string, FloatCounter> mInDurationReceiveMsgCounter = new Dictionary<string, FloatCounter>();

        public FloatCounter SendStatistic
        {
            get
            {
                return this.mLastCalcSendMsgCounter;
            }
        }

        public FloatCounter RecieveStatistic
        {
            get
            {
                return this.mLastCalcRecieveMsgCounter;
            }
        }

        public FloatCounter DelayStatistic
        {
            get
            {
                return this.mNetworkDelayCounter;
            }
        }

        public Dictionary<string, FloatCounter> SendMessageDetails
        {
            get
            {
                return this.mInDurationSendMsgCounter;
            }
        }

        public Dictionary<string, FloatCounter> RecieveMessageDetails
        {
            get
            {
                return this.mInDurationReceiveMsgCounter;
            }
        }

        /// <summary>
        /// Clears running counts, published counts, time, delay samples and the per-name details,
        /// and restarts window timing from zero.
        /// </summary>
        public void Reset()
        {
            if (!Enabled)
            {
                return;
            }

            this.mSendMessageCounter.Reset();
            this.mRecieveMessageCounter.Reset();
            this.mLastCalcSendMsgCounter.Reset();
            this.mLastCalcRecieveMsgCounter.Reset();
            this.mTime = 0;
            this.mLastCalcTime = 0;
            this.mNetworkDelayCounter.Reset();

            this.ResetMessageDetail();
        }

        public void ResetMessageDetail()
        {
            if (!Enabled)
            {
                return;
            }

            this.mInDurationSendMsgCounter.Clear();
            this.mInDurationReceiveMsgCounter.Clear();
        }

        /// <summary>
        /// A name seen for the first time gets its own counter, created and registered before it is
        /// incremented.
        /// </summary>
        public void SendMsg(string name)
        {
            if (!Enabled)
            {
                return;
            }

            this.mSendMessageCounter.Input (1);
            FloatCounter counter = null;
            if (!this.mInDurationSendMsgCounter.TryGetValue(name, out counter))
            {
                counter = new FloatCounter();
                this.mInDurationSendMsgCounter.Add(name, counter);
            }
            if (counter != null)
            {
                counter.Input(1);
            }
        }

        public void RecieveMsg(string name)
        {
            if (!Enabled)
            {
                return;
            }

            this.mRecieveMessageCounter.Input(1);
            FloatCounter counter = null;
            if (!this.mInDurationReceiveMsgCounter.TryGetValue(name, out counter))
            {
                counter = new FloatCounter();
                this.mInDurationReceiveMsgCounter.Add(name, counter);
            }
            if (counter != null)
            {
                counter.Input(1);
            }
        }

        /// <summary>
        /// Records a sample even when Enabled is false, because it has no Enabled check.
        /// </summary>
        public void UpdateDelay(float delayTime)
        {
            this.mNetworkDelayCounter.Input(delayTime);
        }

        protected void doCalc()
        {
            if (!Enabled)
            {
                return;
            }

            // Snapshot is called while the running counter still holds this window's inputs; only
            // then is the running counter cleared for the next window.
            this.mLastCalcSendMsgCounter = this.mSendMessageCounter.Snapshot();
            this.mSendMessageCounter.Reset();

            this.mLastCalcRecieveMsgCounter = this.mRecieveMessageCounter.Snapshot();
            this.mRecieveMessageCounter.Reset();
        }

        /// <summary>
        /// delta is added to a running total. With CalcDuration 1 and delta 0.5, the second call
        /// reaches 1.0, which is not greater than 0 + 1. The third reaches 1.5 and triggers doCalc,
        /// and the next calculation needs more than 2.5.
        /// </summary>
        public void Update(float delta)
        {
            if (!Enabled)
            {
                return;
            }

            mTime += delta;
            if(mTime > (mLastCalcTime + CalcDuration))
            {
                mLastCalcTime = mTime;
                doCalc();
            }
        }
    }
}
