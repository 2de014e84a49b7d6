/*
 * Countdown window that shows the seconds left as a whole number in a single text field.
 */
using UnityEngine;
using UnityEngine.UI;
using CyneTra;
using UT_Utility;

namespace Assets.Target.App.Game.Windows
{
	public class BattleStartCountDownWindow : Window
	{
		protected Text mTextCountdown;

		protected override void OnInitialize()
		{
			base.OnInitialize();
			mTextCountdown = GetComponent<Text> ("text_countdown");
		}

		protected override void OnShow()
		{
			base.OnShow();
		}

		protected override void OnHide()
		{
			base.OnHide();
		}

		protected override void OnFinalize()
		{
			base.OnFinalize();
		}

		public void SetCountdownSecond(float sec)
		{
			// Rounds up, so 2.1 seconds shows 3 and 0.2 shows 1; exactly 0 shows 0.
			mTextCountdown.text = string.Format ("{0}", Mathf.CeilToInt (sec));
		}
	}
}
