/*
 * Spawns natural objects onto the map at timed intervals and shows floating loot counts.
 * RespawnNatural turns the time since the player's stored nature timestamp into a number of spawns
 * and marks every current building's footprint in a private tile grid. For each spawn it then
 * picks a type by level-bracketed probability, a random position, and the nearest free spot found
 * by a spiral search against that grid. Each new object's footprint is marked at once, so later
 * spawns in the same call avoid it. XCMapManager is used here only for its bounds checks, not its
 * occupancy grid.
 */
using UnityEngine;

public class XCNaturalManager : MonoBehaviour
{
    static XCNaturalManager mInstance;
    public static XCNaturalManager instance
    {
        get
        {
            if (XCNaturalManager.mInstance == null)
            {
               
            }
            return XCNaturalManager.mInstance;
        }
    }

    public bool debug = false;

    // 是否可以出现自然物Debug
    TileState[,] mNotRespawnArea; //MAPSIZE

    void Awake()
    {
        mInstance = this;
        mNotRespawnArea = new TileState[(int)EFSystemConfig.MAPSIZE, (int)EFSystemConfig.MAPSIZE];
    }

    public void RespawnNatural(int naturalCount)
    {
        double timeStamp = XCPlayerManager.instance.Player.GetNatureTime();
        int respawnSeconds = EFUtility.GetNaturalPreData().respawnSeconds;
        // Seconds elapsed since the stored nature timestamp, measured against the server clock.
        double gapSeconds = EFGlobal.ServerTimeStamp - timeStamp;

        // Calc create count
        int createCount = (int)gapSeconds / respawnSeconds;
        // The timestamp advances only by whole intervals, 240 in that example, so the leftover 10
        // seconds count toward the next call. It advances by the full count before the cap below
        // is applied.
        XCPlayerManager.instance.Player.SetNatureTime(XCPlayerManager.instance.Player.GetNatureTime() + createCount * respawnSeconds);

        // Room left under countMax given the naturalCount already present; a count of 4 with room
        // for 3 is cut to 3.
        int limit = EFUtility.GetNaturalPreData().countMax - naturalCount;
        createCount = Mathf.Clamp(createCount, 0, limit);
        if (createCount == 0)
            return;

        // Mark the obstacle
        foreach (EFBuilding item in EFCamera.instance.activeSceneManager.GetBuildingList())
        {
            MapRect rect = item.BuildingAreaRect;
            for (int w = 0; w != rect.width; ++w)
            {
                for (int h = 0; h != rect.height; ++h)
                {
                    int x = rect.leftTop.x + w;
                    int y = rect.leftTop.y + h;
                    // Footprint cells that fall outside the grid are skipped rather than indexed.
                    if (!XCMapManager.instance.CheckMapBorder(new MapPos(x, y)))
                        continue;

                    mNotRespawnArea[x, y] = TileState.OCCUPANCY;
                }
            }
        }

        // Get Respawn Probability
        NaturalRespawnProbData[] respawnProb = EFUtility.GetNaturalPreData().respawnProbability;
        RespawnData[] respawnData = null;
        // Brackets are checked in order and the first whose levelMax exceeds the player level is
        // used; a player at or above every bracket falls back to the last one.
        for (int i = 0; i < respawnProb.Length; ++i)
        {
            if (XCPlayerManager.instance.Player.GetLevel() < respawnProb[i].levelMax)
            {
                respawnData = respawnProb[i].respawnData;
                break;
            }
        }
        if (respawnData == null)
            respawnData = respawnProb[respawnProb.Length - 1].respawnData;

        for (int i = 0; i < createCount; ++i)
        {
            // 1、use probability to get type
            EFObjectID type = EFObjectID.ID_None;

            float prob = Random.value;  // value [0.0, 1.0]
            // The probability values act as ascending cumulative thresholds: with 0.3 and 0.7, a
            // draw of 0.5 picks the second type, while a draw of 0.8 picks nothing and this spawn
            // is skipped.
            for (int j = 0; j < respawnData.Length; ++j)
            {
                if (prob < respawnData[j].probability)
                {
                    type = respawnData[j].objectID;
                    break;
                }
            }
            if (type == EFObjectID.ID_None)
                continue;

            NaturalBasePredefinedData preData = EFUtility.GetNaturalPreData().GetData(type);

            // 2、random a ground position
            int width   = preData.buildingWidth;
            int height  = preData.buildingHeight;
            // Random.Range with ints excludes its upper bound, so x lies in 0..MAPSIZE-width and
            // the footprint fits; with MAPSIZE 40 and width 2 that is 0..38.
            int x = Random.Range(0, (int)EFSystemConfig.MAPSIZE + 1 - width);
            int y = Random.Range(0, (int)EFSystemConfig.MAPSIZE + 1 - height);

            MapPos tilePos = new MapPos(x, y);

            // 3、find empty position
            if (!FindEmptyPos(ref tilePos, width, height))
                continue;

            // Created at the spot the spiral search found and flagged Dirty; a spawn with no free
            // spot was skipped above and is not retried.
            EFNatural nature = EFCamera.instance.activeSceneManager.OnCreate(new BuildingData(type, 0, tilePos, EFStateID.STATE_Idle)) as EFNatural;
            nature.Dirty = true;

            // 4、mark the occupancy area
            MapRect rect = nature.BuildingAreaRect;
            for (int w = 0; w != rect.width; ++w)
            {
                for (int h = 0; h != rect.height; ++h)
                {
                    int mapX = rect.leftTop.x + w;
                    int mapY = rect.leftTop.y + h;
                    if (!XCMapManager.instance.CheckMapBorder(new MapPos(mapX, mapY)))
                        continue;

                    mNotRespawnArea[mapX, mapY] = TileState.OCCUPANCY;
                }
            }
        }
        return;
    }

    public void ShowLootResource(float yOffset, Resource resource, int count, Vector3 pos)
    {
        GameObject obj = new GameObject();
        obj.transform.parent = transform;
        ResourceCount rc = obj.AddComponent<ResourceCount>();
        rc.Init(yOffset, resource, count, pos);
    }

    public void Clear()
    {
        // Destroy takes effect at the end of the frame, so childCount and the indices stay stable
        // while this loop runs.
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform child = transform.GetChild(i);
            Destroy(child.gameObject);
        }
    }

    // 寻找合适位置
    bool FindEmptyPos(ref MapPos pos, int width, int height)
    {
        // Spiral loop
        int range = 0;
        // Same ring-by-ring perimeter search as XCMapManager.FindEmptyPos, but tested against the
        // spawn grid, and on success the result is written back through ref pos.
        MapRect mapRect = new MapRect();
        mapRect.width = width;
        mapRect.height = height;
        while (true)
        {
            for (int x = pos.x - range; x <= pos.x + range; ++x)
            {
                for (int y = pos.y - range; y <= pos.y + range; ++y)
                {
                    if (x > (pos.x - range) && x < (pos.x + range) &&
                        (y != (pos.y - range) && y != (pos.y + range)))
                        continue;
                    if (y > (pos.y - range) && y < (pos.y + range) &&
                        (x != (pos.x - range) && x != (pos.x + range)))
                        continue;

                    mapRect.leftTop = new MapPos(x, y);
                    if (IsOccupancy(mapRect))
                        continue;

                    pos = mapRect.leftTop;
                    return true;
                }
            }
            range++;

            // The search gives up only once the ring plus the footprint extends past all four grid
            // edges, so the whole grid has been covered; until then it keeps growing with no fixed
            // ring limit.
            if (pos.x - range < 0 && pos.x + range + width > (int)EFSystemConfig.MAPSIZE &&
                pos.y - range < 0 && pos.y + range + height > (int)EFSystemConfig.MAPSIZE)
                return false;
            continue;
        }
    }

    // 检查是否被占用
    bool IsOccupancy(MapRect rect)
    {
        // Any part outside the grid counts as occupied; no two-cell margin is applied here, unlike
        // building placement.
        if (!XCMapManager.instance.CheckMapBorder(rect))
            return true;

        for (int w = 0; w != rect.width; ++w)
        {
            for (int h = 0; h != rect.height; ++h)
            {
                int x = rect.leftTop.x + w;
                int y = rect.leftTop.y + h;
                if (mNotRespawnArea[x, y] == TileState.OCCUPANCY)
                    return true;
            }
        }
        return false;
    }
}
