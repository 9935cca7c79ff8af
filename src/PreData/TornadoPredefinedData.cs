/*
 * Serializable tornado skill settings: a speed plus level-capped upgrade tiers, where
 * GetUpgradeData returns the first tier, in array order, whose limit reaches the level.
 */
using UnityEngine;

[System.Serializable]
public class TornadoUpgradePredefinedData
{
    public CWorseInt limitLevel;
    public CWorseFloat attackRange;
    public CWorseFloat attackDistance;
    public CWorseFloat probability;
    public CWorseFloat upProbability;
}


[System.Serializable]
public class TornadoPredefinedData : SkillBasePredefinedData
{
    public float speed;

    public TornadoUpgradePredefinedData[] upgradeData;

    public TornadoUpgradePredefinedData GetUpgradeData(int level)
    {
        for (int i = 0; i < upgradeData.Length; ++i)
        {
            // With limits 3 then 6, level 4 gets the second tier and level 7 gets null.
            if (level <= (int)upgradeData[i].limitLevel) return upgradeData[i];
        }

        return null;
    }
}
