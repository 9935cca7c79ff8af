/*
 * Chain lightning tuning with upgrade tiers of light counts and probabilities. GetUpgradeData
 * returns the first tier, in array order, whose limitLevel is at least the level.
 */
using UnityEngine;

[System.Serializable]
public class ChainLightningUpgradePredefData
{
	public CWorseInt limitLevel;
	public CWorseInt lightCount;
	public CWorseFloat probability;
	public CWorseFloat upProbability;
}

[System.Serializable]
public class ChainLightningPredefData:SkillBasePredefinedData
{
	public ChainLightningUpgradePredefData[] upgradeData;

	public ChainLightningUpgradePredefData GetUpgradeData(int level)
	{
		for(int i=0; i<upgradeData.Length; ++i)
		{
			if(level<=(int)upgradeData[i].limitLevel) return upgradeData[i];
		}
		
		return null;
	}
}
