/*
 * Writes begin, end and trace markers for game event categories to both Bugly's log and the Unity
 * debug console, filtered by a flag mask.
 */
using System;

namespace Assets.Target.App.Game.Utils
{
	public class CriticalEvent : CyneTra.Singleton<CriticalEvent>
	{
		/// <summary>
		/// Only these three categories pass the filter; any other category's markers are dropped
		/// silently.
		/// </summary>
		private CriticalEventType mToggle = (
			CriticalEventType.GameEvent |
			CriticalEventType.Bag | CriticalEventType.HeroCard);

	    protected void Log(string format, params object[] para)
	    {
            // A Bugly failure is swallowed so the console line below is still written.
            try
            {
                BuglyAgent.PrintLog(LogSeverity.LogInfo, format, para);
            }
            catch (Exception)
            {
            }
            UT_Utility.Debugger.Log("<color=#FF0000>CriticalEvent:{0}</color>", string.Format(format, para));
        }

        public void Begin(CriticalEventType type,string log)
		{
			// HasFlag requires every bit of type to be in the mask, so GameEvent|Bag passes while
			// GameEvent|another category does not; a zero-valued type would always pass.
			if (mToggle.HasFlag(type))
            {
                Log("CE[{0}].begin:{1}",type.ToString(),log);
            }
		}

		public void End(CriticalEventType type, string log)
		{
			if (mToggle.HasFlag(type))
            {
                Log("CE[{0}].end:{1}",type.ToString(),log);
            }
		}

		public void Trace(CriticalEventType type, string log)
		{
			if (mToggle.HasFlag(type))
            {
                Log("CE[{0}].Trace:{1}", type.ToString(),log);
            }
		}
	}
}
