/*
 * Picks one target for a unit from a list by running A* on a coarse 44×44 building grid, then
 * turns the chosen coarse route into world waypoints and stores them per unit. FindPath(MapPos,
 * MapPos) fills the inherited cost, parent and list-marker arrays, and the avatar overload reads
 * those parents back straight away, so no other search may run in between. Wall cells are never
 * blocked; they only add step cost, so a route can go through a wall. Open stretches of the coarse
 * route are handed to the AStarPathMicro component on the same object, and wall cells go in as
 * plain points. The joined waypoints are thinned, kept in mPathBank under the unit's uID for
 * GetPath, and a state-change message is sent.
 */
using System.Collections.Generic;
using UnityEngine;

// 宏观寻路
public class AStarPathMacro : AStarPathBase {
    /// <summary>
    /// Fetched in Start from the same GameObject. Every walkability, border and graph-update query
    /// in this class is forwarded to it, so those answers come from the micro grid, not from the
    /// 44×44 grid used here.
    /// </summary>
    private AStarPathMicro mMicroPathFinder;
    /// <summary>
    /// Same array reference as XCMapManager's map, indexed [x, y]. A null cell has no building, so
    /// changes to that map show up in the next search without a rebuild.
    /// </summary>
    private EFBuilding[,] mMapOverview;
    /// <summary>
    /// Latest waypoint list per avatar uID. Each successful FindPath call replaces the entry, and
    /// GetPath reads it.
    /// </summary>
    private Dictionary<int, List<Vector3>> mPathBank; 

    /// <summary>
    /// One candidate route to one target. pathList runs from the target cell back to the start
    /// cell. targetPos stays MapPos.Null unless a fixed attack cell was known. subTarget holds the
    /// original target when a wall has been swapped in as target.
    /// </summary>
    private struct PathInfo {
        public int cost;
        public EFObject target;
        public EFObject subTarget;
        public List<MapPos> pathList;
        public MapPos targetPos;
    }

    public AStarPathMacro() {
    }
    /// <summary>
    /// Sets the 44×44 size before base.Start runs. The neighbour bounds check in the grid search
    /// compares against these values.
    /// </summary>
    protected override void Start() {
        width = 44;
        height = 44;
        mMapOverview = XCMapManager.instance.arrayMap;
        mPathBank = new Dictionary<int,List<Vector3>>();
        mMicroPathFinder = GetComponent<AStarPathMicro>();
        base.Start();
    }
    /// <summary>
    /// First pass: search a coarse route to every live target, score it and maybe swap in a
    /// blocking wall. Then sort and keep the best route. Second pass: walk that route from start to
    /// target and build the waypoints.
    /// </summary>
    public void FindPath(EFAvatar avatar, List<EFObject> targetList) {
        //地图数据并没有用到CheckCanBeArriveAndExitOrEntrance函数，因为宏观寻路只是用来选出最近的攻击目标，
        //并且将离攻击建筑较近的边界格子作为攻击位置，而对应的内圈格子作为新寻路优化的入口位置。所以并不需要
        //像微观格子那样进行判断，可行走格子是否可以到达，可以到达时是否有出口
        if (avatar == null || targetList == null || avatar.State != EFStateID.STATE_Seek) {
            // Only units in the Seek state are routed. Otherwise nothing changes, including the
            // stored path.
            return;
        }
        // Kept in a field because the step-cost rule in the grid search and SortPathCompare both
        // read its objectID.
        mAvatar = avatar;
        // A null result means the unit is not an Army, and the code treats it as the captain
        // branch below.
        Army army = avatar as Army;

        List<PathInfo> pathInfoList = new List<PathInfo>();
        foreach (EFObject t in targetList) {
            if (t == null || t.State == EFStateID.STATE_Destroy) {
                continue;
            }
            //求寻路坐标
            MapPos startMapPos = EFUtility.WorldPosToMapPos(avatar.transform.position, ObjectType.OT_Building);
            // targetPosition stays MapPos.Null except in the low-limit scene or the captain
            // branch. Later that tells the second pass to ask GetAttackPosition again from the
            // cell it reached.
            MapPos targetMapPos = new MapPos();
            MapPos targetPosition = MapPos.Null;
            Vector3 targetWorldPosition = Vector3.zero;
            if (army != null) {//士兵
                targetWorldPosition = t.GetAttackPosition(avatar, MapPos.Null);
                if (EFCamera.instance.activeSceneManager is XCLowLimitSceneManager) {
                    targetPosition = EFUtility.WorldPosToMapPos(targetWorldPosition, ObjectType.OT_Avatar);
                }
            }
            else {//队长
                //建筑寻路 使用中心位置寻路
                targetPosition = (t as EFBuilding).GetBuildPosition(avatar.objectID);
                targetWorldPosition = EFUtility.MapPosToWorldPos(targetPosition, ObjectType.OT_Avatar);
            }
            // Both branches end in the same place: the attack position turned into a coarse
            // building-grid cell for the search.
            targetMapPos = EFUtility.WorldPosToMapPos(targetWorldPosition, ObjectType.OT_Building);

            // Overwrites mGCost and mParentX/Y, which are read back at once below.
            AStarResult result = FindPath(startMapPos, targetMapPos);
            if (result == AStarResult.FOUND) {
                PathInfo pathInfo = new PathInfo();
                pathInfo.pathList = new List<MapPos>();
                pathInfo.target = t;
                pathInfo.targetPos = targetPosition;

                EFBuilding wall = null;//此路径中第一个遇到的墙壁
                int wallIndex = 0;
                MapPos pos = new MapPos(targetMapPos);
                //由目标点，向上追溯，直到到达起始点为止
                pathInfo.pathList.Add(targetMapPos);
                if (startMapPos == targetMapPos) {
                    pathInfo.pathList.Add(startMapPos);
                }
                else {
                    // Each step jumps to the cell's parent from the search just run. The loop
                    // stops when the start cell is reached.
                    do {
                        int x = mParentX[pos.x, pos.y];
                        int y = mParentY[pos.x, pos.y];
                        pos.x = x;
                        pos.y = y;
                        MapPos newPos = new MapPos(x, y);
                        pathInfo.pathList.Add(newPos);
                        // Walking from the target backwards, each wall seen overwrites the last
                        // one. The wall kept is therefore the one closest to the start, and
                        // wallIndex is its place in pathList.
                        if (EFCamera.instance.activeSceneManager is XCHighLimitSceneManger) {
                            EFBuilding building = mMapOverview[pos.x, pos.y];
                            if (building != null && building.objectID == EFObjectID.BID_Wall) {
                                wall = building;
                                wallIndex = pathInfo.pathList.Count - 1;
                            }
                        }
                    } while (pos.x != startMapPos.x || pos.y != startMapPos.y);
                }
                // Adds up the cumulative g value of every cell, not just the target's. A straight
                // line of g values 0, 10, 20 scores 30, so longer routes grow faster than their
                // length.
                foreach (MapPos p in pathInfo.pathList) {
                    int gCost = mGCost[p.x, p.y];
                    pathInfo.cost += gCost;
                }
                // Only friendly soldiers that cannot pass walls, in the high-limit scene, check
                // whether the wall really has to be broken.
                if (EFCamera.instance.activeSceneManager is XCHighLimitSceneManger && wall != null && army != null && 
                    army.friend && !army.throughWall) {
                    //假设与队长之间有墙,判断是否可以不用破墙
                    int index = wallIndex == pathInfo.pathList.Count - 1 ? wallIndex : wallIndex + 1;
                    //target x,y
                    Vector3 targetBuildVec = EFUtility.MapPosToWorldPos(pathInfo.pathList[index], ObjectType.OT_Building);

                    // If the target can be hit from that cell, the g values of the cells from the
                    // target up to that cell are taken back out of cost. Only the unit-side part
                    // is then counted, which favours this route in sorting.
                    if (EFUtility.InAttackRange(targetBuildVec, t.transform.position, army.attackComponent.range)) {
                        //不破墙
                        for (int i = 0; i < index; i++) {
                            MapPos p = pathInfo.pathList[i];
                            int gCost = mGCost[p.x, p.y];
                            pathInfo.cost -= gCost;
                        }
                    }
                    else {
                        //需要破墙
                        pathInfo.subTarget = pathInfo.target;
                        pathInfo.target = wall;
                        pathInfo.pathList.RemoveRange(0, wallIndex);
                    }
                }
                pathInfoList.Add(pathInfo);
            }
        }
        // No target gave a route. Friendly soldiers are marked for another search, and no path is
        // stored or message sent.
        if (pathInfoList.Count == 0) {
            if (army != null && army.friend) {
                army.needReseek = true;
            }
            return;
        }
        //按照路径长度排列一下，选择最近的一条路径
        pathInfoList.Sort(SortPathCompare);
        PathInfo pathCost = pathInfoList[0];
        //避免一个自动跟踪做重复工作
        if (pathCost.target != avatar.target) {
            avatar.target = pathCost.target;
        }
        // subTarget is only written when set, so a value from an earlier search stays when the new
        // route has none.
        if (pathCost.subTarget != null) {
            avatar.subTarget = pathCost.subTarget;
        }

        //1.考虑士兵第一个点

        //2.第一个点为墙，下一个是空，则第一个点为间隙可行走点，index ++
        
        //3.第一个点周围有空，则第一个点为间隙可行走点， index ++

        //3.1 有队长，直接走队长，结束

        //3.2 从第一个index 单位开始，循环处理

        //3.4 有墙，则要判断是否找过了边界点，找过了，则结束，否则 回到 3.2 的情况

        List<Vector3> path = new List<Vector3>();
        // Second pass. Cells with no building or a wall are open or wall cells, and any other
        // building is solid. Runs of cells between a start point and an end point are routed by
        // the micro finder; lone open or wall cells between runs become direct points.
        int len = pathCost.pathList.Count;
        MapPos startPos = new MapPos();
        MapPos endPos = new MapPos();
        MapPos nextPos = null;
        MapPos curPos = null;
        MapPos preCurPos = null;
        EFBuilding nextBuilding = null;
        EFBuilding curBuilding = null;
        EFBuilding preCurBuilding = null;
        bool findStart = false;
        bool findEnd = false;
        // Runs from len - 1 (the unit's cell) down to 0 (the target cell). next is the cell toward
        // the unit, pre the cell toward the target. nextPos and preCurPos keep their last value
        // when out of range.
        for (int i = len - 1; i >= 0; i--) {
            if (i + 1 != len) {
                nextPos = pathCost.pathList[i + 1];
                nextBuilding = mMapOverview[nextPos.x, nextPos.y];
            }
            curPos = pathCost.pathList[i];
            curBuilding = mMapOverview[curPos.x, curPos.y];
            if (i != 0) {
                preCurPos = pathCost.pathList[i - 1];
                preCurBuilding = mMapOverview[preCurPos.x, preCurPos.y];
            }
            if (!findStart) {
                // The first segment always starts at the unit's exact avatar-grid position. The
                // continue skips the end test for this cell.
                if (i == len - 1) {
                    //第一个点是队长
                    startPos = EFUtility.WorldPosToMapPos(avatar.transform.position, ObjectType.OT_Avatar);
                    findStart = true;
                    continue;
                }
                // A later segment starts at a cell that is open or a wall, with the unit-side
                // neighbour also open or a wall and the target-side neighbour a solid non-wall
                // building. It goes through world space to get the avatar-grid cell.
                if (nextBuilding == null || nextBuilding.objectID == EFObjectID.BID_Wall) {//下个点不存在或是墙
                    if (curBuilding == null || curBuilding.objectID == EFObjectID.BID_Wall) {//当前点不存在或是墙
                        if (preCurBuilding != null && preCurBuilding.objectID != EFObjectID.BID_Wall) {//上一个点不是墙
                            //说明当前位置是一个间隙可行走点，则参考其index也就是相当于把原始坐标系的偏移 与 偏移后的坐标是否相等
                            startPos = curPos;
                            Vector3 stp = EFUtility.MapPosToWorldPos(startPos, ObjectType.OT_Building);
                            startPos = EFUtility.WorldPosToMapPos(stp, ObjectType.OT_Avatar);

                            findStart = true;
                            continue;
                        }
                    }
                }
            }
            // The end test runs once a start is held, or always on the final cell so the target is
            // reached.
            if (findStart || i == 0) {
                if (!findEnd) {
                    // On the target cell the end comes from the target itself, not from the coarse
                    // cell.
                    if (i == 0) {//路径的终点 已经不满足攻击条件
                        // No segment is open, so the attack position goes straight into the path.
                        // When no fixed cell is known, the cell before the target is the reference
                        // position.
                        if (!findStart) {
                            Vector3 finalTargetV3 = Vector3.zero;
                            if (pathCost.targetPos == MapPos.Null) {
                                Vector3 nextPosV3 = EFUtility.MapPosToWorldPos(nextPos, ObjectType.OT_Building);
                                MapPos nextMapPos = EFUtility.WorldPosToMapPos(nextPosV3, ObjectType.OT_Avatar);
                                finalTargetV3 = pathCost.target.GetAttackPosition(avatar, nextMapPos);
                            } else {
                                finalTargetV3 = EFUtility.MapPosToWorldPos(pathCost.targetPos, ObjectType.OT_Avatar);
                            }
                            path.Add(finalTargetV3);
                        } else {
                            // With a segment open, the end is the fixed targetPos or the attack
                            // position seen from startPos, and the micro search below joins them.
                            if (pathCost.targetPos == MapPos.Null) {
                                Vector3 worldPosV3 = pathCost.target.GetAttackPosition(avatar, startPos);
                                endPos = EFUtility.WorldPosToMapPos(worldPosV3, ObjectType.OT_Avatar);
                            }
                            else {
                                endPos = pathCost.targetPos;
                            }
                            findEnd = true;
                        }
                    }
                    else if ((nextBuilding != null && nextBuilding.objectID != EFObjectID.BID_Wall) || i == len - 2) {//下个点存在且不是墙
                        // A segment ends at an open or wall cell whose target-side neighbour is
                        // also open or a wall. Either its unit-side neighbour is a solid building,
                        // or it is the first cell after the unit's own cell.
                        if (curBuilding == null || curBuilding.objectID == EFObjectID.BID_Wall) {//当前点不存在或是墙
                            if (preCurBuilding == null || preCurBuilding.objectID == EFObjectID.BID_Wall) {//上一个点不存在或是墙
                                endPos = curPos;
                                Vector3 edp = EFUtility.MapPosToWorldPos(endPos, ObjectType.OT_Building);
                                endPos = EFUtility.WorldPosToMapPos(edp, ObjectType.OT_Avatar);
                                findEnd = true;
                            }
                        }
                    }
                }
            }
            // The micro route for startPos to endPos is appended, and both flags clear so the next
            // segment can begin. If the micro search fails, the flags stay set.
            if (findStart && findEnd && mMicroPathFinder.FindPath(startPos, endPos) == AStarResult.FOUND) {
                path.AddRange(mMicroPathFinder.pathList);
                findStart = false;
                findEnd = false;
            }
            else if (!findStart && !findEnd && i != 0 && i != len - 1) {
                //墙或不可行走点
                if (curBuilding == null || curBuilding.objectID == EFObjectID.BID_Wall) {
                    // Outside any segment, open or wall cells add their building-grid world
                    // position directly. The unit walks through them in straight lines.
                    Vector3 passWall = EFUtility.MapPosToWorldPos(pathCost.pathList[i], ObjectType.OT_Building);
                    path.Add(passWall);
                }
            }
        }

        //寻路后的最优化
        SmoothPath(path);

        // Replaces any earlier path for this unit instead of adding a second entry.
        if (mPathBank.ContainsKey(avatar.uID)) {
            mPathBank.Remove(avatar.uID);
        }
        mPathBank.Add(avatar.uID, path);
        // The unit's uID is passed as both sender and receiver.
        MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, avatar.uID, avatar.uID, 0);
    }
    //寻路后的最优化
    private void SmoothPath(List<Vector3> path) {
        // Works greedily on point triples. If every cell that the supercover line from point i to
        // point i + 2 touches is walkable on the micro grid, point i + 1 is dropped and i is
        // tested again. Otherwise i moves on. Example A, B, C, D with A–C clear and A–D blocked
        // gives A, C, D. The first and last points are never removed, and lists shorter than three
        // are left as they are.
        int curPointIndex = 0;
        //两点间可直线通行时，删除中间点
        while (curPointIndex + 2 < path.Count) {
            Vector3 p1 = path[curPointIndex];
            Vector3 p2 = path[curPointIndex + 2];
            MapPos p1Map = EFUtility.WorldPosToMapPos(p1, ObjectType.OT_Avatar);
            MapPos p2Map = EFUtility.WorldPosToMapPos(p2, ObjectType.OT_Avatar);
            List<MapPos> posList = EFUtility.Bresenham_SuperCover(p1Map, p2Map);
            bool isValid = true;
            for (int i = 0; i < posList.Count; i++) {
                if (!IsWalkable(posList[i])) {
                    isValid = false;
                    break;
                }
            }
            if (isValid) {
                path.RemoveAt(curPointIndex + 1);
            }
            else {
                curPointIndex ++;
            }
        }
    }

    //士兵：1.墙 优先   2.按路径长度
    //队长：按路径长度
    private int SortPathCompare(PathInfo path1, PathInfo path2) {
        // For the BombTrojans unit, wall targets come first. Between two walls, a wall swapped in
        // for a blocked target (subTarget set) comes first, then the lower cost. After that, Army
        // targets beat non-Army targets, and lower cost wins. It never returns 0: equal costs
        // return 1.
        if (mAvatar.objectID == EFObjectID.AID_BombTrojans) {
            if (path1.target.objectID == EFObjectID.BID_Wall && path2.target.objectID == EFObjectID.BID_Wall) {
                if (path1.subTarget != null && path2.subTarget == null) {
                    return -1;
                }
                if (path1.subTarget == null && path2.subTarget != null) {
                    return 1;
                }
                if (path1.cost < path2.cost) {
                    return -1;
                }
                return 1;
            }
            if (path1.target.objectID == EFObjectID.BID_Wall) {
                return -1;
            }
            if (path2.target.objectID == EFObjectID.BID_Wall) {
                return 1;
            }
        }
        if (path1.target is Army && !(path2.target is Army)) {
            return -1;
        }
        if (!(path1.target is Army) && path2.target is Army) {
            return 1;
        }
        if (path1.cost < path2.cost) {
            return -1;
        }
        return 1;
    }
    /// <summary>
    /// 判断寻路上下左右边缘是否在地图外 
    /// </summary>
    /// <param name="rect"></param>
    /// <returns></returns>
    public bool CheckBorder(MapRect rect) {
        return mMicroPathFinder.CheckBorder(rect);
    }
    public bool CheckBorder(MapPos pos) {
        return mMicroPathFinder.CheckBorder(pos);
    }
    /// <summary>
    /// 更新寻路数据
    /// </summary>
    /// <param name="rect"></param>
    /// <param name="objectID"></param>
    /// <param name="newOperate"></param>
    public void UpdateGraph(MapRect rect, EFObjectID objectID, bool newOperate = true) {
        // Only the micro grid is updated. The coarse search reads wall cells from mMapOverview
        // during each run.
        mMicroPathFinder.UpdateGraph(rect, objectID, newOperate);
    }
    /// <summary>
    /// 是否可行走
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public bool IsWalkable(MapPos pos) {
        // SmoothPath uses this, so straight-line shortcuts are checked on the micro grid in avatar
        // coordinates.
        return mMicroPathFinder.IsWalkable(pos);
    }
    /// <summary>
    /// 格子是否可以走到
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public bool CanBeArrive(MapPos pos) {
        return mMicroPathFinder.CanBeArrive(pos);
    }
    /// <summary>
    /// 获得可以走到的最近的周围坐标
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public MapPos GetWalkableSurround(MapPos pos) {
        return mMicroPathFinder.GetWalkableSurround(pos);
    }

    /// <summary>
    /// Returns null when the unit has no stored path. Otherwise it returns the same list object
    /// held in mPathBank.
    /// </summary>
    public List<Vector3> GetPath(int pathFinderID) {
        List<Vector3> path = null;
        if (mPathBank.ContainsKey(pathFinderID)) {
            path = mPathBank[pathFinderID];
        }
        return path;
    }

    /// <summary>
    /// Empties the base data, all stored paths and the micro finder together.
    /// </summary>
    public override void Clear() {
        base.Clear();
        mPathBank.Clear();
        mMicroPathFinder.Clear();
    }

    /// <summary>
    /// Binary-heap A* over the coarse grid with eight moves, where every cell is passable.
    /// mOpenList holds item ids in heap order from index 1. mOpenX/mOpenY, mHCost and mFCost are
    /// indexed by item id, while mGCost, mParentX/Y and mWhichList are indexed by cell.
    /// </summary>
    public override AStarResult FindPath(MapPos startMapPos, MapPos targetMapPos) {
        // A start or target outside the map gives NONEXISTENT before any array is touched.
        if (!XCMapManager.instance.CheckMapBorder(startMapPos) || !XCMapManager.instance.CheckMapBorder(targetMapPos)) {
            return AStarResult.NONEXISTENT;
        }
        // Returns at once, leaving the parent arrays as the last run left them. The caller handles
        // this case without reading them.
        if (startMapPos.x == targetMapPos.x && startMapPos.y == targetMapPos.y) {
            return AStarResult.FOUND;
        }
        mGCost[startMapPos.x, startMapPos.y] = 0;
        // mWhichList is never cleared. Each run marks cells with new values, onClosedList and
        // onClosedList - 1, so marks from earlier runs match neither. The counter restarts before
        // it grows very large.
        if (onClosedList > 1000000) {
            onClosedList = 10;
        }
        // we increment onOpenList, onClosedList by 2 so that it's unique compared to the previous run
        onClosedList = onClosedList + 2;
        int onOpenList = onClosedList - 1;
        //新加入开集的节点编号
        int g = 0;
        AStarResult result = AStarResult.NONEXISTENT;
        //标记open下标
        int numOpenListItems = 1;
        mOpenList[1] = 1;
        mOpenX[1] = startMapPos.x;
        mOpenY[1] = startMapPos.y;
        do {
            if (numOpenListItems != 0) {
                //从开集中取出顶点
                int x = mOpenX[mOpenList[1]];
                int y = mOpenY[mOpenList[1]];
                mWhichList[x, y] = onClosedList;
                numOpenListItems--;
                mOpenList[1] = mOpenList[numOpenListItems + 1];
                //重建开集堆
                //当前父节点下标
                int v = 1;
                do {
                    //三节点排序
                    int u = v;
                    //存在左子树和右子树
                    if (2 * u + 1 <= numOpenListItems) {
                        // Swaps with the smaller child. With >=, equal costs also move down.
                        if (mFCost[mOpenList[u]] >= mFCost[mOpenList[2 * u]]) {
                            v = 2 * u;
                        }
                        if (mFCost[mOpenList[v]] >= mFCost[mOpenList[2 * u + 1]]) {
                            v = 2 * u + 1;
                        }
                    }
                        //只存在左子树
                    else if (2 * u <= numOpenListItems) {
                        if (mFCost[mOpenList[u]] >= mFCost[mOpenList[2 * u]]) {
                            v = 2 * u;
                        }
                    }
                    if (u != v) {
                        //交换坐标index 属性不变
                        int itemTemp = mOpenList[u];
                        mOpenList[u] = mOpenList[v];
                        mOpenList[v] = itemTemp;
                    }
                    else {
                        break;
                    }
                } while (true);

                //检查周围8个单元，记住边界处理
                for (int dx = x - 1; dx <= x + 1; dx++)
                    for (int dy = y - 1; dy <= y + 1; dy++) {
                        //分离出上下左右边界
                        if (dx == -1 || dy == -1 || dx == width || dy == height) {
                            continue;
                        }
                        if (mWhichList[dx, dy] == onClosedList) {
                            //该格子已经处理过
                            continue;
                        }

                        if (mWhichList[dx, dy] != onOpenList) {
                            //该格子未加入过open 列表
                            //得到的opennode属性还是open 属性
                            g++;
                            //以下要保证所有有序
                            int m = ++numOpenListItems;
                            mOpenList[m] = g;
                            mOpenX[g] = dx;
                            mOpenY[g] = dy;

                            int deltaG = 0;
                            // Diagonal steps cost 14 and straight ones 10. Entering a standing
                            // wall adds 120, or 30 for BombTrojans, so a straight step into a wall
                            // costs 130 and a detour of up to twelve straight steps is cheaper.
                            if (Mathf.Abs(dx - x) == 1 && Mathf.Abs(dy - y) == 1) {
                                deltaG = 14;
                            }
                            else {
                                deltaG = 10;
                            }
                            int botDamage = mAvatar.objectID == EFObjectID.AID_BombTrojans ? 30: 120;
                            EFBuilding mapBuild = mMapOverview[dx, dy];
                            if (mapBuild != null && mapBuild.objectID == EFObjectID.BID_Wall && mapBuild.State != EFStateID.STATE_Destroy) {
                                deltaG += botDamage;
                            }
                            mGCost[dx, dy] = mGCost[x, y] + deltaG;
                            //通过g 计算f
                            mHCost[mOpenList[m]] = EFUtility.Manhattan(new MapPos(dx, dy), targetMapPos);
                            mFCost[mOpenList[m]] = mGCost[dx, dy] + mHCost[mOpenList[m]];

                            //记录父索引
                            mParentX[dx, dy] = x;
                            mParentY[dx, dy] = y;

                            //加入堆中小的上移
                            while (m != 1) {
                                if (mFCost[mOpenList[m]] <= mFCost[mOpenList[m / 2]]) {
                                    //交换索引
                                    int itemTemp = mOpenList[m / 2];
                                    mOpenList[m / 2] = mOpenList[m];
                                    mOpenList[m] = itemTemp;
                                    m /= 2;
                                }
                                else {
                                    break;
                                }
                            }
                            mWhichList[dx, dy] = onOpenList;
                        }
                        else {
                            //当前节点属于open列表的结点，若新路径更短则更新g值并重建堆
                            int deltaG = 0;
                            if (Mathf.Abs(dx - x) == 1 && Mathf.Abs(dy - y) == 1) {
                                deltaG = 14;
                            }
                            else {
                                deltaG = 10;
                            }

                            int botDamage = mAvatar.objectID == EFObjectID.AID_BombTrojans ? 30 : 120;
                            EFBuilding mapBuild = mMapOverview[dx, dy];
                            if (mapBuild != null && mapBuild.objectID == EFObjectID.BID_Wall && mapBuild.State != EFStateID.STATE_Destroy) {
                                deltaG += botDamage;
                            }
                            int tempG = mGCost[x, y] + deltaG;
                            if (tempG < mGCost[dx, dy]) {
                                //只有父迭代子的情况下，调整坐标堆
                                mParentX[dx, dy] = x;
                                mParentY[dx, dy] = y;
                                mGCost[dx, dy] = tempG;
                                // Finding the item is a linear scan over the heap. Only a lower f
                                // is possible here, so sifting up is enough.
                                for (int j = 1; j <= numOpenListItems; j++) {
                                    //已经加入open列表
                                    if (mOpenX[mOpenList[j]] == dx && mOpenY[mOpenList[j]] == dy) {
                                        mFCost[mOpenList[j]] = mGCost[dx, dy] + mHCost[mOpenList[j]];
                                        int n = j;
                                        while (n != 1) {
                                            if (mFCost[mOpenList[n]] <= mFCost[mOpenList[n / 2]]) {
                                                int par = mOpenList[n / 2];
                                                mOpenList[n / 2] = mOpenList[n];
                                                mOpenList[n] = par;
                                                n /= 2;
                                            }
                                            else {
                                                break;
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }

            }
            else {
                result = AStarResult.NONEXISTENT;
                break;
            }
            // The search stops as soon as the target is placed on the open list, before it is
            // expanded. The parent chain is whatever was recorded at that moment.
            if (mWhichList[targetMapPos.x, targetMapPos.y] == onOpenList) {
                result = AStarResult.FOUND;
                break;
            }
        } while (true);
        return result;
    }
}
