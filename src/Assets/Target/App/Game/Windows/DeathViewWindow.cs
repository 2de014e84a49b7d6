/*
 * Death screen showing the seconds until respawn and the killer's name; each setter does nothing
 * when its text field is null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CyneTra;
using UT_Utility;

namespace Assets.Target.App.Game.Windows
{
	public class DeathViewWindow : Window
	{
		protected Text mRebornTimmer;
		protected Text mKiller;
		protected override void OnInitialize()
		{
			base.OnInitialize ();
			mRebornTimmer = GetComponent<Text> ("RebornTimmer/Text");
			mKiller = GetComponent<Text> ("Killer/Text");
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

		public void setTimmerText(float lastSec)
		{
			if (null != mRebornTimmer) {
				// Math.Ceiling rounds up before the cast to int, so 4.2 seconds shows 5.
				mRebornTimmer.text = string.Format( "{0}", (int)Math.Ceiling(lastSec));
			}
		}

		public void setKillerText(string killerName)
		{
			if (null != mKiller) {
				mKiller.text = string.Format( "Kiiled by:{0}", killerName);				
			}
		}
	}
}
