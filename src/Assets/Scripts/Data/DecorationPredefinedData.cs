/*
 * Serializable decoration data: each upgrade entry adds an effect to building upgrade data, and
 * the base data holds build cost, level and upgrade entries.
 */
using System;
using UnityEngine;

[Serializable]
public class DecorationUpgradePredefinedData : BuildingUpgradePredefinedData
{
    public DecorationBinefit effect;
};

[Serializable]
public class DecorationBasePreData : BuildingBasePredefinedData
{
    public CWorseInt mBuildCost;
    [HideInInspector]
    public int buildCost { get { return (int)mBuildCost; } }

    public CWorseInt mLevel;
	public DecorationUpgradePredefinedData[] upgradeData;
	
	public void refresh()
	{
	}
};
