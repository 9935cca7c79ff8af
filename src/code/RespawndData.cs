/*
 * A respawn table for one level band, holding one entry per natural object, preset with
 * consecutive object IDs.
 */
using UnityEngine;

[System.Serializable]
public class NaturalRespawnProbData
{
    const int NATURAL_COUNT = 12;

    public int levelMax;
    public RespawnData[] respawnData = new RespawnData[NATURAL_COUNT];

    NaturalRespawnProbData()
    {
        for (int i = 0; i < NATURAL_COUNT; ++i)
        {
            RespawnData tmp = new RespawnData();
            // Fills the IDs 101 through 112 in order.
            tmp.objectID = (EFObjectID)(101 + i);
            respawnData[i] = tmp;
        }
    }
}
