/*
 * Item config for Consumable items, holding buff entries, benefit effects and an integer tclevel;
 * SkillConfig derives from it.
 */
using System;
using UnityEngine;
using ValvaTix;
using System.Collections.Generic;

[Serializable]
public class ConsumableConfig : ItemConfig
{
    public List<BuffConfig> buffCfs;

    public List<BenefitConfig> effects;

    public CWorseInt tclevel = 0;

    public override Type ItemType
    {
        get { return typeof(Consumable); }
    }
}
