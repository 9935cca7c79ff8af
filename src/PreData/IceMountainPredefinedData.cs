/*
 * Ice mountain tuning: one attack range for all levels, with probabilities looked up per level
 * band through GetUpgradeData.
 */
using UnityEngine;

[System.Serializable]
public class IceMountainUpgradePredefData
{
	public CWorseInt limitLevel;
	public CWorseFloat probability;
	public CWorseFloat upProbability;
}

[System.Serializable]
public class IceMountainPredefData:SkillBasePredefinedData
{
	public CWorseFloat attackRange;
	
	public IceMountainUpgradePredefData[] upgradeData;

	public IceMountainUpgradePredefData GetUpgradeData(int level)
	{
		for(int i=0; i<upgradeData.Length; ++i)
		{
			// Returns the first band whose limit is at least level.
			if(level<=(int)upgradeData[i].limitLevel) return upgradeData[i];
		}
		
		return null;
	}
}
