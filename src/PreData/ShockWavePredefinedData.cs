/*
 * Shock wave tuning: range, speed and travel distance are fixed for the skill, while probabilities
 * come from the level band that GetUpgradeData finds.
 */
using UnityEngine;

[System.Serializable]
public class ShockWaveUpgradePredefinedData
{
    public CWorseInt limitLevel;
    public CWorseFloat probability;
    public CWorseFloat upProbability;
}

[System.Serializable]
public class ShockWavePredefinedData : SkillBasePredefinedData
{
    public CWorseFloat attackRange;
    public CWorseFloat speed;

    public CWorseFloat distance;

    public ShockWaveUpgradePredefinedData[] upgradeData;

    public ShockWaveUpgradePredefinedData GetUpgradeData(int level)
    {
        for (int i = 0; i < upgradeData.Length; ++i)
        {
            // Band order matters because the scan stops at the first limit not below level. Past
            // the last limit, null is returned.
            if (level <= (int)upgradeData[i].limitLevel) return upgradeData[i];
        }

        return null;
    }
}
