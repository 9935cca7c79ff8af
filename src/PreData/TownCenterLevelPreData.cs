/*
 * Looks up building-count tables by object ID through a dictionary filled from the serialized
 * array on the first call.
 */
using UnityEngine;
using System.Collections.Generic;

public class TownCenterLevelPreData : ScriptableObject
{

    private Dictionary<EFObjectID, BuildingCountPreData> mDict;

    public BuildingCountPreData[] buildingCountPreData = new BuildingCountPreData[12];


    public BuildingCountPreData GetData(EFObjectID objectID)
    {
        // IDs whose enum name contains _Time are shifted down by 50, so they share the entry of
        // the ID 50 below them.
        if (objectID.ToString().Contains("_Time"))
            objectID = (EFObjectID)((int)objectID-50);
        if (null == mDict)
        {
            mDict = new Dictionary<EFObjectID, BuildingCountPreData>();

            foreach (BuildingCountPreData b in buildingCountPreData)
            {
                // Add throws if the array holds a duplicate objectID.
                mDict.Add(b.objectID, b);
            }
        }

        if (!mDict.ContainsKey(objectID))
        {
            return null;
        }

        return mDict[objectID];
    }
}
