/*
 * Harpy tornado tuning: a move speed plus level bands that set range, distance, flight time and
 * damage.
 */
using UnityEngine;

[System.Serializable]
public class HarpyTornadoUpgradePredefinedData
{
	public CWorseInt limitLevel;
	public CWorseFloat attackRange;
	public CWorseFloat distance;
	public CWorseFloat flyTime;
	public CWorseInt damage;
}

[System.Serializable]
public class HarpyTornadoPredefinedData : SkillBasePredefinedData
{
	public float moveSpeed;
	
	public HarpyTornadoUpgradePredefinedData[] upgradeData;
	
	public HarpyTornadoUpgradePredefinedData GetUpgradeData(int level)
	{
		for(int i=0; i<upgradeData.Length; ++i)
		{
			// Picks the first band whose limit reaches level. With limits 2 and 4, level 3 gets
			// the second band.
			if(level<=(int)upgradeData[i].limitLevel) return upgradeData[i];
		}
		
		return null;
	}
}
