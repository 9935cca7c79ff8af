/*
 * Drives the editing scene: creating and removing buildings through the form-edit UI, and moving
 * either one selected building or a straight run of same-type buildings held in mSelectVolList.
 * Touch input arrives through OnPress, OnDrag and OnRelease, and each branches on isSelectVol to a
 * single-building or group handler. When a move starts, the building's old rectangle is taken out
 * of XCMapManager's map. It is written back at the new rectangle on a free release, or at
 * OldBuildingRect on cancel. SelectVolBuilding starts a group, RotateVolBuilding turns it, and
 * EndVolSelect ends it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 全局编辑场景
/// </summary>
public class XCEditSceneManager : XCLowLimitSceneManager
{
    /// <summary>
    /// Set by ContinuousBuild to the building it last created, or to null when OnCreate's result is
    /// not an EFBuilding.
    /// </summary>
    private EFBuilding mLastestBuilding = null;
    private int mCachedLetterCount = 0;

    /// <summary>
    /// The group built by SelectVolBuilding: the tapped building first, then the longer same-type
    /// run found beside it.
    /// </summary>
    private List<EFBuilding> mSelectVolList = null;
    /// <summary>
    /// Group members that are below their max level and whose upgrade's town-center requirement is
    /// met.
    /// </summary>
    private List<EFBuilding> mMulUpgradeList = null;
    /// <summary>
    /// Each member's leftTop relative to the first member. Only RotateVolBuilding fills it, and
    /// while it is non-empty the next group press first tries to place the group.
    /// </summary>
    private List<MapPos> mRelativePosList = null;

    #region Property

    public EFBuilding lastestBuilding
    {
        get { return mLastestBuilding; }
        set { mLastestBuilding = value; }
    }

    public int CachedLetterCount
    {
        get { return mCachedLetterCount; }
        set { mCachedLetterCount = value; }
    }

    public List<EFBuilding> selectVolList
    {
        get { return mSelectVolList; }
    }

    /// <summary>
    /// True only while a group exists. The press, drag and release handlers all branch on it.
    /// </summary>
    public bool isSelectVol
    {
        get { return mSelectVolList != null && mSelectVolList.Count > 0; }
    }

    #endregion


    #region Override
    public override void Enter()
    {
        base.Enter();
        root.gameObject.SetActive(true);

        foreach (EFBuilding building in GetBuildingList())
        {
            building.Reset();
            // Leaves refUID_Building at least as large as the biggest uID among the scene's
            // buildings.
            if (refUID_Building < building.uID)
            {
                refUID_Building = building.uID;
            }
        }

        // The cloud fade is skipped when the scene is entered from war mode.
        if (EFGameManager.instance.fromMode != GameMode.MODE_WAR)
        {
            CloudFadeUI.instance.FadeOut();
        }

    }

    public override void Exit()
    {
        // Moved buildings are put back at OldBuildingRect in the map before the maps and managers
        // below are cleared.
        CancelBuild();
        if (isSelectVol)
        {
            foreach (EFBuilding building in mSelectVolList)
            {
                building.SendMessage("CancelMove", SendMessageOptions.DontRequireReceiver);
                XCMapManager.instance.UpdateGraph(building, building.OldBuildingRect, true);
            }
        }

        if (mSelected != null)
        {
            mSelected.SendMessage("CancelMove", SendMessageOptions.DontRequireReceiver);
            EFBuilding building = mSelected.GetComponent<EFBuilding>();
            XCMapManager.instance.UpdateGraph(building, building.OldBuildingRect, true);
        }

        UnSelect();
        foreach (EFBuilding building in GetBuildingList())
        {
            building.Clear();
        }

        ClearHelper(mDictArmy);
        ClearHelper(mDictEnemyArmy);
        ClearHelper(mDictRallyPoint);
        AStarPath.instance.Clear();
        XCMapManager.instance.Clear();
        MessageRouter.instance.Clear();
        XCBuildingAreaManager.instance.Clear();
        XCNaturalManager.instance.Clear();
    }

    public void ClearInEditMode()
    {
        Clear();
    }

    public override void OnCreate(List<ObjectData> initData)
    {
        base.OnCreate(initData);
    }

    protected override void RevertBuilding()
    {
        // With a group, each member is sent back to its old rectangle instead of using the base
        // single-building revert.
        if (!isSelectVol)
        {
            base.RevertBuilding();
        }
        else
        {
            foreach (EFBuilding building in mSelectVolList)
            {
                building.SendMessage("CancelMove", SendMessageOptions.DontRequireReceiver);
                XCMapManager.instance.UpdateGraph(building, building.OldBuildingRect, true);
            }
        }
    }

    #endregion Override

    public void Build()
    {
        Debug.Log("mSelected=" + mSelected);
        if (mSelected == null)
        {
            return;
        }

        EFBuilding building = mSelected.GetComponent<EFBuilding>();

        // A rally point with no edit data gets a made-up level-1 record, so ConfirmEditBuild still
        // receives data.
        BuildingData data = XCDataManager.instance.GetEditUnBuildData(building.objectID, building.level);

        if ((data == null) && ((building.objectID) == EFObjectID.BID_RallyPoint))
        {
            data = new BuildingData();
            data.level = 1;
            data.objectID = 97;
        }

        building.ConfirmEditBuild(data);
        // The building's uID is passed as both id arguments of the message.
        MessageRouter.instance.SendMessage(EFMessageID.MSG_RESERVED_Enter, building.uID, building.uID, 0);
    }

    public void CancelBuild()
    {
        // Only a building created from the UI and not yet confirmed is cancelled. A selected
        // building that is already placed is left alone.
        if (mCreateBuildingFromUI && mSelected != null)
        {
            mSelected.SendMessage("CancelBuild");
            mSelected = null;
            mCreateBuildingFromUI = false;
        }
    }

    public void RemoveBuilding()
    {
        if (mSelected != null)
        {
            EFBuilding building = mSelected.GetComponent<EFBuilding>();
            RemoveBuildingBase(building);
            mSelected = null;
        }
    }

    public void RemoveBuildingBase(EFBuilding building)
    {
        if (building != null)
        {
            // The edit data is removed and a matching card is added back to the form-edit UI
            // before the building is cancelled.
            XCDataManager.instance.RemoveEditBuildData(building.BuildingData);
            Transform item = BrareVioManager.instance.formEditUI.AddUiItem(building.objectID, building.level);
            building.SendMessage("CancelBuild");

            // For a rally point, its hero is copied onto the new card's rally point and onto the
            // card itself, and that hero's defenceEditPos is set to -1.
            if (item != null
                    && building.objectID == EFObjectID.BID_RallyPoint
                    && building is RallyPoint)
            {
                RallyPoint newRallyPoint = item.GetComponentInChildren<RallyPoint>();
                newRallyPoint.heroID = (building as RallyPoint).heroID;
                item.GetComponent<FormEditCard>().heroID = newRallyPoint.heroID;

                HeroData h = null;
                XCPlayerManager.instance.Player.heroDict.TryGetValue(newRallyPoint.heroID, out h);
                if (h != null)
                {
                    h.defenceEditPos = -1;
                }
            }
        }
    }

    public void ResetAllBuildingInFormEdit()
    {
        EFBuilding[] buildings = root.GetComponentsInChildren<EFBuilding>();
        foreach (EFBuilding building in buildings)
        {
            DestroyObject(building);
        }
    }

    public void ResetAllBuildingInFormEditWithoutNature()
    {
        EFBuilding[] buildings = root.GetComponentsInChildren<EFBuilding>();
        foreach (EFBuilding building in buildings)
        {
            // Objects whose objectID lies in the inclusive range BID_NaturalGround to
            // BID_NaturalTreeMushroom are kept. This works only if those IDs are contiguous in
            // EFObjectID.
            if (!(building.objectID >= EFObjectID.BID_NaturalGround && building.objectID <= EFObjectID.BID_NaturalTreeMushroom))
            {
                DestroyObject(building);
            }
        }
    }

    /// <summary>
    /// Empty here, so the calls to it in StartVolSelect and Process_OnPress_Vol do nothing in this
    /// scene.
    /// </summary>
    public override void UpdateBuildingOperate()
    {
    }

    public void ClearSelect()
    {
        if (mSelected != null)
        {
            mSelected.SendMessage("UnSelect", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Places the next building of a line beside rect. The four candidate origins are one rect
    /// width to the right (rightDown) or left (rightTop) in x, and one rect height up (leftTop) or
    /// down (leftBottom) in y. The right, left, top and bottom buildings are read from arrayMap at
    /// those four cells.
    /// </summary>
    public void ContinuousBuild(EFObjectID objectID, MapRect rect, ref Direct direct, int level)
    {
        //寻找有相同建筑的临近格子
        MapPos leftDown = new MapPos(rect.leftTop);

        MapPos rightDown = new MapPos(rect.leftTop.x + rect.width, rect.leftTop.y);
        MapPos rightTop = new MapPos(rect.leftTop.x - rect.width, rect.leftTop.y);
        MapPos leftTop = new MapPos(rect.leftTop.x, rect.leftTop.y - rect.height);
        MapPos leftBottom = new MapPos(rect.leftTop.x, rect.leftTop.y + rect.height);

        EFBuilding right = XCMapManager.instance.arrayMap[rightDown.x, rightDown.y];
        EFBuilding left = XCMapManager.instance.arrayMap[rightTop.x, rightTop.y];
        EFBuilding top = XCMapManager.instance.arrayMap[leftTop.x, leftTop.y];
        EFBuilding bottom = XCMapManager.instance.arrayMap[leftBottom.x, leftBottom.y];

        // With no direction from the caller, the line continues away from a same-type neighbour
        // when the opposite side is empty. For example, a 1x1 rect at (10,10) with the same type
        // at (9,10) and nothing at (11,10) gives Down and origin (11,10). The chosen direction is
        // written back through ref, so later calls keep it.
        if (direct == default(Direct))
        {
            if (left != null && left.objectID == objectID && right == null)
            {
                direct = Direct.Down;
            }
            else
                if (right != null && right.objectID == objectID && left == null)
            {
                direct = Direct.Up;
            }
            else
                    if (bottom != null && bottom.objectID == objectID && top == null)
            {
                direct = Direct.Right;
            }
            else
                        if (top != null && top.objectID == objectID && bottom == null)
            {
                direct = Direct.Left;
            }
        }

        switch (direct)
        {
            case Direct.Down:
                leftDown = rightDown;
                break;
            case Direct.Up:
                leftDown = rightTop;
                break;
            case Direct.Right:
                leftDown = leftTop;
                break;
            case Direct.Left:
                leftDown = leftBottom;
                break;
        }

        // If the chosen spot is taken: Up and Down fall back to the y-height spot, then the
        // y+height spot. Right and Left fall back to x+width, then x-width. Any other direction
        // tries all four in that order. The first free spot wins and direct is updated to match;
        // if none is free, the occupied spot is kept and OnCreate still runs.
        if (XCMapManager.instance.IsOccupancy(new MapRect(leftDown, rect.width, rect.height)))
        {
            if (direct == Direct.Up || direct == Direct.Down)
            {
                if (!XCMapManager.instance.IsOccupancy(new MapRect(leftTop, rect.width, rect.height)))
                {
                    leftDown = leftTop;
                    direct = Direct.Right;
                }
                else if (!XCMapManager.instance.IsOccupancy(new MapRect(leftBottom, rect.width, rect.height)))
                {
                    leftDown = leftBottom;
                    direct = Direct.Left;
                }
            }
            else if (direct == Direct.Right || direct == Direct.Left)
            {
                if (!XCMapManager.instance.IsOccupancy(new MapRect(rightDown, rect.width, rect.height)))
                {
                    leftDown = rightDown;
                    direct = Direct.Down;
                }
                else if (!XCMapManager.instance.IsOccupancy(new MapRect(rightTop, rect.width, rect.height)))
                {
                    leftDown = rightTop;
                    direct = Direct.Up;
                }
            }
            else
            {
                if (!XCMapManager.instance.IsOccupancy(new MapRect(rightDown, rect.width, rect.height)))
                {
                    leftDown = rightDown;
                    direct = Direct.Down;
                }
                else if (!XCMapManager.instance.IsOccupancy(new MapRect(rightTop, rect.width, rect.height)))
                {
                    leftDown = rightTop;
                    direct = Direct.Up;
                }
                else if (!XCMapManager.instance.IsOccupancy(new MapRect(leftTop, rect.width, rect.height)))
                {
                    leftDown = leftTop;
                    direct = Direct.Right;
                }
                else if (!XCMapManager.instance.IsOccupancy(new MapRect(leftBottom, rect.width, rect.height)))
                {
                    leftDown = leftBottom;
                    direct = Direct.Left;
                }
            }
        }

        EFObject build = OnCreate(objectID, leftDown, level);
        mLastestBuilding = build as EFBuilding;
    }

    /// <summary>
    /// A continued press counts as a fresh press only while nothing is selected.
    /// </summary>
    public override void OnContinuePress(GameObject obj, Vector3 hitPos)
    {
        if (mSelected == null)
        {
            OnPress(obj, hitPos);
        }
    }

    public override void OnPress(GameObject obj, Vector3 hitPos)
    {
        // Presses are ignored while a UI-created building is waiting for Build or CancelBuild.
        if (mCreateBuildingFromUI)
        {
            return;
        }

        if (!isSelectVol)
        {
            OnPress_Single(obj);
        }
        else
        {
            OnPress_Vol(obj);
        }
    }

    protected void OnPress_Single(GameObject obj)
    {
        if (obj == null)
            return;

        if (mSelected == null)
        {
            // Tapping ground with nothing selected selects nothing.
            if (obj.layer != LayerMask.NameToLayer("Ground"))
            {
                Select(obj);
            }
        }
        else
        {
            EFBuilding building = mSelected.GetComponent<EFBuilding>();
            // Tapping ground deselects. A building that was moved is first sent back to its old
            // rectangle in the map.
            if (obj.layer == LayerMask.NameToLayer("Ground"))
            {
                if (building.operateState == EFBuilding.OperateState.Moved)
                {
                    mSelected.SendMessage("CancelMove");
                    XCMapManager.instance.UpdateGraph(building, building.OldBuildingRect, true);
                }
                UnSelect();
            }
            else
            {
                if (mSelected == obj)
                {
                    // Tapping the selected building again deselects it only if it has not moved. A
                    // moved building stays selected until it is placed or cancelled.
                    if (building.operateState != EFBuilding.OperateState.Moved)
                    {
                        UnSelect();
                    }
                }
                else
                {
                    // Switching to another object first reverts the current building's pending
                    // move.
                    if (building.operateState == EFBuilding.OperateState.Moved)
                    {
                        mSelected.SendMessage("CancelMove");
                        XCMapManager.instance.UpdateGraph(building, building.OldBuildingRect, true);
                    }
                    UnSelect();
                    Select(obj);
                }
            }
        }

    }

    protected void OnPress_Vol(GameObject obj)
    {
        // After a rotation, a press first tries to place the group through OnRelease_Vol. Only if
        // a member overlaps is the press then handled as a normal group press.
        if (mRelativePosList == null || mRelativePosList.Count == 0)
        {
            Process_OnPress_Vol(obj);
        }
        else
        {
            if (!OnRelease_Vol())
            {
                Process_OnPress_Vol(obj);
            }
        }
    }

    protected void Process_OnPress_Vol(GameObject obj)
    {
        // A ground tap cancels the whole group: each member returns to its OldBuildingRect in the
        // map, and EndVolSelect(false) refreshes wall directions.
        if (obj.layer == LayerMask.NameToLayer("Ground"))
        {
            foreach (EFBuilding building in mSelectVolList)
            {
                building.SendMessage("CancelMove", SendMessageOptions.DontRequireReceiver);
                XCMapManager.instance.UpdateGraph(building, building.OldBuildingRect, true);
            }
            mSelected = null;
            EndVolSelect(false);
            UpdateBuildingOperate();
        }
        else
        {
            EFBuilding building = obj.GetComponent<EFBuilding>();
            // Tapping a different building ends the group in the same way and selects that
            // building on its own. Tapping the current mSelected or a non-building does nothing.
            if (mSelected != obj && building != null)
            {
                foreach (EFBuilding b in mSelectVolList)
                {
                    b.SendMessage("CancelMove", SendMessageOptions.DontRequireReceiver);
                    XCMapManager.instance.UpdateGraph(b, b.OldBuildingRect, true);
                }
                EndVolSelect(false);

                Select(obj);
            }
        }
    }

    public override void OnRelease()
    {
        if (mCreateBuildingFromUI)
        {
            return;
        }

        if (!isSelectVol)
        {
            OnRelease_Single();
        }
        else
        {
            OnRelease_Vol();
        }
    }

    protected void OnRelease_Single()
    {
        if (mSelected == null)
        {
            return;
        }

        EFBuilding building = mSelected.GetComponent<EFBuilding>();
        // The move is committed only if the new rectangle is free: it is written into the map and
        // CompleteMove is sent. Otherwise the building stays in its moved state.
        if (building != null && !XCMapManager.instance.IsOccupancy(building.BuildingRect))
        {
            XCMapManager.instance.UpdateGraph(building, building.BuildingRect, true);
            mSelected.SendMessage("CompleteMove");
        }
    }

    protected bool OnRelease_Vol()
    {
        // With no dragged member and no pending rotation, there is nothing to place.
        if (mSelected == null)
        {
            if (mRelativePosList == null || mRelativePosList.Count == 0)
            {
                return false;
            }
        }

        // All or nothing: one overlapping member blocks the whole group, and nothing is written to
        // the map.
        foreach (EFBuilding building in mSelectVolList)
        {
            if (XCMapManager.instance.IsOccupancy(building.BuildingRect))
            {
                return false;
            }
        }

        foreach (EFBuilding building in mSelectVolList)
        {
            XCMapManager.instance.UpdateGraph(building, building.BuildingRect, true);
            building.SendMessage("CompleteMove", SendMessageOptions.DontRequireReceiver);

            building.SendMessage("UnSelect", SendMessageOptions.DontRequireReceiver);
        }

        // Passing true skips the wall-direction refresh that a cancel performs.
        EndVolSelect(true);
        Select(mSelected);
        return true;
    }

    public override bool OnDrag(GameObject obj, Vector3 hitPos)
    {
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
        if (mSelected == null || mSelected != obj)
        {
            return false;
        }

        EFBuilding building = mSelected.GetComponent<EFBuilding>();
        if (!building.canMove)
        {
            return false;
        }

        // On the first drag step, the building's old rectangle is removed from the map so the
        // occupancy test does not see the building itself.
        if (building.operateState != EFBuilding.OperateState.Moved)
        {
            XCMapManager.instance.UpdateGraph(building, building.OldBuildingRect, false);
        }

        MapPos currentPos = EFUtility.WorldPosToMapPos(
                                                       hitPos, ObjectType.OT_Building);

        // Moves by the cell delta since the last step. For example, a previous position of (5,5)
        // and a hit cell of (7,4) send Move with (2,-1). Storing currentPos makes the next step
        // relative to this one.
        MapPos fromPos = currentPos - mOrginalSelectPos;
        mSelected.SendMessage("Move", fromPos);
        mOrginalSelectPos = currentPos;
        bool isOccupancy = XCMapManager.instance.IsOccupancy(building.BuildingRect) ? true : false;
        mSelected.SendMessage("AfterMove", isOccupancy);

        return true;
    }

    protected bool OnDrag_Vol(GameObject obj, Vector3 hitPos)
    {
        if (obj == null || obj.layer == LayerMask.NameToLayer("Ground"))
            return false;

        // In group mode the dragged member becomes mSelected, which OnRelease_Vol later checks.
        if (mSelected != obj)
        {
            mSelected = obj;
        }

        EFBuilding building = obj.GetComponent<EFBuilding>();
        if (building == null || !mSelectVolList.Contains(building))
        {
            return false;
        }

        MapPos currentPos = EFUtility.WorldPosToMapPos(
                                                       hitPos, ObjectType.OT_Building);

        MapPos fromPos = currentPos - mOrginalSelectPos;

        bool isOccupancy = false;
        // Every member moves by the same delta. StartVolSelect already removed the members' old
        // rects from the map, so members are not tested against the group's former cells. A single
        // overlap marks the whole group.
        foreach (EFBuilding selectVolBuilding in mSelectVolList)
        {
            if (!selectVolBuilding.canMove)
            {
                return false;
            }
            selectVolBuilding.SendMessage("Move", new MapPos(fromPos));
            if (XCMapManager.instance.IsOccupancy(selectVolBuilding.BuildingRect))
            {
                isOccupancy = true;
            }
        }
        mOrginalSelectPos = currentPos;

        // Every member gets the same flag, so the group shows a single placement state.
        foreach (EFBuilding selectVolBuilding in mSelectVolList)
        {
            selectVolBuilding.SendMessage("AfterMove", isOccupancy);
        }

        return true;
    }

    /// <summary>
    /// Enters group mode. Members are marked, walls work out their direction from neighbours inside
    /// the group through GetBuildingFromPos, and every member's old rectangle leaves the map.
    /// mSelected is cleared so that the next drag picks the member.
    /// </summary>
    private void StartVolSelect()
    {
        foreach (EFBuilding building in mSelectVolList)
        {
            building.volSelected = true;
            Wall wall = building as Wall;
            if (wall != null)
            {
                wall.InitWallDirect(GetBuildingFromPos);
            }
            XCMapManager.instance.UpdateGraph(building, building.OldBuildingRect, false);
        }
        mSelected = null;
        UpdateBuildingOperate();
    }

    /// <summary>
    /// Called on both commit and cancel; only a cancel asks walls to refresh their current and old
    /// directions. mMulUpgradeList is non-null here because SelectVolBuilding builds it before any
    /// group exists.
    /// </summary>
    private void EndVolSelect(bool completeMove)
    {
        foreach (EFBuilding building in mSelectVolList)
        {
            building.volSelected = false;
            if (!completeMove)
            {
                building.SendMessage("UpdateCurAndOldWallDirect", SendMessageOptions.DontRequireReceiver);
            }
        }
        mSelectVolList.Clear();
        mMulUpgradeList.Clear();
        if (mRelativePosList != null)
            mRelativePosList.Clear();
    }

    /// <summary>
    /// Searches only group members, matching leftTop exactly. Returns null when no member sits at
    /// pos.
    /// </summary>
    private EFBuilding GetBuildingFromPos(MapPos pos)
    {
        EFBuilding findBuilding = null;

        foreach (EFBuilding building in mSelectVolList)
        {
            if (building.BuildingRect.leftTop == pos)
            {
                findBuilding = building;
                break;
            }
        }

        return findBuilding;
    }

    public void SelectVolBuilding(EFBuilding selectBuilding)
    {
        if (mSelectVolList == null)
        {
            mSelectVolList = new System.Collections.Generic.List<EFBuilding>();
        }

        mSelectVolList.Clear();
        mSelectVolList.Add(selectBuilding);

        System.Collections.Generic.List<EFBuilding> xList = new System.Collections.Generic.List<EFBuilding>();
        System.Collections.Generic.List<EFBuilding> yList = new System.Collections.Generic.List<EFBuilding>();

        SearchVolBuilding(selectBuilding, xList, yList);

        // For example, two same-type buildings to the left, one to the right and two above give
        // xList 3 and yList 2, so the horizontal run is taken. Ties go to the vertical run.
        if (xList.Count > yList.Count)
        {
            mSelectVolList.AddRange(xList);
        }
        else
        {
            mSelectVolList.AddRange(yList);
        }

        UpdateMulUpgradeList();

        StartVolSelect();
    }

    public void RotateVolBuilding()
    {
        if (mSelectVolList == null || mSelectVolList.Count == 0)
        {
            return;
        }

        if (mRelativePosList == null)
        {
            mRelativePosList = new System.Collections.Generic.List<MapPos>();
        }

        mRelativePosList.Clear();

        //以第一个建筑为坐标中心
        MapPos centerPos = mSelectVolList[0].BuildingRect.leftTop;
        // Offsets are all taken before any member moves, so each one is relative to the first
        // member's starting leftTop.
        foreach (EFBuilding building in mSelectVolList)
        {
            MapPos relativePos = new MapPos();
            relativePos = building.BuildingRect.leftTop - centerPos;
            mRelativePosList.Add(relativePos);
        }


        bool isOccupancy = false;
        // Each offset is turned by EFUtility.RotateCloclwise. The member then moves by the
        // difference between the centre plus its rotated offset and its current leftTop, so the
        // group turns about the first member's leftTop.
        for (int i = 0; i < mRelativePosList.Count; ++i)
        {
            MapPos tempPos = EFUtility.RotateCloclwise(mRelativePosList[i]);
            MapPos fromPos = centerPos + tempPos - mSelectVolList[i].BuildingRect.leftTop;
            mSelectVolList[i].SendMessage("Move", new MapPos(fromPos));
            if (XCMapManager.instance.IsOccupancy(mSelectVolList[i].BuildingRect))
            {
                isOccupancy = true;
            }
        }

        // Walls re-derive their direction only after every member has moved, so GetBuildingFromPos
        // sees the new layout.
        foreach (EFBuilding building in mSelectVolList)
        {
            building.SendMessage("AfterMove", isOccupancy);
            Wall wall = building as Wall;
            if (wall == null)
            {
                continue;
            }
            wall.InitWallDirect(GetBuildingFromPos);
        }
    }

    private void UpdateMulUpgradeList()
    {
        if (mMulUpgradeList == null)
        {
            mMulUpgradeList = new System.Collections.Generic.List<EFBuilding>();
        }

        mMulUpgradeList.Clear();
        foreach (EFBuilding building in mSelectVolList)
        {
            // A member is added when its level is below the max for its type and townCenter meets
            // the town-center level asked for by its current level's upgrade data.
            BuildingPredefinedData dataProvider = EFUtility.GetBuildingPredefinedData();
            int targetLv = dataProvider.GetMaxLevel(building.objectID);
            int cenLv = (int)dataProvider.GetUpgradeData(building.objectID, building.level).townCenterLevel;
            if (building.level < targetLv
                && townCenter.level >= cenLv)
            {
                mMulUpgradeList.Add(building);
            }
        }
    }

    /// <summary>
    /// 搜索同类建筑物，只支持横向和纵向搜索
    /// </summary>
    /// <param name="building"></param>
    private void SearchVolBuilding(EFBuilding building, System.Collections.Generic.List<EFBuilding> xList, System.Collections.Generic.List<EFBuilding> yList)
    {
        // Walks cell by cell from leftTop in each of the four directions. Each walk stops at the
        // first cell that is outside the border, empty, or holds another type. Left and right hits
        // go to xList; up and down hits go to yList.
        MapPos pos = building.BuildingRect.leftTop;

        MapPos xTempPos = new MapPos(pos);
        while (true)
        {
            xTempPos.x -= 1;
            if (!CheckVolBuilding(building.objectID, xTempPos, xList))
            {
                break;
            }
        }

        MapPos xTempPos_2 = new MapPos(pos);
        while (true)
        {
            xTempPos_2.x += 1;
            if (!CheckVolBuilding(building.objectID, xTempPos_2, xList))
            {
                break;
            }
        }

        MapPos yTempPos_0 = new MapPos(pos);
        while (true)
        {
            yTempPos_0.y -= 1;
            if (!CheckVolBuilding(building.objectID, yTempPos_0, yList))
            {
                break;
            }
        }

        MapPos yTempPos_1 = new MapPos(pos);
        while (true)
        {
            yTempPos_1.y += 1;
            if (!CheckVolBuilding(building.objectID, yTempPos_1, yList))
            {
                break;
            }
        }
    }

    private bool CheckVolBuilding(EFObjectID objectID, MapPos pos, System.Collections.Generic.List<EFBuilding> list)
    {
        if (!XCMapManager.instance.CheckBuildingBorder(pos))
        {
            return false;
        }

        // arrayMap holds a building per cell, so a building that spans several cells is met more
        // than once. The Contains check keeps it in the list only once.
        EFBuilding building = XCMapManager.instance.arrayMap[pos.x, pos.y];
        if (building == null || building.objectID != objectID)
        {
            return false;
        }

        if (!list.Contains(building))
        {
            list.Add(building);
        }

        return true;
    }
}
