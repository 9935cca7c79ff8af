/*
 * Runs the home-base build scene. It handles entering and leaving the scene, selecting, dragging
 * and placing buildings one at a time or as a line of same-type neighbours, and spending gold,
 * food, gems and other resources on building, upgrading, repairing, training and research. Press,
 * drag and release calls branch on whether a group selection is active; a group is gathered by
 * SelectVolBuilding, moved or rotated together, then committed or reverted, with the map occupancy
 * graph updated at each step. Spending actions first check funds with HasEnoughResource, which
 * also opens the shortfall prompts, and then charge with ChangeResource. On a shortfall they
 * record mEventType, and sometimes mTrainID, so EventGemExchangeRes can replay the same action
 * once gems are exchanged. RequestHut picks the builder hut and also remembers the busy hut
 * closest to finishing, which prices the free-up-builder offer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using EZProtocol;
using COCLocalization;

/// <summary>
/// The methods below read and change inherited state such as mSelected, mOrginalSelectPos,
/// mCreateBuildingFromUI, mPlayerData and the per-kind object dictionaries.
/// </summary>
public class XCBuildSceneManager : XCLowLimitSceneManager
{
    /// <summary>
    /// Handed to the gem prompt when a new building is paid in diamonds. Confirm reaches the build
    /// scene manager through EFCamera and finishes placement there, and payDiamondCount reports the
    /// building's full upgradeCost.
    /// </summary>
    class CConfirmBuild : GemPromptBox.IConfirmUseDiamond, GemPromptBox.IConfirmUseDiamondWR
    {
        EFBuilding mBuilding;
        Hut mIdleHut;

        public CConfirmBuild(EFBuilding building) { mBuilding = building; }
        /// <summary>
        /// With the one-argument constructor mIdleHut stays null, so ConfirmBuild only confirms
        /// placement and sends no worker; Build uses that form for instant builds, which need no
        /// hut.
        /// </summary>
        public CConfirmBuild(EFBuilding building, Hut idleHut) { mBuilding = building; mIdleHut = idleHut; }

        /// <summary>
        /// Explicit implementation of the WR interface; it returns the fixed value 5 here, while
        /// the upgrade and research confirmations return 6 and 10.
        /// </summary>
        int GemPromptBox.IConfirmUseDiamondWR.UDR() { return 5; }
        public void Confirm() { EFCamera.instance.buildSceneManager.ConfirmBuild(mBuilding, mIdleHut); }
        public int payDiamondCount { get { return mBuilding.upgradeCost; } }
    }
    /// <summary>
    /// Built by FinishNow_Upgrade with a gem price already derived from the remaining upgrade time.
    /// Confirm finishes the upgrade by message and logs the object ID, current level and price.
    /// </summary>
    class CConfirmUseDiamond_Upgrade : GemPromptBox.IConfirmUseDiamond, GemPromptBox.IConfirmUseDiamondWR
    {
        /// <summary>
        /// Stored as WorseInt and assigned from and read back as int through implicit conversion,
        /// as the constructor and payDiamondCount show.
        /// </summary>
        WorseInt mCount;
        EFBuilding mBuilding;
        internal CConfirmUseDiamond_Upgrade(int count, EFBuilding building) { mCount = count; mBuilding = building; }

        int GemPromptBox.IConfirmUseDiamondWR.UDR() { return 6; }
        public void Confirm() { 
            // DontRequireReceiver means a building without a CompleteUpgrade handler raises no
            // error; the event below is logged either way.
            mBuilding.SendMessage("CompleteUpgrade", SendMessageOptions.DontRequireReceiver);
            FlurryManager.LogEvent(FlurryManager.EventType.CompleteBuild, mBuilding.objectID.ToString(), mBuilding.level.ToString(), payDiamondCount.ToString());
        }
        public int payDiamondCount { get { return mCount; } }
    }
    /// <summary>
    /// Research counterpart of the upgrade confirmation. It holds the laboratory and the gem price
    /// from FinishNow_Research, and Confirm completes the running research immediately.
    /// </summary>
    class CConfirmUseDiamond_Research : GemPromptBox.IConfirmUseDiamond, GemPromptBox.IConfirmUseDiamondWR
    {
        WorseInt mCount;
        Laboratory mBuilding;
        internal CConfirmUseDiamond_Research(int count, Laboratory building) { mCount = count; mBuilding = building; }

        int GemPromptBox.IConfirmUseDiamondWR.UDR() { return 10; }
        public void Confirm() {
            mBuilding.CompleteResearch();
            // The research ID is read from the laboratory data after CompleteResearch, so the
            // logged level is whatever the player data holds once completion has run.
            EFObjectID id = (EFObjectID)((mBuilding.BuildingData as LaboratoryData).researchID);
            FlurryManager.LogEvent(FlurryManager.EventType.CompleteResearch, id.ToString(), XCPlayerManager.instance.Player.GetSoldierLevel(id).ToString(), payDiamondCount.ToString());
        }
        public int payDiamondCount { get { return mCount; } }
    }

    /// <summary>
    /// Set by RequestHut to the busy hut whose building has the least upgrade time left. It is
    /// reset to null on every RequestHut call, and it may stay null if an idle hut is met before
    /// any busy one.
    /// </summary>
    private Hut mCheapestHut;
    /// <summary>
    /// The building most recently created by ContinuousBuild; callers can also overwrite it through
    /// lastestBuilding.
    /// </summary>
    private EFBuilding mLastestBuilding;
    public EFBuilding lastestBuilding { get { return mLastestBuilding; } set { mLastestBuilding = value; } }
    /// <summary>
    /// Object ID of a Train or Research call that stopped for lack of resources.
    /// EventGemExchangeRes replays it and then resets it to ID_None.
    /// </summary>
    private EFObjectID mTrainID = EFObjectID.ID_None;
    /// <summary>
    /// Number of letter decorations, counted once in OnCreate; other code keeps it current through
    /// CachedLetterCount.
    /// </summary>
    private int mCachedLetterCount;
    public int CachedLetterCount { get { return mCachedLetterCount; } set { mCachedLetterCount = value; } }

    /// <summary>
    /// Group selection. Index 0 is the building the player started from, followed by its matching
    /// neighbours along one axis. The list is created lazily by SelectVolBuilding and emptied, not
    /// nulled, by EndVolSelect.
    /// </summary>
    private List<EFBuilding> mSelectVolList;             
    public List<EFBuilding> selectVolList { get { return mSelectVolList; } }
    /// <summary>
    /// Every press, release and drag handler branches on this flag to choose the single or group
    /// path.
    /// </summary>
    public bool isSelectVol { get { return ((mSelectVolList != null) && (mSelectVolList.Count > 0)); } }
    /// <summary>
    /// Members of the group that may be upgraded now. When it is empty or null, Upgrade falls back
    /// to the single-building path.
    /// </summary>
    private List<EFBuilding> mMulUpgradeList;            
    /// <summary>
    /// Offsets of each group member from the first member, filled by RotateVolBuilding in the same
    /// order as mSelectVolList. While it is non-empty, the next press first tries to commit the
    /// rotation.
    /// </summary>
    private List<MapPos> mRelativePosList;               
    /// <summary>
    /// Summed gold cost of the multi-upgrade, computed in UpdateBuildingOperate. Upgrade_Vol
    /// charges this value, so it has to be recomputed whenever mMulUpgradeList changes.
    /// </summary>
    private WorseInt mMulUpgradeCost;

    //-----------------------------------------------------------------
    public override void Enter()
    {
        // The base scene enters first, then the scene root is shown before the buildings are
        // reset.
        base.Enter();
        root.gameObject.SetActive(true);
        //first refresh underline index from server
        foreach (EFBuilding finishBuilding in GetBuildingList())
        {
            finishBuilding.Reset();
            // Raises refUID_Building to the largest uID among the loaded buildings, so it is never
            // below any existing building's ID.
            if (refUID_Building < finishBuilding.uID)
                refUID_Building = finishBuilding.uID;
        }
        // Storage fill levels are redistributed from the player's gold and food totals only
        // outside edit mode.
        if (!(EFGlobal.instance.isEditMode))
        {
            AssignResourceToStorages(Resource.RESOURCE_Gold, mPlayerData.GetGold());
            AssignResourceToStorages(Resource.RESOURCE_Food, mPlayerData.GetFood());
        }

        InitMilitaryCampHint();

        // Each farmer NPC is put into the Seek state through the message router, with its own uID
        // as both sender and target.
        foreach(EFObject eobj in mDictNpc.Values)
        {
            if (eobj.objectID==EFObjectID.AID_Farmer)
            {
                MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, eobj.uID, eobj.uID, 0);
            }
        }

        // The cloud fade-out runs on entry unless the scene is returning from war mode.
        if (EFGameManager.instance.fromMode != GameMode.MODE_WAR)
        {
            CloudFadeUI.instance.FadeOut();
        }
    }

    public override void Exit()
    {
        // A building still being placed from the UI is cancelled first, so it is no longer
        // mSelected when the selection rollback below runs.
        CancelBuild();

        // A group that is mid-move is rolled back: each member gets CancelMove and its old
        // footprint is written back into the map graph. This must happen before XCMapManager.Clear
        // at the end, since it writes into that map.
        if (isSelectVol)
        {
            foreach (EFBuilding building in mSelectVolList)
            {
                building.SendMessage("CancelMove", SendMessageOptions.DontRequireReceiver);
                XCMapManager.instance.UpdateGraph(building, building.OldBuildingRect, true);
            }
            EndVolSelect(false);
        }

        // Same rollback for a single selected building, then the selection is dropped.
        if (mSelected != null)
        {
            mSelected.SendMessage("CancelMove", SendMessageOptions.DontRequireReceiver);
            EFBuilding building = mSelected.GetComponent<EFBuilding>();
            XCMapManager.instance.UpdateGraph(building, building.OldBuildingRect, true);
        }
        UnSelect();

        // Buildings are cleared only after every pending move has been reverted.
        foreach (EFBuilding finishBuilding in GetBuildingList())
        {
            finishBuilding.Clear();
        }

        ClearHelper(mDictArmy);
        ClearHelper(mDictEnemyArmy);
        ClearHelper(mDictRallyPoint);

        // The pathfinding, map, message router and area managers are cleared after all graph
        // updates above; then the root is hidden.
        AStarPath.instance.Clear();
        XCMapManager.instance.Clear();
        MessageRouter.instance.Clear();
        XCBuildingAreaManager.instance.Clear();
        root.gameObject.SetActive(false);
        XCNaturalManager.instance.Clear();
    }

	/// <summary>
	/// Only forwards to the inherited Clear.
	/// </summary>
	public void ClearInEditMode()
	{
        Clear();
	}

    // init
    public override void OnCreate(List<ObjectData> initData)
    {
        // Everything below reads the scene's building collections, so it runs after base.OnCreate
        // has handled initData.
        base.OnCreate(initData);

        //level
        mPlayerData.InitLevel();
        mPlayerData.UpdateLogoIcon();
        mPlayerData.UpdateTourIcon();

        //max storage  
        int maxGold = GetResourceNumMax(Resource.RESOURCE_Gold);
        // The capacity is the storage buildings plus the town center (see GetResourceNumMax), and
        // it is stored before the totals are clamped against it.
        mPlayerData.InitGoldMax(maxGold);
        int maxFood = GetResourceNumMax(Resource.RESOURCE_Food);
        mPlayerData.InitFoodMax(maxFood);

        //gold 获得玩家已有存储并刷新显示 
        int curGold = mPlayerData.GetGold();
        // Totals outside 0..max are clamped and written back; e.g. gold 12000 with max 10000
        // becomes 10000, and -5 becomes 0.
        if (curGold > maxGold || curGold < 0)
        {
            curGold = Mathf.Clamp(curGold, 0, maxGold);
            mPlayerData.SetGold(curGold);
        }
        int curFood = mPlayerData.GetFood();
        if (curFood > maxFood || curFood < 0)
        {
            curFood = Mathf.Clamp(curFood, 0, maxFood);
            mPlayerData.SetFood(curFood);
        }
        // Storages are then filled from the clamped totals, not the raw saved ones.
        AssignResourceToStorages(Resource.RESOURCE_Gold, curGold);
        AssignResourceToStorages(Resource.RESOURCE_Food, curFood);

        UpdateWorkerNum();
        InitMilitaryCampHint();

        if (!EFGlobal.instance.isEditMode)
        {
            // Natural objects are respawned only outside edit mode, given the number already
            // present.
            XCNaturalManager.instance.RespawnNatural(mDictNatural.Count);
        }

        // Recounted from scratch on every OnCreate, so earlier values do not carry over.
        mCachedLetterCount = 0;
        foreach (var iter in mDictDecoration)
        {
            if (EFUtility.IsLetterDecoration(iter.Value.objectID))
            {
                mCachedLetterCount += 1;
            }
        }

        // Stored army entries are rebuilt one unit at a time; an entry with num 3 places three
        // units, each in the first camp with room for it.
        foreach (var data in XCPlayerManager.instance.mArmyData.storageList)
        {
            for (int i = 0; i < data.num; i++)
            {
                CompleteTrainCreateArmy((EFObjectID)data.avatar_id);
            }
        }

        EFGameManager gm = EFGameManager.instance;
        gm.armyTrain.InitTrainingEffect();
        gm.magicTrain.InitTrainingEffect();
    }

    #region Operate
    //-----------------------------------------------------------------
    protected override void RevertBuilding()
    {
        // For a group, every member is moved back and its old footprint restored before the
        // selection lists are cleared; single selections use the inherited revert.
        if (isSelectVol)
        {
            foreach (EFBuilding building in mSelectVolList)
            {
                building.SendMessage("CancelMove", SendMessageOptions.DontRequireReceiver);
                XCMapManager.instance.UpdateGraph(building, building.OldBuildingRect, true);
            }
            EndVolSelect(false);
        }
        else
        {
            base.RevertBuilding();
        }
    }
    
    /// <summary>
    /// Returns 0 when the camera, its build scene manager or the town center is missing, so it can
    /// be read before the base exists.
    /// </summary>
    public static int MyTowncenterLevel
    {
        get
        {
            EFCamera cam = EFCamera.instance;
            if (cam == null)
                return 0;
            XCBuildSceneManager build = cam.buildSceneManager;
            if (build == null)
                return 0;
            TownCenter town = build.townCenter;
            if (town == null)
                return 0;
            return town.level;
        }
    }

    //右键和空格，对应连续拖拽建造
    public override void OnContinuePress(GameObject obj, Vector3 hitPos)
    {
        // Acts only when nothing is selected; with a selection the press is ignored, so held
        // continuous input does not reselect or cancel the current building.
        if (mSelected==null)
        {
            OnPress(obj, hitPos);
        }
    }

    // click mode

    public override void OnPress(GameObject obj, Vector3 hitPos)
    {
        // Presses are ignored while a building is being placed from the UI; CancelBuild resets
        // that flag.
        if (mCreateBuildingFromUI == true)
            return;

        if (!isSelectVol)
        {
            OnPress_Single(obj);
        }
        else
        {
            OnPress_Vol(obj);
        }
    }

    /// <summary>
    /// Single-selection state machine: with no selection, a non-ground hit selects it. With a
    /// selection, a ground hit cancels any uncommitted move and unselects, a hit on the selected
    /// building unselects it unless it was dragged, and a hit on another object cancels any pending
    /// move and switches the selection to it.
    /// </summary>
    protected void OnPress_Single(GameObject obj)
    {
        if (obj == null)
            return;

        if (mSelected == null)
        {
            if (obj.layer != LayerMask.NameToLayer("Ground")) //click non-ground layer
                Select(obj);
        }
        else //mSelected!=null preNoGrond=true
        {
            EFBuilding sbuilding = mSelected.GetComponent<EFBuilding>();
            if (obj.layer == LayerMask.NameToLayer("Ground")) //click ground layer
            {
                // An uncommitted drag is sent back and the old rect is written into the graph
                // again, so occupancy matches the building's original spot.
                if (sbuilding.operateState==EFBuilding.OperateState.Moved)  //Press Down and Move
                {
                    mSelected.SendMessage("CancelMove");
                    XCMapManager.instance.UpdateGraph(sbuilding, sbuilding.OldBuildingRect, true);
                }
                          
                UnSelect();
            }   
            else   //click non-ground layer
            {
                if (mSelected == obj) //click on mSelected
                {
                    //records in procOnRelease
                    if (sbuilding.operateState != EFBuilding.OperateState.Moved)  //press down and release
                    {
                        // After a drag the building stays selected, because the drag is committed
                        // or left pending by the release handler.
                        UnSelect();
                    }
                }
                else
                {
                    if (sbuilding.operateState == EFBuilding.OperateState.Moved)  // Press Down and Move
                    {
                        mSelected.SendMessage("CancelMove");
                        XCMapManager.instance.UpdateGraph(sbuilding, sbuilding.OldBuildingRect, true);
                    }
 
                    UnSelect();
                    Select(obj);
                }
            }
        }
    }

    /// <summary>
    /// With a pending rotation, the press first tries to commit the whole group through
    /// OnRelease_Vol. Only if that fails, because some member overlaps, is the press handled as an
    /// ordinary group press.
    /// </summary>
    protected void OnPress_Vol(GameObject obj)
    {
        if (mRelativePosList == null || mRelativePosList.Count == 0)
        {
            Process_OnPress_Vol(obj);
            return;
        }

        //release on ground, auto cancel
        if (!OnRelease_Vol())
        {
            Process_OnPress_Vol(obj);
        }
    }

    //release on other selected, auto pass.
    protected void Process_OnPress_Vol(GameObject obj)
    {
        //press on ground, auto cancel
        if (obj == null || mSelectVolList == null)
            return;

        // A ground press reverts and disbands the group. A press on any building other than
        // mSelected, including another group member, reverts the group and selects that building
        // alone. A press on mSelected or on a non-building does nothing.
        XCMapManager xmap = XCMapManager.instance;

        if (obj.layer == LayerMask.NameToLayer("Ground"))
        {
            foreach (EFBuilding building in mSelectVolList)
            {
                building.SendMessage("CancelMove", SendMessageOptions.DontRequireReceiver);
                xmap.UpdateGraph(building, building.OldBuildingRect, true);
            }
            // mSelected is cleared before EndVolSelect and UpdateBuildingOperate, so the operate
            // panel refreshes with no selection.
            mSelected = null;
            EndVolSelect(false);
            UpdateBuildingOperate();
        }
        else if (mSelected != obj && obj.GetComponent<EFBuilding>() != null)
        {
            foreach (EFBuilding building in mSelectVolList)
            {
                building.SendMessage("CancelMove", SendMessageOptions.DontRequireReceiver);
                xmap.UpdateGraph(building, building.OldBuildingRect, true);
            }
            EndVolSelect(false);
            Select(obj);
        }
    }

    // release
    public override void OnRelease()
    {
        // Ignored during UI placement, like OnPress.
        if (mCreateBuildingFromUI == true)
            return;

        if (!isSelectVol)
        {
            OnRelease_Single();
        }
        else
        {
            OnRelease_Vol();
        }
    }

    /// <summary>
    /// The move is committed only if the current footprint is free: the new rect goes into the
    /// graph and CompleteMove is sent. Otherwise nothing is written and the move stays pending
    /// until a later press or Exit reverts it.
    /// </summary>
    protected void OnRelease_Single()
    {
        if (mSelected == null)
            return;

        EFBuilding building = mSelected.GetComponent<EFBuilding>();
        if (building != null)
        {
            if (!XCMapManager.instance.IsOccupancy(building.BuildingRect))
            {
                {
                    XCMapManager.instance.UpdateGraph(building, building.BuildingRect, true);
                    mSelected.SendMessage("CompleteMove");
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when the group was committed. With no dragged member and no pending
    /// rotation it returns false without checking. All footprints are checked before any is
    /// written, so either every member commits or none does.
    /// </summary>
    protected bool OnRelease_Vol()
    {
        if (mSelected == null)
        {
            if (mRelativePosList == null || mRelativePosList.Count == 0)
                return false;
        }

        foreach (EFBuilding building in mSelectVolList)
        {
            if (XCMapManager.instance.IsOccupancy(building.BuildingRect))
            {
                return false;
            }
        }

        foreach (EFBuilding building in mSelectVolList)
        {
            // Each member's new rect is written to the graph and it is told to finish moving and
            // drop its own highlight.
            XCMapManager.instance.UpdateGraph(building, building.BuildingRect, true);
            building.SendMessage("CompleteMove", SendMessageOptions.DontRequireReceiver);
            building.SendMessage("UnSelect", SendMessageOptions.DontRequireReceiver);
        }
        // EndVolSelect(true) skips the wall-direction refresh used on cancel, and then the member
        // last dragged is selected on its own.
        EndVolSelect(true);
        Select(mSelected);
        return true;
    }

    //drag
    public override bool OnDrag(GameObject obj, Vector3 hitPos)
    {
        // Returns whether the drag was consumed by a building move.
        bool ret = false;

        if (!isSelectVol)
        {
            ret = OnDrag_Single(obj, hitPos);
        }
        else
        {
            ret = OnDrag_Vol(obj, hitPos);
        }

        return ret;
    }

    protected bool OnDrag_Single(GameObject obj, Vector3 hitPos)
    {
        // Only dragging the already selected building moves it; dragging anything else returns
        // false.
        if (mSelected != null && mSelected == obj)  //is selected
        {
            EFBuilding building = mSelected.GetComponent<EFBuilding>();

            if (!building.canMove)
                return false;

            //we need update the graph everytime just because move will change building's boundary
            //and optimize like checking when boundary is changed (very tricky, need to pay attention on that) will be better.
            if (building.operateState != EFBuilding.OperateState.Moved)
            {
                // On the first drag step the building's old footprint is removed from the graph
                // (false), so its own cells do not count as occupied when its new rect is checked.
                XCMapManager.instance.UpdateGraph(building, building.OldBuildingRect, false);
            }

            // The move is relative: with mOrginalSelectPos (5,5) and the hit mapping to (7,4), the
            // building is moved by (2,-1), and (7,4) becomes the anchor for the next step.
            MapPos mapPos = EFUtility.WorldPosToMapPos(hitPos, ObjectType.OT_Building);

            MapPos offsetMapPos = mapPos - mOrginalSelectPos;
            mSelected.SendMessage("Move", offsetMapPos);
            mOrginalSelectPos = mapPos;

            // AfterMove receives whether the new rect overlaps something, which the release
            // handler checks again before committing.
            bool occupied = XCMapManager.instance.IsOccupancy(building.BuildingRect) ? true : false;
            mSelected.SendMessage("AfterMove", occupied);
            return true;
        }

        return false;
    }

    protected bool OnDrag_Vol(GameObject obj, Vector3 hitPos)
    {
        // Drags starting on ground or on nothing never move the group.
        if (obj == null || obj.layer == LayerMask.NameToLayer("Ground"))
            return false;

        // The dragged object becomes mSelected even before its group membership is checked;
        // OnRelease_Vol later selects it.
        if (mSelected != obj)
            mSelected = obj;

        EFBuilding building = obj.GetComponent<EFBuilding>();

        //is selected
        if (building == null || !mSelectVolList.Contains(building))
            return false;

        MapPos mapPos = EFUtility.WorldPosToMapPos(hitPos, ObjectType.OT_Building);

        // Every member moves by the same offset, so the group keeps its shape.
        MapPos offsetMapPos = mapPos - mOrginalSelectPos;

        // One flag for the whole group: if any member overlaps, every member receives
        // AfterMove(true).
        bool occupied = false;

        foreach (EFBuilding bd in mSelectVolList)
        {
            // The loop returns false at the first member that cannot move.
            if (!bd.canMove)
                return false;
            // Each member gets its own MapPos copy of the offset.
            bd.SendMessage("Move", new MapPos(offsetMapPos));
            if (XCMapManager.instance.IsOccupancy(bd.BuildingRect))
            {
                occupied = true;
            }
        }
        // The anchor is advanced once, after all members have moved.
        mOrginalSelectPos = mapPos;

        foreach (EFBuilding bd in mSelectVolList)
        {
            bd.SendMessage("AfterMove", occupied);
        }

        return true;
    }

    //-----------------------------------------------------------------
    private void StartVolSelect()
    {
        // Members are flagged, and walls work out their direction using GetBuildingFromPos, which
        // sees only group members. Every member's footprint is removed from the graph so the group
        // can pass over its own cells.
        foreach (EFBuilding bd in mSelectVolList)
        {
            bd.volSelected = true;
            Wall wall = bd as Wall;
            if (wall != null)
                wall.InitWallDirect(GetBuildingFromPos);
            XCMapManager.instance.UpdateGraph(bd, bd.OldBuildingRect, false);
        }

        // No single building is selected during a group selection; the operate panel then shows
        // the group options.
        mSelected = null;
        UpdateBuildingOperate();
    }

    private void EndVolSelect(bool completeMove)
    {
        // When the group is cancelled rather than committed, each member is asked to update its
        // current and old wall direction.
        foreach (EFBuilding bd in mSelectVolList)
        {
            bd.volSelected = false;
            if (!completeMove)
            {
                bd.SendMessage("UpdateCurAndOldWallDirect", SendMessageOptions.DontRequireReceiver);
            }
        }
        // Both lists are cleared, not nulled. mMulUpgradeList must already exist, which holds
        // because SelectVolBuilding creates it before any group is active.
        mSelectVolList.Clear();
        mMulUpgradeList.Clear();
        if (mRelativePosList != null)
        {
            mRelativePosList.Clear();
        }
    }

    // used for refresh picture of wall.
    private EFBuilding GetBuildingFromPos(MapPos pos)
    {
        // Linear search over the group only; returns the member whose top-left cell equals pos, or
        // null, which the wall direction code receives for non-members.
        EFBuilding ret = null;
        foreach (EFBuilding bd in mSelectVolList)
        {
            if (bd.BuildingRect.leftTop == pos)
            {
                ret = bd;
                break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Starts a group from selectBuilding, which is always placed first. Only the longer axis is
    /// kept, and a tie goes to the vertical axis: two matches to the left and one to the right (3)
    /// beat two above (2), giving a group of four.
    /// </summary>
    public void SelectVolBuilding(EFBuilding selectBuilding, bool sameLevel)
    {
        if (mSelectVolList == null)
            mSelectVolList = new List<EFBuilding>();

        mSelectVolList.Clear();
        mSelectVolList.Add(selectBuilding);

        List<EFBuilding> xList = new List<EFBuilding>();
        List<EFBuilding> yList = new List<EFBuilding>();

        SearchVolBuilding(selectBuilding, xList, yList, sameLevel);

        if (xList.Count > yList.Count)
        {
            mSelectVolList.AddRange(xList);
        }
        else
        {
            mSelectVolList.AddRange(yList);
        }

        // The upgrade list is built before StartVolSelect, because StartVolSelect refreshes the
        // operate panel, which reads that list.
        UpdateMulUpgradeList();
        StartVolSelect();
    }

    //点击翻转按钮
    public void RotateVolBuilding()
    {
        // Each press rotates the current layout again around the first member's top-left cell; the
        // offsets are recomputed from live positions every time.
        if (mSelectVolList == null || mSelectVolList.Count == 0)
            return;

        if (mRelativePosList == null)
            mRelativePosList = new List<MapPos>();
        mRelativePosList.Clear();

        MapPos centerPos = mSelectVolList[0].BuildingRect.leftTop;
        foreach (EFBuilding building in mSelectVolList)
        {
            MapPos iterPos = new MapPos();
            iterPos = building.BuildingRect.leftTop - centerPos;
            mRelativePosList.Add(iterPos);
        }

        bool occupied = false;

        // Each member is moved from where it is now to pivot plus rotated offset. With pivot
        // (10,10) and a member at (12,10), the offset is (2,0); if RotateCloclwise gave (0,-2),
        // the target would be (10,8) and the Move offset (-2,-2).
        for (int i = 0; i < mRelativePosList.Count; i++)
        {
            MapPos relativePos = EFUtility.RotateCloclwise(mRelativePosList[i]);
            MapPos offsetPos = (centerPos + relativePos) - mSelectVolList[i].BuildingRect.leftTop;
            mSelectVolList[i].SendMessage("Move", new MapPos(offsetPos));
            if (XCMapManager.instance.IsOccupancy(mSelectVolList[i].BuildingRect))
            {
                occupied = true;
            }
        }

        // All members get the same occupied flag, and walls recompute their direction only after
        // every member has moved, so neighbour lookups see final positions.
        foreach (EFBuilding building in mSelectVolList)
        {
            building.SendMessage("AfterMove", occupied);
            Wall wall = building as Wall;
            if (wall == null)
                continue;
            wall.InitWallDirect(GetBuildingFromPos);
        }
    }

    private void UpdateMulUpgradeList()
    {
        // A member qualifies when it is below its maximum level and the town center meets the
        // requirement read from the upgrade data for its current level.
        if (mMulUpgradeList == null)
            mMulUpgradeList = new List<EFBuilding>();
        mMulUpgradeList.Clear();

        foreach (EFBuilding building in mSelectVolList)
        {       
            BuildingPredefinedData buildingPredefinedData = EFUtility.GetBuildingPredefinedData();
            int maxLv = buildingPredefinedData.GetMaxLevel(building.objectID);
            int townHallRequired = (int)buildingPredefinedData.GetUpgradeData(building.objectID, building.level).townCenterLevel;
            if (building.level < maxLv && townCenter.level >= townHallRequired)
            {
                mMulUpgradeList.Add(building);
            }
        }
    }

    private void SearchVolBuilding(EFBuilding building, List<EFBuilding> xList, List<EFBuilding> yList, bool sameLevel)
    {
        // -1 means any level matches; otherwise neighbours must share the start building's level.
        int checkLv = sameLevel ? building.level : -1;

        MapPos initPos = building.BuildingRect.leftTop;
        
        // Four walks start one cell from the top-left corner and step one cell at a time until
        // CheckVolBuilding fails. Left and right fill xList; down and up fill yList.
        MapPos xl = new MapPos(initPos);
        while (true)
        {
            xl.x--;
            if (!CheckVolBuilding(building.objectID, xl, xList, checkLv))
                break;
        }

        MapPos xr = new MapPos(initPos);
        while (true)
        {
            xr.x++;
            if (!CheckVolBuilding(building.objectID, xr, xList, checkLv))
                break;
        }

        MapPos yd = new MapPos(initPos);
        while (true)
        {
            yd.y--;
            if (!CheckVolBuilding(building.objectID, yd, yList, checkLv))
                break;
        }

        MapPos yu = new MapPos(initPos);
        while (true)
        {
            yu.y++;
            if (!CheckVolBuilding(building.objectID, yu, yList, checkLv))
                break;
        }
    }

    private bool CheckVolBuilding(EFObjectID objectID, MapPos pos, List<EFBuilding> list, int checkLv)
    {
        // The walk stops at the map border, an empty cell, a different object type or a level
        // mismatch. A cell of a building already listed keeps the walk going without adding a
        // duplicate.
        if (!XCMapManager.instance.CheckBuildingBorder(pos))
            return false;
        EFBuilding building = XCMapManager.instance.arrayMap[pos.x, pos.y];
        if (building == null || building.objectID != objectID)
            return false;
        if (checkLv != -1 && building.level != checkLv)
            return false;

        if (!list.Contains(building))
        {
            list.Add(building);
        }

        return true;
    }

    //tap operator
    public void Build()
    {
        // Starts construction of the building placed but not yet confirmed.
        Debug.Log("mSelected=" + mSelected);
        if (mSelected == null)
        {
            return;
        }

        EFBuilding building = mSelected.GetComponent<EFBuilding>();

        // Only a level-0 building in Idle or an earlier state can be built; anything already built
        // or in progress returns.
        if (building == null || building.level > 0 || building.State > EFStateID.STATE_Idle)
        {
            return;
        }

        // Edit mode confirms immediately with no cost and no hut.
        if (EFGlobal.instance.isEditMode)
        {
            mSelected.SendMessage("ConfirmBuild");
            mSelected.SendMessage("ConfirmBuildPost");
            MessageRouter.instance.SendMessage(EFMessageID.MSG_RESERVED_Enter, building.uID, building.uID, 0);
        }
        else
        {
            // The cost is passed negated; on a shortfall HasEnoughResource has already opened the
            // matching prompt.
            if (HasEnoughResource(building.upgradeResource, -building.upgradeCost))
            {
                // Instant builds (upgradeTime 0) other than walls need no builder hut.
                if (building.upgradeTime == 0 && building.objectID != EFObjectID.BID_Wall)
                {
                    if (building.upgradeResource == Resource.RESOURCE_Diamond)
                    {
                        BrareVioManager.instance.gemPrompUI.ConfirmUseDiamond(new CConfirmBuild(building));
                        // Diamond costs go through the confirmation dialog instead of being
                        // charged here; the analytics tag is "B", the object ID and the cost.
                        FlurryManager.LogEvent(FlurryManager.EventType.DiamondConsume, "B" + building.objectID.ToString() + building.upgradeCost.ToString(), EFCamera.instance.buildSceneManager.townCenter.level.ToString());
                    }
                    else
                    {
                        // Other resources are charged at once with reason 26, then placement is
                        // confirmed.
                        ChangeResource(building.upgradeResource, -building.upgradeCost, 26);
                        ConfirmBuild(building);
                    }
                }
                else
                {
                    Hut idleHut = null;
                    // Timed builds need an idle hut; RequestHut also refreshes mCheapestHut.
                    RequestHut(ref idleHut);

                    if (idleHut != null)
                    {
                        if (building.upgradeResource == Resource.RESOURCE_Diamond)
                        {
                            BrareVioManager.instance.gemPrompUI.ConfirmUseDiamond(new CConfirmBuild(building, idleHut));
                        }
                        else
                        {
                            ChangeResource(building.upgradeResource, -building.upgradeCost, 26);
                            ConfirmBuild(building, idleHut);
                        }
                    }
                    else if(mCheapestHut != null)
                    {                       
                        // With no idle hut, the player is offered to finish the hut whose building
                        // ends soonest, priced from its remaining time. This build is not started
                        // and must be requested again.
                        int needGem = EFUtility.ConvertTimeToGem(mCheapestHut.upgradeBuilding.upgradeLeftTime);
                        GemPromptBox gemPromp = BrareVioManager.instance.gemPrompUI;
                        gemPromp.FreeUpBuilder(needGem);
                    }
                }
            }
            else
            {
                // The shortfall is remembered as GemEventType.Build, so EventGemExchangeRes calls
                // Build again after an exchange.
                gemExchangeResDelegate = this.EventGemExchangeRes;
                mEventType = GemEventType.Build;
            }
        }
    }

    public void ConfirmBuild(EFBuilding building, Hut idleHut = null)
    {
        // Confirmation messages are sent in a fixed order, ConfirmBuild and then ConfirmBuildPost,
        // and then the router delivers MSG_RESERVED_Enter to the building itself.
        if (building != null)
        {
            building.SendMessage("ConfirmBuild", SendMessageOptions.DontRequireReceiver);
            building.SendMessage("ConfirmBuildPost", SendMessageOptions.DontRequireReceiver);
            MessageRouter.instance.SendMessage(EFMessageID.MSG_RESERVED_Enter, building.uID, building.uID, 0);
        }

        // The worker is dispatched only when a hut was supplied; instant builds pass none.
        if (idleHut != null)
             idleHut.SendWorker(building);
    }

    public void CancelBuild()
    {
        // Acts only during placement from the UI: the building is told to cancel, and the
        // selection and flag are reset so presses are handled again.
        if (mCreateBuildingFromUI && mSelected != null)
        {
            mSelected.SendMessage("CancelBuild");
            this.mSelected = null;
            mCreateBuildingFromUI = false;
        }
    }

    public void Repair()
    {
        if (mSelected == null)
            return;

        // Only a selected TrapBase can be repaired.
        EFBuilding building = mSelected.GetComponent<EFBuilding>();
        if (building == null)
            return;

        TrapBase trapBase = building as TrapBase;
        if (trapBase == null)
            return;

        // The rearm cost is taken in the trap's upgradeResource; the trap is recovered first and
        // then charged with reason 27.
        if (HasEnoughResource(trapBase.upgradeResource, -trapBase.rearmCost))
        {
            trapBase.Recover();
            ChangeResource(trapBase.upgradeResource, -trapBase.rearmCost, 27);
        }
        else
        {
            // The shortfall is remembered as Repair for replay after a gem exchange.
            gemExchangeResDelegate = this.EventGemExchangeRes;
            mEventType = GemEventType.Repair;
        }
    }

    public List<TrapBase> GetNeedRepairTrap()
    {
        // Collects every trap whose effective flag is false; entries that are not TrapBase are
        // skipped.
        List<TrapBase> ret = new List<TrapBase>();

        foreach (EFObject obj in mDictTrap.Values)
        {
            TrapBase tp = obj as TrapBase;
            if (tp != null)
            {
                if (!tp.effective)
                {
                    ret.Add(tp);
                }
            }
        }
        
        return ret;
    }

    public int RepairAllCost()
    {
        // Sum of rearm costs over traps needing repair; traps costing 100, 200 and 50 give 350.
        int ret = 0;

        List<TrapBase> trapList = GetNeedRepairTrap();
        foreach (TrapBase tp in trapList)
        {
            ret += tp.rearmCost;
        }

        return ret;
    }

    public void RepairAll()
    {
        int totalCost = RepairAllCost();
        // The total is always charged in gold, whatever each trap's upgradeResource is.
        Resource resource = Resource.RESOURCE_Gold;

        if (HasEnoughResource(resource, -totalCost))
        {
            // The list is fetched again after the check; all traps are recovered, then one
            // combined charge is made.
            List<TrapBase> trapList = GetNeedRepairTrap();
            foreach (TrapBase tp in trapList)
            {
                tp.Recover();
            }
            ChangeResource(resource, -totalCost, 27);
        }
        else
        {
            gemExchangeResDelegate = this.EventGemExchangeRes;
            mEventType = GemEventType.RepairAll;
        }
    }

    // upgrade without request hut.
    public void Upgrade()
    {
        // A non-empty multi-upgrade list means a group is selected with upgradable members, so the
        // group path runs.
        if (mMulUpgradeList == null || mMulUpgradeList.Count == 0)
        {
            Upgrade_Single();
        }
        else
        {
            Upgrade_Vol();
        }
    }

    private void Upgrade_Single()
    {
        // Upgrades mSelected using a free builder hut.
        if (mSelected == null)
            return;

        EFBuilding building = mSelected.GetComponent<EFBuilding>();
        if (HasEnoughResource(building.upgradeResource, -(int)building.upgradeCost))
        {
            Hut idleHut = null;
            RequestHut(ref idleHut);
            if (idleHut != null)
            {
                // The Upgrade message is sent before charging. Diamond upgrades use reason 5 and
                // other resources reason 26.
                mSelected.SendMessage("Upgrade");
                if (building.upgradeResource == Resource.RESOURCE_Diamond)
                {
                    ChangeResource(Resource.RESOURCE_Diamond, -building.upgradeCost, 5);
                }
                else
                {
                    ChangeResource(building.upgradeResource, -(int)building.upgradeCost, 26);
                }

                idleHut.SendWorker(building);
                // The worker is dispatched, the router sends MSG_ChangeState to the building, and
                // the operate panel is refreshed to show upgrade-state options.
                MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, building.uID, building.uID, 0);
                UpdateBuildingOperate();
            }
            else if (mCheapestHut != null)
            {
                // With no idle hut, the player is offered to free the soonest-finishing builder;
                // the upgrade itself is not started.
                int needGem = EFUtility.ConvertTimeToGem(mCheapestHut.upgradeBuilding.upgradeLeftTime);
                GemPromptBox gemPromp = BrareVioManager.instance.gemPrompUI;
                gemPromp.FreeUpBuilder(needGem);
            }
        }
        else
        {
            // A red shortfall only shows a tip; other resources go through the gem exchange and
            // replay.
            if (building.upgradeResource == Resource.RESOUECE_Red)
            {
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.WM_RedNotEnough, Color.red);
            }
            else
            {
                gemExchangeResDelegate = this.EventGemExchangeRes;
                mEventType = GemEventType.Upgrade;
            }
        }
    }

    private void Upgrade_Vol()
    {
        // mMulUpgradeCost is negated for the check; three gold walls at 500 each give -1500.
        int count = -(int)mMulUpgradeCost;

        // The first member's resource is used for both the check and the charge of the whole
        // total.
        if (HasEnoughResource(mMulUpgradeList[0].upgradeResource, count))
        {
            Hut idleHut = null;
            RequestHut(ref idleHut);

            if (idleHut != null)
            {
                ChangeResource(mMulUpgradeList[0].upgradeResource, count, 26);

                // Only gold-upgraded members get the Upgrade message, the router message and a
                // worker, and they all share the one hut found.
                foreach (EFBuilding bd in mMulUpgradeList)
                {
                    if (bd.upgradeResource == Resource.RESOURCE_Gold)
                    {
                        bd.SendMessage("Upgrade", SendMessageOptions.DontRequireReceiver);
                        idleHut.SendWorker(bd);
                        MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, bd.uID, bd.uID, 0);
                    }
                }

                // The list is rebuilt and the panel refreshed, which also recomputes
                // mMulUpgradeCost.
                UpdateMulUpgradeList();
                UpdateBuildingOperate();
            }
            else if (mCheapestHut != null)
            {
                int needGem = EFUtility.ConvertTimeToGem(mCheapestHut.upgradeBuilding.upgradeLeftTime);
                GemPromptBox gemPromp = BrareVioManager.instance.gemPrompUI;
                gemPromp.FreeUpBuilder(needGem);
            }
        }
        else
        {
            gemExchangeResDelegate = this.EventGemExchangeRes;
            mEventType = GemEventType.Upgrade;
        }
    }

    public void CancelUpgrade()
    {
        if (mSelected == null)
            return;

        EFBuilding building = mSelected.GetComponent<EFBuilding>();

        // Only a building in the Upgrade state can be cancelled.
        if (building.State != EFStateID.STATE_Upgrade)
            return;

        //refund resource
        ChangeResource(building.upgradeResource, building.upgradeCost / 2, 4);

        mSelected.SendMessage("CancelUpgrade");
        UpdateBuildingOperate();
    }

    public void Collect()
    {
        if (mSelected == null)
            return;

        // Only a ResourceCollector component can collect; other selections are ignored.
        ResourceCollector building = mSelected.GetComponent<ResourceCollector>();
        if (building == null)
            return;

        building.Collect();
    }

    public void Sell()
    {
        if (mSelected == null)
            return;

        // Selling is left entirely to the selected object's Sell handler, if it has one.
        mSelected.SendMessage("Sell", SendMessageOptions.DontRequireReceiver);
    }

    public bool BatchTrain(Dictionary<EFObjectID, int> trainList)
    {
        // Validates a whole batch before changing anything: units are split into soldiers and
        // magic, the required building level per kind is found, queue space is checked, and the
        // per-resource totals are checked. Nothing is charged or queued unless every check passes.
        List<ArmyData> soldierList = new List<ArmyData>();
        List<ArmyData> magicList = new List<ArmyData>();
        Dictionary<Resource, int> resourceStat = new Dictionary<Resource, int>();

        AvatarPredefinedData avatarData = EFUtility.GetAvatarPredefinedData();
        TemplePreData templeData = EFUtility.GetTemplePreData();
        int maxSoldierLv = -1;
        int maxMagicLv = -1;

        foreach (var pair in trainList)
        {
            EFObjectID id = pair.Key;
            ArmyData data = new ArmyData { avatar_id = (int)id, num = pair.Value };

            IArmyBasePredata soldier = null;
            int level = 0;

            // IDs strictly between Magic_Begin and Magic_End are magic and everything else is a
            // soldier; the same split is used in Train, CancelTrain and Research.
            if (id > EFObjectID.Magic_Begin && id < EFObjectID.Magic_End)
            {
                magicList.Add(data);
                soldier = templeData.GetData(id);
                level = mPlayerData.GetMagicLevel(id);
                // The highest constructLevel in the batch sets the minimum level of building
                // required for that kind.
                int needLv = soldier.constructLevel;
                if (needLv > maxMagicLv)
                    maxMagicLv = needLv;
            }
            else
            {
                soldierList.Add(data);
                soldier = avatarData.GetData(id);
                level = mPlayerData.GetSoldierLevel(id);
                int needLv = soldier.constructLevel;
                if (needLv > maxSoldierLv)
                    maxSoldierLv = needLv;
            }

            // The unit price comes from the entry at index level - 1 (levels are one-based), is
            // discounted per unit and then multiplied: a discounted price of 50 for 5 units gives
            // 250.
            int trainPrice = XCPlayerManager.instance.GetTrainDiscount(id, soldier.upgradePredata[level - 1].trainingPrice) * pair.Value;

            int resNum = 0;
            Resource res = soldier.trainingResType;
            // Totals accumulate per resource; 250 food plus 200 food gives one 450 food entry.
            resourceStat[res] = resourceStat.TryGetValue(res, out resNum) ? (resNum + trainPrice) : trainPrice;
        }

        // Needs a barracks (or temple for magic) at the required level; -1 means the batch had
        // none of that kind, and the check is skipped.
        if (maxSoldierLv != -1 && GetBuildingCount(EFObjectID.BID_Barracks, maxSoldierLv, true) <= 0)
        {
            return false;
        }

        if (maxMagicLv != -1 && GetBuildingCount(EFObjectID.BID_Temple, maxMagicLv, true) <= 0)
        {
            return false;
        }

        //space
        if (EFGameManager.instance.armyTrain.isFullTraining(soldierList))
        {
            // Queue space is checked for the whole list of each kind before resources are touched.
            PopupTips.Push(COCLocalization.L.ITT_FullTrainingArmyTips);
            return false;
        }
        if (EFGameManager.instance.magicTrain.isFullTraining(magicList))
        {
            PopupTips.Push(COCLocalization.L.ITT_FullTrainingMagicTips);
            return false;
        }

        //resource
        foreach (var pair in resourceStat)
        {
            // Every total is checked before any is charged, so a shortfall in one resource charges
            // nothing at all.
            if (!HasEnoughResource(pair.Key, -pair.Value))
            {
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_InputNotEnough);
                return false;
            }
        }

        foreach (var pair in resourceStat)
        {
            // redchk is false, so a red cost is applied directly to EventScore instead of going
            // through the server check.
            ChangeResource(pair.Key, -pair.Value, 28, false);
        }
        foreach (var item in soldierList)
        {
            EFGameManager.instance.armyTrain.Train((EFObjectID)item.avatar_id, item.num);
        }
        foreach (var item in magicList)
        {
            EFGameManager.instance.magicTrain.Train((EFObjectID)item.avatar_id, item.num);
        }

        return true;
    }

    public bool Train(EFObjectID objectID)
    {
        // Queues one unit. Returns false when the queue is full or funds are short; only a soldier
        // short of a non-red resource sets up the exchange replay.
        if ((objectID > EFObjectID.Magic_Begin && objectID < EFObjectID.Magic_End))
        {
            if (EFGameManager.instance.magicTrain.isFullTraining(objectID))
            {
                return false;
            }

            TemplePre skill = EFUtility.GetTemplePreData().GetData(objectID);
            int level = mPlayerData.GetMagicLevel(objectID);
            // The cost is the discounted training cost at the player's current level, read from
            // the entry at index level - 1.
            int finalTrainCost = XCPlayerManager.instance.GetTrainDiscount(objectID, (int)skill.upgradeData[level - 1].trainingCost);
            if (HasEnoughResource(skill.trainingResource, -finalTrainCost))
            {
                // The unit is queued before the cost is charged.
                EFGameManager.instance.magicTrain.Train(objectID, 1);
                ChangeResource(skill.trainingResource, -finalTrainCost, 28, false);
            }
            else
            {
                // Any magic shortfall pushes the WM_RedNotEnough tip and returns without arranging
                // a replay.
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.WM_RedNotEnough);
                return false;
            }
        }
        else
        {
            if (EFGameManager.instance.armyTrain.isFullTraining(objectID))
            {
                return false;
            }

            AvatarBasePredefinedData avatarData = EFUtility.GetAvatarPredefinedData().GetData(objectID);
            int level = mPlayerData.GetSoldierLevel(objectID);
            int finalTrainCost = XCPlayerManager.instance.GetTrainDiscount(objectID, (int)avatarData.upgradeData[level - 1].trainingCost);
            if (HasEnoughResource(avatarData.trainingResource, -finalTrainCost))
            {
                EFGameManager.instance.armyTrain.Train(objectID, 1);
                ChangeResource(avatarData.trainingResource, -finalTrainCost, 28, false);
            }
            else
            {
                if (avatarData.trainingResource == Resource.RESOUECE_Red)
                {
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.WM_RedNotEnough);
                }
                else
                {
                    // The ID is kept so EventGemExchangeRes can call Train(mTrainID) after an
                    // exchange.
                    mTrainID = objectID;
                    mEventType = GemEventType.Train;
                    gemExchangeResDelegate = this.EventGemExchangeRes;
                }
                return false;
            }
        }
        return true;
    }

    public void CancelTrain(TrainingSoldierCard card)
    {
        // The unit is removed from its queue, then one unit's cost is refunded with reason 5. The
        // refund is recomputed from the current level and discount at cancel time, not stored on
        // the card.
        EFObjectID cardId = card.mId;
        Guid slotId = card.mSlotID;
        bool isBuffer = card.mIsBuffer;

        if (cardId > EFObjectID.Magic_Begin && cardId < EFObjectID.Magic_End)
        {
            EFGameManager.instance.magicTrain.CancelTrain(isBuffer, cardId, slotId);
            TemplePre magicData = EFUtility.GetTemplePreData().GetData(cardId);
            int level = mPlayerData.GetMagicLevel(cardId);
            int finalTrainCost = XCPlayerManager.instance.GetTrainDiscount(cardId, (int)magicData.upgradeData[level - 1].trainingCost);
            //返魔法屋的粮食
            ChangeResource(magicData.trainingResource, finalTrainCost, 5, false);
        }
        else
        {
            EFGameManager.instance.armyTrain.CancelTrain(isBuffer, cardId, slotId);
            AvatarBasePredefinedData avatarData = EFUtility.GetAvatarPredefinedData().GetData(cardId);
            int level = mPlayerData.GetSoldierLevel(cardId);
            int finalTrainCost = XCPlayerManager.instance.GetTrainDiscount(cardId, (int)avatarData.upgradeData[level - 1].trainingCost);
            ChangeResource(avatarData.trainingResource, finalTrainCost, 5, false);
        }
    }

    public void CompleteTrainCreateArmy(EFObjectID objectID)
    {
        // Places one trained unit in the first camp, in list order, with room for its housing
        // space.
        List<MilitaryCamp> campList = militaryCampList;
        if (campList.Count == 0)
        {
            return;
        }

        MilitaryCamp camp = null;

        AvatarBasePredefinedData avatarData = EFUtility.GetAvatarPredefinedData().GetData(objectID);
        foreach (MilitaryCamp iter in campList)
        {
            // With capacity 20 and 17 housed, 3 remain, so a unit needing 5 skips this camp and
            // the next one is tried.
            int iterRemainSpace = iter.housingSpace - iter.curHoused;
            if (iterRemainSpace >= avatarData.housingSpace)
            {
                camp = iter;
                break;
            }
        }
        //This build should not be null!
        if (camp != null)
        {
            // When no camp has room, no unit is created; the camp hint is refreshed either way.
            camp.CreateArmy(objectID, camp.GetArmyPosition());
        }

        InitMilitaryCampHint();
    }

    public void Research(EFObjectID objectID)
    {
        if (mSelected == null)
            return;

        // Research needs a selected Laboratory.
        Laboratory building = mSelected.GetComponent<Laboratory>();
        if (building == null)
            return;

        int level = 0;
        int upgradeCost = 0;
        Resource res = Resource.RESOURCE_None;
        if (objectID > EFObjectID.Magic_Begin && objectID < EFObjectID.Magic_End)
        {
            //magic soldier
            TemplePreData templeData = EFUtility.GetTemplePreData();
            TemplePre skill = templeData.GetData(objectID);
            level = mPlayerData.GetMagicLevel(objectID);
            // The research cost is the upgradeCost of the current level's entry (index level - 1)
            // in the resource used for training.
            upgradeCost = (int)skill.upgradeData[level - 1].upgradeCost;
            res = skill.trainingResource;
        }
        else
        {
            //normal soldier
            AvatarPredefinedData avatarData = EFUtility.GetAvatarPredefinedData();
            AvatarBasePredefinedData avatar = avatarData.GetData(objectID);
            level = mPlayerData.GetSoldierLevel(objectID);
            upgradeCost = (int)avatar.upgradeData[level - 1].upgradeCost;
            res = avatar.trainingResource;
        }

        if (HasEnoughResource(res, -upgradeCost))
        {
            // Research starts before the cost is charged with reason 29.
            building.StartResearch(objectID);
            ChangeResource(res, -upgradeCost, 29);
        }
        else
        {
            if (res == Resource.RESOUECE_Red)
            {
                PopupTips.Push(COCLocalization.L.WM_RedNotEnough);
            }
            else
            {
                // Non-red shortfalls keep the ID so Research can be replayed after a gem exchange.
                mTrainID = objectID;
                mEventType = GemEventType.Research;
                gemExchangeResDelegate = this.EventGemExchangeRes;
            }
        }
    }

    public void FinishNow_Upgrade()
    {
        if (mSelected == null)
            return;

        EFBuilding building = mSelected.GetComponent<EFBuilding>();

        // The gem price is derived from the remaining upgrade time and checked against the balance
        // here. Charging is not done in this method; the price travels in the confirmation object.
        int gemCount = EFUtility.ConvertTimeToGem(building.upgradeLeftTime);
        if (mPlayerData.GetGem() >= gemCount)
        {
            BrareVioManager.instance.gemPrompUI.ConfirmUseDiamond(new CConfirmUseDiamond_Upgrade(gemCount, building));
        }
        else
        {
            // If the player has too few gems, the gem shop opens instead of the dialog.
            BrareVioManager.instance.gemPrompUI.EnterGemShop();
        }
    }

    public void FinishNow_Research()
    {
        if (mSelected == null)
            return;

        Laboratory building = mSelected.GetComponent<Laboratory>();
        if (building == null)
            return;

        // Same flow as FinishNow_Upgrade, priced from the laboratory's remaining research time.
        int gemCount = EFUtility.ConvertTimeToGem(building.researchLeftTime);
        if (mPlayerData.GetGem() >= gemCount)
        {
            BrareVioManager.instance.gemPrompUI.ConfirmUseDiamond(new CConfirmUseDiamond_Research(gemCount, building));
        }
        else
        {
            BrareVioManager.instance.gemPrompUI.EnterGemShop();
        }
    }

    public void FreeUpBuilder()
    {
        // Works only after a RequestHut call has set mCheapestHut, and only if that hut still has
        // a building (ID not 0) that is still upgrading.
        if (mCheapestHut != null && mCheapestHut.upgradeBuildingID != 0 && mCheapestHut.upgradeBuilding.State == EFStateID.STATE_Upgrade)
        {
            EFBuilding building = mCheapestHut.upgradeBuilding;
            int gemCount = EFUtility.ConvertTimeToGem(building.upgradeLeftTime);
            if (mPlayerData.GetGem() >= gemCount)
            {
                //此处不需要判断是否是移动状态
                building.SendMessage("CompleteUpgrade", SendMessageOptions.DontRequireReceiver);
                ChangeResource(Resource.RESOURCE_Diamond, -gemCount, 6);
            }
            else
            {
                BrareVioManager.instance.gemPrompUI.EnterGemShop();
            }
        }
    }

    public void RecoverHeroHP(EFObjectID objectID)
    {
        // Needs a shrine and a tracked state for this hero; otherwise nothing happens.
        Shrine shrine = EFCamera.instance.buildSceneManager.shrine;
        if (shrine == null)
            return;

        HeroState hero = null;
        if (!shrine.heroStateDict.TryGetValue(objectID, out hero))
            return;

        // The price comes from the remaining recover time converted with the training-time gem
        // rate, then the hero discount is applied.
        int gemCount = XCPlayerManager.instance.GetHeroDiscoverDiscount(objectID, EFUtility.ConvertTrainTimeToGem(hero.recoverTime));
        if (mPlayerData.GetGem() >= gemCount)
        {
            // The shrine is told to finish recovery, then the gems are charged with reason 7 and
            // the event is logged.
            shrine.SendMessage("CompleteRecoverHero", objectID);
            ChangeResource(Resource.RESOURCE_Diamond, -gemCount, 7);
            FlurryManager.LogEvent(FlurryManager.EventType.RecoverHero, objectID.ToString(), gemCount.ToString(), EFCamera.instance.buildSceneManager.townCenter.level.ToString());
        }
        else
        {
            BrareVioManager.instance.gemPrompUI.EnterGemShop();
        }
    }
    #endregion

    public void ContinuousBuild(EFObjectID objectID, MapRect rect, ref Direct direct)
    {
        // Places the next piece of a continuous build next to rect and keeps the run's direction
        // in the ref argument between calls. Neighbours are probed one footprint width or height
        // away from the top-left cell.
        MapPos pos = new MapPos(rect.leftTop);
        MapPos rpos = new MapPos(rect.leftTop.x + rect.width, rect.leftTop.y);
        MapPos lpos = new MapPos(rect.leftTop.x - rect.width, rect.leftTop.y);
        MapPos dpos = new MapPos(rect.leftTop.x, rect.leftTop.y - rect.height);
        MapPos upos = new MapPos(rect.leftTop.x, rect.leftTop.y + rect.height);
        // Occupancy is read at the neighbours' top-left cells only; rpos and lpos are x plus or
        // minus width, and dpos and upos are y minus or plus height.
        EFBuilding rightBuilding = XCMapManager.instance.arrayMap[rpos.x, rpos.y];
        EFBuilding leftBuilding = XCMapManager.instance.arrayMap[lpos.x, lpos.y];
        EFBuilding downBuilding = XCMapManager.instance.arrayMap[dpos.x, dpos.y];
        EFBuilding upBuilding = XCMapManager.instance.arrayMap[upos.x, upos.y];
        //找相同建造物
        if (direct == Direct.None)
        {
            // With no direction yet, one is inferred from a same-type neighbour whose opposite
            // side is empty. For rect at (10,10) with width 1, a matching building at (9,10) with
            // (11,10) empty gives Down, which places the next piece at (11,10).
            if (leftBuilding != null &&
                leftBuilding.objectID == objectID &&
                rightBuilding == null)
            {
                //成功搜索到左侧已经建造的建造物
                direct = Direct.Down;
            }
            else if (rightBuilding != null &&
                rightBuilding.objectID == objectID &&
                leftBuilding == null)
            {
                direct = Direct.Up;
            }
            else if (upBuilding != null &&
                upBuilding.objectID == objectID &&
                downBuilding == null)
            {
                direct = Direct.Right;
            }
            else if (downBuilding != null &&
                downBuilding.objectID == objectID &&
                upBuilding == null)
            {
                direct = Direct.Left;
            }
        }
        //准备放置位置
        switch (direct)
        {
            // Direction to placement: Down goes to rpos, Up to lpos, Right to dpos, Left to upos.
            // With None, pos stays at rect's own cell.
            case Direct.Down:
                pos = rpos;
                break;
            case Direct.Up:
                pos = lpos;
                break;
            case Direct.Right:
                pos = dpos;
                break;
            case Direct.Left:
                pos = upos;
                break;
            default:
                break;
        }
        //如果参照物被占,改变放置位置
        if (XCMapManager.instance.IsOccupancy(new MapRect(pos, rect.width, rect.height)))
        {
            // A blocked horizontal run turns vertical (dpos first, then upos). A blocked vertical
            // run turns horizontal (rpos first, then lpos). With no direction, all four are tried
            // in order. If every candidate is occupied, the blocked position and direction are
            // kept.
            if (direct == Direct.Up || direct == Direct.Down)
            {
                //横
                if (!XCMapManager.instance.IsOccupancy(new MapRect(dpos, rect.width, rect.height)))
                {
                    pos = dpos;
                    direct = Direct.Right;
                }
                else if (!XCMapManager.instance.IsOccupancy(new MapRect(upos, rect.width, rect.height)))
                {
                    pos = upos;
                    direct = Direct.Left;
                }
            }
            else if (direct == Direct.Left || direct == Direct.Right)
            {
                //竖
                if (!XCMapManager.instance.IsOccupancy(new MapRect(rpos, rect.width, rect.height)))
                {
                    pos = rpos;
                    direct = Direct.Down;
                }
                else if (!XCMapManager.instance.IsOccupancy(new MapRect(lpos, rect.width, rect.height)))
                {
                    pos = lpos;
                    direct = Direct.Up;
                }
            }
            else
            {
                //未知
                if (!XCMapManager.instance.IsOccupancy(new MapRect(rpos, rect.width, rect.height)))
                {
                    pos = rpos;
                    direct = Direct.Down;
                }
                else if (!XCMapManager.instance.IsOccupancy(new MapRect(lpos, rect.width, rect.height)))
                {
                    pos = lpos;
                    direct = Direct.Up;
                }
                else if (!XCMapManager.instance.IsOccupancy(new MapRect(dpos, rect.width, rect.height)))
                {
                    pos = dpos;
                    direct = Direct.Right;
                }
                else if (!XCMapManager.instance.IsOccupancy(new MapRect(upos, rect.width, rect.height)))
                {
                    pos = upos;
                    direct = Direct.Left;
                }
            }

        }
        // The building is created at the chosen cell and remembered as lastestBuilding.
        EFObject obj = OnCreate(objectID, pos);
        mLastestBuilding = obj as EFBuilding;
    }

    public override void FindOpponent()
    {
        // The match cost depends on the player's town center level and is paid in gold with reason
        // 25 before the cloud fade-in starts the battle-choose flow.
        int needFind = EFUtility.GetMatchCost(mPlayerData.GetTownCenterLevel());
        if (HasEnoughResource(Resource.RESOURCE_Gold, -needFind))
        {
            ChangeResource(Resource.RESOURCE_Gold, -needFind, 25);
            CloudFadeUI.instance.FadeIn();
            CloudFadeUI.instance.animEndDelegate = BattleChooseUI.instance.CloudFadeInEnd;
        }
        else
        {
            // Gold shortfalls are remembered as FindOpponent for replay after a gem exchange.
            gemExchangeResDelegate = this.EventGemExchangeRes;
            mEventType = GemEventType.FindOpponent;
        }
    }

    //search selectOpponentUI
    public void FindPvPOpponent(string targetID)
    {
        // PvP needs at least one hero; without one, a dialog is shown and no opponent is set.
        if (!CheckHasHero())
        {
            EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IBT_PVPHasNoHero);
            return;
        }

        {
            // The target ID is stored on the opponent before the fade-in, which ends in the PvP
            // handler.
            XCPlayerManager.instance.Opponent.GUID = targetID;
            GoFightPVP(true);
        }
    }

    private void GoFightPVP(bool ret)
    {
        // true starts the PvP fade-in; false clears the stored opponent ID.
        if (ret)
        {
            CloudFadeUI.instance.FadeIn();
            CloudFadeUI.instance.animEndDelegate = BattleChooseUI.instance.PvPCloudFadeInEnd;
        }
        else
        {
            XCPlayerManager.instance.Opponent.GUID = string.Empty;
        }
    }

    internal bool CheckPVPInit()
    {
        // True as soon as any hero has a PvP position other than -1, meaning at least one hero has
        // been placed.
        foreach (HeroData item in XCPlayerManager.instance.Player.heroDict.Values)
        {
            if (item.PvPPos != -1)
                return true;
        }
        return false;
    }

    private bool CheckHasHero()
    {
        // True when the player owns at least one hero.
        bool result = false;

        if (XCPlayerManager.instance.Player.heroDict.Count > 0)
            result = true;

        return result;
    }

    public int GetResourceNumMax(Resource resource)
    {
        // Capacity of gold or food is the sum over matching storage buildings plus the town
        // center's own capacity: two gold storages of 5000 and a town center of 1000 give 11000.
        // Only gold and food have a storage type here.
        int ret = 0;
        EFObjectID storageType = EFObjectID.ID_None;
        if (resource == Resource.RESOURCE_Gold)
        {
            storageType = EFObjectID.BID_GoldStorage;
        }
        else if (resource == Resource.RESOURCE_Food)
        {
            storageType = EFObjectID.BID_Barn;
        }

        foreach (var iter in mDictResource)
        {
            if (iter.Value.objectID == storageType)
            {
                ret += (iter.Value as ResourceGarage).totalStorageCapacity;
            }
        }

        if (resource == Resource.RESOURCE_Gold)
        {
            ret += townCenter.maxStoredGold;
        }
        else if (resource == Resource.RESOURCE_Food)
        {
            ret += townCenter.maxStoredFood;
        }

        return ret;
    }

    public bool HasEnoughResource(Resource resource, int num)
    {
        // num is the signed change, so spending passes a negative cost. Gold 300 with num -500
        // leaves -200: if 500 exceeds the gold max, the build-more-storage tip is shown; otherwise
        // a gap of 200 is converted to gems and offered through NeedMoreRes. False is returned in
        // both cases.
        if (resource == Resource.RESOURCE_Gold && mPlayerData.GetGold() + num < 0)
        {
            if (Mathf.Abs(num) > mPlayerData.GetGoldMax())
            {
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.GetString("SCM_BUILDMOREGOLD"));
            }
            else
            {
                int gap = Mathf.Abs(mPlayerData.GetGold() + num);
                int gemNum = EFUtility.ConvertResourceToGem(gap);
                BrareVioManager.instance.gemPrompUI.NeedMoreRes(resource, gap, gemNum);
            }
            return false;
        }
        else if (resource == Resource.RESOURCE_Food && mPlayerData.GetFood() + num < 0)
        {
            if (Mathf.Abs(num) > mPlayerData.GetFoodMax())
            {
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.GetString("SCM_BUILDMOREBARN"));
            }
            else
            {
                int gap = Mathf.Abs(mPlayerData.GetFood() + num);
                int gemNum = EFUtility.ConvertResourceToGem(gap);
                BrareVioManager.instance.gemPrompUI.NeedMoreRes(resource, gap, gemNum);
            }
            return false;
        }
        else if (resource == Resource.RESOURCE_Diamond && mPlayerData.GetGem() + num < 0)
        {
            // A gem shortfall opens the gem shop and returns false.
            BrareVioManager.instance.gemPrompUI.EnterGemShop();
            return false;
        }
        else if (resource == Resource.RESOUECE_Red && EmpireTaskExtraData.Instance.EventScore + num < 0)
        {
            return false;
        }
        else if (resource == Resource.RESOUECE_Medal && XCPlayerManager.instance.Player.TotleMedalNum + num < 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public int ChangeResource(Resource res, int num, int r, bool redchk = true)
    {
        // Applies a signed change and returns the amount actually applied; r is passed through to
        // the player data as the reason.
        switch (res)
        {
            case Resource.RESOURCE_Diamond:
                mPlayerData.AddGem(num, r);
                break;
            case Resource.RESOURCE_Gold:
                int nowNum = mPlayerData.GetGold();
                int maxNum = mPlayerData.GetGoldMax();
                // Only the upper bound is enforced: at 900 of 1000, adding 300 applies and returns
                // 100. Spending is applied unchanged.
                if (nowNum + num > maxNum)
                {
                    num = maxNum - nowNum;
                }
                mPlayerData.AddGold(num, r);
                // Storage visuals are refreshed only when a build scene is the active scene.
                if (EFCamera.instance.activeSceneManager is XCBuildSceneManager)
                {
                    AssignResourceToStorages(res, mPlayerData.GetGold());
                }
                break;
            case Resource.RESOURCE_Food:
                int nowNum1 = mPlayerData.GetFood();
                int maxNum1 = mPlayerData.GetFoodMax();
                if (nowNum1 + num > maxNum1)
                {
                    num = maxNum1 - nowNum1;
                }
                mPlayerData.AddFood(num, r);
                if (EFCamera.instance.activeSceneManager is XCBuildSceneManager)
                {
                    AssignResourceToStorages(res, mPlayerData.GetFood());
                }
                break;
            case Resource.RESOUECE_Red:
                // With redchk, the negated amount goes to the server check, so a -50 change sends
                // 50; without it, EventScore is changed locally by num.
                if (redchk)
                {
                    EFGameManager.instance.ServerCheckRed(-num);
                }
                else
                {
                    EmpireTaskExtraData.Instance.EventScore += num;
                }
                break;
            default:
                break;
        }
        return num;
    }

    public void DestroyArmy(EFObjectID objectID)
    {
        // Removes one unit from the first camp whose DestroyArmy reports success, then clears the
        // full flag on every camp.
        List<MilitaryCamp> campList = militaryCampList;

        foreach (MilitaryCamp iter in campList)
        {
            if (iter.DestroyArmy(objectID))
                break;
        }

        foreach (MilitaryCamp iter in campList)
        {
            iter.full = false;
        }
    }

    public void DestroyArmy(EFObjectID[] ids, int[] counts)
    {
        // ids and counts must be non-empty and the same length, otherwise nothing happens.
        if (ids.Length == 0 || ids.Length != counts.Length)
        {
            return;
        }
        List<MilitaryCamp> campList = militaryCampList;
        for (int i = 0; i < ids.Length; i++)
        {
            foreach (MilitaryCamp iter in campList)
            {
                // Each camp decrements counts[i] by reference, so the caller's array is reduced in
                // place; the search stops once the count reaches 0 or below.
                iter.DestroyArmy(ids[i], ref counts[i]);
                if (counts[i] <= 0)
                {
                    break;
                }
            }
        }

        // After removals, no camp is marked full.
        foreach (MilitaryCamp iter in campList)
        {
            iter.full = false;
        }
    }

    public void RecvDonatedArmy(ArmyData data)
    {
        // Donated units go straight to the empire castle.
        empireCastle.GetArmy(data);
    }

    public Barracks GetHighestLevelBarrack()
    {
        // A level must be strictly greater than the best so far, so among equal levels the first
        // found is kept, and a level-0 barracks is never returned.
        int someLevel = 0;
        Barracks result = null;
        foreach (var build in mDictOther)
        {
            if (build.Value.objectID == EFObjectID.BID_Barracks && build.Value.level > someLevel)
            {
                someLevel = build.Value.level;
                result = build.Value as Barracks;
            }
        }
        return result;
    }

    public void InitMilitaryCampHint()
    {
        // Every camp gets the same full flag: full once stored army reaches the maximum storage
        // capacity.
        Training train = EFGameManager.instance.armyTrain;
        bool isFull = (train.GetCurStorageCapacity() >= train.GetMaxStorageCapacity());
        foreach (MilitaryCamp iter in militaryCampList)
        {
            iter.full = isFull;
        }
    }

    /////////////////////selectOperate//////////////////////////////////
    public override void UpdateBuildingOperate()
    {
        // Builds a bitmask of the operations offered for the current selection and hands it to the
        // common UI with a building; edit mode shows no operations.
        if (EFGlobal.instance.isEditMode)
        {
            return;
        }

        int opList = 0;
        EFBuilding selectBuilding = null;

        if (isSelectVol)
        {
            // Multi-upgrade is offered only when the first upgradable member uses gold. A
            // temporary EFBuilding carries the resource and summed cost for the panel to display.
            if ((mMulUpgradeList != null && mMulUpgradeList.Count != 0) && mMulUpgradeList[0].upgradeResource == Resource.RESOURCE_Gold)
            {
                opList |= BuildingOperate.Type.OPERATE_MulUpgrade;
                selectBuilding = new EFBuilding();
                selectBuilding.upgradeResource = mMulUpgradeList[0].upgradeResource;

                // The total is rebuilt from zero each refresh, counting only gold members;
                // Upgrade_Vol later charges this value.
                mMulUpgradeCost = 0;
                {
                    foreach (EFBuilding iter in mMulUpgradeList)
                    {
                        if (iter.upgradeResource == Resource.RESOURCE_Gold)
                        {
                            mMulUpgradeCost += iter.upgradeCost;
                        }
                    }
                }
                selectBuilding.upgradeCost = mMulUpgradeCost;
            }

            // Rotate is always offered for a group.
            opList |= BuildingOperate.Type.OPERATE_Rotate;
        }
        else if (mSelected != null)
        {
            selectBuilding = mSelected.GetComponent<EFBuilding>();
            if (selectBuilding != null)
            {
                // Natural objects offer cancel and finish-now while being removed, and remove
                // otherwise.
                if (selectBuilding is EFNatural)
                {
                    if (selectBuilding.State == EFStateID.STATE_Upgrade)
                    {
                        opList |= BuildingOperate.Type.OPERATE_Cancel;
                        opList |= BuildingOperate.Type.OPERATE_FinishNow;
                    }
                    else
                    {
                        opList |= BuildingOperate.Type.OPERATE_Remove;
                    }
                }
                else if (selectBuilding is EFDecoration)
                {
                    // Decorations offer upgrade below their maximum level and always info; two
                    // decoration IDs offer a diamond fill and the rest offer sell.
                    if (selectBuilding.level < EFUtility.GetDecorationPreData().GetMaxLevel(selectBuilding.objectID))
                    {
                        opList |= BuildingOperate.Type.OPERATE_Upgrade;
                    }
                    opList |= BuildingOperate.Type.OPERATE_Info;
                    if (selectBuilding.objectID == EFObjectID.DID_Build01 || selectBuilding.objectID == EFObjectID.DID_Build03)
                    {
                        opList |= BuildingOperate.Type.OPERATE_FillDiamond;
                    }
                    else
                    {
                        opList |= BuildingOperate.Type.OPERATE_Sell;
                    }
                }
                else
                {
                    // A building mid-upgrade offers cancel and finish-now, plus info when it
                    // already exists (level above 0). Speed-up is offered only when that setting
                    // is on and speed-up items are owned.
                    if (selectBuilding.State == EFStateID.STATE_Upgrade)
                    {
                        if (selectBuilding.level > 0)
                        {
                            opList |= BuildingOperate.Type.OPERATE_Info; //is upgrade
                        }
                        opList |= BuildingOperate.Type.OPERATE_Cancel;
                        opList |= BuildingOperate.Type.OPERATE_FinishNow;
                        if (GameSettingAssets.Instance.HasToggle(GameSettingAssets.ToggleConfig.TType.hasBuildSpeed) &&
                            XCItemDataManager.Instance.GetSpeedUpItemAllCount() > 0)
                        {
                            opList |= BuildingOperate.Type.OPERATE_BuildSpeedUp;
                        }
                    }
                    else
                    {
                        opList |= BuildingOperate.Type.OPERATE_Info;

                        // A trap that needs rearming shows repair and hides upgrade. Repair-all
                        // appears while any trap needs repair.
                        bool repaired = false;
                        TrapBase trapBase = selectBuilding as TrapBase;
                        if (trapBase != null)
                        {
                            if (!trapBase.effective)
                            {
                                opList |= BuildingOperate.Type.OPERATE_Repair;
                                repaired = true;
                            }
                            if (GetNeedRepairTrap().Count != 0)
                            {
                                opList |= BuildingOperate.Type.OPERATE_RepairAll;
                            }
                        }

                        if (selectBuilding.level < EFUtility.GetBuildingPredefinedData().GetMaxLevel(selectBuilding.objectID) && !repaired)
                        {
                            opList |= BuildingOperate.Type.OPERATE_Upgrade;
                        }

                        // Extra actions depend on building type, for example train and speed-up
                        // for barracks, collect for mines and farms, and group selection for
                        // walls.
                        switch (selectBuilding.objectID)
                        {
                            case EFObjectID.BID_Barracks:
                                opList |= BuildingOperate.Type.OPERATE_Train;
                                opList |= BuildingOperate.Type.OPERATE_Speedup;
                                break;
                            case EFObjectID.BID_Temple:
                                opList |= BuildingOperate.Type.OPERATE_TrainM;
                                opList |= BuildingOperate.Type.OPERATE_SpeedupM;
                                break;
                            case EFObjectID.BID_MilitaryCamp:
                                opList |= BuildingOperate.Type.OPERATE_Train;
                                break;
                            case EFObjectID.BID_GoldMine:
                            case EFObjectID.BID_Farm:
                                opList |= BuildingOperate.Type.OPERATE_Collect;
                                if (GameSettingAssets.Instance.HasToggle(GameSettingAssets.ToggleConfig.TType.Ambuse))
                                    opList |= BuildingOperate.Type.OPERATE_EditAmbush;
                                break;
                            case EFObjectID.BID_Laboratory:
                                opList |= BuildingOperate.Type.OPERATE_Research;
                                break;
                            case EFObjectID.BID_Wall:
                                opList |= BuildingOperate.Type.OPERATE_SelectVol;
                                break;
                            case EFObjectID.BID_BombTower:
                                opList |= BuildingOperate.Type.OPERATE_FillFood;
                                opList |= BuildingOperate.Type.OPERATE_FillRed;
                                break;

                            default:
                                break;
                        }
                    }

                    //special case process
                    if (selectBuilding.objectID == EFObjectID.BID_EmpireCastle)
                    {
                        // Castle actions appear only once it is complete; requesting troops also
                        // needs guild membership.
                        if (((selectBuilding as EmpireCastle).BuildingData as GuildCastleData).isComplete)
                        {
                            if (XCPlayerManager.instance.Player.GuildInfo.HasGuild)
                            {
                                opList |= BuildingOperate.Type.OPERATE_RequestArmy;
                            }

                            opList |= BuildingOperate.Type.OPERATE_ViewEmpire;
                        }
                    }
                    else if (selectBuilding.objectID == EFObjectID.BID_Shrine)
                    {
                        opList |= BuildingOperate.Type.OPERATE_Call;
                    }
                    else if (selectBuilding.objectID == EFObjectID.BID_Smithy)
                    {
                        opList |= BuildingOperate.Type.OPERATE_ViewSmithy;
                    }
                }
            }
        }
        // Called with opList 0 and a null building when nothing is selected, which clears the
        // options.
        BrareVioManager.instance.commomUI.OnSelect(opList, selectBuilding);
    }

    public void UpdateWorkerNum()
    {
        // Each entry of the hut dictionary is treated as a Hut; the idle and total counts go to
        // the build UI.
        int all = 0;
        int idle = 0;
        all = mDictHut.Count;
        foreach (EFObject eobj in mDictHut.Values)
        {
            Hut hut = eobj as Hut;
            if (hut.isIdle)
            {
                idle++;
            }
        }

        BrareVioManager.instance.buildUI.UpdateWorkerNum(idle, all);
    }

    protected override void EventGemExchangeRes(Resource resource, int gemNum, int resourceNum)
    {
        // Gems are checked again, charged with the EXR reason for that resource, and the bought
        // amount is added with reason -1. The original action is then called again, and this time
        // its own funds check can pass.
        if (mPlayerData.GetGem() >= gemNum)
        {
            ChangeResource(Resource.RESOURCE_Diamond, -gemNum, EFUtility.EXR(resource));
            ChangeResource(resource, resourceNum, -1);
            BrareVioManager.instance.gemPrompUI.OnClickClose();
            switch (mEventType)
            {
                case GemEventType.Build:
                    Build();
                    break;
                case GemEventType.Upgrade:
                    Upgrade();
                    break;
                case GemEventType.Train:
                    Train(mTrainID);
                    // The stored ID is reset after replaying Train or Research, so a later
                    // exchange cannot replay a stale ID.
                    mTrainID = EFObjectID.ID_None;
                    break;
                case GemEventType.Research:
                    Research(mTrainID);
                    mTrainID = EFObjectID.ID_None;
                    break;
                case GemEventType.FindOpponent:
                    FindOpponent();
                    break;
                case GemEventType.Repair:
                    Repair();
                    break;
                case GemEventType.RepairAll:
                    RepairAll();
                    break;
                default:
                    break;
            }
        }
        else
        {
            // If there are still too few gems, the gem shop opens and nothing is replayed.
            BrareVioManager.instance.gemPrompUI.EnterGemShop();
        }
    }

    public void MakeWorkerBackHut(int uid)
    {
        // The first hut whose upgrade target matches uid takes its worker back; other huts are
        // untouched.
        foreach(EFObject eobj in mDictHut.Values)
        {
            Hut hut = eobj as Hut;
            if (hut.upgradeBuildingID == uid)
            {
                hut.ReceiveWorker();
                break;
            }
        }
    }

    void RequestHut(ref Hut idleHut)
    {
        // Scans the huts in dictionary order and stops at the first idle one. Each busy hut seen
        // before that is compared on its building's remaining upgrade time, so huts at 300 and 120
        // leave the 120 one in mCheapestHut. idleHut is left unchanged when none is idle.
        mCheapestHut = null;
        int minLeftTime = int.MaxValue;
        foreach (EFObject eobj in mDictHut.Values)
        {
            Hut hut = eobj as Hut;
            if (hut == null)
                continue;

            if (hut.isIdle)
            {
                idleHut = hut;
                break;
            }
            
            // The comparison is strict, so among equal remaining times the first hut found is
            // kept.
            if (hut.upgradeBuilding.upgradeLeftTime < minLeftTime)
            {
                mCheapestHut = hut;
                minLeftTime = hut.upgradeBuilding.upgradeLeftTime;
            }
        }
    }
}
