/*
 * Serializable pairing of a dungeon id with its list of loot entries.
 */
using System;
using UnityEngine;


using System.Collections.Generic;

[Serializable]
public class DungeonConfig
{
    public string dungeonId;
    public List<LootConfig> lootCfgs;
}
