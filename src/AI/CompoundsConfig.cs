/*
 * Item config that reports Compound as its item type and carries a target item code.
 */
using System;
using UnityEngine;
using ValvaTix;

[Serializable]
public class CompoundsConfig : ItemConfig
{
    public override Type ItemType
    {
        get { return typeof(Compound); }
    }

    public CWorseInt target_item_code;
}
