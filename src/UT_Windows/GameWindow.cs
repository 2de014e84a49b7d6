/*
 * Game window that asks its GameModule to play the battle_field_out music each time it is shown.
 */
using UnityEngine;
using UT_Utility;
using CyneTra;
using UT_Modules;

namespace UT_Windows
{
    public class GameWindow : Window
    {
        private GameModule m_mdlGame;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // If m_module is not a GameModule, the field is null and OnShow throws.
            m_mdlGame = m_module as GameModule;
        }

        protected override void OnShow()
        {
            base.OnShow();
            m_mdlGame.PlayAudio(EMusic.battle_field_out);
        }

        protected override void OnFinalize()
        {
            base.OnFinalize();
        }

        internal void StopAudio()
        {
        }
    }
}
