/*
 * Builds and caches painting brushes whose size is measured in tiles. A TiledBrushDescriptor holds
 * the texture names, the shared textures and the base scale of one kind of brush.
 * PaintBrushManager registers one descriptor in its constructor, and Load asks that descriptor for
 * one TiledBrush per level from TileSizeMin to TileSizeMax. Callers then fetch a cached base brush
 * by id and level, or call GetBrushWithColor for a per-faction copy that carries its own colour.
 * Load must run before any lookup, and Clear drops brushes and descriptors together.
 */
using Es.InkPainter;
using System.Collections.Generic;
using Assets.Target.App.Game.Utils;
using System;
using CyneTra;
using UT_Utility;
using UnityEngine;

namespace Assets.Target.App.Game.Managers
{
    /// <summary>
    /// Represents a brush descriptor that specify a brush.
    /// </summary>
    public class TiledBrushDescriptor
    {
        /// <summary>
        /// Set once the brush textures have been fetched, so every level built from this descriptor
        /// shares the same Texture2D objects instead of loading the bundle again.
        /// </summary>
        protected bool mLoaded = false;

        public TiledBrushDescriptor(byte id)
        {
            ID = id;
        }

        public byte ID { get; protected set; }

        public string ContentTextureName { get; set; }

        public string NormalTextureName { get; set; }

        public string HeightTextureName { get; set; }

        public float Scale { get; set; }

        public float Radius { get; set; }

        public float NormalBlendFactor { get; set; }

        public float HeightBlendFactor { get; set; }

        public Texture2D ContentTexture { get; protected set; }

        public Texture2D NormalTexture { get; protected set; }

        public Texture2D HeightTexture { get; protected set; }

        public Brush.ColorBlendType ColorBlending { get; set; }

        public Brush.NormalBlendType NormalBlending { get; set; }

        public Brush.HeightBlendType HeightBlending { get; set; }

        public byte TileSizeMin { get; set; }

        public byte TileSizeMax { get; set; }

        /// <summary>
        /// Loads the content and normal textures on the first call only, then wraps them in a brush
        /// whose tile size is level; each call returns a new TiledBrush.
        /// </summary>
        public TiledBrush CreateBrushWithLevel(byte level)
        {
            if (!mLoaded)
            {
                ContentTexture = AssetLoader.LoadAsset<Texture2D>(ManifestType.scene, "texture/brush.assetbundle", ContentTextureName);
                NormalTexture = AssetLoader.LoadAsset<Texture2D>(ManifestType.scene, "texture/brush.assetbundle", NormalTextureName);

                mLoaded = true;
            }

            TiledBrush brush = new TiledBrush(this, level);

            return brush;
        }
    };

    /// <summary>
    /// Represents brush with tiled based.
    /// </summary>
    public class TiledBrush : Brush
    {
        protected TiledBrushDescriptor mDescriptor;

        /// <summary>
        /// tileSize becomes TileSize; scale and radius are first passed from the descriptor to the
        /// base Brush and then overwritten below as multiples of the tile size.
        /// </summary>
        public TiledBrush(TiledBrushDescriptor desc, byte tileSize)
            : base(desc.ContentTexture, desc.Scale, desc.Radius, Color.white, desc.NormalTexture, desc.NormalBlendFactor, desc.HeightTexture, desc.HeightBlendFactor,
                desc.ColorBlending, desc.NormalBlending, desc.HeightBlending)
        {
            mDescriptor = desc;

            ID = desc.ID;
            TileSize = tileSize;

            // The centre block is one tile smaller than the brush but never below one, e.g.
            // tileSize 4 gives 3 and tileSize 1 gives 1.
            CenterTileSize = (byte)Math.Max(1, TileSize - 1);
            CenterSurrounds = TileMath.GetTileSurroundList(CenterTileSize);
            AllTiles = TileMath.GetTileSurroundList(TileSize);
            // Surrounds is derived from the full tile list and the centre list by
            // TileMath.TileSlice, so both lists must be built before this line.
            Surrounds = TileMath.TileSlice(AllTiles, CenterSurrounds);

            // With the manager's descriptor (Scale 0.021, Radius 0.36), tile size 4 gives Scale
            // 0.084 and Radius 1.44.
            Scale = mDescriptor.Scale * TileSize;
            Radius = mDescriptor.Radius * TileSize;

            //center tile size radius  
            CollidarRadius = CenterTileSize * 0.5f + 0.5f;
        }

        /// <summary>
        /// Copies a brush by rebuilding it from the same descriptor and tile size, so the copy gets
        /// its own tile lists and starts with the white colour the main constructor passes;
        /// GetBrushWithColor relies on this to give each faction a separate colour.
        /// </summary>
        public TiledBrush(TiledBrush brush) :
            this(brush.mDescriptor, brush.TileSize)
        {
            mDescriptor = brush.mDescriptor;
            TileSize = brush.TileSize;
        }

        public byte ID { get; protected set; }

        public byte TileSize { get; protected set; }

        public byte CenterTileSize { get; protected set; }

        public float CollidarRadius { get; protected set; }

        /// <summary>
        /// relative position
        /// </summary>
        public List<TVector2<sbyte>> AllTiles { get; set; }

        /// <summary>
        /// 对于(0,0)
        /// </summary>
        public List<TVector2<sbyte>> Surrounds { get; set; }

        /// <summary>
        /// List contains all tile's surround based center tile(0,0)
        /// </summary>
        public List<TVector2<sbyte>> CenterSurrounds { get; set; }

        /// <summary>
        /// Both bounds are inclusive and come from the descriptor, e.g. 2 to 10 for the manager's
        /// brush.
        /// </summary>
        protected bool isBrushLevelInRange(byte brushLevel)
        {
            return brushLevel >= GetMinBrushLevel() && brushLevel <= GetMaxBrushLevel();
        }

        /// <summary>
        /// UnityEngine.Random.Range with int arguments excludes its upper bound, so the offset is 0
        /// to range-1, and a result outside the descriptor's range falls back to the base. Example:
        /// base 8 and range 4 picks 8 to 11, and a pick of 11 returns 8.
        /// </summary>
        public byte GetRandomBrushLevel(byte brushLevelBase, byte range)
        {
            byte level = (byte)(UnityEngine.Random.Range(0, range) + brushLevelBase);
            if (isBrushLevelInRange(level))
            {
                return level;
            }
            else
            {
                return brushLevelBase;
            }
        }

        public byte GetMinBrushLevel()
        {
            return mDescriptor.TileSizeMin;
        }

        /// <summary>
        /// Tries TileSize+maxRange first and steps down, returning the largest level still in
        /// range. With TileSize 9, maxRange 2 and a maximum of 10, 11 fails and 10 is returned. If
        /// no level fits, or maxRange is negative, the current TileSize is returned.
        /// </summary>
        public byte GetLargerBrushLevel(int maxRange)
        {
            for (var i = maxRange; i >= 0; --i)
            {
                byte level = (byte)(TileSize + i);
                if (isBrushLevelInRange(level))
                {
                    return level;
                }
            }

            return TileSize;
        }

        public byte GetMaxBrushLevel()
        {
            return mDescriptor.TileSizeMax;
        }
    };

    public class PaintBrushManager
    {
        //max and min brush level of brush
        public static readonly byte BRUSH_LEVEL_MIN = 2;
        /// <summary>
        /// Levels are tile sizes; the constructor copies these bounds into its descriptor, so Load
        /// builds nine brushes, levels 2 through 10.
        /// </summary>
        public static readonly byte BRUSH_LEVEL_MAX = 10;

        //when character's level get higher level to 4, the brush level should increase by 1
        public static readonly byte BRUSH_AUTO_INCREASE_LEVEL = 4;

        //brushId to brushLevelList mapping
        protected Dictionary<byte, Dictionary<byte, TiledBrush>> mBrushCache = new Dictionary<byte, Dictionary<byte, TiledBrush>>();

        //brush descriptor used to create brush with brush 
        protected Dictionary<byte, TiledBrushDescriptor> mBrushDiscriptors = new Dictionary<byte, TiledBrushDescriptor>();

        //store color brush which used by all characters of same faction
        //[brush] => [faction => brush]
        protected Dictionary<TiledBrush, Dictionary<byte, TiledBrush>> mColoredTiledBrushCache = new Dictionary<TiledBrush, Dictionary<byte, TiledBrush>>();

        /// <summary>
        /// Registers the single descriptor with id 1; the textures are only named here and are
        /// loaded when Load builds the first level.
        /// </summary>
        public PaintBrushManager()
        {
            TiledBrushDescriptor desc = new TiledBrushDescriptor(1);
            desc.ContentTextureName = "Brush_2";
            desc.NormalTextureName = "BrushNormal_2";

            float scaleFactor = 1.5f;

            desc.Scale = 0.014f * scaleFactor;
            desc.Radius = 0.24f * scaleFactor;

            desc.NormalBlendFactor = 1.0f;
            desc.ColorBlending = Brush.ColorBlendType.UseColor;
            desc.NormalBlending = Brush.NormalBlendType.UseBrush;

            desc.TileSizeMin = BRUSH_LEVEL_MIN;
            desc.TileSizeMax = BRUSH_LEVEL_MAX;

            mBrushDiscriptors[desc.ID] = desc;
        }

        /// <summary>
        /// Replaces any earlier cache for each descriptor id, building one brush for every level in
        /// the descriptor's inclusive range.
        /// </summary>
        protected bool onLoad()
        {
            foreach (var item in mBrushDiscriptors)
            {
                var desc = item.Value;
                var brushCache = new Dictionary<byte, TiledBrush>();
                mBrushCache[item.Key] = brushCache;

                for (byte i = desc.TileSizeMin; i <= desc.TileSizeMax; ++i)
                {
                    TiledBrush brush = desc.CreateBrushWithLevel(i);
                    brushCache[i] = brush;
                }
            }

            return true;
        }

        public bool Load()
        {
            return onLoad();
        }

        protected void cleanBrush(TiledBrush brush)
        {
        }

        /// <summary>
        /// Descriptors are removed as well as brushes, so a later Load on this instance finds
        /// nothing to build.
        /// </summary>
        public void Clear()
        {
            foreach (var item in mBrushCache)
            {
                foreach (var item2 in item.Value)
                {
                    cleanBrush(item2.Value);
                }
            }

            foreach (var item in mColoredTiledBrushCache)
            {
                foreach (var item2 in item.Value)
                {
                    cleanBrush(item2.Value);
                }
            }

            mBrushCache.Clear();
            mBrushDiscriptors.Clear();
            mColoredTiledBrushCache.Clear();
        }

        /// <summary>
        /// Returns null and logs an error when the id or the level is missing, which includes every
        /// call made before Load.
        /// </summary>
        public TiledBrush getBaseBursh(byte brushId, byte brushLevel)
        {
            Dictionary<byte, TiledBrush> levelList = null;
            if (mBrushCache.TryGetValue(brushId, out levelList))
            {
                TiledBrush brush = null;
                if (levelList.TryGetValue(brushLevel, out brush))
                {
                    return brush;
                }
                else
                {
                    Debugger.LogError("Brush level not exist:[{0}.{1}]", brushId, brushLevel);
                }
            }
            else
            {
                Debugger.LogError("Brush id not exist:[{0}]", brushId);
            }

            return null;
        }

        /// <summary>
        /// Returns null if the base lookup fails. The first request for a given base brush and
        /// faction copies the base brush and sets color on the copy. Later requests for that pair
        /// return the same copy and ignore the color argument, so a faction's colour for each base
        /// brush is fixed at its first use.
        /// </summary>
        public TiledBrush GetBrushWithColor(byte brushId, byte brushLevel, byte faction, Color color)
        {
            TiledBrush brushWithColor = null;
            TiledBrush baseBrush = getBaseBursh(brushId, brushLevel);
            if (baseBrush == null) { return null; }

            Dictionary<byte, TiledBrush> results = null;
            if (!mColoredTiledBrushCache.TryGetValue(baseBrush, out results))
            {
                results = new Dictionary<byte, TiledBrush>();
                mColoredTiledBrushCache[baseBrush] = results;
            }

            if (!results.TryGetValue(faction, out brushWithColor))
            {
                brushWithColor = new TiledBrush(baseBrush);

                results[faction] = brushWithColor;
                brushWithColor.Color = color;
            }

            return brushWithColor;
        }
    };
}//end of namespace
