/*
 * Keeps a 44 by 44 grid of which map cells lie inside the area rectangles of battle buildings, and
 * turns that grid into a flat mesh shown on buildingArea. Awake registers the single instance that
 * the static queries read. UpdateGraphBuild and UpdateGraphBattle both rebuild the grid and mesh
 * through UpdateGraph, which begins with Clear, and then set a tint and an animation state.
 * AnimGraphBattle only retints and replays the animation. The static occupancy queries see
 * whatever grid the last rebuild left.
 */
using UnityEngine;

public class XCBuildingAreaManager : MonoBehaviour
{
    /// <summary>
    /// UV inset applied on each side of a cell whose neighbour on that side is also occupied.
    /// </summary>
    private const float SpaceFromBorder = 0.05f;

    public GameObject buildingArea;
    /// <summary>
    /// Set in Awake. The static methods dereference it, so they need an instance that has already
    /// woken.
    /// </summary>
    private static XCBuildingAreaManager mInstance = null;
    public static XCBuildingAreaManager instance
    {
        get { return mInstance; }
    }
    /// <summary>
    /// Indexed [x, y] in the same cell coordinates as MapPos. After Clear or UpdateGraph, every
    /// entry is either UNOCCUPIED or OCCUPANCY.
    /// </summary>
    private TileState[, ] mBuildingAreaMap;

    void Awake()
    {
        mInstance = this;
        mBuildingAreaMap = new TileState[44, 44];
    }

    /// <summary>
    /// A cell that fails XCMapManager.CheckMapBorder gives false, because the &amp;&amp; stops
    /// before the array is indexed.
    /// </summary>
    public static bool IsOccupancy(int x, int y)
    {
        return XCMapManager.CheckMapBorder(x, y) && mInstance.mBuildingAreaMap[x, y] == TileState.OCCUPANCY;
    }

    public static bool GetEmptySpace(int x, int y, ref Vector3 hit)
    {
        // A cell outside the border counts as not occupied here, so it is also reported as empty.
        // On success, hit receives the cell's building-type world position.
        if (!IsOccupancy(x, y))
        {
            hit = EFUtility.MapPosToWorldPos(new MapPos(x, y), ObjectType.OT_Building);
            return true;
        }

        return false;
    }

    public static bool FindNearbyEmptySpace(int x, int y, ref Vector3 hit)
    {
        // Tries the four side neighbours first and then the four diagonals, stopping at the first
        // empty one. When all eight are occupied, hit is left unchanged and false is returned.
        return GetEmptySpace(x + 1, y, ref hit)
		|| GetEmptySpace(x - 1, y, ref hit)
		|| GetEmptySpace(x, y + 1, ref hit)
		|| GetEmptySpace(x, y - 1, ref hit)
		|| GetEmptySpace(x + 1, y + 1, ref hit)
		|| GetEmptySpace(x - 1, y + 1, ref hit)
		|| GetEmptySpace(x + 1, y - 1, ref hit)
		|| GetEmptySpace(x - 1, y - 1, ref hit);
    }

    public void UpdateGraphBuild()
    {
        UpdateGraph();
        Color color = Color.white;
        // Keeps 80% of the alpha. White and red both have alpha 1, so the tint ends at 0.8.
        color.a *= 0.8f;
        buildingArea.GetComponent<Renderer>().material.color = color;

        // Rewinding before Play restarts the clip from its start even if it was already running.
        buildingArea.GetComponent<Animation>().Rewind();
        buildingArea.GetComponent<Animation>().Play();
    }

    public void UpdateGraphBattle()
    {
        UpdateGraph();
        // Stopping the animation leaves the red tint steady.
        buildingArea.GetComponent<Animation>().Stop();
        Color color = Color.red;
        color.a *= 0.8f;
        buildingArea.GetComponent<Renderer>().material.color = color;
    }

    public void AnimGraphBattle()
    {
        // Sets the red tint without rebuilding the mesh, so it shows the grid from the last
        // UpdateGraph.
        buildingArea.GetComponent<Renderer>().material.color = new Color(1.0f, 0, 0, 0.8f);
        Animation anim = buildingArea.GetComponent<Animation>();
        anim.Rewind();
        anim.Play();
    }

    public void Clear()
    {
        for (int i = 0; i != 44; ++i)
        {
            for (int j = 0; j != 44; ++j)
            {
                mBuildingAreaMap[i, j] = TileState.UNOCCUPIED;
            }
        }

        MeshFilter mesh = buildingArea.GetComponent<MeshFilter>();
        if (mesh.sharedMesh != null)
        {
            // UpdateGraph creates a new mesh on every call, so destroying the old one here stops
            // rebuilds from piling up meshes.
            Object.Destroy(mesh.sharedMesh);
        }
    }

    private void UpdateGraph()
    {
        // Starting from an empty grid drops any cells that were freed since the last rebuild.
        Clear();

        foreach (EFBuilding building in EFCamera.instance.activeSceneManager.GetBattleBuildingList())
        {
            // Every cell of each battle building's area rectangle is marked. A cell inside
            // overlapping rectangles is simply marked again.
            MapRect rect = building.BuildingAreaRect;
            for (int x = 0; x != rect.width; ++x)
            {
                for (int y = 0; y != rect.height; ++y)
                {
                    int tempX = rect.leftTop.x + x;
                    int tempY = rect.leftTop.y + y;
                    mBuildingAreaMap[tempX, tempY] = TileState.OCCUPANCY;
                }
            }
        }

        System.Collections.Generic.List<Vector3> verticesList = new System.Collections.Generic.List<Vector3>();
        System.Collections.Generic.List<Vector2> uvList = new System.Collections.Generic.List<Vector2>();
        for (int x = 0; x != 44; ++x)
        {
            for (int y = 0; y != 44; ++y)
            {
                if (mBuildingAreaMap[x, y] != TileState.OCCUPANCY)
                    continue;

                MapPos mp = new MapPos(x, y);
                Vector3 pos = EFUtility.MapPosToWorldPos(mp, ObjectType.OT_Building);
                float half = 0.5f;
                // One quad per occupied cell, one unit wide, centred on the cell's world position
                // at height zero. Its corners run top-left, top-right, bottom-right, bottom-left
                // in x and z.
                verticesList.Add(new Vector3(pos.x - half, 0, pos.z + half));
                verticesList.Add(new Vector3(pos.x + half, 0, pos.z + half));
                verticesList.Add(new Vector3(pos.x + half, 0, pos.z - half));
                verticesList.Add(new Vector3(pos.x - half, 0, pos.z - half));

                float leftUv = 0;
                float rightUv = 1;
                float upUv = 0;
                float downUv = 1;
                // Each side that touches another occupied cell pulls its UV edge 0.05 inward, so
                // only outer sides sample the texture's edge. For example, a cell with occupied
                // cells to its left and right gets u from 0.05 to 0.95 and v from 0 to 1.
                if (mBuildingAreaMap[x - 1, y] == TileState.OCCUPANCY)
                {
                    leftUv += SpaceFromBorder;
                }

                if (mBuildingAreaMap[x + 1, y] == TileState.OCCUPANCY)
                {
                    rightUv -= SpaceFromBorder;
                }

                if (mBuildingAreaMap[x, y - 1] == TileState.OCCUPANCY)
                {
                    upUv += SpaceFromBorder;
                }

                if (mBuildingAreaMap[x, y + 1] == TileState.OCCUPANCY)
                {
                    downUv -= SpaceFromBorder;
                }

                uvList.Add(new Vector2(leftUv, upUv));
                uvList.Add(new Vector2(rightUv, upUv));
                uvList.Add(new Vector2(rightUv, downUv));
                uvList.Add(new Vector2(leftUv, downUv));
            }
        }

        int vertextNum = verticesList.Count;
        // Each quad has four vertices and needs six indices, so the count is vertexCount / 2 * 3.
        // Three cells give 12 vertices and 18 indices.
        int vertexSplitGraphs = ((vertextNum) >> 1) * 3;
        int[]triangles = new int[vertexSplitGraphs];
        int j = 0;
        for (int i = 0; i < vertextNum; i += 4)
        {
            // Each quad gets two triangles, (0,1,2) and (0,2,3). With the corner order above they
            // wind clockwise when seen from above, which Unity draws as the front face.
            triangles[j++] = i;
            triangles[j++] = i + 1;
            triangles[j++] = i + 2;

            triangles[j++] = i;
            triangles[j++] = i + 2;
            triangles[j++] = i + 3;
        }

        Mesh mesh = new Mesh();
        mesh.vertices = verticesList.ToArray();
        mesh.uv = uvList.ToArray();
        mesh.triangles = triangles;

        MeshFilter filter = buildingArea.GetComponent<MeshFilter>();

        // The new mesh stays on the filter until the next Clear destroys it.
        filter.sharedMesh = mesh;
    }
}
