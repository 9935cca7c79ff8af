/*
 * A wall building whose displayed direction depends on walls in the four neighbouring map cells,
 * and whose placement can chain straight into placing another wall. InitWallDirect looks up
 * neighbours through a supplied function and picks a direction. UpdateCurWallDirect applies that
 * to this wall and then reruns it on each adjacent wall so they reconnect. The static mLastDirect
 * and mContinuousBuild are shared by all walls; Clear, Move and any non-continuous Build reset the
 * direction. On destruction, the wall records nearby units that target a wall and updates
 * achievement and task counters in some battle types.
 */
using ValvaTix;
using UnityEngine;
using System;
using System.Collections.Generic;

[AutoRecycle]
public class Wall : EFBuilding
{
    private WallAnim mWallAnim = null;
    private WallDirect mDirect;

    /// <summary>
    /// Shared by all walls and passed by ref to ContinuousBuild, so the scene manager can carry the
    /// chain direction from one placed wall to the next.
    /// </summary>
    private static Direct mLastDirect;
    private static bool mContinuousBuild = false;

    /// <summary>
    /// Radius used in StateDestory when collecting nearby units.
    /// </summary>
    private static readonly int NoticeRange = 10;

    protected override void Awake()
    {
        base.Awake();
        // Stays null if the animation is not a WallAnim. The direction code then does nothing.
        mWallAnim = mAnim as WallAnim;
    }

    public int mapPoint()
    {
        // Sum of the left-top cell's coordinates; for example, cell (3,4) gives 7.
        MapPos pos = mBuildingRect.leftTop;
        return pos.x + pos.y;
    }

    void OnDisable()
    {
        if(mWallAnim != null)
        {
            mWallAnim.enabled = false;
        }
    }

    void OnEnable()
    {
        if (mWallAnim != null)
        {
            mWallAnim.enabled = true;
        }
    }

    public override void Init(ObjectData data)
    {
        base.Init(data);
        // The direction is computed after base init and then pushed to the neighbouring walls.
        UpdateCurWallDirect();
    }

    public override void StateDestory(int senderID)
    {
        // Rebuilt before base.StateDestory runs. It holds units within NoticeRange that are not
        // destroyed and whose current target is a wall; that target need not be this wall.
        mAttackerList.Clear();
        Vector3 pos = transform.position;
        int range = NoticeRange;
        foreach (var av in EFCamera.instance.activeSceneManager.GetArmyList())
        {
            if (EFUtility.InAttackRange(pos, av.transform.position, range) == false)
                continue;
            if (av.State == EFStateID.STATE_Destroy || av.target == null || av.target.objectID != EFObjectID.BID_Wall)
                continue;
            // 炸弹人，不能立刻打到墙上
            if (!(av.objectID == EFObjectID.AID_BombTrojans && av.uID == senderID))
                mAttackerList.Add(av);
        }
        base.StateDestory(senderID);

        XCBattleSceneManager manager = EFCamera.instance.activeSceneManager as XCBattleSceneManager;
        EFGameManager.BattleType battleType = EFGameManager.instance.battleType;
        // The counters are updated only under XCBattleSceneManager and only in challenge, appoint
        // or city battles.
        if (manager != null && (battleType == EFGameManager.BattleType.ChallengeBattle ||
            battleType == EFGameManager.BattleType.AppointBattle ||
            battleType == EFGameManager.BattleType.CityBattle))
        {
            EFObject sender = manager.GetObjectFromID(senderID);
            // The sender may no longer be found, so null is checked before reading its type.
            if (sender != null && sender.objectID == EFObjectID.AID_BombTrojans)
            {
                AchievementPreData.UpdateAchievement(11, 1); // 炸弹人摧毁墙壁
            }

            EmpireTaskExtraData.AddUpdateData(1051137);
        }
    }

    public override void Build(MapPos leftTop)
    {
        // A freshly built wall starts as Center because its neighbours have not been considered
        // yet. The chain direction is kept only while continuous building is on.
        base.Build(leftTop);
        if (mWallAnim != null)
        {
            mWallAnim.SetDirect(WallDirect.Center);
            mDirect = WallDirect.Center;
        }
        if (!mContinuousBuild)
            mLastDirect = Direct.None;
    }

    public override void ConfirmEditBuild(BuildingData inData)
    {
        base.ConfirmEditBuild(inData);
        UpdateCurWallDirect();
        // If the edit UI allows another wall of this level, building continues from this wall's
        // rect; otherwise the manager's last building is cleared.
        if (BrareVioManager.instance.formEditUI.CheckAnotherWall(inData.level))
        {
            mContinuousBuild = true;
            (EFCamera.instance.activeSceneManager as XCEditSceneManager).ContinuousBuild(objectID, mBuildingRect, ref mLastDirect, mLevel);
        }
        else
        {
            mContinuousBuild = false;
            (EFCamera.instance.activeSceneManager as XCEditSceneManager).lastestBuilding = null;
        }
    }

    protected override void ConfirmBuild()
    {
        base.ConfirmBuild();
        UpdateCurWallDirect();
        BuildingCountPreData data = EFUtility.GetTownCenterLevelPreData().GetData(objectID);
        Dictionary<EFObjectID, int> overview = EFCamera.instance.activeSceneManager.GetBuildingOverview();
        // Chaining continues while the number of walls built is below the town-centre cap for
        // walls. It always continues in edit mode.
        if (overview[objectID] < data.count || EFGlobal.instance.isEditMode)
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

    protected override void CancelBuild()
    {
        // The chain flag is cleared before the base cancel runs.
        mContinuousBuild = false;
        EFCamera.instance.buildSceneManager.lastestBuilding = null;
        base.CancelBuild();
    }

    protected override void CompleteUpgrade()
    {
        base.CompleteUpgrade();
        XCBuildSceneManager mgr = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
        // With isSelectVol set, the stored direction is reapplied without consulting neighbours.
        // Otherwise it is recomputed from the map.
        if (mgr != null && mgr.isSelectVol == true)
        {
            mWallAnim.SetDirect(mDirect);
        }
        else
        {
            UpdateCurWallDirect();
        }

        //=====成就统计====//
        switch (mLevel)
        {
            // Levels 3, 5 and 10 report achievement 9 with sub-indices 0, 1 and 2. Other levels
            // report nothing.
            case 3:
                AchievementPreData.UpdateAchievementSpecial(9, 0);
                break;
            case 5:
                AchievementPreData.UpdateAchievementSpecial(9, 1);
                break;
            case 10:
                AchievementPreData.UpdateAchievementSpecial(9, 2);
                break;
        }
    }

    protected override void Move(MapPos delta)
    {
        base.Move(delta);
        // Moving a wall breaks the chain direction.
        mLastDirect = Direct.None;
    }

    protected override void CompleteMove()
    {
        // Runs before base.CompleteMove and refreshes walls around both the new and the old
        // left-top cells, so walls next to the vacated spot drop their connection.
        UpdateCurAndOldWallDirect();
        base.CompleteMove();
    }

    public void InitWallDirect(Func<MapPos, EFBuilding> func)
    {
        if (mWallAnim == null)
            return;
        // Only the left-top cell's neighbours are checked. A wall at x-1 gives DirL, a wall at y-1
        // gives DirR, and walls at both give DirRL.
        WallDirect direct = WallDirect.Center;
        MapPos target = new MapPos(mBuildingRect.leftTop);
        target.x -= 1;
        EFBuilding building = func(target);
        if (building != null && building.objectID == EFObjectID.BID_Wall)
        {
            direct = WallDirect.DirL;
        }
        MapPos target2 = new MapPos(mBuildingRect.leftTop);
        target2.y -= 1;
        EFBuilding building2 = func(target2);
        if (building2 != null && building2.objectID == EFObjectID.BID_Wall)
        {
            if (direct == WallDirect.DirL)
                direct = WallDirect.DirRL;
            else
                direct = WallDirect.DirR;
        }

        bool building3Wall = false;
        MapPos target3 = new MapPos(mBuildingRect.leftTop);
        target3.x += 1;
        EFBuilding building3 = func(target3);
        if (building3 != null && building3.objectID == EFObjectID.BID_Wall)
        {
            building3Wall = true;
        }
        bool building4Wall = false;
        MapPos target4 = new MapPos(mBuildingRect.leftTop);
        target4.y += 1;
        EFBuilding building4 = func(target4);
        if (building4 != null && building4.objectID == EFObjectID.BID_Wall)
        {
            building4Wall = true;
        }

        // The end pieces apply only when exactly one axis was matched. DirLE needs walls at x-1
        // and x+1, none at y+1, and each of those walls at this level or at level 0. For example,
        // this wall at level 4, left at 4 and right at 0 gives DirLE. DirRE mirrors this along y.
        if (direct == WallDirect.DirL && building3Wall && !building4Wall
            && (mLevel == building.level || building.level == 0)
            && (mLevel == building3.level || building3.level == 0))
        {
            direct = WallDirect.DirLE;
        }
        else if (direct == WallDirect.DirR && building4Wall && !building3Wall
            && (mLevel == building2.level || building2.level == 0)
            && (mLevel == building4.level || building4.level == 0))
        {
            direct = WallDirect.DirRE;
        }
        mWallAnim.SetDirect(direct);
        // Stored so CompleteUpgrade can reapply it without recomputing.
        mDirect = direct;
    }

    private void UpdateCurWallDirect()
    {
        InitWallDirect(GetBuilding);
        // This wall is updated first, then its four neighbours, which recompute against the new
        // map state.
        UpdateSurround(mBuildingRect.leftTop);
    }

    private void UpdateCurAndOldWallDirect()
    {
        UpdateCurWallDirect();
        UpdateSurround(mOldBuildingRect.leftTop);
    }

    private void UpdateSurround(MapPos pos)
    {
        UpdateSurround(pos, Direct.Right);
        UpdateSurround(pos, Direct.Down);
        UpdateSurround(pos, Direct.Up);
        UpdateSurround(pos, Direct.Left);
    }

    private void UpdateSurround(MapPos leftTop, Direct direct)
    {
        MapPos target = new MapPos(leftTop);
        switch (direct)
        {
            // 地图生成的时候地图的Y坐标是自上而下递增，和unity中恰好相反，和3dsmax一致
            case Direct.Up:
                target.y -= 1;
                break;
            case Direct.Down:
                target.y += 1;
                break;
            case Direct.Left:
                target.x -= 1;
                break;
            case Direct.Right:
                target.x += 1;
                break;
        }
        // Cells outside the map border are skipped before the grid is indexed.
        if (!XCMapManager.instance.CheckBuildingBorder(target))
        {
            return;
        }
        EFBuilding building = XCMapManager.instance.arrayMap[target.x, target.y];
        if (building != null && building.objectID == EFObjectID.BID_Wall)
        {
            (building as Wall).InitWallDirect(GetBuilding);
        }
    }

    private EFBuilding GetBuilding(MapPos pos)
    {
        // Reads the map grid directly, with no border check of its own.
        return XCMapManager.instance.arrayMap[pos.x, pos.y];
    }

    public static void Clear()
    {
        // Resets the shared chain state, which otherwise lasts across all walls.
        mLastDirect = Direct.None;
        mContinuousBuild = false;
    }
}
