/*
 * Concrete task types built from predefined records. RTBase_0 keeps what all of them share (id,
 * priority, packed rewards, items and a completion marker), and each subclass adds its target
 * fields from a Task_1, Task_2 or Task_3 record and decides completion by rechecking game state in
 * IsRealComplete or by reacting to event hooks. Every decision passes through _SetComplete, which
 * latches completion once and refreshes the task UI. Guide properties return coroutines that drive
 * TaskGuide through the clicks that perform the task. RTCustom hands extension tasks one integer,
 * and RTRemind only links into the graph.
 */
using System.Collections;
using System.Collections.Generic;
using COCLocalization;
using EZProtocol;
using UnityEngine;
using ValvaTix;

    partial class RuntimeTask
    {
        #region RTBase

        internal abstract class RTBase_0 : RuntimeTask
        {
            /// <summary>
            /// Holds one of three markers: the one set in Init means not yet evaluated, and
            /// _SetComplete switches it to the complete or the not-complete marker.
            /// </summary>
            WorseInt _cpd;
            WorseInt _id;
            PredefTasks.Priority _p;
            PredefTasks.ItemReward[] _items;
            /// <summary>
            /// Packed reward entries from the record; GetReward may replace this with a four-slot
            /// array on first use.
            /// </summary>
            int[] _rw; // 보상 캐싱

            protected RTBase_0()
            {
            }

            /// <summary>
            /// Subclasses set their own fields and then call this; _previous is sized to the
            /// record's predecessor ids so that SetRelations can fill each slot.
            /// </summary>
            internal virtual RuntimeTask Init(PredefTasks.Task_0 t)
            {
                _previous = new RuntimeTask[t.m_PreviousIds.Length];
                // Starts unevaluated, so the first IsComplete read runs IsRealComplete.
                _cpd = 0xfb;
                _id = t.m_Id;
                _p = t.m_Priority;
                _items = t.m_Items;
                _rw = t.m_RewardData;
                return this;
            }

            /// <summary>
            /// Once the complete marker is set, every later call returns true whatever v is. The
            /// first true sets the update flag, recounts rewardable tasks and shows the popup for
            /// this task, opening it when no UI is open, the build scene is active and the
            /// auto-show setting is on. False sets the not-complete marker, after which IsComplete
            /// reports false without rechecking.
            /// </summary>
            protected bool _SetComplete(bool v)
            {
                if (_cpd == 0xad)
                    return true;

                if (v)
                {
                    _cpd = 0xad;

                    _UpdateState();
                    RefreshRewardableCount();

                    var buildUI = BrareVioManager.instance.buildUI;
                    buildUI.UpdateAchievementAndTaskClaimable();
                    buildUI.taskPopup.Show(this);

                    if (!CocUIBase.HasOpenedUI
                        && EFCamera.instance.activeSceneManager is XCBuildSceneManager
                        && XCSaveDataManager.instance.configData.taskAutoShowUpdate)
                        buildUI.taskPopup.OnClick();
                }
                else
                    _cpd = 0x1a;

                return v;
            }

            protected void _CompleteHelper(bool v)
            {
            }

            /// <summary>
            /// The first read evaluates IsRealComplete; later reads only use the stored marker, so
            /// a task found incomplete changes only through an event hook or a direct
            /// IsRealComplete call.
            /// </summary>
            internal sealed override bool IsComplete
            {
                get
                {
                    if (_cpd == 0xfb)
                        return IsRealComplete;
                    return _cpd == 0xad;
                }
            }

            /// <summary>
            /// Base version only reads the marker; subclasses override it to recheck game state
            /// through _SetComplete.
            /// </summary>
            protected override bool IsRealComplete
            {
                get
                {
                    return _cpd == 0xad;
                }
            }

            internal sealed override int Id
            {
                get { return _id; }
            }

            internal sealed override PredefTasks.Priority Priority
            {
                get
                {
                    return _p;
                }
            }

            // 미션 데이터를 서버에서 받아올 때, 배열이 1행 줄어든 포맷으로 올 수 있다.
            // 그래서 보상 캐싱에 다소 복잡한 처리가 필요하고,
            // 릴리즈 출시 전에 모든 보상 타입이 포함된 포맷으로 갱신할 수 있는지 확실하지 않다.

            internal sealed override PredefTasks.ItemReward[] GetItems()
            {
                return _items;
            }

            /// <summary>
            /// Each entry keeps a slot in its top two bits and an amount in the low 30 bits. An
            /// array that is not four long is rebuilt once into four slots placed by those bits,
            /// with missing slots left at 0; a four-long array is used as given. Example: (1
            /// &lt;&lt; 30) | 250 goes to slot 1 and returns 250. The Resource value indexes the
            /// slot, so it must be 0 to 3.
            /// </summary>
            internal sealed override int GetReward(Resource resource)
            {
                if (_rw.Length != 4)
                {
                    int[] nrw = new int[4];
                    foreach (int v in _rw)
                        nrw[(v >> 30) & 3] = v;
                    _rw = nrw;
                }
                return _rw[(int)resource] & 0x3fffffff;
            }
        }

        class RTBuild : RTBase_0
        {
            /// <summary>
            /// Target building id and required count from a Task_2 record.
            /// </summary>
            WorseInt _obj;
            WorseInt _count;
			
            internal sealed override PredefTasks.Type Type
            {
                get { return PredefTasks.Type.Build; }
            }

            /// <summary>
            /// Opens the build shop, picks the category tab by building id, clicks the item,
            /// confirms placement and, when the level-0 build time is nonzero, finishes it at once;
            /// an id outside the listed cases throws.
            /// </summary>
            internal static IEnumerator _GBuild(EFObjectID id)
            {
                yield return TaskGuide.ClickButton("/UI/InGameUI/Camera/BuildUI/PanelAdv/AnchorButtomRight/Build");
                switch (id)
                {
                    case EFObjectID.BID_Hut:
                    case EFObjectID.BID_GoldMine:
                    case EFObjectID.BID_Farm:
                    case EFObjectID.BID_GoldStorage:
                    case EFObjectID.BID_Barn:
                        yield return TaskGuide.ClickButton("/UI/PopUI/Camera/AnchorCenter/ShopUIRoot/PanelAdv/6-GO-1ndMenu/6-Grid-Grid/6B-Btn-Resources");
                        break;
                    case EFObjectID.BID_Barracks:
                    case EFObjectID.BID_MilitaryCamp:
                    case EFObjectID.BID_Laboratory:
                    case EFObjectID.BID_Shrine:
                        yield return TaskGuide.ClickButton("/UI/PopUI/Camera/AnchorCenter/ShopUIRoot/PanelAdv/6-GO-1ndMenu/6-Grid-Grid/6D-Btn-Army");
                        break;
                    case EFObjectID.BID_Wall:
                    case EFObjectID.BID_ArcherTower:
                    case EFObjectID.BID_FireBombard:
                    case EFObjectID.BID_VulcanStatue:
                    case EFObjectID.BID_JupiterStatue:
                    case EFObjectID.BID_BallistaTower:
                    case EFObjectID.BID_AntiAirTower:
                    case EFObjectID.BID_BombTower:
                    case EFObjectID.TID_Trapper:
                    case EFObjectID.TID_Bomb:
                    case EFObjectID.TID_BigBomb:
                    case EFObjectID.TID_GoldenBomb:
                    case EFObjectID.TID_FireworkBomb:
                    case EFObjectID.TID_GFireworkBomb:
                        yield return TaskGuide.ClickButton("/UI/PopUI/Camera/AnchorCenter/ShopUIRoot/PanelAdv/6-GO-1ndMenu/6-Grid-Grid/6F-Btn-Defenses");
                        break;
                    default:
                        throw new System.Exception("Guide(Build): Invalid object ID " + id);
                }
                // Concatenating the enum uses its name, so the button path ends in the id's name.
                yield return TaskGuide.ClickButton("/UI/PopUI/Camera/AnchorCenter/ShopUIRoot/PanelClip/MenuIems/Grid/" + id, true);
                GameObject go = EFCamera.instance.buildSceneManager.Selected;
                if (go == null) yield return TaskGuide.CancelObject;
                BrareVioManager.SetCameraPosition(go.transform.position);
                yield return TaskGuide.ClickButton("/UI/ObjectUI/Camera/ObjectUI/BuildOrNot(Clone)/Confirm");
                // 건설시간이 있으면 즉시완료
                BuildingUpgradePredefinedData bupd = EFUtility.GetBuildingPredefinedData().GetUpgradeData(id, 0);
                // Any nonzero time part counts as a build time.
                if (bupd.buildTimeDay != 0 || bupd.buildTimeHour != 0 || bupd.buildTimeMinute != 0 || bupd.buildTimeSecond != 0)
                    yield return TaskGuide.ClickButton("/UI/InGameUI/Camera/CommonUI/AnchorButtom/BuildingOperate/2-FinishNow");
            }

            internal override IEnumerator Guide // 이제 모든 건물을 화면에 보여줘서 예전처럼 간편하게 guide할 수 없게 됐다 ㅠ
            {
                get
                {
                    // 하나만 지으면 됨
                    int count = _count;
                    EFObjectID id = ObjectId;
                    XCBuildSceneManager bsm = EFCamera.instance.buildSceneManager;
                    List<EFObject> buildings = bsm.GetBuilding(id);

                    // When enough buildings of the type exist, the first at level 0 is finished;
                    // otherwise a new one is built. Example: count 2 with two buildings, one at
                    // level 0, selects that one; if neither is at level 0 the guide does nothing.
                    if (buildings.Count >= count)
                    {
                        // 현재 생성여부와 무관하게, 실제 레벨이 0인 건물
                        foreach (EFObject building in buildings)
                        {
                            if (building.level == 0)
                            {
                                yield return TaskGuide.SelectBuilding(building.gameObject);
                                yield return TaskGuide.ClickButton("/UI/InGameUI/Camera/CommonUI/AnchorButtom/BuildingOperate/2-FinishNow");
                                break;
                            }
                        }
                    }
                    else
                        yield return _GBuild(id);
                }
            }

            protected override void OnUpgraded(EFObjectID id, int level)
            {
                // The task is rechecked only for its own building type; reading IsRealComplete is
                // what updates the marker.
                if (id == ObjectId)
                {
                    _UpdateState();
                    _CompleteHelper(IsRealComplete);
                }
            }

            protected override bool IsRealComplete
            {
                get
                {
                    int count = _count;
                    XCBuildSceneManager bsm = EFCamera.instance.buildSceneManager;
                    // Compares the scene manager's count for level 1 against the required count.
                    return _SetComplete(bsm.GetBuildingCount(ObjectId, 1, false) >= count);
                }
            }

            internal override string Desc
            {
                get
                {
                    int count = _count;
                    string name = CocUIUtility.ConvertToObjectName(ObjectId);
                    // Counts 1 and 2 have their own strings; any other count uses the generic one
                    // with the number.
                    switch (count)
                    {
                        case 1:
                            return string.Format(L.TK_DescBuild1st, name);
                        case 2:
                            return string.Format(L.TK_DescBuild2nd, name);
                        default:
                            return string.Format(L.TK_DescBuild, name, count);
                    }
                }
            }

            internal override RuntimeTask Init(PredefTasks.Task_0 t)
            {
                // m_1 is the building id and m_2 the count.
                PredefTasks.Task_2 self = (PredefTasks.Task_2)t;
                _obj = self.m_1;
                _count = self.m_2;
                return base.Init(t);
            }

            internal sealed override EFObjectID ObjectId
            {
                get
                {
                    return (EFObjectID)(int)_obj;
                }
            }
        }

        class RTUpgrade : RTBase_0
        {
            WorseInt _obj;
            WorseInt _count;
            WorseInt _level;
			
            internal sealed override PredefTasks.Type Type
            {
                get { return PredefTasks.Type.Upgrade; }
            }

            /// <summary>
            /// A building already upgrading only needs finishing; otherwise the upgrade is
            /// confirmed, and finished at once when the upgrade data for the current level has a
            /// time.
            /// </summary>
            internal static IEnumerator _GUpgrade(EFObject building)
            {
                yield return TaskGuide.SelectBuilding(building.gameObject);
                if (building.State == EFStateID.STATE_Upgrade)
                    yield return TaskGuide.ClickButton("/UI/InGameUI/Camera/CommonUI/AnchorButtom/BuildingOperate/2-FinishNow");
                else
                {
                    yield return TaskGuide.ClickButton("/UI/InGameUI/Camera/CommonUI/AnchorButtom/BuildingOperate/3-Upgrade");
                    yield return TaskGuide.ClickButton("/UI/PopUI/Camera/AnchorCenter/BuildingInfoUIRoot/PanelAdv/UpgradeRoot/11-GO-BtnUpgrade");
                    // 업그레이드 시간이 있으면 즉시완료
                    BuildingUpgradePredefinedData bupd = EFUtility.GetBuildingPredefinedData().GetUpgradeData(building.objectID, building.level);
                    if (bupd.buildTimeDay != 0 || bupd.buildTimeHour != 0 || bupd.buildTimeMinute != 0 || bupd.buildTimeSecond != 0)
                        yield return TaskGuide.ClickButton("/UI/InGameUI/Camera/CommonUI/AnchorButtom/BuildingOperate/2-FinishNow");
                }
            }
			
            internal override IEnumerator Guide // 이제 모든 건물을 화면에 보여줘서 예전처럼 간편하게 guide할 수 없게 됐다 ㅠ
            {
                get
                {
                    // 모두 업그레이드 해야 됨
                    EFObjectID id = ObjectId;
                    int level = _level;
                    XCBuildSceneManager bsm = EFCamera.instance.buildSceneManager;
                    // Upgrades the first building below the target level, or builds a new one when
                    // none is below it. Example: target 3 with buildings at 3 and 2 picks the
                    // second.
                    List<EFObject> buildings = bsm.GetBuilding(id);
                    // 레벨이 낮은 첫번째 건물을 찾자
                    EFObject targBuilding = null;
                    foreach (EFObject building in buildings)
                    {
                        if (building.level < level)
                        {
                            targBuilding = building;
                            break;
                        }
                    }
                    if (targBuilding == null)
                        yield return RTBuild._GBuild(id);
                    else
                        yield return _GUpgrade(targBuilding);
                }
            }

            protected override void OnUpgraded(EFObjectID id, int level)
            {
                if (id == ObjectId)
                {
                    _UpdateState();
                    _CompleteHelper(IsRealComplete);
                }
            }

            protected override bool IsRealComplete
            {
                get
                {
                    // Done once the number of buildings counted at the target level reaches the
                    // required count.
                    return _SetComplete(Progress >= MaxProgress);
                }
            }

            internal override string Desc
            {
                get
                {
                    int count = _count;
                    int level = _level;
                    string name = CocUIUtility.ConvertToObjectName(ObjectId);
                    switch (count)
                    {
                        case 1:
                            return string.Format(L.TK_DescUpgrade1, name, level);
                        default:
                            return string.Format(L.TK_DescUpgrade, name, count, level);
                    }
                }
            }

            /// <summary>
            /// Recomputed from the scene on each read; only the getter is overridden, so server
            /// values written through the base setter are dropped.
            /// </summary>
            public override int Progress
            {
                get
                {
                    XCBuildSceneManager bsm = EFCamera.instance.buildSceneManager;
                    return bsm.GetBuildingCount(ObjectId, _level, false);
                }
            }

            public override int MaxProgress
            {
                get { return _count; }
            }

            /// <summary>
            /// A progress display is used only when more than one building is required.
            /// </summary>
            public override bool HasProgress
            {
                get { return (int)_count > 1; }
            }

            internal override RuntimeTask Init(PredefTasks.Task_0 t)
            {
                PredefTasks.Task_3 self = (PredefTasks.Task_3)t;
                _obj = self.m_1;
                _count = self.m_2;
                _level = self.m_3;
                return base.Init(t);
            }

            internal sealed override EFObjectID ObjectId
            {
                get
                {
                    return (EFObjectID)(int)_obj;
                }
            }
        }

        class RTSingle : RTBase_0
        {
            /// <summary>
            /// Zero-based index of the single-play level.
            /// </summary>
            WorseInt _slv;

            internal sealed override PredefTasks.Type Type
            {
                get { return PredefTasks.Type.Single; }
            }

            /// <summary>
            /// Opens the mode screen, waits frame by frame until BattleChooseUI exists and is
            /// initialised, shows the target level and starts it.
            /// </summary>
            internal override IEnumerator Guide
            {
                get
                {
                    int slv = _slv;
                    yield return TaskGuide.ClickButton("/UI/InGameUI/Camera/BuildUI/PanelAdv/AnchorButtomLeft/Mode");
                    while (BattleChooseUI.isNull())
                        yield return null;
                    BattleChooseUI bcui = BattleChooseUI.instance;
                    while (!bcui.IsInit)
                        yield return null;
                    bcui.TaskShowSinglePlay(slv);
                    yield return TaskGuide.ClickButton("/UI/PopUI/Camera/AnchorCenter/BattleChooseUI/SinglePlayDetail/Main/btnStart");
                }
            }

            protected override void OnSinglePlay(int idx, int dif)
            {
                // Only difficulty 0 counts, only with at least one star, and only on this task's
                // level.
                if (dif != 0) // normal
                    return;

                SinglePlayData.Challenge challenge = SinglePlayData.GetChallenge(idx, dif);
                if (challenge.Star == 0)
                    return;

                if (idx == _slv)
                {
                    _SetComplete(true);
                }
            }

            protected override bool IsRealComplete
            {
                get
                {
                    SinglePlayData.Challenge challenge;
                    challenge = SinglePlayData.GetChallenge(_slv, 0);
                    // Rechecks the stars stored for difficulty 0 of the target level.
                    return _SetComplete(challenge.Star > 0);
                }
            }

            internal override string Desc
            {
                get
                {
                    // The name key uses the zero-based index.
                    return string.Format(L.TK_DescSingle, L.GetString("SSN_" + (int)_slv));
                }
            }

            internal override RuntimeTask Init(PredefTasks.Task_0 t)
            {
                PredefTasks.Task_1 self = (PredefTasks.Task_1)t;
                // The record is one-based; for example m_1 = 1 gives index 0.
                _slv = self.m_1 - 1;
                return base.Init(t);
            }
        }

        class RTTrain : RTBase_0
        {
            WorseInt _obj;
            WorseInt _count;
            /// <summary>
            /// Units trained for this task, seeded from the server and raised by OnTrained.
            /// </summary>
            WorseInt _prog;

            internal sealed override PredefTasks.Type Type
            {
                get { return PredefTasks.Type.Train; }
            }

            internal override IEnumerator Guide
            {
                get
                {
                    // 훈련중이든 아니든, 주어진 개수만큼 훈련시키면 됨
                    EFObjectID id = ObjectId;
                    XCBuildSceneManager bsm = EFCamera.instance.buildSceneManager;
                    List<EFObject> barrackses = bsm.GetBuilding(EFObjectID.BID_Barracks);
                    // With no barracks one is built first. Otherwise the first barracks at or
                    // above the unit's construct level is used, and if none qualifies the
                    // highest-level barracks is upgraded.
                    if (barrackses.Count == 0)
                        yield return RTBuild._GBuild(EFObjectID.BID_Barracks);
                    else
                    {
                        int consLv = EFUtility.GetAvatarPredefinedData().GetData(id).constructLevel;
                        Barracks targBarracks = null;
                        Barracks highestBarracks = null;
                        foreach (Barracks b in barrackses)
                        {
                            int level = b.level;
                            if (level >= consLv)
                            {
                                targBarracks = b;
                                break;
                            }
                            else if (highestBarracks == null || level > highestBarracks.level)
                                highestBarracks = b;
                        }
                        if (targBarracks != null)
                        {
                            yield return TaskGuide.SelectBuilding(targBarracks.gameObject);
                            yield return TaskGuide.ClickButton("/UI/InGameUI/Camera/CommonUI/AnchorButtom/BuildingOperate/8-Train");
                            string cardPath = "/UI/PopUI/Camera/AnchorCenter/ArmyUIRoot/Panel/Train/PanelDisabled/SolidierCardRoot/12-GO-SoldierCardGrid/" + id;
                            int count = _count;
                            // For several units, the card is clicked until units already counted
                            // plus units in training reach the count. Example: count 5 with 2
                            // counted clicks until 3 are training.
                            if (count == 1)
                                yield return TaskGuide.ClickButton(cardPath);
                            else
                            {
                                Training armyTrain = EFGameManager.instance.armyTrain;
                                int tc;
                                do {
                                    yield return TaskGuide.ClickButton(cardPath);
                                    tc = armyTrain.GetTrainingCount(id);
                                }
                                while (_prog + tc < count);
                            }
                            yield return TaskGuide.ClickButton("/UI/PopUI/Camera/AnchorCenter/ArmyUIRoot/Panel/Train/PanelDisabled/10-Btn-FinishNow");
                        }
                        else
                            yield return RTUpgrade._GUpgrade(highestBarracks);
                    }
                }
            }

            protected override void OnTrained(EFObjectID id)
            {
                if (id == ObjectId)
                {
                    // Every matching unit adds one, but a report is sent only while progress is
                    // within the count. Example: count 3, so the fourth unit raises progress to 4
                    // and sends nothing.
                    int prog = _prog + 1;
                    _prog = prog;
                    _UpdateState();
                    if (prog <= MaxProgress)
                        new EvtUpdateTaskProgress(this);
                    _CompleteHelper(IsRealComplete);
                }
            }

            protected override bool IsRealComplete
            {
                get
                {
                    // Done once the local count reaches the target.
                    return _SetComplete(Progress >= MaxProgress);
                }
            }

            internal override string Desc
            {
                get
                {
                    string name = CocUIUtility.ConvertToObjectName(ObjectId);
                    return string.Format(L.TK_DescTrain, name, (int)_count);
                }
            }

            public override int Progress
            {
                get { return _prog; }
                // The server value applies only while the counter is 0, so it cannot overwrite
                // training already counted in this session.
                protected set
                {
                    if (_prog == 0)
                        _prog = value;
                }
            }

            public override int MaxProgress
            {
                get { return _count; }
            }

            public override bool HasProgress
            {
                get { return (int)_count > 1; }
            }

            internal override RuntimeTask Init(PredefTasks.Task_0 t)
            {
                PredefTasks.Task_2 self = (PredefTasks.Task_2)t;
                _obj = self.m_1;
                _count = self.m_2;
                _prog = 0;
                return base.Init(t);
            }

            internal sealed override EFObjectID ObjectId
            {
                get
                {
                    return (EFObjectID)(int)_obj;
                }
            }
        }

        class RTResearch : RTBase_0
        {
            WorseInt _obj;
            /// <summary>
            /// Target unit id and required research level.
            /// </summary>
            WorseInt _level;

            internal sealed override PredefTasks.Type Type
            {
                get { return PredefTasks.Type.Research; }
            }

            internal override IEnumerator Guide
            {
                get
                {
                    XCBuildSceneManager bsm = EFCamera.instance.buildSceneManager;
                    List<EFObject> buildings = bsm.GetBuilding(EFObjectID.BID_Laboratory);
                    if (buildings.Count == 0)
                        yield return RTBuild._GBuild(EFObjectID.BID_Laboratory);
                    else
                    {
                        EFObjectID id = ObjectId;
                        Laboratory laboratory = buildings[0] as Laboratory;
                        // Indexes the unit's upgrade data at _level - 2, so _level must be at
                        // least 2; for example target 3 reads entry 1.
                        AvatarUpgradePredefinedData aupd = EFUtility.GetAvatarPredefinedData().GetData(id).upgradeData[_level - 2]; // 선행 레벨
                        // Uses the first laboratory only: if it meets the required level the
                        // research is started and finished, otherwise the laboratory is upgraded.
                        if (aupd.laboratoryLevel <= laboratory.level)
                        {
                            yield return TaskGuide.SelectBuilding(laboratory.gameObject);
                            yield return TaskGuide.ClickButton("/UI/InGameUI/Camera/CommonUI/AnchorButtom/BuildingOperate/7-Research");
                            yield return TaskGuide.ClickButton("/UI/PopUI/Camera/AnchorCenter/ResearchUIRoot/Panel/A-Menu-Content/Grid-Item/" + id);
                            yield return TaskGuide.ClickButton("/UI/PopUI/Camera/AnchorCenter/ResearchUIRoot/Panel/B-Menu-Info/Btn-Research/Sprite (Push button-1)");
                            yield return TaskGuide.ClickButton("/UI/InGameUI/Camera/CommonUI/AnchorButtom/BuildingOperate/7-Research");
                            yield return TaskGuide.ClickButton("/UI/PopUI/Camera/AnchorCenter/ResearchUIRoot/Panel/C-Menu-Researching/FinishUpgrade/Sprite (BtnGreen)");
                        }
                        else
                            yield return RTUpgrade._GUpgrade(laboratory);
                    }
                }
            }

            protected override void OnResearched(EFObjectID id, int level)
            {
                // Latches through _SetComplete directly once the researched level reaches the
                // target.
                if (id == ObjectId)
                {
                    _UpdateState();
                    _SetComplete(level >= _level);
                }
            }

            protected override bool IsRealComplete
            {
                get
                {
                    EFObjectID oid = (EFObjectID)(int)_obj;
                    // Rechecks the unit level held by the player.
                    int lv = XCPlayerManager.instance.Player.GetSoldierLevel(oid);
                    return _SetComplete(lv >= _level);
                }
            }

            internal override string Desc
            {
                get
                {
                    string name = CocUIUtility.ConvertToObjectName(ObjectId);
                    return string.Format(L.TK_DescResearch, name, (int)_level);
                }
            }

            internal override RuntimeTask Init(PredefTasks.Task_0 t)
            {
                PredefTasks.Task_2 self = (PredefTasks.Task_2)t;
                _obj = self.m_1;
                _level = self.m_2;
                return base.Init(t);
            }

            internal sealed override EFObjectID ObjectId
            {
                get { return (EFObjectID)(int)_obj; }
            }
        }

        class RTExchange : RTBase_0
        {
            WorseInt _obj;
            WorseInt _count;
            /// <summary>
            /// Exchanges counted for this task, seeded from the server like RTTrain's counter.
            /// </summary>
            WorseInt _prog;

            internal sealed override PredefTasks.Type Type
            {
                get { return PredefTasks.Type.Exchange; }
            }

            internal override IEnumerator Guide
            {
                get
                {
                    // Buys the item through the exchange tab, then raises the counter, reports it
                    // while within the count and marks the task complete before opening the bag to
                    // use the item.
                    EFObjectID id = (EFObjectID)(int)_obj;
                    yield return TaskGuide.ClickButton("/UI/InGameUI/Camera/BuildUI/PanelAdv/AnchorButtomRight/Build");
                    yield return TaskGuide.ClickButton("/UI/PopUI/Camera/AnchorCenter/ShopUIRoot/PanelAdv/6-GO-1ndMenu/6-Grid-Grid/6E-Btn-ExchangeRed");
                    yield return TaskGuide.ClickButton("/UI/PopUI/Camera/AnchorCenter/ShopUIRoot/PanelClip/MenuIems/Grid/" + id);
                    yield return TaskGuide.ClickButton("/UI/PopUI/Camera/AnchorCenter/GemPromptBox/Panel/7-ConfirmUseRed/Btn-UseRed");
                    ++_prog;
                    if (_prog <= MaxProgress)
                        new EvtUpdateTaskProgress(this);
                    _SetComplete(true);
                    yield return TaskGuide.ClickButton("/UI/InGameUI/Camera/BuildUI/PanelAdv/AnchorButtomRight/Bag");
                    yield return TaskExtend.SelectItemInBag(ShopItemDatabase.Data.GetItemGiftData(id).item_code);
                    yield return TaskGuide.ClickButton("/GlobalObject/GlobalMessage/Camera/AnchorCenter/DialogItemUIRoot/UIRoot/2-will-arm/AnimationArchor/Context/5-btns/6-Btn-Confirm");
                }
            }

            protected override bool IsRealComplete
            {
                get
                {
                    // Any exception from the lookups is ignored, and then the counter decides.
                    try
                    {
                        EFObjectID id = (EFObjectID)(int)_obj;
                        string itemCode = ShopItemDatabase.Data.GetItemGiftData(id).item_code;
                        Item item = XCItemDataManager.Instance.GetItemByCode(itemCode);
                        // Owning the exchanged item is enough to complete the task.
                        if (item != null)
                            return _SetComplete(true);
                    }
                    catch { }
                    return _SetComplete(Progress >= MaxProgress);
                }
            }

            internal override string Desc
            {
                get
                {
                    string name = CocUIUtility.ConvertToObjectName(ObjectId);
                    return string.Format(L.TK_DescExchange, name, (int)_count);
                }
            }

            public override int Progress
            {
                get { return _prog; }
                protected set
                {
                    if (_prog == 0)
                        _prog = value;
                }
            }

            public override int MaxProgress
            {
                get { return _count; }
            }

            public override bool HasProgress
            {
                get { return (int)_count > 1; }
            }

            internal override RuntimeTask Init(PredefTasks.Task_0 t)
            {
                PredefTasks.Task_2 self = (PredefTasks.Task_2)t;
                _obj = self.m_1;
                _count = self.m_2;
                return base.Init(t);
            }
			
            internal sealed override EFObjectID ObjectId
            {
                get
                {
                    // Resolves the unit through the shop gift data and the item's first effect; if
                    // that effect is a soldier attribute its value, cast from float to int, is the
                    // id. Any failure or other attribute gives ID_None.
                    try
                    {
                        var id = (EFObjectID)(int)_obj;
                        var code = ShopItemDatabase.Data.GetItemGiftData(id).item_code;
                        var c = XCItemDataManager.Instance.getItemConfigByCode(code) as ConsumableConfig;
                        var e = c.effects[0];
                        if (e.att == EConfig.Attrs.solider)
                            return (EFObjectID)(int)(float)e.val;
                    }
                    catch
                    {
                    }
                    return EFObjectID.ID_None;
                }
            }
        }

        internal abstract class RTCustom : RTBase_0
        {
            protected RTCustom()
            {
            }

            /// <summary>
            /// Passes the record's m_1 to the Init(int) hook before the shared setup runs.
            /// </summary>
            internal sealed override RuntimeTask Init(PredefTasks.Task_0 t)
            {
                PredefTasks.Task_C self = (PredefTasks.Task_C)t;
                Init(self.m_1);
                return base.Init(t);
            }

            /// <summary>
            /// Overridden by custom tasks to read their single integer parameter.
            /// </summary>
            protected virtual void Init(int data)
            {
            }


            internal sealed override PredefTasks.Type Type
            {
                get { return PredefTasks.Type.Custom; }
            }
        }

        /// <summary>
        /// A link-only node: InitCache fills its one predecessor slot. Priority and Desc throw, and
        /// GetReward and GetItems keep the throwing base versions.
        /// </summary>
        class RTRemind : RuntimeTask
        {
            public RTRemind(PredefTasks.Task_R t)
            {
                _previous = new RuntimeTask[1];
            }

            internal sealed override PredefTasks.Type Type
            {
                get { return PredefTasks.Type.Remind; }
            }

            internal override PredefTasks.Priority Priority
            {
                get { throw new System.NotSupportedException(); }
            }

            internal override string Desc
            {
                get { throw new System.NotSupportedException(); }
            }
        }

        #endregion
    }

