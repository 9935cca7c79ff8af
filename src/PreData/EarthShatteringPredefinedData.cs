/*
 * Earth-shattering skill tuning: a fixed distance and interval, plus upgrade tiers that give
 * attack count, range and probabilities for each level band.
 */
using UnityEngine;

[System.Serializable]
public class EarthShatteringUpgradePredefinedData
{
    public CWorseInt limitLevel;
    public CWorseInt attackCount;
    public CWorseFloat attackRange;
    public CWorseFloat probability;
    public CWorseFloat upProbability;
}

[System.Serializable]
public class EarthShatteringPredefinedData : SkillBasePredefinedData
{
    public float distance;
    public float interval;

    public EarthShatteringUpgradePredefinedData[] upgradeData;

    public EarthShatteringUpgradePredefinedData GetUpgradeData(int level)
    {
        for (int i = 0; i < upgradeData.Length; ++i)
        {
            // Returns the first tier in array order that covers level. A level above every limit
            // yields null.
            if (level <= (int)upgradeData[i].limitLevel) return upgradeData[i];
        }

        return null;
    }
}
