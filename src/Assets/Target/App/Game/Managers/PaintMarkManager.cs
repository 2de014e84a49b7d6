using Assets.Target.App.Game.Modules;
using Assets.Target.App.Game.Utils;
using com.chameleon.moba.entitys;
using CyneTra;
using Es.InkPainter;
using System;
using System.Collections;
using System.Collections.Generic;
using UT_Utility;
using UnityEngine;

namespace Assets.Target.App.Game.Managers
{
    /// <summary>
    /// Owner of a painted tile; one instance per faction is shared by all its tiles.
    /// </summary>
    public class FactionMark
    {
        public FactionMark(byte faction)
        {
            Faction = faction;
        }

        public byte Faction { get; protected set; }
    };

    /// <summary>
    /// Tile map of the battle grid (one tile per world unit): which faction owns each tile, the ink
    /// painted over it, and the tile queries built on them.
    /// </summary>
    public class PaintMarkManager
    {
        //painted amount, counted in whole brushes, times this gives c2s_AddPower's GroundModify
        public static readonly float BrushCountScale = 10;

        public static readonly float TILE_SIZE = 1;

        //paint rays start this high above the ground and reach twice as far down
        protected static readonly float PAINT_RAY_HEIGHT = 1000;

        protected PaintBrushManager mBrushMgr = new PaintBrushManager();
        protected PaintFactionColorManager mColorMgr = new PaintFactionColorManager();
        protected Dictionary<byte, FactionMark> mFactionMarks = new Dictionary<byte, FactionMark>();
        protected MarkMap<FactionMark> mMarkMap;
        protected Vector2 mOrigin;
        protected Vector2 mSize;

        public event Action<Vector2, Brush> OnPaintEvent;

        public bool IsMapped { get; protected set; }

        public int TotalTileCount { get; protected set; }

        public bool Load()
        {
            // Colours load even when the brushes fail.
            return mBrushMgr.Load() & mColorMgr.Load();
        }

        public void InitMap(Vector2 origin, Vector2 size)
        {
            mOrigin = origin;
            mSize = size;
            mMarkMap = new MarkMap<FactionMark>(Mathf.CeilToInt(size.x / TILE_SIZE), Mathf.CeilToInt(size.y / TILE_SIZE));
            TotalTileCount = mMarkMap.Count;
            IsMapped = true;
            PaintController.Singleton.Init(Helper.ground, Vector3.down, PAINT_RAY_HEIGHT * 2);
        }

        public void Clear()
        {
            PaintController.Singleton.Clear();
            mBrushMgr.Clear();
            mColorMgr.Clear();
            mFactionMarks.Clear();
            mMarkMap = null;
            IsMapped = false;
            TotalTileCount = 0;
        }

        public float GetBrushCollidarRadius(byte brushId, byte brushLevel)
        {
            return mBrushMgr.getBaseBursh(brushId, brushLevel).CollidarRadius;
        }

        /// <summary>
        /// Marks the brush's tiles around the world point for the faction and inks them. Returns the
        /// tiles that changed owner counted in whole brushes: a stamp on fresh ground gives 1.
        /// </summary>
        public float PaintOnWorldPos(float x, float y, byte brushId, byte brushLevel, byte faction)
        {
            TiledBrush brush = mBrushMgr.GetBrushWithColor(brushId, brushLevel, faction, mColorMgr.GetFactionColor(faction));
            Vector2 mapPos = WorldPos2MapPosition(new Vector2(x, y));
            FactionMark mark;
            if (!mFactionMarks.TryGetValue(faction, out mark))
            {
                mark = new FactionMark(faction);
                mFactionMarks[faction] = mark;
            }

            int changed = 0;
            foreach (TVector2<sbyte> tile in brush.AllTiles)
            {
                int tileX = (int)mapPos.x + tile.x;
                int tileY = (int)mapPos.y + tile.y;
                if (isInMap(tileX, tileY) && getTileFaction(tileX, tileY) != faction)
                {
                    mMarkMap.TrySetMark(tileX, tileY, ref mark);
                    ++changed;
                }
            }

            PaintController.Singleton.Paint(brush, new Vector3(x, PAINT_RAY_HEIGHT, y));
            if (OnPaintEvent != null)
            {
                OnPaintEvent(new Vector2((x - mOrigin.x) / mSize.x, (y - mOrigin.y) / mSize.y), brush);
            }
            return (float)changed / brush.AllTiles.Count;
        }

        /// <summary>
        /// Stamps the brush on a grid one brush wide over the circle and sums the amounts.
        /// </summary>
        public float PaintCircle(Vector2 centerWorldPos, float r, byte brushId, byte brushLevel, Faction faction)
        {
            float step = mBrushMgr.getBaseBursh(brushId, brushLevel).TileSize * TILE_SIZE;
            int n = Mathf.FloorToInt(r / step);
            float amount = 0;
            for (int iy = -n; iy <= n; ++iy)
            {
                for (int ix = -n; ix <= n; ++ix)
                {
                    if ((ix * ix + iy * iy) * step * step <= r * r)
                    {
                        amount += PaintOnWorldPos(centerWorldPos.x + ix * step, centerWorldPos.y + iy * step, brushId, brushLevel, (byte)faction);
                    }
                }
            }
            return amount;
        }

        public Color GetFactionColor(byte faction)
        {
            return mColorMgr.GetFactionColor(faction);
        }

        public Color GetEffectColor(byte faction)
        {
            return mColorMgr.GetEffectColor(faction);
        }

        /// <summary>
        /// 0 for unpainted ground and outside the map.
        /// </summary>
        public byte GetFactionOnWorldPos(float x, float y)
        {
            Vector2 mapPos = WorldPos2MapPosition(new Vector2(x, y));
            return getTileFaction((int)mapPos.x, (int)mapPos.y);
        }

        /// <summary>
        /// Painted tile count per faction.
        /// </summary>
        public Dictionary<byte, float> GetPaintResult()
        {
            Dictionary<byte, float> result = new Dictionary<byte, float>();
            for (int y = 0; y < mMarkMap.Height; ++y)
            {
                for (int x = 0; x < mMarkMap.Width; ++x)
                {
                    byte faction = getTileFaction(x, y);
                    if (faction != 0)
                    {
                        float count;
                        result.TryGetValue(faction, out count);
                        result[faction] = count + 1;
                    }
                }
            }
            return result;
        }

        public float WorldLength2MapLength(float length)
        {
            return length / TILE_SIZE;
        }

        public Vector2 WorldPos2MapPosition(Vector2 worldPos)
        {
            return new Vector2(Mathf.Floor((worldPos.x - mOrigin.x) / TILE_SIZE), Mathf.Floor((worldPos.y - mOrigin.y) / TILE_SIZE));
        }

        /// <summary>
        /// Gives the centre of the tile.
        /// </summary>
        public Vector2 MapPosition2WorldPosition(Vector2 mapPos)
        {
            return new Vector2(mOrigin.x + (mapPos.x + 0.5f) * TILE_SIZE, mOrigin.y + (mapPos.y + 0.5f) * TILE_SIZE);
        }

        /// <summary>
        /// Tiles of the map around (mapX, mapY) in TileHelper's order; blocked tiles are left out
        /// unless ignoreAStarState.
        /// </summary>
        public IEnumerable GetTileAround(int mapX, int mapY, int minRange, int maxRange, bool ignoreAStarState)
        {
            foreach (Vector2 offset in TileHelper.CreateTileAroundOffsetEnumrator(minRange, maxRange))
            {
                Vector2 tile = new Vector2(mapX + offset.x, mapY + offset.y);
                if (!isInMap((int)tile.x, (int)tile.y))
                {
                    continue;
                }
                Vector2 worldPos = MapPosition2WorldPosition(tile);
                if (!ignoreAStarState && Map.current.IsBlock(worldPos.x, worldPos.y))
                {
                    continue;
                }
                yield return tile;
            }
        }

        public bool IsMapTileFactionMatch(int x, int y, FactionFilter filter)
        {
            return isInMap(x, y) && filter(getTileFaction(x, y));
        }

        /// <summary>
        /// GL outline of every tile, in its faction's colour, white when unpainted.
        /// </summary>
        public void DrawDebug()
        {
            GL.Begin(GL.LINES);
            for (int y = 0; y < mMarkMap.Height; ++y)
            {
                for (int x = 0; x < mMarkMap.Width; ++x)
                {
                    byte faction = getTileFaction(x, y);
                    GL.Color(faction == 0 ? Color.white : mColorMgr.GetFactionColor(faction));
                    float x0 = mOrigin.x + x * TILE_SIZE, z0 = mOrigin.y + y * TILE_SIZE;
                    float x1 = x0 + TILE_SIZE, z1 = z0 + TILE_SIZE;
                    float h = Helper.GetHeight(Helper.ground, x0 + TILE_SIZE * 0.5f, z0 + TILE_SIZE * 0.5f) + 0.1f;
                    GL.Vertex3(x0, h, z0); GL.Vertex3(x1, h, z0);
                    GL.Vertex3(x1, h, z0); GL.Vertex3(x1, h, z1);
                    GL.Vertex3(x1, h, z1); GL.Vertex3(x0, h, z1);
                    GL.Vertex3(x0, h, z1); GL.Vertex3(x0, h, z0);
                }
            }
            GL.End();
        }

        protected bool isInMap(int x, int y)
        {
            return x >= 0 && x < mMarkMap.Width && y >= 0 && y < mMarkMap.Height;
        }

        protected byte getTileFaction(int x, int y)
        {
            FactionMark mark = null;
            return isInMap(x, y) && mMarkMap.TryGetMark(x, y, ref mark) ? mark.Faction : (byte)0;
        }
    };
}//end of namespace
