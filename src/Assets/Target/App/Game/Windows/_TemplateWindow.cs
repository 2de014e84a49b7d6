/*
 * Skeleton window whose lifecycle overrides run the base step first and then log the phase in
 * green. GetType().Name gives the runtime type, so a subclass logs its own name.
 */
using UnityEngine;
using UnityEngine.UI;
using CyneTra;
using UT_Utility;

namespace Assets.Target.App.Game.Windows
{
	public class _TemplateWindow : Window
	{
		protected override void OnInitialize ()
		{
			base.OnInitialize ();
			Debugger.Log ("<color=#00FF00>{0}.OnInitialize</color>", GetType().Name);
		}

		protected override void OnShow ()
		{
			base.OnShow ();
			Debugger.Log ("<color=#00FF00>{0}.OnShow</color>", GetType().Name);
		}

		protected override void OnHide ()
		{
			base.OnHide ();
			Debugger.Log ("<color=#00FF00>{0}.OnHide</color>", GetType().Name);
		}

		protected override void OnFinalize ()
		{
			base.OnFinalize ();
			Debugger.Log ("<color=#00FF00>{0}.OnFinalize</color>", GetType().Name);
		}
	}
}
