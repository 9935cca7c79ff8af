/*
 * Finds a tile path with A* on a fixed 132×132 grid and keeps, for each tile, whether it is
 * walkable and which object sits on it. UpdateGraph and Clear write that grid, and FindPath reads
 * it. FindPath also works through cost, parent and open/closed arrays that it shares with
 * AStarPathBase. A successful search leaves its route in mPathList as world positions from start
 * to target. Start must run before any other call, because it allocates the grid and the list. The
 * smaller helpers tell whether a tile can be reached and find the nearest walkable tile along the
 * four axes.
 */
using UnityEngine;
using System.Collections.Generic;

//使用A*算法计算最佳路径
//本路径计算算法为先计算出宏观路径再细分出微观路径，本类属于微观路径计算

public class AStarPathMicro : AStarPathBase {
    /// <summary>
    /// Grid cell state: tileState decides whether the search may pass, and objectID lets wall tiles
    /// be crossed at a higher cost.
    /// </summary>
    public struct TileUnit {
        public TileState tileState;
        public EFObjectID objectID;
    }

    /// <summary>
    /// Indexed [x, y] over width × height, and holds default values until UpdateGraph or Clear
    /// writes to it.
    /// </summary>
    protected TileUnit[,] mWalkAblity;
    protected List<Vector3> mPathList;

    /// <summary>
    /// Returns the same list object each time; a successful FindPath clears and refills it, and a
    /// failed one leaves the previous route in place.
    /// </summary>
    public List<Vector3> pathList {
        get {
            return mPathList;
        }
    }

    protected override void Start()
    {
        // Width and height are set before base.Start runs.
        width = 132;
        height = 132;
        mWalkAblity = new TileUnit[width, height];
        mPathList = new List<Vector3>();
        base.Start();
    }

    /// <summary>
    /// 计算路径
    /// </summary>
    /// <returns></returns>	
    public override AStarResult FindPath(MapPos startMapPos, MapPos targetMapPos) {
        if (!CheckBorder(startMapPos) || !CheckBorder(targetMapPos)) {
            return AStarResult.NONEXISTENT;
        }
        // Start equal to target counts as no path, not as an empty route.
        if (startMapPos.x == targetMapPos.x && startMapPos.y == targetMapPos.y) {
            return AStarResult.NONEXISTENT;
        }
        // The target is rejected when neither it nor any of its eight neighbours is walkable,
        // except when it is a wall.
        if (!CanBeArrive(targetMapPos) && mWalkAblity[targetMapPos.x,targetMapPos.y].objectID != EFObjectID.BID_Wall) {
            return AStarResult.NONEXISTENT;
        }

        // mWhichList is never cleared; each run instead marks tiles with fresh values. For
        // example, onClosedList 10 becomes 12, so the open mark is 11 and stale marks 9 and 10
        // from the last run match neither; the counter wraps back to 10 past one million.
        if (onClosedList > 1000000) {
            onClosedList = 10;
        }
        // we increment onOpenList, onClosedList by 2 so that it's unique compared to the previous run
        onClosedList = onClosedList + 2;
        int onOpenList = onClosedList - 1;
        //新加入开集的节点编号
        int g = 0;
        AStarResult result = AStarResult.NONEXISTENT;
        mGCost[startMapPos.x, startMapPos.y] = 0;
        //标记open下标
        int numOpenListItems = 1;
        // The open list is a 1-based binary min-heap of item ids ordered by mFCost, and
        // mOpenX/mOpenY map an item id back to its tile; slot 1 holds the start tile.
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
                // Pops the root by moving the last heap entry into slot 1; the loop below sifts it
                // down, swapping with the child whose f is not larger.
                mOpenList[1] = mOpenList[numOpenListItems+1];
                //重建开集堆
                //当前父节点下标
                int v = 1;
                do {
                    //三节点排序
                    int u = v;
                    //存在左子树和右子树
                    if (2*u+1 <numOpenListItems+1) {
                        if (mFCost[mOpenList[u]] >= mFCost[mOpenList[2 * u]]) {
                            v = 2 * u;
                        }
                        if (mFCost[mOpenList[v]] >= mFCost[mOpenList[2 * u + 1]]) {
                            v = 2 * u+1;
                        }
                    }
                    //只存在左子树
                    else if (2*u < numOpenListItems+1) {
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
                            // Skips only cells just outside the grid, which is enough because x
                            // and y are always inside it.
                            continue;
                        }
                        if (mWhichList[dx, dy] == onClosedList) {
                            //该格子已经处理过
                            continue;
                        }
                        // Blocked tiles are skipped unless they are walls (crossed at a penalty)
                        // or the target itself, so a blocked target can still be entered.
                        if (mWalkAblity[dx, dy].tileState == TileState.UNWALKABLE && mWalkAblity[dx,dy].objectID != EFObjectID.BID_Wall && !targetMapPos.Equals(dx, dy)) {
                            //通过这个格子走不到终点 直接跳过
                            continue;
                        }
                        // A tile not yet on this run's open list gets a new item id g, a slot at
                        // the end of the heap, and its costs and parent.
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
                            // A diagonal step costs 14 and a straight step 10; entering a wall
                            // adds 120, so a diagonal step into a wall costs 134.
                            if (Mathf.Abs(dx - x) == 1 && Mathf.Abs(dy - y) == 1) {
                                deltaG = 14;
                            }
                            else {
                                deltaG = 10;
                            }
                            if (mWalkAblity[dx, dy].objectID == EFObjectID.BID_Wall) {
                                deltaG += 120;
                            }
                            mGCost[dx, dy] = mGCost[x, y] + deltaG;
                            //通过g 计算f
                            mHCost[mOpenList[m]] = EFUtility.Manhattan(new MapPos(dx, dy), targetMapPos);
                            mFCost[mOpenList[m]] = mGCost[dx, dy] + mHCost[mOpenList[m]];
                            
                            //record node parent
                            mParentX[dx, dy] = x;
                            mParentY[dx, dy] = y;

                            //加入堆中小的上移
                            while (m != 1) {
                                if (mFCost[mOpenList[m]] <= mFCost[mOpenList[m / 2]]) {
                                    //交换索引
                                    int itemTemp = mOpenList[m / 2];
                                    mOpenList[m / 2] = mOpenList[m];
                                    mOpenList[m] = itemTemp;
                                    m = m / 2;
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
                            if (Mathf.Abs(dx-x) == 1 && Mathf.Abs(dy-y) == 1) {
                                    deltaG = 14;
                            }
                            else {
                                deltaG = 10;
                            }
                            if (mWalkAblity[dx, dy].objectID == EFObjectID.BID_Wall) {
                                deltaG += 120;
                            }
                            // The tile is already open, so it is re-parented only when reaching it
                            // through x,y gives a strictly lower g.
                            int tempG = mGCost[x, y] + deltaG;
                            if (tempG < mGCost[dx, dy]) {
                                //只有父迭代子的情况下，调整坐标堆
                                mParentX[dx, dy] = x;
                                mParentY[dx, dy] = y;
                                mGCost[dx, dy] =  tempG;
                                // Finds the tile's heap slot by a linear scan, then sifts it up
                                // only, since its f can only have gone down.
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
                                                n = n / 2;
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

            } else {
                // An empty open list means every reachable tile was closed without reaching the
                // target.
                result = AStarResult.NONEXISTENT;
                break;
            }
            // The search stops as soon as the target is put on the open list, not when it is
            // popped.
            if (mWhichList[targetMapPos.x, targetMapPos.y] == onOpenList) {
                result = AStarResult.FOUND;
                break;
            }
        } while (true);

        if (result == AStarResult.FOUND) {
            //绘制出来
            mPathList.Clear();
            // Follows parent links from the target back to the start, then reverses them. For
            // example, start (0,0) to target (2,1) gives [(2,1),(1,0),(0,0)], which becomes
            // start-first; both ends are included.
            MapPos pos = new MapPos(targetMapPos);
            Vector3 vec = EFUtility.MapPosToWorldPos(pos, ObjectType.OT_Avatar);
            mPathList.Add(vec);
            do {
                int l = mParentX[pos.x, pos.y];
                pos.y = mParentY[pos.x, pos.y];
                pos.x = l;
                vec = EFUtility.MapPosToWorldPos(pos, ObjectType.OT_Avatar);
                mPathList.Add(vec);
            } while (pos.x != startMapPos.x || pos.y != startMapPos.y);

            mPathList.Reverse(0, mPathList.Count);
        }
        return result;
    }

    /// <summary>
    /// 判断寻路上下左右边缘是否在地图外 
    /// </summary>
    /// <param name="rect"></param>
    /// <returns></returns>
    public bool CheckBorder(MapRect rect) {
        // The right and bottom edges are exclusive: on the 132-wide grid, leftTop.x 130 with width
        // 2 passes, and width 3 fails.
        if (rect.leftTop.x < 0 || rect.leftTop.x + rect.width > width || 
            rect.leftTop.y < 0 || rect.leftTop.y + rect.height > height) {
            return false;
        }
        return true;
    }
    public bool CheckBorder(MapPos pos) {
        if (pos.x < 0 || pos.x > width - 1 || pos.y < 0 || pos.y > height - 1) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// 更新寻路数据
    /// </summary>
    /// <param name="rect"></param>
    /// <param name="objectID"></param>
    public void UpdateGraph(MapRect rect, EFObjectID objectID, bool newOperate = true) {
        if (!CheckBorder(rect)) {
			return;
		}

        TileState ts = TileState.UNWALKABLE;
        if (!newOperate) {
            ts = TileState.WALKABLE;
            objectID = EFObjectID.ID_None;
        }
        for (int i = 0; i != rect.width; i++) {
            for (int j = 0; j != rect.height; j++) {
                int rx = rect.leftTop.x + i;
                int ry = rect.leftTop.y + j;
                mWalkAblity[rx,ry].tileState = ts;
                mWalkAblity[rx,ry].objectID = objectID;
            }
        }
    }
    /// <summary>
    /// 是否可行走
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public bool IsWalkable(MapPos pos) {
        // The position is not range-checked, so callers must pass a tile inside the grid.
        if (mWalkAblity[pos.x,pos.y].tileState == TileState.WALKABLE) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 格子是否可以走到
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public bool CanBeArrive(MapPos pos) {
        // Checks the 3×3 block that includes pos itself; pos must lie inside the grid, since only
        // indices one step past an edge are skipped.
        for (int i = pos.x - 1; i <= pos.x + 1; i++) {
            for (int j = pos.y - 1; j <= pos.y + 1; j++) {
                if (i == -1 || j == -1 || i == width || j == height) {
                    continue;
                }
                if (IsWalkable(new MapPos(i, j))) {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// 获得可以走到的最近的周围坐标
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public MapPos GetWalkableSurround(MapPos pos) {
        // Scans left, right, up and down, with up meaning decreasing y, and returns the hit
        // reached past the fewest blocked tiles. If no direction finds a walkable tile, lws is
        // empty and lws[0] throws ArgumentOutOfRangeException.
        List<WalkableSurround> lws = new List<WalkableSurround>();
        SearchWalkableSurround(Direct.Left, pos, lws);
        SearchWalkableSurround(Direct.Right, pos, lws);
        SearchWalkableSurround(Direct.Up, pos, lws);
        SearchWalkableSurround(Direct.Down, pos, lws);
        lws.Sort(SortWalkableSurround);
        return lws[0].pos;
    }
    /// <summary>
    /// dis counts the blocked tiles passed before the walkable one. From (5,5) going left, with
    /// (4,5) blocked and (3,5) walkable, it records (3,5) with dis 1; running off the map adds
    /// nothing.
    /// </summary>
    private void SearchWalkableSurround(Direct direct, MapPos pos, List<WalkableSurround> list) {
        WalkableSurround ws;
        ws = new WalkableSurround();
        ws.dis = 0;
        MapPos curPos = new MapPos(pos);
        while (true) {
            switch (direct) {
                case Direct.Left: {
                        curPos.x--;
                        break;
                    }
                case Direct.Right: {
                        curPos.x++;
                        break;
                    }
                case Direct.Up: {
                        curPos.y--;
                        break;
                    }
                case Direct.Down: {
                        curPos.y++;
                        break;
                    }
            }
            if (curPos.x == -1 || curPos.y == -1 || curPos.x == width || curPos.y == height) {
                //超出地图
                break;
            }
            if (IsWalkable(curPos)) {
                ws.pos = curPos;
                list.Add(ws);
                break;
            }
            else {
                ws.dis++;
            }
        }
    }
    private struct WalkableSurround {
        public MapPos pos;
        public int dis;
    }
    /// <summary>
    /// Orders by ascending dis; it never returns 0, so entries with equal dis are sorted in no
    /// fixed order.
    /// </summary>
    private int SortWalkableSurround(WalkableSurround ws1, WalkableSurround ws2) {
        if (ws1.dis < ws2.dis) {
            return -1;
        }
        return 1;
    }

    /// <summary>
    /// After the base reset, every tile becomes walkable with ID_None.
    /// </summary>
    public override void Clear() {
        base.Clear();
        for (int i = 0; i < width; i++) {
            for (int j = 0; j != height; j++) {
                mWalkAblity[i, j].tileState = TileState.WALKABLE;
                mWalkAblity[i, j].objectID = EFObjectID.ID_None;
            }
        }
    }
}
