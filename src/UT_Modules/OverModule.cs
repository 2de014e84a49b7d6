/*
 * Runs the end-of-battle screen. CalculateBattleResult turns local paint tallies into integer
 * percentages and reports them through RequestHelper. SetShowData takes red and blue results, maps
 * them to the local player's side, then sets the win or lose image, coloured bars, music and
 * percentage text. OnUnload plays the leaving music and stops whichever result track was chosen.
 */
using CyneTra;
using Assets.Target.App.Game.Windows;
using com.chameleon.moba.entitys;
using com.chameleon.network;
using UT_Utility;
using Assets.Target.App.Game.Modules;
using UnityEngine;
using Assets.Target.App.Game.Managers;
using UT_Data;

namespace UT_Modules
{
    [Window(typeof(UT_Windows.OverWindow), true)]
    public class OverModule : Module
    {
        public UT_Windows.OverWindow mainWindow = null;
        private GameModule m_mdlGame;
        /// <summary>
        /// Starts true, so if updateUI never runs, unloading stops the winner track.
        /// </summary>
        private bool m_isWinner = true;

        public OverModule() : base()
        {
        }

        protected override void OnLoad()
        {
            mainWindow = m_window as UT_Windows.OverWindow;
            mainWindow.SetScroreViewVisible(false);

            // Looked up once; updateUI and OnUnload both use it for audio.
            m_mdlGame = FindModule<GameModule>();
        }
        
        public void CalculateBattleResult()
        {
            PaintManagerModule paintMgr = FindModule<PaintManagerModule>();
            if (paintMgr == null)
            {
                Debugger.LogError("Cannot find Paint manager");
                return;
            }
            if (Singleton<BattleRoomAgent>.singleton.PlayerSelf == null)
            {
                Debugger.LogError("User is empty");
                return;
            }
            float mySide = 0;
            float otherSide = 0;
            float total = 0;
            if (paintMgr.GetBattleResult(out mySide, out otherSide, out total))
            {
                Debugger.Log("比赛结果本地原始 myside = {0}/{2}  otherside = {1}/{2}", mySide, otherSide, total);
                int mysideResult = 0;
                int otherSideResult = 0;
                // Shares are relative to painted tiles only. For example, mySide 30 and otherSide
                // 10 give 75 and 25. Because the other side is 100 minus mine, the two always sum
                // to 100; with nothing painted, both stay 0.
                if (mySide + otherSide != 0)
                {
                    mysideResult = Mathf.RoundToInt(mySide / (mySide + otherSide) * 100);
                    otherSideResult = 100 - mysideResult;
                }
                RequestHelper.ReportBattle((int)Role.self.id, mysideResult, otherSideResult);
                Debugger.Log("比赛结果本地计算 myside = {0}  otherside = {1}", mysideResult, otherSideResult);
            }
            else
            {
                Debugger.LogError("Cannot get result from Paint manager");
                return;
            }
        }

        public void SetShowData(float redResult, float blueResult)
        {
            float mySide = redResult;
            float otherSide = blueResult;
            // Any faction other than Red takes the blue result as its own side.
            if (Singleton<BattleRoomAgent>.singleton.PlayerSelf.getFaction() != Faction.Red)
            {
                mySide = blueResult;
                otherSide = redResult;
            }
            // Both values are scaled by 0.01. For example, red 60 and blue 40 for a Blue player
            // give mySide 0.4 and otherSide 0.6.
            mySide *= (float)0.01;
            otherSide *= (float)0.01;
            Debugger.Log("比赛结果服务器端计算 myside = {0}  otherside = {1}", mySide, otherSide);
            updateUI(mySide, otherSide);
            mainWindow.SetScroreViewVisible(true);
        }

        protected void updateUI(float mySideScore, float otherSideScore)
        {
            PaintManagerModule paintMgr = FindModule<PaintManagerModule>();
            if (paintMgr == null)
            {
                Debugger.LogError("Cannot find Paint manager");
                return;
            }
            // A strict comparison, so a tie shows the lose image and plays the lose track.
            bool isRedWin = mySideScore > otherSideScore;
            mainWindow.GetGameObject("img_win").SetActive(isRedWin);
            mainWindow.GetGameObject("img_lose").SetActive(!isRedWin);

            // The left bar uses the local player's faction colour; the right bar uses the opposing
            // colour, Blue for Red and Red otherwise.
            Color left = paintMgr.GetFactionColor((byte)Singleton<BattleRoomAgent>.singleton.PlayerSelf.getFaction());
            Color right = paintMgr.GetFactionColor((byte)((Singleton<BattleRoomAgent>.singleton.PlayerSelf.getFaction() == Faction.Red) ? (Faction.Blue) : (Faction.Red)));
            // Fill is the score divided by 100.
            mainWindow.SetImageFillAmount("line_left", left, mySideScore / 100);
            mainWindow.SetImageFillAmount("line_right", right, otherSideScore / 100);
            // Battle music stops before the win or lose track starts.
            m_mdlGame.StopAudio(EMusic.battle_field_in);
            m_isWinner = mySideScore > otherSideScore;
            if (m_isWinner)
            {
                m_mdlGame.PlayAudio(EMusic.winner);
            }
            else
            {
                m_mdlGame.PlayAudio(EMusic.loster);
            }

            // Scores are printed with one decimal, for example 75 becomes "75.0%".
            string format = "{0}%";
            mainWindow.SetText("txt_left", string.Format(format, mySideScore.ToString("0.0")));
            mainWindow.SetText("txt_right", string.Format(format, otherSideScore.ToString("0.0")));
        }

        protected override void OnUnload()
        {
            base.OnUnload();

            // Stops whichever track updateUI picked, based on m_isWinner.
            m_mdlGame.PlayAudio(EMusic.battle_field_out);
            if (m_isWinner)
            {
                m_mdlGame.StopAudio(EMusic.winner);
            }
            else
            {
                m_mdlGame.StopAudio(EMusic.loster);
            }
        }
    }
}
