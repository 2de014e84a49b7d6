/*
 * Shows a death screen with the killer's name and a remaining-time counter. showDeathView stores
 * an end time measured in real time since startup. OnUpdate refreshes the counter each frame until
 * that time passes, then hides the window and disables itself.
 */
using UnityEngine;
using UnityEngine.UI;
using CyneTra;
using UT_Windows;
using Assets.Target.App.Game.Windows;


namespace Assets.Target.App.Game.Modules
{
	[CyneTra.Window(typeof(DeathViewWindow), true)]
	public class DeathViewModule : CyneTra.Module
	{
        public bool IsEnabled
        {
            get; protected set;
        }
		protected float mStartTime;
		protected float mEndTime;

		public DeathViewModule() : base()
		{
			//empty
		}

		protected override void OnLoad()
		{
			base.OnLoad();
		}

		protected override void OnUpdate(float deltaTime)
		{
			base.OnUpdate(deltaTime);

            if (!IsEnabled)
            {
                return;
            }

			// Real time since startup keeps ticking when the game's time scale changes, so the
			// timer does not depend on scaled frame time.
			float timeNow = UnityEngine.Time.realtimeSinceStartup;

			DeathViewWindow window = m_window as DeathViewWindow;
			if (window == null)
			{
				return;
			}
			if (timeNow <= mEndTime)
			{
				// For duration 5 and 2 seconds elapsed, the counter shows 3.
				window.setTimmerText(mEndTime - timeNow);
			}
			else
			{
				// The counter is set to 0 before hiding, so the last shown value is exactly zero.
				window.setTimmerText(0);

				m_window.Hide();
				this.IsEnabled = false;
			}
		}

		protected override void OnUnload()
		{
			base.OnUnload();
		}
	
		public void showDeathView(float duration, string killer)
		{
			this.IsEnabled = true;
			mStartTime = UnityEngine.Time.realtimeSinceStartup;
			mEndTime = mStartTime + duration;

			DeathViewWindow window = m_window as DeathViewWindow;
			
			if (window != null)
			{
				window.setKillerText(killer);
				window.setTimmerText(duration);

				window.Show();
			}
		}
	}
}
