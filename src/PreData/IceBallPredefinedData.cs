/*
 * Ice ball tuning: a projectile speed and level bands that set attack range, attack count and
 * probabilities.
 */
using UnityEngine;

[System.Serializable]
public class IceBallUpgradePredefinedData
{
    public CWorseInt limitLevel;
    public CWorseFloat attackRange;
    public CWorseInt attackCount;
    public CWorseFloat probability;
    public CWorseFloat upProbability;
}

[System.Serializable]
public class IceBallPredefinedData : SkillBasePredefinedData
{
    public float speed;

    public IceBallUpgradePredefinedData[] upgradeData;

    public IceBallUpgradePredefinedData GetUpgradeData(int level)
    {
        for (int i = 0; i < upgradeData.Length; ++i)
        {
            // The first match in array order is returned. A level greater than the last limit
            // returns null.
            if (level <= (int)upgradeData[i].limitLevel) return upgradeData[i];
        }

        return null;
    }
}
