/*
 * Defines the serialized configuration for daily login rewards, empire tech, tournaments and
 * welfare events, plus the two login-reward server messages. Each ScriptableObject holder loads
 * itself lazily through GameDataLoader.Load under its RES_NAME and caches the result in a static
 * field. A null result is not cached, so the load is tried again on the next access. The tech and
 * tournament types also derive costs, thresholds and rank text from their stored values.
 */
using UnityEngine;
using System.Collections.Generic;
using ValvaTix;

/// <summary>
/// Welfare Message
/// </summary>

[System.Serializable]
public class DailyConfig
{
    public int day;
    public int gold;
    public int oil;
    public int item_num;
    [IgnoreDefault(0)]
    public int gem;
    [IgnoreDefault("None")]
    public string item_code = "None";
}
public class DailyAssets : ScriptableObject
{
    public const string RES_NAME = "DailyAssets";

    private static DailyAssets _instance = null;
    public static DailyAssets Instance
    {
        get {
            if(null == _instance)
            {
                // Stays null when game data has not loaded yet, because Load only falls back to
                // local data for one specific name.
                _instance = GameDataLoader.Load<DailyAssets>(RES_NAME);
            }
            return _instance;
        }
    }

    public List<DailyConfig> dailyCfgs = null;
}

[System.Serializable]
public class EmpireTeckConfigData
{
    public EmpireTeckType teckType;
    public string teckName;
    public CWorseInt needLevelBase;
    public EmpireTeckType preTeck;
    public CWorseInt needPreTeckLevel;
    public CWorseFloat updatePrecent;

    public int GetNeedLevel(int level)
    {
        return (int)needLevelBase + level;
    }

    public int GetNeedPreTeckLevel(int level)
    {
        return (int)needPreTeckLevel + level;
    }

    public int GetNeedMedal(int level)
    {
        // With needLevelBase 1 and level 3, lev is 3 and the cost is 9000. At lev 10 it is 100000,
        // and at lev 11 the second formula gives 1500*121+18500 = 200000.
        int lev = level + (int)needLevelBase - 1;
        if(lev < 11)
        {
            return 1000 * lev * lev;
        }
        else
        {
            return 1500 * lev * lev + 18500;
        }
    }

    public int GetNeedDonate(int level)
    {
        // Half the medal cost, rounded down. For example, 9000 medals gives 4500.
        return (Mathf.FloorToInt(GetNeedMedal(level) * 0.5f));
    }

    public float GetBonusPrecent(int level)
    {
        // The stored value is a percent per level, so 2 at level 5 gives 0.1.
        return (float)updatePrecent * level / 100;
    }
}

public class EmpireTeckAssets : ScriptableObject
{
    public const string RES_NAME = "EmpireTeckAssets";

    private static EmpireTeckAssets _instance = null;
    public static EmpireTeckAssets Instance
    {
        get {
            if(null == _instance)
            {
                _instance = GameDataLoader.Load<EmpireTeckAssets>(RES_NAME);
            }
            return _instance;
        }
    }

    public EmpireTeckConfigData GetEmpireTeckData(EmpireTeckType teckType)
    {
        // Linear scan that returns the first entry whose type matches, or null when none does.
        foreach(EmpireTeckConfigData data in empireTeckData)
        {
            if(data.teckType == teckType)
                return data;
        }
        return null;
    }

    public List<EmpireTeckConfigData> empireTeckData;
}

[System.Serializable]
public class TournamentAssetData
{
	public CWorseInt ReputitonRequire;
    public CWorseInt MaxGoldReward;
}

public class TournamentAssets : ScriptableObject
{
    public const string RES_NAME = "TournamentAssets";

    private static TournamentAssets _instance = null;
    public static TournamentAssets Instance
    {
        get {
            if(null == _instance)
            {
                _instance = GameDataLoader.Load<TournamentAssets>(RES_NAME);
            }
            return _instance;
        }
    }
	public bool isOpen = false;
    public CWorseFloat[] starPrecent;
    //食物排名奖励系数
    public CWorseFloat foodPrecent;

    public List<TournamentAssetData> tournamentData;
	
	public string GetRankText(int curRank)
	{
		if(curRank == 0)
		{
			return COCLocalization.L.DAILY_TourNoRank;
		}
		else
		{
			// The rank is split into groups of four. Rank 6 gives (5/4)=1 and (5%4)=1, so the key
			// is "DAILY_Rank11".
			return COCLocalization.L.GetString("DAILY_Rank" + ((curRank-1) / 4) + ((curRank-1) % 4));
		}
	}
	
	public int GetCurRepution(int curRank)
	{
		// curRank indexes the list directly. Ranks at or past the list's end get 99999.
		if(curRank < tournamentData.Count)
		{
			return tournamentData[curRank].ReputitonRequire;
		}
		return 99999;
	}
}

[System.Serializable]
public class WelfareRewardData
{//大于门槛才有资格领取奖励
	public CWorseInt requireScore = 0;
	public CWorseInt gold = 0;
	public CWorseInt oil = 0;
	public CWorseInt gem = 0;
	public CWorseInt red = 0;
	public List<WelfareRewardItem> items = new List<WelfareRewardItem>();
}

[System.Serializable]
public class WelfareRewardItem
{
	public int level;
	public string item_code = "None";
	public CWorseInt item_num = 0;
}

[System.Serializable]
public class WelfareConfigData
{
	public EFObjectID welfareID;
	public string spriteName;
    public Vector3 spriteScale = Vector3.one;
	public EConfig.QType quility;
	public WelfareRewardData[] data;
    public WelFareUIType UIType;
    public bool isForver = false;
    public CWorseInt joinRequire;
    public CWorseInt joinRequireCost;
    public EFObjectID[] subWelfare;
    public EFObjectID shopID = EFObjectID.ID_None;
}

public class WelfareAssets : ScriptableObject
{
    public const string RES_NAME = "WelfareAssets";

    private static WelfareAssets _instance = null;
    public static WelfareAssets Instance
    {
        get {
            if (null == _instance)
            {
                _instance = GameDataLoader.Load<WelfareAssets>(RES_NAME);
            }
            return _instance;
        }
    }

    public List<WelfareConfigData> welfareData;
}

public class EvtDailyLoginReward : WWWMessage
{
    const string api_name = "event.getLoginReward";

    public override void encode()
    {
        // The base fields are encoded first, then the api name that selects the server call.
        base.encode();
        AddData("api_name", api_name);
    }

    public Rewards RecvReward
    {
        get {
            Rewards reward = null;
            // The converter runs on every read, and the result is not cached.
            reward = ItemReflector.getCustomObjectFromJsonData<Rewards>(RecvData);
            return reward;
        }
    }

    public class Rewards
    {
        public int code;
        public int day;
        public int time;
        public int interval;
    }
}

public class EvtDailyReceiveReward : WWWMessage
{
    const string api_name = "event.receiveLoginReward";

    public override void encode()
    {
        base.encode();
        // Same pattern as the login message, but it names the claim call.
        AddData("api_name", api_name);
    }

    public Rewards RecvReward
    {
        get {
            Rewards reward = null;
            reward = ItemReflector.getCustomObjectFromJsonData<Rewards>(RecvData);
            return reward;
        }
    }

    public class Rewards
    {
        public int code;
        public int gold;
        public int oil;
        public int gem;
        public List<Item> items;
    }
}
