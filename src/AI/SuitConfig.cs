/*
 * Suit set definition: an ID, member item entries, attribute bonuses, reduce percentages and an
 * integer HaloID.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class SuitConfig : IConfig
{
	public EFObjectID ID;
    public List<SuitItemConfig> target_items;

    // 效果
    public List<SuitItemBonus> att_bonus;

	public List<CWorseInt> reduce_percent;

	public int HaloID;
}
