/*
 * Lists VIP gift packs. Each pack has a level, two intro strings and item entries that pair an
 * item type with a count.
 */
using UnityEngine;


[System.Serializable]
public class VipPackPredefineData : ScriptableObject
{
    /// <summary>
    /// Starts with one unfilled slot.
    /// </summary>
    public VipSinglePackPredefine[] packs = new VipSinglePackPredefine[1];
}

[System.Serializable]
public class VipSinglePackPredefine
{
    public int level = 0;
    public string levelIntro = "礼包等级";
    public string priceIntro = "礼包赠品";

	public VipSinglePackItem[] list_price = new VipSinglePackItem[0];
}

[System.Serializable]
public class VipSinglePackItem
{
	public Enum_Vip_Pack_ItemType type;
	public int count = 0;
}
