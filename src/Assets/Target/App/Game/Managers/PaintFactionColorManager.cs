/*
 * Holds the paint and effect colours for the two factions, read from configuration once a battle
 * room connection exists. Load fills both tables from the DColor entry chosen by the room config's
 * FactionMapping. The getters fall back to white for any faction missing from the tables.
 */
using com.chameleon.network;
using UT_Data;
using System.Collections.Generic;
using UT_Config;
using CyneTra;
using UT_Utility;
using UnityEngine;

namespace Assets.Target.App.Game.Managers
{
	/// <summary>
	/// manager faction color
	/// </summary>
	public class PaintFactionColorManager
	{
		/// <summary>
		/// Faction byte to ground-paint colour, filled only by Load.
		/// </summary>
		protected Dictionary<byte, Color> mFactionColorMapping = new Dictionary<byte, Color>();
        /// <summary>
        /// Faction byte to effect colour, filled alongside the paint table.
        /// </summary>
        protected Dictionary<byte, Color> mEffectColorMapping = new Dictionary<byte, Color>();

        public PaintFactionColorManager()
		{			
		}

		public bool Load()
		{
			// Without a connection the room config is not read, so the tables keep their previous
			// contents and Load reports false.
			if (!Singleton<BattleRoomAgent>.singleton.IsConnected)
			{
				return false;
			}

            var skinIndex = Singleton<BattleRoomAgent>.singleton.Config.FactionMapping;

            var dat = UT_Config.Data.Find<DColor>(skinIndex);

            //1: red, 2: blue
            mFactionColorMapping[(byte)1] = dat.redPaint;
			mFactionColorMapping[(byte)2] = dat.bluePaint;

			mEffectColorMapping[(byte)1] = dat.redEffect;
			mEffectColorMapping[(byte)2] = dat.blueEffect;

			return true;
		}

		/// <summary>
		/// An unknown faction, or a call before Load succeeds, gives white, because result is
		/// set back to white after a TryGetValue miss.
		/// </summary>
		public Color GetFactionColor(byte faction)
		{
			Color result = Color.white;
			if (!mFactionColorMapping.TryGetValue(faction, out result))
			{
				result = Color.white;
			}
			return result;
		}

        /// <summary>
        /// Same lookup and white fallback as GetFactionColor, but on the effect table.
        /// </summary>
        public Color GetEffectColor(byte faction)
        {
            Color result = Color.white;
            if (!mEffectColorMapping.TryGetValue(faction, out result))
            {
                result = Color.white;
            }
            return result;
        }

		/// <summary>
		/// Casts the enum to byte, so it reads the same entries as the byte overload.
		/// </summary>
		public Color GetFactionColor(global::com.chameleon.moba.entitys.Faction faction)
		{
			Color result = Color.white;
			if (!mFactionColorMapping.TryGetValue((byte)faction, out result))
			{
				result = Color.white;
			}
			return result;
		}


        /// <summary>
        /// After this, every getter returns white until Load succeeds again.
        /// </summary>
        public void Clear()
		{
			mFactionColorMapping.Clear();
            mEffectColorMapping.Clear();
        }
	};
}//end of namespace
