/*
 * Alert window that shows a message with up to two buttons and reports the clicked button through
 * the AlertModule's AlertButtonClicked callback. OnInitialize caches the text and button objects
 * and wires up the clicks. UpdateUI sets the message and lays out the buttons, centring a lone one
 * and spreading a pair to either side. Each click invokes the callback if it is set and then hides
 * the window, and hiding resets the module.
 */
using Assets.Target.App.Game.Modules;
using UnityEngine;
using UnityEngine.UI;
using CyneTra;
using UT_Utility;

namespace Assets.Target.App.Game.Windows
{
	public class AlertWindow : Window
	{

		private Text mAlertContent;
		private GameObject mGoBtnPositive;
		private GameObject mGoBtnNagetive;

		private Text mTextPositive;
		private Text mTextNagetive;

		AlertModule mModule;
		// Use this for initialization
		protected override void OnInitialize ()
		{

			base.OnInitialize ();
			// m_module must be an AlertModule; otherwise the as cast yields null and the Reset
			// call below throws.
			mModule = m_module as AlertModule;
			
			mAlertContent = GetComponent<Text> ("text_alert_content");
			mGoBtnPositive = GetGameObject ("btn_positive");
			mGoBtnNagetive = GetGameObject ("btn_negative");
			mTextPositive = GetComponent<Text> ("btn_positive/Text");
			mTextNagetive = GetComponent<Text> ("btn_negative/Text");
			AttachButton ("btn_positive", onPositiveButtonClicked);
			AttachButton ("btn_negative", onNageitiveButtonClicked);
			mModule.Reset ();
		}

		protected void onPositiveButtonClicked (Button button, params object[] param)
		{
			if (mModule.AlertButtonClicked != null) {
				mModule.AlertButtonClicked (AlertModule.AlertButton.Positive);
			}
			Hide ();
		}

		protected void onNageitiveButtonClicked (Button button, params object[] param)
		{
			if (mModule.AlertButtonClicked != null) {
				mModule.AlertButtonClicked (AlertModule.AlertButton.Nagetive);
			}
			Hide ();
		}

		public void SetButtonContent (AlertModule.AlertButton button, string content)
		{
			// Nagetive is checked first, so a value with both flags set updates only the negative
			// button's text.
			if (button.HasFlag (AlertModule.AlertButton.Nagetive)) {
				mTextNagetive.text = content;
			} else if (button.HasFlag (AlertModule.AlertButton.Positive)) {
				mTextPositive.text = content;
			}

		}

		public void SetButtonEnable (AlertModule.AlertButton button, bool enable)
		{
			// As in SetButtonContent, a value with both flags set affects only the negative
			// button.
			if (button.HasFlag (AlertModule.AlertButton.Nagetive)) {
				mGoBtnNagetive.SetActive (enable);
			} else if (button.HasFlag (AlertModule.AlertButton.Positive)) {
				mGoBtnPositive.SetActive (enable);
			}
		}


		public void UpdateUI (AlertModule.AlertButton buttons, string content)
		{
			mAlertContent.text = content;
			// For a pair of buttons, the positive one goes to x -150 and the negative one to x
			// +150, both at y -120; a single button sits at x 0.
			var anchoredPosition = new Vector2 (150, -120);
			if (buttons.HasFlag (AlertModule.AlertButton.Nagetive) && buttons.HasFlag (AlertModule.AlertButton.Positive)) {

				(mGoBtnPositive.transform as RectTransform).anchoredPosition = new Vector2 (-anchoredPosition.x, anchoredPosition.y);
				(mGoBtnNagetive.transform as RectTransform).anchoredPosition = new Vector2 (anchoredPosition.x, anchoredPosition.y);
				mGoBtnNagetive.SetActive (true);
				mGoBtnPositive.SetActive (true);
			} else {
				// When neither flag is set, no branch runs, and both buttons keep their previous
				// visibility and position.
				if (buttons.HasFlag (AlertModule.AlertButton.Nagetive)) {
					(mGoBtnNagetive.transform as RectTransform).anchoredPosition = new Vector2 (0, anchoredPosition.y);
					mGoBtnNagetive.SetActive (true);
					mGoBtnPositive.SetActive (false);
				} else if (buttons.HasFlag (AlertModule.AlertButton.Positive)) {
					(mGoBtnPositive.transform as RectTransform).anchoredPosition = new Vector2 (0, anchoredPosition.y);
					mGoBtnPositive.SetActive (true);
					mGoBtnNagetive.SetActive (false);
				}
			}
		}

		protected override void OnShow ()
		{
			base.OnShow ();
			// Moving the window to the last sibling draws the alert above the other objects under
			// the same parent.
			this.transform.SetAsLastSibling ();
		}

		protected override void OnHide ()
		{
			base.OnHide ();
			// Resetting on hide clears the module state after every dismissal, whether it came
			// from a button click or from elsewhere.
			mModule.Reset ();
		}

		protected override void OnFinalize ()
		{
			base.OnFinalize ();
		}
	}
}
