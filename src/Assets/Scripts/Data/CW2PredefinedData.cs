/*
 * Serializable settings for the second city-war mode: maps made of cities with tiers and per-city
 * NPC arrays, the worlds that qualify with their town-centre level bounds, and timing values. The
 * settings object is loaded once by name and shared through a static accessor.
 */
using System;
using UnityEngine;

[Serializable]
public class CW2CityPredefinedData
{
    public int m_Id;
    public int[] m_Connections;
    [HideInInspector]
    public Vector3 m_Position;
    /// <summary>
    /// Cities default to type 2 unless the asset sets another value.
    /// </summary>
    public int m_Type = 2;
	public int m_Tier;
    public int[] m_NpcLevel;
    public int[] m_NpcMax;
}

[Serializable]
public class CW2MapPredefinedData
{
    public enum PathFindingMethod
    { 
        Thoroughfare,
        Access,
        Airborne,
    }

    public string m_Name;
    public CW2CityPredefinedData[] m_Cities;
    public PathFindingMethod m_PathFindingMethod;
}

[Serializable]
public class CW2WorldPredefinedData
{
    public string m_Name;
    public CWorseInt m_MapId;
    public CWorseInt m_MinTownCenterLevel;
    public CWorseInt m_MaxTownCenterLevel;

    public int m_ServerId;
}

public class CityWar2PredefinedData : ScriptableObject
{
    public CWorseFloat m_MoveTime;
    public CWorseInt m_RecHpPerSec;
    public CW2MapPredefinedData[] m_Maps;
    public float m_AllCitiesRequestInterval;
    public bool m_EnableCityWar;
    public bool m_EnableDestory;

    public CWorseInt m_MinTownCenterLevel;          // 开启军团战的最小大本营等级

    public CW2WorldPredefinedData[] m_AvailableWorlds;   // 符合条件的世界

    public int m_MapRatio;

    public CWorseInt m_BattleLeftTime;      // 实时军团战没有参加剩余时间
    public CWorseInt m_ChangeRate;          // 军团战频率 小时，间隔多久刷新一次战局
    public CWorseInt m_ChoiceRefreshTime;   // 战局刷新保护时间 秒，玩家必须在战局刷新前一段时间选择参战

    private static CityWar2PredefinedData sInstance = null;
    public static CityWar2PredefinedData Instance
    {
        get
        {
            // Loads the CityWar2 asset on first access and caches it. If loading yields null,
            // nothing is cached and the next access tries again.
            if (sInstance == null)
            {
                sInstance = GameDataLoader.Load<CityWar2PredefinedData>("CityWar2");
            }

            return sInstance;
        }
    }
}
