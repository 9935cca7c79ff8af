/*
 * Holds tuning for four temple magics and looks them up by object ID through a dictionary built on
 * first use. Each TemplePre exposes training resource, time, housing space and upgrade tiers
 * through the IArmyBasePredata properties. It also loads its magic prefab lazily and keeps it for
 * spawning. TempleUpgradeData carries the costs, effect value and upgrade time for each tier.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class TemplePreData : ScriptableObject
{
    public Dictionary<EFObjectID, TemplePre> GetDict()
    {
        if (null == mDict)
        {
            // The dictionary is built once from the four fields, so reassigning Metro, Ice, Rage
            // or Tornado afterwards is not reflected in lookups.
            mDict = new Dictionary<EFObjectID, TemplePre>{
				{EFObjectID.TMID_Meteor, Metro},
				{EFObjectID.TMID_Frozen, Ice},
				{EFObjectID.TMID_Rage, Rage},
				{EFObjectID.TMID_Tornado, Tornado}
			};
        }
        return mDict;
    }

    public TemplePre Metro;
    public TemplePre Ice;
    public TemplePre Rage;
    public TemplePre Tornado;

    private Dictionary<EFObjectID, TemplePre> mDict;

    public TemplePre GetData(EFObjectID objectID)
    {
        TemplePre ret;
        // Returns null for any ID other than the four mapped here.
        return GetDict().TryGetValue(objectID, out ret) ? ret : null;
    }

}


[Serializable]
public class TemplePre : IArmyBasePredata
{

    public string iconName
    {
        get
        {
            // The icon name is M followed by the enum's numeric value.
            return "M" + (int)magicID;
        }
    }
	
	public EFObjectID magicID;
	public Resource trainingResource = Resource.RESOURCE_Food;
	public Resource upgradeResource = Resource.RESOURCE_Food;
    public CWorseInt trainingTime = 0;
    public CWorseInt m_HousingSpace = 0;
    public int housingSpace
    {
        get { return m_HousingSpace; }
    }
    public bool isOpen;
    public bool isAvailable
    {
        get
        {
            return isOpen;
        }
    }
    public CWorseInt templeLevel;
    public int constructLevel
    {
        get { return templeLevel; }
    }

    public string constructName
    {
        get
        {
            return COCLocalization.L.BN_Temple;
        }
    }

    public Resource trainingResType
    {
        get { return trainingResource; }
    }
    public int trainingDur
    {
        get
        {
            return trainingTime;
        }
    }
    public TempleUpgradeData[] upgradeData;
    public IArmyUpgradePredata[] upgradePredata
    {
        get { return upgradeData; }
    }

    public CWorseFloat range = 0;

    #region 保存一个prefab的引用，不要每次都去动态获取(比如Resource.Load)
    private ValvaTix.Magic _prefab;
    internal ValvaTix.Magic Instantiate(Vector3 pos)
    {
        var prefab = _prefab;
        if (prefab == null)
        {
            // Loads from the Magic folder using the enum name minus its first five characters. A
            // failed load returns null and caches nothing, so the next call tries again.
            prefab = _prefab = Resources.Load<ValvaTix.Magic>("Magic/" + magicID.ToString().Substring(5));
            if (prefab == null) return null;
        }
        // Uses the prefab's local rotation so spawned copies keep its authored orientation.
        return UnityEngine.Object.Instantiate(prefab, pos, prefab.transform.localRotation) as ValvaTix.Magic;
    }

    internal void Clean()
    {
        // Dropping the cached prefab makes the next Instantiate call load it again.
        _prefab = null;
    }
    #endregion
}


[Serializable]
public class TempleUpgradeData : IArmyUpgradePredata
{
    public CWorseInt laboratoryLevel = 0;
	public CWorseFloat effectValue = 0.0f;
	
    public CWorseInt upgradeCost = 0;
    public CWorseInt trainingCost = 0;
    public int trainingPrice { get { return trainingCost; } }
	
    public CWorseInt m_UpgradeTimeDay = 0;
	public CWorseInt m_UpgradeTimeHour = 0;
	public CWorseInt m_UpgradeTimeMinute = 0;
}
