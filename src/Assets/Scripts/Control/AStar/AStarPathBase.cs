using UnityEngine;
using System.Collections.Generic;

public abstract class AStarPathBase : MonoBehaviour {   
    public enum AStarResult
    {
        FOUND = 0,
        NONEXISTENT
    }
    public enum TileState
    {
        WALKABLE = 0,        
        UNWALKABLE
    }
    protected const int DIAGONAL_COST = 14;
    protected const int NON_DIAGONAL_COST = 10;
    protected const int WALL_COST = 120;
    protected const int WALL_COST_BOMB = 30;

	protected int width;
	protected int height;

    protected int[] mOpenList;
    protected int[,] mWhichList;
    protected int[] mOpenX;
    protected int[] mOpenY;
    protected int[,] mParentX;
    protected int[,] mParentY;
    protected int[] mFCost;
    protected int[] mHCost;
    protected int[,] mGCost;

    protected int onClosedList = 10;

    protected static List<MapPos> mPunishList;

    protected static EFAvatar mAvatar;
    
    protected AStarPathBase()
    {}
   
    protected virtual void Start()
    {
        mOpenList = new int[width * height + 2];
        mWhichList = new int[width + 1, height + 1];
        mOpenX = new int[width * height + 2];
        mOpenY = new int[width * height + 2];
        mParentX = new int[width + 1, height + 1];
        mParentY = new int[width + 1, height + 1];
        mFCost = new int[width * height + 2];
        mGCost = new int[width + 1, height + 1];
        mHCost = new int[width * height + 2];
        mPunishList = new List<MapPos>();
    }

    public virtual void Clear()
    {
        for (int x = 0; x < width + 1; x++)
        {
            for (int y = 0; y < height + 1; y++)
            {
                mParentX[x, y] = 0;
                mParentY[x, y] = 0;
                mGCost[x, y] = 0;
            }
        }
        for(int i = 0;i < mOpenList.Length; i++)
        {
            mOpenList[i] = 0;
        }
        for (int i = 0; i < mOpenX.Length; i++)
        {
            mOpenX[i] = 0;
        }
        for (int i = 0; i < mOpenY.Length; i++)
        {
            mOpenY[i] = 0;
        }
        for (int i = 0; i < mFCost.Length; i++)
        {
            mFCost[i] = 0;
        }
        for (int i = 0; i < mHCost.Length; i++)
        {
            mHCost[i] = 0;
        }
        mPunishList.Clear();
    }
    public abstract AStarResult FindPath(MapPos startMapPos, MapPos targetMapPos);
}
