/*
 * Tuning for a skill with a speed and upgrade tiers bounded by level, looked up through
 * GetUpgradeData.
 */
using UnityEngine;

[System.Serializable]
public class AuroraUpgradePredefinedData
{
    public CWorseInt limitLevel;
    public CWorseFloat attackRange;
    public CWorseFloat probability;
    public CWorseFloat upProbability;
}

[System.Serializable]
public class AuroraPredefinedData : SkillBasePredefinedData
{
    public float speed;

    public AuroraUpgradePredefinedData[] upgradeData;

    public AuroraUpgradePredefinedData GetUpgradeData(int level)
    {
        for (int i = 0; i < upgradeData.Length; ++i)
        {
            // Tiers are read in array order and the first whose limit is at least level wins. With
            // limits 3 and 6, level 5 gives the second tier and level 7 gives null.
            if (level <= (int)upgradeData[i].limitLevel) return upgradeData[i];
        }

        return null;
    }
}
