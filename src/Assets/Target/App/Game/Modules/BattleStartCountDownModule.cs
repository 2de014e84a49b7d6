/*
 * Shows a battle-start countdown and runs a callback once it ends. CountdownStart opens the
 * window, stores the callback and the start value. OnUpdate then counts down by frame time, and
 * the stored callback doubles as the running flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CyneTra;
using Assets.Target.App.Game.Windows;

namespace Assets.Target.App.Game.Modules
{
    [CyneTra.Window(typeof(BattleStartCountDownWindow), true)]
    public class BattleStartCountDownModule : CyneTra.Module
	{
		private BattleStartCountDownWindow mWindow;

		private float mCountdownSec;
		private Action mCountdownCallback;
		
		public BattleStartCountDownModule() : base()
		{
			//empty
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			mWindow = m_window as BattleStartCountDownWindow;
		}

		protected override void OnUpdate(float deltaTime)
		{
			base.OnUpdate(deltaTime);
            if (mCountdownCallback == null)
            {
                return;
            }
            // The count runs from floor(sec)+0.5 down to -0.5. For sec=3.7 it starts at 3.5 and
            // lasts 4 seconds, after which the callback fires once and the window hides.
            if (mCountdownSec <= -0.5f)
            {
                mCountdownCallback();
                mCountdownCallback = null;
                mWindow.Hide();
            }
            else
            {
                mCountdownSec -= deltaTime;
                mWindow.SetCountdownSecond(mCountdownSec);
            }
		}

        public void CountdownStart(float sec, Action countdownCallback)
        {
            mWindow.Show();
            mCountdownCallback = countdownCallback;
            // Calling again while a countdown runs replaces both the callback and the time.
            mCountdownSec = Mathf.Floor(sec) + 0.5f;   // using 0.5f offset is for easy logic and round up
        }

		protected override void OnUnload()
		{
			base.OnUnload();
		}
	}
}
