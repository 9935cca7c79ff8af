/*
 * Keeps a square occupancy grid of MAPSIZE by MAPSIZE cells and answers placement questions
 * against it. Each cell holds the EFBuilding that covers it, or null. UpdateGraph writes or clears
 * a building's footprint. IsOccupancy and the edit variants test a rectangle, and FindEmptyPos
 * walks outward in square rings until IsOccupancy reports a free spot. Two border rules apply: the
 * map border is the grid itself, while the building border also keeps a two-cell margin on every
 * side.
 */
using UnityEngine;

public class XCMapManager : MonoBehaviour
{
    /// <summary>
    /// Default number of rings FindEmptyPos examines beyond the starting cell.
    /// </summary>
    const   int SEARCH_RANGE_MAX    = 20;
    /// <summary>
    /// Cells kept free between a building and the left/right and top/bottom map edges; see
    /// CheckBuildingBorder.
    /// </summary>
    const   int mWidthDiff          = 2;
    const   int mHeightDiff         = 2;


    /// <summary>
    /// Set in Awake; the getter returns null until then.
    /// </summary>
    static XCMapManager mInstance;
    public static XCMapManager instance
    {
        get
        {
            if (XCMapManager.mInstance == null)
            {
            }
            return XCMapManager.mInstance;
        }
    }

    public bool drawObstacle = false;
    public bool drawMacroGrid = false;
    public bool drawMicroGird = false;

    public EFBuilding[,] arrayMap
    {
        get { return mArrayMap; }
    }
    /// <summary>
    /// Indexed [x, y], and allocated only in Awake; one building reference is stored in every cell
    /// of its footprint.
    /// </summary>
    EFBuilding[,] mArrayMap;

    void Awake()
    {
        mInstance = this;
        mArrayMap = new EFBuilding[(int)EFSystemConfig.MAPSIZE, (int)EFSystemConfig.MAPSIZE];
    }

    /// <summary>
    /// Tests rings at distance 0, 1, ... up to searchRange around pos, so the default tries 21
    /// rings. Within a ring x runs outer and y inner, and the first free leftTop wins. If no ring
    /// has a free spot, the starting pos comes back unchanged.
    /// </summary>
    public MapPos FindEmptyPos(MapPos pos, int width, int height, int searchRange = SEARCH_RANGE_MAX)
    {
        int range = 0;
        MapPos mp = pos;
        MapRect mapRect = new MapRect();
        mapRect.width = width;
        mapRect.height = height;
        while (true)
        {
            for (int x = pos.x - range; x <= pos.x + range; ++x)
            {
                for (int y = pos.y - range; y <= pos.y + range; ++y)
                {
                    // These two tests skip interior cells, so only the ring's perimeter is
                    // checked; for range 1 around (10,10) that is the eight cells from (9,9) to
                    // (11,11) except (10,10).
                    if (x > (pos.x - range) && x < (pos.x + range) &&
                        (y != (pos.y - range) && y != (pos.y + range)))
                        continue;
                    if (y > (pos.y - range) && y < (pos.y + range) &&
                        (x != (pos.x - range) && x != (pos.x + range)))
                        continue;

                    mapRect.leftTop = new MapPos(x, y);
                    if (IsOccupancy(mapRect))
                        continue;

                    mp = mapRect.leftTop;
                    return mp;
                }
            }
            range++;

            if (range > searchRange)
                break;
        }
        return mp;
    }
    public bool IsOccupancy(MapRect rect)
    {
        // A rect inside the two-cell margin counts as occupied, which also keeps the index loop
        // below within the array.
        if (!CheckBuildingBorder(rect))
            return true;

        for (int w = 0; w != rect.width; ++w)
        {
            for (int h = 0; h != rect.height; ++h)
            {
                int x = rect.leftTop.x + w;
                int y = rect.leftTop.y + h;
                if (mArrayMap[x, y] != null)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Cells held by the building whose uID equals buildID are ignored, so a building can be tested
    /// against a spot overlapping its own current footprint; this uses the plain map border, not
    /// the margin.
    /// </summary>
    public bool IsOccupancyForEdit(MapRect rect, int buildID)
    {
        if (!CheckMapBorder(rect))
            return true;
        
        for(int w = 0; w != rect.width; ++w)
        {
            for (int h = 0; h != rect.height; ++h)
            {
                int x = rect.leftTop.x + w;
                int y = rect.leftTop.y + h;
                if (mArrayMap[x, y] == null)
                    continue;
    
                if (mArrayMap[x, y].uID != buildID)
                    return true;               
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first building other than buildID found scanning w outer and h inner, or null;
    /// rect is not bounds-checked here, so it must already lie inside the grid.
    /// </summary>
    public EFBuilding FindOccupancyForEdit(MapRect rect, int buildID)
    {
        for (int w = 0; w != rect.width; ++w )
        {
            for (int h = 0; h != rect.height; ++h)
            {
                int x = rect.leftTop.x + w;
                int y = rect.leftTop.y + h;
                if (mArrayMap[x, y] == null)
                    continue;

                if (mArrayMap[x, y].uID != buildID)
                    return mArrayMap[x, y];
            }
        }
        return null;
    }
         
    /// <summary>
    /// With MAPSIZE 40, a rect passes when leftTop.x is at least 2 and leftTop.x + width is at most
    /// 38, and likewise for y.
    /// </summary>
    public bool CheckBuildingBorder(MapRect rect)
    {
        if (rect.leftTop.x < mWidthDiff || (rect.leftTop.x + rect.width) > ((int)EFSystemConfig.MAPSIZE - mWidthDiff) ||
            rect.leftTop.y < mHeightDiff || (rect.leftTop.y + rect.height) > ((int)EFSystemConfig.MAPSIZE - mHeightDiff))
            return false;

        return true;
    }

    /// <summary>
    /// Single-cell form of the same margin: with MAPSIZE 40, x and y must each lie in 2..37.
    /// </summary>
    public bool CheckBuildingBorder(MapPos pos)
    {
        if (pos.x < mWidthDiff || pos.x > ((int)EFSystemConfig.MAPSIZE - mWidthDiff - 1 )||
            pos.y < mHeightDiff || pos.y > ((int)EFSystemConfig.MAPSIZE - mHeightDiff - 1))
            return false;

        return true;
    }

    /// <summary>
    /// True when the whole rect lies inside the grid; leftTop.x + width may equal MAPSIZE because
    /// the right edge is exclusive.
    /// </summary>
    public bool CheckMapBorder(MapRect rect)
    {
        if (rect.leftTop.x < 0 || (rect.leftTop.x + rect.width) > (int)EFSystemConfig.MAPSIZE ||
            rect.leftTop.y < 0 || (rect.leftTop.y + rect.height) > (int)EFSystemConfig.MAPSIZE)
            return false;

        return true;
    }

    public bool CheckMapBorder(MapPos pos)
    {
        if (pos.x < 0 || pos.x >= (int)EFSystemConfig.MAPSIZE ||
            pos.y < 0 || pos.y >= (int)EFSystemConfig.MAPSIZE)
            return false;

        return true;
    }

    /// <summary>
    /// Static form of the cell check, usable without the instance.
    /// </summary>
    public static bool CheckMapBorder(int x, int y)
    {
        if (x < 0 || x >= (int)EFSystemConfig.MAPSIZE ||
            y < 0 || y >= (int)EFSystemConfig.MAPSIZE)
            return false;

        return true;
    }

    /// <summary>
    /// With newOperate false every cell of rect is set to null, whatever building is stored there.
    /// A rect reaching outside the grid is ignored entirely rather than clipped.
    /// </summary>
    public void UpdateGraph(EFBuilding building, MapRect rect, bool newOperate = true)
    {
        if (rect.leftTop.x < 0 || (rect.leftTop.x + rect.width) > (int)EFSystemConfig.MAPSIZE ||
            rect.leftTop.y < 0 || (rect.leftTop.y + rect.height) > (int)EFSystemConfig.MAPSIZE)
            return;

        for (int w = 0; w != rect.width; ++w)
        {
            for (int h = 0; h != rect.height; ++h) 
            {
                int x = rect.leftTop.x + w;
                int y = rect.leftTop.y + h;
                mArrayMap[x, y] = newOperate ? building : null ;                
            }
        }
    }

    /// <summary>
    /// Empties every cell without reallocating the grid.
    /// </summary>
    public void Clear()
    {
        for (int y = 0; y < (int)EFSystemConfig.MAPSIZE; ++y)
        {
            for (int x = 0; x != (int)EFSystemConfig.MAPSIZE; ++x)
            {
                mArrayMap[x, y] = null;
            }
        }
    }
}
