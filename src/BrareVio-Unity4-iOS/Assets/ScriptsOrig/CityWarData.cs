/*
 * Holds the client-side state of the city war mode. CityWarData is a lazily created singleton that
 * owns one CWWorldData per available world; each world maps full city ids to CWCityData, and the
 * singleton also holds the player's CWPlayerData. Server city lists enter through
 * InitWorldWithServerData, which builds a world's cities and connection graph once and then
 * refreshes every city's live fields. City properties combine those fields with predefined tables
 * and the server clock to answer protection, attack, build and reachability questions, and
 * ComputeTax sums production over elapsed intervals. sPredefinedData is only stored when Instance
 * is first read, so the static helpers depend on that read having happened.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ValvaTix;

/// <summary>
/// 城战单城市数据
/// </summary>
public class CWCityData
{
	public class CWPlayer
	{
		public string mId;
		public string mName;
		public int mTownCenterLevel;
	}

	public class CWEmpire
	{
		public string mId;
		public string mName;
		public int	  mBanner;
	}

	public class CWGarrison
	{
		public EFObjectID mType;
		public int mLevel;
		public int mCount;
	}

	public class CWLog : IComparable<CWLog>
	{
		public enum Type
		{
			Attack 	= 1,
			Occupy = 2,
			Build	= 3,
		}

		public Type 	mType;
		public CWPlayer mPlayer;
		public CWEmpire mEmpire;
		public int		mDefense;
		public long 	mTime;

		/// <summary>
		/// The operands are swapped, so sorting a list of logs puts the newest entry (largest
		/// mTime) first.
		/// </summary>
		public int CompareTo(CWLog other) { return other.mTime.CompareTo(mTime); }
	}

	/// <summary>
	/// The city identifier, consists of world id and city's predefine id.
	/// </summary>
	public int			 mCityId;

	/// <summary>
	/// These link back to the owning world and to the predefined map, city and tier tables;
	/// InitWorldWithServerData sets all four when it creates the city.
	/// </summary>
	public CWWorldData 		mWorldData;
	public CWMapPredefinedData 	mMapPredefinedData;
	public CWCityPredefinedData 	mPredefinedData;
	public CWCityTierData		mTierData;

	/// <summary>
	/// Neighbours one connection away, in the order of the predefined connection list. Every entry
	/// lies in the same world and is resolved when the world is built.
	/// </summary>
	public CWCityData[] 		m_ConnectedCities;

	/// <summary>
	/// Replaced on every server update; only its name and town level are filled from server data.
	/// </summary>
	public CWPlayer 	mOwner;
	public CWPlayer[] mDefenders;
	public CWEmpire		mEmpire;
	public long mProtectedEndTime;
	public int mDefense;
	public int mDefenseSum;
	
	public long mOccupyStartTime;		// 实际占领上一次产出结算时间
	public long mProductStartTime;

	public CWPlayer mAttacker;
	public long mAttackStartTime;

	public CWGarrison[] mGarrisons;

	public long mLastBuildTime;
	public int mBuildCount;

	public bool mIsNPC;

	public List<CWLog> mLogs;
	public long mLastRequestLogTime;

	/// <summary>
	/// The localization key joins the map name with this city's predefined id.
	/// </summary>
	public string Name { get { return COCLocalization.L.GetString("CW_NAME_" + mMapPredefinedData.m_Name + "_" + mPredefinedData.m_Id); } }
	/// <summary>
	/// Splits a full city id into its world index (upper 16 bits) and its 1-based city index (lower
	/// 16 bits). It reads only predefined tables, so it works before any world is loaded. For
	/// example, 0x20005 is city 5 of world 2, and its tier is read from m_Cities[4].
	/// </summary>
	public static void GetName(int cityId, out string cityName, out string tierName) {
		int cityIndex = cityId & 0xffff;
		int worldIndex = cityId >> 16;

		CityWarPredefinedData cwpd = CityWarPredefinedData.Instance;
		int mapIndex = cwpd.m_AvailableWorlds[worldIndex].m_MapId;
		CWMapPredefinedData cmpd = cwpd.m_Maps[mapIndex];
		cityName = COCLocalization.L.GetString("CW_NAME_" + cmpd.m_Name + "_" + cityIndex);
		tierName = COCLocalization.L.GetString("CW_TIERNAME_" + cmpd.m_Cities[cityIndex - 1].m_Tier);
	}
	public string TierName
	{
		get
		{
			// Only tiers 0 to 2 have names; any other tier yields an empty string.
			switch (mPredefinedData.m_Tier)
			{
			case 0: return COCLocalization.L.CW_TIERNAME_0;
			case 1: return COCLocalization.L.CW_TIERNAME_1;
			case 2: return COCLocalization.L.CW_TIERNAME_2;
			default: return string.Empty;
			}
		}
	}

	public bool IsProtected { get { return (EFGlobal.ServerTimeStamp < mProtectedEndTime); } }
	/// <summary>
	/// Goes negative once IsProtected turns false.
	/// </summary>
	public long ProtectRemainTime { get { return (mProtectedEndTime - EFGlobal.ServerTimeStamp); } }

	public bool IsAttacked
	{
		get
		{
			// An attack counts only while a named attacker exists and no more than
			// m_AttackProtectDuration has passed since it began. At exactly that duration the city
			// still reads as attacked.
			return (mAttacker != null && mAttacker.mName != null && !(EFGlobal.ServerTimeStamp - mAttackStartTime > CityWarData.sPredefinedData.m_AttackProtectDuration));
		}
	}

	/// <summary>
	/// Compares against the player's occupied city id, which is -1 when the player holds no city.
	/// </summary>
	public bool IsMine { get { return (CityWarData.Instance.mPlayerData.mOccupiedCityId == mCityId); } }
	public bool IsCollegueOccupied
	{
		get
		{
			GuildInfoData GD = XCPlayerManager.instance.Player.GuildInfo;
			// False whenever the player has no guild or the city has no empire; otherwise the
			// city's empire id must equal the player's guild id.
			return (GD.HasGuild && mEmpire != null && mEmpire.mId == GD.GuildID);
		} 
	}

	/// <summary>
	/// List of path to this city. Each element(path) is an array of city id which you can reach this city by 1-by-1 connection.
	/// Thoroughfare:		a city is reachable when it is belong to your empire and isn't npc city.
	/// Access & Airborne:	ignore this.
	/// 
	/// 通路查找:通过某个城市可以到达当前城市的路径(例如1→3→5,表示1→3是连通的,3→5是连通的,5即当前城市)——所有这些路径列表为返回值;
	/// 
	/// 城市状态:     是否本行会占领        isOccupiedByGuild
	/// 			是否是NPC的城市       isNPC
	/// 
	/// 属性:	方向邻近城市            ReachableCities
	/// 			通路城市			List<string> ReachPath
	/// 
	/// 计算源:     我的城市(玩家城市)      OccupiedCity
	/// 
	/// 方向邻近城市 :  可以一步通过关系邻近连通的城市 —— m_ConnectedCities
	/// </summary>
	public List<int[]> mReachPaths;
	/// <summary>
	/// Computed on first read and cached in mReachPaths until UpdateCityWithServerData clears it.
	/// The two null results are not cached, so they are recomputed on every read.
	/// </summary>
	public List<int[]> ReachPath
	{
		get
		{
			if (mReachPaths != null) return mReachPaths;

			int playerCityId = CityWarData.Instance.mPlayerData.mOccupiedCityId;
			if (mMapPredefinedData == null)
				return null;
			// No path is built to the player's own city.
			if (playerCityId == mCityId)
				return null;

			List<int> path = new List<int>();
			mReachPaths = new List<int[]>();
			switch (mMapPredefinedData.m_PathFindingMethod)
			{
			case CWMapPredefinedData.PathFindingMethod.Thoroughfare:
				// The player may have no city (-1) or a city whose upper 16 bits name another
				// world. In that case they enter through tier 0 cities: a tier 0 target is
				// reachable on its own, while a higher tier needs a chain of guild-held cities
				// leading back to a guild-held tier 0 city.
				if (playerCityId == -1 || (playerCityId >> 16) != CityWarData.Instance.mCurrentWorld.mWorldId)
				{
					if (mPredefinedData.m_Tier == 0)
					{
						path.Add(mCityId);
						mReachPaths.Add(path.ToArray());
					}
					else
						FindPathAll(this, -1, path, mReachPaths);
				}
				else
					FindPathAll(this, playerCityId, path, mReachPaths);
				break;

			case CWMapPredefinedData.PathFindingMethod.Access:
				// Each guild-held neighbour gives a two-city path [neighbour, this]. A city with
				// no such neighbour gets an empty list rather than null.
				foreach (CWCityData cd in m_ConnectedCities)
				{
					if (cd.IsCollegueOccupied)
					{
						path.Clear();
						path.Add(cd.mCityId);
						path.Add(mCityId);
						mReachPaths.Add(path.ToArray());
					}
				}
				break;

			case CWMapPredefinedData.PathFindingMethod.Airborne:
				// Any city is reachable directly, as a one-city path.
				path.Add(mCityId);
				mReachPaths.Add(path.ToArray());
				break;
			}

			return mReachPaths;
		}
	}
	/// <summary>
	/// Depth-first search that walks outward from the target city, so path holds cities from the
	/// target to the current one. Each hit is copied and reversed to read start-to-target, and the
	/// closing RemoveAt undoes this call's Add. Example: target 5, guild-held neighbour 3, and 3
	/// linked to player city 1; path grows [5], [5,3], [5,3,1] and [1,3,5] is stored.
	/// </summary>
	static void FindPathAll(CWCityData beginCityData, int finalCityId, List<int> path, List<int[]> pathAll)
	{
		path.Add(beginCityData.mCityId);
		foreach (CWCityData cd in beginCityData.m_ConnectedCities)
		{
			// Skipping cities already on the path stops cycles in the connection graph.
			if (path.Contains(cd.mCityId))
				continue;

			if (finalCityId == -1)
			{
				// In entry mode every city on the path, including the tier 0 end, must be held by
				// the player's guild. A tier 0 city ends a path and is not searched past.
				if (cd.IsCollegueOccupied)
				{
					if (cd.mPredefinedData.m_Tier == 0)
					{
						path.Add(cd.mCityId);

						int[] found = path.ToArray();
						Array.Reverse(found);
						pathAll.Add(found);
						path.RemoveAt(path.Count - 1);
					}
					else
						FindPathAll(cd, finalCityId, path, pathAll);
				}
			}
			else
			{
				// The player's own city ends a path without needing to be guild-held; only the
				// cities in between must be.
				if (finalCityId == cd.mCityId)
				{
					path.Add(cd.mCityId);

					int[] found = path.ToArray();
					Array.Reverse(found);
					pathAll.Add(found);
					path.RemoveAt(path.Count - 1);
				}
				else if (cd.IsCollegueOccupied)
				{
					FindPathAll(cd, finalCityId, path, pathAll);
				}
			}
		}
		// Pairs with the Add at the top. Without it, sibling branches would inherit cities left
		// over from this one.
		path.RemoveAt(path.Count - 1);
	}

	/// <summary>
	/// Building is allowed once strictly more than m_BuildInterval has passed since the last build.
	/// CanBuildRemainTime is that interval minus the elapsed time.
	/// </summary>
	public bool CanBuild { get { return EFGlobal.ServerTimeStamp - mLastBuildTime > mTierData.m_BuildInterval; } }
	public long CanBuildRemainTime { get { return mTierData.m_BuildInterval - EFGlobal.ServerTimeStamp + mLastBuildTime; } }
	/// <summary>
	/// Cost rises linearly with the builds already done: base 100, add 50 and two earlier builds
	/// give 200.
	/// </summary>
	public int BuildCostGold { get { return (int)mTierData.m_BuildCostGold + mBuildCount * (int)mTierData.m_BuildCostAddGold; } }
}

/// <summary>
/// 城战世界数据
/// </summary>
public class CWWorldData
{
	public int mWorldId;
	public CWWorldPredefinedData mWorldPredefinedData;
	public CWMapPredefinedData mMapPredefinedData;
	/// <summary>
	/// Keyed by full city id (world index &lt;&lt; 16 | city index), not by the lower city index
	/// alone.
	/// </summary>
	public Dictionary<int, CWCityData> mCities;
}

/// <summary>
/// 城战玩家数据
/// </summary>
public class CWPlayerData
{
	public int mScore;
	public long mLastTaxAllTime;
	public long mLastAttackTime;

	/// <summary>
	/// Player's occupied city, may be null.
	/// </summary>
	public CWCityData mOccupiedCity;
	/// <summary>
	/// -1 means no occupied city; for any other value, the upper 16 bits give the world.
	/// </summary>
	public int mOccupiedCityId = -1;

	/// <summary>
	/// Both cooldowns pass only when the elapsed time strictly exceeds the interval. The
	/// remain-time getters return the interval minus the elapsed time, which is negative after the
	/// cooldown.
	/// </summary>
	public bool CanTaxAll { get { return EFGlobal.ServerTimeStamp - mLastTaxAllTime > CityWarData.sPredefinedData.m_ProductInterval; } }
	public long CanTaxAllRemainTime { get { return CityWarData.sPredefinedData.m_ProductInterval - EFGlobal.ServerTimeStamp + mLastTaxAllTime; } }

	public bool CanAttack { get { return EFGlobal.ServerTimeStamp - mLastAttackTime > CityWarData.sPredefinedData.m_AttackInverval; } }
	public long CanAttackRemainTime { get { return CityWarData.sPredefinedData.m_AttackInverval - EFGlobal.ServerTimeStamp + mLastAttackTime; } }

	/// <summary>
	/// 
	/// Computes the resources (gold, food, red) produced since the last tax.
	/// 
	/// Multiple cases:
	/// 
	/// player has an empire		then sum all non-npc cities occupied by the empire between (current tax time)(last tax time)(join empire time)(24h ago)
	/// 
	/// OR
	/// player has no empire		then compute the personally occupied city between (current tax time)(last tax time)(24h ago)
	/// 
	/// </summary>
	public int[] ComputeTax()
	{
		// Returns null when no world is current.
		if (CityWarData.Instance.mCurrentWorld == null)
			return null;
		GuildInfoData gd = XCPlayerManager.instance.Player.GuildInfo;
		// Also returns null when the player has neither a guild nor a city, which guarantees
		// mOccupiedCity is non-null in the no-guild branch.
		if (!gd.HasGuild && mOccupiedCity == null)
			return null;

		long joinEmpireTime = gd.HasGuild ? gd.JoinTime : 0;

		long now = EFGlobal.ServerTimeStamp;
		long yesterday = now - 86400 * 1;

		// nextTime is the latest of the last tax time, the guild join time (0 without a guild) and
		// 24 hours ago. So at most one day of output is counted, and none from before joining.
		long nextTime = (mLastTaxAllTime > joinEmpireTime ? mLastTaxAllTime : joinEmpireTime) > yesterday ? (mLastTaxAllTime > joinEmpireTime ? mLastTaxAllTime : joinEmpireTime) : yesterday;
		int[] v = new int[3];
		long interval = CityWarData.sPredefinedData.m_ProductInterval;
		if (gd.HasGuild)
		{
			foreach (CWCityData cd in CityWarData.Instance.mCurrentWorld.mCities.Values)
			{
				if (!cd.IsCollegueOccupied)
					continue;
				if (cd.mIsNPC)
					continue;

				// Collection starts one interval after the later of nextTime and this city's
				// occupation start, then steps one interval at a time up to now.
				long nextOccupyTime = (nextTime > cd.mOccupyStartTime) ? nextTime : cd.mOccupyStartTime;
				nextOccupyTime += interval;
					
				for (long t = nextOccupyTime; t <= now; t += interval)
				{
					// tax counts whole intervals since occupation, and the yield grows with it.
					// Example: interval 3600, occupy start 0, now 10800 gives t = 3600, 7200,
					// 10800 and tax 1, 2, 3, so base 10, add 5, max 20 yields 15 + 20 + 20 = 55.
					int tax = (int)((t - cd.mOccupyStartTime) / interval);
					
					CWCityTierData tierData = cd.mTierData;
					foreach (CWProductData product in tierData.m_Products)
					{
						// Products that name an item are left out; only plain resources are
						// summed.
						if (!string.IsNullOrEmpty(product.m_ItemId))
							continue;
						int amount = product.m_Base + tax * product.m_Add;
						if (amount > product.m_Max)
							amount = product.m_Max;
							
						// Cities held by guildmates yield m_ColleagueTaxScale times the amount,
						// rounded down; the player's own city gives the full value.
						if (!cd.IsMine)
							amount = Mathf.FloorToInt(CityWarPredefinedData.Instance.m_ColleagueTaxScale * amount);
						// v[0] collects gold, v[1] food and v[2] the third resource type; any
						// other type is dropped.
						switch (product.m_ResourceType)
						{
							case Resource.RESOURCE_Gold: v[0] += amount; break;
							case Resource.RESOURCE_Food: v[1] += amount; break;
							case Resource.RESOUECE_Red: v[2] += amount; break;
						}
					}
				}
			}
		}
		else
		{
			// Uses the same stepping as the guild branch, but only for the player's own city and
			// with no scaling.
			nextTime = (nextTime > mOccupiedCity.mOccupyStartTime) ? nextTime : mOccupiedCity.mOccupyStartTime;
			nextTime += interval;
			for (long t = nextTime; t <= now; t += interval)
			{
				int tax = (int)((t - mOccupiedCity.mOccupyStartTime) / interval);
				
				CWCityTierData tierData = mOccupiedCity.mTierData;
				foreach (CWProductData product in tierData.m_Products)
				{
					if (!string.IsNullOrEmpty(product.m_ItemId))
						continue;
					int amount = product.m_Base + tax * product.m_Add;
					if (amount > product.m_Max)
						amount = product.m_Max;
						
					switch (product.m_ResourceType)
					{
						case Resource.RESOURCE_Gold: v[0] += amount; break;
						case Resource.RESOURCE_Food: v[1] += amount; break;
						case Resource.RESOUECE_Red: v[2] += amount; break;
					}
				}
			}
		}
		return v;
	}
}

/// <summary>
/// 城战全局数据
/// </summary>
[ValvaTix.AutoRecycle]
public class CityWarData
{
	public class CWEmpireOccupyRank : CWEmpireBattleRank
	{
		public int mExtra;
	}

	public class CWEmpireBattleRank
	{
		public string mName;
		public int mLevel;
		public int mScore;
		public int mBanner;
	}

	public CWEmpireOccupyRank[] mOccupyRanks;
	public long mOccupyRankRequestTime;
	public CWEmpireBattleRank[] mBattleRanks;
	public long mBattleRankRequestTime;

	/// <summary>
	/// Starts at the most negative float so that NeedServerData is true before the first request.
	/// </summary>
	public float mLastRequestAllCitiesTime = -float.MaxValue;

	public CWPlayerData mPlayerData;

	public enum Status
	{
		Disabled,	// 战争未开始
		Require,	// 要求服务器数据
		War,		// 战争中
		Ready,		// 人已占领
	}
	public Status mStatus;

	public long mCurrentEndTime = int.MaxValue;
	public long mSeasonEndTime = int.MaxValue;

	public CWWorldData[] mWorlds;

	/// <summary>
	/// 数据结构中只有一个当前的允许挑战的world分支mCurrentWorld
	/// 当有某个regionName1->world2的responsedata的时候，是用world2的数据解析构造出新的CWWorldData类型赋值给mWorld[2],而mCurrentWorld还是原来的world1的数据引用;
	/// 所以当挑战点击事件的时候，需要根据战争城市的id，判断是在哪个world中，
	/// 如果所给的world不等于现在的属于的world (UIWorldMapScrollView::mCurrentDisplayWorld 计算一下比较php传回来的world和当前的world)
	/// 那么把mCurrentWorld = mWorld[givenwolrd]
	/// </summary>
	public CWWorldData mCurrentWorld;

	public bool NeedServerData { get { return Time.realtimeSinceStartup - mLastRequestAllCitiesTime >= sPredefinedData.m_AllCitiesRequestInterval; } }

	public static CityWarPredefinedData sPredefinedData;

	private static CityWarData sInstance;
	/// <summary>
	/// Creates the singleton on first access, and only then loads sPredefinedData and sizes mWorlds
	/// to one slot per available world. Static members that read sPredefinedData rely on this
	/// having run.
	/// </summary>
	public static CityWarData Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new CityWarData();
				sPredefinedData = CityWarPredefinedData.Instance;
				sInstance.mWorlds = new CWWorldData[sPredefinedData.m_AvailableWorlds.Length];
			}
			return sInstance;
		}
	}

	/// <summary>
	/// Persisted across sessions in PlayerPrefs; reads 0 when never set.
	/// </summary>
	public static int CityWarUIOpenState
	{
		get { return PlayerPrefs.GetInt("CityWar", 0); }
		set { PlayerPrefs.SetInt("CityWar", value); }
	}

	/// <summary>
	/// Maps a damage fraction to a defense loss. A value of 1 or more gives 10000 and 0 or less
	/// gives 0. Otherwise the first segment whose upper bound exceeds the damage evaluates a
	/// polynomial with factors running from the highest power down: m_MaxPower 2 with factors [a,
	/// b, c] gives a*d^2 + b*d + c, truncated to int.
	/// </summary>
	public static int ConvertDamagePercent2DefenseLoss(float damagePercent)
	{
		if (damagePercent >= 1f)
			return 10000;
		if (damagePercent <= 0f)
			return 0;

		foreach (CWDamage2DefenseSegment segment in sPredefinedData.m_Damage2DefenseSegment)
		{
			if (damagePercent < segment.m_DamagePercentUpper)
			{
				// Too few factors for the declared power yields 0, as does finding no matching
				// segment.
				if (segment.m_Factors.Length < segment.m_MaxPower + 1)
					return 0;

				float result = 0f;
				for (int i = segment.m_MaxPower; i >= 0; --i)
					result += segment.m_Factors[segment.m_MaxPower - i] * Mathf.Pow(damagePercent, i);
				return (int)result;
			}
		}
		return 0;
	}

	/// <summary>
	/// 
	/// htCity["id"] 		= mCityId;
	/// htCity["hold_name"] = mOwner.mName;
	/// htCity["hold_town"] = mOwner.mTownCenterLevel;
	/// htCity["union_info"]= {mEmpire.mId, mEmpire.mName, mEmpire.mBanner};
	/// htCity["shield_end_ts"] = mProtectedEndTime;
	/// htCity["curr_life"]		= mDefense;
	/// htCity["hold_ts"]		= mOccupyStartTime;
	/// htCity["attacker"]		= mAttacker.mName;
	/// htCity["attack_ts"]		= mAttackStartTime;
	/// htCity["last_rebuild_ts"] = mLastBuildTime;
	/// htCity["rebuild_times"] = mBuildCount;
	/// </summary>
	public CWWorldData InitWorldWithServerData(ArrayList alCities, int worldId)
	{
		// Returns null for an empty list or for a world id outside mWorlds. The first call for a
		// world builds its cities and graph from that list; later calls reuse them and ignore ids
		// that were not created the first time.
		if (alCities.Count <= 0)
			return null;

		if (worldId < 0 || worldId >= mWorlds.Length)
			return null;

		CWWorldData worldData = mWorlds[worldId];
		if (worldData == null)
		{
			worldData = new CWWorldData();
			worldData.mWorldId = worldId;
			worldData.mWorldPredefinedData = sPredefinedData.m_AvailableWorlds[worldId];
			worldData.mMapPredefinedData = sPredefinedData.m_Maps[worldData.mWorldPredefinedData.m_MapId];
			worldData.mCities = new Dictionary<int, CWCityData>();

			mWorlds[worldId] = worldData;

			// Create city data instances.
			foreach (object o in alCities)
			{
				Hashtable htCity = o as Hashtable;
				int cityId = Convert.ToInt32(htCity["id"]);
				// When an id appears twice in the list, the first entry is kept.
				if (worldData.mCities.ContainsKey(cityId))
					continue;

				CWCityData cityData = new CWCityData();
				cityData.mCityId = cityId;
				cityData.mWorldData = worldData;
				cityData.mMapPredefinedData = worldData.mMapPredefinedData;
				// The lower 16 bits are a 1-based index into the map's predefined cities.
				cityData.mPredefinedData = cityData.mMapPredefinedData.m_Cities[(cityId & 0xffff) - 1];
				cityData.mTierData = CityWarData.sPredefinedData.m_CityTierData[cityData.mPredefinedData.m_Tier];
				worldData.mCities.Add(cityId, cityData);
			}

			// Compute connection
			int worldIndex = worldId << 16;
			foreach (CWCityData cityData in worldData.mCities.Values)
			{
				cityData.m_ConnectedCities = new CWCityData[cityData.mPredefinedData.m_Connections.Length];
				for (int i = 0; i < cityData.m_ConnectedCities.Length; ++i)
				{
					int cityIndex = worldIndex | cityData.mPredefinedData.m_Connections[i];
					// Every connected city must appear in the world's first server list, or an
					// exception aborts the build. By then the world is already stored in mWorlds.
					if (!(
							worldData.mCities.TryGetValue(cityIndex, out cityData.m_ConnectedCities[i])
						 ))
						throw new Exception("No conncity " + cityData.mCityId + " -> " + cityIndex);
				}
			}
		}

		// Runs on every call, so an existing world gets fresh values too.
		foreach (object o in alCities)
			UpdateCityWithServerData(o as Hashtable, worldData);
		return worldData;
	}

	void UpdateCityWithServerData(Hashtable htCity, CWWorldData world)
	{
		// Cities unknown to this world are ignored.
		int cityId = Convert.ToInt32(htCity["id"]);
		CWCityData cityData;
		if (!world.mCities.TryGetValue(cityId, out cityData))
			return;

		// The owner is replaced on each update, and a missing or non-positive town level becomes
		// 1.
		cityData.mOwner = new CWCityData.CWPlayer();
		cityData.mOwner.mName = Convert.ToString(htCity["hold_name"]);
		cityData.mOwner.mTownCenterLevel = Convert.ToInt32(htCity["hold_town"]);
		if (cityData.mOwner.mTownCenterLevel <= 0)
			cityData.mOwner.mTownCenterLevel = 1;

		// union_info is read as [id, name, banner]; anything other than a non-empty list leaves
		// the city with no empire.
		ArrayList alEmpire = htCity["union_info"] as ArrayList;
		if (alEmpire == null)
		{
			// May get a string.EMPTY here. Oh, bloody RLSignProvider.
			cityData.mEmpire = null;
		}
		else if (alEmpire.Count == 0)
		{
			cityData.mEmpire = null;
		}
		else
		{
			cityData.mEmpire = new CWCityData.CWEmpire();
			cityData.mEmpire.mId = Convert.ToString(alEmpire[0]);
			cityData.mEmpire.mName = Convert.ToString(alEmpire[1]);
			cityData.mEmpire.mBanner = Convert.ToInt32(alEmpire[2]);
		}

		cityData.mProtectedEndTime = Convert.ToInt64(htCity["shield_end_ts"]);
		cityData.mDefense = Convert.ToInt32(htCity["curr_life"]);
		cityData.mOccupyStartTime = Convert.ToInt64(htCity["hold_ts"]);
		string attackerName = Convert.ToString(htCity["attacker"]);
		// With no attacker name, mAttackStartTime keeps its previous value, but IsAttacked is
		// false because mAttacker is null.
		if (string.IsNullOrEmpty(attackerName))
		{
			cityData.mAttacker = null;
		}
		else
		{
			cityData.mAttacker = new CWCityData.CWPlayer();
			cityData.mAttacker.mName = attackerName;
			cityData.mAttackStartTime = Convert.ToInt64(htCity["attack_ts"]);
		}
		cityData.mLastBuildTime = Convert.ToInt64(htCity["last_rebuild_ts"]);
		cityData.mBuildCount = Convert.ToInt32(htCity["rebuild_times"]);
		// Only the value 1 marks an NPC city.
		cityData.mIsNPC = (Convert.ToInt32(htCity["is_npc"]) == 1);
		// Drops the cached paths so that ReachPath recomputes them with the new ownership.
		cityData.mReachPaths = null;
	}

	/// <summary>
	/// Returns the indices into m_AvailableWorlds whose inclusive town center level range contains
	/// the player's level and whose server id is -1 or the player's own. An empty result comes back
	/// as null.
	/// </summary>
	public static List<int> AvailableWorldIds
	{
		get
		{
			List<int> result = new List<int>();

			CWWorldPredefinedData[] availableWorlds = CityWarPredefinedData.Instance.m_AvailableWorlds;
			int townCenterLevel = EFCamera.instance.buildSceneManager.townCenter.level;
			PlayerData playerData = XCPlayerManager.instance.Player;
			for (int i = 0; i < availableWorlds.Length; ++i)
			{
				CWWorldPredefinedData world = availableWorlds[i];
				if (townCenterLevel < world.m_MinTownCenterLevel || townCenterLevel > world.m_MaxTownCenterLevel)
					continue;
				if (world.m_ServerId != -1 && world.m_ServerId != playerData.SERVER_ID)
					continue;

				result.Add(i);
			}

			return result.Count == 0 ? null : result;
		}
	}

	/// <summary>
	/// cityData is set whenever the city exists in a loaded world, but the return value is true
	/// only if that world is the current one. So a false result may still come with a non-null
	/// city.
	/// </summary>
	public static bool GetCityData(int cityId, out CWCityData cityData)
	{
		int worldIndex = cityId >> 16;
		CWWorldData[] worlds = Instance.mWorlds;
		cityData = null;
		if (worldIndex < 0 || worldIndex >= worlds.Length)
			return false;

		CWWorldData world = worlds[worldIndex];
		if (world != null)
		{
			world.mCities.TryGetValue(cityId, out cityData);
			return (Instance.mCurrentWorld == null) ? false : (worldIndex == Instance.mCurrentWorld.mWorldId);
        }
		return false;
	}

	/// <summary>
	/// Drops the singleton; the next Instance read builds an empty one with no worlds loaded.
	/// </summary>
	public static void Clear() { sInstance = null; }
}
