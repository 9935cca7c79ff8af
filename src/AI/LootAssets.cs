/*
 * ScriptableObject holding a list of LootLimited entries, reached through a static Instance
 * property and the RES_NAME resource name constant.
 */
using UnityEngine;
using System.Collections.Generic;

public class LootAssets : ScriptableObject
{
    public const string RES_NAME = "LootAssets";

    public List<LootLimited> lootCfgs;

    private static LootAssets _instance = null;
    public static LootAssets Instance
    {
        get
        {
            if (null == _instance)
            {
            }
            return _instance;
        }
    }
}
