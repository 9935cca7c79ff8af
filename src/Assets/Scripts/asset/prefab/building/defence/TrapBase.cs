/*
 * Trap defence whose armed flag is TrapData.effectEndTime, where non-zero means ready and zero
 * means spent. Outside build and edit scenes a trap stays hidden; it shows itself to attack, then
 * disarms, enters STATE_Failure and hides again. Recover or the opponent's AutoTrap decoration
 * rearms it, and Init reconciles the stored state with the flag. Placing a trap can chain into
 * ContinuousBuild, with the last direction and the chain flag kept in static fields that all traps
 * share and that Clear resets.
 */
using System.Collections.Generic;
using CostumRange = BuildingRange;
using ValvaTix;


[AutoRecycle]
public class TrapBase : Defence
{
    /// <summary>
    /// Static, so the direction chosen for one trap carries over to the next trap placed in a
    /// continuous build.
    /// </summary>
    protected static Direct mLastDirect = 0;
    protected static bool mContinuousBuild;

    protected TrapData mTTData;

    protected WorseInt mRearmCost = default(WorseInt);
    protected WorseInt mRearmCostMax = default(WorseInt);

    /// <summary>
    /// True when buildingRoot is active, meaning the trap model is shown; setting false hides it.
    /// </summary>
    public bool stealth
    {
        get
        {
            return buildingRoot.gameObject.activeSelf;
        }
        set
        {
           buildingRoot.gameObject.SetActive(value);
        }
    }

    public bool effective
    {
        get
        {
            // A trap with no data counts as unarmed.
            if (mTTData == null) return false;
            return mTTData.effectEndTime != 0;
        }
    }

    public int rearmCost
    {
        get { return mRearmCost; }
    }

    public int rearmCostMax
    {
        get { return mRearmCostMax; }
    }

    protected override void Awake()
    {
        base.Awake();

        // The AttackComponent must sit on the same GameObject, and it is initialised with the
        // Fight attack type.
        attackRanageBG = transform.FindChild("AttackRangeRoot");
        mAttackComponent = GetComponent<AttackComponent>();
        mAttackComponent.Init(this, AttackComponent.AttackType.Fight, null);
    }

    protected override void Start()
    {
        base.Start();
        // Outside build and edit scenes the trap is hidden and its colliders are disabled, so it
        // can be neither seen nor picked.
        if (!(EFCamera.instance.activeSceneManager is XCBuildSceneManager)
                && !(EFCamera.instance.activeSceneManager is XCEditSceneManager))
        {
            stealth = false;
            buildingBG.GetComponent<UnityEngine.Collider>().enabled = false;
            if (buildingCollider != null)
            {
                buildingCollider.GetComponent<UnityEngine.Collider>().enabled = false;
            }
        }
    }

    override protected void InitWithPredefinedData()
    {
        base.InitWithPredefinedData();

        TrapPredefinedData predefinedData = EFUtility.GetBuildingPredefinedData().GetData(objectID) as TrapPredefinedData;

        if (predefinedData != null)
        {
            mAttackComponent.immunityID = predefinedData.immunityID;
            // upgradeData is indexed by level, so mLevel and the max level must both be valid
            // indices.
            mRearmCost = predefinedData.upgradeData[mLevel].rearmCost;
            int maxLev = EFUtility.GetBuildingPredefinedData().GetMaxLevel(objectID);
            mRearmCostMax = predefinedData.upgradeData[maxLev].rearmCost;
        }
    }

    public override void Init(ObjectData data)
    {
        base.Init(data);

        mTTData = data as TrapData;
        // Auto-recovery runs only in a battle or replay, and only for an unarmed trap that the
        // opponent's decoration can pay for.
        if ((EFCamera.instance.activeSceneManager is XCBattleSceneManager
                || EFCamera.instance.activeSceneManager is XCReplaySceneManager)
            && CheckCanAutoRecoverTrap())
        {
            mTTData.effectEndTime = 1;
            Dirty = true;
            MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Idle, uID, uID);
        }

        // Brings the state in line with the armed flag: an idle but spent trap becomes Failure,
        // and a failed but armed trap becomes Idle.
        if ((State == EFStateID.STATE_Idle) && !effective)
        {
            MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Failure, uID, uID);
        }

        if ((State == EFStateID.STATE_Failure) && effective)
        {
            MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Idle, uID, uID);
        }
    }

    /// <summary>
    /// Uses the first AutoTrap benefit in the opponent's list, at a cost of (int)(gems for
    /// rearmCost * AutoTrapPercent). For example, 40 gems at 0.5 cost 20, which needs more than 20
    /// stored because an equal amount is refused. On success the cost is taken from leftResource
    /// and the decoration is marked dirty.
    /// </summary>
    private bool CheckCanAutoRecoverTrap()
    {
        if (effective)
        {
            return false;
        }
        DecorationBinefit targetBineFit = null;
        EFDecoration build = null;
        foreach (DecorationBinefitData decBind in XCPlayerManager.instance.Opponent.mGDecBinefit)
        {
            if (decBind.bineFit.effectType == DecorationBinefitType.AutoTrap)
            {
                build = decBind.mBuild;
                targetBineFit = decBind.bineFit;
                break;
            }
        }
        if (targetBineFit != null)
        {
            SpcDecorationData data = (SpcDecorationData)build.BuildingData;
            int needGemValue = (int)(EFUtility.ConvertResourceToGem(rearmCost) * (float)GameSettingAssets.Instance.AutoTrapPercent);
            if (needGemValue < data.leftResource)
            {
                data.leftResource -= needGemValue;
                build.Dirty = true;
                return true;
            }
        }
        return false;
    }

    override public void Build(MapPos leftTop)
    {
        base.Build(leftTop);

        //清除上一次选取的位置
        if (!mContinuousBuild)
        {
            // Outside a continuous chain, a new placement starts with no preferred direction.
            mLastDirect = Direct.None;
        }
    }

    /// <summary>
    /// A newly placed trap starts armed. Below the town center's count limit for this type, or in
    /// edit mode, the next trap is offered at once, with mLastDirect passed by ref so the chosen
    /// side carries over; at the limit the chain ends.
    /// </summary>
    override protected void ConfirmBuild()
    {
        base.ConfirmBuild();

        mTTData = mBuildingData as TrapData;
        mTTData.effectEndTime = 1;
        mDirty = true;

        BuildingCountPreData ac = EFUtility.GetTownCenterLevelPreData().GetData(objectID);
        Dictionary<EFObjectID, int> ow = EFCamera.instance.activeSceneManager.GetBuildingOverview();
        if ((ow[objectID] < ac.count) || EFGlobal.instance.isEditMode)
        {
            mContinuousBuild = true;
            EFCamera.instance.buildSceneManager.ContinuousBuild(objectID, mBuildingRect, ref mLastDirect);
        }
        else
        {
            mContinuousBuild = false;
            EFCamera.instance.buildSceneManager.lastestBuilding = null;
        }
    }

    override protected void Move(MapPos delta)
    {
        base.Move(delta);

        //清除上一次选取的位置
        //当转移的时候不希望继续之前的布局了
        mLastDirect = Direct.None;
    }

    /// <summary>
    /// Only a failed trap can be rearmed; it is marked armed, changes state through the router and
    /// refreshes the build operate UI.
    /// </summary>
    public void Recover()
    {
        if (mCurState != EFStateID.STATE_Failure)
        {
            return;
        }

        mTTData.effectEndTime = 1;
        mDirty = true;

        MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, uID, uID);
        EFCamera.instance.buildSceneManager.UpdateBuildingOperate();
    }

    /// <summary>
    /// Replaces the base destroy handling entirely: it writes the current state back to the
    /// building data only when the two differ, then returns the animation to idle.
    /// </summary>
    override public void StateDestory(int senderID)
    {
        //再保存一次；
        if (mBuildingData.buildingState != (int)mCurState)
        {
            mBuildingData.buildingState = (int)mCurState;
            mDirty = true;
        }
        if (mAnim != null)
        {
             mAnim.SetIdle();
        }
    }

    /// <summary>
    /// Reveals the trap before the base attack runs.
    /// </summary>
    override public void StateAttack()
    {
        stealth = true;
        base.StateAttack();
    }

    /// <summary>
    /// A trap fires once: after the attack it is disarmed, set to Failure and hidden until rearmed.
    /// </summary>
    override public void AttackDelegate()
    {
        base.AttackDelegate();

        mTTData.effectEndTime = 0;
        mDirty = true;

        MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Failure, uID, uID);

        stealth = false;
    }

    /// <summary>
    ///  [*AutoRecycle使用必须添加此方法]
    /// </summary>
    public static void Clear()
    {
        mLastDirect = Direct.None;
        mContinuousBuild = false;
    }
}
