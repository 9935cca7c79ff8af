/*
 * Holds the empire task configuration and the player's live task state. EmpireTaskPredefinedData
 * is loaded once from the "EmpireTask" asset and indexes task configs by ID with the difficulty
 * bits (16–19) cleared. GetConfigData splits a full task ID into that base ID and a difficulty,
 * and creates an empty config for IDs the table lacks. EmpireTaskSingleData derives each task's
 * goal, resource reward and score from its config rows and shared factor arrays, and its Value
 * setter tracks progress and claimability. EmpireTaskExtraData is a singleton that feeds progress
 * into tasks either directly through UpdateTask or in batches through BeginUpdate, AddUpdateData
 * and EndUpdate, called in that order.
 */
using System.Collections.Generic;
using ValvaTix;
using UnityEngine;

[System.Serializable]
public class EmpireTaskDifficultyData
{
	public CWorseInt m_Difficulty;
	public CWorseInt m_CompleteValue;
	public int m_RewardScore;
	public int m_RewardDiamond;
	
	/// <summary>
	/// Builds three placeholder entries with a complete value of -1000, the same number as
	/// State.NoData. Index i holds difficulty i+1, which matches the difficulty - 1 indexing in
	/// GetConfigData.
	/// </summary>
	internal static EmpireTaskDifficultyData[] CreateEmpty()
	{
		var ret = new EmpireTaskDifficultyData[3];
		for (int i = 0; i < 3; ++i)
		{
			ret[i] = new EmpireTaskDifficultyData() {
				m_Difficulty = i + 1,
				m_CompleteValue = -1000,
			};
		}
		return ret;
	}
}

[System.Serializable]
public class EmpireTaskConfigData
{
	[SerializeField]
	CWorseInt m_Id;
	
	//0 - 难度1，1 - 难度2，2 - 难度3
	public EmpireTaskDifficultyData[] m_DifficultyData;
	//额外数据，在数表中一般表达部分字符串或者商店中的消费系数
	public int m_ExtraData;
	public CWorseFloat m_RewardGoldFactor;
	public CWorseFloat m_RewardFoodFactor;
	
	public int Id { get { return m_Id; } }
	
	public static EmpireTaskConfigData CreateEmpty(int id)
	{
		return new EmpireTaskConfigData() {
			m_Id = id,
			m_DifficultyData = EmpireTaskDifficultyData.CreateEmpty(),
			m_RewardGoldFactor = 0.0f,
			m_RewardFoodFactor = 0.0f,
		};
	}
}

[System.Serializable]
public class EmpireTaskPurchaseData
{
	public int m_Diamond;
	public int m_Pep;
	public CWorseInt m_Gold;
	public int m_PlayerLevelLimit;
	public int m_TownHallLevelLimit;
	public int m_JobLimit;
	public int m_RewardHonor;
}

public class EmpireTaskPredefinedData : ScriptableObject
{
	/// <summary>
	/// Indexed by town hall level minus one in ResourceRewardBase.
	/// </summary>
	public CWorseFloat[] m_RewardFactor = new CWorseFloat[9];
	public EmpireTaskPurchaseData[] m_PurchaseData = new EmpireTaskPurchaseData[4];
	public CWorseInt m_RewardMinValue;
	public int m_ChangeTaskDiamondValue;
	public int[] m_LevelUpFactor;
	public int[] m_RewardPep;
	/// <summary>
	/// Shared numbers read by fixed index in EmpireTaskSingleData. Indices 0 and 1 feed gold-yield
	/// goals, 2 to 5 clamp and step honor, and 6 and 7 bound the score ramp.
	/// </summary>
	public CWorseInt[] m_IntFactor;
	/// <summary>
	/// Indices 0 to 2 are per-difficulty multipliers, indexed by difficulty minus one. Higher
	/// indices are curve constants for the war goals and the score ramp.
	/// </summary>
	public CWorseFloat[] m_SingleFactor;
	/// <summary>
	/// Looked up through a negative m_ExtraData in Description: -1 selects index 0 and -2 selects
	/// index 1.
	/// </summary>
	public string[] m_LocalizeFactor;
	public CWorseInt m_UpdateMethod;
	
	public EmpireTaskConfigData[] m_TaskData;
	
	Dictionary<int, EmpireTaskConfigData> mDictTaskData;
	
	/// <summary>
	/// True whenever m_UpdateMethod differs from 53611. When true, EndUpdate and UpdateTask stop
	/// after advancing one task.
	/// </summary>
	public bool IsExclusiveUpdate
	{
		get { return m_UpdateMethod != 53611; }
	}
	
	static EmpireTaskPredefinedData sInstance;
	
	public static EmpireTaskPredefinedData Instance
	{
		get
		{
			// Loaded once and cached in a static. The ID map is filled here, skipping entries with
			// ID 0, and Add throws if two rows share an ID.
			if (sInstance == null)
			{
				sInstance = GameDataLoader.Load<EmpireTaskPredefinedData>("EmpireTask");
				sInstance.mDictTaskData = new Dictionary<int, EmpireTaskConfigData>();
				
				foreach (var _task in sInstance.m_TaskData)
				{
					int _id = _task.Id;
					if (_id == 0) continue;
					sInstance.mDictTaskData.Add(_id, _task);
				}
			}
			
			return sInstance;
		}
	}
	
	public static EmpireTaskConfigData GetConfigData(int id, out EmpireTaskDifficultyData difficultyData)
	{
		// Bits 16–19 carry the difficulty, and the mask drops them along with the sign bit. For
		// example 0x00020105 gives difficulty 2 and base ID 0x00000105.
		int difficulty = (id & (0x0F << 16)) >> 16;
		int taskId = id & 0x7FF0FFFF;
		
		difficultyData = null;
		EmpireTaskConfigData configData;
		if (Instance.mDictTaskData.TryGetValue(taskId, out configData))
		{
			// If no entry has that difficulty, difficultyData stays null.
			foreach (var _data in configData.m_DifficultyData)
			{
				if (_data.m_Difficulty == difficulty)
				{
					difficultyData = _data;
					break;
				}
			}
		}
		else
		{
			//数表中没配到的数据，自动创建
			configData = EmpireTaskConfigData.CreateEmpty(taskId);
			// The created config is cached so later lookups find it. The difficulty must be 1 to 3
			// here, since it indexes the three placeholder entries; 0 or anything above 3 throws.
			sInstance.mDictTaskData.Add(taskId, configData);
			difficultyData = configData.m_DifficultyData[difficulty - 1];
		}
		
		return configData;
	}
}

/// <summary>
/// One task on the player's list: its full ID, progress and state, plus the config and difficulty
/// rows it resolves to, from which its goal and rewards are computed.
/// </summary>
public class EmpireTaskSingleData
{
	public enum State
	{
		NoData = -1000,
		Lock = -2,
		Disable = -1,
		Begin = 0,
		Complete,
		Claimed,
	}
	
	WorseInt mId;
	WorseInt mValue;
	public State mState;
	public WorseInt mCompleteValue;
	public WorseInt mRewardGold;
	public WorseInt mRewardFood;
	public int mChangeTimes;
	public WorseInt mTownHallLevel;
	public WorseInt mHonorValue;
	public string mPurchaser;
	public bool mIsDirty;
	
	public EmpireTaskConfigData mConfigData;
	public EmpireTaskDifficultyData mDifficultyData;
		
	public int Id { get { return (int)mId; } }
	/// <summary>
	/// The value is always stored, but only a rise in a Begin task still short of mCompleteValue
	/// marks it dirty and requests sync. Crossing the goal also adds one to the claimable count and
	/// refreshes the badge. With a goal of 10, going from 8 to 12 does all three, 8 to 9 only marks
	/// dirty and requests sync, and 12 to 15 does nothing extra.
	/// </summary>
	public int Value { 
		get 
		{
			return (int)mValue;
		} 
		set
		{
			int oldValue = (int)mValue;
			int completeValue = (int)mCompleteValue;
			mValue = value;
			if (mState == State.Begin && value > oldValue && oldValue < completeValue)
			{
				if (value >= completeValue)
				{
					EmpireTaskExtraData.sClaimableCount += 1;
					
					BrareVioManager.instance.buildUI.UpdateAchievementAndTaskClaimable();
				}
				
				EmpireTaskExtraData.IsNeedSync = true;
				mIsDirty = true;
			}
		}
	}
	
	public string Description
	{
		get {
			// The mask also clears the low byte, so IDs that differ only there share text:
			// 0x00020105 gives key 0x100, looked up as "ETD_256".
			int key = Id & 0x7FF0FF00;
			string origin = COCLocalization.L.GetString("ETD_" + key);
			try
			{
				int completeValue = (int)mCompleteValue;
				// m_ExtraData chooses the second format argument. 0 means none and a positive
				// value is passed as is. A negative value -k picks m_LocalizeFactor[k-1] and
				// localizes it.
				if (mConfigData.m_ExtraData == 0)
				{
					return string.Format(origin, completeValue);
				}
				else if (mConfigData.m_ExtraData > 0)
				{
					return string.Format(origin, completeValue, mConfigData.m_ExtraData);
				}
				else
				{
					int m = -mConfigData.m_ExtraData - 1;
					return string.Format(origin, completeValue, COCLocalization.L.GetString(EmpireTaskPredefinedData.Instance.m_LocalizeFactor[m]));
				}
			}
			catch (System.Exception)
			{
				// Any failure in formatting or lookup, such as too few arguments for the text's
				// placeholders or a bad factor index, falls back to this fixed string.
				return ". -..- -.-. . .--. - .. --- -.";
			}
		}
	}
	
	public int CompleteValue {
		get
		{
			// Ordinary goals are stored directly in m_CompleteValue. A few SpecialCompleteValue
			// markers there select a computed goal instead, and n = difficulty - 1 picks the
			// per-difficulty multiplier in m_SingleFactor.
			int num = (int)mDifficultyData.m_CompleteValue;
			int n = (int)mDifficultyData.m_Difficulty - 1;
			switch(num)
			{
			case (int)SpecialCompleteValue.GoldYield_1h:
			case (int)SpecialCompleteValue.GoldYield_5m:
				//产量任务使用产量*5m长度,计算公式为每个阶段的产出率 * 阶段长度(1m or 60m)
				var townHallLevelPreData = EFUtility.GetTownCenterLevelPreData();
				var goldMinePreData = townHallLevelPreData.GetData(EFObjectID.BID_GoldMine);
				// allowCount is indexed by town hall level minus one, so mTownHallLevel must be at
				// least 1.
				int goldMineCount = (int)goldMinePreData.allowCount[(int)mTownHallLevel - 1];
				
				var buildingPredefinedData = EFUtility.GetBuildingPredefinedData();
				var dataBase = buildingPredefinedData.GetMaxLevelDataByTownHall(EFObjectID.BID_GoldMine, (int)mTownHallLevel);
				
				var goldMineData = dataBase as CollectorUpgradePredefinedData;
				if (goldMineData == null)
				{
					// The gold-yield goal needs collector data for the gold mine at this level;
					// any other type aborts with ArgumentNullException.
					throw new System.ArgumentNullException();
				}
				//产量任务需要取原始产出值，但从计算模型上来说没考虑产量的情况，所以主堂需要配置全能量金矿的产出数值
				//也由于是配置的数值，和万恶的界面显示匹配的模型导致这里必须传入一个矿场即时产出系数
				var factors = EmpireTaskPredefinedData.Instance.m_IntFactor;
				// Base rate = hourly output × number of allowed mines × m_IntFactor[1]. The 1h
				// variant multiplies this again by m_IntFactor[0].
				int rate = (int)goldMineData.m_resourcePerHour * goldMineCount * (int)factors[1];
				
				if (num == (int)SpecialCompleteValue.GoldYield_1h)
				{
					rate *= (int)factors[0]; // 1h = 60m
				}
				
				return Mathf.RoundToInt((float)EmpireTaskPredefinedData.Instance.m_SingleFactor[n] * rate);
			case (int)SpecialCompleteValue.UnSimulatedWar:
				var factors2 = EmpireTaskPredefinedData.Instance.m_IntFactor;
				var factors3 = EmpireTaskPredefinedData.Instance.m_SingleFactor;
				// Honor is clamped to [m_IntFactor[2], m_IntFactor[3]] and rounded down to a
				// multiple of m_IntFactor[5], so 1234 with a step of 100 becomes 1200. The goal is
				// then m_SingleFactor[n] × m_SingleFactor[3] × honor raised to m_SingleFactor[4],
				// rounded.
				int honor = Mathf.Clamp((int)mHonorValue, (int)factors2[2], (int)factors2[3]);
				int divider = (int)factors2[5];
				honor = honor / divider * divider;
				float diff = (float)factors3[3] * Mathf.Pow(honor, (float)factors3[4]);
				return Mathf.RoundToInt((float)factors3[n] * diff);
			case (int)SpecialCompleteValue.SimulatedWar:
				var factors4 = EmpireTaskPredefinedData.Instance.m_IntFactor;
				var factors5 = EmpireTaskPredefinedData.Instance.m_SingleFactor;
				// Same curve as the unsimulated case, but the upper clamp is m_IntFactor[4] and
				// the curve constants are m_SingleFactor[5] and [6].
				int honor2 = Mathf.Clamp((int)mHonorValue, (int)factors4[2], (int)factors4[4]);
				int divider2 = (int)factors4[5];
				honor2 = honor2 / divider2 * divider2;
				float diff2 = (float)factors5[5] * Mathf.Pow(honor2, (float)factors5[6]);
				return Mathf.RoundToInt((float)factors5[n] * diff2);
			default:
				// Not a special marker, so the configured number is the goal, including the -1000
				// placeholder of created configs.
				return num;
			}
		} 
	}
	
	public int ResourceRewardBase
	{
		get
		{
			//资源奖励本来是玩家挑选并且赠送的，然而现在仍然采取随机系，部分计算提前到这里来做
			int townHallLevel = (int)mTownHallLevel;
			int n = (int)mDifficultyData.m_Difficulty - 1;
			// Reward base = town center build cost at the current level × m_RewardFactor[level-1]
			// × the difficulty multiplier, rounded. The level must be at least 1.
			float factorTypeBase =  (float)EmpireTaskPredefinedData.Instance.m_RewardFactor[townHallLevel - 1];
			
			var buildingPredefinedData = EFUtility.GetBuildingPredefinedData();
			var dataBase = buildingPredefinedData.GetUpgradeData(EFObjectID.BID_TownCenter, townHallLevel);
			
			return Mathf.RoundToInt((int)dataBase.buildCost * factorTypeBase * (float)EmpireTaskPredefinedData.Instance.m_SingleFactor[n]);
		}
	}
	
	public int RewardScore
	{
		get
		{
			var factors = EmpireTaskPredefinedData.Instance.m_IntFactor;
			var factors2 = EmpireTaskPredefinedData.Instance.m_SingleFactor;
			// Score ramps with honor. Below m_IntFactor[6] it is m_SingleFactor[7] × base. Below
			// m_IntFactor[7] it adds m_SingleFactor[8] for each full m_IntFactor[5] step above
			// [6]. From [7] on it is the full base. For example, with [6]=1000 and a step of 100,
			// honor 1350 gives 3 steps, so the score is (3×[8] + [7]) × base, floored.
			if ((int)mHonorValue < (int)factors[6])
			{
				return Mathf.FloorToInt((float)factors2[7] * mDifficultyData.m_RewardScore);
			} 
			else if ((int)mHonorValue < (int)factors[7])
			{
				int temp = ((int)mHonorValue - (int)factors[6]) / (int)factors[5];
				float change = temp * (float)factors2[8] + (float)factors2[7];
				return Mathf.FloorToInt(change * mDifficultyData.m_RewardScore);
			} 
			else
			{
				return mDifficultyData.m_RewardScore;
			}
		}
	}
	
	public void SetId(int id)
	{
		mId = id;
	}
}

/// <summary>
/// Process-wide singleton holding the current task list, event score and claimable badge count.
/// Clear drops it, so the next Instance access starts from a fresh object.
/// </summary>
[AutoRecycle]
public class EmpireTaskExtraData
{
	WorseInt mEventScore;
	static int _sClaimableCount = 0;
	public static int sClaimableCount
	{
		get { return _sClaimableCount; }
		// The badge count stays within 0 to 4, so increments past 4 are lost and decrements stop
		// at 0.
		set { _sClaimableCount = Mathf.Clamp(value, 0, 4); }
	}
	
	///离线过程中完成的任务缓冲
	Dictionary<int, WorseInt> mDictUpdateData = new Dictionary<int, WorseInt>();
	static bool sIsNeedSync = false;
	
	static EmpireTaskExtraData sInstance = null;
	
	/// <summary>
	/// int.MaxValue means no refresh is scheduled, since the server time checked in IsNeedSync can
	/// never exceed it.
	/// </summary>
	public int mRefreshTime = int.MaxValue;
	public int m_Pep;
	public bool m_NeedRequest = true;
	public EmpireTaskSingleData[] m_TaskData;
	
	private EmpireTaskExtraData() { }
	
	public int EventScore
	{
		get { return (int)mEventScore; }
		set
		{
			mEventScore = value;
			
			if (BrareVioManager.instance != null)
			{
				// Scores above 9999999 are shown as "9999999+", but the stored value is not
				// capped. The label update is skipped while BrareVioManager.instance is null.
				if (value > 9999999)
				{
					BrareVioManager.instance.buildUI.EventScoreNumTxt.text = "9999999+";
				}
				else
				{
					BrareVioManager.instance.buildUI.EventScoreNumTxt.text = value.ToString();
				}
			}
		}
	}
	
	public static EmpireTaskExtraData Instance
	{
		get
		{
			if (sInstance == null) sInstance = new EmpireTaskExtraData();
			return sInstance;
		}
	}
	
	public static bool IsNeedSync
	{
		get {
			int timeStamp = (int)EFGlobal.ServerTimeStamp;
			// Reading this property has a side effect: once server time passes mRefreshTime and
			// the player has a guild, it refreshes the task list and reports false for this read.
			if (timeStamp > Instance.mRefreshTime && XCPlayerManager.instance.Player.GuildInfo.HasGuild)
			{
				Instance.RefreshTasks();
				return false;
			}
			return sIsNeedSync;
		}
		set { sIsNeedSync = value; }
	}
	
	public static void BeginUpdate()
	{
		// Starts a batch. It must come before the AddUpdateData calls so that old counts do not
		// leak into the next EndUpdate.
		Instance.mDictUpdateData.Clear();
	}
	
	public static void AddUpdateData(int fid, int add = 1)
	{
		WorseInt value;
		var dict = Instance.mDictUpdateData;
		if (dict.TryGetValue(fid, out value))
		{
			// Repeated calls accumulate per fid, so adding 1 and then 3 for the same fid leaves 4.
			dict[fid] = (int)value + add;
		}
		else
		{
			dict.Add(fid, add);
		}
	}
	
	public static void EndUpdate(bool syncWithServer)
	{
		if (Instance.m_TaskData == null) return;
		
		WorseInt value;
		var dict = Instance.mDictUpdateData;
		bool isExclusiveUpdate = EmpireTaskPredefinedData.Instance.IsExclusiveUpdate;
		foreach (var _data in Instance.m_TaskData)
		{
			//仅开始状态进行更新
			if (_data.mState != EmpireTaskSingleData.State.Begin)
			{
				continue;
			}
			
			// Each buffered fid is matched against the task ID with its difficulty bits masked
			// off. Unlike UpdateTask, there is no goal check, so a batch can push Value past the
			// goal. The buffer is not cleared here.
			if (dict.TryGetValue(_data.Id & 0x7FF0FFFF, out value))
			{
				_data.Value += (int)value;
				if (isExclusiveUpdate)
				{
					// This stops the whole loop, so in exclusive mode at most one task, of any
					// fid, advances per batch.
					break;
				}
			}
		}
		
		if (syncWithServer)
		{
			var _event = new EvtEmpireTaskUpdate(false, null);
		}
	}
	
	public static bool UpdateTask(int fid, int add = 1)
	{
		if (Instance.m_TaskData == null) return false;
		
		bool isExclusiveUpdate = EmpireTaskPredefinedData.Instance.IsExclusiveUpdate;
		bool updated = false;
		foreach (var _data in Instance.m_TaskData)
		{
			//仅开始状态进行更新
			if (_data.mState != EmpireTaskSingleData.State.Begin)
			{
				continue;
			}
			
			// fid is compared against the masked ID, so callers pass the base ID without
			// difficulty bits.
			if ((_data.Id & 0x7FF0FFFF) == fid)
			{
				int taskValue = _data.Value;
				// Tasks already at their goal are skipped, letting the next matching task take the
				// progress.
				if (taskValue >= (int)_data.mCompleteValue)
				{
					continue;
				}
				_data.Value = taskValue + add;
				if (isExclusiveUpdate)
				{
					// Exclusive mode stops at the first task actually advanced. Otherwise every
					// eligible match advances, and the return value tells whether any did.
					return true;
				}
				
				updated = true;
			}
		}
		return updated;
	}
	
	void RefreshTasks()
	{
		// Marks the list stale, redraws the task page if it is showing, and clears the badge
		// count, updating the badge only when the count was non-zero.
		Instance.m_NeedRequest = true;
		
		var _empireUI = EmpireAndRankUI.instance as EmpireAndRankUI;
		if (_empireUI.CurrentPage == EmpireAndRankUI.Page.EmpireTask)
		{
			_empireUI.Init(EmpireAndRankUI.Page.EmpireTask, null);
		}
		
		if (sClaimableCount != 0)
		{
			sClaimableCount = 0;
			BrareVioManager.instance.buildUI.UpdateAchievementAndTaskClaimable();
		}
		
		EFGlobal.instance.popupTips.PushTip(COCLocalization.L.WM_EMPIRETASK_REFRESHED, Color.magenta);
	}
	
	public void OnJoinEmpire()
	{
		var request = new EvtEmpireTaskRequest();
	}
	
	public static void Clear()
	{
		//为了省事不做容错处理，出现老数据影响体验也可直接杀掉进程重启刷新
		//这里不清角标显示是因为视图层已被销毁，在后间会清理
		_sClaimableCount = 0; 
		
		// Because sInstance is nulled next, the update buffer, task list and refresh time are
		// dropped too, and the next Instance starts with mRefreshTime at int.MaxValue.
		sIsNeedSync = false;
		//帝国科技中的单体工作频繁创建销毁，考虑缓存重用
		//另外，由于频繁分配以及不定的无用数据残留，导致回收存在问题。帝国资料类型也无C++端对等实现，故此处仍改为不回收
		sInstance = null;
	}
}
