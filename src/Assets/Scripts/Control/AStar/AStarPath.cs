using UnityEngine;
using System.Collections.Generic;

public class FindPathRequest
{
    public EFAvatar avatar;
    public List<EFObject> targetList;
    public FindPathRequest(EFAvatar avat, List<EFObject> list)
    {
        avatar = avat;
        targetList = list;
    }
}

public class AStarPath : MonoBehaviour
{   
    const int PROCESS_REQUEST_PER_FRAME = 10;

    AStarPathMacro mMacroPathFinder;

    List<FindPathRequest> mRequestList = new List<FindPathRequest>();

    static AStarPath mInstance = null;
    public static AStarPath instance
    {
        get
        {
            if (mInstance == null)
            {            
            }
        
            return mInstance;
        }
    }

    void Awake()
    {
        mInstance = this;
        mMacroPathFinder = GetComponent <AStarPathMacro>();
    }
	public void UpdateLogic ()
    {
        if(mRequestList == null)
        {
            return;
        }
        int count = mRequestList.Count > PROCESS_REQUEST_PER_FRAME ? PROCESS_REQUEST_PER_FRAME : mRequestList.Count;

        for (int i = 0; i < count; i++)
        {
            FindPathHelper(mRequestList[i]);
        }
        mRequestList.RemoveRange(0, count);
	}

	public void FindPath(EFAvatar avatar, List<EFObject> targetList)
	{       
        if(avatar is NPC)
        {
            mMacroPathFinder.FindPath(avatar, targetList);
        }
        else
        {
            mRequestList.Add(new FindPathRequest(avatar, targetList));
        }
           
	}
    void FindPathHelper(FindPathRequest request)
    {
        mMacroPathFinder.FindPath(request.avatar, request.targetList);
    }

    public List<Vector3> GetPath(int pathFinderID)
    {
        return mMacroPathFinder.GetPath(pathFinderID);
    }

    public bool CheckBorder(MapRect rect)
    {
        return mMacroPathFinder.CheckBorder(rect);
    }
    public bool CheckBorder(MapPos pos)
    {
        return mMacroPathFinder.CheckBorder(pos);
    }

    public void UpdateGraph(MapRect rect, EFObjectID objectID, bool newOperate = true)
    {
        mMacroPathFinder.UpdateGraph(rect, objectID, newOperate);
    }

    public bool IsWalkable(MapPos pos)
    {
        return mMacroPathFinder.IsWalkable(pos);
    }

    public bool CanBeArrive(MapPos pos)
    {
        return mMacroPathFinder.CanBeArrive(pos);
    }

    public MapPos GetWalkableSurround(MapPos pos)
    {
        return mMacroPathFinder.GetWalkableSurround(pos);
    }

    public void Clear()
    {
        mRequestList.Clear();
        mMacroPathFinder.Clear();
    } 
}
