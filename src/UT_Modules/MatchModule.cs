/*
 * Drives the matchmaking window, showing a title and a "ready/total" count. Hide, which unloading
 * also calls, closes the window and fires a one-shot callback.
 */
using CyneTra;
using Assets.Target.App.Game.Windows;
using System;

namespace UT_Modules
{
    [Window(typeof(UT_Windows.MatchWindow), true)]
    public class MatchModule : Module
    {
        /// <summary>
        /// Called once by Hide and then cleared.
        /// </summary>
        Action mOnMatchDone;

        public UT_Windows.MatchWindow mainWindow = null;

        public MatchModule()
        {
        }

        protected override void OnLoad()
        {
            mainWindow = m_window as UT_Windows.MatchWindow;
        }

        public void SetUserCount(int ready, int total)
        {
            mainWindow.SetTitle("Quick Matching");
            // For example, 3 ready out of 6 shows "3/6".
            string detail = string.Format("{0}/{1}", ready, total);
            mainWindow.SetMatchDetail(detail);
            mainWindow.Show();
        }

        public void SetMatchDoneCallback(Action callback)
        {
            mOnMatchDone = callback;
        }

        public void SetTitle(string title)
        {
            mainWindow.SetTitle(title);
            mainWindow.Show();
        }

        protected override void OnUnload()
        {
            base.OnUnload();
            Hide();
        }

        public void Hide()
        {
            mainWindow.Hide();
            // The callback is cleared after running, so a later Hide or the unload does not fire
            // it again.
            if (mOnMatchDone != null)
            {
                mOnMatchDone();
            }
            mOnMatchDone = null;
        }
    }
}
