/*
 * Drives the in-game status bar. Each frame it polls the local player's score and redraws only
 * when it changes. SetRemainTime formats the remaining seconds as minutes and seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using CyneTra;
using UT_Windows;
using UT_Config;
using System.Reflection;
using com.chameleon.network;


namespace UT_Modules
{
    [CyneTra.Window(typeof(InGameUIWindow), true)]
    public class InGameUIModule : CyneTra.Module
	{

		public InGameUIWindow mainWindow;

		protected int mLastSec;
		protected int mLastScore;
		
		public InGameUIModule() : base()
		{
		}

		protected override void OnLoad()
		{
			// Both labels start set. The state text is empty and the score shows "0 P" on first
			// load.
			mainWindow = (InGameUIWindow)m_window;
			mainWindow.updateStateString(string.Empty);
			mainWindow.updateScoreString(string.Format("{0} P", mLastScore));
		}

		protected override void OnUpdate(float deltaTime)
		{
			base.OnUpdate(deltaTime);

			if (BattleRoomAgent.singleton.PlayerSelf != null)
			{
				int newScore = BattleRoomAgent.singleton.PlayerSelf.getScore();
				if (newScore != mLastScore)
				{
					mLastScore = newScore;
					mainWindow.updateScoreString(string.Format("{0} P", newScore));
				}
			}
		}


		public void SetRemainTime(int sec)
		{
			// mLastSec starts at 0, so a first call with 0 leaves the state text empty.
			if (sec != mLastSec)
			{
				mLastSec = sec;

				// For 125 seconds this gives "02:05".
				string remainTimeString = string.Format("{0:D2}:{1:D2}", mLastSec / 60, mLastSec % 60);
				mainWindow.updateStateString(remainTimeString);
			}
		}
	}
}
