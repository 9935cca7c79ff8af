/*
 * Shared base for battle-style scene managers. It counts destroyed targets, awards stars and
 * reports damage percent through abstract hooks that subclasses implement. Enter resets the
 * per-battle state, OnCreate wakes idle defenses, traps and rally points, and AttachStateMachine
 * picks each object's state machine by its ID range. StartBattle sends NPCs seeking, and EndBattle
 * idles units and defenses and drops all logic units. Spells are checked and created by the magic
 * methods and then run as logic objects inside FixedUpdateLogic.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class XCHighLimitSceneManger : XCSceneManager
{
    protected WorseInt mBattleStar;
    // of whole attackable buildings & defenses
    protected int mBuildingNum = 0;
    /// <summary>
    /// Count of destroyed targets; walls are never counted. Together with mBuildingNum it gives the
    /// damage percent.
    /// </summary>
    protected int mDestroyedNum = 0;
    /// <summary>
    /// Once-only flags for the 50% and 100% stars, so each threshold awards a star at most once per
    /// battle.
    /// </summary>
    protected bool mHalfDestroyed = false;
    protected bool mTotalDestroyed = false;
    protected bool mBattleStart = false;
    protected bool mBattleEnd = false;
    protected bool mTownCenterDestroyed = false;
    /// <summary>
    /// Request flag set by UpdateAI and consumed by DoUpdateAI. Several requests made before the
    /// next DoUpdateAI collapse into one pass.
    /// </summary>
    private bool mUpdateAI = false;

    /// <summary>
    /// Hooks called by ObjectDestroyed: the first gets the new star total, the second the truncated
    /// damage percent.
    /// </summary>
    protected abstract void UpdateStarCount( int star );
    protected abstract void UpdateDamagePercent( int percent );

    public int star
    {
        get { return mBattleStar; }
    }

    /// <summary>
    /// Town-center destruction adds 1000 to the percent. A 45% battle with the town center down
    /// scores 1045, so it ranks above any battle where the town center survived.
    /// </summary>
    public int score
    {
        get { return overallDamageRatio + (mTownCenterDestroyed ? 1000 : 0); }
    }

    /// <summary>
    /// The ratio is truncated rather than rounded: 13 of 40 targets is 32.5%, which becomes 32.
    /// </summary>
    public int overallDamageRatio
    {
        get
        {
            float ratio = (float)mDestroyedNum / (float)mBuildingNum;
            int percent = (int)( 100 * ratio );
            return percent;
        }
    }

    /// <summary>
    /// Base state is entered first, then every per-battle counter and flag is cleared. mBuildingNum
    /// is not touched here.
    /// </summary>
    public override void Enter()
    {
        base.Enter();

        mBattleStar = 0;
        mDestroyedNum = 0;
        mHalfDestroyed = false;
        mTotalDestroyed = false;
        mBattleStart = false;
        mBattleEnd = false;
        mTownCenterDestroyed = false;
        mUpdateAI = false;
    }

    /// <summary>
    /// After the base creates the objects, every idle defense, trap and rally point is sent a
    /// state-change message addressed to itself. Objects in any other state are left alone.
    /// </summary>
    public override void OnCreate(List<ObjectData> initData)
    {
        base.OnCreate(initData);
    
        foreach( KeyValuePair<int,EFObject> kv in mDictDefense )
        {
            EFObject obj = kv.Value;
            if( obj.State != EFStateID.STATE_Idle )
                continue;
            MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, obj.uID, obj.uID, 0);
        }

        foreach (EFObject obj in mDictTrap.Values)
        {
            if (obj.State != EFStateID.STATE_Idle)
                continue;
            MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, obj.uID, obj.uID, 0);
        }
        
        foreach (EFObject obj in mDictRallyPoint.Values)
        {
            if (obj.State != EFStateID.STATE_Idle)
                continue;
            MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, obj.uID, obj.uID, 0);
        }

    }

    public override void UpdateLogic()
    {
    }

    /// <summary>
    /// Only fixed-step logic runs in battle; UpdateLogic is deliberately empty. Logic state 0
    /// updates a unit, 1 removes it, and any other value skips it for this step.
    /// </summary>
    public override void FixedUpdateLogic()
    {
        base.FixedUpdateLogic();

        foreach (ILogicObject unit in _logicUnits)
        {
            switch (unit.LogicState)
            {
                case 0:
                    unit.UpdateLogic();
                    break;
                case 1:
                    RemoveLogicObject(unit);
                    break;
            }
        }
    }

    /// <summary>
    /// Chooses the state machine from the object's ID range. Soldier IDs are inclusive of
    /// AID_SoldierBegin, while hero IDs must be strictly between HeroBegin and HeroEnd. An ID in
    /// the hero range whose object is not a Hero gets no state machine at all.
    /// </summary>
    protected override void AttachStateMachine(EFObject obj)
    {
        if (obj.objectID == EFObjectID.AID_Worker
            || obj.objectID == EFObjectID.AID_Farmer)
        {
            EFStateMachine sm = obj.gameObject.AddComponent<NPCStateMachine>();
            obj.SetStateMachine(sm);
        }
        else if (obj.objectID >= EFObjectID.AID_SoldierBegin
                && obj.objectID < EFObjectID.AID_SoldierEnd)
        {
            // Soldiers use the battle-mode army machine. They get the enter message only while the
            // battle has not ended, so units spawned after EndBattle stay inactive.
            EFStateMachine sm = obj.gameObject.AddComponent<ArmyStateMachine_BattleMode>();
            obj.SetStateMachine(sm);
            if (!mBattleEnd)
                MessageRouter.instance.SendMessage(EFMessageID.MSG_RESERVED_Enter, obj.uID, obj.uID, 0);
        }
        else if (obj.objectID > EFObjectID.AID_HeroBegin
                && obj.objectID < EFObjectID.AID_HeroEnd)
        {
            Hero hero = obj as Hero;
            if (hero != null)
            {
                EFStateMachine sm = null;
                // Friendly heroes get the hero machine and the enter message. Enemy heroes reuse
                // the build-mode army machine and get no enter message.
                if (hero.friend) // friend
                {
                    sm = obj.gameObject.AddComponent<HeroStateMachine>();
                    obj.SetStateMachine(sm);
                    if (!mBattleEnd)
                        MessageRouter.instance.SendMessage(EFMessageID.MSG_RESERVED_Enter, obj.uID, obj.uID, 0);
                }
                else // enemy
                {
                    sm = obj.gameObject.AddComponent<ArmyStateMachine_BuildMode>();
                    obj.SetStateMachine(sm);
                }
            }
        }
        else if (obj.objectID >= EFObjectID.BID_XBowTower && obj.objectID < EFObjectID.BID_EmpireCastle ||
                 obj.objectID == EFObjectID.BID_BombTower || obj.objectID > EFObjectID.DID_TutMin && obj.objectID < EFObjectID.DID_TutMax ||
                 obj.objectID > EFObjectID.TID_Poison && obj.objectID < EFObjectID.TID_End)
        {
            // Towers in the range from BID_XBowTower up to but not including BID_EmpireCastle, the
            // bomb tower, and IDs strictly inside the tutorial and trap ranges all get the defence
            // machine. Anything unmatched below falls through to the generic building machine.
            EFStateMachine sm = obj.gameObject.AddComponent<DefenceStateMachine>();
            obj.SetStateMachine(sm);
        }
        else if (obj.objectID == EFObjectID.BID_EmpireCastle)
        {
            EFStateMachine sm = obj.gameObject.AddComponent<EmpireCastleStateMachine>();
            obj.SetStateMachine(sm);
        }
        else if (obj.objectID == EFObjectID.BID_RallyPoint)
        {
            EFStateMachine sm = obj.gameObject.AddComponent<RallyPointStateMachine>();
            obj.SetStateMachine(sm);
        }
        else
        {
            EFStateMachine sm = obj.gameObject.AddComponent<BuildingStateMachine>();
            obj.SetStateMachine(sm);
        }
    }

    /// <summary>
    /// NPCs that are null, inactive or already marked inBattle are skipped, so calling this twice
    /// sends no NPC into seek twice. Each remaining NPC is switched to seek and its pending delayed
    /// messages are dropped.
    /// </summary>
    public virtual void StartBattle()
    {
        mBattleStart = true;

        foreach (EFObject obj in mDictNpc.Values)
        {
            NPC npc = obj as NPC;
            if (npc == null || !npc.gameObject.activeSelf || npc.inBattle)
                continue;

            npc.inBattle = true;
            MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, npc.uID, npc.uID, 0);
            MessageRouter.instance.RemoveDelayedMessage(npc.uID);
        }
    }

    /// <summary>
    /// Own and enemy army units that are not destroyed lose their attacker lists and go idle.
    /// Defenses only go idle, and ones that are destroyed or upgrading are skipped. Logic units
    /// such as active spells are cleared last.
    /// </summary>
    public virtual void EndBattle()
    {
        mBattleEnd = true;

        foreach (EFObject obj in mDictArmy.Values)
        {
            if (obj.State == EFStateID.STATE_Destroy)
                continue;
            obj.ClearAttackerList();
            MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Idle, obj.uID, obj.uID, 0);
        }

        foreach (EFObject obj in mDictEnemyArmy.Values)
        {
            if (obj.State == EFStateID.STATE_Destroy)
                continue;
            obj.ClearAttackerList();
            MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Idle, obj.uID, obj.uID, 0);
        }

        foreach (EFObject obj in mDictDefense.Values)
        {
            if (obj.State == EFStateID.STATE_Destroy || obj.State == EFStateID.STATE_Upgrade)
                continue;
            MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Idle, obj.uID, obj.uID, 0);
        }

        if (empireCastle != null && empireCastle.State != EFStateID.STATE_Destroy)
        {
            MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Idle, empireCastle.uID, empireCastle.uID, 0);
        }

        ClearLogicUnits();
    }

    public void UpdateAI()
    {
        mUpdateAI = true;
    }

    /// <summary>
    /// Only enemy units already in seek are told to seek again, which makes them search for targets
    /// anew; units in any other state are untouched.
    /// </summary>
    protected void DoUpdateAI()
    {
        if (!mUpdateAI)
            return;
        mUpdateAI = false;

        MessageRouter router = MessageRouter.instance;

        foreach (EFObject obj in mDictEnemyArmy.Values)
        {
            if (obj.State == EFStateID.STATE_Seek)
            {
                // re search as needed
                router.SendSetStateMessage(EFStateID.STATE_Seek, obj.uID, obj.uID, 0);
            }
        }
    }

    /// <summary>
    /// Stars come from three independent checks. Destroying the town center gives one, crossing 50%
    /// gives one, and reaching exactly 100% gives one, so the maximum is three. With 20 targets,
    /// the 10th kill gives 50% and a star. If that kill is the town center, two stars are awarded
    /// in the same call.
    /// </summary>
    public void ObjectDestroyed( EFObject obj )
    {
        if( obj.objectID == EFObjectID.BID_Wall )
            return;

        mDestroyedNum += 1;

        if (obj.objectID == EFObjectID.BID_TownCenter )
        {
            UpdateAchievementState();
            UpdateStarCount(++mBattleStar);
            mTownCenterDestroyed = true;
        }
        
        // The same truncation as overallDamageRatio. With 100 targets, 99 kills show 99%, so 100%
        // only appears once every counted target is down.
        float ratio = (float)mDestroyedNum / (float)mBuildingNum;
        int percent = (int)(100 * ratio );
        UpdateDamagePercent( percent );

        if (percent >= 50 && !mHalfDestroyed)
        {
            UpdateAchievementState();
            UpdateStarCount(++mBattleStar);
            mHalfDestroyed = true;
        }

        // Unlike the town-center and half stars, the full-destruction star does not call
        // UpdateAchievementState; it fires TotalDestroyedEvent instead.
        if (percent == 100 && !mTotalDestroyed)
        {
            UpdateStarCount(++mBattleStar);
            mTotalDestroyed = true;
            TotalDestroyedEvent();
        }

    }

    protected virtual void TotalDestroyedEvent()
    {
    }

    protected virtual void UpdateAchievementState()
    {
    }

    public virtual AmbsysBattle ambsysBattle
    {
        get { return null; }
    }

    /// <summary>
    /// Rage is checked against the player's own army. Every other spell succeeds at once if the map
    /// cell is occupied; otherwise it needs an enemy unit within the spell's range. Without
    /// template data the cast is refused, and with no live unit in range, including an empty
    /// dictionary, it returns false.
    /// </summary>
    protected bool CanCastMagic( EFObjectID id, Vector3 pos, MapPos mp )
    {
        WorseDictionary<int, EFObject> dict;
        switch (id)
        {
            case EFObjectID.TMID_Rage:
                dict = mDictArmy;
                break;
            default:
                // rect check
                if (XCBuildingAreaManager.IsOccupancy( mp.x, mp.y ))
                    return true;

                dict = mDictEnemyArmy;
                break;
        }

        TemplePre entry = EFUtility.GetTemplePreData().GetData(id);
        if (entry == null)
            return false;

        float range = (float)entry.range;

        // ellipse check
        foreach (EFObject obj in dict.Values)
        {
            if (obj.State == EFStateID.STATE_Destroy)
                continue;
            if (EFUtility.InAttackRange(pos, obj.transform.position, range))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Results are appended to the caller's list. Friendly magic can hit only the player's own
    /// army, while hostile magic adds buildings first and then enemy army units, filtered by the
    /// spell's target type.
    /// </summary>
    internal void GetMagicAttackTargetList(ValvaTix.Magic magic, Vector3 pos, float radius, List<EFObject> targetList)
    {
        WorseDictionary<int, EFObject> dict;
        if (magic.IsFriend)
        {
            dict = mDictArmy;
        }
        else
        {
            dict = mDictEnemyArmy;

            GetBuildingTargetList(targetList, pos, radius);
        }

        GetArmyList(targetList, dict, magic.TargetType, pos, radius);
    }

    /// <summary>
    /// Returns false and adds nothing if the template data or the instantiated spell is missing. A
    /// successful spell becomes a logic object, so FixedUpdateLogic drives it until its state says
    /// to remove it.
    /// </summary>
    internal bool CastMagic( EFObjectID id, Vector3 pos, int level )
    {
        TemplePre entry = EFUtility.GetTemplePreData().GetData(id);
        if (entry == null)
            return false;

        ValvaTix.Magic magic = entry.Instantiate(pos);
        if (magic == null)
            return false;

        magic.Init(entry, level);

        AddLogicObject(magic);
        return true;
    }
}
