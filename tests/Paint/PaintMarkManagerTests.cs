/*
 * Runs PaintMarkManager in process through a PaintManagerModule subclass that loads it and lays
 * out a 20×10 map at the origin, one world unit per tile. Player fakes a Role that carries only a
 * faction. The tests check which tiles a brush marks, the painted fraction returned, ownership on
 * repaint, per-faction counts, the ground factor and the tile search used by robots.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Target.App.Game.Managers;
using Assets.Target.App.Game.Modules;
using CyneTra;
using com.chameleon.moba.entitys;
using UnityEngine;
using Xunit;

namespace Tests.Paint
{
    /// <summary>The paint map as PaintManagerModule drives it, on a 20×10 map with the level-2 brush (3×3 tiles).</summary>
    public class PaintMarkManagerTests
    {
        /// <summary>
        /// Red and Blue are the faction bytes that GetFactionOnWorldPos returns; 0 means unpainted.
        /// </summary>
        const byte Brush = 1, Level = 2, Red = 1, Blue = 2;

        class PaintModule : PaintManagerModule
        {
            public PaintMarkManager Marks { get { return mMarkMgr; } }
            /// <summary>
            /// Load runs before InitMap. The map spans (0,0) to (20,10), giving 200 tiles.
            /// </summary>
            public PaintModule() { mMarkMgr.Load(); mMarkMgr.InitMap(Vector2.zero, new Vector2(20, 10)); }
        }

        class Player : Role
        {
            public Player(Faction faction) { m_property = new Property { mmo_user = new MMO_User() }; m_property.mmo_user.setFaction(faction); }
        }

        static PaintMarkManager Map() { return new PaintModule().Marks; }

        [Fact]
        public void PaintingMarksTheBrushTilesForTheFactionAndReturnsTheAmount()
        {
            var map = Map();
            // World (5.5,5.5) is tile (5,5). The 3×3 brush covers x and y 4 to 6, all nine tiles
            // are new, and the result is 1.
            Assert.Equal(1f, map.PaintOnWorldPos(5.5f, 5.5f, Brush, Level, Red));
            for (int x = 3; x <= 7; x++)
                for (int y = 3; y <= 7; y++)
                    Assert.Equal(x >= 4 && x <= 6 && y >= 4 && y <= 6 ? Red : 0, map.GetFactionOnWorldPos(x + 0.9f, y + 0.1f));
            // The same tiles painted again give 0, since nothing changes.
            Assert.Equal(0f, map.PaintOnWorldPos(5.2f, 5.8f, Brush, Level, Red));
            // Moving one tile right only adds column 7: 3 of 9 tiles, so 1/3.
            Assert.Equal(3f / 9, map.PaintOnWorldPos(6.5f, 5.5f, Brush, Level, Red), 5);
            // at the corner only the 4 tiles inside the map are marked
            Assert.Equal(4f / 9, map.PaintOnWorldPos(0.5f, 0.5f, Brush, Level, Red), 5);
            // A negative x lies off the map and reads as 0.
            Assert.Equal(0, map.GetFactionOnWorldPos(-0.5f, 0.5f));
        }

        [Fact]
        public void RepaintingAnotherFactionsTilesChangesTheirOwner()
        {
            var map = Map();
            map.PaintOnWorldPos(5.5f, 5.5f, Brush, Level, Red);
            // Blue at (6,5) covers x 5 to 7. All nine of its tiles change owner or get painted, so
            // the result is 1. Red keeps only column 4.
            Assert.Equal(1f, map.PaintOnWorldPos(6.5f, 5.5f, Brush, Level, Blue));
            Assert.Equal(Blue, map.GetFactionOnWorldPos(5.5f, 4.5f));
            Assert.Equal(Blue, map.GetFactionOnWorldPos(7.5f, 6.5f));
            Assert.Equal(Red, map.GetFactionOnWorldPos(4.5f, 6.5f));
        }

        [Fact]
        public void PaintResultCountsTheTilesOfEachFaction()
        {
            var map = Map();
            // Before any paint the result dictionary has no entries.
            Assert.Empty(map.GetPaintResult());
            map.PaintOnWorldPos(5.5f, 5.5f, Brush, Level, Red);
            map.PaintOnWorldPos(6.5f, 5.5f, Brush, Level, Blue);
            map.PaintOnWorldPos(15.5f, 2.5f, Brush, Level, Blue);
            Dictionary<byte, float> result = map.GetPaintResult();
            // Red keeps column 4 (3 tiles). Blue has 9 at (6,5) plus 9 at (15,2), whose 14 to 16
            // by 1 to 3 square is fully inside the map: 18.
            Assert.Equal(3f, result[Red]);
            Assert.Equal(18f, result[Blue]);
            Assert.Equal(200, map.TotalTileCount);
        }

        [Fact]
        public void FactionFactorOnGroundIsOwnNeutralOrEnemy()
        {
            var module = new PaintModule();
            var role = new Player(Faction.Red);   // stands at world (0,0): tile (0,0)
            // Unpainted ground gives 0, an enemy colour -1 and the role's own colour 1.
            Assert.Equal(0, module.CalcRoleFactionFactorOnGround(role));
            module.Paint(new Vector2(0.5f, 0.5f), Faction.Blue, Level);
            Assert.Equal(-1, module.CalcRoleFactionFactorOnGround(role));
            module.Paint(new Vector2(0.5f, 0.5f), Faction.Red, Level);
            Assert.Equal(1, module.CalcRoleFactionFactorOnGround(role));
        }

        [Fact]
        public void RobotsFindTilesOfAFactionAroundThem()
        {
            var map = Map();
            map.PaintOnWorldPos(10.5f, 5.5f, Brush, Level, Blue);
            Vector2 at = map.WorldPos2MapPosition(new Vector2(7.9f, 5.2f));
            // World (7.9,5.2) maps down to tile (7,5).
            Assert.Equal(new Vector2(7, 5), at);
            var tiles = map.GetTileAround((int)at.x, (int)at.y, 0, 2, true).Cast<Vector2>().ToList();
            // every tile of the 5×5 square, +2 included, nearest rows and columns first
            Assert.Equal(25, tiles.Distinct().Count());
            Assert.Contains(new Vector2(9, 7), tiles);
            Assert.Equal(new Vector2(7, 5), tiles[0]);
            FactionFilter blue = f => f == Blue;
            Vector2 found = tiles.First(t => map.IsMapTileFactionMatch((int)t.x, (int)t.y, blue));
            // Blue covers x 9 to 11, so the first blue tile in search order is (9,5).
            Assert.Equal(new Vector2(9, 5), found);
            // Tile (9,5) maps back to its centre, +0.5 on each axis.
            Assert.Equal(new Vector2(9.5f, 5.5f), map.MapPosition2WorldPosition(found));
            // x = 20 is past the last column (19), so even an accept-all filter gives false.
            Assert.False(map.IsMapTileFactionMatch(20, 5, f => true));
            // tiles off the map are left out
            Assert.Equal(9, map.GetTileAround(0, 0, 0, 2, true).Cast<Vector2>().Distinct().Count());
        }
    }
}
