/*
 * Computes a collector building's stored resource from the server clock: the hourly rate times the
 * scale, over the seconds since the last clear, capped at the level's capacity.
 * InitWithPredefinedData loads the rates and limits for the current level from the building
 * tables, and Init binds the save record before the first UpdateResourceCount. Collect and Upgrade
 * pay the stored amount to the player, reset the clear timestamp and set mDirty. When the building
 * is destroyed in a high-limit scene, CheckAmbush spawns the ambush troops recorded in the save
 * data.
 */
using UnityEngine;

public abstract class ResourceCollector : EFBuilding 
{
	protected Resource mCollectResource;
	/// <summary>
	/// Multiplies the hourly rate when stock is computed; 0 until predefined data is loaded, which
	/// yields zero stock.
	/// </summary>
	protected float mProductionScale = 0;						///< 资源加成
	/// <summary>
	/// Server timestamp in seconds used by the last UpdateResourceCount.
	/// </summary>
	protected int mCurTime = 0;									///< 时间戳
    protected WorseInt mTotalCapacity = 0;						///< 总容量
	protected WorseInt mCurCapacity = 0;							///< 当前容量
	protected WorseInt mIconLimit = 0;							///< 出现图标条件
	protected WorseInt mProductionRate = 0;						///< 产量/小时
	protected WorseInt mProductionRateMax = 0;					///< 最高等级产量/小时
	
	protected CollectResource mCollectUI = null;
	protected ResourceCount mCountUI = null;
	protected ResourceCollectorData mRCData = null;
	protected CollectorRobComponent mRobComponent = null;
	
	/// <summary>
	/// 获取含有的资源类型
	/// </summary>
	public Resource collectResource 
	{ 
		get{ return mCollectResource; } 
	}
	public int curCapacity 
	{
		get { return (int)mCurCapacity; }
	}
	public int totalCapacity
	{
		get { return (int)mTotalCapacity; }
	}
	public int productionRate
	{
		get { return (int)mProductionRate; }
	}
	public int productionRateMax
	{
		get { return (int)mProductionRateMax; }
	}
	
	public CollectorRobComponent robComponent 
	{
		get { return mRobComponent; }
		set { mRobComponent = value; }
	}
	public float productionScale
	{
		get { return mProductionScale; }
	}
	
	// Update is called once per frame
	protected void Update ()
	{
		// The self-addressed update message is only sent while the build scene is active.
		if(EFCamera.instance.activeSceneManager is XCBuildSceneManager)
		{
			MessageRouter.instance.SendMessage(EFMessageID.MSG_RESERVED_Update, uID, uID, 0.0f);
		}
	}
	
	public override void Clear()
	{
		base.Clear ();
		
		if( mCollectUI != null )
		{
			mCollectUI.Clear();
		}
		
		if(mCountUI != null)
		{
			mCountUI.Clear();
		}
		
		if( mRobComponent != null )
		{
			mRobComponent.Clear();
		}
	}
	
	protected override void InitWithPredefinedData()
	{
		base.InitWithPredefinedData();
		
		// If the object has no collector entry, all rates and limits keep their zero defaults.
		CollectorPredefinedData data = EFUtility.GetBuildingPredefinedData().GetData(objectID) as CollectorPredefinedData;
		if( data == null )
		{
			return;
		}
		
		mCollectResource = data.collectResource;
		mTotalCapacity = data.upgradeData[(int)mLevel].resourceMax;
		mIconLimit = data.upgradeData[(int)mLevel].resourceIconLimit;
		mProductionRate = data.upgradeData[(int)mLevel].resourcePerHour;	

        int maxLvl = EFUtility.GetBuildingPredefinedData().GetMaxLevel(objectID);
		mProductionRateMax = data.upgradeData[maxLvl].resourcePerHour;
		mProductionScale = data.scale;
	}
	
	public override void Init (ObjectData data)
	{
		base.Init (data);
		
		mRCData = mBuildingData as ResourceCollectorData;
		
		// Stock is not recomputed in the edit scene; mRCData must be set first because
		// UpdateResourceCount reads lastClearTime from it.
		if(EFCamera.instance.activeSceneManager is XCEditSceneManager)
		{}
		else
		{
			UpdateResourceCount();
            
		}

        if (EFCamera.instance.activeSceneManager is XCBuildSceneManager) 
        {
            Ambsys.UpdateSign(this, (EFObjectID)mRCData.ambushType, (int)mRCData.ambushCount);
        }

	}
	
	/// <summary>
	/// 重置
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		UpdateResourceCount();
	}
	
	/// <summary>
	/// 产出状态
	/// </summary>
	public void StateProduce()
	{
		mCurState = EFStateID.STATE_Produce;
		
		// The state is written to the save record only when it changed and only in the build
		// scene, and mDirty marks the record for saving.
		if( mBuildingData.buildingState != (int)mCurState && EFCamera.instance.activeSceneManager is XCBuildSceneManager)
		{
			mBuildingData.buildingState = (int)mCurState;
			mDirty = true;
		}
		
		(mAnim as MineAnim).SetWork();
	}
	
	public void StateProducing()
	{
		UpdateResourceCount();
		
		// Equality is reachable because UpdateResourceCount clamps stock to capacity; once full,
		// production switches to Idle.
		if( mCurCapacity == mTotalCapacity )
		{
			MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Idle, uID, uID, 0.0f);
		}
	}
	
	public override void StateAttacked(AttackMsg msg)
	{
		base.StateAttacked(msg);
		
		if( mRobComponent != null )
		{
			// The rob component receives the HP and the damage after the base class has handled
			// the hit.
			mRobComponent.Robbed((int)mCurHP, (int)msg.damage);
			mDirty = true;
		}
	}
	
	public override void StateDestory(int senderID)
	{
		base.StateDestory(senderID);

        CheckAmbush(senderID);
	}	
	
	protected override void ConfirmBuild()
	{
		base.ConfirmBuild();
		
		mRCData = mBuildingData as ResourceCollectorData;
		(mAnim as MineAnim).SetStorageLevel(0);
	}
	
	protected override void Upgrade()
	{
		base.Upgrade();
		
		// Pending stock is paid out before the upgrade, and the clear time is reset so that time
		// spent upgrading does not produce resources.
		EFCamera.instance.buildSceneManager.ChangeResource(mCollectResource , (int)mCurCapacity , (int)Resource.RESOURCE_Deposit , true);
		mRCData.lastClearTime = (int)EFGlobal.ServerTimeStamp;
		mRCData.plunderedResourceNum = 0;
		mDirty = true;
		
		if( mCurState != EFStateID.STATE_Produce )
		{
			MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, uID, uID, 0.0f);
		}
		
		if( mCollectUI != null )
		{
			mCollectUI.Clear();
		}
	}

    protected override void CompleteUpgrade()
    {
        // 由于原始结算时间点和实际资源获取时间点不对应导致有部分资源拿取不到 ，为避免问题在升级完成后时间重置。
        mRCData.lastClearTime = (int)EFGlobal.ServerTimeStamp;
        // The clear time is set before the base call, so anything the base triggers already sees
        // the new timestamp.
        base.CompleteUpgrade();
    }
	
	protected override void Select()
	{
		// Selecting the building in the build scene auto-collects once stock reaches the icon
		// threshold.
		if( mRCData != null && mCurCapacity >= mIconLimit && EFCamera.instance.activeSceneManager is XCBuildSceneManager)
		{
			Collect();
			
		}
		
		base.Select();
	}
	
	protected override void UnSelect()
	{
		base.UnSelect();
		
		if(EFCamera.instance.activeSceneManager is XCEditSceneManager)
		{}
		else
		{
			UpdateResourceCount();
		}
	}
	
	/// <summary>
	/// 收获资源
	/// </summary>
	public void Collect()
	{
		// During an upgrade nothing happens, not even clearing the collect icon at the end.
		if( mCurState == EFStateID.STATE_Upgrade )
		{
			return;
		}
		
		// Collection needs the player below the maximum for that resource; the full stock plus
		// bonus is passed on even if it overshoots the maximum.
		if( (mCollectResource == Resource.RESOURCE_Gold && XCPlayerManager.instance.Player.GetGold() < XCPlayerManager.instance.Player.GetGoldMax())
			|| (mCollectResource == Resource.RESOURCE_Food && XCPlayerManager.instance.Player.GetFood() < XCPlayerManager.instance.Player.GetFoodMax()))
		{
			int bonus = 0;
			if (mCollectResource == Resource.RESOURCE_Gold)
			{
				// Example: a bonus factor of 0.1 on 300 stock gives 30, so 330 is deposited; the
				// cast drops any fraction.
				bonus = (int) (XCPlayerManager.instance.Player.GetEmpireTeckBonus(EmpireTeckType.TeckGood) * mCurCapacity);
			}
			else if (mCollectResource == Resource.RESOURCE_Food)
			{
				bonus = (int) (XCPlayerManager.instance.Player.GetEmpireTeckBonus(EmpireTeckType.TeckFood) * mCurCapacity);
			}
			EFCamera.instance.buildSceneManager.ChangeResource(mCollectResource , mCurCapacity + bonus , (int)Resource.RESOURCE_Deposit , true);
			mRCData.lastClearTime = (int)EFGlobal.ServerTimeStamp;
			mRCData.plunderedResourceNum = 0; // 采集金币后会清掉之前没能被攻打的金币。
			mDirty = true;
			(mAnim as MineAnim).SetStorageLevel(0);
			
			// Production is restarted if the building had gone idle when full.
			if( mCurState != EFStateID.STATE_Produce )
			{
				MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, uID, uID, 0.0f);
			}
			if( mCountUI == null )
			{
				// The floating count component is added once and then reused for later
				// collections.
				mCountUI = this.gameObject.AddComponent<ResourceCount>();
			}
            mCountUI.Init(mUIYOffset , mCollectResource, mCurCapacity + bonus , transform.position);
			
            //成就
            switch (mCollectResource)
            {
                case Resource.RESOURCE_Gold:
                    AchievementPreData.UpdateAchievement(AchievementDataType.AchievementType_CollectGold, mCurCapacity + bonus);
                  			mAnim.EffectSelectGold(mRCData.uniqueID);
                  EmpireTaskExtraData.UpdateTask((int)TaskProductType.TaskProductType_Gold_Collect , mCurCapacity + bonus);
                    break;
                case Resource.RESOURCE_Food:
                    AchievementPreData.UpdateAchievement(AchievementDataType.AchievementType_CollectFood, mCurCapacity + bonus);
                  			mAnim.EffectSelectFood(mRCData.uniqueID);
                    EmpireTaskExtraData.UpdateTask((int)TaskProductType.TaskProductType_Food_Collect , mCurCapacity + bonus);
                    break;
            }
		}
		else
		{
			if(mCollectResource == Resource.RESOURCE_Gold)
			{
				EFGlobal.instance.popupTips.PushTip(COCLocalization.L.GetString("SCM_BUILDMOREGOLD"));
			}
			else if(mCollectResource == Resource.RESOURCE_Food)
			{
				EFGlobal.instance.popupTips.PushTip(COCLocalization.L.GetString("SCM_BUILDMOREBARN"));
			}
		}
		
		// The collect icon is cleared on both a successful collection and a refused one.
		if( mCollectUI != null )
		{
			mCollectUI.Clear();
		}
	}
	
	/// <summary>
	/// 更新保存的资源
	/// </summary>
	protected void UpdateResourceCount()
	{
		if( mCurState == EFStateID.STATE_Upgrade )
		{
			return;
		}
		
		mCurTime = (int)EFGlobal.ServerTimeStamp;
		// Example: scale 1.0, 600 per hour and 1800 seconds since the clear give
		// round(600*1800/3600) = 300.
		mCurCapacity = Mathf.RoundToInt(mProductionScale * mProductionRate * (mCurTime - mRCData.lastClearTime) / 3600.0f);
		
		// The lower bound stops a clear time later than the current time from producing negative
		// stock.
		mCurCapacity = Mathf.Clamp(mCurCapacity , 0 , mTotalCapacity);

        // With a capacity of 900, stock of 700 exceeds 600 for level 2, 400 exceeds 300 for level
        // 1, and anything up to 300 shows level 0.
        if (mCurCapacity > mTotalCapacity * 0.666667f)
		{ (mAnim as MineAnim).SetStorageLevel(2); }
		else if (mCurCapacity > mTotalCapacity * 0.333333f)
		{ (mAnim as MineAnim).SetStorageLevel(1); }
		else
		{ (mAnim as MineAnim).SetStorageLevel(0); }
		
		if( mCurCapacity >= mIconLimit )
        {
            if (mCollectUI == null)
            {
                mCollectUI = this.gameObject.AddComponent<CollectResource>();
            }
			
			// The icon is initialised only when it is not already in the hint list, so repeated
			// updates do not re-add it.
			if(!mCollectUI.inHintList)
			{
				mCollectUI.Init(mUIYOffset, mCollectResource);
			}
		}
	}

    // 矿石/粮仓被击毁，扔援兵
    private void CheckAmbush(int senderId)
    {
        // Ambush troops only appear in the high-limit scene and only when it has an ambush battle.
        XCHighLimitSceneManger sceneMgr = EFCamera.instance.activeSceneManager as XCHighLimitSceneManger;
        if (sceneMgr == null)
            return ;

        AmbsysBattle battle = sceneMgr.ambsysBattle;
        if (battle == null)
            return ;

        ResourceCollectorData resCollectorData = (ResourceCollectorData)mBuildingData;
        int spawnCount = (int)resCollectorData.ambushCount;
        EFObjectID type = (EFObjectID)resCollectorData.ambushType;

        // The battle decides how many troops actually spawn from the recorded count; zero ends
        // here.
        int count = battle.GetSpawnCount(type, spawnCount);
        if (count == 0)
            return ;

        EFObject e = sceneMgr.GetObjectFromID(senderId);
        // Troops appear where the destroyer stands, or at this building if the sender is not
        // found, flattened to ground height.
        Vector3 pos = e != null ? e.transform.position : transform.position;
        pos.y = 0F;

        EFObject[] armys = new EFObject[count];
        sceneMgr.OnSupportCall(type, XCPlayerManager.instance.Opponent.GetSoldierLevel(type), pos, 
            false, armys, 0);

        // Slots in the array that were left null are skipped; each spawned army is tied back to
        // this building and tagged as an ambush.
        foreach(Army a in armys)
        {
            if (a == null)
                continue;
            AmbArmy ambArmy = a.gameObject.AddComponent<AmbArmy>();
            ambArmy.mBuilding = this;
            a.source = ArmySource.Ambush;
        }
    }

}
