/*
 * Runs the attacker's side of a battle scene. Enter builds the deployable units from the player's
 * barracks army, an alliance castle if one exists, and stored magic. OnCreate then sets up
 * per-building rob components that decide how much of each resource can be looted. Input handlers
 * only queue deployment requests, and FixedUpdateLogic drains that queue on each logic step,
 * spending units, spawning avatars or casting magic, and starting the battle on the first
 * deployment. Each deployment updates the alive and remaining unit counts that end the battle,
 * and, while a replay recorder exists, assigns indexes that FlushRecords packs into a Base64
 * header plus recorded frames.
 */
using System.Collections.Generic;
using UnityEngine;
using EZReplay = ValvaTix.Replay;

public partial class XCBattleSceneManager : XCHighLimitSceneManger
{
    /// <summary>
    /// 添加到同一攻击单位之间的时间间隔在这个时间之内的是无效操作
    /// </summary>
    const float MIN_INERVAL = 0.1f;
    /// <summary>
    /// Half-width of the square searched around a touch during a held press; the loop in OnPress
    /// runs from -2 to 2, so it checks a 5x5 block of micro cells.
    /// </summary>
    const int RANGDOM_RANGE = 2;
    
    /// <summary>
    /// Time.time of the last deployment attempted by OnContinuePress; together with MIN_INERVAL it
    /// limits repeated deployments to one per 0.1 seconds.
    /// </summary>
    private float mLastCreateTime;
    /// <summary>
    /// Lootable totals, written by InitRobResource from the rob components after they are set up;
    /// the public properties expose them to other code.
    /// </summary>
    private int mCanRobGoldCount;
    private int mCanRobFoodCount;
    private int mCanRobGemCount;
    /// <summary>
    /// Set by OnSearchOpponentComplete; FindNext does nothing until it is true and clears it again
    /// after starting the next search.
    /// </summary>
    private bool mFindOpponent;
    /// <summary>
    /// Units still available to deploy: summed from barracks and magic storage in Enter, lowered by
    /// one for each recorded soldier, magic or hero deployment. CheckAliveArmy ends the battle once
    /// both this and mAliveArmyCount are at or below zero.
    /// </summary>
    private int mTotalArmyCount;
    /// <summary>
    /// Units on the field: raised by RecordAgent and by friendly summons, lowered by SoldierDead.
    /// </summary>
    private int mAliveArmyCount;
    /// <summary>
    /// True while an alliance castle agent exists and has not been deployed; it lets OnPress accept
    /// a press even when mTotalArmyCount is zero.
    /// </summary>
    private bool mHasFriendAlied;

    /// <summary>
    /// Resource buildings sorted by type in InitRobResourceNum from mDictResource;
    /// GetRobResourceNum sums the rob amounts of their components.
    /// </summary>
    private List<ResourceGarage> mGoldGarages;
    private List<ResourceGarage> mFoodGarages;
    private List<ResourceGarage> mGemGarages;
    private List<ResourceCollector> mGoldCollectors;
    private List<ResourceCollector> mFoodCollectors;
    /// <summary>
    /// Pending deployments. OnPress appends to it and FixedUpdateLogic processes and clears it, so
    /// units are created on the fixed logic step and not inside the input callback.
    /// </summary>
    private List<CreateArmy> mCreateArmyList;
    /// <summary>
    /// These fields are assigned from and returned as int, so WorseInt converts both ways.
    /// </summary>
    private WorseInt mGoldPlundered = 0;
    private WorseInt mFoodPlundered = 0;
    private WorseInt mGemPlundered = 0;
    /// <summary>
    /// Index into mMilitary chosen by SelectAUAgent; Enter sets it to -1, and OnPress rejects any
    /// value outside the array.
    /// </summary>
    private int mSelectedIndex;
    /// <summary>
    /// 可操作兵种
    /// </summary>
    private AUAgent[] mMilitary;

    /// <summary>
    /// Set whenever a replay entry is recorded; FlushRecords writes the agent table only while it
    /// is set, then clears it.
    /// </summary>
    private bool mDirtyAgent;
    /// <summary>
    /// Counters that hand out sequential replay indexes to agents first recorded while their
    /// m_Index is still 0x20000000; GetAttackerArmy sizes its unit array from the sum of both
    /// counters.
    /// </summary>
    private uint mLastAgentIndex;
    private uint mLastHeroIndex;
    /// <summary>
    /// Null until StartRecord creates it; every RecordAgent overload, FlushRecords and the per-step
    /// NextFrame call skip their recording work while it is null.
    /// </summary>
    private EZReplay.Recorder mRecorder;
    /// <summary>
    /// True while a press is held: OnContinuePress sets it and OnRelease clears it. It makes OnDrag
    /// keep deploying and makes OnPress scatter positions.
    /// </summary>
    private bool mConCraeteArmy;

    /// <summary>
    /// Returns the same array that FixedUpdateLogic and FlushRecords read, not a copy.
    /// </summary>
    public AUAgent[] military { get { return mMilitary; } }

    /// <summary>
    /// 可攻打的金矿数量
    /// </summary>
    public int canRobGoldCount { get { return mCanRobGoldCount; } set { mCanRobGoldCount = value; } }

    /// <summary>
    /// 可攻打的粮食数
    /// </summary>
    public int canRobFoodCount { get { return mCanRobFoodCount; } set { mCanRobFoodCount = value; } }

    /// <summary>
    /// 可攻打的宝石箱数量
    /// </summary>
    public int canRobGemCount { get { return mCanRobGemCount; } set { mCanRobGemCount = value; } }

    /// <summary>
    /// 已获取的金矿数
    /// </summary>
    public int goldPlundered { get { return mGoldPlundered; } set { mGoldPlundered = value; } }

    /// <summary>
    /// 已获取的粮食数
    /// </summary>
    public int foodPlundered { get { return mFoodPlundered; } set { mFoodPlundered = value; } }

    /// <summary>
    /// 已获取宝石箱数量
    /// </summary>
    public int gemPlundered { get { return mGemPlundered; } set { mGemPlundered = value; } }
    
    /// <summary>
    /// 剩余兵种数
    /// </summary>
    public int aliveArmyCount { get { return mAliveArmyCount; } set { mAliveArmyCount = value; } }

    /// <summary>
    /// Created in Enter only when the ambush toggles allow it; otherwise it stays null.
    /// </summary>
    private AmbsysBattle _ambsysBattle;

    /// <summary>
    /// Calls Init on the stored instance on every read before returning it, and returns null when
    /// Enter did not create one.
    /// </summary>
    public override AmbsysBattle ambsysBattle
    {
        get
        {
            if (_ambsysBattle != null)
            {
                _ambsysBattle.Init();
                return _ambsysBattle;
            }
            return null;
        }
    }

    /// <summary>
    /// 选中要选择的兵
    /// </summary>
    /// <param name="index"></param>
    public void SelectAUAgent(int index)
    {
        // No range check here; OnPress validates the index against mMilitary.Length before using
        // it.
        mSelectedIndex = index;
    }

    /// <summary>
    /// 场景调入，初始化变量
    /// </summary>
    public override void Enter()
    {
        // The base scene is entered first, and then every per-battle field is reset, so nothing
        // carries over from an earlier battle.
        base.Enter(); 
        // -1 means nothing is selected, so the first press shows the select-soldier tip.
        mSelectedIndex = -1;
        mDirtyAgent = false;
        mLastAgentIndex = 0;
        mLastHeroIndex = 0;
        // The lists are created here and only cleared in Exit, so Exit expects Enter to have run
        // first.
        mGoldGarages = new List<ResourceGarage>();
        mFoodGarages = new List<ResourceGarage>();
        mGemGarages = new List<ResourceGarage>();
        mGoldCollectors = new List<ResourceCollector>();
        mFoodCollectors = new List<ResourceCollector>();
        mCreateArmyList = new List<CreateArmy>();
        mCanRobGoldCount = 0;
        mCanRobFoodCount = 0;
        mGoldPlundered = 0;
        mFoodPlundered = 0;
        mGemPlundered = 0;
        mFindOpponent = false;
        mAliveArmyCount = 0;
        mTotalArmyCount = 0;
        mHasFriendAlied = false;
        mRecorder = null;
        XCBuildSceneManager mgr = EFCamera.instance.buildSceneManager;

        List<AUAgent> agents = new List<AUAgent>();
        // Each barracks entry becomes one agent carrying its count. For example, entries of 10 and
        // 5 make two agents and a mTotalArmyCount of 15.
        foreach( KeyValuePair<EFObjectID, WorseInt> kv in mgr.GetMilitary())
        {
            agents.Add(new AUAgent(kv.Key, kv.Value));

            mTotalArmyCount += kv.Value;
        }

        // The alliance castle is added as a single agent. Its count is not added to
        // mTotalArmyCount; mHasFriendAlied tracks it instead.
        if (mgr.empireCastle.militaryList.Count > 0)
        {
            agents.Add(new AUAgent(EFObjectID.BID_SmallCastle, 1));
            mHasFriendAlied = true;
        }
        
        // Magic agents are appended after the soldiers and the castle, and their counts also go
        // into mTotalArmyCount. The order here fixes the indexes that selection and the battle UI
        // use.
        foreach( ArmyData ad in XCPlayerManager.instance.mMagicData.storageList)
        {
            int num = ad.num;
            agents.Add(new AUAgent((EFObjectID)ad.avatar_id, num));

            mTotalArmyCount += num;
        }
        mMilitary = agents.ToArray();
        // Exit removes this handler again.
        EFGameManager.instance.searchOpponentComplete += OnSearchOpponentComplete;

        // Cleared first so that it stays null whenever the toggle checks below do not create one.
        _ambsysBattle = null;
        GameSettingAssets gsa = GameSettingAssets.Instance;
        // Normal battles need only the Ambuse toggle, city battles also need CWAmbuse, and any
        // other mode gets no ambush system.
        if (gsa.HasToggle(GameSettingAssets.ToggleConfig.TType.Ambuse))
        {
            switch (BrareVioManager.instance.currentMode)
            {
                case GameMode.MODE_Battle:
                    _ambsysBattle = new AmbsysBattle(this);
                    break;
                case GameMode.MODE_CITY_Battle:
                    if (gsa.HasToggle(GameSettingAssets.ToggleConfig.TType.CWAmbuse))
                    {
                        _ambsysBattle = new AmbsysBattle(this);
                    }
                    break;
            }
        }
    }
    
    /// <summary>
    /// 场景调离，清理操作
    /// </summary>
    public override void Exit()
    {
        base.Exit();
        // Enter rebuilds the unit array, and the lists are emptied so the next battle starts from
        // nothing.
        mMilitary = null;
        mGoldGarages.Clear();
        mFoodGarages.Clear();
        mGemGarages.Clear();
        mGoldCollectors.Clear();
        mFoodCollectors.Clear();
        mCreateArmyList.Clear();
        mRecorder = null;
        // Unsubscribes only while the event has any handler at all.
        if (EFGameManager.instance.searchOpponentComplete != null)
        {
            EFGameManager.instance.searchOpponentComplete -= OnSearchOpponentComplete;
        }
        XCBuildingAreaManager.instance.Clear();
        _ambsysBattle = null;
    }

    public override void OnCreate(List<ObjectData> initData)
    {
        base.OnCreate(initData);
        // Runs after base.OnCreate has handled initData, and then prepares opponent levels and
        // loot for this battle.
        mBuildingNum = GetBattleBuildingCountExceptWall();
        mOpponentData.InitLevel();
        InitRobResource();
        XCBuildingAreaManager.instance.UpdateGraphBattle();
    }

    protected void InitRobResource()
    {
        // The opponent's totals are assigned to buildings before InitRobResourceNum, which
        // computes rob amounts from those buildings' capacities.
        AssignResourceToStorages(Resource.RESOURCE_Gold, mOpponentData.GetGold());
        AssignResourceToStorages(Resource.RESOURCE_Food, mOpponentData.GetFood());
        AssignResourceToStorages(Resource.RESOURCE_Diamond, mOpponentData.GetGem());
        InitRobResourceNum();

        // Read only after InitRobResourceNum has attached rob components; GetRobResourceNum skips
        // buildings whose component is null.
        mCanRobGoldCount = GetRobResourceNum(Resource.RESOURCE_Gold);
        mCanRobFoodCount = GetRobResourceNum(Resource.RESOURCE_Food);
        mCanRobGemCount = GetRobResourceNum(Resource.RESOURCE_Diamond);
    }

    /// <summary>
    /// 创建兵的具体响应方法
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="hitPos"></param>
    public override void OnPress(GameObject obj, Vector3 hitPos)
    {
        //创建兵操作
        if (mSelectedIndex < 0 || mSelectedIndex >= mMilitary.Length)
        {
            // Rejects the press when nothing valid is selected.
            EFGlobal.instance.popupTips.PushTipDefault(COCLocalization.L.SCM_SELECTSOLDIER);
            return;
        }

        // Rejects the press when no units remain and no alliance castle is waiting to be deployed.
        if (mTotalArmyCount <= 0 && !mHasFriendAlied)
        {
            EFGlobal.instance.popupTips.PushTipDefaultAlone(COCLocalization.L.SCM_NOREADYARMY);
            return;
        }

        // An agent with nothing left cannot be deployed.
        AUAgent aua = mMilitary[mSelectedIndex];
        if (aua.IsEmpty)
        {
            EFGlobal.instance.popupTips.PushTipDefaultAlone(COCLocalization.L.SCM_DIFFERENTUNIT);
            return;
        }

        // Position on the building grid, used for the occupancy test and for magic checks.
        MapPos macroPos = EFUtility.WorldPosToMapPos(hitPos, ObjectType.OT_Building);
        EFObjectID id = aua.Id;
        // Magic ids lie strictly between MMID_MagicStart and MMID_MagicEnd. Magic is checked with
        // CanCastMagic and skips the building-occupancy test.
        if (id > EFObjectID.MMID_MagicStart && id < EFObjectID.MMID_MagicEnd)
        {
            if (!CanCastMagic(id, hitPos, macroPos))
            {
                EFGlobal.instance.popupTips.PushTipDefault(COCLocalization.L.SCM_INVALIDCAST);
                return;
            }
        }
        else if (XCBuildingAreaManager.IsOccupancy(macroPos.x, macroPos.y))
        {
            // On an occupied cell, if the findNearbyEmptySpace setting is on, FindNearbyEmptySpace
            // may move hitPos by ref to a free spot. Otherwise, or when no spot is found, the
            // press is rejected and the grid animation plays.
            if (!XCSaveDataManager.instance.configData.findNearbyEmptySpace || !XCBuildingAreaManager.FindNearbyEmptySpace(macroPos.x, macroPos.y, ref hitPos))
            {
                EFGlobal.instance.popupTips.PushTipDefault(COCLocalization.L.SCM_INVALIDLOCTION);
                XCBuildingAreaManager.instance.AnimGraphBattle();
                return;
            }
        }
        
        // Recomputed on the avatar grid from the possibly moved hitPos, then clamped. An
        // unwalkable cell is swapped for a walkable neighbour.
        macroPos = EFUtility.WorldPosToMapPos(hitPos, ObjectType.OT_Avatar);
        macroPos.SubClamp();
        if (!AStarPath.instance.IsWalkable(macroPos))
        {
            macroPos = AStarPath.instance.GetWalkableSurround(macroPos);
        }

        // During a held press, picks a random cell from the 5x5 block that is walkable and whose
        // building cell is free, so repeated drops spread out. If no cell qualifies, the computed
        // position is kept.
        if (mConCraeteArmy)
        {
            List<MapPos> mAvailableMicros = new List<MapPos>();
            const int HALF = RANGDOM_RANGE;
            for (int i = -HALF; i != HALF + 1; ++i)
            {
                for (int j = -HALF; j != HALF + 1; ++j)
                {
                    MapPos pz = new MapPos(macroPos.x + i, macroPos.y + j);
                    if (pz.IsSubOverflow)
                        continue;

                    // Converts the micro cell back to the building grid so the occupancy test uses
                    // the same grid as above.
                    MapPos mp = EFUtility.ConvertMicroToMacro(pz);
                    if (!XCBuildingAreaManager.IsOccupancy(mp.x, mp.y)
                        && AStarPath.instance.IsWalkable(pz))
                        mAvailableMicros.Add(pz);
                }
            }
            int count = mAvailableMicros.Count;
            if (count > 0)
                macroPos = mAvailableMicros[Random.Range(0, count)];
        }
        // Only queued here; FixedUpdateLogic consumes the agent and may still drop the request if
        // nothing is left.
        mCreateArmyList.Add(new CreateArmy { index = mSelectedIndex, pos = macroPos });
    }

    public override void OnContinuePress(GameObject obj, Vector3 hitPos)
    {
        // Throttle: with the last drop at 1.00 s, calls at 1.05 s return early, and one at 1.10 s
        // goes through.
        if (Time.time < mLastCreateTime + MIN_INERVAL)
            return;

        // Set before OnPress so that the press scatters its position.
        mConCraeteArmy = true;
        OnPress(obj, hitPos);
        // Updated even when OnPress rejected the press, so rejected attempts are throttled too.
        mLastCreateTime = Time.time;
    }

    public override void OnRelease()
    {
        mConCraeteArmy = false;
    }

    /// <summary>
    /// While a press is held, the drag deploys more units and returns true; otherwise it returns
    /// false and does nothing.
    /// </summary>
    public override bool OnDrag(GameObject obj, Vector3 hitPos)
    {
        if (mConCraeteArmy)
        {
            OnContinuePress(obj, hitPos);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fills every null or destroyed slot in list with a new avatar placed on a random walkable
    /// cell near origin, writes the new objects back into list, and returns how many were created.
    /// </summary>
    public static int SummonAround(XCHighLimitSceneManger mgr, Vector3 origin, EFObjectID id, int level, bool friend, EFObject[] list)
    {
        List<MapPos> mAvailableMicros = null;
        int lastMicro = 0;
        EFRandom random = null;
        int num = 0;

        XCEffectManager em = null;
        for (int i = 0; i < list.Length; ++i)
        {
            EFObject eo = list[i];
            // Slots holding a live object are left alone.
            if (eo != null && eo.State != EFStateID.STATE_Destroy)
                continue;

            // The candidate cells are built only when the first slot needs filling, so no grid
            // work is done when every slot is alive.
            if (mAvailableMicros == null)
            {
                AStarPath app = AStarPath.instance;
                MapPos macroPos = EFUtility.WorldPosToMapPos(origin, ObjectType.OT_Avatar);
                macroPos.SubClamp();
                if (!app.IsWalkable(macroPos))
                {
                    macroPos = app.GetWalkableSurround(macroPos);
                }
                mAvailableMicros = new List<MapPos>();
                // Offsets run from -4 to 5, a 10x10 block that reaches one cell further on the
                // positive side.
                const int MINUS1 = -4;
                const int PLUS1 = 6;
                for (int l = MINUS1; l < PLUS1; ++l)
                {
                    for (int j = MINUS1; j < PLUS1; ++j)
                    {
                        MapPos pz = new MapPos(macroPos.x + l, macroPos.y + j);
                        if (pz.IsSubOverflow)
                            continue;
                        if (app.IsWalkable(pz))
                            mAvailableMicros.Add(pz);
                    }
                }
                // With no walkable cell, returns 0 before anything is created and without calling
                // UpdateAI.
                lastMicro = mAvailableMicros.Count - 1;
                if (lastMicro < 0)
                    return 0;
                random = RandomManager.instance.Get();
                em = XCEffectManager.instance;
            }

            // Every summon in this call draws from the same candidate list and random source.
            list[i] = eo = mgr.OnCreate(new AvatarData
                {
                    objectID = (int)id,
					leftTopPos = EFUtility.TwoDimenToOneDimen(mAvailableMicros[random.Rand(0, lastMicro)], ObjectType.OT_Avatar),
                    friend = friend,
                    level = level
                });
            Transform trans = eo.transform;
            // Plays the recall effect at the new avatar and passes its transform.
            em.EffectRecall(trans.position, trans);
            ++num;
        }
        // Runs once after the loop, even when every slot was alive.
        mgr.UpdateAI();
        return num;
    }

    public override void OnSupportCall(EFObjectID armyId, int level, Vector3 originPos, bool friend, EFObject[] callArmyList, int formType)
    {
        // Only friendly summons raise mAliveArmyCount, so CheckAliveArmy waits for them to die;
        // enemy summons are not counted.
        int num = SummonAround(this, originPos, armyId, level, friend, callArmyList);
        if (friend && num > 0)
        {
            mAliveArmyCount += num;
        }
    }

    public override void FixedUpdateLogic()
    {
        base.FixedUpdateLogic();

        // All deployment work, including the real battle start, happens only on steps that have
        // queued requests.
        if (mCreateArmyList.Count > 0)
        {
            XCPlayerManager pm = XCPlayerManager.instance;
            PlayerData pd = pm.Player;
            AUAgent[] ma = mMilitary;
            EFGameManager gameMgr = EFGameManager.instance;

            // City battles report to the city battle UI, and all other battle types use the normal
            // battle UI.
            BattleUI bui = gameMgr.battleType == EFGameManager.BattleType.CityBattle ?
                BrareVioManager.instance.cityBattleUI : BrareVioManager.instance.battleUI;

            // 一定要在召唤效果创建之前改变，因为召唤效果里有一个攻击范围值会依赖于此
            gameMgr.BattleRealStart();

            // Requests are handled in the order the presses were queued.
            for (int i = 0; i < mCreateArmyList.Count; ++i)
            {
                CreateArmy ca = mCreateArmyList[i];
                AUAgent aua = ma[ca.index];
                // A return of -1 drops the request. Any other value is the remaining count, which
                // is passed to the UI at the end.
                int left = aua.TryConsume();
                if (left == -1)
                    continue;
                EFObjectID id = aua.Id;
                int pos = EFUtility.TwoDimenToOneDimen(ca.pos, ObjectType.OT_Avatar);
                // Ids below MMID_MagicStart create avatars; all others go down the magic path.
                if (id < EFObjectID.MMID_MagicStart)
                {
                    AvatarData ad;
                    // Heroes, in the inclusive range HID_AbleCommander..HID_RoyalGuard, reuse the
                    // player's stored hero data with a new position and are recorded with the hero
                    // overload.
                    if (id >= EFObjectID.HID_AbleCommander && id <= EFObjectID.HID_RoyalGuard)
                    {
                        ad = pd.heroDict[id];
                        ad.leftTopPos = pos;
                        RecordAgent(aua, (HeroData)ad);
                    }
                    else
                    {
                        ad = new AvatarData
                            {
                                objectID = (int)id,
                                friend = true,
                                leftTopPos = pos
                            };
                        // Deploying the castle takes its level from the guild banner, clears
                        // mHasFriendAlied and sets m_Index to 0xFF, which FlushRecords reports as
                        // "castle". It does not call RecordAgent, so the army counts do not
                        // change.
                        if (id == EFObjectID.BID_SmallCastle)
                        {
                            ad.level = mPlayerData.GuildInfo.BannerId;
                            mHasFriendAlied = false;
                            aua.m_Index = 0xFF;
                        }
                        else
                        {
                            // Soldiers take the player's soldier level and are removed from the
                            // build scene's army. Storage is consumed only outside try battles.
                            ad.level = mPlayerData.GetSoldierLevel(id);
                            EFCamera.instance.buildSceneManager.DestroyArmy(id);
                            if (gameMgr.battleType != EFGameManager.BattleType.TryBattle)
                            {
                                pm.mArmyData.UseStorage(id);
                            }
                            RecordAgent(aua, pos);
                        }
                    }
                    OnCreate(ad);
                }
                else
                {
                    // When the cast fails, storage use, recording and the UI update are skipped,
                    // although TryConsume has already run for this request.
                    int lv = pd.GetMagicLevel(id);
                    if (!CastMagic(id, EFUtility.MapPosToWorldPos(ca.pos, ObjectType.OT_Avatar), lv))
                    {
                        continue;
                    }
                    if (gameMgr.battleType != EFGameManager.BattleType.TryBattle)
                    {
                        pm.mMagicData.UseStorage(id);
                    }
                    RecordAgent(aua, pos);
                }
                // The UI gets the agent index and its remaining count.
                bui.OnCreateSoldier(ca.index, left);
            }
            // Cleared after the loop so each request is processed once.
            mCreateArmyList.Clear();
            UpdateAI();
            // The first step that processes deployments plays the grid animation and starts the
            // battle, while mBattleStart is still false.
            if (!mBattleStart)
            {
                XCBuildingAreaManager.instance.AnimGraphBattle();
                StartBattle();
            }
        }

        // The recorder advances once per logic step, with or without deployments, so recorded
        // frames line up with logic ticks.
        if (mRecorder != null)
        {
            mRecorder.NextFrame();
        }
        DoUpdateAI();
    }

    /// <summary>
    /// 计算成就点
    /// </summary>
    /// <returns></returns>
    public int CalcAcheivementPoint()
    {
        EFGameManager gm = EFGameManager.instance;
        // Local and try battles give no points. Real battles index AttackPoints by the star count,
        // for example 2 stars reads AttackPoints[2]. Any other case gives 0.
        if (gm.battleType == EFGameManager.BattleType.LocalBattle || gm.battleType == EFGameManager.BattleType.TryBattle)
        {
            return 0;
        }
        else if (gm.IsRealBattle)
        {
            return XCPlayerManager.instance.battleData.AttackPoints[(int)mBattleStar];
        }
        return 0;
    }

    public void FindNext()
    {
        // Runs as the cloud fade callback set by FindOpponent, and acts only after the previous
        // search has reported completion.
        if (mFindOpponent)
        {
            Clear();
            // The avatar id counter and the random manager are reset so the next opponent's scene
            // starts from the same initial state.
            refUID_Avatar = AVATAR_UID_MIN;
            EFGameManager.instance.SearchNextOpponet();
            mFindOpponent = false;
            BrareVioManager.instance.battleUI.enabled = false;
            RandomManager.instance.Reset();
        }
    }

    /// <summary>
    /// 搜索对手完成
    /// </summary>
    private void OnSearchOpponentComplete()
    {
        mFindOpponent = true;
    }

    /// <summary>
    /// 初始化可获取资源情况
    /// </summary>
    private void InitRobResourceNum()
    {
        mGoldGarages.Clear();
        mFoodGarages.Clear();
        mGemGarages.Clear();
        mGoldCollectors.Clear();
        mFoodCollectors.Clear();
        // Buildings of any other id are ignored. The "as" casts give null when an object is not of
        // the expected component type.
        foreach (EFObject eo in mDictResource.Values)
        {
            EFObjectID bid = eo.objectID;
            switch (bid)
            {
                case EFObjectID.BID_GoldMine:
                    mGoldCollectors.Add(eo as ResourceCollector);
                    break;
                case EFObjectID.BID_GoldStorage:
                    mGoldGarages.Add(eo as ResourceGarage);
                    break;
                case EFObjectID.BID_Farm:
                    mFoodCollectors.Add(eo as ResourceCollector);
                    break;
                case EFObjectID.BID_Barn:
                    mFoodGarages.Add(eo as ResourceGarage);
                    break;
                case EFObjectID.BID_GemBox:
                    mGemGarages.Add(eo as ResourceGarage);
                    break;
                default:
                    break;
            }
        }
        // Gold and food garages are ordered by ascending level; gem garages keep their dictionary
        // order.
        mGoldGarages.Sort(SortLevelCompare);
        mFoodGarages.Sort(SortLevelCompare);

        // Local battles rob everything currently stored, city battles split a fixed reward, try
        // battles rob nothing and fill hero HP, and all other battles use the level-based formula.
        EFGameManager.BattleType bt = EFGameManager.instance.battleType;
        if (bt == EFGameManager.BattleType.LocalBattle)
        {
            InitTowncenter(1);
            InitGaragesAndCollectors_Local(mGoldGarages, mGoldCollectors);
            InitGaragesAndCollectors_Local(mFoodGarages, mFoodCollectors);
            InitGaragesAndCollectors_Local(mGemGarages, new List<ResourceCollector>());
        }
        else if (bt == EFGameManager.BattleType.CityBattle)
        {
            InitTowncenter(1);
            InitGaragesAndCollectors_CityWar(mGoldGarages, mGoldCollectors);
            InitGaragesAndCollectors_CityWar(mFoodGarages, mFoodCollectors);
        }
        else if (bt == EFGameManager.BattleType.TryBattle)
        {
            InitTowncenter(0);
            InitGaragesAndCollectors_Try(mGoldGarages, mGoldCollectors);
            InitGaragesAndCollectors_Try(mFoodGarages, mFoodCollectors);
            (EFCamera.instance.activeSceneManager as XCBattleSceneManager).FillHeroHP();
        }
        else
        {
            InitTowncenter(1f);
            InitGaragesAndCollectors(mGoldGarages, mGoldCollectors);
            InitGaragesAndCollectors(mFoodGarages, mFoodCollectors);
        }
    }

    /// <summary>
    /// Orders by ascending level; a garage that is not lower is treated as greater.
    /// </summary>
    private int SortLevelCompare(ResourceGarage garage1, ResourceGarage garage2)
    {
        return garage1.level < garage2.level ? -1 : 1;
    }

    /// <summary>
    /// 初始化大楼资源和每类资源控制器
    /// </summary>
    /// <param name="robRatio"></param>
    private void InitTowncenter(float robRatio)
    {
        // Reuses an existing component or adds one, then links it to the town center.
        TownCenterRobComponent trc = townCenter.GetComponent<TownCenterRobComponent>();
        if (trc == null)
        {
            trc = townCenter.gameObject.AddComponent<TownCenterRobComponent>();
        }
        townCenter.robComponent = trc;
        // The ceiling is applied after scaling: 1001 stored gold at ratio 1 gives 1001, at ratio 0
        // gives 0, and at 0.5 gives 501.
        int gold_Mt = Mathf.CeilToInt(townCenter.curStoredGold * robRatio);
        int food_Mt = Mathf.CeilToInt(townCenter.curStoredFood * robRatio);
        trc.Init(gold_Mt, food_Mt, townCenter.totalHP);
    }
    /// <summary>
    /// Try battles attach components with a rob amount of 0, so nothing can be looted.
    /// </summary>
    private void InitGaragesAndCollectors_Try(List<ResourceGarage> garages, List<ResourceCollector> collectors)
    {
        foreach (ResourceGarage item in garages)
        {
            GarageRobComponent grc = item.GetComponent<GarageRobComponent>();
            if (grc == null)
            {
                grc = item.gameObject.AddComponent<GarageRobComponent>();
            }
            item.robComponent = grc;
            grc.Init(item, 0);
        }
        foreach (ResourceCollector item in collectors)
        {
            CollectorRobComponent crc = item.GetComponent<CollectorRobComponent>();
            if (crc == null)
            {
                crc = item.gameObject.AddComponent<CollectorRobComponent>();
            }
            item.robComponent = crc;
            crc.Init(item, 0);
        }
    }
    /// <summary>
    /// Local battles make each building's full current amount lootable.
    /// </summary>
    private void InitGaragesAndCollectors_Local(List<ResourceGarage> garages, List<ResourceCollector> collectors)
    {
        foreach (ResourceGarage item in garages)
        {
            GarageRobComponent grc = item.GetComponent<GarageRobComponent>();
            if (grc == null)
            {
                grc = item.gameObject.AddComponent<GarageRobComponent>();
            }
            item.robComponent = grc;
            grc.Init(item, item.curStorageCapacity);
        }
        foreach (ResourceCollector item in collectors)
        {
            CollectorRobComponent crc = item.GetComponent<CollectorRobComponent>();
            if (crc == null)
            {
                crc = item.gameObject.AddComponent<CollectorRobComponent>();
            }
            item.robComponent = crc;
            crc.Init(item, item.curCapacity);
        }
    }

    /// <summary>
    /// City battles read a fixed reward by opponent town center level minus one (0 when out of
    /// range) and split it by capacity share.
    /// </summary>
    private void InitGaragesAndCollectors_CityWar(List<ResourceGarage> garages, List<ResourceCollector> collectors)
    {
        int ocLvl = mOpponentData.GetTownCenterLevel() - 1;
        CWorseInt[] t_reward = CityWarPredefinedData.Instance.m_AttackReward;
        int total = ocLvl >= 0 && ocLvl < t_reward.Length ? (int)t_reward[ocLvl] : 0;
        int weight = 0;

        // Both lists are weighed before any amounts are assigned, since each share needs the full
        // weight.
        foreach (ResourceGarage item in garages)
        {
            GarageRobComponent grc = item.GetComponent<GarageRobComponent>();
            if (grc == null)
            {
                grc = item.gameObject.AddComponent<GarageRobComponent>();
            }
            item.robComponent = grc;
            weight += item.totalStorageCapacity;
        }
        foreach (ResourceCollector item in collectors)
        {
            CollectorRobComponent crc = item.GetComponent<CollectorRobComponent>();
            if (crc == null)
            {
                crc = item.gameObject.AddComponent<CollectorRobComponent>();
            }
            item.robComponent = crc;
            weight += item.totalCapacity;
        }
        foreach (ResourceGarage item in garages)
        {
            GarageRobComponent grc = item.robComponent;
            // For example, a total of 1000 with garage capacities 3000 and 1000 and a collector
            // capacity of 1000 gives a weight of 5000 and shares of 600, 200 and 200. Rounding can
            // make the sum differ slightly from total.
            int count = Mathf.RoundToInt(item.totalStorageCapacity / (float)weight * total);
            grc.Init(item, count);
        }
        foreach (ResourceCollector item in collectors)
        {
            CollectorRobComponent crc = item.robComponent;
            int count = Mathf.RoundToInt(item.totalCapacity / (float)weight * total);
            crc.Init(item, count);
        }
    }

    /// <summary>
    /// 根据主城和对手城的等级比计算掠夺资源数
    /// </summary>
    /// <param name="garages"></param>
    /// <param name="collectors"></param>
    private void InitGaragesAndCollectors(List<ResourceGarage> garages, List<ResourceCollector> collectors)
    {
        // The attacker's own town center level compared with the opponent's; attacking a lower
        // level shrinks the loot.
        int otherLvl = mPlayerData.GetTownCenterLevel();
        int opLvl = mOpponentData.GetTownCenterLevel();
        int deltaLvl = otherLvl - opLvl;
        int total = 0;
        float ratio;
        // A difference of 0 or less keeps the full loot, 1 keeps 0.9, 2 keeps 0.7, 3 keeps 0.4,
        // and 4 or more keeps 0.05.
        if (deltaLvl <= 0)
        {
            ratio = 1f;
        }
        else if (deltaLvl == 1)
        {
            ratio = 0.9f;
        }
        else if (deltaLvl == 2)
        {
            ratio = 0.7f;
        }
        else if (deltaLvl == 3)
        {
            ratio = 0.4f;
        }
        else
        {
            ratio = 0.05f;
        }

        float gItemCount = 0;
        float gItemTotal = 0;
        float fItemCount = 0;
        float fItemTotal = 0;

        float maxGold;
        float gRatio;
        // The collector cap and the collector ratio are the same for every opponent level.
        const float MAX_GOLD_15 = 200000f;
        const float RATIO_GOLD_15 = 0.5f;
        // The gold cap and garage ratio depend on the opponent's level; levels 10 to 14 use
        // MIN_INERVAL, which is 0.1. Any level outside 1..14 gets 0 for both, so garages yield
        // nothing.
        switch (opLvl)
        {
            case 1:
                maxGold = 200000f;
                gRatio = 0.2f;
                break;
            case 2:
                maxGold = 200000f;
                gRatio = 0.2f;
                break;
            case 3:
                maxGold = 200000f;
                gRatio = 0.2f;
                break;
            case 4:
                maxGold = 200000f;
                gRatio = 0.2f;
                break;
            case 5:
                maxGold = 200000f;
                gRatio = 0.2f;
                break;
            case 6:
                maxGold = 200000f;
                gRatio = 0.18f;
                break;
            case 7:
                maxGold = 250000f;
                gRatio = 0.16f;
                break;
            case 8:
                maxGold = 300000f;
                gRatio = 0.14f;
                break;
            case 9:
                maxGold = 350000f;
                gRatio = 0.12f;
                break;
            case 10:
                maxGold = 400000f;
                gRatio = MIN_INERVAL;
                break;
            case 11:
                maxGold = 400000f;
                gRatio = MIN_INERVAL;
                break;
            case 12:
                maxGold = 400000f;
                gRatio = MIN_INERVAL;
                break;
            case 13:
                maxGold = 400000f;
                gRatio = MIN_INERVAL;
                break;
            case 14:
                maxGold = 400000f;
                gRatio = MIN_INERVAL;
                break;
            default:
                maxGold = 0;
                gRatio = 0;
                break;
        }

        foreach (ResourceGarage item in garages)
        {
            GarageRobComponent grc = item.GetComponent<GarageRobComponent>();
            if (grc == null)
            {
                grc = item.gameObject.AddComponent<GarageRobComponent>();
            }
            item.robComponent = grc;
            // Garage loot starts as current storage times the level ratio, while the division
            // further down uses total capacity.
            gItemCount += item.curStorageCapacity * gRatio;
            gItemTotal += item.totalStorageCapacity;
        }
        foreach (ResourceCollector item in collectors)
        {
            CollectorRobComponent crc = item.GetComponent<CollectorRobComponent>();
            if (crc == null)
            {
                crc = item.gameObject.AddComponent<CollectorRobComponent>();
            }
            item.robComponent = crc;
            // Collectors contribute half of their current amount.
            fItemCount += item.curCapacity * RATIO_GOLD_15;
            fItemTotal += item.totalCapacity;
        }
        // Caps are applied before the level-difference ratio.
        if (gItemCount > maxGold)
        {
            gItemCount = maxGold;
        }
        if (fItemCount >= MAX_GOLD_15)
        {
            fItemCount = MAX_GOLD_15;
        }
        gItemCount *= ratio;
        fItemCount *= ratio;
        foreach (ResourceGarage item in garages)
        {
            // Loot is split by each building's share of total capacity and rounded down. Example:
            // opponent level 8 (ratio 0.14), attacker two levels higher (0.7), garages holding
            // 100000 and 50000 with capacities 200000 and 100000: 21000 becomes 14700, split as
            // 9800 and 4900.
            int count = Mathf.FloorToInt(item.totalStorageCapacity / gItemTotal * (float)gItemCount);
            item.robComponent.Init(item, count);
            total += count;
        }
        foreach (ResourceCollector item in collectors)
        {
            int count = Mathf.FloorToInt(item.totalCapacity / fItemTotal * (float)fItemCount);
            item.robComponent.Init(item, count);
            total += count;
        }
    }

    /// <summary>
    /// Sums the rob amounts for one resource. The town center counts toward gold and food, and any
    /// resource other than gold or food is totalled from the gem garages only.
    /// </summary>
    private int GetRobResourceNum(Resource resource)
    {
        int count = 0;
        if (resource == Resource.RESOURCE_Gold)
        {
            if (townCenter.robComponent != null)
            {
                count += townCenter.robComponent.goldRobCount;
            }
            foreach (ResourceGarage item in mGoldGarages)
            {
                if (item.robComponent == null)
                {
                    continue;
                }
                count += item.robComponent.robCount;
            }
            foreach (ResourceCollector item in mGoldCollectors)
            {
                if (item.robComponent == null)
                {
                    continue;
                }
                count += item.robComponent.robCount;
            }
        }
        else if (resource == Resource.RESOURCE_Food)
        {
            if (townCenter.robComponent != null)
            {
                count += townCenter.robComponent.foodRobCount;
            }
            foreach (ResourceGarage item in mFoodGarages)
            {
                if (item.robComponent == null)
                {
                    continue;
                }
                count += item.robComponent.robCount;
            }
            foreach (ResourceCollector item in mFoodCollectors)
            {
                if (item.robComponent == null)
                {
                    continue;
                }
                count += item.robComponent.robCount;
            }
        }
        else
        {
            foreach (ResourceGarage item in mGemGarages)
            {
                if (item.robComponent == null)
                {
                    continue;
                }
                count += item.robComponent.robCount;
            }
        }
        return count;
    }

    /// <summary>
    /// 攻击城堡完毕事件响应
    /// </summary>
    protected override void TotalDestroyedEvent()
    {
        // City battles end with OnCityBattleEnd; all others call OnBattleTimeout, the same calls
        // CheckAliveArmy makes when the army runs out.
        if(EFGameManager.instance.battleType == EFGameManager.BattleType.CityBattle)
            BrareVioManager.instance.cityBattleUI.OnCityBattleEnd();
        else
            BrareVioManager.instance.battleUI.OnBattleTimeout();
    }

    /// <summary>
    /// 更新攻击星级
    /// </summary>
    /// <param name="star"></param>
    protected override void UpdateStarCount(int star)
    {
        switch (EFGameManager.instance.battleType)
        {
            case EFGameManager.BattleType.CityBattle:
                BrareVioManager.instance.cityBattleUI.UpdateOverallDamageStars(star);
                break;
            default:
                // Outside city battles, fewer than 3 stars forces a sync before the star display
                // is updated.
                if (star < 3)
                {
                    EFGameManager.ForceSync();
                }
                BrareVioManager.instance.battleUI.UpdateOverallDamageStars(star);
                break;
        }
    }

    /// <summary>
    /// 更新总共摧毁比
    /// </summary>
    /// <param name="percent"></param>
    protected override void UpdateDamagePercent(int percent)
    {
        // The city UI takes a fraction, so 45 percent becomes 0.45, while the normal UI takes the
        // whole percent.
        if (EFGameManager.instance.battleType == EFGameManager.BattleType.CityBattle)
            BrareVioManager.instance.cityBattleUI.UpdateHPBar(percent / 100f);
        else
            BrareVioManager.instance.battleUI.UpdateOverallDamagePercent(percent);
    }
    
    /// <summary>
    /// 响应兵死亡
    /// </summary>
    /// <param name="id"></param>
    internal void SoldierDead(int id)
    {
        // Each death lowers the alive count and then checks whether the battle should end.
        mAliveArmyCount--;
        CheckAliveArmy();
    }

    private void CheckAliveArmy()
    {
        // The battle ends only when nothing is left to deploy and nothing is alive.
        if (mTotalArmyCount <= 0 && mAliveArmyCount <= 0)
        {
            if (EFGameManager.instance.battleType == EFGameManager.BattleType.CityBattle)
                BrareVioManager.instance.cityBattleUI.OnCityBattleEnd();
            else
                BrareVioManager.instance.battleUI.OnBattleTimeout();
        }
    }
    
    /// <summary>
    /// 寻找对手
    /// </summary>
    public override void FindOpponent()
    {
        // The match cost depends on the player's town center level and is checked and spent as a
        // negative gold change.
        int cost = EFUtility.GetMatchCost(mPlayerData.GetTownCenterLevel());
        if (EFCamera.instance.buildSceneManager.HasEnoughResource(Resource.RESOURCE_Gold, -cost))
        {
            EFCamera.instance.buildSceneManager.ChangeResource(Resource.RESOURCE_Gold, -cost, 25);
            CloudFadeUI.instance.FadeIn();
            // FindNext runs when the fade animation ends and starts the next search.
            CloudFadeUI.instance.animEndDelegate = FindNext;
        }
        else
        {
            // Without enough gold, it arms the gem-exchange path; EventGemExchangeRes then calls
            // FindOpponent again once gems have been traded.
            gemExchangeResDelegate = this.EventGemExchangeRes;
            mEventType = GemEventType.FindOpponent;
        }
    }

    protected override void EventGemExchangeRes(Resource resource, int gemNum, int resourceNum)
    {
        PlayerData playerData = mPlayerData;
        // With enough gems, it spends them, adds the resource and replays the pending action.
        // Without them it shows a tip. The gem prompt closes in both cases.
        if (playerData.GetGem() >= gemNum)
        {
            XCBuildSceneManager build = EFCamera.instance.buildSceneManager;
            build.ChangeResource(Resource.RESOURCE_Diamond, -gemNum, EFUtility.EXR(resource));
            build.ChangeResource(resource, resourceNum, -1);
            switch (mEventType)
            {
                case GemEventType.FindOpponent:
                    FindOpponent();
                    break;
            }
        }
        else
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.SCM_NOTENOUGHDIOMAND);
        }
        BrareVioManager.instance.gemPrompUI.OnClickClose();
    }

    #region 记录
    private void RecordAgent(AUAgent aua, int pos)
    {
        // The counters change even when no recorder exists, so unrecorded battles still end
        // correctly.
        mAliveArmyCount++;
        mTotalArmyCount--;
        if (mRecorder == null)
            return;

        uint aui = aua.m_Index;
        // An agent first seen with 0x20000000 gets the 0x40000000 flag plus the next sequential
        // index. Any other agent without that flag gets 0x80000000. Only the low byte is recorded,
        // for example index 3 becomes 0x40000003 and 3 is written.
        if (aui == 0x20000000)
        {
            aui = 0x40000000 | mLastAgentIndex++;
        }
        else if ((aui & 0x40000000) == 0)
        {
            aui |= 0x80000000;
        }
        aua.m_Index = aui;

        mRecorder.Record((int)aui & 0xFF, pos);
        mDirtyAgent = true;
    }

    private void RecordAgent(AUAgent aua, HeroData hd)
    {
        mAliveArmyCount++;
        mTotalArmyCount--;
        if (mRecorder == null)
            return;

        // Only a hero's first deployment records its data and takes an index; later deployments
        // only update the counters.
        if (aua.m_Index == 0x20000000)
        {
            aua.m_Index = 0x40000000 | mLastHeroIndex++;
            mRecorder.Record(hd);
            mDirtyAgent = true;
        }
    }

    /// <summary>
    /// Records reinforcements at a position without changing the army counts.
    /// </summary>
    internal void RecordAgent(int pos, List<ArmyData> reinf)
    {
        if (mRecorder == null)
            return;
        mRecorder.Record(pos, reinf);
        mDirtyAgent = true;
    }

    /// <summary>
    /// Acts only when the active scene is a battle scene. It creates the recorder on first use and
    /// reuses it on later calls.
    /// </summary>
    public static void StartRecord()
    {
        XCBattleSceneManager csm = EFCamera.instance.activeSceneManager as XCBattleSceneManager;
        if (csm != null)
        {
            if (csm.mRecorder == null)
            {
                csm.mRecorder = new EZReplay.Recorder();
            }
            csm.mRecorder.StartRecord();
        }
    }

    public static void EndRecord()
    {
        XCBattleSceneManager csm = EFCamera.instance.activeSceneManager as XCBattleSceneManager;
        if (csm != null && csm.mRecorder != null)
        {
            // Real battles store the achievement points before the recording is closed.
            if (EFGameManager.instance.IsRealBattle)
            {
                int point = csm.CalcAcheivementPoint();
                XCPlayerManager.instance.Player.SetBattleAcheivePoint(point);
            }
            csm.mRecorder.EndRecord();
        }
    }

    /// <summary>
    /// Writes a 13-byte header, an optional agent table and then the recorded data, and adds the
    /// result as Base64 under "info". Bytes 8 to 10 hold the soldier, magic and hero counts, each
    /// in a single byte.
    /// </summary>
    internal void FlushRecords(System.Collections.Hashtable output)
    {
        if (mRecorder == null)
            return;

        int recordLen = mRecorder.Length + 2;
        byte[] toupload;
        int headerPos = 13;
        // Without new entries, headerPos stays at 13 and only the header and records are written.
        if (mDirtyAgent)
        {
            mDirtyAgent = false;
            List<AUAgent> smAgents = new List<AUAgent>();
            List<AUAgent> mgAgents = new List<AUAgent>();
            List<AUAgent> heros = new List<AUAgent>();
            // Agents are grouped by their flag bits. Afterwards m_Index keeps only its low byte,
            // so on later flushes these agents fall into the branch that skips them.
            for (int i = 0; i < mMilitary.Length; ++i)
            {
                AUAgent aua = mMilitary[i];
                uint aui = aua.m_Index;
                if (aui == 0x20000000)
                {   // 未使用
                    continue;
                }
                if ((aui & 0x40000000) != 0)
                {   // 魔法和英雄
                    EFObjectID id = aua.Id;
                    if (id > EFObjectID.HID_AbleCommander && id < EFObjectID.HID_RoyalGuard)
                    {   // 英雄
                        heros.Add(aua);
                    }
                    else
                    {
                        mgAgents.Add(aua);
                    }
                }
                else if ((aui & 0x80000000) != 0)
                {   // 兵
                    smAgents.Add(aua);
                }
                else
                {
                    if (aui == 0xFF)
                    {   // 城堡是一个数字,0xFF意味着没部署这必须有,否则服务端莫法办
                        output.Add("castle", 1);
                    }
                    continue;
                }
                // 备份,防止记录二次编号时无处着落
                aua.m_Index = aui & 0xFF;
            }

            int smLen = smAgents.Count;
            int mgLen = mgAgents.Count;
            int heroLen = heros.Count;

            PlayerData pd = XCPlayerManager.Me;

            if (smLen > 0)
            {
                // Sorting by m_Index puts each table in the order the indexes were handed out.
                smAgents.Sort(AUAIndexComparer);
            }

            if (mgLen > 0)
            {
                mgAgents.Sort(AUAIndexComparer);
            }

            if (heroLen > 0)
            {
                heros.Sort(AUAIndexComparer);
            }

            // Soldier and magic entries take 3 bytes each and hero entries 2, followed by
            // recordLen bytes of record data.
            toupload = new byte[13 + (smLen + mgLen) * 3 + heroLen * 2 + recordLen];
            toupload[8] = (byte)smLen;
            toupload[9] = (byte)mgLen;
            toupload[10] = (byte)heroLen;

            for (int i = 0; i < smLen; ++i)
            {
                AUAgent aua = smAgents[i];
                // A soldier entry is the low index byte, the server type id and the used count.
                toupload[headerPos] = (byte)(aua.m_Index & 0xFF);
                toupload[headerPos + 1] = (byte)EFUtility.TID_C2S(aua.Id);
                toupload[headerPos + 2] = (byte)aua.m_Used;
                headerPos += 3;
            }

            for (int i = 0; i < mgLen; ++i)
            {
                AUAgent aua = mgAgents[i];
                EFObjectID id = aua.Id;
                // A magic entry is the server type id, a level (magic level for ids above
                // MMID_MagicStart, otherwise soldier level) and the used count.
                toupload[headerPos] = (byte)EFUtility.TID_C2S(id);
                toupload[headerPos + 1] = (byte)(id > EFObjectID.MMID_MagicStart ?
                    pd.GetMagicLevel(id) : pd.GetSoldierLevel(id));
                toupload[headerPos + 2] = (byte)aua.m_Used;
                headerPos += 3;
            }

            for (int i = 0; i < heroLen; ++i)
            {
                AUAgent aua = heros[i];
                EFObjectID id = aua.Id;
                // A hero entry is the converted hero id and the hero's level.
                toupload[headerPos] = EZReplay.Manager.HID_C2S((int)id);
                toupload[headerPos + 1] = (byte)(int)pd.heroDict[id].level;
                headerPos += 2;
            }
        }
        else
        {
            toupload = new byte[13 + recordLen];
        }

        // WriteInfo fills the header, and Flush appends the records starting right after the agent
        // table.
        EZReplay.Manager.WriteInfo(toupload, this, recordLen);
        mRecorder.Flush(toupload, headerPos);

        output.Add("info", System.Convert.ToBase64String(toupload));
    }

    internal void GetAttackerArmy(PlayerData me, EZReplay.Record rec)
    {
        AUAgent[] mls = this.military;
        // One slot per handed-out index. Units sit at their low index byte, and heroes are shifted
        // by mLastAgentIndex so they follow the other agents: with 3 agents, the hero at index 0
        // goes to slot 3.
        int total = (int)mLastAgentIndex + (int)mLastHeroIndex;
        EZReplay.Record.Unit[] units = new EZReplay.Record.Unit[total];
        for (int i = 0; i < mls.Length; ++i)
        {   // 1st loop castle,smode,mode
            AUAgent aua = mls[i];
            uint aui = aua.m_Index;
            if (aui == 0x20000000)
            {   // 未使用
                continue;
            }
            EFObjectID id = aua.Id;
            if (id == EFObjectID.BID_SmallCastle)
            {   // 城堡
                // The castle only sets a flag and takes no unit slot.
                rec.Castle = true;
            }
            else
            {
                aui &= 0xFF;
                int level;
                if (id > EFObjectID.HID_AbleCommander && id < EFObjectID.HID_RoyalGuard)
                {   // 英雄
                    level = (int)me.heroDict[id].level;
                    aui += mLastAgentIndex;
                }
                else if (id > EFObjectID.MMID_MagicStart)
                {
                    level = me.GetMagicLevel(id);
                }
                else
                {
                    level = me.GetSoldierLevel(id);
                }

                units[aui] = new EZReplay.Record.Unit() { ID = id, Level = level, Count = aua.m_Used };
            }
        }
        rec.Army = units;
    }

    private static int AUAIndexComparer(AUAgent a1, AUAgent a2)
    {
        // Compares the full unsigned index, flag bits included.
        return a1.m_Index.CompareTo(a2.m_Index);
    }
    #endregion

    /// <summary>
    /// Ends the temporary HP fill that FillHeroHP starts for every hero.
    /// </summary>
    public void RecoverHeroHP()
    {
        foreach (HeroData hd in XCPlayerManager.instance.Player.heroDict.Values)
        {
            hd.HpFillTempEnd();
        }
    }

    /// <summary>
    /// Try battles call this from InitRobResourceNum, starting a temporary HP fill on every hero.
    /// </summary>
    public void FillHeroHP()
    {
        foreach (HeroData hd in XCPlayerManager.instance.Player.heroDict.Values)
        {
            hd.HpFillTempStart();
        }
    }
}
