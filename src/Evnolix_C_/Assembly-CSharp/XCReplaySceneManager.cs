/*
 * Runs a battle replay scene on top of XCHighLimitSceneManger. On create it counts buildings other
 * than walls and fills storages with the opponent's gold and food. Each fixed step runs the base
 * logic, advances the replayer one frame, then updates AI. StartReplay attaches or restarts a
 * replayer on the active scene manager, loads the opponent's build data, then initializes the
 * AmbsysBattle that Enter created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ValvaTix;
using ValvaTix.Replay;

public class XCReplaySceneManager : XCHighLimitSceneManger
{
	private Replayer _replayer;
	private AmbsysBattle _ambsys;

    public XCReplaySceneManager()
    {
    }

	public override void OnPress(GameObject obj,Vector3 hitPos)
	{

	}

	public override void OnCreate(List<ObjectData> initData)
	{
		base.OnCreate(initData);
		mBuildingNum = GetBattleBuildingCountExceptWall();
		AssignResourceToStorages(Resource.RESOURCE_Gold,mOpponentData.GetGold());
		AssignResourceToStorages(Resource.RESOURCE_Food,mOpponentData.GetFood());
	}

	protected override void UpdateStarCount(int star)
	{
		BrareVioManager.instance.ReplayUI.UpdateOverallDamageStars(star);
	}

	protected override void UpdateDamagePercent(int percent)
	{
		BrareVioManager.instance.ReplayUI.UpdateOverallDamagePercent(percent);
	}

	public override void FixedUpdateLogic()
	{
		base.FixedUpdateLogic();
		if(_replayer != null)
		{
			_replayer.UpdateFrame();
		}

		DoUpdateAI();
	}

	public override void OnSupportCall(EFObjectID armyId, int level, Vector3 originPos, bool friend, EFObject[] callArmyList, int formType)
	{
		// Support calls summon units only for replays whose Version is above 1, so a version 1
		// replay shows no summons.
		if(_replayer.Version > 1)
		{
			XCBattleSceneManager.SummonAround(this, originPos, armyId, level, friend, callArmyList);
		}
	}

	public override AmbsysBattle ambsysBattle
	{
		get
		{
			return _ambsys;
		}
	}
	
	public override void Enter()
	{
		if(XCPlayerManager.instance.battleData.BattleID.Length == 16)
		{
			_ambsys = new AmbsysBattle(this);
		}
		base.Enter();
	}

	public override void Exit()
	{
		Reset(true);
	}

	/// <summary>
	/// Passing false keeps the stopped replayer, so a later StartReplay with no argument restarts
	/// that same instance.
	/// </summary>
	public void Reset(bool clearReplayer)
	{
		_ambsys = null;
		if(_replayer != null)
		{
			_replayer.Exit();
			if(clearReplayer)
			{
				_replayer = null;
			}
		}
		base.Exit();
	}

	/// <summary>
	/// Returns at once unless the active scene manager is a replay manager. A replayer passed in
	/// replaces the stored one before it starts.
	/// </summary>
	internal static void StartReplay(Replayer replayer = null)
	{
		XCReplaySceneManager obj = EFCamera.instance.activeSceneManager as XCReplaySceneManager;
		if (obj == null)
		{
			return;
		}
		if (replayer != null)
		{
			obj._replayer = replayer;
			replayer.StartReplay();
		}
		else if (obj._replayer != null)
		{
			obj._replayer.StartReplay();
		}

		//这个必须放到地图都加载完毕之后
		XCDataManager.instance.LoadFromString(XCPlayerManager.instance.Opponent.BuildData);

		// _ambsys is non-null only if Enter saw a 16-character battle ID, and it is initialized
		// after the build data has loaded.
		if(obj._ambsys != null)
		{
			obj._ambsys.Init();
		}
	}
}

class ResourceGaragePacker
{
	public EFObject building;
	public int capacityMax;
	public Resource resource;
}
