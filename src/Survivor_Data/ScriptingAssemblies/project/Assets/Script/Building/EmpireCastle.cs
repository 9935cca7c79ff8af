/*
 * A guild castle building that holds donated troops in GuildCastleData.militaryList and releases
 * them once it enters the attack state. Housed space is recomputed from each entry's per-unit
 * housing space times its count whenever troops are added or consumed, and the data is marked
 * dirty. An addition that fills the castle exactly fires castleFullEventHandler and clears the
 * hint. StateAttack copies the list, so UpdateLogic can spawn one avatar at the birth point every
 * SEND_ARMY_INTERVAL seconds without changing the stored counts. The OH_REQUEST hint needs a
 * complete castle that is not full or upgrading and whose request interval has passed. Completing
 * level 1 makes the castle complete and movable.
 */
using UnityEngine;
using System.Collections.Generic;

public class EmpireCastle : EFBuilding
{
    #region const data
    /// <summary>
    /// Seconds between released troops; at 0.5, six units leave in about three seconds.
    /// </summary>
    private const float SEND_ARMY_INTERVAL = 0.5f;

    public delegate void CastleFullEventHandler();
    /// <summary>
    /// Invoked from GetArmy when an addition leaves housed space exactly at capacity; skipped when
    /// no listener is set.
    /// </summary>
    public CastleFullEventHandler castleFullEventHandler;
    #endregion

    protected GuildCastleData mEmpireCastleData;
    /// <summary>
    /// Capacity, taken from the current level's upgradeData in InitWithPredefinedData.
    /// </summary>
    protected WorseInt mHousingSpace = 0;

    protected int mCurHoused;
    protected WorseInt mRequestInterval = 0;

    protected float mAttackRange;

    protected OperateHint mOperateHint;
    protected EmpireBadge mEmpireBadge;
    //士兵出城
    protected int mSendArmyIndex;
    protected float mSendArmyTimer;
    protected bool mSendArmy;
    /// <summary>
    /// A working copy of the troops to release; StateAttack fills it with copied entries, so only
    /// the copies are counted down.
    /// </summary>
    protected List<ArmyData> mMilitaryList;

    public List<ArmyData> militaryList { get { return mEmpireCastleData.militaryList; } }

    public int housingSpace
    {
        get
        {
            return mHousingSpace;
        }
    }

    public int curHoursed
    {
        get
        {
            return mCurHoused;
        }
    }

    public bool fullHoused
    {
        get
        {
            // True only when housed space equals capacity exactly.
            return mCurHoused == mHousingSpace;
        }
    }

    /// <summary>
    /// An offset of 6,3 cells from the collider's top-left; released troops spawn here.
    /// </summary>
    public MapPos birthPoint { get { return mColliderRect.leftTop + new MapPos(6, 3); } }

    public float attackRange { get { return mAttackRange; } }

    /// <summary>
    /// Setting it marks the building data dirty.
    /// </summary>
    public int lastRequestTime { get { return mEmpireCastleData.lastRequestTime; } set { mEmpireCastleData.lastRequestTime = value; mDirty = true; } }
    public int requestInterval { get { return mRequestInterval; } }

    public bool sendArmy { get { return mSendArmy; } }

    protected override void Awake()
    {
        base.Awake();
        attackRanageBG = transform.FindChild("AttackRangeRoot");
    }

    internal void ClearHint()
    {
        if (mOperateHint != null)
        {
            mOperateHint.Clear();
        }
    }

    public override void Clear()
    {
        base.Clear();

        ClearHint();

        if (mEmpireBadge != null)
        {
            mEmpireBadge.Clear();
        }
    }

    protected override void InitWithPredefinedData()
    {
        base.InitWithPredefinedData();
        EmpireCastlePredefinedData _data = EFUtility.GetBuildingPredefinedData().empireCastle;
        mAttackRange = _data.attackRange;
        mRequestInterval = _data.requestInterval;
        // Capacity is indexed by mLevel directly, so level 0 reads upgradeData[0].
        mHousingSpace = _data.upgradeData[mLevel].housingSpace;

        if (attackRanageBG != null)
        {
            // The range marker is scaled to twice the attack range on X and Z; for example, a
            // range of 5 gives a 10 by 10 footprint.
            attackRanageBG.localScale = new Vector3(mAttackRange * 2.0f, 1.0f, mAttackRange * 2.0f);
        }
    }

    public override void Init(ObjectData data)
    {
        base.Init(data);

        mEmpireCastleData = mBuildingData as GuildCastleData;

        mCurHoused = CalcCurHoused();

        mSendArmy = false;

        if (attackRanageBG != null)
        {
            attackRanageBG.gameObject.SetActive( false );
        }

        // An unbuilt castle has no move arrows and no hint and cannot be moved; only a complete
        // castle gets an OperateHint component here.
        if ( !mEmpireCastleData.isComplete )
        {
            moveArrows = null;
        }

        if (mEmpireCastleData.isComplete )
        {
            mOperateHint = gameObject.AddComponent<OperateHint>();
            mCanMove = true;
        }
        else
        {
            mCanMove = false;
        }

        InitOperateHint();

        // The build scene shows the player's own guild badge; other scenes show the opponent's.
        if ( EFCamera.instance.activeSceneManager is XCBuildSceneManager )
        {
            GuildInfoData myGuild = XCPlayerManager.instance.Player.GuildInfo;
            if ( myGuild.HasGuild )
            {
                UpdateEmpireBadge( myGuild.BannerId.ToString(), myGuild.GuildName );
            }
        }
        else
        {
            GuildInfoData guild = XCPlayerManager.instance.Opponent.GuildInfo;
            if( guild.HasGuild )
            {
                UpdateEmpireBadge( guild.BannerId.ToString(), guild.GuildName );
            }
        }
    }

    public override void Reset()
    {
        base.Reset();

        if (attackRanageBG != null)
        {
            attackRanageBG.gameObject.SetActive( false );
        }

        InitOperateHint();


        GuildInfoData myGuild = XCPlayerManager.instance.Player.GuildInfo;
        if (myGuild.HasGuild)
        {
            UpdateEmpireBadge(myGuild.BannerId.ToString(), myGuild.GuildName);
        }
    }

    public override void UpdateLogic()
    {
        // An update message is sent to itself every frame before any troop release runs.
        MessageRouter.instance.SendMessage(EFMessageID.MSG_RESERVED_Update, uID, uID, 0.0f);

        if (mSendArmy )
        {
            if (mMilitaryList.Count == 0 )
            {
                mSendArmy = false; // stop sending
                return;
            }

            mSendArmyTimer += Time.deltaTime;

            // At most one unit is released per tick. The timer is reduced rather than zeroed, so
            // leftover time carries into the next interval.
            if ( mSendArmyTimer > SEND_ARMY_INTERVAL )
            {
                ArmyData avatarData = mMilitaryList[mSendArmyIndex];
                // When the current entry is used up, the next entry is taken in the same tick;
                // stepping past the last entry stops the release.
                if (avatarData.num == 0)
                {
                    mSendArmyIndex++;
                    if (mSendArmyIndex == mMilitaryList.Count)
                    {
                        mSendArmy = false; // stop sending
                        return;
                    }
                    avatarData = mMilitaryList[mSendArmyIndex];
                }
                EFCamera.instance.activeSceneManager.OnCreate( new AvatarData( (EFObjectID)avatarData.avatar_id, avatarData.level, birthPoint,false));
                // This decrements the copy made in StateAttack, so the stored militaryList keeps
                // its counts.
                --avatarData.num;

                mSendArmyTimer -= SEND_ARMY_INTERVAL;
            }
        }
    }

    public override void StateSeek()
    {
        base.StateSeek();

        // Finding a target makes the castle send itself a change-state message.
        if (mTarget != null)
        {
            MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, uID, uID, 0.0f);
        }
    }

    /// <summary>
    /// Starts the troop release: sets the attack state, resets the index and timer, and copies each
    /// stored entry.
    /// </summary>
    public void StateAttack()
    {
        mCurState = EFStateID.STATE_Attack;

        mSendArmy = true;
        mSendArmyIndex = 0;
        mSendArmyTimer = 0.0f;

        mMilitaryList = new List<ArmyData>();
        foreach (ArmyData rData in mEmpireCastleData.militaryList)
        {
            ArmyData mData = new ArmyData(rData);
            mMilitaryList.Add(mData);
        }
    }

    public override void StateIdle()
    {
        base.StateIdle();
        mSendArmy = false;
		// At level 0 the idle castle plays its in-update animation.
		if(level == 0)
		{
			mAnim.SetInUpdate();
		}
    }

    public override void StateDestory(int senderID)
    {
        base.StateDestory(senderID);
        if (mEmpireBadge != null)
        {
            mEmpireBadge.Clear();
        }
    }

    protected override void ConfirmBuild()
    {
        base.ConfirmBuild();

        mEmpireCastleData = mBuildingData as GuildCastleData;
    }

    protected override void CompleteUpgrade()
    {
        base.CompleteUpgrade();

        if (mEmpireCastleData == null)
        {
            mEmpireCastleData = mBuildingData as GuildCastleData;
        }

        // Level 1 means the castle has just been built: it becomes complete and movable, shows its
        // move arrows and range, and guild status in chat is set to false. Higher levels refresh
        // the soldier values only when the player has a guild.
        if (mLevel == 1)
        {
            mEmpireCastleData.isComplete = true;
            mCanMove = true;

            moveArrows = transform.FindChild("MoveArrows");

            if (moveArrows != null)
            {
                moveArrows.gameObject.SetActive( true );
            }

            if ( attackRanageBG != null && mEmpireCastleData.isComplete )
            {
                attackRanageBG.gameObject.SetActive( true );
                attackRanageBG.GetChild( 0 ).GetComponent<Animation>().Play( "AttackRangeAppear" );
            }

            XCChatManager.instance.SetGuildStatus( false );
        }
        else
        {
            if (XCPlayerManager.instance.Player.GuildInfo.HasGuild)
            EFGlobal.instance.UpdateSoldierVal(curHoursed, housingSpace);
        }
        // The new level's capacity is stored as totalStorage before the data is marked dirty.
        mEmpireCastleData.totalStorage = mHousingSpace;
        mDirty = true;
        EFGameManager.instance.BindAllSendData( false );

        InitOperateHint();
    }

    protected override void Select()
    {
        base.Select();

        if ( mEmpireCastleData == null )
        {
            mEmpireCastleData = mBuildingData as GuildCastleData;
        }

        if ( attackRanageBG != null && mEmpireCastleData.isComplete )
        {
            attackRanageBG.gameObject.SetActive( true );
            attackRanageBG.GetChild( 0 ).GetComponent<Animation>().Play( "AttackRangeAppear" );
        }

        ClearHint();
    }

    protected override void UnSelect()
    {
        base.UnSelect();
        // Outside the edit scene, the range only disappears for a complete castle and the request
        // hint is rechecked; in the edit scene the disappear animation plays regardless.
        if ( !( EFCamera.instance.activeSceneManager is XCEditSceneManager ) )
        {
            if ( attackRanageBG != null && mEmpireCastleData.isComplete )
            {
                attackRanageBG.gameObject.SetActive( true );
                attackRanageBG.GetChild( 0 ).GetComponent<Animation>().Play( "AttackRangeDisappear" );
            }

            InitOperateHint();
        }
        else if ( attackRanageBG != null )
        {
            attackRanageBG.gameObject.SetActive( true );
            attackRanageBG.GetChild( 0 ).GetComponent<Animation>().Play( "AttackRangeDisappear" );
        }
    }

    public void UpdateEmpireBadge(string bannerId, string empireName)
    {
        if (mEmpireBadge == null)
        {
            mEmpireBadge = gameObject.AddComponent<EmpireBadge>();
        }

        // The badge key is ES followed by the banner ID; banner 3 gives ES3.
        string bannerKey = "ES" + bannerId;

        mEmpireBadge.Init(mUIYOffset, bannerKey, empireName);
    }

    public void Join()
    {
        GuildInfoData myGuild = XCPlayerManager.instance.Player.GuildInfo;
        UpdateEmpireBadge(myGuild.BannerId.ToString(), myGuild.GuildName);
        EFCamera.instance.buildSceneManager.UpdateBuildingOperate();
    }

    public void Leave()
    {
        if (mEmpireBadge != null)
        {
            mEmpireBadge.Clear();
        }

        // The operate panel is refreshed only when this castle is the selected object.
        if (EFCamera.instance.buildSceneManager.Selected == gameObject)
        {
            EFCamera.instance.buildSceneManager.UpdateBuildingOperate();
        }
    }

    public void GetArmy(ArmyData data)
    {
        bool flog = false;

        // Entries match on both avatar ID and level, and every match gets the count added. Without
        // a match, the given object itself is appended to the list.
        foreach (ArmyData mData in mEmpireCastleData.militaryList)
        {
            if (mData.avatar_id == data.avatar_id && mData.level == data.level)
            {
                mData.num += data.num;
                flog = true;
            }
        }

        if (!flog)
        {
            mEmpireCastleData.militaryList.Add(data);
        }

        mCurHoused = CalcCurHoused();
        mEmpireCastleData.currentStorage = mCurHoused;
        mDirty = true;

        if ( fullHoused )
        {

            if ( castleFullEventHandler != null )
            {
                castleFullEventHandler();
            }

            ClearHint();
        }
    }

    public void ConsumeArmy(Army army)
    {
        foreach (ArmyData sdata in mEmpireCastleData.militaryList)
        {
            // Takes one unit from the first entry matching the army's ID and level and removes the
            // entry at zero. The break leaves the loop right after Remove, so the changed list is
            // not enumerated further.
            if (sdata.avatar_id == (int)army.objectID && sdata.level == army.level)
            {
                --sdata.num;

                if (sdata.num == 0)
                {
                    mEmpireCastleData.militaryList.Remove(sdata);
                }

                break;
            }
        }

        mCurHoused = CalcCurHoused();
        mEmpireCastleData.currentStorage = mCurHoused;
        mDirty = true;
    }

	public void ConsumeAllArmy()
	{
        // Empties the stored list, so housed space recomputes to 0.
        mEmpireCastleData.militaryList.Clear();

        mCurHoused = CalcCurHoused();
        mEmpireCastleData.currentStorage = mCurHoused;
        mDirty = true;
	}

    protected override void FindTarget()
    {
        target = EFCamera.instance.activeSceneManager.GetTarget(this);
    }

    public int CalcCurHoused()
    {
        int result = 0;
        foreach (ArmyData data in mEmpireCastleData.militaryList)
        {
            EFObjectID objectID = (EFObjectID)data.avatar_id;
            // For example, 3 units with housing space 5 and 2 units with space 1 give 17.
            result += EFUtility.GetAvatarPredefinedData().GetData(objectID).housingSpace * data.num;
        }

        return result;
    }

    private void InitOperateHint()
    {
        // The hint needs an existing hint component (only a complete castle has one), free space,
        // no upgrade and at least requestInterval since lastRequestTime. With an interval of 600
        // and a last request at 1000, it shows from time 1600.
        if ( !fullHoused && mOperateHint != null && mCurState != EFStateID.STATE_Upgrade && (int)EFGlobal.ServerTimeStamp - lastRequestTime >= requestInterval )
        {
            mOperateHint.Init( mUIYOffset, "OH_REQUEST" );
        }
    }
}
