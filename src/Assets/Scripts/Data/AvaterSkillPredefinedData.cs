/*
 * Serializable skill settings: six settings classes each pair a skill with an array of per-level
 * upgrade tiers. A ScriptableObject holds one of each, with two of the recall kind, and returns
 * them by skill type. Each GetUpgradeData walks its tiers in order and returns the first tier
 * whose limitLevel is at or above the requested level. If no tier matches, it falls back to the
 * last tier. GetData builds a skill-type map on its first call and reuses it on later calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MetroUpgradePredefinedData
{
	/// <summary>
	/// Upper bound of the levels this tier covers. GetUpgradeData picks the first tier whose
	/// limitLevel is at least the requested level, so tiers need to be stored in ascending
	/// limitLevel order for each level to land in the tightest tier.
	/// </summary>
	public CWorseInt limitLevel;
	public CWorseFloat metroRange;

	public CWorseInt attackDamage;
	public CWorseFloat upAttackDamage;
	public CWorseFloat damageRange;

	public CWorseInt metroNum;
	public CWorseFloat upMetroNum;
}

[Serializable]
public class MetroPredefinedData : AvaterSkillBasePredefinedData
{
    public MetroUpgradePredefinedData[] upgradeData;

    /// <summary>
    /// With limitLevel values 10, 20 and 30, level 15 returns the second tier, level 0 or below
    /// returns the first, and level 35 matches none and gets the last. upgradeData must be non-null
    /// and hold at least one tier, because the fallback reads index Length - 1.
    /// </summary>
    public MetroUpgradePredefinedData GetUpgradeData(int level)
    {
        for (int i = 0; i < upgradeData.Length; ++i)
        {
            if (level <= (int)upgradeData[i].limitLevel)
            {
                return upgradeData[i];
            }
        }
        // Levels above every limit reuse the top tier instead of failing.
        return upgradeData[upgradeData.Length - 1];
    }
}

[Serializable]
public class KillUpgradePredefinedData
{
    public CWorseInt limitLevel;
    public CWorseFloat killRange;

    public CWorseInt killNum;
    public CWorseFloat upKillNum;
}

[Serializable]
public class KillPredefinedData : AvaterSkillBasePredefinedData
{
    public KillUpgradePredefinedData[] upgradeData;

    /// <summary>
    /// Uses the same first-match tier lookup as MetroPredefinedData.GetUpgradeData, with the same
    /// ordering and non-empty requirements.
    /// </summary>
    public KillUpgradePredefinedData GetUpgradeData(int level)
    {
        for (int i = 0; i < upgradeData.Length; ++i)
        {
            if (level <= (int)upgradeData[i].limitLevel)
            {
                return upgradeData[i];
            }
        }
        return upgradeData[upgradeData.Length - 1];
    }
};
//hp control
[Serializable]
public class CureUpgradePredefinedData
{
    public CWorseInt limitLevel;
    public CWorseFloat cureRange;

    public CWorseInt cureValuePreSecond;         // 恢复血量 /1秒
    public CWorseFloat upCureValuePreSecond;

    public CWorseInt cureLastSecond;         // 持续时间，单位秒
    public CWorseFloat upCureLastSecond;
};

[Serializable]
public class CurePredefinedData : AvaterSkillBasePredefinedData
{
    public CureUpgradePredefinedData[] upgradeData;

    public CureUpgradePredefinedData GetUpgradeData(int level)
    {
        for (int i = 0; i < upgradeData.Length; ++i)
        {
            if (level <= (int)upgradeData[i].limitLevel)
            {
                return upgradeData[i];
            }
        }
        return upgradeData[upgradeData.Length - 1];
    }
};

//resist control
[Serializable]
public class ResistUpgradePredefinedData
{
    public CWorseInt limitLevel;
    public CWorseFloat attackRange;
    public CWorseInt attackDamage;
};

[Serializable]
public class ResistPredefinedData : AvaterSkillBasePredefinedData
{
    public ResistUpgradePredefinedData[] upgradeData;
    public ResistUpgradePredefinedData GetUpgradeData(int level)
    {
        for (int i = 0; i < upgradeData.Length; ++i)
        {
            if (level <= (int)upgradeData[i].limitLevel)
            {
                return upgradeData[i];
            }
        }
        return upgradeData[upgradeData.Length - 1];
    }
};


//ice control
[Serializable]
public class IceUpgradePredefinedData
{
    public CWorseInt limitLevel;
    public CWorseFloat iceRange;

    public CWorseFloat lastTime;
    public CWorseFloat upLastTime;
};

[Serializable]
public class IcePredefinedData : AvaterSkillBasePredefinedData
{
    public IceUpgradePredefinedData[] upgradeData;
    public IceUpgradePredefinedData GetUpgradeData(int level)
    {
        for (int i = 0; i < upgradeData.Length; ++i)
        {
            if (level <= (int)upgradeData[i].limitLevel)
            {
                return upgradeData[i];
            }
        }
        return upgradeData[upgradeData.Length - 1];
    }
};

//recall 
[Serializable]
public class RecallUpgradePredefinedData
{
    public CWorseInt limitLevel;
    public CWorseFloat avaterLevel;

    public CWorseFloat updateLevel;
    public CWorseFloat avaterNum;
}

[Serializable]
public class RecallPredefinedData : AvaterSkillBasePredefinedData
{
    /// <summary>
    /// Set on each instance, so recallDragon and recallShadow can name different object ids while
    /// sharing one settings type.
    /// </summary>
    public EFObjectID avaterID;

    public RecallUpgradePredefinedData[] upgradeData;

    public RecallUpgradePredefinedData GetUpgradeData(int level)
    {
        for (int i = 0; i < upgradeData.Length; ++i)
        {
            if (level <= (int)upgradeData[i].limitLevel)
            {
                return upgradeData[i];
            }
        }
        return upgradeData[upgradeData.Length - 1];
    }
};


public class AvaterSkillPredefinedData : ScriptableObject
{
    public MetroPredefinedData metro;
    public KillPredefinedData kill;
    public CurePredefinedData cure;
    public ResistPredefinedData resist;
    public IcePredefinedData ice;
    public RecallPredefinedData recallDragon;
    public RecallPredefinedData recallShadow;
    /// <summary>
    /// Null until the first GetData call fills it with the seven skill fields. After that it keeps
    /// the references taken at that moment, so reassigning metro, kill or the other fields later is
    /// not seen by GetData.
    /// </summary>
    public Dictionary<EConfig.SkillType, AvaterSkillBasePredefinedData> mDict = null;
    public AvaterSkillBasePredefinedData GetData(EConfig.SkillType skillType)
    {
        if (mDict == null)
        {
            mDict = new Dictionary<EConfig.SkillType, AvaterSkillBasePredefinedData>();
            mDict.Add(EConfig.SkillType.Metro, metro);
            mDict.Add(EConfig.SkillType.Kill, kill);
            mDict.Add(EConfig.SkillType.Cure, cure);
            mDict.Add(EConfig.SkillType.Resist, resist);
            mDict.Add(EConfig.SkillType.Ice, ice);
            mDict.Add(EConfig.SkillType.RecallDragon, recallDragon);
            mDict.Add(EConfig.SkillType.RecallShadow, recallShadow);
        }
        // Any skill type other than the seven registered ones returns null here instead of
        // throwing KeyNotFoundException.
        if (!mDict.ContainsKey(skillType))
        {
            return null;
        }
        return mDict[skillType];
    }
};
