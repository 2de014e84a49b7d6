/*
 * Holds one loaded map's cell grid, A* searcher, jump points and transpoints, with a static cache
 * of loaded maps and a current map used for rendering. Create and LoadMap build a map from config
 * data and tag each jump with the islet ids of its take-off and landing cells. Locate turns a
 * world-space start and goal into a list of TAction steps: it walks with A* inside an islet,
 * chains jumps between islets through FindJumpList and FindNearestJump, and chains transpoints
 * between maps through FindTranspointList and recursive Locate calls. World coordinates are mapped
 * to cells by Helper.Cell before grid or A* lookups. SearchPath keeps its last result and its
 * failed close list so that RenderGrid can draw them over the GL cell outlines.
 */
using System.Collections.Generic;
using UnityEngine;
using UT_Data;
using UT_Utility;
using UT_Action;

namespace CyneTra
{
    /// <summary>
    /// 地图类
    /// </summary>
    /// <remarks>
    /// 因为SearchPath和SearchJump算法的特性,对mXTo和ZTo给出的坐标进行了向坐到取整的操作,会影响计算精度
    /// </remarks>
    public class Map
    {
        #region 地图绘制相关

        /// <summary>
        /// 当前激活的地图
        /// </summary>
        private static Map m_current;

        /// <summary>
        /// 当前是否应用静态变量
        /// </summary>
        private static bool m_apply = true;

        /// <summary>
        /// Instances come only from Create, which runs LoadMap and caches the map; a Map straight
        /// from this constructor has no grid, so its id reads 0.
        /// </summary>
        private Map()
        {
        }

        /// <summary>
        /// 获取当前激活的地图
        /// </summary>
        public static Map current
        {
            // Yields null while Unapply is in effect, although m_current itself is kept and
            // RenderGrid still draws it; Apply restores access.
            get { return m_apply ? m_current : null; }
        }

        /// <summary>
        /// 获取ID
        /// </summary>
        public int id
        {
            // Reads 0 once Destroy has cleared the grid, so code that needs a map's id after
            // destruction has to read it first, as Apply does.
            get { return m_grid == null ? 0 : m_grid.id; }
        }

        /// <summary>
        /// 应用静态变量
        /// </summary>
        public static void Apply()
        {
            if (m_current != null)
            {
                // The id is taken before Destroy because Destroy nulls m_grid, after which id
                // would read 0 and LoadMap would look up map 0.
                int id = m_current.id;
                m_current.Destroy();
                // Reloads the same object in place, so the static m_current reference stays valid.
                m_current.LoadMap(id);
            }
            m_apply = true;
        }

        /// <summary>
        /// 放弃静态变量
        /// </summary>
        public static void Unapply()
        {
            m_apply = false;
        }

        /// <summary>
        /// 根据前后相对位置判断走路方向
        /// </summary>
        /// <param name="nextx"></param>
        /// <param name="nexty"></param>
        /// <param name="lastx"></param>
        /// <param name="lasty"></param>
        /// <returns></returns>
        public static byte NextLogic(short nextx, short nexty, short lastx, short lasty)
        {
            // Each axis is reduced to 0, 1 or 2 for a smaller, equal or larger coordinate, and the
            // pair indexes the logic table. Example: next (5,7) after last (4,7) gives xLogic 2
            // and yLogic 1, logic[2,1] is 3, and offset row 3 is (1,0), so NextNode reverses this
            // mapping; equal points give 8.
            int xLogic = nextx < lastx ? 0 : (nextx == lastx ? 1 : 2);
            int yLogic = nexty < lasty ? 0 : (nexty == lasty ? 1 : 2);
            return logic[xLogic, yLogic];
        }

        /// <summary>
        /// 根据方向移动一格
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public static Vector2 NextNode(byte direction, Vector2 target)
        {
            // direction must be 0 to 7, the rows of offset; 8, which NextLogic returns when the
            // points are equal, lies outside the table and throws IndexOutOfRangeException.
            return new Vector2(
                target.x + offset[direction, 0],
                target.y + offset[direction, 1]
                );
        }

        /// <summary>
        /// 切换当前地图
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Map Switch(int id)
        {
            // m_current becomes null when the id has no grid data, because Create then returns
            // null; the previous current map is not destroyed here and stays cached.
            m_current = Map.Create(id);
            return m_current;
        }

        /// <summary>
        /// 创建指定地图ID的地图
        /// </summary>
        /// <param name="id"></param>
        public static Map Create(int id)
        {
            // Maps are cached by id, so a second Create for a loaded id returns the same instance;
            // only maps whose LoadMap succeeded are stored, so a failing id is loaded again on
            // every call.
            Map map = Map.Find(id);
            if (map == null)
            {
                map = new Map();
                if (map.LoadMap(id))
                {
                    m_mapList.Add(id, map);
                }
                else
                {
                    return null;
                }
            }
            return map;
        }

        /// <summary>
        /// 查找指定ID的地图
        /// </summary>
        /// <param name="id"></param>
        public static Map Find(int id)
        {
            Map map;
            // TryGetValue leaves map null when the id is not cached.
            m_mapList.TryGetValue(id, out map);
            return map;
        }

        /// <summary>
        /// 释放指定地图ID的地图
        /// </summary>
        /// <param name="id"></param>
        public static void Destroy(int id)
        {
            Map map = Map.Find(id);
            // Unknown ids are ignored.
            if (map != null)
            {
                map.Destroy();
            }
        }

        /// <summary>
        /// 释放当前地图
        /// </summary>
        public void Destroy()
        {
            // Removal by id must come before clearing m_grid, because id is read from the grid and
            // would be 0 afterwards; a second Destroy on the same map reaches m_grid.Unload with
            // m_grid already null.
            m_mapList.Remove(id);

            m_grid.Unload();
            m_grid = null;
            m_aStar.Destroy();
            m_aStar = null;
        }

        /// <summary>
        /// 判断格子是否是阻挡
        /// </summary>
        /// <param name="x"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public bool IsBlock(float x, float z)
        {
            // A destroyed map reports every cell as open instead of throwing.
            if (m_aStar == null)
                return false;
            ushort mX = Helper.Cell(x);
            ushort mZ = Helper.Cell(z);
            return m_aStar.IsBlock(mX, mZ);
        }

        /// <summary>
        /// 设置格子是否是阻挡
        /// </summary>
        /// <param name="x"></param>
        /// <param name="z"></param>
        /// <param name="isBlock"></param>
        /// <returns></returns>
        public bool SetBlock(float x, float z, bool isBlock)
        {
            // On a destroyed map nothing changes and false is returned; otherwise the result comes
            // from AStar.SetBlock.
            if (m_aStar == null)
                return false;
            ushort mX = Helper.Cell(x);
            ushort mZ = Helper.Cell(z);
            return m_aStar.SetBlock(mX, mZ, isBlock);
        }

        /// <summary>
        /// 检查Z点是否存在跳跃点,若存在则返回结果
        /// </summary>
        /// <param name="x"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public DJump GetJumpPoint(float x, float z)
        {
            ushort xFrom = Helper.Cell(x);
            ushort zFrom = Helper.Cell(z);

            // m_jpList is loaded per map id, so only the take-off cell is compared; the first
            // match wins and the result is null when no jump starts in that cell.
            return m_jpList.Find(delegate(DJump item)
            {
                return item.xFrom == xFrom && item.zFrom == zFrom;
            });
        }

        /// <summary>
        /// 检查XZ点是否存在跳跃点,若存在则返回结果
        /// </summary>
        /// <param name="x"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public DTranspoint GetTranspoint(float x, float z)
        {
            ushort uX = Helper.Cell(x);
            ushort uZ = Helper.Cell(z);

            // Unlike the jump list, m_tpList holds transpoints of every map, so the map id has to
            // match as well as the cell.
            return m_tpList.Find(delegate(DTranspoint item)
            {
                return id == item.mapFrom && uX == item.xFrom && uZ == item.zFrom;
            });
        }

        /// <summary>
        /// 根据from和to的坐标查找路径
        /// </summary>
        /// <param name="xFrom"></param>
        /// <param name="zFrom"></param>
        /// <param name="xTo"></param>
        /// <param name="zTo"></param>
        public List<Vector2> SearchPath(float xFrom, float zFrom, float xTo, float zTo)
        {
            // Both ends are reduced to cells for A*, but the exact float ends are put back into
            // the result below.
            ushort uXFrom = Helper.Cell(xFrom);
            ushort uZFrom = Helper.Cell(zFrom);
            ushort uXTo = Helper.Cell(xTo);
            ushort uZTo = Helper.Cell(zTo);

            // A new list is made on every call and kept in mLastAStarSearchResult, which
            // RenderGrid draws in grey.
            mLastAStarSearchResult = new List<Vector2>();

            List<uint> route = m_aStar.Search(uXFrom, uZFrom, uXTo, uZTo, false);

            if (route != null)
            {
                int count = route.Count;
                if (count > 0)
                {
                    // The first and last route entries are replaced by the exact start and goal,
                    // and the ones between become cell coordinates. Example: a four-entry route
                    // yields start, cell 2, cell 3, goal; a one-entry route yields only the start
                    // point, and an empty route an empty list.
                    for (int i = 0; i < count; ++i)
                    {
                        if (i == 0)
                        {
                            mLastAStarSearchResult.Add(new Vector2(xFrom, zFrom));
                        }
                        else if (i == count - 1)
                        {
                            mLastAStarSearchResult.Add(new Vector2(xTo, zTo));
                        }
                        else
                        {
                            ushort x, z;
                            //AStar统一采用左下角ZX坐标系
                            Helper.Fetch32(route[i], out x, out z);
                            // Cells become plain floats with no half-cell offset, so the points in
                            // between sit on cell corners; RenderGrid adds 0.5 when drawing them.
                            Vector2 value = new Vector2((float)(x * 1.0), (float)(z * 1.0));

                            mLastAStarSearchResult.Add(value);
                        }
                    }
                }
                return mLastAStarSearchResult;
            }
            else
            {
                // On failure the caller gets null, while the straight start-to-goal segment and
                // the A* close list are kept for RenderGrid to show in grey and black; a later
                // successful search does not clear the close list.
                mLastAStarSearchResult.Add(new Vector2(xFrom, zFrom));
                mLastAStarSearchResult.Add(new Vector2(xTo, zTo));

                mLastFailedAStartSearchResult = m_aStar.GetCloseList();

                return null;
            }
        }

        /// <summary>
        /// 地图定位,返回指定移动速度,起始坐标,目标坐标,地图切换或某个阻挡无法到达终点时则不再前往终点,
        /// 返回TAction表,至多2个请求在该list中，TPath表示地图内寻路,TChange表示切换地图
        /// </summary>
        /// 使用3段式操作,先自寻路从当前位置,走到跳点附近,然后执行跳跃,最后调用另外一段自寻路抵达最终目标位置
        /// 若自寻路和跳跃最远距离超出了一个标准的屏幕,此时需要进行镜头切换
        /// <param name="moveSpeed"></param>
        /// <param name="xFrom"></param>
        /// <param name="zFrom"></param>
        /// <param name="xTo"></param>
        /// <param name="zTo"></param>
        /// <param name="mapTo"></param>
        /// <param name="goTo"></param>
        public List<TAction> Locate(float moveSpeed, float xFrom, float zFrom, float xTo, float zTo, int mapTo, bool goTo)
        {
            // The list stays empty when the map has been destroyed.
            List<TAction> lstTAction = new List<TAction>();
            if (m_aStar != null)
            {
                if (this.id == mapTo)
                {
                    ushort uX0 = Helper.Cell(xFrom);
                    ushort uZ0 = Helper.Cell(zFrom);
                    ushort uX1 = Helper.Cell(xTo);
                    ushort uZ1 = Helper.Cell(zTo);
                    // Islet ids are read row by row at index z * width + x; with a width of 100,
                    // cell (3,2) is index 203. Two cells in the same islet are joined by a plain
                    // walk.
                    int iFromID = m_grid.islets[uZ0 * m_grid.width + uX0];
                    int iToID = m_grid.islets[uZ1 * m_grid.width + uX1];

                    if (iFromID == iToID)
                    {
                        // CreatePath returns null when A* finds no route, and that value is added
                        // unchanged.
                        lstTAction.Add(CreatePath(moveSpeed, xFrom, zFrom, xTo, zTo, goTo));
                    }
                    else
                    {
                        // Different islets need a chain of jumps, ordered from the jump leaving
                        // iFromID to the one landing in iToID.
                        List<DJump> lstJump = FindJumpList(iFromID, iToID, m_jpList);

                        int count = lstJump.Count;
                        if (count > 0)
                        {
                            // The walk to the first take-off cell uses the caller's goTo flag;
                            // every later walk passes true.
                            lstTAction.Add(CreatePath(moveSpeed, xFrom, zFrom, lstJump[0].xFrom, lstJump[0].zFrom, goTo));

                            for (int i = 0; i < count; i++)
                            {
                                DJump jp = lstJump[i];
                                // A jump action carries only its landing cell; the take-off cell
                                // is wherever the preceding walk or jump ended.
                                lstTAction.Add(CreateJump(moveSpeed, (ushort)jp.xTo, (ushort)jp.zTo));

                                if (i < count - 1)
                                {
                                    DJump jpNext = lstJump[i + 1];
                                    if (jp.xTo != jpNext.xFrom || jp.zTo != jpNext.zFrom)   //连续跳
                                    {
                                        // A connecting walk is added only when a landing cell and
                                        // the next take-off cell differ; identical cells mean the
                                        // jumps follow each other directly.
                                        lstTAction.Add(CreatePath(moveSpeed, jp.xTo, jp.zTo, jpNext.xFrom, jpNext.zFrom, true));
                                    }
                                }
                            }

                            // Set when any extra jump is appended, which replaces the final walk
                            // to the goal.
                            bool isNext = false;

                            // After the planned chain, further jumps whose starts lie within 5
                            // cells of the landing are appended greedily. The loop runs until none
                            // is near or the next one was taken already (a cycle between islets).
                            HashSet<DJump> taken = new HashSet<DJump>(lstJump);
                            for (DJump jpNext = FindNearestJump(lstJump[count - 1], 5F); jpNext != null && taken.Add(jpNext); jpNext = FindNearestJump(jpNext, 5F))
                            {
                                isNext = true;
                                lstTAction.Add(CreateJump(moveSpeed, (ushort)jpNext.xTo, (ushort)jpNext.zTo));
                            }

                            if (!isNext)
                            {
                                // Without extra jumps the last leg walks from the final landing to
                                // the exact goal; with them no walk to the goal is added and the
                                // list ends on the last extra jump.
                                lstTAction.Add(CreatePath(moveSpeed, lstJump[count - 1].xTo, lstJump[count - 1].zTo, xTo, zTo, true));
                            }
                        }
                        else
                        {
                            Debugger.Log("<color=#ff0000>起始点位置不正确,请检查!</color>");
                        }
                    }
                }
                else
                {
                    // FindTranspointList returns transpoints in travel order, each one's mapTo
                    // being the next one's mapFrom, or an empty list when no chain exists.
                    List<DTranspoint> lstTransPicker = FindTranspointList(mapTo);
                    int count = lstTransPicker.Count;
                    if (count > 0)
                    {
                        // The first leg stays on this map, so the recursive call passes this.id as
                        // mapTo and takes the same-map branch to reach the first transpoint.
                        lstTAction.AddRange(Locate(moveSpeed, xFrom, zFrom, lstTransPicker[0].xFrom, lstTransPicker[0].zFrom, this.id, goTo));

                        for (int i = 0; i < count; i++)
                        {
                            DTranspoint tp = lstTransPicker[i];
                            // The switch carries both map ids, narrowed to ushort, and the arrival
                            // point on the destination map.
                            lstTAction.Add(UT_Action.TSwitch.Create((ushort)tp.mapFrom, (ushort)tp.mapTo, tp.xTo, tp.zTo));

                            // Create loads and caches each destination map as needed, so planning
                            // a route can load maps the actor is not on.
                            Map map = Map.Create(tp.mapTo);
                            // From the last arrival point the route goes to the exact goal,
                            // otherwise to the next transpoint's take-off cell; both calls pass
                            // goTo true.
                            if (i == count - 1)
                            {
                                lstTAction.AddRange(map.Locate(moveSpeed, tp.xTo, tp.zTo, xTo, zTo, tp.mapTo, true));
                            }
                            else
                            {
                                DTranspoint nextPicker = lstTransPicker[i + 1];
                                lstTAction.AddRange(map.Locate(moveSpeed, tp.xTo, tp.zTo, nextPicker.xFrom, nextPicker.zFrom, tp.mapTo, true));
                            }
                        }
                    }
                    else
                    {
                        Debugger.LogError("起始点位置不正确,请检查!");
                    }
                }
            }
            return lstTAction;
        }

        //对移动行为的描绘进行修正，检查路径上是否有障碍物，如果有，返回障碍物前的位置
        public Vector2 VerifyBlock(Vector2 v2From, Vector2 v2To)
        {
            Vector2 v2Dir = v2To - v2From;
            Vector2 v2CurPos = v2From;
            Vector2 v2NextPos = v2From;

            int iEndX = Helper.Cell(v2To.x);
            int iEndY = Helper.Cell(v2To.y);

            float fStepX = 0;
            float fStepY = 0;
            // Each iteration moves one unit along the axis with the larger difference and a
            // proportional fraction along the other. Example: from (0,0) to (4,2), |dx| 4 is
            // larger, so fStepX is 1 and fStepY is 2 / 4 = 0.5, sampling (1,0.5), (2,1), (3,1.5)
            // and (4,2).
            bool bUSY = Mathf.Abs(v2Dir.y) > Mathf.Abs(v2Dir.x);
            if (bUSY)//Y轴上单步幅度大
            {
                fStepX = (v2Dir.x / Mathf.Abs(v2Dir.y));
                fStepY = (v2From.y > v2To.y) ? -1 : 1;
            }
            else//X轴上单步幅度大或方向45°
            {
                fStepX = (v2From.x > v2To.x) ? -1 : 1;
                fStepY = (v2Dir.y / Mathf.Abs(v2Dir.x));
            }

            while (true)
            {
                v2NextPos.x += fStepX;
                v2NextPos.y += fStepY;

                // The block test comes before the end test, so a blocked sample, even in the
                // target cell, ends the walk at the last open sample, which is v2From itself when
                // the first step is blocked.
                if (IsBlock(v2NextPos.x, v2NextPos.y))
                {
                    break;//遇到阻挡停止搜索
                }

                int x = Helper.Cell(v2NextPos.x);
                int y = Helper.Cell(v2NextPos.y);

                // Only the major axis is tested: once its cell reaches or passes the target cell,
                // the exact v2To is returned instead of the sample. In the example above, the
                // sample (4,2) reaches the target's x cell, so v2To comes back if no block was
                // met.
                if (
                    (!bUSY && (fStepX * (iEndX - x) <= 0)) ||
                    (bUSY && (fStepY * (iEndY - y) <= 0))
                    )
                {
                    v2CurPos = v2To;
                    break;
                }
                else
                {
                    v2CurPos = v2NextPos;
                }
            }
            return v2CurPos;
        }

        #endregion

        #region 地图制作使用相关

        //移动方向所需切换的动作
        private static byte[,] logic = new byte[,] {  { 6, 7, 0 },
                                                            { 5, 8, 1 },
                                                            { 4, 3, 2 }
                                                        };

        //寻路方向
        private static int[,] offset = new int[,] { { -1, 1}, 
                                                    { 0, 1}, 
                                                    { 1, 1},
                                                    { 1, 0},
                                                    { 1, -1},
                                                    { 0, -1},
                                                    { -1, -1},
                                                    { -1, 0}
                                                   };

        /// <summary>
        /// 所有地图列表
        /// </summary>
        private static Dictionary<int, Map> m_mapList = new Dictionary<int, Map>();

        /// <summary>
        /// 地图数据
        /// </summary>
        private DGrid m_grid;

        /// <summary>
        /// AStar寻路
        /// </summary>
        private AStar m_aStar;

        /// <summary>
        /// 跳跃点列表
        /// </summary>
        private List<DJump> m_jpList;

        /// <summary>
        /// 传送点列表
        /// </summary>
        private List<DTranspoint> m_tpList = new List<DTranspoint>();

        /// <summary>
        /// 上次寻路的结果数据,仅供制作地图使用
        /// </summary>
        private List<Vector2> mLastAStarSearchResult;

        /// <summary>
        /// 上传寻路失败时的搜索数据,仅供制作地图使用
        /// </summary>
        private List<Vector2> mLastFailedAStartSearchResult;

        /// <summary>
        /// 寻找距离t点最近的跳跃点,range为查找范围
        /// </summary>
        /// <param name="jpTarget"></param>
        /// <param name="range"></param>
        /// <returns></returns>
        private DJump FindNearestJump(DJump jpTarget, float range)
        {
            // Distances are compared squared; with range 5, r2 is 25, and a take-off 3 cells
            // across and 4 cells along from the landing has d = 25 and still qualifies.
            float r2 = range * range;
            float nearest = r2;
            DJump jpNearest = null;

            // FindAll serves only to visit every jump; its returned list is ignored and the answer
            // is collected in jpNearest.
            m_jpList.FindAll(
                delegate(DJump jp)
                {
                    // Candidates take off in the islet where jpTarget lands and do not lead back
                    // to the islet jpTarget left, which keeps the greedy chain in Locate from
                    // bouncing straight back.
                    if (jp.fromID == jpTarget.toID && jp.toID != jpTarget.fromID)
                    {
                        float x = jpTarget.xTo - jp.xFrom;
                        float z = jpTarget.zTo - jp.zFrom;
                        float d = x * x + z * z;

                        // <= lets a later jump at the same distance replace an earlier one; the
                        // result is null when nothing lies within range.
                        if (d <= nearest)
                        {
                            jpNearest = jp;
                            nearest = d;
                        }

                        return d < r2;
                    }
                    return false;
                }
                );
            return jpNearest;
        }

        /// <summary>
        /// 寻找跳跃路径
        /// </summary>
        /// <param name="fromID"></param>
        /// <param name="toID"></param>
        /// <param name="lstJump"></param>
        /// <returns></returns>
        private List<DJump> FindJumpList(int fromID, int toID, List<DJump> lstJump)
        {
            List<DJump> tempPicker = new List<DJump>();

            // findFromList holds jumps leaving fromID for another islet; findNextList narrows them
            // to those landing directly in toID, and the first such jump is the whole answer.
            List<DJump> findFromList = lstJump.FindAll(
                    delegate (DJump jp)
                    {
                        return jp.fromID == fromID && jp.toID != fromID;
                    }
                    );

            List<DJump> findNextList = findFromList.FindAll(
                    delegate(DJump jp)
                    {
                        return jp.toID == toID && jp.fromID != toID;
                    }
                    );

            if (findNextList.Count > 0)
            {
                tempPicker.Add(findNextList[0]);
            }
            else
            {
                // findOtherList drops every jump touching fromID, so each recursive call works on
                // a strictly smaller list, because recursion happens only when findFromList is
                // non-empty; this bounds the recursion and keeps chains from passing back through
                // fromID.
                List<DJump> findOtherList = lstJump.FindAll(
                    delegate (DJump jp)
                    {
                        return jp.fromID != fromID && jp.toID != fromID;
                    }
                    );

                DJump jpForkPath = null;
                List<DJump> jpListMinimalPath = null;
                int iStepMin = int.MaxValue;
                foreach (DJump jpFrom in findFromList)
                {
                    // Searches onward from the islet this jump lands in, using only the remaining
                    // jumps.
                    List<DJump> jpNextList = FindJumpList(jpFrom.toID, toID, findOtherList);
                    if (jpNextList.Count > 0)
                    {
                        DJump jpFrom2 = jpFrom;
                        int iStep = 0;
                        foreach (DJump jpNext in jpNextList)
                        {
                            // The cost adds, for each step, the Manhattan distance from the
                            // previous jump's take-off to the next jump's landing. Example: jpFrom
                            // taking off at (10,10) and a single next jump landing at (13,14)
                            // costs 3 + 4 = 7; the lowest total wins and ties keep the earlier
                            // one.
                            iStep += Mathf.Abs(jpFrom2.xFrom - jpNext.xTo) + Mathf.Abs(jpFrom2.zFrom - jpNext.zTo);
                            jpFrom2 = jpNext;
                        }
                        if (iStep < iStepMin)
                        {
                            jpForkPath = jpFrom;
                            jpListMinimalPath = jpNextList;
                            iStepMin = iStep;
                        }
                    }
                }

                if (jpListMinimalPath != null)
                {
                    bool isContinue = false;

                    // A first jump whose landing cell is exactly the chain's first take-off cell
                    // is preferred over jpForkPath, so the two jumps run back to back without a
                    // walk; it can be a different jump from jpForkPath.
                    foreach (DJump jpFrom in findFromList)
                    {
                        DJump jpNext = jpListMinimalPath[0];
                        if (jpFrom.xTo == jpNext.xFrom && jpFrom.zTo == jpNext.zFrom)//有连续跳跃
                        {
                            isContinue = true;
                            tempPicker.Add(jpFrom);
                            break;
                        }
                    }

                    if (!isContinue)
                    {
                        tempPicker.Add(jpForkPath);
                    }

                    tempPicker.AddRange(jpListMinimalPath);
                }
            }

            // Empty when no chain links the islets, and Locate then logs an error. Example: with
            // jumps A→B and B→C, a search from A to C finds no direct jump, recurses from B over
            // the jumps not touching A, and returns A→B, B→C.
            return tempPicker;
        }

        /// <summary>
        /// 寻找传送点路径
        /// </summary>
        /// <param name="mapTo"></param>
        /// <returns></returns>
        private List<DTranspoint> FindTranspointList(int mapTo)
        {
            List<DTranspoint> tempPicker = new List<DTranspoint>();

            // Transpoints leaving this map for another map; findNextList keeps those arriving at
            // mapTo, and the first of them is the whole route.
            List<DTranspoint> findFromList = m_tpList.FindAll(
                    delegate(DTranspoint tp)
                    {
                        return tp.mapFrom == id && tp.mapTo != id;
                    }
                    );

            List<DTranspoint> findNextList = findFromList.FindAll(
                    delegate(DTranspoint tp)
                    {
                        return tp.mapTo == mapTo && tp.mapFrom != mapTo;
                    }
                    );

            if (findNextList.Count > 0)
            {
                tempPicker.Add(findNextList[0]);
            }
            else
            {
                // Otherwise each transpoint arriving at mapTo, from any map, is tried as the last
                // hop by recursing for a route from this map to that hop's departure map.
                List<DTranspoint> findOtherList = m_tpList.FindAll(
                    delegate (DTranspoint tp)
                    {
                        return tp.mapTo == mapTo;
                    }
                    );

                // The first departure map that can be reached wins; routes are not compared by
                // length, and the result is empty when none is found. Example: this map 1, target
                // 3, transpoints 1→2 and 2→3: there is no direct hop, 2→3 is tried,
                // FindTranspointList(2) returns 1→2, giving 1→2, 2→3.
                foreach (DTranspoint tpMapTo in findOtherList)
                {
                    List<DTranspoint> tempPicker2 = FindTranspointList(tpMapTo.mapFrom);
                    if (tempPicker2.Count > 0)
                    {
                        tempPicker.AddRange(tempPicker2);
                        tempPicker.Add(tpMapTo);
                        break;
                    }
                }
            }

            return tempPicker;
        }

        /// <summary>
        /// 加载地图
        /// </summary>
        /// <param name="id"></param>
        private bool LoadMap(int id)
        {
            // m_grid is assigned before the null check, so a failed load leaves it null and Create
            // does not cache the map.
            m_grid = UT_Config.Data.Find<DGrid>(id);
            if (m_grid == null)
            {
                return false;
            }

            m_jpList = DJump.FindInMap(id);

            // An empty list keeps Find and FindAll usable on maps without jumps.
            if (m_jpList == null)
            {
                m_jpList = new List<DJump>();
            }

            // every map's transpoints: FindTranspointList chains through other maps
            m_tpList = UT_Config.Data.GetAll<DTranspoint>();

            // Load runs before the grid's width, height, blocks and islets are read below.
            m_grid.Load();

            m_aStar = AStar.Create((ushort)m_grid.width, (ushort)m_grid.height, m_grid.blocks);

            // Each jump is tagged with the islet ids of its take-off and landing cells, using the
            // same z * width + x indexing as Locate; FindJumpList and FindNearestJump compare
            // islets only through these ids.
            foreach (DJump jp in m_jpList)
            {
                jp.fromID = m_grid.islets[jp.zFrom * m_grid.width + jp.xFrom];
                jp.toID = m_grid.islets[jp.zTo * m_grid.width + jp.xTo];
            }

            return true;
        }

        /// <summary>
        /// 创建TPath对象,供TBehavior调用来（never use in lua）
        /// </summary>
        /// <param name="moveSpeed"></param>
        /// <param name="xFrom"></param>
        /// <param name="zFrom"></param>
        /// <param name="xTo"></param>
        /// <param name="zTo"></param>
        /// <param name="goTo"></param>
        /// <returns></returns>
        private TAction CreatePath(float moveSpeed, float xFrom, float zFrom, float xTo, float zTo, bool goTo)
        {
            ushort uX0 = Helper.Cell(xFrom);
            ushort uZ0 = Helper.Cell(zFrom);
            ushort uX1 = Helper.Cell(xTo);
            ushort uZ1 = Helper.Cell(zTo);
            List<Vector2> v2DirPath = new List<Vector2>();
            // The same conversion as SearchPath, but with the last Search argument true and
            // nothing stored for rendering; a null or empty route yields null instead of an
            // action.
            List<uint> route = m_aStar.Search(uX0, uZ0, uX1, uZ1, true);
            if (route != null)
            {
                int count = route.Count;
                if (count > 0)
                {
                    for (int i = 0; i < count; ++i)
                    {
                        if (i == 0)
                        {
                            v2DirPath.Add(new Vector2(xFrom, zFrom));
                        }
                        else if (i == count - 1)
                        {
                            v2DirPath.Add(new Vector2(xTo, zTo));
                        }
                        else
                        {
                            ushort x, z;
                            Helper.Fetch32(route[i], out x, out z);
                            Vector2 value = new Vector2((float)(x * 1.0), (float)(z * 1.0));

                            v2DirPath.Add(value);
                        }
                    }
                    // The path plays run when it starts and standby when it ends, both through
                    // Play.
                    return TPath.Create(moveSpeed, goTo, v2DirPath.ToArray()).SetBegin(Play, "run").SetEnd(Play, "standby");
                }
            }
            return null;
        }

        /// <summary>
        /// 创建TJump对象,供TBehavior调用来（never use in lua）
        /// </summary>
        /// <param name="moveSpeed"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private TAction CreateJump(float moveSpeed, ushort x, ushort y)
        {
            // Only the landing cell is passed, as a Vector2 of its ushort coordinates; the jump's
            // start, change and end callbacks play jump_start, jump_fire and jump_end through
            // Play.
            return
                TJumpTo.Create(
                    moveSpeed,
                    0f,
                    new Vector2(x, y),
                    5F,
                    false, true)//如果需要渐变,请将isFade置为true
                    .SetChange(Play, "jump_fire")
                    .SetBegin(Play, "jump_start")
                    .SetEnd(Play, "jump_end");
        }

        /// <summary>
        /// 通用播放,赋给TPath或TJump的Play
        /// </summary>
        /// <param name="action"></param>
        /// <param name="isPlay"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private float Play(TAction action, bool isPlay, params object[] args)
        {
            Debugger.LogError("此处需要修正");

            // Shared by every TPath and TJumpTo built here; the returned float comes from the
            // acting target's Play call.
            return action.Target.Play(0, isPlay, 0F, false);
        }

        #endregion

        #region 地图渲染相关

        /// <summary>
        /// 绘制线
        /// </summary>
        /// <param name="x1"></param>
        /// <param name="y1"></param>
        /// <param name="z1"></param>
        /// <param name="x2"></param>
        /// <param name="y2"></param>
        /// <param name="z2"></param>
        protected void DrawLine(float x1, float y1, float z1, float x2, float y2, float z2)
        {
            // Emits one segment's two vertices, so callers must be between GL.Begin(GL.LINES) and
            // GL.End.
            GL.Vertex3(x1, y1, z1);
            GL.Vertex3(x2, y2, z2);
        }

        /// <summary>
        /// 绘制面
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        protected void DrawPane(float x, float y, float z, float width, float height)
        {
            // Emits the four corners of a width by height rectangle centred on (x, z) at height y,
            // in order for GL.QUADS. Example: centre (2.5, 3.5) with size 1 covers x 2 to 3 and z
            // 3 to 4.
            float w = width * .5f;
            float h = height * .5f;

            GL.Vertex3(x - w, y, z - h);
            GL.Vertex3(x - w, y, z + h);
            GL.Vertex3(x + w, y, z + h);
            GL.Vertex3(x + w, y, z - h);
        }

        /// <summary>
        /// 获取绘制范围
        /// </summary>
        /// <param name="x"></param>
        /// <param name="z"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="maxWidth"></param>
        /// <param name="maxHeight"></param>
        /// <param name="minX"></param>
        /// <param name="maxX"></param>
        /// <param name="minZ"></param>
        /// <param name="maxZ"></param>
        protected void GetBoundary(int x, int z, int width, int height, int maxWidth, int maxHeight, out int minX, out int maxX, out int minZ, out int maxZ)
        {
            // The window spans x - width/2 to x + width/2 inclusive, clamped to valid cell
            // indices. Example: x 5, width 10, maxWidth 8 gives halfW 5, minX 0 and maxX 7; an odd
            // width of 7 gives halfW 3 and a seven-cell span before clamping.
            int halfW = width >> 1;
            int halfH = height >> 1;
            minX = Mathf.Clamp(x - halfW, 0, maxWidth - 1);
            maxX = Mathf.Clamp(x + halfW, 0, maxWidth - 1);
            minZ = Mathf.Clamp(z - halfH, 0, maxHeight - 1);
            maxZ = Mathf.Clamp(z + halfH, 0, maxHeight - 1);
        }

        /// <summary>
        /// 渲染网格
        /// </summary>
        /// <param name="color"></param>
        public static void RenderGrid(int x, int z, int w, int h, Color color, float offset = 0.1f, bool force = false)
        {
            // Reads m_current directly, so the grid is drawn even while Unapply is in effect.
            if (m_current != null && m_current.m_grid != null)
            {
                int xMin, xMax, zMin, zMax;
                m_current.GetBoundary(x, z, w, h, m_current.m_grid.width, m_current.m_grid.height, out xMin, out xMax, out zMin, out zMax);

                Color defaultColor = color;
                // oX and oZ are 0 and oY and oW are 1, the offsets from a cell's lower corner to
                // its sides; inside this method offset is the float parameter that lifts lines
                // above the ground height, not the static direction table.
                float oX = 0, oY = 1, oZ = 0, oW = 1;
                for (int ix = xMin; ix <= xMax; ix++)
                {
                    for (int iz = zMin; iz <= zMax; iz++)
                    {
                        // Each cell draws its lower-z and lower-x edges, leaving its upper edges
                        // to the next cell except on the window's last row or column. Blocked
                        // cells draw all four edges in red unless force is set, and a cell skips a
                        // lower edge shared with a blocked neighbour so the neighbour's red edge
                        // is not drawn over.
                        GL.Begin(GL.LINES);

                        // Integer indices go through the float IsBlock, which maps them back to
                        // cells with Helper.Cell.
                        bool isBlock = m_current.IsBlock(ix, iz);
                        color = (isBlock && !force) ? Color.red : defaultColor;
                        GL.Color(color);

                        bool neightbor = iz == zMin ? false : m_current.IsBlock(ix, iz - 1);
                        if (!neightbor)
                        {
                            m_current.DrawLine(
                                ix + oX,
                                Helper.GetHeight("ground", ix, iz) + offset,
                                iz + oZ,
                                ix + oY,
                                Helper.GetHeight("ground", ix + oY, iz) + offset,
                                iz + oZ);
                        }

                        if (ix == xMax || isBlock)
                        {
                            m_current.DrawLine(
                                ix + oY,
                                Helper.GetHeight("ground", ix + oY, iz) + offset,
                                iz + oZ,
                                ix + oY,
                                Helper.GetHeight("ground", ix + oY, iz + oY) + offset,
                                iz + oW);
                        }

                        if (iz == zMax || isBlock)
                        {
                            m_current.DrawLine(
                                ix + oY,
                                Helper.GetHeight("ground", ix + oY, iz + oY) + offset,
                                iz + oW,
                                ix + oX,
                                Helper.GetHeight("ground", ix, iz + oY) + offset,
                                iz + oW);
                        }

                        neightbor = ix == xMin ? false : m_current.IsBlock(ix - 1, iz);
                        if (!neightbor)
                        {
                            m_current.DrawLine(
                                ix + oX,
                                Helper.GetHeight("ground", ix, iz + oY) + offset,
                                iz + oW,
                                ix + oX,
                                Helper.GetHeight("ground", ix, iz) + offset,
                                iz + oZ);
                        }

                        GL.End();
                    }
                }

                // The last SearchPath result in grey, one unit quad per point shifted by half a
                // cell; the height is sampled at the unshifted point.
                if (m_current != null && m_current.mLastAStarSearchResult != null)
                {
                    GL.Begin(GL.QUADS);
                    GL.Color(Color.grey);

                    for (int iAStar = 0; iAStar < m_current.mLastAStarSearchResult.Count; ++iAStar)
                    {
                        Vector2 vAStar = m_current.mLastAStarSearchResult[iAStar];
                        m_current.DrawPane(vAStar.x + 0.5f, Helper.GetHeight("ground", vAStar.x, vAStar.y), vAStar.y + 0.5f, 1f, 1f);
                    }
                    GL.End();
                }

                // The A* close list from the last failed SearchPath, in black and drawn the same
                // way; it stays until another failed search replaces it.
                if (m_current != null && m_current.mLastFailedAStartSearchResult != null)
                {
                    GL.Begin(GL.QUADS);
                    GL.Color(Color.black);

                    for (int iAStar = 0; iAStar < m_current.mLastFailedAStartSearchResult.Count; ++iAStar)
                    {
                        Vector2 vAStar = m_current.mLastFailedAStartSearchResult[iAStar];
                        m_current.DrawPane(vAStar.x + 0.5f, Helper.GetHeight("ground", vAStar.x, vAStar.y), vAStar.y + 0.5f, 1f, 1f);
                    }
                    GL.End();
                }
            }
        }
        #endregion
    }
}
