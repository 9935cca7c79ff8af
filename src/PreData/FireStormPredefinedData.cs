/*
 * Fire storm tuning: distance, height and attack range are fixed for the skill, and only the
 * probabilities vary by level band.
 */
using UnityEngine;

[System.Serializable]
public class FireStormUpgradePredefinedData
{
    public CWorseInt limitLevel;
    public CWorseFloat probability;
    public CWorseFloat upProbability;
}

[System.Serializable]
public class FireStormPredefinedData : SkillBasePredefinedData
{
    public float distance;
    public float height;

    public CWorseFloat attackRange;

    public FireStormUpgradePredefinedData[] upgradeData;

    public FireStormUpgradePredefinedData GetUpgradeData(int level)
    {
        for (int i = 0; i < upgradeData.Length; ++i)
        {
            // Tiers are searched in array order. If no tier covers level, including when the array
            // is empty, the result is null.
            if (level <= (int)upgradeData[i].limitLevel) return upgradeData[i];
        }

        return null;
    }
}
