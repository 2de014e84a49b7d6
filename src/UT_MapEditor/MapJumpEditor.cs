/*
 * Edits jump records that link a start cell to an end cell on the grid currently selected in
 * MapGridEditor. Placing a jump takes two left clicks. The first creates a green start marker
 * under a new 跳点{id} object and stores the cell; the second adds a red end marker and commits the
 * record through AddData. A right click cancels a pending first click, and in delete mode a click
 * on either end of a jump removes its marker object and record. m_isCompleted holds this two-click
 * state, shared by the click handlers, Brush and OnRender; OnRender draws the selected grid's
 * jumps in yellow and a pending jump in red to the cursor.
 */
using UnityEngine;
using CyneTra;
using UT_Config;
using UT_Data;
using UT_Database;
using UT_Table;
using UT_Utility;

namespace UT_MapEditor
{
    public class MapJumpEditor : TableEditor<TJump>
    {
        /// <summary>
        /// Parent of all jump marker objects; MapGridEditor destroys and recreates it whenever a
        /// grid is selected.
        /// </summary>
        public static GameObject root = null;

        /// <summary>
        /// The 跳点 object created last. End markers created without an id are placed under it, so
        /// they attach to the most recent start.
        /// </summary>
        private GameObject m_goJump = null;
        /// <summary>
        /// True when no jump is half placed.
        /// </summary>
        private bool m_isCompleted = true;
        /// <summary>
        /// Start cell stored by the first click of a pending jump.
        /// </summary>
        private int m_lastX;
        private int m_lastZ;
        /// <summary>
        /// Id reserved by the first click, used for the marker name and the record.
        /// </summary>
        private int m_jumpID;

        protected override void OnCreate()
        {
            base.OnCreate();
            m_findData = (object[] keys) =>
            {
                if (keys == null)
                    return null;

                int id = (int)keys[0];
                return m_dataList.Find(jumpPoint => jumpPoint.id == id);
            };
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override bool AddData(params object[] args)
        {
            if (m_isCreate)
            {
                // Args are id, map, name, xFrom, zFrom, xTo and zTo. Adding fails if map is not
                // the selected grid, the id already exists, or the adapter does not open. fromID
                // and toID come from the current island ids.
                TGrid grid = TableEditor<TGrid>.Instance.EditData;
                int id = (int)args[0];
                int map = (int)args[1];
                if (grid.id == map && GetData(id) == null && m_dbAdapter.Open())
                {
                    TJump table = Table.CreateTable<TJump>(m_dbAdapter);
                    table.id = id;
                    table.map = map;
                    table.name = args[2] as string;
                    table.xFrom = (int)args[3];
                    table.zFrom = (int)args[4];
                    table.xTo = (int)args[5];
                    table.zTo = (int)args[6];

                    MapGridEditor mapGridEditor = TableEditor<TGrid>.Instance as MapGridEditor;
                    table.fromID = mapGridEditor.GetIslet(table.xFrom, table.zFrom);
                    table.toID = mapGridEditor.GetIslet(table.xTo, table.zTo);
                    table.Commit();
                    m_dbAdapter.Close();
                    m_dataList.Add(table);
                    return true;
                }
                return false;
            }
            return base.AddData(args);
        }

        public override bool LoadData(TJump table)
        {
            if (m_isCreate)
                return true;
            else
                return base.LoadData(table);
        }

        protected override void OnLButtonClick()
        {
            base.OnLButtonClick();

            // Clicking outside edit state, outside the jump editor (SelectEditor 1) or with
            // JumpEditIndex 2 resets the state to completed.
            if (!UT_Tool.EditWindow.EditState)
            {
                m_isCompleted = true;
                return;
            }

            if (UT_Tool.EditWindow.SelectEditor != 1)
            {
                m_isCompleted = true;
                return;
            }
            if (UT_Tool.EditWindow.JumpEditIndex == 2)
            {
                m_isCompleted = true;
                return;
            }
            // The flip comes before Brush reads the state. A first click turns true into false, so
            // Brush reserves a new id for a start marker; the second turns false into true, so
            // Brush creates an end marker.
            m_isCompleted = !m_isCompleted;

            if (UT_Tool.EditWindow.JumpEditIndex == 0)
            {
                if (Brush(MapEditor.X, MapEditor.Z))
                {
                    if (m_isCompleted)
                    {
                        TGrid grid = TableEditor<TGrid>.Instance.EditData;
                        // The record runs from the stored first cell to the cursor cell.
                        AddData(m_jumpID, grid.id, string.Format("跳点{0}", m_jumpID),
                            m_lastX, m_lastZ, MapEditor.X, MapEditor.Z);
                    }
                    else
                    {
                        m_lastX = MapEditor.X;
                        m_lastZ = MapEditor.Z;
                    }
                }
                else
                {
                    // If the marker could not be placed, the flip is undone, leaving the state as
                    // it was before the click.
                    m_isCompleted = !m_isCompleted;
                }
            }
            else
            {
                // Delete mode removes the first jump of the selected grid whose start or end is
                // the cursor cell, taking both marker spheres with the 跳点 object.
                TGrid grid = TableEditor<TGrid>.Instance.EditData;
                m_isCompleted = true;
                foreach (TJump jump in m_dataList)
                {
                    if (grid.id == jump.map)
                    {
                        if ((jump.xFrom == MapEditor.X && jump.zFrom == MapEditor.Z)
                            || (jump.xTo == MapEditor.X && jump.zTo == MapEditor.Z))
                        {
                            GameObject go = Helper.FindGameObjectByPath(root, string.Format("跳点{0}", jump.id));
                            Helper.DestroyGameObject(ref go);
                            DeleteData(jump);
                            break;
                        }
                    }
                }
            }
        }

        protected override void OnRButtonClick()
        {
            base.OnRButtonClick();

            // Only a half-placed jump is cancelled, by destroying the start object with the
            // reserved id.
            if (!m_isCompleted)
            {
                GameObject go = Helper.FindGameObjectByPath(root, string.Format("跳点{0}", m_jumpID));
                Helper.DestroyGameObject(ref go);
                m_isCompleted = true;
            }
        }

        /// <summary>
        /// One more than the largest stored id, or 1 for an empty list; for example, ids 2 and 7
        /// give 8.
        /// </summary>
        private int GetID()
        {
            int maxId = 0;
            foreach (TJump jump in m_dataList)
            {
                if(jump.id > maxId)
                {
                    maxId = jump.id;
                }
            }
            return maxId + 1;
        }

        private bool Brush(int x,int z)
        {
            int id;
            // Completed state here means this is the second click, so the -1 id creates an end
            // marker.
            if (m_isCompleted)
            {
                id = -1;
            }
            else
            {
                m_jumpID =  id = GetID();
            }
            return CreateJumpPlace(x, z, id);
        }

        public bool CreateJumpPlace(int x,int z,int ID =  -1)
        {
            TGrid grid = TableEditor<TGrid>.Instance.EditData;
            // Coordinates are clamped into the grid: with width 20, x = 25 becomes 19 and x = -3
            // becomes 0. The sphere sits at the ground height of that cell.
            x = Mathf.Clamp(x, 0, grid.width - 1);
            z = Mathf.Clamp(z, 0, grid.height - 1);
            if (x < 0 || x >= grid.width || z < 0 || z >= grid.height)
            {
                Debugger.LogError("坐标越界,创建跳点失败!");
                return false;
            }
            float goPointY = UT_Utility.Helper.GetHeight("ground", x, z);
            // The -1 default creates a red 终点 under m_goJump. Any other id creates a new 跳点{ID}
            // object under root, makes it m_goJump, and gives it a green 起点.
            if (ID == -1)
            {
                GameObject go_nodePoint = Helper.CreatePrimitive(m_goJump, PrimitiveType.Sphere, "终点");
                Helper.TransformGameObject(go_nodePoint, x, goPointY, z);
                go_nodePoint.GetComponent<Renderer>().material.color = Color.red;
            }
            else
            {
                m_goJump = Helper.CreateGameObject(root,string.Format("跳点{0}",ID));
                GameObject go_targetPoint = Helper.CreatePrimitive(m_goJump, PrimitiveType.Sphere, "起点");
                Helper.TransformGameObject(go_targetPoint, x, goPointY, z);
                go_targetPoint.GetComponent<Renderer>().material.color = Color.green;
            }
            return true;
        }

        protected override void OnRender()
        {
            base.OnRender();
            MapEditor.LineMaterial.SetPass(0);
            // All lines go in one GL.LINES batch at ground height, without the grid editor's
            // half-unit lift.
            GL.Begin(GL.LINES);
            GL.Color(Color.yellow);
            TGrid grid = TableEditor<TGrid>.Instance.EditData;
            foreach (TJump jump in m_dataList)
            {
                if (grid.id == jump.map)
                {
                    DrawLine(jump.xFrom, UT_Utility.Helper.GetHeight("ground", jump.xFrom, jump.zFrom), jump.zFrom,
                        jump.xTo, UT_Utility.Helper.GetHeight("ground", jump.xTo, jump.zTo), jump.zTo);
                }
            }

            if (!m_isCompleted)
            {
                GL.Color(Color.red);
                DrawLine(m_lastX, UT_Utility.Helper.GetHeight("ground", m_lastX, m_lastZ), m_lastZ,
                    MapEditor.X, UT_Utility.Helper.GetHeight("ground", MapEditor.X, MapEditor.Z), MapEditor.Z);
            }

            GL.End();
        }
    }
}
