/*
 * Holds the client-side city war state: a lazily created CityWar2Data singleton owns one
 * CW2WorldData per available world, and each world maps city IDs to CW2CityData nodes linked to
 * their neighbours. InitWorldWithServerData builds a world's city graph once, from the server city
 * list and the predefined map, and then refreshes each city's owner force and status on every
 * call; the single-city update overloads only touch world 0. City IDs pack the world index in the
 * upper 16 bits and a 1-based map city number in the lower 16. CW2CityData.ReachPath computes and
 * caches routes between this city and the player's current city, and each server update clears
 * that cache.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ValvaTix;
using System;

public class CW2CityData
{
    /// <summary>
    /// Set by CheckCityStatus from how long ago the server last stamped the city.
    /// </summary>
    public enum CityStatus
    {
        Normal = 1,
        BeAttack = 2,
    }
    /// <summary>
    /// Owning force; IsCollegueOccupied compares it with the player's force and GetForceCityNum
    /// counts it.
    /// </summary>
    public EFObjectID mForceID;
    public CityStatus mCityStatus;

    public int mCityId;
    public CW2WorldData mWorldData;
    public CW2MapPredefinedData mMapPredefinedData;
    public CW2CityPredefinedData mPredefinedData;
    public CWorseInt mTier;
    /// <summary>
    /// Filled by InitWorldWithServerData in the same order as mPredefinedData.m_Connections;
    /// FindPathAll walks this neighbour graph.
    /// </summary>
    public CW2CityData[] m_ConnectedCities;

    public CW2Player[] mAttackers;
    public CW2Player[] mDefenders;
    /// <summary>
    /// Cache for ReachPath, where null means not yet computed; every UpdateCityWithServerData
    /// overload resets it to null.
    /// </summary>
    public List<int[]> mReachPaths = null;
    public long mLastRequestLogTime = 0;
    public string Name
    {
        get
        {
            return COCLocalization.L.GetString("CW_NAME_" + mMapPredefinedData.m_Name + "_" + mPredefinedData.m_Id.ToString());
        }
    }

    public static void GetName(int cityId, out string cityName, out string tierName)
    {
        // Splits a packed ID, e.g. 131077 (0x20005) gives world 2 and city 5, whose tier is read
        // from m_Cities[4].
        int _leaf = cityId & 0xFFFF;
        int _world = cityId >> 16;

        CityWarPredefinedData predefined = CityWarPredefinedData.Instance;

        int _mapId = (int)(predefined.m_AvailableWorlds[_world].m_MapId);
        CWMapPredefinedData _mapData = predefined.m_Maps[_mapId];

        cityName = COCLocalization.L.GetString("CW_NAME_" + _mapData.m_Name + "_" + _leaf.ToString());
        tierName = COCLocalization.L.GetString("CW_TIERNAME_" + (_mapData.m_Cities[_leaf - 1].m_Tier).ToString());
    }

    public bool IsMine
    {
        get { return CityWar2Data.Instance.mPlayerData.mCurPosCityID == mCityId; }
    }

    public bool IsCollegueOccupied
    {
        get
        {
            // True when the city's owning force equals the local player's force.
            return (mForceID == XCPlayerManager.instance.Player.FORCE_ID) ? (true) : (false);
        }
    }

    /// <summary>
    /// Each stored array is a route of city IDs that ends at this city: Thoroughfare routes start
    /// at the player's city or a tier-0 city, Access routes are [neighbour, this], and Airborne is
    /// just [this].
    /// </summary>
    public List<int[]> ReachPath
    {
        get
        {
            // The early null returns below do not set the cache, so those cases are re-evaluated
            // on each access.
            if (mReachPaths != null) return mReachPaths;

            int _playerPos = (int)CityWar2Data.Instance.mPlayerData.mCurPosCityID;

            if (mMapPredefinedData == null)
            {
                return null;
            }

            // Standing in this city yields no route.
            if (_playerPos == mCityId)
                return null;

            List<int> path = new List<int>();

            // The cache is allocated before the switch, so a method value with no case leaves an
            // empty cached list.
            mReachPaths = new List<int[]>();
            switch (mMapPredefinedData.m_PathFindingMethod)
            {
                case CW2MapPredefinedData.PathFindingMethod.Thoroughfare:
                    {
                        // With position -1 a tier-0 city is its own route; any other city searches
                        // for routes back to a tier-0 city held by the player's force.
                        if (_playerPos == -1)
                        {
                            if (mPredefinedData.m_Tier == 0)
                            {
                                path.Add(mCityId);
                                mReachPaths.Add(path.ToArray());
                            }
                            else
                            {
                                FindPathAll(this, -1, path, mReachPaths);
                            }
                        }
                        else
                        {
                            FindPathAll(this, _playerPos, path, mReachPaths);
                        }
                    }
                    break;
                case CW2MapPredefinedData.PathFindingMethod.Access:
                    {
                        // Adds one two-city route for each neighbour held by the player's force,
                        // reusing the same list after clearing it.
                        foreach (CW2CityData city in m_ConnectedCities)
                        {
                            if (city.IsCollegueOccupied)
                            {
                                path.Clear();
                                path.Add(city.mCityId);
                                path.Add(mCityId);
                                mReachPaths.Add(path.ToArray());
                            }
                        }
                    }
                    break;

                case CW2MapPredefinedData.PathFindingMethod.Airborne:
                    {
                        // Airborne needs no search; the route is the city alone.
                        path.Add(mCityId);
                        mReachPaths.Add(path.ToArray());
                    }
                    break;
            }
            return mReachPaths;
        }
    }

    /// <summary>
    /// Depth-first search from beginCityData that records every cycle-free route in pathAll. With
    /// finalCityId -1 it only enters cities of the player's force and stops at one of tier 0;
    /// otherwise the target itself may have any owner, but every city between must belong to the
    /// player's force. Example: A links to own-force B, which links to target C, so path grows to
    /// [A,B,C] and [C,B,A] is stored.
    /// </summary>
    public static void FindPathAll(CW2CityData beginCityData, int finalCityId, List<int> path, List<int[]> pathAll)
    {
        path.Add(beginCityData.mCityId);
        foreach (CW2CityData city in beginCityData.m_ConnectedCities)
        {
            // Skipping cities already on the current chain prevents loops.
            if (path.Contains(city.mCityId))
                continue;

            if (finalCityId == -1)//目标是撤退
            {
                if (city.IsCollegueOccupied)
                {
                    if (city.mPredefinedData.m_Tier == 0)
                    {
                        path.Add(city.mCityId);
                        // Reversing in place, copying and reversing back leaves the list in search
                        // order for the remaining siblings while the stored array runs from the
                        // end city to beginCityData.
                        path.Reverse();
                        pathAll.Add(path.ToArray());
                        path.Reverse();

                        // Drops the endpoint just appended so the next neighbour starts from the
                        // same chain.
                        path.RemoveAt(path.Count - 1);
                    }
                    else
                    {
                        FindPathAll(city, finalCityId, path, pathAll);
                    }
                }
            }
            else if (finalCityId == city.mCityId)
            {
                path.Add(city.mCityId);
                path.Reverse();
                pathAll.Add(path.ToArray());
                path.Reverse();

                path.RemoveAt(path.Count - 1);
            }
            else if (city.IsCollegueOccupied)
            {
                FindPathAll(city, finalCityId, path, pathAll);
            }
        }

        // Each call adds exactly one element on entry and removes it here, so the caller's list is
        // unchanged after return.
        path.RemoveAt(path.Count - 1);
    }

    /// <summary>
    /// Linear search of map 0's predefined cities by their id; returns null when none matches.
    /// </summary>
    public static CW2CityPredefinedData GetCityData(int CityId)
    {
        CityWar2PredefinedData p = CityWar2PredefinedData.Instance;

        foreach (CW2CityPredefinedData city in p.m_Maps[0].m_Cities)
        {
            if (city.m_Id == CityId)
                return city;
        }

        return null;
    }

    /// <summary>
    /// Depth-first search that stops at the first route found, leaving path as begin through final.
    /// Example: links 1-2 and 2-3, so FindPathAllEdit(1,3) builds [1], then [1,2], then [1,2,3] and
    /// returns true. When begin equals final it returns true without adding anything.
    /// </summary>
    public static bool FindPathAllEdit(int beginCityId, int finalCityId, List<int> path)
    {
        if (beginCityId == finalCityId)
        {
            return true;
        }
        path.Add(beginCityId);

        CW2CityPredefinedData beginCityData = GetCityData(beginCityId);
        foreach (int city in beginCityData.m_Connections)
        {
            if (path.Contains(city))
                continue;

            if(finalCityId == city)
            {
                path.Add(city);
                return true;
            }
            else
            {
                if(FindPathAllEdit(city, finalCityId, path))
                {
                    return true;
                }
            }
        }

        // Backtracks so that a failed branch leaves path as the caller passed it.
        path.RemoveAt(path.Count - 1);
        return false;
    }

    public class CW2Player
    {
        public string mId;
        public string mName;
        public int mTownCenterLevel;
    }
}

public class CW2WorldData
{
    public int mWorldId;
    public CW2WorldPredefinedData mWorldPredefinedData;
    public CW2MapPredefinedData mMapPredefinedData;
    /// <summary>
    /// Keyed by the packed city ID, not by the map city number.
    /// </summary>
    public Dictionary<int, CW2CityData> mCities;
}

public class CW2PlayerData
{
    public enum CW2PlayerStatus
    {
        Noraml = 0,
        Choice = 1, // 选择中
        Fight = 2, // 战斗中
    }
    public CW2PlayerStatus mServerPlayerStatus = CW2PlayerStatus.Noraml;
    public int mScore = 0;

    public WorseInt mCurHP;
    public WorseInt mLastRecoverHP;
    public long mLastRecoverTime;
    public float mLastWalkTime;
    public long mLastAttackTime;
    /// <summary>
    /// Compared with packed city IDs by IsMine and ReachPath, which also gives -1 its own handling.
    /// </summary>
    public WorseInt mCurPosCityID;
    public bool isAvaterMove = false;
    public bool isAttackForce = false;
    public int avaterMoveStartCity = 0;
    public int avaterMoveEndCity = 0;
    public int avaterMoveTargetCity = 0;
    public List<int> mPathList = new List<int>();
    public int getMedal = 0;

    public WorseInt mEnemyHP;
    public WorseInt mAttackCount;
    public WorseInt mDefenceCount;
    public WorseInt mGetMedal;
    public List<BattleWaitData> mDefenceCardList = new List<BattleWaitData>();
    public List<BattleWaitData> mAttackCardList = new List<BattleWaitData>();
    public List<BattleFightData> mFightCardList = new List<BattleFightData>();

    public float GetHPPercent()
    {
        // HP uses a scale where 10000 maps to 1.0, so 7500 gives 0.75.
        return (int)mCurHP / 10000.0f;
    }

    public float GetEnemyHPPercent()
    {
        return (int)mEnemyHP / 10000.0f;
    }
}

public class BattleWaitData
{
    public string uid;
    public string name;
    public EFObjectID logoID;

    public int exp;
    public EFObjectID forceID;

    public int status;
    public WorseInt HP;
    public bool isAttackForce = false;
}

public class BattleFightData
{
    public string uid;
    public string name;
    public EFObjectID logoID;
    public int exp;
    public EFObjectID forceID;
    public WorseInt Hp;
    public string eUid;
    public string eName;
    public EFObjectID eLogoID;
    public int eExp;
    public EFObjectID eForceID;
    public WorseInt eHp;
}

public class ForceData
{
    public EFObjectID forceID;
    public ForceStatus status;
    public int score;
}
[AutoRecycle]
public class CityWar2Data
{
    public ForceData[] forceData;
    public EFObjectID mUnionForce; // 胜利的联盟ID
    public CW2PlayerData mPlayerData;
    public enum Status
    {
        Disabled = 0,   // 军事区不存在
        Require = 1,    // 军事区已解锁
        War = 2,        // 战争已开启
        Ready = 3,  // 准备战斗

    }
    public Status mWarStatus;
    public CW2WorldData[] mWorlds;
    public CW2WorldData mCurrentWorld;
    public static CityWar2PredefinedData sPredefinedData;

    private static CityWar2Data sInstance;
    /// <summary>
    /// The first access also caches the predefined data and sizes mWorlds to the number of
    /// available worlds; the entries stay null until InitWorldWithServerData builds them. After
    /// Clear the next access rebuilds everything.
    /// </summary>
    public static CityWar2Data Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new CityWar2Data();
                sPredefinedData = CityWar2PredefinedData.Instance;
                sInstance.mWorlds = new CW2WorldData[sPredefinedData.m_AvailableWorlds.Length];
            }
            return sInstance;
        }
    }

    /// <summary>
    /// Linear search by force; returns null when the array is unset or no entry matches.
    /// </summary>
    public ForceData GetForceData(EFObjectID forceID)
    {
        if (forceData != null)
        {
            foreach (ForceData data in forceData)
            {
                if (data.forceID == forceID)
                {
                    return data;
                }
            }
        }

        return null;
    }

    public long mBattleEndTime = int.MaxValue;
    public long mWarEndTime = int.MaxValue;

    /// <summary>
    /// Starting at float.MinValue makes NeedServerData true on its first check.
    /// </summary>
    public float mLastRequestAllCitiesTime = float.MinValue;

    public bool NeedServerData
    {
        // Uses real time since startup, so the interval is measured in seconds independent of time
        // scale.
        get { return Time.realtimeSinceStartup - mLastRequestAllCitiesTime >= sPredefinedData.m_AllCitiesRequestInterval; }
    }

    /// <summary>
    /// 检查是否是Home
    /// </summary>
    public bool CheckIsHome(int cityID)
    {
        // While m_EnableDestory is set, no city counts as a home.
        if(CityWar2PredefinedData.Instance.m_EnableDestory)
        {
            return false;
        }
        else
        {
            // The same IDs that CheckIsMyHome pairs with FCID_ONE, FCID_TWO and FCID_THREE.
            if (cityID == 1 || cityID == 66 || cityID == 96)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// True only when the player stands on the city paired with their own force; unlike CheckIsHome
    /// it ignores m_EnableDestory.
    /// </summary>
    public bool CheckIsMyHome()
    {
        EFObjectID _forceID = XCPlayerManager.instance.Player.FORCE_ID;
        int _cityID = (int)Instance.mPlayerData.mCurPosCityID;

        if(_forceID == EFObjectID.FCID_ONE)
        {
            if(_cityID == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else if(_forceID == EFObjectID.FCID_TWO)
        {
            if (_cityID == 66)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else if(_forceID == EFObjectID.FCID_THREE)
        {
            if (_cityID == 96)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
            return false;
        
    }

    public static int CityWarUIOpenState
    {
        get
        {
            // Persisted in PlayerPrefs under "CityWar2", with 0 when nothing has been stored.
            return PlayerPrefs.GetInt("CityWar2", 0);
        }
        set
        {
            PlayerPrefs.SetInt("CityWar2", value);
        }
    }

    /// <summary>
    /// Returns null for an empty list or a world index outside mWorlds. The graph is built only
    /// when the slot is empty; later calls just refresh owners and statuses.
    /// </summary>
    public CW2WorldData InitWorldWithServerData(ArrayList alCities, int worldId)
    {                
        if (alCities.Count <= 0)
        {
            return null;
        }

        if (worldId < 0 || worldId >= mWorlds.Length)
        {
            return null;
        }

        CW2WorldData world = mWorlds[worldId];
                
        if (world == null)
        {
            world = new CW2WorldData();
            world.mWorldId = worldId;
            world.mWorldPredefinedData = sPredefinedData.m_AvailableWorlds[worldId];
            world.mMapPredefinedData = sPredefinedData.m_Maps[(int)world.mWorldPredefinedData.m_MapId];
            world.mCities = new Dictionary<int, CW2CityData>();
            
            mWorlds[worldId] = world;

            foreach (Hashtable htCity in alCities)
            {
                int cityId = System.Convert.ToInt32(htCity["id"]);
                // A repeated id in the server list is ignored after its first entry.
                if (world.mCities.ContainsKey(cityId))
                    continue;

                CW2CityData cw2City = new CW2CityData();
                cw2City.mCityId = cityId;
                cw2City.mWorldData = world;
                cw2City.mMapPredefinedData = world.mMapPredefinedData;
                // The low 16 bits are a 1-based index into the map's city table.
                cw2City.mPredefinedData = cw2City.mMapPredefinedData.m_Cities[(cityId & 0xFFFF) - 1];
                cw2City.mTier = cw2City.mPredefinedData.m_Tier;
                world.mCities.Add(cityId, cw2City);
            }

            // Example: worldId 1 gives 0x10000, so connection 7 becomes city ID 0x10007.
            int _partCityId = worldId << 16;
            foreach (CW2CityData city in world.mCities.Values)
            {
                city.m_ConnectedCities = new CW2CityData[city.mPredefinedData.m_Connections.Length];

                for (int i = 0; i < city.m_ConnectedCities.Length; i++)
                {
                    // 连接的城池，它们的WorldId与city的WorldId相同，因此，用相同WorldId
                    // 与其相连编号的城池的ID进行或运算，可以得到那些城池的ID
                    int cityId = _partCityId | city.mPredefinedData.m_Connections[i];
                    // Throws if a predefined connection names a city the server list did not
                    // contain.
                    if (!world.mCities.TryGetValue(cityId, out city.m_ConnectedCities[i]))
                    {
                        throw new System.Exception("No conncity " + city.mCityId + " -> " + cityId);
                    }
                }
            }
        }

        // Runs on every call, including for a world built earlier.
        foreach (Hashtable htCity in alCities)
        {
            UpdateCityWithServerData(htCity, world);
        }
        return world;
    }
    
    /// <summary>
    /// 使用服务器传来的数据更新城池数据
    /// </summary>
    void UpdateCityWithServerData(Hashtable htCity, CW2WorldData world)
    {
        // Cities not in this world are ignored; owner and status come from the "power_id" and
        // "status" entries.
        int cityId = System.Convert.ToInt32(htCity["id"]);
        CW2CityData cityData;
        if (!world.mCities.TryGetValue(cityId, out cityData))
        {
            return;
        }
        cityData.mForceID = EFUtility.ConvertServerForce(System.Convert.ToInt32(htCity["power_id"]));
        cityData.mCityStatus = CheckCityStatus(System.Convert.ToInt32(htCity["status"]));
        // Clearing the cache makes ReachPath recompute with the new owner.
        cityData.mReachPaths = null;
    }

    /// <summary>
    /// These overloads look only in world 0, so that world must already be built.
    /// </summary>
    public void UpdateCityWithServerData(int cityID,int timeStamp, int forceID)
    {
        int cityId = cityID;
        CW2CityData cityData;
        if (!mWorlds[0].mCities.TryGetValue(cityId, out cityData))
        {
            return;
        }
        cityData.mForceID = EFUtility.ConvertServerForce(forceID);
        cityData.mCityStatus = CheckCityStatus(timeStamp);
        cityData.mReachPaths = null;

    }

    /// <summary>
    /// Updates the owner only and leaves the city status as it was.
    /// </summary>
    public void UpdateCityWithServerData(int cityID, int forceID)
    {
        int cityId = cityID;
        CW2CityData cityData;
        if (!mWorlds[0].mCities.TryGetValue(cityId, out cityData))
        {
            return;
        }
        cityData.mForceID = EFUtility.ConvertServerForce(forceID);
        cityData.mReachPaths = null;

    }

    public CW2CityData.CityStatus CheckCityStatus(int timeStamp)
    {
        // More than 180 since the stamp means Normal, otherwise BeAttack; e.g. server 1000 and
        // stamp 900 differ by 100, so BeAttack.
        return (EFGlobal.ServerTimeStamp - timeStamp > 180) ? CW2CityData.CityStatus.Normal : CW2CityData.CityStatus.BeAttack;
    }

    /// <summary>
    /// Indexes of worlds whose town-center level range includes the current level and whose server
    /// id is -1 or the player's; returns null instead of an empty list.
    /// </summary>
    public static List<int> AvailableWorldIds
    {
        get
        {
            List<int> availableWorldIds = new List<int>();
            CW2WorldPredefinedData[] worlds = CityWar2PredefinedData.Instance.m_AvailableWorlds;
            int cetTierLevel = EFCamera.instance.buildSceneManager.townCenter.level;

            PlayerData player = XCPlayerManager.instance.Player;
            for (int i = 0; i < worlds.Length; i++)
            {
                CW2WorldPredefinedData world = worlds[i];
                if (cetTierLevel < world.m_MinTownCenterLevel || cetTierLevel > world.m_MaxTownCenterLevel)
                    continue;

                if (world.m_ServerId != -1 && world.m_ServerId != player.SERVER_ID)
                    continue;

                availableWorldIds.Add(i);
            }
            return availableWorldIds.Count == 0 ? null : availableWorldIds;
        }
    }

    /// <summary>
    /// Sets cityData when the world exists and knows the ID. The return value reports only whether
    /// the ID's world is the current world, so it can be true while cityData is null.
    /// </summary>
    public static bool GetCityData(int cityId, out CW2CityData cityData)
    {
        int _worldId = cityId >> 16;
        CW2WorldData[] worlds = Instance.mWorlds;

        cityData = null;

        // A negative ID shifts to a negative world index, e.g. -1 >> 16 is -1, and is rejected
        // here.
        if (_worldId < 0 || _worldId >= worlds.Length)
        {
            return false;
        }
        CW2WorldData world = worlds[_worldId];

        if (world != null)
        {
            world.mCities.TryGetValue(cityId, out cityData);
            return (Instance.mCurrentWorld == null) ? false : ((_worldId == Instance.mCurrentWorld.mWorldId) ? true : false);

        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Counts only the cities of world 0.
    /// </summary>
    public static int GetForceCityNum(EFObjectID forceID)
    {
        int openCityCount = 0;
        foreach (CW2CityData cityData in Instance.mWorlds[0].mCities.Values)
        {
            EFObjectID cityForceId = cityData.mForceID;
            if (cityForceId == forceID)
            {
                openCityCount++;
            }
        }
        return openCityCount;
    }

    public static void Clear()
    {
        sInstance = null;
    }

    public List<ForceTaskData> Tasks = new List<ForceTaskData>();
}
