/*
 * Fire rain tuning: an attack range and distance shared by all levels, and probabilities for each
 * level band chosen by GetUpgradeData.
 */
using UnityEngine;

[System.Serializable]
public class FireRainUpgradePredefinedData
{
    public CWorseInt limitLevel;
    public CWorseFloat probability;
    public CWorseFloat upProbability;
}

[System.Serializable]
public class FireRainPredefinedData : SkillBasePredefinedData
{
	public CWorseFloat attackRange;
	public CWorseFloat distance;

    public FireRainUpgradePredefinedData[] upgradeData;

    public FireRainUpgradePredefinedData GetUpgradeData(int level)
    {
        for (int i = 0; i < upgradeData.Length; ++i)
        {
            // The first tier whose limit is not below level wins. With limits 5 and 10, level 5
            // picks the first tier.
            if (level <= (int)upgradeData[i].limitLevel) return upgradeData[i];
        }

        return null;
    }

}
