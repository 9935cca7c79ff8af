/*
 * ScriptableObject of game settings, loaded on first use through Instance, which also builds a
 * bool cache of feature toggles indexed by ToggleConfig.TType. HasToggle reads that cache and
 * returns false until it exists. A second, server-driven set of flags lives in _st: UpdateToggleS
 * stores an integer bitmask and HasToggleS tests it against the STC constants, which are powers of
 * two so several can be set at once. If the asset fails to load, Instance returns a default
 * instance without a cache and tries the load again on the next call.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ValvaTix;

public class GameSettingAssets : ScriptableObject
{
	public const string RES_NAME = "GameSettingAssets";

	public bool hasItemSystem = true;

	public bool uploadFirmware = false;
	public bool showMarquee = true;

	public List<ToggleConfig> toggles;

	public int SocketTimeOut = 10000;
	public int SocketTimePingInterval = 10000;	
	public int SocketRetryDelay = 5;
	public int SocketRetryCount = 10;
	public int SocketSentCountAllowance = 20;

	public CWorseInt FriendMax = 15;

	/// <summary>
	/// Bit flags for HasToggleS; an _st of 5 sets bits 1 and 4, so STCinputName and STCgiftCode are
	/// on and STClocalReplay is off.
	/// </summary>
	internal const int STCinputName = 1;
	internal const int STClocalReplay = 2;
	
	internal const int STCgiftCode = 4;		

	internal const int STCupdLocalReplay = 8;	

	public bool HasCheatTime = false;

	public Color[] colorMessage;

	public CWorseInt CheckCheatTime = 7200;

	public CWorseInt CheckCheatCountDownTime = 5;
	public CWorseFloat ReduceHero4Percent;
	public CWorseInt GiftMaxPerDay;
	public CWorseInt IntegrageNeedLevel = 5;

	public CWorseFloat IntegragePercent = 0.8f;

	public CWorseInt EnhanceLevelNum = 2;

	public CWorseFloat AutoHeroPercent = 1.0f;

	public CWorseFloat AutoTrapPercent = 1.0f;

	public Vector4 redBoxLimit = new Vector4();

	public CWorseFloat TornadoFlyTime = 1f;

	public int[] ChallengeCost;

	public int ChallengeMax;

	public CWorseInt[] EmpireDonateMax;

	public CWorseInt EmpireDonateTime;
	/// <summary>
	/// One day in seconds: 1 * 24 * 60 * 60 = 86400.
	/// </summary>
	public int m_JoinEmpireInterval = 1 * 24 * 60 * 60;

	public int ChallengeSingleRank = 30;
	public int ChallengeGlobalRank = 30;
	
	public CSOnlineBouns[] onlineBounsData;	

	public EFObjectID EndHeroID;
	public byte m_VoiceToggle = 2;

	[Serializable]
	public class ToggleConfig
	{
		
		public enum TType : int
		{
			None = 0,
			ItemSystem = 1,
			Blacksmithshop = 2, 
			DailyGift = 3,
			HeroInfo = 4,
			Marquee = 5,
			Firmware = 6,
			TrainGemMode = 7,
			ResetApp = 8,
			Shared = 9,
			Flurry = 10,
			CheckGoldFood = 11,
			NewTrainMethod = 12,
			hasBuildSpeed = 13,
			ACRA = 14,
			HasBuildDodge = 15,
			HasHeroRecover = 16,
			AppstoreLogin = 17,
			GiftCode = 18,
			Hero4Reduce = 19,
			Ambuse = 20,
			CWAmbuse = 21,
			KeepErrorPos = 22,
		}


		public bool toggle;

		public TType type = TType.Blacksmithshop;
	}

	/// <summary>
	/// One slot per TType value, filled by Instance from toggles; it stays null on the fallback
	/// instance.
	/// </summary>
	private bool[] cachedToggles = null;

	public bool HasShared => HasToggle(ToggleConfig.TType.Shared);

	public bool HasFlurry => HasToggle(ToggleConfig.TType.Flurry);

	public bool HasToggle(ToggleConfig.TType type)
	{
		// Indexing by the enum value works because TType runs from 0 to 22 without gaps, giving a
		// cache of 23 slots.
		return (cachedToggles == null) ? false : cachedToggles[(int)type];
	}

	private static GameSettingAssets _instance = null;
	public static GameSettingAssets Instance
	{
		get
		{
			if (null == _instance)
			{
				// On failure _instance stays null, so every later call retries the load.
				_instance = GameDataLoader.Load<GameSettingAssets>(RES_NAME);
				if (_instance == null)
				{
					// The fallback is created once and reused, but it gets no toggle cache, so
					// HasToggle returns false on it.
					if (_tmp_instance == null)
						_tmp_instance = ScriptableObject.CreateInstance<GameSettingAssets>();
					return _tmp_instance;
				}
				// GetValues returns 23 values, which sizes the cache; it assumes TType stays
				// contiguous from 0, and the check below rejects values past the end.
				Array values = Enum.GetValues(typeof(ToggleConfig.TType));
				_instance.cachedToggles = new bool[values.Length];
				// Later entries with the same type overwrite earlier ones, and types not listed
				// stay false.
				foreach (var item in _instance.toggles)
				{
					var index = (int)item.type;
					if (index >= values.Length)
					{
						throw new Exception("DO NOT USE CUSTOM VALUES ON ToggleConfig.TType !!!");
					}
					_instance.cachedToggles[index] = item.toggle;
				}
			}
			return _instance;
		}
	}

	private static GameSettingAssets _tmp_instance = null;

	/// <summary>
	/// Bitmask of STC flags written by UpdateToggleS; 0 means none are set.
	/// </summary>
	private int _st = 0;

	/// <summary>
	/// Accepts null, which clears the mask; an ArrayList, whose first element is used; or any value
	/// Convert.ToInt32 accepts, so 6 or "6" turn on STClocalReplay and STCgiftCode. Any conversion
	/// error, including an empty ArrayList, resets the mask to 0.
	/// </summary>
	internal static void UpdateToggleS(object input)
	{
		var ins = Instance;
		if (ins == null) return;
		try
		{
			if (input == null)
			{
				ins._st = 0;
			}
			else if (input is ArrayList)
			{
				var array = input as ArrayList;
				ins._st = Convert.ToInt32(array[0]);
			}
			else
			{
				ins._st = Convert.ToInt32(input);
			}
		}
		catch
		{
			// 强制认定不合法
			ins._st = 0;
		}
	}

	/// <summary>
	/// type is an STC bit value, not a TType; the result is true when any of its bits is set in
	/// _st, so passing 5 asks whether bit 1 or bit 4 is on.
	/// </summary>
	internal static bool HasToggleS(int type)
	{
		var ins = Instance;
		if (ins == null) return false;
		return (ins._st & type) != 0;
	}

	[System.Serializable]
	public class CSOnlineBouns
	{	
		public CWorseInt bounsTime;
		public CWorseInt bounsGem;
	}	
}
