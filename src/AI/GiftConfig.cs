/*
 * Item config for ValvaTix.Gift items, listing target loot entries and an integer CloseFlag.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class GiftConfig : ItemConfig
{  
    public override Type ItemType
    {
        get { return typeof(ValvaTix.Gift); }
    }

    public List<LootConfig> target_items;

	public int CloseFlag=0;
}
