/*
 * Defines per-building configuration as serializable classes, plus one ScriptableObject asset that
 * gathers them into named fields. Each building kind pairs a base class of static properties
 * (footprint, collider, resource, and for defences the targeting and timing values) with an array
 * of per-level upgrade entries that share build time, cost, hit points and a town center level.
 * BuildingPredefinedData reaches these by EFObjectID. GetData and GetWholeUpgradeData each build
 * their own dictionary from the asset's fields on first call, and GetUpgradeData, GetMaxLevel and
 * GetMaxLevelDataByTownHall all read through the upgrade dictionary. Several ids share one class;
 * for example goldMine and farm are both CollectorPredefinedData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One level of a building. Build time is split across four fields for days, hours, minutes and
/// seconds. GetMaxLevelDataByTownHall compares townCenterLevel with a given town center level to
/// decide which entries are reachable.
/// </summary>
[Serializable]
public class BuildingUpgradePredefinedData
{
	public CWorseInt buildTimeDay;
    public CWorseInt buildTimeHour;
    public CWorseInt buildTimeMinute;
    public CWorseInt buildTimeSecond;

    public CWorseInt townCenterLevel;
    public CWorseInt hitPoints;
	//* Gold
	public CWorseInt buildCost;
	public Resource buildResource;

	public void refresh()
	{
	}
};

/// <summary>
/// Static data common to every building kind. GetData returns this base type, so callers cast it to
/// the subclass that matches the id they asked for.
/// </summary>
[Serializable]
public class BuildingBasePredefinedData
{
    public EFObjectID id;
	public string name;
    public float uiYOffset;
    public Resource buildResource;
    public int buildingWidth;
    public int buildingHeight;
    public int colliderWidth;
    public int colliderHeight;
    public int colliderCenterX;
    public int colliderCenterY;
}

#region TownCenter Data Config

[Serializable]
public class TownCenterUpgradePredefinedData : BuildingUpgradePredefinedData
{
	/// <summary>
	/// Per-level storage limits of the town center. The int properties below read them through
	/// explicit casts from CWorseInt.
	/// </summary>
	public CWorseInt m_maxStoredGold;
	public CWorseInt m_maxStoredFood;

	public int maxStoredGold{ get{ return (int)m_maxStoredGold; } }
	public int maxStoredFood{ get{ return (int)m_maxStoredFood; } }
};

[Serializable]
public class TownCenterPredefinedData : BuildingBasePredefinedData
{
	public TownCenterUpgradePredefinedData[] upgradeData;
}

#endregion


#region GoldMine Data Config

/// <summary>
/// Per-level data for resource collectors. It is used for both goldMine and farm, and
/// collectResource on the base class tells the two apart.
/// </summary>
[Serializable]
public class CollectorUpgradePredefinedData : BuildingUpgradePredefinedData
{
    //* Product Speed
    public CWorseInt m_resourcePerHour;
    public CWorseInt m_resourceMax;
    public int resourceIconLimit;           // 金币背包表现形式使用

    public CWorseFloat m_AmbVol;

    /// <summary>
    /// Unlike the int properties on the other upgrade classes, these two return the CWorseInt
    /// fields themselves without casting, so any conversion is left to the caller.
    /// </summary>
    public CWorseInt resourcePerHour { get { return m_resourcePerHour; } }
    public CWorseInt resourceMax { get { return m_resourceMax; } }
}

[Serializable]
public class CollectorPredefinedData : BuildingBasePredefinedData
{
    public float scale;
    public Resource collectResource;
    public CollectorUpgradePredefinedData[] upgradeData;
}

#endregion


#region Temple Data Config

[Serializable]
public class TemplePredefinedData : BuildingBasePredefinedData
{
    public TempleUpgradePredefinedData[] upgradeData;
}

[Serializable]
public class TempleUpgradePredefinedData : BuildingUpgradePredefinedData
{
    public CWorseInt magicCapacity;
    /// <summary>
    /// Exposes magicCapacity under the name housingSpace, cast to int.
    /// </summary>
    public int housingSpace { get { return (int)magicCapacity; } }
}

#endregion


#region GoldStorage Data Config

/// <summary>
/// Shared by goldStorage and barn, which differ only in storageResource on the base class.
/// </summary>
[Serializable]
public class StorageUpgradePredefinedData : BuildingUpgradePredefinedData
{
	public CWorseInt m_maxStored;
	public int maxStored{ get{ return (int)m_maxStored; } }
};

[Serializable]
public class StoragePredefinedData : BuildingBasePredefinedData
{
    public Resource storageResource;
    public StorageUpgradePredefinedData[] upgradeData;
}

#endregion

#region Barrack Data Config

[Serializable]
public class BarrackUpgradePredefinedData : BuildingUpgradePredefinedData
{
    public CWorseInt m_unitProduction;
    /// <summary>
    /// Returns the CWorseInt field directly rather than an int.
    /// </summary>
    public CWorseInt unitProduction { get { return m_unitProduction; } }
}

[Serializable]
public class BarrackPredefinedData : BuildingBasePredefinedData
{
    //Product Speed
    public CWorseFloat[] speedUpScale;
    public CWorseInt[] speedUpCost;
    public CWorseInt[] speedUpTime;
    public bool speedUpFlag;
    public BarrackUpgradePredefinedData[] upgradeData;
}

#endregion


#region Military Camp Data Config

[Serializable]
public class MilitaryCampUpgradePredefinedData : BuildingUpgradePredefinedData
{
    /// <summary>
    /// Housing capacity per level. The int property casts it the same way the town center limits
    /// are cast.
    /// </summary>
    public CWorseInt m_housingSpace;
    public int housingSpace { get { return (int)m_housingSpace; } }
}

[Serializable]
public class MilitaryCampPredefinedData : BuildingBasePredefinedData
{
    public MilitaryCampUpgradePredefinedData[] upgradeData;
}

#endregion


#region Defence Data Config

[Serializable]
public class DefenceUpgradePredefinedData : BuildingUpgradePredefinedData
{
	public CWorseInt m_attackValue;
	public int attackValue
	{
		get
		{ 
			return (int)m_attackValue;
		}
	}
}

/// <summary>
/// Base for towers, traps, the bomb tower and the ice tower. Each subclass declares its own
/// upgradeData array, so that array's element type matches the building kind.
/// </summary>
[Serializable]
public class DefenceBasePredefinedData : BuildingBasePredefinedData
{
	public FavoriteTarget favoriteTarget;
    public CWorseInt additionalEffect;
    public Targets targets;
	public DamageType damageType;
	public CWorseFloat attackRange;
	public CWorseFloat forbidRange;
	public CWorseFloat areaAttackRange;
	public CWorseFloat attackInterval;
	public CWorseFloat attackTriggerTime;
	public bool shakeCamera;
}

/// <summary>
/// Used for archerTower, fireBombard, ballistaTower, jupiterStatue, vulcanStatue and antiAirTower
/// alike.
/// </summary>
[Serializable]
public class DefencePredefinedData : DefenceBasePredefinedData
{
    public DefenceUpgradePredefinedData[] upgradeData;
}

#endregion


#region Trap Data Config

/// <summary>
/// Extends the defence upgrade, so a trap level also carries attackValue alongside rearmCost.
/// </summary>
[Serializable]
public class TrapUpgradePredefinedData : DefenceUpgradePredefinedData
{
    public CWorseInt rearmCost;
}

[Serializable]
public class TrapPredefinedData : DefenceBasePredefinedData
{
    public List<EFObjectID> immunityID;
    public TrapUpgradePredefinedData[] upgradeData;
}

[Serializable]
public class TrapTimePredefinedData : DefenceBasePredefinedData
{
    public CWorseInt LastTimeDay;
    public CWorseInt LastTimeHour;
    public CWorseInt LastTimeMinute;
    public TrapUpgradePredefinedData[] upgradeData;
}

#endregion


#region BOMB Data Config

/// <summary>
/// Keeps attackValue from the defence upgrade and adds an extra attack value. It also adds a shot
/// cost and a load capacity for each of gold, food and ruby.
/// </summary>
[Serializable]
public class BombTowerUpgradePredefinedData : DefenceUpgradePredefinedData
{
    public CWorseInt m_AddtionalAttackValue;

    public CWorseInt m_ShootCostGold;
    public CWorseInt m_LoadCapacityGold;
    public CWorseInt m_ShootCostFood;
    public CWorseInt m_LoadCapacityFood;
    public CWorseInt m_ShootCostRuby;
    public CWorseInt m_LoadCapacityRuby;
}

[Serializable]
public class BombTowerPredefinedData : DefenceBasePredefinedData
{
    public CWorseFloat m_AddtionalAttackRange;
    public BombTowerUpgradePredefinedData[] upgradeData;
}

#endregion


#region Wall Data Config

/// <summary>
/// Walls use the plain upgrade class, with no fields beyond the shared ones.
/// </summary>
[Serializable]
public class WallPredefinedData : BuildingBasePredefinedData
{
    public BuildingUpgradePredefinedData[] upgradeData;
}

#endregion


#region Empire Castle Data Config

[Serializable]
public class EmpireCastleUpgradePredefinedData : BuildingUpgradePredefinedData
{
	public CWorseInt m_housingSpace;
    public CWorseInt housingSpace { get { return m_housingSpace; } }
}

[Serializable]
public class EmpireCastlePredefinedData : BuildingBasePredefinedData
{
    public float attackRange;

    public CWorseInt m_requestInterval;
    public CWorseInt requestInterval { get { return m_requestInterval; } }
    public EmpireCastleUpgradePredefinedData[] upgradeData;
}

#endregion


#region Laboratory Data Config

/// <summary>
/// Adds no fields. It only gives the laboratory's upgrade array its own element type, and the hut
/// and rally point follow the same pattern below.
/// </summary>
[Serializable]
public class LaboratoryUpgradePredefinedData : BuildingUpgradePredefinedData
{
}

[Serializable]
public class LaboratoryPredefinedData : BuildingBasePredefinedData
{
    public LaboratoryUpgradePredefinedData[] upgradeData;
}

#endregion


#region Hut Data Config
[Serializable]
public class HutUpgradePredefinedData : BuildingUpgradePredefinedData
{
}

[Serializable]
public class HutPredefinedData : BuildingBasePredefinedData
{
    public CWorseInt[] gemNeed;
    public HutUpgradePredefinedData[] upgradeData;
}

#endregion

#region Shrine Data Config

[Serializable]
public class ShrineUpgradePredefinedData : BuildingUpgradePredefinedData
{
    public CWorseInt m_HeroFightMax;
}

[Serializable]
public class ShrinePredefinedData : BuildingBasePredefinedData
{
    public ShrineUpgradePredefinedData[] upgradeData;
}
#endregion


#region RallyPoint Data Config

[Serializable]
public class RallyPointUpgradePredefinedData : BuildingUpgradePredefinedData
{
}

[Serializable]
public class RallyPointPredefinedData : BuildingBasePredefinedData
{
    public float attackRange;
    public RallyPointUpgradePredefinedData[] upgradeData;
}
#endregion

#region IceTower Data Config

[Serializable]
public class IceTowerUpgradePredefinedData : DefenceUpgradePredefinedData
{
}

[Serializable]
public class IceTowerPredefinedData : DefenceBasePredefinedData
{
    public CWorseFloat m_FrezzeTime;        // 攻击时，敌人被冻结的时间
	public IceTowerUpgradePredefinedData[] upgradeData;
}

#endregion

/// <summary>
/// Asset whose fields are filled in the Unity editor. The two lookup methods map each EFObjectID to
/// one of these fields, so adding a building kind means adding a field and an entry in both
/// dictionary builders.
/// </summary>
public class BuildingPredefinedData : ScriptableObject
{
    public TownCenterPredefinedData townCenter;
    public CollectorPredefinedData goldMine;
    public StoragePredefinedData goldStorage;
    public CollectorPredefinedData farm;
    public StoragePredefinedData barn;
    public BarrackPredefinedData barrack;
    public MilitaryCampPredefinedData militaryCamp;
    public DefencePredefinedData archerTower;
    public WallPredefinedData wall;
    public EmpireCastlePredefinedData empireCastle;
    public LaboratoryPredefinedData laboratory;
    public DefencePredefinedData fireBombard;
    public HutPredefinedData hut;
    public DefencePredefinedData ballistaTower;
    public DefencePredefinedData jupiterStatue;
    public DefencePredefinedData vulcanStatue;
    public DefencePredefinedData antiAirTower;
    public ShrinePredefinedData shrine;
    public TrapPredefinedData trapper;
    public TrapPredefinedData bomb;
    public TrapPredefinedData bigBomb;
    public TrapPredefinedData fireworkBomb;
    public TrapPredefinedData gFireworkBomb;
    public RallyPointPredefinedData rallyPoint;
    public BombTowerPredefinedData bombTower;
    public IceTowerPredefinedData iceTower;

    public TemplePredefinedData temple;
    
	/// <summary>
	/// Lookup caches that stay null until their first use. Unity does not serialize Dictionary
	/// fields, so they are rebuilt after each load. Values are captured when a dictionary is built,
	/// so reassigning one of the fields above afterwards is not seen.
	/// </summary>
	Dictionary<EFObjectID, BuildingBasePredefinedData> mDict = null;
	Dictionary<EFObjectID, BuildingUpgradePredefinedData[]> mDictUpgrade = null;

    public BuildingBasePredefinedData GetData(EFObjectID objectID)
    {
        // Builds the map on the first call only. Dictionary.Add throws on a repeated key, so each
        // id may appear once.
        if (mDict == null)
        {
            mDict = new Dictionary<EFObjectID, BuildingBasePredefinedData>();
            mDict.Add( EFObjectID.BID_TownCenter, townCenter );
            mDict.Add( EFObjectID.BID_GoldMine, goldMine );
            mDict.Add( EFObjectID.BID_GoldStorage, goldStorage );
            mDict.Add( EFObjectID.BID_Farm, farm );
            mDict.Add( EFObjectID.BID_Barn, barn );
            mDict.Add( EFObjectID.BID_Barracks, barrack );
            mDict.Add( EFObjectID.BID_MilitaryCamp, militaryCamp );
            mDict.Add( EFObjectID.BID_ArcherTower, archerTower );
            mDict.Add( EFObjectID.BID_Wall, wall );
            mDict.Add( EFObjectID.BID_EmpireCastle, empireCastle );
            mDict.Add( EFObjectID.BID_Laboratory, laboratory );
            mDict.Add( EFObjectID.BID_FireBombard, fireBombard );
            mDict.Add( EFObjectID.BID_Hut, hut );
            mDict.Add( EFObjectID.BID_BallistaTower, ballistaTower );
            mDict.Add( EFObjectID.BID_VulcanStatue, vulcanStatue );
            mDict.Add( EFObjectID.BID_JupiterStatue, jupiterStatue );
            mDict.Add( EFObjectID.BID_AntiAirTower, antiAirTower );
            mDict.Add(EFObjectID.BID_Shrine, shrine);

            mDict.Add( EFObjectID.TID_Trapper, trapper );
            mDict.Add( EFObjectID.TID_Bomb, bomb );
            mDict.Add( EFObjectID.TID_BigBomb, bigBomb );
            mDict.Add( EFObjectID.TID_FireworkBomb, fireworkBomb);
            mDict.Add( EFObjectID.TID_GFireworkBomb, gFireworkBomb );

            mDict.Add( EFObjectID.BID_RallyPoint, rallyPoint );
            mDict.Add( EFObjectID.BID_BombTower, bombTower );
            mDict.Add( EFObjectID.BID_IceTower, iceTower );
            mDict.Add( EFObjectID.BID_Temple, temple );
        }

        // An id that was never registered returns null here instead of throwing.
        if (!mDict.ContainsKey(objectID))
        {
            return null;
        }

        return mDict[objectID];
    }

    public BuildingUpgradePredefinedData[] GetWholeUpgradeData(EFObjectID objectID)
	{
		// Built separately from mDict. It reads upgradeData from every field, so all fields must
		// be non-null before the first call or building the map throws.
		if (mDictUpgrade == null) 
		{
			mDictUpgrade = new Dictionary<EFObjectID, BuildingUpgradePredefinedData[]>();
			mDictUpgrade.Add( EFObjectID.BID_TownCenter, townCenter.upgradeData );
			mDictUpgrade.Add( EFObjectID.BID_GoldMine, goldMine.upgradeData );
			mDictUpgrade.Add( EFObjectID.BID_GoldStorage, goldStorage.upgradeData );
			mDictUpgrade.Add( EFObjectID.BID_Farm, farm.upgradeData );
			mDictUpgrade.Add( EFObjectID.BID_Barn, barn.upgradeData );
			mDictUpgrade.Add( EFObjectID.BID_Barracks, barrack.upgradeData );
			mDictUpgrade.Add( EFObjectID.BID_MilitaryCamp, militaryCamp.upgradeData );
			mDictUpgrade.Add( EFObjectID.BID_ArcherTower, archerTower.upgradeData );
            mDictUpgrade.Add(EFObjectID.BID_Wall, wall.upgradeData);
			mDictUpgrade.Add( EFObjectID.BID_EmpireCastle, empireCastle.upgradeData );
			mDictUpgrade.Add( EFObjectID.BID_Laboratory, laboratory.upgradeData );
			mDictUpgrade.Add( EFObjectID.BID_FireBombard, fireBombard.upgradeData );
			mDictUpgrade.Add( EFObjectID.BID_Hut, hut.upgradeData );
			mDictUpgrade.Add( EFObjectID.BID_BallistaTower, ballistaTower.upgradeData );
			mDictUpgrade.Add( EFObjectID.BID_VulcanStatue, vulcanStatue.upgradeData );
			mDictUpgrade.Add( EFObjectID.BID_JupiterStatue, jupiterStatue.upgradeData );
			mDictUpgrade.Add( EFObjectID.BID_AntiAirTower, antiAirTower.upgradeData );
            mDictUpgrade.Add(EFObjectID.BID_Shrine, shrine.upgradeData);

			mDictUpgrade.Add( EFObjectID.TID_Trapper, trapper.upgradeData );
			mDictUpgrade.Add( EFObjectID.TID_Bomb, bomb.upgradeData );
			mDictUpgrade.Add( EFObjectID.TID_BigBomb, bigBomb.upgradeData );
			mDictUpgrade.Add( EFObjectID.TID_FireworkBomb, fireworkBomb.upgradeData );
			mDictUpgrade.Add( EFObjectID.TID_GFireworkBomb, gFireworkBomb.upgradeData );

			mDictUpgrade.Add( EFObjectID.BID_RallyPoint, rallyPoint.upgradeData );
            mDictUpgrade.Add(EFObjectID.BID_BombTower, bombTower.upgradeData);
            mDictUpgrade.Add(EFObjectID.BID_IceTower, iceTower.upgradeData);
            mDictUpgrade.Add(EFObjectID.BID_Temple, temple.upgradeData);
		}

        // Unlike GetData, the indexer throws KeyNotFoundException for an id that is not added
        // above.
        return mDictUpgrade[objectID];
	}

    public BuildingUpgradePredefinedData GetUpgradeData(EFObjectID objectID, int level)
    {
        // Levels are zero-based indices into the upgrade array.
        BuildingUpgradePredefinedData[] upgradeData = GetWholeUpgradeData(objectID);
        // Levels above the top are clamped to the last entry. With 5 entries, a level of 7 becomes
        // 4. A negative level is not clamped and makes the array access throw.
        if (level > upgradeData.Length - 1)
            level = upgradeData.Length - 1;
        return upgradeData[level];
    }

    /// <summary>
    /// 获取建筑物类型之最高等级
    /// </summary>
    /// <returns>最高等级</returns>
    /// <param name="objectID">建筑物类型</param>
    public int GetMaxLevel(EFObjectID objectID)
    {
        // Called only so that the upgrade dictionary gets built; the returned array is discarded.
        if (mDictUpgrade == null)
            GetWholeUpgradeData(EFObjectID.BID_TownCenter);
        if (!mDictUpgrade.ContainsKey(objectID))
            return 0;
        else
        {
            // The maximum level is the last index, so 10 entries give 9. An unregistered id also
            // gives 0, the same as a building with a single entry.
            return mDictUpgrade[objectID].Length - 1;
        }
    }

    /// <summary>
    /// 获取依目标层级所对应大本等级下建筑物最高等级资料
    /// </summary>
    /// <returns>指定建筑物最高等级</returns>
    /// <param name="objectID">建筑物类型</param>
    /// <param name="townHallLevel">目标大本等级</param>
    public BuildingUpgradePredefinedData GetMaxLevelDataByTownHall(EFObjectID objectID, int townHallLevel)
    {
        BuildingUpgradePredefinedData[] upgradeDatas = GetWholeUpgradeData(objectID);
        BuildingUpgradePredefinedData returnData = null;
        // Assumes entries are sorted by ascending townCenterLevel. The loop stops at the first
        // entry that needs more than townHallLevel, and any later entries are ignored even if they
        // qualify.
        foreach (var upgradeData in upgradeDatas)
        {
            if ((int)upgradeData.townCenterLevel > townHallLevel)
            {
                break;
            }
            returnData = upgradeData;
        }

        // With townCenterLevel values 1, 1, 2, 3 and townHallLevel 2, the entry at index 2 is
        // returned. If the first entry already exceeds townHallLevel, the result is null.
        return returnData;
    }
}
