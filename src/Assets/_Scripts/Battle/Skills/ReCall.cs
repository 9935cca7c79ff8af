/*
 * Summons the hero's recall army. StartNew builds the instance and sizes the army array from the
 * hero's recall config and the scene type. UpdateLogic, run per frame, spawns the army through the
 * scene manager whenever the interval passes while the hero runs a HeroStateMachine. In PvP the
 * interval is zero and it stops after one summon.
 */
using UnityEngine;
using ValvaTix;

public class ReCall
{
	/// <summary>
	/// The timer starts huge so that the first eligible update summons at once instead of waiting a
	/// full interval.
	/// </summary>
	float time = 9999;

	bool _work = false;
	Hero _hero = null;
	WorseInt _interval;
	public EFObject[] mCallArmyList;

	internal static ReCall StartNew(Hero hero)
	{
		var sceneMgr = EFCamera.instance.activeSceneManager;
		ReCall ret = new ReCall();
		// Outside battle, replay and PvP scenes the instance keeps _work false, so UpdateLogic
		// does nothing.
		if(!(sceneMgr is XCBattleSceneManager || sceneMgr is XCReplaySceneManager || sceneMgr is XCPVPSceneManager))
			return ret;
		else if(sceneMgr is XCReplaySceneManager && XCPlayerManager.instance.battleData.BattleID.Length != 16) // 防止战报分享时英雄复活
			return ret;

		ret._hero = hero;
		var bet = hero.mRecallConfig;
		if(bet == null)
		{
			ret.mCallArmyList = new EFObject[0];
			return ret;
		}
		
		var enhanceConfig = bet.enhance_cfgs[0];
		// For example, val 2, upgradeVal 0.5 and itemLevel 3 give floor(3.5) = 3 units.
		int count = Mathf.FloorToInt(enhanceConfig.val + enhanceConfig.upgradeVal * bet.itemLevel);

		if(sceneMgr is XCPVPSceneManager)
		{
			int ArmyMax = PvPPredefinedData.Instance.ArmyMax;
			
			// In PvP the count is scaled, capped at ArmyMax and, in war mode, multiplied by the
			// own or enemy side's HP percent.
			count *= PvPPredefinedData.Instance.RecallScale;
			if(count > ArmyMax)
				count = ArmyMax;
			
			ret._interval = 0;
			
			hero.PvPArmyID = bet.objectID;

			if(BrareVioManager.instance.currentMode == GameMode.MODE_WAR)
			{
				var cityWarMgr = CityWar2Data.Instance.mPlayerData;
				count = (int)(count * (hero.heroData.friend ? cityWarMgr.GetHPPercent() : cityWarMgr.GetEnemyHPPercent()));
			}
		}
		else
			ret._interval = bet.cooldownTime;

		ret.mCallArmyList = new EFObject[count];
		ret._work = true;
		return ret;
	}

	internal void Stop()
	{
		_work = false;
	}

	internal void UpdateLogic()
	{
		if(!_work)
			return;
		// 只在战斗和攻击状态进行技能复活小怪
		if(!(_hero.GetStateMachine() is HeroStateMachine))
			return;

		time += Time.deltaTime;
		if(time <= _interval)
			return;
		
		time = 0;
		genarateArmy();
		
		// 竞技场只复活一次
		if(EFCamera.instance.activeSceneManager is XCPVPSceneManager)
			Stop();
	}

	void genarateArmy()
    {
		if(mCallArmyList == null)
			return;

		var sceneMgr = EFCamera.instance.activeSceneManager;
		var isPVP = sceneMgr is XCPVPSceneManager;
		var pos = default(Vector3);
		var formID = 0;
		if(isPVP)
		{
			pos = EFUtility.OneDimenToWorldPos(_hero.PVPStartPos, ObjectType.OT_Avatar);
			formID = _hero.heroData.PvPFormID;
		}
		else
		{
			pos = _hero.transform.position;
			formID = 0;
		}
		var bet = _hero.mRecallConfig;
		sceneMgr.OnSupportCall(bet.objectID, bet.objectLevel, pos, _hero.friend, mCallArmyList, formID);

		if(isPVP)
		{
			// For example, itemLevel 20 gives a scale of 1.2.
			float damageScale = (_hero.mRecallConfig.itemLevel / 100f) + 1; // 对于玩家来说属性都+1，所以这里需要在此乘1
			foreach(Army ar in mCallArmyList)
			{
				ar.DamageReduce(damageScale);
			}
		}
		else
		{
			foreach(Army ar in mCallArmyList)
			{
				ar.source= ArmySource.Hero;
			}
		}
    }
}
