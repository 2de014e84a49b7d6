/*
 * Renders a minimap for the current battle map and keeps one marker object per player role. Init
 * must run after the scene loads. It derives the map's playable grid from the map's grid data,
 * minus fixed margins, and scales it to the window's thumbnail size. UpdatePlayerSpot only does
 * anything once Init has set the enabled flag. Marker objects are owned here and destroyed on load
 * and unload.
 */
using System;
using System.Collections.Generic;
using Assets.Target.App.Game.Windows;
using UnityEngine;
using com.chameleon.network;
using CyneTra;
using UT_Data;

namespace Assets.Target.App.Game.Modules
{
    [Window(typeof (BattleMapWindow), true)]
    public class BattleMapModule : Module
    {
        public bool IsEnabled
        {
            get { return m_IsEnabled;}
        }

        public BattleMapWindow mainWindow
        {
            get
            {
                return mBattleMapWindow;
            }
        }

        /// <summary>
        /// Playable grid size in cells, set in Init from the map data minus fixed margins.
        /// </summary>
        protected Vector2 mGridSize = new Vector2();
        /// <summary>
        /// Grid cell that maps to the thumbnail origin; Init adds 8 to each axis.
        /// </summary>
        protected Vector2 mGridStart = new Vector2();
        protected Vector2 mThumbMapSize = new Vector2();
        /// <summary>
        /// Thumbnail units per grid cell. Example: grid width 128 minus 28 gives 100 cells, and a
        /// thumbnail width of 200 gives 2 units per cell.
        /// </summary>
        protected Vector2 mGridCellSize = new Vector2();

        protected List<List<ClipperLib.IntPoint>> mBlockerPloygons = new List<List<ClipperLib.IntPoint>>();

        /// <summary>
        /// One marker GameObject per Role. Entries are only added, and they are destroyed together
        /// in ClearPlayerSpot.
        /// </summary>
        protected Dictionary<Role, GameObject> mPlayerSpotMapping = new Dictionary<Role, GameObject>();
        protected BattleMapWindow mBattleMapWindow;

        private bool m_IsEnabled;

        protected override void OnLoad()
        {
            base.OnLoad();
            mBattleMapWindow = m_window as BattleMapWindow;

            ClearPlayerSpot();
        }

        protected override void OnUnload()
        {
            base.OnUnload();
            ClearPlayerSpot();
            m_IsEnabled = false;
        }

        /// <summary>
        /// Does nothing if the window is missing, and in that case the module stays disabled.
        /// </summary>
        public void Init()
        {
            if (mBattleMapWindow == null)
            {
                return;
            }
            // The grid data is looked up by the current map's id.
            DGrid mapGrid = UT_Config.Data.Find<DGrid>(Map.current.id);
            mGridSize.x = mapGrid.width;
            mGridSize.y = mapGrid.height;
            mGridSize.x -= 28; // 虚拟本该有的地图格数
            mGridSize.y -= 26; // 虚拟本该有的地图格数
            mGridStart.x += 8; // 虚拟本该有的地图起始格
            mGridStart.y += 8; // 虚拟本该有的地图起始格

            mThumbMapSize = mBattleMapWindow.getThumbMapSize();
            mGridCellSize.x = mThumbMapSize.x / mGridSize.x;
            mGridCellSize.y = mThumbMapSize.y / mGridSize.y;

            mBattleMapWindow.InitMapContentRender();
            m_IsEnabled = true;
        }

        /// <summary>
        /// Visits every Role agent, because the find predicate accepts all of them.
        /// </summary>
        public void UpdatePlayerSpot()
        {
            if (!m_IsEnabled)
            {
                return;
            }
            List<Role> players = Agent.FindAgents<Role>(delegate { return true; });

            foreach (var play in players)
            {
                UpdatePlayerSpot(play);
            }
        }

        private void UpdatePlayerSpot(Role player)
        {
            if (!m_IsEnabled)
            {
                return;
            }
            // Roles without a user record, or a missing local player, get no marker.
            if (Singleton<BattleRoomAgent>.singleton.PlayerSelf == null || player.property.mmo_user == null)
            {
                return;
            }
            // Release builds show only teammates of the local role; debug builds show every
            // faction.
            if (!Debug.isDebugBuild && player.GetFaction() != Role.self.GetFaction())
            {
                return;
            }
            GameObject o = null;
            // A marker is created only the first time a role is seen; later calls leave the
            // existing marker untouched.
            if (!mPlayerSpotMapping.TryGetValue(player, out o))
            {
                // new player to init
                o = mBattleMapWindow.CreatePlayerSpot(player);
                mPlayerSpotMapping[player] = o;
            }
        }

        private void ClearPlayerSpot()
        {
            foreach (var i in mPlayerSpotMapping)
            {
                var go = i.Value;
                UnityEngine.Object.Destroy(go);
            }
            mPlayerSpotMapping.Clear();
        }

        /// <summary>
        /// The point is taken relative to the grid start, moved by half a cell to the cell centre,
        /// and divided by the grid size. Mathf.Lerp then scales it to the thumbnail, clamping
        /// points outside the grid to its edges. Example: x 8 with start 8, grid 100 and thumbnail
        /// 200 gives 1. z stays 0.
        /// </summary>
        protected Vector3 mapPosToThumbPosVector3(float x, float y)
        {
            return new Vector3()
            {
                x = Mathf.Lerp(0, mThumbMapSize.x, (x - mGridStart.x + 0.5f) / mGridSize.x),
                y = Mathf.Lerp(0, mThumbMapSize.y, (y - mGridStart.y + 0.5f)/mGridSize.y),
            };
        }

        /// <summary>
        /// Same mapping as the Vector3 version, returned as a Vector2.
        /// </summary>
        protected Vector2 mapPosToThumbPosVector2(float x, float y)
        {
            return new Vector2()
            {
                x = Mathf.Lerp(0, mThumbMapSize.x, (x - mGridStart.x + 0.5f)/mGridSize.x),
                y = Mathf.Lerp(0, mThumbMapSize.y, (y - mGridStart.y + 0.5f)/mGridSize.y),
            };
        }

        public void PaintColorSpot(Vector2 normalizePos, Color color)
        {
        }
    }
}
