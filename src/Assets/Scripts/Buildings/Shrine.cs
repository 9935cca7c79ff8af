/*
 * Keeps a player's heroes in two slot lists, attack and defence, and spawns, moves and heals the
 * defending heroes around the building. Awake picks whose hero data to use from the active scene
 * and creates the collections. Outside the edit scene, Init and Reset run InitShrine, which
 * rebuilds per-hero HP state, fills the slots from each HeroData's stored 1-based indices, and
 * spawns defence heroes at the building or at their rally points. The hire, fire and defence
 * methods keep the slot lists and those indices in step, mark data dirty and raise hireComplete or
 * fireComplete. HP regrows from server time each frame in the build scene, and is computed once
 * per battle or replay by CheckRecoverInBattle, which may spend decoration resource.
 */
using ValvaTix;
using UnityEngine;
using System.Collections.Generic;

public class Shrine : EFBuilding
{
    /// <summary>
    /// Returns the shrine's own list, not a copy, so a caller that edits it changes the shrine's
    /// slots directly.
    /// </summary>
    public List<EFObjectID> slotHeroAttackList 
    {
        get 
        {
            return mSlotAttackHero;
        }
    }

    public List<EFObjectID> slotHeroDefenceList
    {
        get
        {
            return mSlotDefenceHero;
        }
    }

    /// <summary>
    /// Maps each hero type to its one spawned Hero object; OnCreateHero adds entries and
    /// FireDefence removes them.
    /// </summary>
    public Dictionary<EFObjectID, Hero> heroDict
    {
        get
        {
            return mPlayedHeroDict;
        }
    }

    public Dictionary<EFObjectID, HeroState> heroStateDict
    {
        get
        {
            return mHeroStateDict;
        }
    }

    private const string OPERATE_HINT = "OH_CALL";
    /// <summary>
    /// Set in Awake to the local player in build and edit scenes and to the opponent elsewhere;
    /// every hero lookup and write goes through its heroDict.
    /// </summary>
    protected PlayerData                            mPlayerData         = null;
    protected HeroPredefinedData                    mPreHeroData        = null;

    /// <summary>
    /// Entry i holds the hero in slot i + 1, and ID_None marks an empty slot; after InitSlot or
    /// CompleteUpgrade both lists are mOpenSlotCount long.
    /// </summary>
    public List<EFObjectID>                         mSlotAttackHero     = null;
    public List<EFObjectID>                         mSlotDefenceHero    = null;
    /// <summary>
    /// Holds at most one Hero per type, because OnCreateHero skips any type that is already
    /// present.
    /// </summary>
    protected Dictionary<EFObjectID, Hero>          mPlayedHeroDict     = null;
    /// <summary>
    /// Cleared and rebuilt from mPlayerData by InitHeroState, so it only covers heroes that existed
    /// at the last rebuild.
    /// </summary>
    protected Dictionary<EFObjectID, HeroState>     mHeroStateDict      = null;

    /// <summary>
    /// Avatar cells around the building, filled by UpdateMovePosList and sampled by
    /// GetHeroPosition; it stays empty until the building is placed, moved or initialised outside
    /// the edit scene.
    /// </summary>
    protected List<MapPos>                          mMovePosList        = null;
    protected int                                   mOpenSlotCount      = 0;
    /// <summary>
    /// The hero waiting for a rally point; Defence sets it and ConfirmDenfence reads it when the
    /// player confirms.
    /// </summary>
    protected EFObjectID                            mDefenceID          = 0;
    /// <summary>
    /// True only in XCLowLimitSceneManager scenes, and copied onto HeroData.friend whenever a hero
    /// is hired, spawned or healed.
    /// </summary>
    protected bool                                  mFriend             = false;

    public MapPos birthPoint
    {
        get
        {
            // Offsets the collider's left-top by the full collider width and half its height; a 6
            // by 6 collider at (10,10) gives (16,13).
            return mOldColliderRect.leftTop + new MapPos(mColliderWidth, mColliderHeight / 2);
        }
    }

    public bool CheckHasAttackHero()
    {
        // True as soon as any attack slot holds something other than ID_None; an all-empty or
        // zero-length list gives false.
        foreach (EFObjectID obj in mSlotAttackHero)
        {
            if (obj != EFObjectID.ID_None)
            {
                return true;
            }
        }
        return false;
    }

    protected override void Awake()
    {
        base.Awake();

        // Build and edit scenes show the local base, so any other scene, such as a battle or
        // replay, reads the opponent's heroes.
        if (EFCamera.instance.activeSceneManager is XCBuildSceneManager ||
            EFCamera.instance.activeSceneManager is XCEditSceneManager)
        {
            mPlayerData = XCPlayerManager.instance.Player;
        }
        else
        {
            mPlayerData = XCPlayerManager.instance.Opponent;
        }

        mFriend = (EFCamera.instance.activeSceneManager is XCLowLimitSceneManager) ? true : false;

        // The collections are created here rather than in Init, so Clear and every slot method
        // rely on Awake having run first.
        mPreHeroData = EFUtility.GetHeroPreData();
        mSlotAttackHero = new List<EFObjectID>();
        mSlotDefenceHero = new List<EFObjectID>();
        mPlayedHeroDict = new Dictionary<EFObjectID, Hero>();
        mHeroStateDict = new Dictionary<EFObjectID, HeroState>();
        mMovePosList = new List<MapPos>();
    }

    void Update()
    {
        // Heroes regrow HP continuously only in the build scene; battles and replays compute
        // recovery once in CheckRecoverInBattle.
        if (!(EFCamera.instance.activeSceneManager is XCBuildSceneManager))
        {
            return;
        }

        RecoverHero();
    }

    public override void Clear()
    {
        base.Clear();
        // Only the spawned-hero map is emptied; the Hero objects themselves are not destroyed
        // here.
        if (mPlayedHeroDict != null)
        {
            mPlayedHeroDict.Clear();
        }
    }

    protected override void InitWithPredefinedData()
    {
        base.InitWithPredefinedData();
    }

    public override void Init(ObjectData data)
    {
        base.Init(data);

        // The edit scene skips all hero setup, so slots stay empty and no heroes are spawned
        // there.
        if (EFCamera.instance.activeSceneManager is XCEditSceneManager) { return; }

        InitShrine();
    }

    public override void Reset()
    {
        base.Reset();

        if (EFCamera.instance.activeSceneManager is XCEditSceneManager) { return; }

        InitShrine();
    }

    private void InitShrine()
    {
        // HP state must exist before CreateHeroes reads state.isHealth, and InitSlot must fill the
        // slot lists before CreateHeroes walks them.
        InitHeroState();

        InitSlot();

        ShowOperateHint();

        XCSceneManager sceneManager = EFCamera.instance.activeSceneManager;
        // Low-limit scenes get the ring of move cells; the bag button is shown only when the scene
        // is also a build scene manager.
        if (sceneManager is XCLowLimitSceneManager)
        {
            UpdateMovePosList();
            if (sceneManager is XCBuildSceneManager)
            {
                BrareVioManager.instance.buildUI.btnOpenBag.SetActive(true);
            }
        }
        else if (sceneManager is XCHighLimitSceneManger)
        {
            // High-limit scenes settle pending recovery before heroes are spawned, so spawning
            // sees the final HP; only replays whose battle ID is 16 characters long skip this
            // step.
            if (!(sceneManager is XCReplaySceneManager) ||
                (XCPlayerManager.instance.battleData.BattleID.Length != 16))
            {
                CheckRecoverInBattle();
            }
        }
        CreateHeroes();
    }

    /// <summary>
    /// Outside high-limit scenes an attacker aims at a random cell from the move ring around the
    /// shrine rather than at the building itself.
    /// </summary>
    public override Vector3 GetAttackPosition(EFObject obj, MapPos startPos)
    {
        XCSceneManager sceneManager = EFCamera.instance.activeSceneManager;
        if (sceneManager is XCHighLimitSceneManger)
        {
            return base.GetAttackPosition(obj, startPos);
        }
        else
        {
            return EFUtility.MapPosToWorldPos(GetHeroPosition(), ObjectType.OT_Avatar);
        }
    }

    protected override void ConfirmBuild()
    {
        base.ConfirmBuild();
        // Placing the building changes its rectangles, so the move ring has to be rebuilt from the
        // new position.
        UpdateMovePosList();
    }

    /// <summary>
    /// A hero already in heroDict is left untouched; a new one starts at level 1 with full HP from
    /// its first upgrade entry, in no slot and with no rally point. It is also appended to
    /// SelfData.heros, and the HP state is rebuilt so that the new hero has a state entry.
    /// </summary>
    public void UnlockHeroData(EFObjectID objectID)
    {
        HeroBasePredefinedData preData = mPreHeroData.GetData(objectID);
        if (!mPlayerData.heroDict.ContainsKey(objectID))
        {
            HeroData data = new HeroData();
            data.objectID = (int)objectID;
            data.level = (WorseInt)1;
            data.defencePos = -1;
            data.slotIndex = 0;
            data.hp = (WorseInt)preData.upgradeData[0].hitPoints;
            data.exp = (WorseInt)0;
            data.IsDirty = true;

            mPlayerData.heroDict.Add(objectID, data);
            XCItemDataManager.Instance.SelfData.heros.Add(data);
            InitHeroState();
        }
    }

    public int GetHeroAttackCount()
    {
        BuildingPredefinedData preData = EFUtility.GetBuildingPredefinedData();
        // Reads m_HeroFightMax for the shrine's current level, the same value InitSlot uses as the
        // slot count.
        return (int)((preData.GetUpgradeData(objectID, level) as ShrineUpgradePredefinedData).m_HeroFightMax);
    }

    protected override void CompleteUpgrade()
    {
        base.CompleteUpgrade();

        // Every upgrade makes sure the Centurion exists; UnlockHeroData does nothing if it already
        // does.
        UnlockHeroData(EFObjectID.HID_Centurion);
        InitHeroState();
        ShowOperateHint();
        // On reaching level 1 the slots are created for the first time, the Centurion is hired for
        // attack, and a rally point placement is started for it.
        if (mLevel == 1)
        {
            BrareVioManager.instance.buildUI.btnOpenBag.gameObject.SetActive(true);
            InitSlot();
            HireAttack(EFObjectID.HID_Centurion);
            Defence(EFObjectID.HID_Centurion);
        }
        // The slots are grown to the new maximum while keeping their current occupants; lists of
        // length 2 with a new maximum of 3 each gain one ID_None.
        mOpenSlotCount = (int)((EFUtility.GetBuildingPredefinedData().GetUpgradeData(objectID, level) as ShrineUpgradePredefinedData).m_HeroFightMax);
        for (int i = mSlotDefenceHero.Count; i < mOpenSlotCount; i++)
        {
            mSlotDefenceHero.Add(EFObjectID.ID_None);
        }
        for (int i = mSlotAttackHero.Count; i < mOpenSlotCount; i++)
        {
            mSlotAttackHero.Add(EFObjectID.ID_None);
        }
    }

    protected override void CancelUpgrade()
    {
        base.CancelUpgrade();
        // Refreshes the operate hint after the upgrade state ends.
        ShowOperateHint();
    }

    protected override void Select()
    {
        base.Select();
    }

    protected override void UnSelect()
    {
        base.UnSelect();
        // Refreshes the operate hint when the building is deselected.
        ShowOperateHint();
    }

    protected override void CompleteMove()
    {
        base.CompleteMove();

        // The move ring follows the new position before any hero is repositioned.
        UpdateMovePosList();
        if (mPlayedHeroDict == null) 
        { 
            return; 
        }

        foreach (Hero hero in mPlayedHeroDict.Values)
        {
            // Heroes bound to a rally point stay where they are; only heroes based at the shrine
            // react to the move.
            if (hero.heroData.defencePos != -1)
            {
                continue;
            }
            // Pending delayed messages are dropped so they cannot overwrite the new state sent
            // just below.
            MessageRouter.instance.RemoveDelayedMessage(hero.uID);
            MapPos pos = EFUtility.WorldPosToMapPos(hero.transform.position, ObjectType.OT_Avatar);
            // A hero whose cell is still walkable simply seeks again; one left on a now-blocked
            // cell is placed on a random ring cell and set idle.
            if (AStarPath.instance.IsWalkable(pos))
            {
                MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, hero.uID, hero.uID, 0.0f);
            }
            else
            {
                hero.transform.position = EFUtility.MapPosToWorldPos(GetHeroPosition(), ObjectType.OT_Avatar);
                MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Idle, hero.uID, hero.uID, 0.0f);
            }
        }
    }

    public bool CheckHeroAlreadyFight(EFObjectID objectID)
    {
        HeroData data = null;
        if (mPlayerData.heroDict.TryGetValue(objectID, out data))
        {
            // The stored index only counts if the list entry at that index still names this hero,
            // so a stale index gives false; a hero not in heroDict also gives false.
            if (data.slotAttackIndex != 0 && mSlotAttackHero[data.slotAttackIndex - 1] == objectID)
            {
                return true;
            }
            return false;
        }
        return false;
    }

    public bool CheckHeroAlreadyDefence(EFObjectID objectID)
    {
        HeroData data = null;
        if (mPlayerData.heroDict.TryGetValue(objectID, out data))
        {
            if (data.slotIndex != 0 && mSlotDefenceHero[data.slotIndex - 1] == objectID)
            {
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Returns false if the hero is not owned or already sits in its defence slot. Otherwise it
    /// takes the first empty slot, or the last slot when all are full, and fires that slot's
    /// occupant. For [A, None, B] the hero goes to index 1 and slotIndex becomes 2.
    /// </summary>
    public bool HireDefence(EFObjectID objectID)
    {
        HeroData data = null;
        if (mPlayerData.heroDict.TryGetValue(objectID, out data))
        {
            int slotIndex = -1;
            bool alreadySlot = false;
            if (data.slotIndex != 0 && mSlotDefenceHero[data.slotIndex - 1] == objectID)
            {
                alreadySlot = true;
            }
            else
            {
                for (int i = 0; i < mSlotDefenceHero.Count; i++)
                {
                    if (mSlotDefenceHero[i] == EFObjectID.ID_None)
                    {
                        slotIndex = i;
                        break;
                    }
                }
                if (slotIndex == -1)
                {
                    slotIndex = mSlotDefenceHero.Count - 1;
                }
                EFObjectID replaceID = mSlotDefenceHero[slotIndex];

                // For an empty slot the ID passed here is ID_None, which has an effect only if
                // heroDict holds that key.
                FireDefence(replaceID);
            }
            if (alreadySlot)
            {
                return false;
            }

            mSlotDefenceHero[slotIndex] = objectID;
            data.slotIndex = slotIndex + 1;
            data.IsDirty = true;
            data.friend = mFriend;
            // The hired hero spawns at birthPoint with the shrine's uID as its camp, and
            // OnCreateHero does nothing if this type is already spawned.
            data.leftTopPos = EFUtility.TwoDimenToOneDimen(birthPoint, ObjectType.OT_Avatar);
            OnCreateHero(data, uID);
            if (hireComplete != null)
            {
                hireComplete(objectID);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses the same slot choice as HireDefence, using slotAttackIndex and the attack list, but
    /// spawns no hero object; it also returns false when the hero is unknown or already in its
    /// attack slot.
    /// </summary>
    public bool HireAttack(EFObjectID objectID)
    {
        HeroData data = null;
        if (mPlayerData.heroDict.TryGetValue(objectID, out data))
        {
            int slotIndex = -1;
            bool alreadySlot = false;
            if (data.slotAttackIndex != 0 && mSlotAttackHero[data.slotAttackIndex - 1] == objectID)
            {
                alreadySlot = true;
            }
            else
            {
                for (int i = 0; i < mSlotAttackHero.Count; i++)
                {
                    if (mSlotAttackHero[i] == EFObjectID.ID_None)
                    {
                        slotIndex = i;
                        break;
                    }
                }
                if (slotIndex == -1)
                {
                    slotIndex = mSlotAttackHero.Count - 1;
                }
                EFObjectID replaceID = mSlotAttackHero[slotIndex];

                FireAttack(replaceID);
            }
            if (alreadySlot)
            {
                return false;
            }

            mSlotAttackHero[slotIndex] = objectID;
            data.slotAttackIndex = slotIndex + 1;
            data.IsDirty = true;
            data.friend = mFriend;
            if (hireComplete != null)
            {
                hireComplete(objectID);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clears the defence slot when the stored index is within the open count, resets the index,
    /// and cancels any rally point. It then destroys the spawned Hero, removes it from
    /// mPlayedHeroDict and raises fireComplete. An unknown ID does nothing.
    /// </summary>
    public void FireDefence(EFObjectID objectID)
    {
        HeroData data = null;
        if (mPlayerData.heroDict.TryGetValue(objectID, out data))
        {
            if (data.slotIndex <= mOpenSlotCount)
            {
                mSlotDefenceHero[data.slotIndex - 1] = EFObjectID.ID_None;
            }
            data.slotIndex = 0;
            data.IsDirty = true;
            if (data.defencePos != -1)
            {
                CancelDefence(objectID);
            }

            Hero hero = null;
            if (mPlayedHeroDict.TryGetValue(objectID, out hero))
            {
                EFCamera.instance.activeSceneManager.DestroyObject(hero);
                mPlayedHeroDict.Remove(objectID);
            }
            if (fireComplete != null)
            {
                fireComplete(objectID);
            }
        }
    }

    /// <summary>
    /// Only the attack bookkeeping changes: the slot and index are cleared and fireComplete is
    /// raised, while any spawned Hero is left in place.
    /// </summary>
    public void FireAttack(EFObjectID objectID)
    {
        HeroData data = null;
        if (mPlayerData.heroDict.TryGetValue(objectID, out data))
        {
            if (data.slotAttackIndex <= mOpenSlotCount)
            {
                mSlotAttackHero[data.slotAttackIndex - 1] = EFObjectID.ID_None;
            }
            data.slotAttackIndex = 0;
            data.IsDirty = true;

            if (fireComplete != null)
            {
                fireComplete(objectID);
            }
        }
    }

    public void Defence(EFObjectID objectID)
    {
        mDefenceID = objectID;
        // The rally point starts at the camera centre; the hero is not hired for defence until the
        // rally point calls ConfirmDenfence.
        RallyPoint rallyPoint = EFCamera.instance.activeSceneManager.OnCreate(EFObjectID.BID_RallyPoint, EFCamera.instance.GetCenter()) as RallyPoint;
        rallyPoint.heroID = objectID;
        rallyPoint.confirmDefenceDel = new RallyPoint.ConfirmDefence(ConfirmDenfence);
    }

    /// <summary>
    /// Hires the pending hero for defence, which may spawn it at birthPoint, then binds it to the
    /// confirmed rally point's position. A spawned hero takes the rally point as its camp and is
    /// sent to seek it after pending messages are dropped.
    /// </summary>
    private void ConfirmDenfence(RallyPoint rp)
    {
        HeroData heroData = null;
        if (mPlayerData.heroDict.TryGetValue(mDefenceID, out heroData))
        {
            HireDefence((EFObjectID)heroData.objectID);
            heroData.defencePos = rp.BuildingData.leftTopPos;
            heroData.IsDirty = true;

            Hero hero = null;
            if (mPlayedHeroDict.TryGetValue(mDefenceID, out hero))
            {
                hero.campID = rp.uID;
                rp.heroID = mDefenceID;
                MessageRouter.instance.RemoveDelayedMessage(hero.uID);
                MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, hero.uID, hero.uID, 0.0f);
            }
        } 
    }

    /// <summary>
    /// Clears the saved rally position, then destroys every rally point bound to this hero. Before
    /// that, an active hero is returned to the shrine's camp and sent to seek, and a selected rally
    /// point is deselected so the build operate UI does not keep pointing at a destroyed object.
    /// </summary>
    public void CancelDefence(EFObjectID objectID)
    {
        HeroData data = null;
        if (mPlayerData.heroDict.TryGetValue(objectID, out data))
        {
            data.defencePos = -1;
            data.IsDirty = true;
        }

        List<EFObject> allRallyPoint = EFCamera.instance.activeSceneManager.GetObjectsFromType(EFObjectID.BID_RallyPoint, true);
        foreach (EFObject obj in allRallyPoint)
        {
            RallyPoint rallyPoint = obj as RallyPoint;
            if (rallyPoint == null)
            {
                continue;
            }

            if (rallyPoint.heroID == objectID)
            {
                if (rallyPoint.hero != null && rallyPoint.hero.gameObject.activeSelf)
                {
                    rallyPoint.hero.campID = uID;
                    MessageRouter.instance.RemoveDelayedMessage(rallyPoint.hero.uID);
                    MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, rallyPoint.hero.uID, rallyPoint.hero.uID, 0.0f);
                }

                if (EFCamera.instance.activeSceneManager.Selected == rallyPoint.gameObject)
                {
                    EFCamera.instance.buildSceneManager.Selected = null;
                    EFCamera.instance.buildSceneManager.UpdateBuildingOperate();
                }

                EFCamera.instance.activeSceneManager.DestroyObject(rallyPoint);
            }
        }
    }

    /// <summary>
    /// Raised with the hero type after a hire, and by CompleteRecoverHero after a hero heals.
    /// </summary>
    public delegate void HireCompleteDelegate(EFObjectID objectID);
    public HireCompleteDelegate hireComplete;

    /// <summary>
    /// Raised with the hero type after FireDefence or FireAttack acts on a known hero.
    /// </summary>
    public delegate void FireCompleteDelegate(EFObjectID objectID);
    public FireCompleteDelegate fireComplete;

    #region Create and Init

    /// <summary>
    /// Attack-slot heroes only get the friend flag here, and no object is created for them. Defence
    /// heroes with a rally position get a rally point created at it, with the hero spawned there if
    /// alive. Elsewhere, a healthy hero with no rally position spawns at birthPoint.
    /// </summary>
    private void CreateHeroes()
    {
        XCSceneManager sceneManager = EFCamera.instance.activeSceneManager;
        foreach (EFObjectID hero in mSlotAttackHero)
        {
            HeroData data = null;
            if (!mPlayerData.heroDict.TryGetValue(hero, out data))
            {
                continue;
            }
            
            data.friend = mFriend;
            
        }

        foreach (EFObjectID hero in mSlotDefenceHero)
        {
            HeroData data = null;
            if (!mPlayerData.heroDict.TryGetValue(hero, out data))
            {
                continue;
            }

            data.friend = mFriend;

            if (sceneManager is XCHighLimitSceneManger)
            {
		        // In high-limit scenes a defence hero without a rally position is never spawned,
		        // and liveness is judged by hp being nonzero rather than by HeroState.
		        if (data.defencePos == -1) { continue; }
		        RallyPoint rp = sceneManager.OnCreate(new BuildingData(97, 1,data.defencePos,EFStateID.STATE_Idle)) as RallyPoint;
		        if (data.hp != 0)
		        {
                    data.leftTopPos = EFUtility.TwoDimenToOneDimen(rp.GetHeroPosition(), ObjectType.OT_Avatar);
                    OnCreateHero(data, rp.uID);
		        }
		        rp.heroID = (EFObjectID)data.objectID;
            }
            else
            {
                HeroState state = null;
                // Outside high-limit scenes a hero needs a HeroState entry, and spawns only if
                // isHealth is true; the rally point is created whether or not the hero is healthy.
                if(!mHeroStateDict.TryGetValue(hero,out state))
                {
                    continue;
                }

                if (data.defencePos != -1)
                {
                    RallyPoint rp = sceneManager.OnCreate(new BuildingData(97, 1, data.defencePos, EFStateID.STATE_Idle)) as RallyPoint;
                    if (state.isHealth)
                    {
                        data.leftTopPos = EFUtility.TwoDimenToOneDimen(rp.GetHeroPosition(), ObjectType.OT_Avatar);
                        OnCreateHero(data, rp.uID);
                    }
                    rp.heroID = (EFObjectID)data.objectID;
                }
                else if (state.isHealth)
                {
                    data.leftTopPos = EFUtility.TwoDimenToOneDimen(birthPoint, ObjectType.OT_Avatar);
                    OnCreateHero(data, uID);
                }
            }
        }
    }

    /// <summary>
    /// Creates the scene object from the hero data, tags its camp, records it, and sends
    /// MSG_RESERVED_Enter to start its behaviour; a type already in mPlayedHeroDict is ignored.
    /// </summary>
    private void OnCreateHero(HeroData data, int campID)
    {
        if (!mPlayedHeroDict.ContainsKey((EFObjectID)data.objectID))
        {
            Hero hero = EFCamera.instance.activeSceneManager.OnCreate(data) as Hero;
            hero.campID = campID;
            mPlayedHeroDict.Add((EFObjectID)data.objectID, hero);
            MessageRouter.instance.SendMessage(EFMessageID.MSG_RESERVED_Enter, hero.uID, hero.uID, 0.0f);
        }
    }

    /// <summary>
    /// Rebuilds state for every owned hero: curHp from saved hp, totalHp from the upgrade entry for
    /// its star value at its level, and recoverPercent as 1 over GetRecover. With GetRecover 600
    /// and totalHp 1200, 300 time units regrow 300 / 600 * 1200 = 600 HP.
    /// </summary>
    private void InitHeroState()
    {
        mHeroStateDict.Clear();
        foreach (HeroData hero in mPlayerData.heroDict.Values)
        {
            EFObjectID objectID = (EFObjectID)hero.objectID;
            HeroState state = null;
            if (mHeroStateDict.TryGetValue(objectID, out state))
            {
                state.curHp = (int)hero.hp;
            }
            else
            {
                state = new HeroState();

                state.curHp = (int)hero.hp;
                HeroUpgradePredefinedData preData = mPreHeroData.GetData(objectID).GetUpgradeData((int)hero.starValue);
                int heroLevel = (int)hero.level;
                state.totalHp = (WorseInt)preData.GetHP(heroLevel);
                state.recoverPercent = 1.0f / preData.GetRecover(heroLevel);
                
                mHeroStateDict.Add(objectID, state);
            }
        }
    }

    /// <summary>
    /// Rebuilds both lists at the level's slot count and puts heroes back at their stored 1-based
    /// indices. An index beyond the count is reset to 0 and marked dirty; with 2 slots, a hero at
    /// slotIndex 3 loses its slot, and a defence hero also loses its rally position.
    /// </summary>
    private void InitSlot()
    {
        mSlotAttackHero.Clear();
        mSlotDefenceHero.Clear();

        BuildingPredefinedData preData = EFUtility.GetBuildingPredefinedData();
        mOpenSlotCount = (int)((preData.GetUpgradeData(objectID, level) as ShrineUpgradePredefinedData).m_HeroFightMax);
        for (int i = 0; i < mOpenSlotCount; i++)
        {
            mSlotAttackHero.Add(EFObjectID.ID_None);
            mSlotDefenceHero.Add(EFObjectID.ID_None);
        }
		
        foreach (HeroData hero in mPlayerData.heroDict.Values)
        {
            if (hero.slotIndex != 0)
            {
                EFObjectID objectID = (EFObjectID)hero.objectID;
                if (hero.slotIndex > mOpenSlotCount)
                {
                    hero.slotIndex = 0;
                    hero.defencePos = -1;
                    hero.IsDirty = true;
                }
                else
                {
                    mSlotDefenceHero[hero.slotIndex - 1] = objectID;
                }
            }
			
            if (hero.slotAttackIndex != 0)
            {
                EFObjectID objectID = (EFObjectID)hero.objectID;
                if (hero.slotAttackIndex > mOpenSlotCount)
                {
                    hero.slotAttackIndex = 0;
                    hero.IsDirty = true;
                }
                else
                {
                    mSlotAttackHero[hero.slotAttackIndex - 1] = objectID;
                }
            }
        }
    }

    #endregion

    #region HP Recover

    private void CheckRecoverInBattle()
    {
        // Collects each distinct hero in the defence slots, then the attack slots, so a hero in
        // both is processed once.
        List<EFObjectID> allHeroTypeList = new List<EFObjectID>();
        foreach (EFObjectID objectID in mSlotDefenceHero)
        {
            if (!allHeroTypeList.Contains(objectID))
            {
                allHeroTypeList.Add(objectID);
            }
        }
        foreach (EFObjectID objectID in mSlotAttackHero)
        {
            if (!allHeroTypeList.Contains(objectID))
            {
                allHeroTypeList.Add(objectID);
            }
        }
        foreach (EFObjectID heroID in allHeroTypeList)
        {
            HeroData data = null;
            if (mPlayerData.heroDict.TryGetValue(heroID, out data))
            {
                // A hero that is still alive is only healed when an opponent decoration can pay
                // for automatic recovery; a hero at 0 HP is always processed.
                if (data.hp != 0 && !CheckCanAutoRecoverHero())
                {
                    continue;
                }

                HeroState state = null;
                if (mHeroStateDict.TryGetValue(heroID, out state))
                {
                    int curTime = 0;
                    if (EFCamera.instance.activeSceneManager is XCBattleSceneManager)
                    {
                        // A battle stores the server time it used in battleData.InitTime, and a
                        // replay reads it back, so both compute the same HP.
                        curTime = (int)EFGlobal.ServerTimeStamp;
                        XCPlayerManager.instance.battleData.InitTime = curTime;
                    }else if (EFCamera.instance.activeSceneManager is XCReplaySceneManager)
                    {
                        curTime = XCPlayerManager.instance.battleData.InitTime;
                    }
                    int timeSpan = curTime - (int)data.recoverStartTime;
                    // Passive regrowth is elapsed time × recoverPercent × totalHp, rounded to the
                    // nearest integer.
                    int autoRecover = Mathf.RoundToInt(timeSpan * state.recoverPercent * (int)state.totalHp);
                    if (EFCamera.instance.activeSceneManager is XCBattleSceneManager ||
                        EFCamera.instance.activeSceneManager is XCReplaySceneManager)
                    {
                        // The HP still missing after passive regrowth, floored at 0, is offered to
                        // CheckHeroAutoRecover, which may pay decoration resource for part or all
                        // of it.
                        int needRecover = (int)state.totalHp - state.curHp - autoRecover;
                        if (needRecover < 0) { needRecover = 0; }
                        autoRecover += CheckHeroAutoRecover(needRecover, state);
                    }
                    // Saved hp is written back only when the result reaches totalHp; a partial
                    // recovery changes only the in-memory state.
                    state.curHp = (int)data.hp + autoRecover;
                    if (state.curHp >= (int)state.totalHp)
                    {
                        state.curHp = (int)state.totalHp;
                        data.hp = state.totalHp;
                        data.IsDirty = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when any AutoHero entry in the opponent's decoration list has leftResource above 0.
    /// </summary>
    private bool CheckCanAutoRecoverHero()
    {
        foreach (DecorationBinefitData data in XCPlayerManager.instance.Opponent.mGDecBinefit)
        {
            if (data.bineFit.effectType == DecorationBinefitType.AutoHero &&
                (int)(data.mBuild.BuildingData as SpcDecorationData).leftResource > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the first AutoHero entry in the list. It converts the missing HP into the time needed
    /// to regrow it, then into a gem cost scaled by AutoHeroPercent, and pays what leftResource
    /// allows. The HP returned is in proportion: for 300 HP needing 40 with 10 left, it pays 10 and
    /// returns 300 × 10 / 40 = 75. A cost of 0 returns the full amount for free, and no AutoHero
    /// entry returns 0.
    /// </summary>
    private int CheckHeroAutoRecover(int needRecoverHP, HeroState state)
    {
        if (needRecoverHP == 0)
        {
            return 0;
        }
        DecorationBinefit efficiency = null;
        EFDecoration decoration = null;
        int autoRecover = 0;
        foreach (DecorationBinefitData data in XCPlayerManager.instance.Opponent.mGDecBinefit)
        {
            if (data.bineFit.effectType == DecorationBinefitType.AutoHero)
            {
                decoration = data.mBuild;
                efficiency = data.bineFit;
                break;
            }
        }
        if (efficiency != null)
        {
            int autoRecoverTime = (int)(needRecoverHP / (state.recoverPercent * (int)state.totalHp));
            int costRes = (int)(EFUtility.ConvertTrainTimeToGem(autoRecoverTime) * GameSettingAssets.Instance.AutoHeroPercent);
            int fullRes = costRes;
            SpcDecorationData spc = decoration.BuildingData as SpcDecorationData;
            if (costRes > (int)spc.leftResource)
            {
                costRes = (int)spc.leftResource;
            }
            spc.leftResource = (WorseInt)((int)spc.leftResource - costRes);
            decoration.Dirty = true;
            autoRecover = fullRes > 0 ? needRecoverHP * costRes / fullRes : needRecoverHP;
        }
        return autoRecover;
    }

    /// <summary>
    /// Stores a new recovery start time and recomputes current HP in the same way as
    /// CheckRecoverInBattle, without any decoration payment; saved hp is updated only on full
    /// recovery.
    /// </summary>
    public void SetHeroRecoverTime(EFObjectID heroID, int recoverStartTime)
    {
        HeroState state = null;
        HeroData data = null;
        if (mPlayerData.heroDict.TryGetValue(heroID, out data) &&
           mHeroStateDict.TryGetValue(heroID, out state))
        {
            data.recoverStartTime = (WorseInt)recoverStartTime;
            int curTime = 0;
            if (EFCamera.instance.activeSceneManager is XCBattleSceneManager)
            {
                curTime = (int)EFGlobal.ServerTimeStamp;
                XCPlayerManager.instance.battleData.InitTime = curTime;
            }
            else if (EFCamera.instance.activeSceneManager is XCReplaySceneManager)
            {
                curTime = XCPlayerManager.instance.battleData.InitTime;
            }
            int timeSpan = curTime - (int)data.recoverStartTime;
            int autoRecover = Mathf.RoundToInt(timeSpan * state.recoverPercent * (int)state.totalHp);
            state.curHp = (int)data.hp + autoRecover;
            if (state.curHp >= (int)state.totalHp)
            {
                state.curHp = (int)state.totalHp;
                data.hp = state.totalHp;
                data.IsDirty = true;
            }
        }
    }

    /// <summary>
    /// Runs each frame in the build scene for heroes that are not yet healthy. It adds the regrowth
    /// since recoverStartTime to the saved hp and completes recovery once curHp reaches totalHp. A
    /// negative elapsed time leaves curHp unchanged.
    /// </summary>
    private void RecoverHero()
    {
        foreach (var kvp in mHeroStateDict)
        {
            HeroState state = kvp.Value;
            if (state.isHealth)
            {
                continue;
            }
            HeroData data = null;
            if (!mPlayerData.heroDict.TryGetValue(kvp.Key, out data))
            {
                continue;
            }
            int timeSpan = (int)EFGlobal.ServerTimeStamp - (int)data.recoverStartTime;

            double recoverHP = timeSpan * state.recoverPercent * (int)state.totalHp;
            if (recoverHP > 0)
            {
                // Regrowth above int.MaxValue is clamped to int.MaxValue before the cast, which
                // then triggers the full-HP branch below.
                state.curHp = recoverHP <= int.MaxValue ? 
                    (int)data.hp + (int)recoverHP : int.MaxValue;
            }
            if (state.curHp >= (int)state.totalHp)
            {
                state.curHp = (int)state.totalHp;
                CompleteRecoverHero(kvp.Key);
            }
        }
    }

    /// <summary>
    /// Writes full HP into both the state and the saved data, then re-spawns a hero that holds a
    /// defence slot, either at birthPoint or at its rally point. It then raises hireComplete so
    /// that listeners can refresh.
    /// </summary>
    private void CompleteRecoverHero(EFObjectID objectID)
    {
        HeroData data = null;
        HeroState state = null;
        if (mPlayerData.heroDict.TryGetValue(objectID, out data) && mHeroStateDict.TryGetValue(objectID, out state))
        {
            state.curHp = (int)state.totalHp;
            data.hp = state.totalHp;
            data.friend = mFriend;
            data.IsDirty = true;

            if (data.slotIndex != 0)
            {
                if (data.defencePos == -1)
                {
                    data.leftTopPos = EFUtility.TwoDimenToOneDimen(birthPoint, ObjectType.OT_Avatar);
                    OnCreateHero(data, uID);
                }
                else
                {
                    RallyPoint rp = null;
                    List<EFObject> allRallyPoint = EFCamera.instance.activeSceneManager.GetObjectsFromType(EFObjectID.BID_RallyPoint, true);
                    foreach (EFObject obj in allRallyPoint)
                    {
                        rp = obj as RallyPoint;
                        if (rp.heroID == objectID)
                        {
                            break;
                        }
                    }
                    if (rp != null)
                    {
                        data.leftTopPos = EFUtility.TwoDimenToOneDimen(rp.GetHeroPosition(), ObjectType.OT_Avatar);
                        OnCreateHero(data, rp.uID);
                        rp.heroID = objectID;
                    }
                }
            }
            if (hireComplete != null)
            {
                hireComplete(objectID);
            }
        }
    }
    #endregion

    #region Operate

    /// <summary>
    /// Only the build scene shows hints, and not while an upgrade is in progress.
    /// </summary>
    private void ShowOperateHint()
    {
        var v = EFCamera.instance.activeSceneManager;
        if (!(v is XCBuildSceneManager))
        {
            return;
        }

        if (mCurState == EFStateID.STATE_Upgrade)
        {
            return;
        }

        if (operateState == OperateState.Static)
        {

        }
    }

    /// <summary>
    /// Picks a cell uniformly, since Unity's integer Random.Range excludes the upper bound;
    /// UpdateMovePosList must have filled the list first.
    /// </summary>
    public MapPos GetHeroPosition()
    {
        int index = Random.Range(0, mMovePosList.Count);
        return mMovePosList[index];
    }

    /// <summary>
    /// Walks a grid that is width × 3 by height × 3 cells, starting a third of a unit left of and
    /// above the building's left-top corner. It keeps only the cells outside the collider
    /// rectangle, which is grown by one cell up and left and extended to the right and down. A 3 by
    /// 3 building yields 81 candidate cells before that exclusion.
    /// </summary>
    private void UpdateMovePosList()
    {
        mMovePosList.Clear();

        Vector3 startWorldPos = EFUtility.MapPosToWorldPos(mOldBuildingRect.leftTop, ObjectType.OT_Building);
        startWorldPos.x -= 0.33333333f;
        startWorldPos.z += 0.33333333f;
        MapPos startPos = EFUtility.WorldPosToMapPos(startWorldPos, ObjectType.OT_Avatar);
        MapRect rect = new MapRect(mOldColliderRect);
        rect.leftTop -= new MapPos(1, 1);
        rect.width += 1;
        rect.height += 2;

        for (int i = 0; i < mBuildingRect.width * 3; i++)
        {
            for (int j = 0; j < mBuildingRect.height * 3; j++)
            {
                MapPos pos = startPos + new MapPos(i, j);
                if (!rect.Contain(pos))
                {
                    mMovePosList.Add(pos);
                }
            }
        }
    }
    #endregion

    #region Fight
    /// <summary>
    /// 获取所有出战的英雄
    /// </summary>
    public void GetAvailableArmy(Dictionary<EFObjectID, WorseInt> dict)
    {
        // Adds a count of 1 for each healthy attack hero; because Dictionary.Add throws on a
        // duplicate key, the caller's dict must not already hold these hero IDs.
        foreach (EFObjectID heroID in mSlotAttackHero)
        {
            HeroState state = null;
            HeroData data = null;
            if (heroStateDict.TryGetValue(heroID, out state) &&
                mPlayerData.heroDict.TryGetValue(heroID, out data) &&
                state.isHealth)
            {
                dict.Add(heroID, (WorseInt)1);
            }
        }
    }
    #endregion

    /// <summary>
    /// Returns 0.05 only when the build scene has both a shrine of level 5 or above and a town
    /// centre of level 8 or above; otherwise it returns 0.
    /// </summary>
    internal static float GetPvpAddtionalEffect()
    {
        float btnValue = 0;
        XCBuildSceneManager buildSceneManager = EFCamera.instance.buildSceneManager;
        if (buildSceneManager != null)
        {
            Shrine shrineBuilding = buildSceneManager.shrine;
            TownCenter tc = buildSceneManager.townCenter;

            if (shrineBuilding != null &&
                tc != null &&
                shrineBuilding.level >= 5 &&
                tc.level >= 8)
            {
                btnValue = 0.05f;
            }
        }
        return btnValue;
    }
}
