/*
 * Edits a rectangular grid table in which each cell is either blocked or open, and groups the open
 * cells into numbered islands. Both cell arrays are flat and row-major, with index z * width + x,
 * and GetIndex, Getcoordinate, GetBlock, GetIslet, Brush and BuildIslet all share that layout.
 * Selecting a grid rebuilds the island ids and the colour palette, recreates jump markers through
 * MapJumpEditor, and loads the matching scene, creating one from config data if the database has
 * none. Left clicks paint or clear blocks in a square brush, and OnRender draws the grid outline,
 * island tints and brush preview with GL lines and quads. Each write opens m_dbAdapter, commits
 * and closes it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CyneTra;
using UT_Config;
using UT_Data;
using UT_MapEditor;
using System;
using UT_Database;
using UT_Table;
using UT_Utility;

namespace UT_MapEditor
{
    public class MapGridEditor : TableEditor<TGrid>
    {
        public int BlockEditIndex = -1;
        private TScene scene = null;
        /// <summary>
        /// Palette indexed by island id modulo its count, rebuilt in OnSelectData with black in
        /// slot 0 for cells that have no island.
        /// </summary>
        private List<Color> islandColorList = new List<Color>();
        /// <summary>
        /// Height added to the sampled ground height so lines and quads are drawn half a unit above
        /// the terrain.
        /// </summary>
        private float offset = 0.5f;
        /// <summary>
        /// Row-major flat index: with width 10, x 3 and z 2 give 2 * 10 + 3 = 23. A null grid gives
        /// 0, and x and z are not range-checked here, so callers that index arrays check the result
        /// against the array length.
        /// </summary>
        public static int GetIndex( TGrid mapGrid,int x,int z)
        {
            if (mapGrid != null)
                return z * mapGrid.width + x;
            else
                return 0;
        }

        /// <summary>
        /// Inverse of GetIndex: with width 10, index 23 gives z = 23 / 10 = 2 and x = 23 - 20 = 3.
        /// A null grid sets both outputs to -1.
        /// </summary>
        public static void Getcoordinate( TGrid mapGrid,int index,out int x,out int z)
        {
            if(mapGrid != null)
            {
                z = index / mapGrid.width;
                x = index - z * mapGrid.width;
            }
            else
            {
                x = z = -1;
            }
        }

        protected override void OnCreate()
        {
            base.OnCreate();

            // Looks a grid up by its first key, read as an int id; null keys give null.
            m_findData = (object[] keys) =>
            {
                if (keys == null)
                    return null;

                int id = (int)keys[0];
                return m_dataList.Find(mapGrid => mapGrid.id == id);
            };

            Table.Register();
        }

        /// <summary>
        /// Runs after the base class has updated the selection. With no grid selected it only tears
        /// down the scene and the jump markers.
        /// </summary>
        protected override void OnSelectData()
        {
            base.OnSelectData();
            if (m_editData == null)
            {
                if (scene != null)
                {
                    Scene.Destroy(scene.id);
                }
                Helper.DestroyGameObject(ref MapJumpEditor.root);
            }
            else
            {
                // The previous scene and marker root are removed before rebuilding, so objects
                // from the last grid do not linger, and scene is cleared so the lookup below
                // starts fresh.
                if (scene != null)
                {
                    Scene.Destroy(scene.id);
                    scene = null;
                }
                Helper.DestroyGameObject(ref MapJumpEditor.root);
                // Islands must be rebuilt before the jump loop, because GetIslet below reads the
                // new island ids.
                BuildIslet();
                //随机生成颜色
                islandColorList.Clear();
                // Slot 0 (no island) is black, and 256 random colours follow, giving 257 entries,
                // so each islet byte from 1 to 255 keeps its own colour through the modulo in
                // RenderGrid.
                islandColorList.Add(Color.black);
                for (int i = 0; i < 256; ++i)
                {
                    Color color = new Color(UnityEngine.Random.Range(0.1f, 0.9f), UnityEngine.Random.Range(0.1f, 0.9f), UnityEngine.Random.Range(0.1f, 0.9f));
                    islandColorList.Add(color);
                }

                // The root has to exist before CreateJumpPlace, which places the marker objects
                // under it.
                MapJumpEditor.root = Helper.CreateGameObject(Agent.scenes.gameObject, "JumpList");

                MapJumpEditor jumpEditor = TableEditor<TJump>.Instance as MapJumpEditor;
                foreach (TJump jump in jumpEditor.DataList)
                {
                    if (jump.map == m_editData.id)
                    {
                        // Only jumps of the selected grid are refreshed: their island ids are
                        // recomputed, and the start marker is created with the jump id first, so
                        // the id-less end marker attaches to that new 跳点 object.
                        jump.fromID = GetIslet(jump.xFrom, jump.zFrom);
                        jump.toID = GetIslet(jump.xTo, jump.zTo);
                        jumpEditor.CreateJumpPlace(jump.xFrom, jump.zFrom, jump.id);
                        jumpEditor.CreateJumpPlace(jump.xTo, jump.zTo);
                    }
                }

                if (m_dbAdapter.Open())
                {
                    List<TScene> tSceneList = Table.GetTables<TScene>(m_dbAdapter);
                    // A stored scene is matched by its grid id; if none exists, one is built from
                    // the config DScene with the same grid and committed.
                    scene = tSceneList.Find((target) => target.grid == m_editData.id);
                    if (scene == null)
                    {
                        DScene configSceneData = UT_Config.Data.GetData<DScene>((target) => (target as DScene).grid == m_editData.id);
                        if (configSceneData != null)
                        {
                            scene = Table.CreateTable<TScene>(m_dbAdapter);
                            scene.FromData(configSceneData);
                            if (m_dbAdapter.Open())
                            {
                                scene.Commit();
                                m_dbAdapter.Close();
                            }
                        }
                    }

                    if (scene != null)
                    {
                        // The scene loads asynchronously; when it is ready, the callback moves it
                        // to the origin and calls Map.Unapply.
                        Scene.CreateAsync(scene.id, delegate (Scene scene, object[] args)
                        {
                            scene.MoveTo(0, 0);
                            Map.Unapply();
                        });
                    }

                    m_dbAdapter.Close();
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// In create mode args are id, name, width and height, in that order. A duplicate id or an
        /// adapter that will not open returns false with nothing added. Outside create mode the
        /// base class handles the call.
        /// </summary>
        public override bool AddData(params object[] args)
        {
            if (m_isCreate)
            {
                int id = (int)args[0];
                
                if (GetData(id) == null && m_dbAdapter.Open() )
                {
                    TGrid table = Table.CreateTable<TGrid>(m_dbAdapter);
                    table.id = id;
                    table.name = args[1] as string;
                    table.width = (int)args[2];
                    table.height = (int)args[3];
                    // Both arrays get one byte per cell, zero meaning open and no island; for
                    // example, a 4 x 3 grid gets 12 bytes each.
                    int count = table.width * table.height;
                    table.blocks = new byte[count];
                    table.islets = new byte[count];
                    table.Commit();
                    m_dbAdapter.Close();
                    m_dataList.Add(table);
                    return true;
                }
                return false;
            }
            return base.AddData(args);
        }

        public override bool LoadData(TGrid table)
        {
            // In create mode loading is skipped and reported as successful.
            if (m_isCreate)
                return true;
            else
                return base.LoadData(table);
        }

        protected override void OnRender()
        {
            MapEditor.LineMaterial.SetPass(0);
            GL.Color(Color.white);
            // Draws the grid in a DisplayArea-sized square around the cursor cell; blocked cells
            // switch to red inside RenderGrid.
            RenderGrid(MapEditor.X, MapEditor.Z, UT_Tool.EditWindow.DisplayArea, UT_Tool.EditWindow.DisplayArea, Color.green);

            GL.Color(Color.red);
            // The preview covers SelectArea cells while the grid editor (SelectEditor 0) is
            // active, and a single cell otherwise. It is green when GridEditIndex is 1 and red
            // otherwise.
            int method = UT_Tool.EditWindow.SelectEditor == 0 ? UT_Tool.EditWindow.SelectArea : 1;
            Color color = UT_Tool.EditWindow.GridEditIndex == 1 ? Color.green : Color.red;
            RenderPane(MapEditor.X, MapEditor.Z, method, method, color);
        }

        protected override void OnLButtonDown()
        {
            base.OnLButtonDown();

            if (!UT_Tool.EditWindow.EditState)
                return;

            if (UT_Tool.EditWindow.SelectEditor != 0)
                return;

            // GridEditIndex 0 sets blocks and 1 clears them, matching the preview colour; 2 does
            // not paint.
            if (UT_Tool.EditWindow.GridEditIndex != 2)
            {
                Brush(MapEditor.X, MapEditor.Z, UT_Tool.EditWindow.GridEditIndex == 0);
            }
        }

        /// <summary>
        /// 渲染网格
        /// </summary>
        private void RenderGrid(int x,int z,int width,int height,Color color,bool force = false)
        {
            // GetBoundary gives the inclusive cell range of the window. Each cell draws its edges
            // as lines whose corners follow the ground height, and the sx/sz/ex/ez offsets place
            // the cell between i..i+1 and j..j+1.
            int xFrom, zFrom, xTo, zTo;
            GetBoundary(x, z, width, height,
                m_editData.width, m_editData.height, out xFrom, out xTo, out zFrom, out zTo);
            Color srcColor = color;
            float sx = 0.0f;
            float sz = 1.0f;
            float ex = 0.0f;
            float ez = 1.0f;
            for (int i = xFrom; i <= xTo; ++i)
            {
                for (int j = zFrom; j <= zTo; ++j)
                {
                    GL.Begin(GL.LINES);
                    bool isBlock = GetBlock(i, j);
                    // Blocked cells are drawn red unless force is set.
                    color = isBlock && !force ? Color.red : srcColor;
                    GL.Color(color);

                    // The bottom edge is skipped when the cell below is blocked, because that cell
                    // draws the shared edge red as its top edge. Because of this pairing, each
                    // shared edge is drawn once, and red takes precedence.
                    bool isVisable = j == zFrom ? false : GetBlock(i, j - 1);
                    if (!isVisable)
                    {
                        DrawLine(i + sx, UT_Utility.Helper.GetHeight("ground", i, j) + offset, j + ex, i + sz, UT_Utility.Helper.GetHeight("ground", i + 1, j) + offset, j + ex);
                    }
                    
                    // Open cells draw their right and top edges only in the last column or row of
                    // the window, since neighbours draw those edges as their left and bottom.
                    // Blocked cells always draw them.
                    if (i == xTo || isBlock)
                    {
                        this.DrawLine(i + sz, UT_Utility.Helper.GetHeight("ground", i + 1, j) + offset, j + ex, i + sz, UT_Utility.Helper.GetHeight("ground", i + 1, j + 1) + offset, j + ez);
                    }

                    if (j == zTo || isBlock)
                    {
                        this.DrawLine(i + sz, UT_Utility.Helper.GetHeight("ground", i + 1, j + 1) + offset, j + ez, i + sx, UT_Utility.Helper.GetHeight("ground", i, j + 1) + offset, j + ez);
                    }
                    
                    // Same rule as the bottom edge: a blocked left neighbour draws the shared edge
                    // as its right edge.
                    isVisable = i == xFrom ? false : GetBlock(i - 1, j);
                    if (!isVisable)
                    {
                        DrawLine(i + sx, UT_Utility.Helper.GetHeight("ground", i, j + 1) + offset, j + ez, i + sx, UT_Utility.Helper.GetHeight("ground", i, j) + offset, j + ex);
                    }
                    GL.End();

                    //绘制岛屿
                    if (!isBlock && UT_Tool.EditWindow.ShowIsland)
                    {
                        GL.Begin(GL.QUADS);
                        int index = GetIndex(m_editData, i, j);
                        // Islet 0 and open cells with no island read black; with 257 palette
                        // entries, every byte value keeps its own colour.
                        int islandID = m_editData.islets[index] % islandColorList.Count;
                        GL.Color(islandColorList[islandID]);
                        DrawPane(i, UT_Utility.Helper.GetHeight("ground", i, j) + offset, j, 0.9f, 0.9f);
                        GL.End();
                    }
                }
            }
        }

        /// <summary>
        /// Fills every cell of the window with a 0.9-sized quad of one colour, in a single GL.QUADS
        /// batch.
        /// </summary>
        private void RenderPane(int x,int z,int width,int height,Color color)
        {
            int xFrom, zFrom, xTo, zTo;
            GetBoundary(x, z, width, height,
                m_editData.width, m_editData.height, out xFrom, out xTo, out zFrom, out zTo);
            GL.Begin(GL.QUADS);
            GL.Color(color);
            for (int i = xFrom; i <= xTo; ++i)
            {
                for (int j = zFrom; j <= zTo; ++j)
                {
                    DrawPane(i, UT_Utility.Helper.GetHeight("ground", i, j) + offset, j, 0.9f, 0.9f);
                }
            }
            GL.End();
        }
        
        /// <summary>
        /// Writes 1 (blocked) or 0 (open) to every cell in a SelectArea square around (x, z).
        /// Island ids are not updated here; they stay as they were until BuildIslet runs again.
        /// </summary>
        private void Brush(int x,int z,bool isBrush)
        {
            int xFrom, zFrom, xTo, zTo;
            GetBoundary(x, z, UT_Tool.EditWindow.SelectArea, UT_Tool.EditWindow.SelectArea,
                m_editData.width, m_editData.height, out xFrom, out xTo, out zFrom, out zTo);

            for (int i = xFrom; i <= xTo; ++i)
            {
                for(int j = zFrom;j<= zTo;++j)
                {
                    int index = GetIndex(m_editData, i, j);
                    m_editData.blocks[index] = (byte)(isBrush ?  1 : 0);
                }
            }
        }

        /// <summary>
        /// 获取指定坐标网格状态
        /// </summary>
        public bool GetBlock(int x,int z)
        {
            // Only the value 1 counts as blocked. No grid, or an index outside the array, reads as
            // open.
            if (m_editData != null)
            {
                int index = GetIndex(m_editData, x, z);
                if (index >= 0 && index < m_editData.blocks.Length)
                    return m_editData.blocks[index] == 1;
                else
                    return false;
            }
            else
                return false;
        }

        public bool Save()
        {
            // Commits the whole selected grid; if the adapter does not open, nothing is written
            // and false is returned.
            if (m_dbAdapter.Open())
            {
                m_editData.Commit();
                m_dbAdapter.Close();
                return true;
            }
            return false;
        }

        public bool Import(int id)
        {
            // Copies the config DGrid with this id into the selected grid, block and islet arrays
            // included (islets come from config, not BuildIslet), then saves.
            DGrid olddata = UT_Config.Data.Find<DGrid>(id);
            olddata.Load();
            m_editData.FromData(olddata);
            m_editData.blocks = olddata.blocks;
            m_editData.islets = olddata.islets;
            return Save();
        }
        

        public byte GetIslet(int x,int z)
        {
            // No grid, or an index outside the array, gives 0, the same value as a cell with no
            // island.
            if (m_editData != null)
            {
                int index = GetIndex(m_editData, x, z);
                if (index >= 0 && index < m_editData.islets.Length)
                    return m_editData.islets[index];
                else
                    return 0;
            }
            else
                return 0;
        }

        /// <summary>
        /// 计算岛屿ID
        /// </summary>
        public void BuildIslet()
        {
            // Breadth-first flood fill. The islets are cleared, then cells are scanned in index
            // order, and each unlabelled open cell starts a fill that gives the current id to
            // every open cell reachable through the eight neighbours. Ids then advance by one per
            // island.
            byte offset = 1;
            // Eight neighbours by index offset. Offsets that wrap across row ends are skipped
            // below.
            int[] dirs = new int[8]{m_editData.width, -m_editData.width, 1, -1,
                m_editData.width - 1,m_editData.width + 1, -m_editData.width - 1, -m_editData.width + 1 };
            int v,v2;
            int length = m_editData.islets.Length;
            int dirsCount = dirs.Length;
            //清空岛屿数据
            Array.Clear(m_editData.islets, 0, length);
            Queue<int> queue = new Queue<int>();
            for (int i = 0;i< length;++i)
            {
                if (m_editData.islets[i]  == 0 && m_editData.blocks[i] == 0)
                {
                    queue.Enqueue(i);
                    // Cells are labelled when enqueued, not when dequeued, so each cell enters the
                    // queue once.
                    m_editData.islets[i] = offset;
                    while(queue.Count > 0)
                    {
                        v = queue.Dequeue();
                        for(int j = 0;j<dirsCount;++j)
                        {
                            v2 = v + dirs[j];
                            // The column check rejects neighbours reached by wrapping: with width
                            // 4, v = 3 (x 3) plus 1 gives 4 (x 0), a column difference of 3, so it
                            // is skipped.
                            if (v2 > 0 && v2 < length && Math.Abs(v2 % m_editData.width - v % m_editData.width) <= 1 && m_editData.islets[v2] == 0 && m_editData.blocks[v2] == 0)
                            {
                                queue.Enqueue(v2);
                                m_editData.islets[v2] = offset;
                                
                            }
                        }
                    }
                    // offset is a byte, so after island 255 the ids start again at 1.
                    offset++;
                    if (offset == 0)
                        offset = 1;
                }
            }
        } 
    }
}
