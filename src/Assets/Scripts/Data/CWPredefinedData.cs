/*
 * Serializable settings for the city-war mode: maps of connected cities and per-tier city data
 * covering defense, products and build costs. They also hold qualifying worlds with base resource
 * amounts, damage-to-defense segments, and switches for build, garrison, abandon, reinforce and
 * the war itself. All of it hangs off one ScriptableObject reached through a lazily loaded static
 * instance.
 */
using System;
using UnityEngine;

[Serializable]
public class CWCityPredefinedData
{
    public int m_Id;
    public int[] m_Connections;

    /// <summary>
    /// Still serialized with the asset, only hidden from the Inspector.
    /// </summary>
    [HideInInspector]
    public Vector3 m_Position;
	public int m_Tier;
}

[Serializable]
public class CWMapPredefinedData
{
    public enum PathFindingMethod
    { 
        Thoroughfare,
        Access,
        Airborne,
    }

    public string m_Name;
    public CWCityPredefinedData[] m_Cities;
    public PathFindingMethod m_PathFindingMethod;
}

[Serializable]
public class CWProductData
{
    public Resource m_ResourceType;
    public string m_ItemId;
    public int m_Base;
    public int m_Add;
    public int m_Max;
}

[Serializable]
public class CWCityTierData
{
    public int m_MaxDefense;
    public CWProductData[] m_Products;
    public CWorseInt m_BuildCostGold;
    public CWorseInt m_BuildCostAddGold;
    public int m_BuildInterval;
    public int m_AbandonMinDefense;
    public int m_DefenseProtectTime;
    public int m_RewardProtectTime;
    public int m_RewardDefenseSum;
    public int[] m_OccupyProtectTime;
    public float m_ProductScale;
}

[Serializable]
public class CWWorldPredefinedData
{
    public string m_Name;
    public CWorseInt m_MapId;
    public CWorseInt m_MinTownCenterLevel;
    public CWorseInt m_MaxTownCenterLevel;

    public int m_ServerId;

    public int m_BaseGold;
    public int m_BaseFood;
    public int m_BaseRuby;
};

[Serializable]
public class CWDamage2DefenseSegment
{
    public float m_DamagePercentUpper;
    public int m_MaxPower;
    public float[] m_Factors;
}


public class CityWarPredefinedData : ScriptableObject
{
    public int m_ProductInterval;
    public float m_ColleagueTaxScale;
    public float m_RobScale;
    public int m_BuildRecovery;
    public float m_NpcProtectTimeScale;

    public int m_AttackInverval;
    public float m_TimeToDiamondScale;
    public int m_AttackProtectDuration;
    public CWCityTierData[] m_CityTierData;
    public CWorseInt[] m_AttackReward;
    public CWDamage2DefenseSegment[] m_Damage2DefenseSegment;

    public CWMapPredefinedData[] m_Maps;
    public float m_AllCitiesRequestInterval;

    public bool m_EnableBuild;
    public bool m_EnableGarrison;
    public bool m_EnableAbandon;
    public bool m_EnableReinforce;
    public bool m_EnableCityWar;

    public CWWorldPredefinedData[] m_AvailableWorlds;

    public int m_MapRatio;

    private static CityWarPredefinedData sInstance = null;
    public static CityWarPredefinedData Instance
    {
        get 
        {
            // The first access loads the CityWar asset and caches it in sInstance. A null result
            // is not cached, so each later access loads again until one succeeds.
            if ( sInstance == null )
			{
                sInstance = GameDataLoader.Load<CityWarPredefinedData>( "CityWar" );
			}
            return sInstance;
        }
    }
};
