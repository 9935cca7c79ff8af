using System;
using System.Collections.Generic;
using UnityEngine;
using ValvaTix;

public class ServerData
{
	public string name;
	public string number;
	public int serverID;
	public int playerCount;
	public int onlineCount;
}

public class XCPlayerManager : MonoBehaviour
{
	public const long REQUEST_UNION_GIFT_INTERVAL = 30;
	
	#region Job
	public const int cJobNone		= 0;			//無帝國
	public const int cJobMember		= 1;			//帝國成員
	public const int cJobElder		= 2;			//元老
	public const int cJobPraetor	= 3;			//大法官
	public const int cJobCaesar		= 4;			//凱薩
	public const int cJobGoddess	= 5;			//女神
	#endregion
	
	#region JoinRequirement
	public const int cJoinReqAnyone		= -1;		//允許任何人自由加入
	public const int cJoinReqInvite		= -2;		//僅受邀請的玩家得以加入
	public const int cJoinReqClosed		= -3;		//拒絕任何玩家申請
	#endregion
	
	/// <summary>
	/// 會長上限
	/// </summary>
	public const int cMaxCaesarCount	= 1;
	/// <summary>
	/// 元老上限
	/// </summary>
	public const int cMaxElderCount		= 7;
	/// <summary>
	/// 大法官上限
	/// </summary>
	public const int cMaxPraetorCount	= 2;
	/// <summary>
	/// 騎士上限
	/// </summary>
	public const int cMaxKnightCount	= 10;
	
	public bool challengeFlag = false;
	public int challengeLeftTimes = 0;
	/// <summary>
	/// 是否為單挑賽
	/// </summary>
	public bool isSingleChallenge = false;
	
	public ItemPredefinedData items;
	
	public int CityBattleHP;
	public CWCityData CityBattleCityData;
	
	public float OnlineTotleTime;
	public WorseInt OnlineRewardStep;
	public Int32 OnlineTimeStamp;
	
	//剩餘 PARY 次數
	public int ParyRemaintTimes = 0;
	public long LastRequestUnionGiftTime = 0L;
	
	internal ValvaTix.FriendData FriendData;
	
	public MePlayerData Player		= new MePlayerData();
	public PlayerData	Opponent	= new PlayerData();
	
	public BattleData			battleData		= new BattleData();
	public List<PlayerRankData> playerRank		= new List<PlayerRankData>();
	public List<ChallengeRankData> challengeRank		= new List<ChallengeRankData>();
	public List<ChallengeLogData> challengeLog		= new List<ChallengeLogData>();
	public List<GuildRankData>	guildRank		= new List<GuildRankData>();
	public List<GuildRankData>  actieveRank		= new List<GuildRankData>();
	public GuildDetailData		guildDetail		= new GuildDetailData();
	public List<GuildJoinData>	guildJoin		= new List<GuildJoinData>();
	public List<GuildJoinData>	guildSearch		= new List<GuildJoinData>();
	public List<EFMailData>		mails		= new List<EFMailData>();
	public List<Announcement>	announcemnets	= new List<Announcement>();
	public List<InvitePlayerData> invitePlayers = new List<InvitePlayerData>();
	public List<FeedbackData>	feedbackDataList = new List<FeedbackData>();
	public List<ServerData>	mServerDataList = new List<ServerData>();
	public List<DailyTaskPreData>	mDailyTaskList	= new List<DailyTaskPreData>();
	public List<DailyTaskConfigData> mDailyTaskConfigList = new List<DailyTaskConfigData>();
	public List<WelfareData>		mWelfareDataList	= new List<WelfareData>();
	
	
	public TrainingData mArmyData	 = new TrainingData.Army();
	public TrainingData mMagicData	 = new TrainingData.Magic();
	public int EmpireRankAwardTime = -1;
	public int PlayerRankAwardTime = -1;
	public List<TournamentRankData> mTournamentRankData = new List<TournamentRankData>();
	public long TournamentEndTime = -1;
	public List<DiscntEventData>	eventDataList = new List<DiscntEventData>();
	public List<EmpireGiftData>	UnionGiftData	= new List<EmpireGiftData>();
	public List<EmpireGiftConfigData> mEmpireGiftConfigData = new List<EmpireGiftConfigData>();
	
	public List<EmpireGiftConfigData> mEmpireGiftConfigWelData = new List<EmpireGiftConfigData>();
	
	public int GetOnlineTime()
	{
		return (int)OnlineTotleTime + (int)(EFGlobal.ServerTimeStamp - OnlineTimeStamp);
	}
	
	
	static XCPlayerManager _instance = null;
	public static XCPlayerManager instance
	{
		get
		{
			if(null == _instance)
			{
			}
			return _instance;
		}
	}
	
	// Use this for initialization
	void Awake () 
	{
		if(null != _instance)
		{
			return;
		}
		_instance = this;
		
		GameDataLoader.RegisterCallback(Init);
		GameDataLoader.RegisterCallback(ShopItemDatabase.InitShopItemDatabase);
	}
	
	private void Init()
	{
		battleData = new BattleData();
		playerRank.Clear();
		guildRank.Clear();
		guildDetail = new GuildDetailData();
		guildJoin.Clear();
		guildSearch.Clear();
		mails.Clear();
		items = null;
		announcemnets.Clear();
		invitePlayers.Clear();
		feedbackDataList.Clear();
		AchievementPreData.Init();
		
		items = GameDataLoader.Load<ItemPredefinedData>("Items");
	}
	
	public int GetSkillLevel(string itemCode)
	{
		int _score = 0;
		float _num = 0;
		foreach(SkillAvaterExpData mSkillData in Player.mSkillAvaterData.mSkillAvaterList)
		{
			if(itemCode == mSkillData.itemCode)
			{
				_score = (int)mSkillData.exp;
				break;
			}
		}
		int _level = EFUtility.SkillExp2Level(_score, out _num);
		return _level;
	}
	
	public WelfareConfigData getWelfareConfigData(EFObjectID objectID)
	{
		for (int i = 0; i < WelfareAssets.Instance.welfareData.Count; i++) {
			if(objectID == WelfareAssets.Instance.welfareData[i].welfareID)
				return WelfareAssets.Instance.welfareData[i];
		}
		return null;
	}
	
	public bool CheckSubMonthTips(WelfareData data)
	{
		foreach (EFObjectID filter in data.mConfigData.subWelfare) {
			var subData = GetWelfareData(filter);
			if(subData != null)
			{
				if(subData.mStatus == WelFareStatus.Ready && subData.mReceiveScore == 0)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public WelfareData GetWelfareData(EFObjectID id)
	{
		foreach (WelfareData data in instance.mWelfareDataList) {
			if(data.mWelfareID == id)
			{
				return data;
			}
		}
		return null;
	}
	
	public int GetCurStep(WelfareData welfareData)
	{
		if(welfareData.mConfigData.data.Length > 0)
		{
			for (int i = (welfareData.mConfigData.data.Length-1); i >= 0; i--)
			{
				if((int)welfareData.mCurScore >= (int)welfareData.mConfigData.data[i].requireScore)
					return i;
			}
			return -1;
		}
		return -1;
	}
	
	public int GetRecieveStep(WelfareData welfareData)
	{
		if(welfareData.mConfigData.data.Length > 0)
		{
			for (int i = (welfareData.mConfigData.data.Length-1); i >= 0; i--)
			{
				if((int)welfareData.mReceiveScore >= (int)welfareData.mConfigData.data[i].requireScore)
					return i;
			}
			return -1;
		}
		return -1;
	}
	
	public bool CheckWelfareTips(WelfareData data)
	{
		if(data.mConfigData.UIType == WelFareUIType.CardMain)
		{
			if(CheckSubMonthTips (data))
				return true;
		}
		else
		{
			if(GetRecieveStep(data) < GetCurStep(data))
				return true;
		}
		return false;
	}
	
	public void SetItemData(EFItem item)
	{
		EFItem _itemData = items.GetItemData(item.objectID);
		_itemData.lastBuyTime	= item.lastBuyTime;
		_itemData.isDirty		= item.isDirty;
		_itemData.coolDownTime	= item.coolDownTime;
	}
	
	public EFItem GetItemData(EFObjectID id)
	{
		if(!EFGameManager.instance.IsLoadDataComplete)
			return null;
		return items.GetItemData(id);
	}

	public int CheckBattleLogTipsCount()
	{
		int _latestTimeStamp = XCSaveDataManager.instance.LoadTimeStamp(XCSaveDataManager.SAVETIMESTAMP.BattleLog);
		return ValvaTix.Replay.Manager.GetUnreadRecordCount(_latestTimeStamp);
	}

	public int CheckMailTipsCount()
	{
		int _latestTimeStamp = XCSaveDataManager.instance.LoadTimeStamp(XCSaveDataManager.SAVETIMESTAMP.Mail);
		int _count = 0;
		for(int i = 0; i < mails.Count; ++i)
		{
			if(mails[i].TimeStamp > _latestTimeStamp)
			{
				_count += 1;
			}
		}
		return _count;
	}
	
	public int CheckAllLogTipsCount()
	{
		int mailTipCount = CheckMailTipsCount();
		int battleReportTipCount = CheckBattleLogTipsCount();
		return mailTipCount+battleReportTipCount;
	}
	
	public int CheckNewsCount()
	{
		int _latestTimeStamp = XCSaveDataManager.instance.LoadTimeStamp(XCSaveDataManager.SAVETIMESTAMP.News);
		int _count = 0;
		if(EFUtility.UnixTimeStamp - _latestTimeStamp > (60*60*12))
		{
			_count = 1;
		}
		else
		{
			for(int i = 0; i < announcemnets.Count; ++i)
			{
				if(announcemnets[i].TimeStamp > _latestTimeStamp)
				{
					_count += 1;
				}
			}	
		}
		
		return _count;
	}

	public DailyTaskPreData GetTaskPreData(EFObjectID taskID)
	{
		foreach (var preData in mDailyTaskList) {
			if(preData.taskID == taskID)
				return preData;
		}
		return null;
	}
	
	public DailyTaskConfigData GetTaskConfigData(EFObjectID taskID)
	{
		foreach (var mConfig in mDailyTaskConfigList) {
			if(mConfig.taskID == taskID)
				return mConfig;
		}
		return null;
	}

	public static MePlayerData Me
	{
		get
		{
			return _instance.Player;	
		}
	}
	
	#region 折扣活動
	/// <summary>
	/// 檢查活動是否開啟
	/// </summary>
	/// <returns><c>true</c> 活動開啟 <c>false</c> 活動關閉</returns>
	/// <param name="type">Type.</param>
	public bool CheckCurEvent(DiscountEventType type, EFObjectID targetID, out DiscntEventData outData)
	{
		//不指定目標ID
		if(targetID == EFObjectID.ID_None)
		{
			foreach (DiscntEventData data in eventDataList) {
				if(data.eventType == type && data.targetID == EFObjectID.ID_None)
				{
					if(data.startTime < EFGlobal.ServerTimeStamp && data.endTime > EFGlobal.ServerTimeStamp)
					{
						outData = data;
						return true;
					}
				}
			}
		}
		else
		{
			//指定目標ID
			foreach (DiscntEventData data in eventDataList) {
				if(data.eventType == type && data.targetID == targetID)
				{
					if(data.startTime < EFGlobal.ServerTimeStamp && data.endTime > EFGlobal.ServerTimeStamp)
					{
						outData = data;
						return true;
					}
				}
			}
		}
		
		outData = null;
		return false;
	}
	
	/// <summary>
	/// 取得訓練所兵種打折的折扣資訊
	/// </summary>
	/// <returns>The train discount.</returns>
	/// <param name="id">Identifier.</param>
	public int GetTrainDiscount(EFObjectID id, int cost)
	{
		DiscntEventData data = null;
		if((int)id > 800 && (int)id < 805)
		{
			//魔法兵種改變
			//判斷是否有打折
			if(instance.CheckCurEvent(DiscountEventType.MagicCostDiscount, id, out data))
			{
				
			}
		}
		else if(instance.CheckCurEvent(DiscountEventType.ArmyCostDiscount, id, out data))
		{
			
		}
		
		if(data != null)
		{
			//打折
			if(data.discountType == 0)//愛神 0:固定價格
			{
				return (int)data.discountValue;
			}
			//羅馬, 0 ~ 99
			return Mathf.CeilToInt((int)data.discountValue * (float)cost / (float)100);
		}
		
		return cost;
	}
	
	public int GetHeroDiscoverDiscount(EFObjectID id, int cost)
	{
		DiscntEventData data = null;
		if(instance.CheckCurEvent(DiscountEventType.HeroRecoverDiscount, id, out data))
		{
			//打折
			return Mathf.CeilToInt((int)data.discountValue / 100f * cost);
		}
		if(instance.CheckCurEvent(DiscountEventType.HeroRecoverDiscount, EFObjectID.ID_None, out data))
		{
			//打折
			return Mathf.CeilToInt((int)data.discountValue / 100f * cost);
		}
		
		return cost;
	}
	
	public DiscntEventData GetHeroDiscoverDiscount(EFObjectID id)
	{
		DiscntEventData data = null;
		if(instance.CheckCurEvent(DiscountEventType.HeroRecoverDiscount, id, out data))
		{
			return data;
		}
		else if(instance.CheckCurEvent(DiscountEventType.HeroRecoverDiscount, EFObjectID.ID_None, out data))
		{
			return data;
		}
		
		return null;
	}
	
	
	
	public int GetSpeedUpDiscount(bool isArmy)
	{
		DiscntEventData data = null;
		if(isArmy)
		{
			//兵種立即完成
			//判斷是否有兵種立即完成打折
			if(instance.CheckCurEvent(DiscountEventType.ArmyUpDiscount, EFObjectID.ID_None, out data))
			{

				return (int)data.discountValue;
			}
			return 0;
		}
		//魔法立即完成
		//判斷是否有魔法立即完成打折
		if(instance.CheckCurEvent(DiscountEventType.MagicUpDiscount, EFObjectID.ID_None, out data))
		{
			return (int)data.discountValue;
		}
		return 0;
	}
	
	public DiscntEventData GetChallengeDiscount()
	{
		DiscntEventData data = null;
		if(instance.CheckCurEvent(DiscountEventType.ChallengeDiscount, EFObjectID.ID_None, out data))
		{
			return data;
		}
		return null;
	}
	
	public DiscntEventData GetEmpireGiftEvent()
	{
		DiscntEventData data = null;
		if(instance.CheckCurEvent(DiscountEventType.EmpireGiftDiscount, EFObjectID.BID_Hut, out data))
		{
			return data;
		}
		return null;
	}
	#endregion
	
}
