/*
 * Holds one player's client-side state and defines a set of plain data classes that accompany it.
 * That state covers identity, currencies, experience, achievement points, unit and magic levels,
 * guild tech and shop entries, and assorted records. Integer resources are not kept in fields but
 * read and written through WorseAgent under keys built from GUID plus a name, so GUID has to be
 * set before any of them is touched. Most setters pair a value change with public NeedUpdate
 * flags: Init methods never raise a non-UI flag, while most Set and Add methods do, leaving other
 * code to poll and clear them. MePlayerData extends the gem, gold and food paths to tally amounts
 * by reason code in a byte-keyed map, which ResetUsage packs into a Base64 string and empties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class PlayerData
{
	/// <summary>
	/// Sizes of SoldierLevel and MagicLevel; the id-to-index arithmetic in the level methods is
	/// bounded by these counts.
	/// </summary>
	public const int SoliderTypeCount = 13;
	public const int MagicTypeCount = 4;

	public string DT_ID = null;
	public string SNS_ID = null;

	public string GUID;
	public int SERVER_ID; // current server id
	public string SERVER_NAME; // current server name
	
	public EFObjectID FORCE_ID = EFObjectID.FCID_NONE;
	public WorseInt CurMedalNum = new WorseInt(0);
	public WorseInt TotleMedalNum = new WorseInt(0);

	private string NickName = null;
	public bool NeedUpdateNickName = false;
	public bool NeedUpdateNickNameUI = false;

	public bool NeedUpdateGem = false;
	public bool NeedUpdateGemUI = false;
	public bool NeedUpdateGold = false;
	public bool NeedUpdateGoldUI = false;
	public bool NeedUpdateFood = false;
	public bool NeedUpdateFoodUI = false;
	public bool NeedUpdateGoldMaxUI = false;
	public bool NeedUpdateFoodMaxUI = false;

	public EFObjectID CurLogo = EFObjectID.AVT_Normal01;

	/// <summary>
	/// Sum of experience added through AddExp since the last InitExp, kept apart from the stored
	/// total.
	/// </summary>
	public float ExpBK = 0;
	private int Level = 1;
	private float ExpRatio = 0;
	public bool NeedUpdateExp = false;
	public bool NeedUpdateExpUI = false;

	public bool NeedUpdateAcheivePoint = false;
	public bool NeedUpdateAcheivePointUI = false;
	protected int BattleOrginAcheivePoint = 0;

	public bool NeedUpdateLogoUI = false;
	public bool NeedUpdateTourUI = false;

	private bool CastleStatus = false;
	public bool NeedUpdateCastleStatus = false;

	/// <summary>
	/// Indexed by soldier id minus 202, so valid ids run from 202 to 214.
	/// </summary>
	private WorseInt[] SoldierLevel = new WorseInt[SoliderTypeCount];
	public bool NeedUpdateSoldierLevel = false;

	/// <summary>
	/// Indexed by magic id minus 801, so valid ids run from 801 to 804.
	/// </summary>
	private WorseInt[] MagicLevel = new WorseInt[MagicTypeCount];
	public bool NeedUpdateMagicLevel = false;
	
	public bool NeedUpdateTownCenterLevel = false;

	public GuildInfoData GuildInfo = new GuildInfoData();

	public System.Collections.Hashtable BuildData = new System.Collections.Hashtable();
	public System.Collections.Hashtable BuildEditData = new System.Collections.Hashtable();


	public int OnlineStatus = 0;

	public int WorkNum = 1; // default Eco

	/// <summary>
	/// Holds whatever InitShieldTime or SetShieldTime derived, and stays -1 until either is called.
	/// </summary>
	private int ShieldEndTime = -1; // < 0
	public bool WaitUpdateShieldEndTimeUI = false;
	public bool NeedUpdateShieldEndTime = false;

	private double NatureUpdateTime = 0;
	public bool NeedUpdateNatureUpdateTime = false;
	
	private int Tutorial;
	public bool NeedUpdateTutorial = false;

	public string[] RecentBattle = new string[20];

	public SingleRecord[] SingleRecords = new SingleRecord[50];

	public Dictionary<EFObjectID,HeroData> heroDict = new Dictionary<EFObjectID,HeroData>();
	public List<int> deleteBuildingList = new List<int>();
	public BagItemData itemData;
	public int sRank;
	public int gRank;

	public int mCurMatchMapNo;
	public List<DecorationBinefitData> mGDecBinefit =new List<DecorationBinefitData>();
	
	public int mCurCityWarMapNo;
	public List<ArmyData> armyList = new List<ArmyData>();

	public List<EFObjectID> LogoUnlockFlag = new List<EFObjectID>();
	public SkillAvaterData mSkillAvaterData = new SkillAvaterData();
	
	public WorseInt mTournamentRank = 0;
	public WorseInt mTournamentOldRank = 0;

	private int friendTryOption = 0;
    public bool NeedUpdateTryOption = false;

    /// <summary>
    /// Read from Config on every access rather than stored per player.
    /// </summary>
    public int SITE_ID
    {
        get
        {
            return Config.IntSite;
        }
    }


    public void InitTryOption(int option)
    {
        friendTryOption = option;
    }

    public int GetTryOption()
    {
        return friendTryOption;
    }

    public void SetTryOption(int option)
    {
        NeedUpdateTryOption = true;
        friendTryOption = option;
    }


	public string GetNickName()
	{
		if (NickName   == null)
			return string.Empty;

		return NickName;
	}

	public void SetNickName(string name)
	{
		NickName = name;
		NeedUpdateNickName = true;
		NeedUpdateNickNameUI = true;
	}

	public void InitNickName(string name)
	{
		NickName = name;
		NeedUpdateNickNameUI = true;
	}

	// Gem
	public void InitGem(int gem)
	{
		// Replaces the base total without clearing AddGem, so spending already recorded is still
		// subtracted by GetGem.
		SetMemCrypto("Gem", gem);
		NeedUpdateGemUI = true;
	}

	public int GetGem()
	{
		// Gem keeps a base total and AddGem accumulates what has been spent since, so the
		// spendable amount is their difference: with Gem 500 and AddGem 120 this returns 380.
		return GetMemCrypto("Gem") - GetMemCrypto("AddGem");
	}
	
	public virtual void AddGem(int gem, int r)
	{
		// Only negative amounts count: a spend of -50 adds 50 to AddGem, while zero or positive
		// input returns without touching state or flags; r is not used here but feeds
		// MePlayerData's tally.
		if (gem >= 0)
			return;

		SetMemCrypto("AddGem", GetMemCrypto("AddGem") + (-gem));
		NeedUpdateGem = true;
		NeedUpdateGemUI = true;
	}

	public int GetAddGem()
	{
		return GetMemCrypto("AddGem");
	}

	public int GetCheckGem()
	{
		return GetMemCrypto("Gem");
	}

	public void SetCheckGem()
	{
		// Folds pending spending into the base, so Gem 500 and AddGem 120 become Gem 380 and
		// AddGem 0. GetGem must be evaluated before AddGem is zeroed, otherwise the fold would
		// keep 500 and lose the spend.
		InitGem(GetGem());
		SetMemCrypto("AddGem", 0);
	}


	

	// Gold
	public int GetGold()
	{
		return GetMemCrypto("Gold");
	}

	public virtual void AddGold(int gold)
	{
		// Clamps at zero, so with 100 gold an AddGold(-250) stores 0 instead of -150.
		var a = GetMemCrypto("Gold") + gold;
		SetMemCrypto("Gold", a < 0 ? 0 : a);
		NeedUpdateGoldUI = true;
		NeedUpdateGold = true;
	}
    public void SetGold(int gold)
    {
 		// Unlike AddGold it neither clamps nor raises the UI flag.
 		SetMemCrypto("Gold", gold);
        NeedUpdateGold = true;
    }
	public virtual void InitGold(int gold)
	{
		SetMemCrypto("Gold", gold);
		NeedUpdateGoldUI = true;
	}

	public int GetGoldMax()
	{
		return GetMemCrypto("GoldMax");
	}

	public void AddGoldMax(int value)
	{
		SetMemCrypto("GoldMax", GetMemCrypto("GoldMax") + value);
		NeedUpdateGoldMaxUI = true;
	}

	public void InitGoldMax(int value)
	{
		SetMemCrypto("GoldMax", value);
		NeedUpdateGoldMaxUI = true;
	}



	// Food
	public int GetFood()
	{
		return GetMemCrypto("Food");
	}

	public virtual void AddFood(int food)
	{
		// Same clamp-at-zero rule as AddGold: 80 food plus -200 stores 0.
		var a = GetMemCrypto("Food") + food;
		SetMemCrypto("Food", a < 0 ? 0 : a);
		NeedUpdateFoodUI = true;
		NeedUpdateFood = true;
	}
    public void SetFood(int food)
    {
        SetMemCrypto("Food", food);
        NeedUpdateFood = true;
    }
	public virtual void InitFood(int food)
	{
		SetMemCrypto("Food", food);
		NeedUpdateFoodUI = true;
	}

	public int GetFoodMax()
	{
		return GetMemCrypto("FoodMax");
	}

	public void AddFoodMax(int value)
	{
		SetMemCrypto("FoodMax", GetMemCrypto("FoodMax") + value);
		NeedUpdateFoodMaxUI = true;
	}

	public void InitFoodMax(int value)
	{
		SetMemCrypto("FoodMax", value);
		NeedUpdateFoodMaxUI = true;
	}

	// ICON
	public void UpdateLogoIcon()
	{
		NeedUpdateLogoUI = true;
	}

	public void UpdateTourIcon()
	{
		NeedUpdateTourUI = true;
	}

	// Exp&Level
	public int GetExp()
	{
		return GetMemCrypto("Exp");
	}

	public void AddExp(int exp)
	{
		// Adds to both ExpBK and the stored total, then recomputes Level from the new total via
		// EFUtility.PlayerExp2Level, which also writes ExpRatio through its out parameter.
		ExpBK += exp;
		SetMemCrypto("Exp",GetMemCrypto("Exp") + exp);
		int tempLevel = EFUtility.PlayerExp2Level(GetMemCrypto("Exp"), out ExpRatio);
		NeedUpdateExp = true;
		NeedUpdateExpUI = true;
		
		Level = tempLevel;
	}

	public void InitExp(int exp)
	{
		// Resets ExpBK and stores the total but leaves Level and ExpRatio alone; InitLevel has to
		// run afterwards to bring them in line.
		ExpBK = 0;
		SetMemCrypto("Exp",exp);
	}

	public void InitLevel()
	{
		Level = EFUtility.PlayerExp2Level(GetMemCrypto("Exp"), out ExpRatio);
		NeedUpdateExpUI = true;
	}

	public int GetLevel()
	{
		return Level;
	}

	public float GetExpRatio()
	{
		return ExpRatio;
	}

	// ACH
	public int GetAcheivePoint()
	{
		
		return GetMemCrypto("AcheivePoint");
	}
	
	public void InitBattleOrginAcheivePoint()
	{
		// Copies the current AcheivePoint into its own key, which GetBattleOrginAcheivePoint reads
		// back; the protected int field of the same name is not involved.
		SetMemCrypto("BattleOrginAcheivePoint",GetAcheivePoint());
	}
	
	public int GetBattleOrginAcheivePoint()
	{
		return GetMemCrypto("BattleOrginAcheivePoint");
	}
	
	public void InitBattleAcheivePoint()
	{
		// Takes the baseline that SetBattleAcheivePoint adds to, so it has to run before
		// SetBattleAcheivePoint is used.
		SetMemCrypto("BattleBackupAcheivePoint",GetAcheivePoint());
	}
	
	public void SetBattleAcheivePoint(int acheivePoint)
	{
		// Treats the argument as a total change from the backup rather than an increment: with a
		// backup of 1000, calls with -30 and then -50 leave 950, not 920; results below zero are
		// stored as 0.
		var a = GetMemCrypto("BattleBackupAcheivePoint") + acheivePoint;
		if(a < 0)
			a = 0;

		
		SetMemCrypto("AcheivePoint",a);
		NeedUpdateAcheivePoint = true;
		NeedUpdateAcheivePointUI = true;
	}
	
	public void InitAcheivePoint(int acheivePoint)
	{
		SetMemCrypto("AcheivePoint",acheivePoint);
		NeedUpdateAcheivePointUI = true;
	}

	public bool GetCastleStatus()
	{
		return CastleStatus;
	}

	public void InitCastleStatus(bool status)
	{
		CastleStatus = status;
	}

	public void SetCastleStatus(bool status)
	{
		CastleStatus = status;
		NeedUpdateCastleStatus = true;
	}

	public int GetSoldierLevel(EFObjectID soliderType)
	{
		// BID_SmallCastle is handled before the index math and reads as 0; any other id outside
		// 202..214 reads as 1.
		if (soliderType == EFObjectID.BID_SmallCastle)
		{
			//Attack Castle Level is 0
			return 0;
		}


		// For example, id 205 gives index 3.
		int index = (int)soliderType - 202;
		if (index < SoliderTypeCount && index >= 0)
		{
			return (int)SoldierLevel[index];
		}
		
		return 1;
	}

	public void PreInitSoldierLevel()
	{
		// Sets every slot to 1 so that slots no InitSoldierLevel call fills still read as 1.
		for(int i=0;i<SoldierLevel.Length;i++)
			SoldierLevel[i] = 1;
	}
	
	public void InitSoldierLevel(EFObjectID soliderType, int level)
	{
		// Ids out of range are ignored silently and raise no flag.
		int index = (int)soliderType - 202;
		if (index < SoliderTypeCount && index >= 0)
		{
			SoldierLevel[index] = level;
		}
		
	}

	public void AddSoldierLevel(EFObjectID soliderType ,int level)
	{
		int index = (int)soliderType - 202;
		if (index < SoliderTypeCount && index >= 0)
		{
			SoldierLevel[index] += level;
			NeedUpdateSoldierLevel = true;
		}
	}

	public int GetMagicLevel(EFObjectID magicID)
	{
		// Levels stored below 1 are reported as 1, as are ids outside 801..804; id 802 maps to
		// index 1.
		int index = (int)magicID - 800 - 1;
		if (index < MagicTypeCount && index >= 0)
		{
			if(((int)MagicLevel[index])<1)
				return 1;
			return (int)MagicLevel[index];
		}

		return 1;
	}

	public void InitMagicLevel(EFObjectID magicID, int level)
	{
		int index = (int)magicID - 800 - 1;
		if (index < MagicTypeCount && index >= 0)
		{
			MagicLevel[index] = level;
		}
	}
	public void PreInitMagicLevel()
	{
		for (int i = 0; i < MagicLevel.Length; i++)
			MagicLevel[i] = 1;
	}

	public void AddMagicLevel(EFObjectID magicID, int level)
	{
		int index = (int)magicID - 800 - 1;
		if (index < MagicTypeCount && index >= 0)
		{
			MagicLevel[index] += level;
			NeedUpdateMagicLevel = true;
		}
	}

	public int GetEmpireSkillLevel(EmpireTeckType type)
	{
		// Linear search of GuildInfo.TeckData that returns the first entry of the type, or 0 when
		// there is none.
		foreach (EmpireTeckServerData teck in GuildInfo.TeckData)
		{
			if (teck.teckType == type)
			{
				return (int)teck.teckLevel;
			}
		}
		return 0;
	}

	public int GetEmpireShopNum(EFObjectID shopID)
	{
		foreach (EmpireShopServerData shop in GuildInfo.ShopData)
		{
			if (shop.shopID == shopID)
			{
				return (int)shop.number;
			}
		}

		return 0;
	}

	public void SetEmpireShopNum(EFObjectID shopID, int num)
	{
		// Updates the first entry with this shop id, or appends a new one if none matches, so
		// calls through here never add a second entry for an id already present.
		foreach (EmpireShopServerData shop in GuildInfo.ShopData)
		{
			if (shop.shopID == shopID)
			{
				shop.number = num;
				return;
			}
		}
		EmpireShopServerData newItem = new EmpireShopServerData();
		newItem.number = num;
		newItem.shopID = shopID;
		GuildInfo.ShopData.Add(newItem);
		return;
	}

	public float GetEmpireTeckBonus(EmpireTeckType type)
	{
		// A type with no TeckData entry is looked up at level 0.
		int level = GetEmpireSkillLevel(type);
		return EmpireTeckAssets.Instance.GetEmpireTeckData(type).GetBonusPrecent(level);
	}

	public void SetEmpireSkillLevel(EmpireTeckType type, int level)
	{
		// Same update-or-append rule as SetEmpireShopNum, keyed by tech type.
		foreach (EmpireTeckServerData teck in GuildInfo.TeckData)
		{
			if (teck.teckType == type)
			{
				teck.teckLevel = level;
				return;
			}
		}
		EmpireTeckServerData newItem = new EmpireTeckServerData();
		newItem.teckLevel = level;
		newItem.teckType = type;
		GuildInfo.TeckData.Add(newItem);
		return;
	}
	
	public int GetShieldTime()
	{
		return ShieldEndTime;
	}
	
	public void InitShieldTime(int time)
	{
		// Subtracts 60 and keeps the magnitude: 100 becomes 40, 60 becomes 0, and 30 becomes 30.
		ShieldEndTime = ((time-60) >= 0) ? (time-60) : Mathf.Abs(time - 60);
	}
	
	public void SetShieldTime(int time)
	{
		// Applies the same minus-60 rule as InitShieldTime, then calls EFGameManager.ForceSync
		// and, for any nonzero input, pushes a tip.
		ShieldEndTime = ((time-60) >= 0) ? (time-60) : Mathf.Abs(time - 60);
		WaitUpdateShieldEndTimeUI = true;
		
		NeedUpdateShieldEndTime = true;

		EFGameManager.ForceSync();

 		if (time != 0)
 		{
 			EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IRT_CHK_SHIELD_WAIT);// "请等待盟友缩短时间"
		}
	}

	
	public double GetNatureTime()
	{
		return NatureUpdateTime;
	}

	public void InitNatureTime(double time)
	{
		NatureUpdateTime = time;
	}

	public void SetNatureTime(double time)
	{
		NatureUpdateTime = time;
		NeedUpdateNatureUpdateTime = true;
	}
	

	public int GetTownCenterLevel()
	{
		// Read live from the scene's town center through EFCamera.instance, so that object has to
		// exist; no value is kept here.
		var level = EFCamera.instance.buildSceneManager.townCenter.level;
		return level;
	}
	
	public int GetTutorial()
	{
		return Tutorial;
	}
	
	public void InitTutorial(int tutorialLevel)
	{
		Tutorial = tutorialLevel;
	}
	
	public void SetTutorial(int tutorialLevel)
	{
		// Only moves forward or to a negative value: with Tutorial at 5, a 3 is ignored, while a 7
		// or a -1 is stored and flagged.
		if(tutorialLevel < 0 || tutorialLevel>Tutorial)
		{
			Tutorial = tutorialLevel;
			NeedUpdateTutorial = true;
		}
	}

	// crypto
	public void SetMemCrypto(string name, int value)
	{
		// Keys are GUID followed by the name, so different GUIDs keep separate values, and
		// changing GUID leaves earlier values unreachable through these methods.
		WorseAgent.SetMemoryInt(GUID + name, value);		
	}
	
	public int GetMemCrypto(string name)
	{
		return WorseAgent.GetMemoryInt(GUID + name);
	}



}



public class MePlayerData : PlayerData
{
	/// <summary>
	/// Maps a byte key to an accumulated amount: keys 0..13 hold gem spending by reason, and
	/// _ChkUsage places gold within 50..99 and food within 100..149.
	/// </summary>
	Dictionary<byte, int> _usage = new Dictionary<byte, int>();
	public MePlayerData() : base() {}

	private void _AddUsage(int r, int c)
	{
		var m = _usage;
		var k = (byte)r;
		int v;
		// Adds c to the running total for the key, creating it on first use; r is cast to byte, so
		// values outside 0..255 wrap.
		m[k] = m.TryGetValue(k, out v) ? v + c : c;
	}

	private void _ClearUsage(int min, int max)
	{
		var m = _usage;
		// Matching keys are collected first because removing from a Dictionary while enumerating
		// its Keys throws.
		var l = new List<byte>();
		foreach (var k in m.Keys)
			if (k >= min && k <= max) l.Add(k);
		foreach (var k in l)
			m.Remove(k);
	}

	private void _ChkUsage(int r, int b, int v)
	{
		// Reason codes below 16 are dropped; 16..24 record the amount with its sign unchanged (a
		// gain of 40 adds 40), 25..49 record it negated (a spend of -40 adds 40), and codes above
		// 49 record only spends, under reason 0.
		if (r < 25)
			if (r < 16)
				return;
			else v = -v;
		else if (r > 49)
			if (v >= 0)
				return;
			else r = 0;
		// The key is the reason plus the base b, so gold reason 30 with -300 adds 300 to key 80.
		_AddUsage(r + b, -v);
	}

	internal string ResetUsage()
	{
		// Writes each entry as its key byte followed by the value in 7-bit groups, low group
		// first, with the high bit set when more groups follow: 300 becomes 172 then 2. The map is
		// cleared only after every entry is written; an empty map yields null, and any exception
		// yields its message in place of the encoding.
		try
		{
			var m = _usage;
			if (m.Count == 0)
				return null;
			// Six bytes fit the key plus five 7-bit groups, which is enough for any positive int.
			var b = new byte[6];
			var o = new System.IO.MemoryStream();
			foreach (var d in m)
			{
				b[0] = d.Key;
				var v = d.Value;
				int l = 1;
				for (; v > 127; v >>= 7)
					b[l++] = (byte)(128 | v & 127);
				b[l++] = (byte)v;
				o.Write(b, 0, l);
			}
			m.Clear();
			return System.Convert.ToBase64String(o.ToArray());
		}
		catch (System.Exception e)
		{
			return e.Message;
		}
	}

	public override void AddGem(int gem, int r)
	{
		base.AddGem(gem, r);
		// Counts only spends, as the base does; reasons outside 0..13 are filed under 0.
		if (gem >= 0) return;
		if (r < 0 || r > 13) r = 0;
		_AddUsage(r, -gem);
	}

	internal void AddGold(int gold, int r)
	{
		base.AddGold(gold);
		// Gold changes land in keys from 50 upward via _ChkUsage.
		_ChkUsage(r, 50, gold);
	}

	internal void AddFood(int food, int r)
	{
		base.AddFood(food);
		_ChkUsage(r, 100, food);
	}

	internal void InitGold(int gold, int r)
	{
		base.InitGold(gold);
		// Clears all gold keys before tallying the initial amount, so gold figures accumulated
		// earlier are dropped.
		_ClearUsage(50, 99);
		_ChkUsage(r, 50, gold);
	}

	internal void InitFood(int food, int r)
	{
		base.InitFood(food);
		// Same as the gold version, over keys 100..199.
		_ClearUsage(100, 199);
		_ChkUsage(r, 100, food);
	}

	public override void AddGold(int gold)
	{
		base.AddGold(gold);
		Debug.LogException(new System.Exception("need re"));
	}

	public override void AddFood(int food)
	{
		base.AddFood(food);
		Debug.LogException(new System.Exception("need re"));
	}
}

public class SingleRecord
{
	public int Level;
	public int Star;
	public int LootGold;
	public int LootOil;
}


public class BattleData
{
	public string BattleID;

	public int LootGold;
	public int LootOil;

	public int[] AttackPoints;
	public int[] BeAttackPoints;
	public bool IsNPC;
	public int BattleTime;
	public int RandSeed;
	public int InitTime;

	public int EmpireMeleeAdd;
	public int EmpireMeleeRemain;
}

public class PlayerRankData
{
	public int Rank;
	public int OldRank;
	public string UID;
	public string NickName;
	public string GuildID;
	public string GuildName;
	public EFObjectID LogoID;
	public int ReputationPoint;
	public int Exp;
	public int BannerId;
	public bool CanBeAttacked;
	public int ChallengeTimes;
}

public class ChallengeLogData
{
	public string attackID;
	public string attackName;
	public int attackServerID;
	public string attackUnionName;
	public int attackUnionFlag;
	public string defenceID;
	public string defenceName;
	public int defenceServerID;
	public string defenceUnionName;
	public int defenceUnionFlag;
	public int star;
	public int time;
}

public class ChallengeRankData
{
    public int Rank;
    public int OldRank;
    public string UID;
    public string NickName;
    public string GuildID;
    public string GuildName;
    public EFObjectID LogoID;
    public int ReputationPoint;
    public int Exp;
    public int BannerId;
    public int ServerId;
    public bool CanBeAttacked;
}

public class GuildRankData
{
    public int Rank;
    public int OldRank;
    public string GuildID;
    public string GuildName;
    public int ReputationPoint;
    public int Level;
    public int MemberCount;
    public int MaxCount;
    public int BannerId;
}

public class GuildJoinData
{
	public string GuildID;
	public string GuildName;
	public int ReputationPoint;
	public int Level;
	public int MemberCount;
	public int MaxCount;
	public int BannerId;
	public int RequirementId;
}


public class SkillAvaterData
{
	public List<SkillAvaterExpData> mSkillAvaterList = new List<SkillAvaterExpData>();
	public List<string> mArrangedSkillList =new List<string>();
}


public class SkillAvaterExpData
{
    public string itemCode;
    public WorseInt exp;
}

public class DiscntEventData
{
	public DiscountEventType eventType;
	public WorseInt		startTime;
	public WorseInt 	endTime;
	public int 			discountType;
	public WorseInt		discountValue;
	public EFObjectID targetID = EFObjectID.ID_None;
	
	public bool isCurEvent()
	{
		// True while start <= ServerTimeStamp < end, so an event whose end equals the current
		// timestamp is no longer current.
		if ((int)endTime > EFGlobal.ServerTimeStamp &&
			(int)startTime <= EFGlobal.ServerTimeStamp)
		{
			return true;
		}
		
		return false;
	}
	
	public bool isNextEvent()
	{
		// True only for strictly future starts; a running or finished event returns false.
		if ((int)startTime > EFGlobal.ServerTimeStamp)
		{
			return true;
		}
		
		return false;
	}
	
}

public class GuildDetailData
{
	public string Description;
	public int RequirementId;
	public int ReputationPoint;
	public int PraetorCount;
	public int ElderCount;
	public int GoddessCount;
	public int MaxCount;
	public EFObjectID ForceID;
	public WorseInt ForceMedalNum;
	public int Level;
	public int Stars;

	public List<GuildMemberDetailData> guildMemberDetail = new List<GuildMemberDetailData>();
}

public class GuildMemberDetailData: System.IComparable<GuildMemberDetailData>
{
	public int Rank;
	public string UID;
	public string UnionID;
	public string NickName;
	public int ReputationPoint;
	public int APc;
	public int Exp;
	public EFObjectID LogoID;
	public int TroopsDonated;
	public int TroopsReceived;
	public int Pep;
	public int Medal;
	public int Donate;
	public int Job;



    /// <summary>
    /// 玩家上次离开时间（天）
    /// </summary>
    public int LastLeftTime;



    public int CompareTo(GuildMemberDetailData d)
    {
		// LastLeftTime matters only when the other member's UnionID matches the local player's
		// guild; then a member whose value is 1 sorts ahead of one whose value is not.
		// XCPlayerManager.Me must be set whenever members are compared.
		if(d.UnionID == XCPlayerManager.Me.GuildInfo.GuildID)
		{
			if(LastLeftTime == 1)
			{
				if(d.LastLeftTime != 1)
					return -1;
			}
			else if(d.LastLeftTime == 1)
			{
				if(LastLeftTime != 1)
					return 1;
			}
		}
        // The fallback, and the case where both or neither have 1, sorts by ReputationPoint
        // descending: 500 sorts before 300 because the operands are swapped.
        return d.ReputationPoint.CompareTo(ReputationPoint);
        

    }
}

public class GuildInfoData
{
	public bool HasGuild;
	public string GuildID;
	public string GuildName;
	public string Description;

	public int Job;
	public int BannerId;
	public int RequirementId;
	public int Level;
	public long JoinTime;
	public long LeftTime;

	public CWorseInt myDonate;
	public long last_donate_time;

	public CWorseInt empireDonate;

	public List<EmpireTeckServerData> TeckData = new List<EmpireTeckServerData>();
	public List<EmpireShopServerData> ShopData = new List<EmpireShopServerData>();
}

public class EmpireTeckServerData
{
	public EmpireTeckType teckType;
	public CWorseInt teckLevel;
}

public class EmpireShopServerData
{
    public EFObjectID shopID;
	public CWorseInt number;
}

public class EFMailData{
	public string MailId;
	public int TimeStamp;
	
	public class Invite: EFMailData{
		public string InviterId;
		public string InviterName;
		public int InviterExp;
		public string InviterGuildId;
		public string InviterGuildName;
		public int InviterGuildBannerId;
	}
	public class SystemGift: EFMailData{
		public EFObjectID[] GiftId;
		public WorseInt[] GiftCount;
		public ValvaTix.Item[] Items;
		public string Message;
		public int Time;
	}
}


public class Announcement
{
	public string ID;
	public announceType Type;
	public string Title;
	public string Message;
	public int TimeStamp;
	public int Expiry;
	public int DisplayWeight;
	
	public enum announceType
	{
		Normal = 0,
		Shop = 1,
	}
}

public class InvitePlayerData
{
	public string UID;
	public string NickName;
	public int ReputationPoint;
	public int Exp;
}

public class FeedbackData
{
	public string id;
	public int type;
	public string reason;
	public string dealResult;
	public int TimeStamp;
	public bool isDealed;
	public bool isRead;
}

public class DailyTaskConfigData
{
	public EFObjectID taskID;
	public List<DailyTaskRewardList> rewardList;
}

public class DailyTaskPreData
{
	public EFObjectID taskID;
	public int endTime;
	public WorseInt curScore;
	public WorseInt lastScore;
	public WorseInt status;
	public WorseInt rank;
	public DailyTaskRewardData rewardData = new DailyTaskRewardData();
	public List<DailyTaskRewardChest> rewardChest = new List<DailyTaskRewardChest>();
}

public class DailyTaskRewardList
{
	public int startRank;
	public int endRank;
	
	public DailyTaskRewardData rewardData = new DailyTaskRewardData();
}

public class DailyTaskRewardChest
{
	public WorseInt requireValue;
	public WorseInt boxNum;
}

public class DailyTaskRewardData
{
	public WorseInt gem;
	public WorseInt red;
	public List<RewardItem> mRewardItem = new List<RewardItem>();
}

public class RewardItem
{
	public string     itemCode;
	public WorseInt   level;
	public WorseInt   num;
}

public class TournamentRankData
{
	public string	uid;
	public string 	nickName;
	public EFObjectID headIcon;
	public int		exp;
	public string 	unionID;
	public string 	unionName;
	public int 		unionFlag;
	public int 		curRank;
	public int 		lastRank;
	public int 		repution;
}
