/*
 * Maps hero object IDs to their predefined data in a ScriptableObject, alongside the slot unlock
 * requirements and the star upgrade config. GetData and GetAllData build the same seven-entry map
 * on their first call and reuse it afterwards, so whichever runs first fills it. Unknown IDs give
 * null from GetData and 0 from GetMaxLevel.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class StarLevelBenefit
{
    public EConfig.Attrs attrb;
	public CWorseInt value;
}

[Serializable]
public class HeroUpStarConfig
{
    public string[] starIcon;       // from sheet Heroes_UI.starLevelInfo
    public string[] starName;       // from sheet Heroes_UI.starLevelInfo
    public string[] starHeroBg;     // from sheet Heroes_UI.starLevelInfo
	public StarLevelBenefit[] starLevelBenefit;
}

public class HeroPredefinedData : ScriptableObject
{
    /// <summary>
    /// 全部英雄宝物框的类型数组，已接入xml配置表，长度与shrineMax保持一致
    /// </summary>
    public CWorseInt[] slotUnlockReqs;
    /// <summary>
    /// 副将进阶配置
    /// </summary>
    public HeroUpStarConfig upStarConfig;

	public HeroBasePredefinedData centurion;
	public HeroBasePredefinedData athena;
	public HeroBasePredefinedData panda;
	public HeroBasePredefinedData aphrodite;
	public HeroBasePredefinedData spartacus;
	public HeroBasePredefinedData artemis;
	public HeroBasePredefinedData zeus;

	/// <summary>
	/// Not serialized and built lazily from the seven fields above, so later changes to those
	/// fields are not seen once it exists.
	/// </summary>
	Dictionary<EFObjectID, HeroBasePredefinedData> mDict;

	public HeroBasePredefinedData GetData(EFObjectID objectID)
	{
		if (mDict == null)
		{
			mDict = new Dictionary<EFObjectID, HeroBasePredefinedData>();
			mDict.Add(EFObjectID.HID_Centurion, centurion);
			mDict.Add(EFObjectID.HID_Athena, athena);
			mDict.Add(EFObjectID.HID_Panda, panda);
			mDict.Add(EFObjectID.HID_Aphrodite, aphrodite);
			mDict.Add(EFObjectID.HID_Spartacus, spartacus);
			mDict.Add(EFObjectID.HID_Artemis, artemis);
			mDict.Add(EFObjectID.HID_Zeus, zeus);
		}
		
		// An ID whose field is unassigned is stored with a null value, so it also yields null.
		if (!mDict.ContainsKey(objectID))
		{
			return null;
		}
		else
		{
			return mDict[objectID];
		}
	}

	public Dictionary<EFObjectID, HeroBasePredefinedData> GetAllData()
	{
		if (mDict == null)
		{
			mDict = new Dictionary<EFObjectID, HeroBasePredefinedData>();
			mDict.Add(EFObjectID.HID_Centurion, centurion);
			mDict.Add(EFObjectID.HID_Athena, athena);
			mDict.Add(EFObjectID.HID_Panda, panda);
			mDict.Add(EFObjectID.HID_Aphrodite, aphrodite);
			mDict.Add(EFObjectID.HID_Spartacus, spartacus);
			mDict.Add(EFObjectID.HID_Artemis, artemis);
			mDict.Add(EFObjectID.HID_Zeus, zeus);
		}
		
		return mDict;
	}
	
	public int GetMaxLevel(EFObjectID objectID)
	{
		if (!GetAllData().ContainsKey(objectID))
		{
			return 0;
		}
		else
		{
			// GetAllData just above guarantees that mDict is built before it is read directly
			// here; the stored heroMaxLevel is converted to int.
			return (int)mDict[objectID].heroMaxLevel;
		}
	}
}
