/*
 * Holds the designer-edited stats for each avatar unit. AvatarUpgradePredefinedData holds one
 * level's values, and AvatarBasePredefinedData holds one unit's fixed values plus its per-level
 * array; shared code reads them through IArmyUpgradePredata and IArmyBasePredata.
 * AvatarPredefinedData is a ScriptableObject with one record per unit, mapped to EFObjectID keys
 * lazily on the first lookup. Stats are stored as CWorseInt and CWorseFloat and converted to plain
 * numbers by the interface properties.
 */
using System;
using System.Collections.Generic;
using ValvaTix;
using UnityEngine;
using COCLocalization;


/// <summary>
/// One entry per upgrade level, held in AvatarBasePredefinedData.upgradeData.
/// </summary>
[Serializable]
public class AvatarUpgradePredefinedData : IArmyUpgradePredata
{
    public CWorseInt laboratoryLevel;
    public CWorseInt m_AttackValue;
	public CWorseInt m_ArmorValue;
    public CWorseFloat movementSpeed;
    public CWorseInt hitPoints;
    public CWorseInt upgradeCost;
    public CWorseInt trainingCost;
    /// <summary>
    /// Initialised from int literals, which relies on CWorseInt's implicit conversion from int; the
    /// int properties below rely on the reverse conversion.
    /// </summary>
    public CWorseInt m_UpgradeTimeDay=0;
    public CWorseInt m_UpgradeTimeHour=0;
    public CWorseInt m_UpgradeTimeMinute=0;

    public CWorseInt attackValue { get { return m_AttackValue; } }
	public CWorseInt armorValue { get { return m_ArmorValue; } }
    public int upgradeTimeDay { get { return m_UpgradeTimeDay; } }
    public int upgradeTimeHour { get { return m_UpgradeTimeHour; } }
    public int upgradeTimeMinute { get { return m_UpgradeTimeMinute; } }
    /// <summary>
    /// trainingPrice is the interface name for trainingCost.
    /// </summary>
    public int trainingPrice { get { return trainingCost; } }
}

[Serializable]
public class AvatarBasePredefinedData : IArmyBasePredata
{
    public EFObjectID id;
    public string name;
    public float uiYOffset;
    public CWorseInt m_HousingSpace;
    public bool isOpen;
    public CWorseInt m_TrainingTime;
    public CWorseInt barrackLevel;
    public CWorseFloat attackRange;
    public CWorseFloat attackInterval;
    public int attackTriggerFrame;
    public Resource trainingResource;
    public Resource upgradeResource;
    public FavoriteTarget favoriteTarget;
    public CWorseInt additionalEffect;
    public ArmyType armyType;
    public Targets targets;
    public DamageType damageType;
    public CWorseFloat areaAttackRange;
    public float flightHeight;
    public bool shakeCamera;
    public AvatarUpgradePredefinedData[] upgradeData;

    /// <summary>
    /// iconName returns name unchanged.
    /// </summary>
    public string iconName { get { return name; } }
    public bool isAvailable { get { return isOpen; } }
    public int housingSpace { get { return m_HousingSpace; } }
    /// <summary>
    /// trainingTime and trainingDur return the same stored value.
    /// </summary>
    public int trainingTime { get { return m_TrainingTime; } }
    public int trainingDur { get { return m_TrainingTime; } }
    public int constructLevel { get { return barrackLevel; } }
    /// <summary>
    /// Every unit gets the same localized barracks string, whatever its data.
    /// </summary>
    public string constructName { get { return L.BN_BARRACK; } }

    public Resource trainingResType { get { return trainingResource; } }

    /// <summary>
    /// Array covariance returns the same upgradeData array, typed as the interface and not copied,
    /// so its length is the level count.
    /// </summary>
    public IArmyUpgradePredata[] upgradePredata { get { return upgradeData; } }
}

public class AvaterSkillBasePredefinedData
{
    public EConfig.SkillType SkillType;
    public EConfig.SkillTrigType TrigType;
    public CWorseFloat TriggerTime;
}

public class AvatarPredefinedData : ScriptableObject
{
    public AvatarBasePredefinedData farmer;
    public AvatarBasePredefinedData worker;
    public AvatarBasePredefinedData footMan;
    public AvatarBasePredefinedData archer;
    public AvatarBasePredefinedData thief;
    public AvatarBasePredefinedData trojan;
    public AvatarBasePredefinedData griffin;
    public AvatarBasePredefinedData cavalry;
    public AvatarBasePredefinedData imperian;
    public AvatarBasePredefinedData flamen;
    public AvatarBasePredefinedData jakiro;
    public AvatarBasePredefinedData titan;
    public AvatarBasePredefinedData minotaur;
    public AvatarBasePredefinedData centaur;
    public AvatarBasePredefinedData harpy;
    /// <summary>
    /// Cache built by the first GetData call from the fields above. Unity does not serialise it, so
    /// each loaded asset builds it again, and fields reassigned after the build are not picked up.
    /// </summary>
    private Dictionary<EFObjectID,AvatarBasePredefinedData> mDict;

    public AvatarBasePredefinedData GetData(EFObjectID objectID)
    {
        if (null == mDict)
        {
            // Each ID is added once. A field left unassigned is stored as null, so a listed ID can
            // still return null.
            mDict = new Dictionary<EFObjectID, AvatarBasePredefinedData>();
            mDict.Add(EFObjectID.AID_Farmer, farmer);
            mDict.Add(EFObjectID.AID_Worker, worker);
            mDict.Add(EFObjectID.AID_Footman, footMan);
            mDict.Add(EFObjectID.AID_Archer, archer);
            mDict.Add(EFObjectID.AID_Thief, thief);
            mDict.Add(EFObjectID.AID_BombTrojans, trojan);
            mDict.Add(EFObjectID.AID_Griffin, griffin);
            mDict.Add(EFObjectID.AID_Cavalry, cavalry);
            mDict.Add(EFObjectID.AID_Imperian, imperian);
            mDict.Add(EFObjectID.AID_Flamen, flamen);
            mDict.Add(EFObjectID.AID_Jakiro, jakiro);
            mDict.Add(EFObjectID.AID_Titan, titan);
            mDict.Add(EFObjectID.AID_Minotaur, minotaur);
            mDict.Add(EFObjectID.AID_Centaur, centaur);
            mDict.Add(EFObjectID.AID_Harpy, harpy);
        }

        // IDs outside the fifteen units return null instead of throwing.
        if (!mDict.ContainsKey(objectID))
            return null;
        return mDict[objectID];
    }

    public Dictionary<EFObjectID, AvatarBasePredefinedData> GetData()
    {
        if (null == mDict)
        {
            // Builds the same table as the other overload, so either one can build it first.
            mDict = new Dictionary<EFObjectID, AvatarBasePredefinedData>();
            mDict.Add(EFObjectID.AID_Farmer, farmer);
            mDict.Add(EFObjectID.AID_Worker, worker);
            mDict.Add(EFObjectID.AID_Footman, footMan);
            mDict.Add(EFObjectID.AID_Archer, archer);
            mDict.Add(EFObjectID.AID_Thief, thief);
            mDict.Add(EFObjectID.AID_BombTrojans, trojan);
            mDict.Add(EFObjectID.AID_Griffin, griffin);
            mDict.Add(EFObjectID.AID_Cavalry, cavalry);
            mDict.Add(EFObjectID.AID_Imperian, imperian);
            mDict.Add(EFObjectID.AID_Flamen, flamen);
            mDict.Add(EFObjectID.AID_Jakiro, jakiro);
            mDict.Add(EFObjectID.AID_Titan, titan);
            mDict.Add(EFObjectID.AID_Minotaur, minotaur);
            mDict.Add(EFObjectID.AID_Centaur, centaur);
            mDict.Add(EFObjectID.AID_Harpy, harpy);
        }
        return mDict;
    }

    public int GetMaxLevel(EFObjectID objectID)
    {
        // GetData() ensures mDict exists before it is indexed directly. Levels count from 0: five
        // upgrade entries give a max level of 4, and an empty array gives -1.
        if (!GetData().ContainsKey(objectID))
            return 0;
        return mDict[objectID].upgradeData.Length-1;
    }
}
