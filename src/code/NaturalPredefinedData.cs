/*
 * Holds spawn settings and data for twelve natural objects (mines, bushes and fruit trees). It
 * maps object IDs to that data through a dictionary built on the first GetData call. The global
 * fields set loot chance, the object cap and the respawn interval, and respawnProbability keeps a
 * respawn table for each level band.
 */
using UnityEngine;
using System.Collections.Generic;

public class NaturalPredefinedData : ScriptableObject
{

    public float lootRes1Prob;

    /// <summary>
    /// The defaults 40 and 10 apply only until the asset stores its own values.
    /// </summary>
    public int countMax = 40;

    public int respawnSeconds = 10;

    /// <summary>
    /// Five unfilled slots by default.
    /// </summary>
    public NaturalRespawnProbData[] respawnProbability = new NaturalRespawnProbData[5];

    public NaturalBasePredefinedData copperMineSmall;
    public NaturalBasePredefinedData copperMineBig;
    public NaturalBasePredefinedData silverMineSmall;
    public NaturalBasePredefinedData silverMineBig;
    public NaturalBasePredefinedData goldMineSmall;
    public NaturalBasePredefinedData goldMineBig;
    public NaturalBasePredefinedData bush1;
    public NaturalBasePredefinedData bush2;
    public NaturalBasePredefinedData appleTree;
    public NaturalBasePredefinedData orangeTree;
    public NaturalBasePredefinedData peachTree;
    public NaturalBasePredefinedData goldAppleTree;

    private Dictionary<EFObjectID, NaturalBasePredefinedData> mDict;

    public NaturalPredefinedData()
    {

    }

    public NaturalBasePredefinedData GetData(EFObjectID objectID)
    {
        if (null == mDict)
        {
            // The dictionary captures the field values at first use, so fields reassigned later
            // are not seen.
            mDict = new Dictionary<EFObjectID, NaturalBasePredefinedData>();
            mDict.Add(EFObjectID.NID_CopperMineSmall, copperMineSmall);
            mDict.Add(EFObjectID.NID_CopperMineBig, copperMineBig);
            mDict.Add(EFObjectID.NID_SilverMineSmall, silverMineSmall);
            mDict.Add(EFObjectID.NID_SilverMineBig, silverMineBig);
            mDict.Add(EFObjectID.NID_GoldMineSmall, goldMineSmall);
            mDict.Add(EFObjectID.NID_GoldMineBig, goldMineBig);

            mDict.Add(EFObjectID.NID_Bush1, bush1);
            mDict.Add(EFObjectID.NID_Bush2, bush2);
            mDict.Add(EFObjectID.NID_AppleTree, appleTree);
            mDict.Add(EFObjectID.NID_OrangeTree, orangeTree);
            mDict.Add(EFObjectID.NID_PeachTree, peachTree);
            mDict.Add(EFObjectID.NID_GoldAppleTree, goldAppleTree);
        }

        // IDs other than the twelve mapped here return null.
        if (!mDict.ContainsKey(objectID))
        {
            return null;
        }

        return mDict[objectID];
    }
}
