/*
 * Overlays a hurt indicator on the screen for the local player. Its strength steps with current
 * HP, and it is tinted in the opposing faction's colour. OnUpdate recomputes it each frame. It
 * hides while the player is dead or the paint module can't be found. When no local role exists,
 * the window is left as it is.
 */
using UnityEngine;
using UnityEngine.UI;
using CyneTra;
using Assets.Target.App.Game.Windows;


namespace Assets.Target.App.Game.Modules
{
	[CyneTra.Window(typeof(HurtStateWindow), true)]
	public class HurtStateModule : CyneTra.Module
	{
        
		private HurtStateWindow mHurtStateWindow;
        private PaintManagerModule mPaintManagerModule;
        

		public HurtStateModule() : base()
		{
			//empty
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			mHurtStateWindow = m_window as HurtStateWindow;
		}

        /// <summary>
        /// Finds the paint module once and caches it. The lookup is retried each call until it
        /// returns non-null.
        /// </summary>
        protected PaintManagerModule getPaintMgrModule()
        {
            if (mPaintManagerModule == null)
            {
                mPaintManagerModule = Module.FindModule<PaintManagerModule>();
            }
            return mPaintManagerModule;
        }

        protected override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
            
            if (Role.self != null)
            {
                if ((!Role.self.IsState<UT_State.TDeathState>()) && (getPaintMgrModule() != null))
                {
                    // Only Red maps to Blue, so any faction other than Red is treated as facing
                    // Red.
                    com.chameleon.moba.entitys.Faction factionOpponent = RoleEx.GetFaction(Role.self, false) == com.chameleon.moba.entitys.Faction.Red ? com.chameleon.moba.entitys.Faction.Blue : com.chameleon.moba.entitys.Faction.Red;
                    UnityEngine.Color c = mPaintManagerModule.GetFactionColor((byte)factionOpponent);
                    // The alpha is fixed at 0.55 so the tint stays partly see-through whatever the
                    // faction colour's own alpha is.
                    c.a = 0.55f;
                    // HP below 30 gives level 3, below 80 gives level 2, and below 99 gives level
                    // 1. At 99 or more the overlay hides. For example, HP 50 shows level 2.
                    float selfHP = Role.self[PT.Hp];
                    if (selfHP < 30)
                    {
                        mHurtStateWindow.ShowLevel(3, c);
                    }
                    else  if (selfHP < 80)
                    {
                        mHurtStateWindow.ShowLevel(2, c);
                    }
                    else if (selfHP < 99)
                    {
                        mHurtStateWindow.ShowLevel(1, c);
                    }
                    else
                    {
                        mHurtStateWindow.Hide();
                    }
                }
                else
                {
                    mHurtStateWindow.Hide();
                }
            }
        }        		
        
        protected override void OnUnload()
        {
            base.OnUnload();
        }

	}
}
