using System;
using CyneTra;
using Assets.Target.App.Game.Windows;

namespace Assets.Target.App.Game.Modules
{
    /// <summary>
    /// Modal alert: shows the buttons given text since the last Reset and hands the clicked one to
    /// the caller's callback.
    /// </summary>
    [CyneTra.Window(typeof(AlertWindow), true)]
    public class AlertModule : CyneTra.Module
    {
        [Flags]
        public enum AlertButton
        {
            None = 0,
            Positive = 1,
            Nagetive = 2
        }

        public Action<AlertButton> AlertButtonClicked;
        private AlertButton mButtons;

        public AlertModule SetButtonText(AlertButton button, string text)
        {
            mButtons |= button;
            (m_window as AlertWindow).SetButtonContent(button, text);
            return this;
        }

        public void ShowAlert(string content, Action<AlertButton> callback)
        {
            AlertButtonClicked = callback;
            (m_window as AlertWindow).UpdateUI(mButtons, content);
            m_window.Show();
        }

        public void Reset()
        {
            AlertButtonClicked = null;
            mButtons = AlertButton.None;
        }
    }
}
