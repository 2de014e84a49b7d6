/*
 * Top-level game module. On load it reads every XML config table and registers the loading and
 * alert modules. It also picks the ambient audio set from profession 1. Each frame it pumps queued
 * HTTP client commands. On unload it kills all timers and unregisters the in-game modules.
 * PlayAudio and StopAudio map a music enum to the matching clip from that ambient set and pass it
 * to the window.
 */
using UT_Windows;
using UT_Modules;
using Assets.Target.App.Game.Network.Http;
using UT_Config;
using UT_Data;
using Assets.Target.App.Game.Modules;

namespace UT_Modules
{
	[CyneTra.Window(typeof(UT_Windows.GameWindow), false)]
	public class GameModule : CyneTra.Module 
	{
		/// <summary>
		/// Ambient clip set, chosen in OnLoad and read by PlayAudio and StopAudio. It is null until
		/// OnLoad runs.
		/// </summary>
		private DAmbient m_dAmbient;

		public GameModule() :base()
		{

		}

		protected override void OnLoad()
		{
			// Load Config
			UT_Config.Data.Load<UT_Data.DAsset,UT_Config.XmlConfig>();
			// Every table must be loaded before any Data.Find on it. The lookups at the end of
			// OnLoad rely on DProfession and DAmbient being loaded here.
			UT_Config.Data.Load<UT_Data.DSkill,UT_Config.XmlConfig>();
			UT_Config.Data.Load<UT_Data.DScene,UT_Config.XmlConfig>();
			UT_Config.Data.Load<UT_Data.DGrid,UT_Config.XmlConfig>();
			UT_Config.Data.Load<UT_Data.DJump,UT_Config.XmlConfig>();
			UT_Config.Data.Load<UT_Data.DTranspoint,UT_Config.XmlConfig>();
			UT_Config.Data.Load<UT_Data.DColor,UT_Config.XmlConfig>();
			UT_Config.Data.Load<UT_Data.DMotion,UT_Config.XmlConfig>();
			UT_Config.Data.Load<UT_Data.DProfession,UT_Config.XmlConfig>();
			UT_Config.Data.Load<UT_Data.DAmbient,UT_Config.XmlConfig>();
			UT_Config.Data.Load<UT_Data.DAudio, UT_Config.XmlConfig>();

			// LoadingModule is registered with true and AlertModule with false. Both are
			// unregistered again in OnUnload.
			CyneTra.Module.RegisterModule<LoadingModule>(true);
			CyneTra.Module.RegisterModule<AlertModule>(false);

			// Profession 1's ambient field is the key into the DAmbient table. The ambient set
			// therefore comes from that one profession, not from the player's.
			DProfession t = Data.Find<DProfession>(1);
			m_dAmbient = Data.Find<DAmbient>(t.ambient);
		}

		protected override void OnUpdate(float deltaTime)
		{
			// Runs every frame, so queued HTTP commands are handled only while this module is
			// being updated.
			HttpClient.singleton.ProcessCommands ();
		}

		protected override void OnUnload()
		{
			// Timers are killed before modules are unregistered, so no timer callback reaches a
			// module that is being torn down.
			CyneTra.Timer.KillAll();

			CyneTra.Module.UnRegisterModule<OverModule>();
			CyneTra.Module.UnRegisterModule<HUDModule>();
            CyneTra.Module.UnRegisterModule<SelectRoleModule>();
            CyneTra.Module.UnRegisterModule<LoadingModule>();
            CyneTra.Module.UnRegisterModule<InGameUIModule>();
            CyneTra.Module.UnRegisterModule<SelectRoleModule>();
            CyneTra.Module.UnRegisterModule<AlertModule>();
			CyneTra.Module.UnRegisterModule<MatchModule>();
			CyneTra.Module.UnRegisterModule<InGameSyncModule>();
			CyneTra.Module.UnRegisterModule<BattleControllerModule>();
		}

		/// <summary>
		/// Enum values without a case fall to default and play nothing.
		/// </summary>
		public void PlayAudio ( EMusic music) {
			switch (music) {
			case EMusic.battle_field_in:
				m_window.PlayAudio (m_dAmbient.battle_field_in );
				break;
			case EMusic.battle_field_out:
                    m_window.PlayAudio (m_dAmbient.battle_field_out );
				break;
			case EMusic.winner:
                    m_window.PlayAudio (m_dAmbient.winner );
				break;
			case EMusic.loster:
                    m_window.PlayAudio (m_dAmbient.loster );
				break;

			default:
				break;
			}
		}

		/// <summary>
		/// Mirrors PlayAudio. A clip is stopped by the same ambient field that started it.
		/// </summary>
		public void StopAudio (EMusic music) {
			switch (music) {
			case EMusic.battle_field_in:
				m_window.StopAudio (m_dAmbient.battle_field_in );
				break;
			case EMusic.battle_field_out:
				m_window.StopAudio (m_dAmbient.battle_field_out );
				break;
			case EMusic.winner:
				m_window.StopAudio (m_dAmbient.winner );
				break;
			case EMusic.loster:
				m_window.StopAudio (m_dAmbient.loster );
				break;

			default:
				break;
			}
		}
	}
}
