/*
 * Wraps a PaintMarkManager grid that records which faction painted each map tile, and exposes
 * painting and query calls in world coordinates. OnLoad finds the BattleMapModule and loads the
 * mark manager. Init must then run while a map is current: it sizes the grid from that map's DGrid
 * and forwards each paint event to the battle map as a coloured spot. Queries turn world positions
 * and lengths into map tiles and back. They cover the faction under a role, the per-faction battle
 * result and the nearest tile matching a faction filter. OnUnload detaches the paint event and
 * clears the grid.
 */
using Assets.Target.App.Game.Managers;
using Assets.Target.App.Game.Windows;
using Es.InkPainter;
using System.Collections.Generic;
using UT_Config;
using CyneTra;
using UT_Utility;
using com.chameleon.moba.entitys;
using com.chameleon.network;
using UnityEngine;

namespace Assets.Target.App.Game.Modules
{
    [Window(typeof(PaintManagerWindow), false)]
    public class PaintManagerModule : Module
    {
        protected static readonly byte DEFAULT_BRUSH_LEVEL = PaintBrushManager.BRUSH_LEVEL_MIN;

        protected BattleMapModule mBattleMapModule;
        /// <summary>
        /// One grid per module instance, shared by every paint and query call below.
        /// </summary>
        protected PaintMarkManager mMarkMgr = new PaintMarkManager();

        public PaintManagerModule() : base()
        {

        }

        protected void Log(string format, params object[] para)
        {
        }

        protected override void OnLoad()
        {
            base.OnLoad();
            mBattleMapModule = FindModule<BattleMapModule>();
            // The manager is loaded here, but it gets its map size only in Init.
            mMarkMgr.Load();
        }

        public void Init()
        {
            // The grid spans from (0,0) to the width and height of the current map's DGrid entry.
            UT_Data.DGrid BattleMap = Data.Find<UT_Data.DGrid>(Map.current.id);
            mMarkMgr.InitMap(Vector2.zero, new Vector2(BattleMap.width, BattleMap.height));
            mMarkMgr.OnPaintEvent += onPaintEvent;
        }

        protected void onPaintEvent(Vector2 normalizedPos, Brush brush)
        {
            // Paint events are dropped while the battle map is missing or disabled; the grid
            // itself has already been updated.
            if (mBattleMapModule != null && mBattleMapModule.IsEnabled)
            {
                mBattleMapModule.PaintColorSpot(normalizedPos, brush.Color);
            }
        }

        protected override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
        }
        
        protected override void OnUnload()
        {
            // Detached before Clear so that clearing cannot feed events back into this module.
            mMarkMgr.OnPaintEvent -= onPaintEvent;
            mMarkMgr.Clear();

            // Stays null until the next OnLoad looks it up again.
            mBattleMapModule = null;
        }

        public float GetBrushColliderRadius(byte burshID, byte brushLevel)
        {
            return mMarkMgr.GetBrushCollidarRadius(burshID, brushLevel);
        }

        public float Paint(Vector2 pos, Faction faction, byte brushLevel)
        {
            Log("Paint[{0},{1}] faction={2} brushlvl={3}", pos.x, pos.y, faction.ToString(), brushLevel);
            // Uses brush id 1 and the faction's numeric value as the paint colour index.
            return mMarkMgr.PaintOnWorldPos(pos.x, pos.y,
                1, brushLevel, (byte)faction);
        }

        public float PaintCircle(Vector2 centerWorldPos, float r, byte brushLevel, Faction faction)
        {
            return mMarkMgr.PaintCircle(centerWorldPos, r, 1, brushLevel, faction);
        }

        public Color GetFactionColor(byte faction)
        {
            return mMarkMgr.GetFactionColor(faction);
        }

        public Color GetEffectColor(byte faction)
        {
            return mMarkMgr.GetEffectColor(faction);
        }

        public byte GetWorldPosFaction(Vector2 worldPos)
        {
            return mMarkMgr.GetFactionOnWorldPos(worldPos.x, worldPos.y);
        }

        /// <summary>
        /// Compares the tile faction under the role with the role's own faction. A matching tile
        /// gives 1, an unpainted tile (faction 0) gives 0 and any other faction gives -1. The
        /// own-faction check comes first.
        /// </summary>
        public sbyte CalcRoleFactionFactorOnGround(Role role)
        {
            byte mapFaction = GetWorldPosFaction(role.position);
            if (mapFaction == (byte)RoleEx.GetFaction(role, false))
            {
                return 1;
            }
            if (mapFaction == 0)
            {
                return 0;
            }
            return -1;
        }

        public void DrawDebugState()
        {
            if (mMarkMgr.IsMapped)
            {
                mMarkMgr.DrawDebug();
            }
        }

        /// <summary>
        /// Total is always filled in; the two sides come from the per-faction tile tallies. A
        /// faction missing from the tallies reads as 0, because TryGetValue sets its out value to
        /// default.
        /// </summary>
        public bool GetBattleResult(out float mySide, out float otherSide, out float total)
        {
            Dictionary<byte, float> result = mMarkMgr.GetPaintResult();
            total = mMarkMgr.TotalTileCount;
            mySide = 0;
            otherSide = 0;
            // Without a local player both sides stay 0 and the method returns false.
            if (Singleton<BattleRoomAgent>.singleton.PlayerSelf != null)
            {
                result.TryGetValue((byte)RoleEx.GetFaction(Role.self, false), out mySide);
                // A Blue self faces Red; any other self faction is paired with Blue.
                Faction otherFaction = (RoleEx.GetFaction(Role.self, false) == Faction.Blue) ? Faction.Red : Faction.Blue;
                result.TryGetValue((byte)otherFaction, out otherSide);
                return true;
            }
            else
            {
                mySide = 0;
                otherSide = 0;
                return false;
            }
        }

        /// <summary>
        /// The min and max passed in are map lengths; the public caller has already converted them
        /// from world length.
        /// </summary>
        protected Vector2? getNearestFactionPositionWithForward(int mapPosX, int mapPosY
            , FactionFilter factionFilter, int min, int max, Vector2? forward)
        {
            // For a unit-length forward, the squared distance between unit vectors is 2 -
            // 2cos(angle), so 0.5 keeps tiles within about 41 degrees. With forward (1,0), a
            // direction of (0.8,0.6) scores 0.40 and is kept, while (0.6,0.8) scores 0.80 and is
            // skipped.
            float threshold = 0.5f;
            Vector2 dir = Vector2.zero;
            int minMapSpanRange = min;
            int maxMapSpanRange = max;
            // Returns the first matching tile in the order GetTileAround yields them, so "nearest"
            // depends on that order.
            foreach (Vector2 tile in mMarkMgr.GetTileAround(mapPosX, mapPosY, minMapSpanRange, maxMapSpanRange, false))
            {
                if (forward.HasValue)
                {
                    // The tile at the start position has a zero direction, and its normalized form
                    // is zero in Unity. A unit forward then scores 1, so that tile is skipped.
                    dir.x = tile.x - mapPosX;
                    dir.y = tile.y - mapPosY;
                    float sqrMagnitude = (dir.normalized - forward.Value).sqrMagnitude;
                    if (sqrMagnitude >= threshold)
                    {
                        continue;
                    }
                }
                if (mMarkMgr.IsMapTileFactionMatch((int)tile.x, (int)tile.y, factionFilter))
                {
                    return tile;
                }
            }
            return null;
        }

        public Vector2? GetNearestFactionPosition(Role role, FactionFilter factionFilter, int min, int max, Vector2? forward)
        {
            Vector2 mapPos = mMarkMgr.WorldPos2MapPosition(role.position);
            // Flooring the minimum and ceiling the maximum widen the search ring. For example,
            // mapped lengths of 2.4 and 5.2 become 2 and 6.
            int minMapSpanRange = Mathf.FloorToInt(mMarkMgr.WorldLength2MapLength(min));
            int maxMapSpanRange = Mathf.CeilToInt(mMarkMgr.WorldLength2MapLength(max));
            // Casting to int truncates the fractional map position to its tile index.
            Vector2? result = getNearestFactionPositionWithForward((int)mapPos.x, (int)mapPos.y, factionFilter, minMapSpanRange, maxMapSpanRange, forward);
            if (result.HasValue)
            {
                // Converted back to world space; null means no tile in range passed the filters.
                return mMarkMgr.MapPosition2WorldPosition(result.Value);
            }
            return null;
        }
    }
}
