/*
 * Keeps a camp's troop roster as ArmyData counts per avatar id and mirrors it with spawned Army
 * objects that wander on tiles around the building. Init and Reset rebuild the move tiles before
 * spawning one Army per counted unit, so UpdateMovePosList must run before any GetArmyPosition
 * call. CreateArmy and both DestroyArmy overloads change the roster and the spawned list together
 * and set mDirty. The full flag shows or clears an "OH_FULL" hint, but only in the build scene.
 * The selection, upgrade and move hooks refresh that hint or send the soldiers back to seeking.
 */
using System.Collections.Generic;
using UnityEngine;

public class MilitaryCamp : EFBuilding
{
    /// <summary>
    /// Roster entries keyed by avatar_id. CreateArmy raises num on matching entries, and the
    /// DestroyArmy overloads remove an entry once its num reaches zero.
    /// </summary>
    protected List<ArmyData> _militaryList = null;
    /// <summary>
    /// Spawned soldiers belonging to this camp. The list is created on the first successful spawn,
    /// so it stays null until then.
    /// </summary>
    protected List<Army> mAvatarList = null;
    protected OperateHint mOperateHint = null;
    protected bool mFull = false;
    /// <summary>
    /// Capacity taken from the upgrade table row for mLevel in InitWithPredefinedData.
    /// </summary>
    protected WorseInt mHousingSpace = 0;
    /// <summary>
    /// Avatar-grid tiles around the building that soldiers spawn on and are placed on.
    /// UpdateMovePosList refills the list.
    /// </summary>
    protected List<MapPos> mMovePosList = null;

    public List<ArmyData> militaryList
    {
        get { return _militaryList; }
    }

    public int housingSpace
    {
        get { return mHousingSpace; }
    }

    /// <summary>
    /// Recomputed on every read as the sum of num times the predefined housingSpace of each entry.
    /// For example, 3 units of space 1 plus 2 units of space 5 give 13.
    /// </summary>
    public int curHoused
    {
        get
        {
            int curHoused = 0;

            foreach (ArmyData _militaryData in _militaryList)
            {
                AvatarBasePredefinedData avatarPreData = EFUtility.GetAvatarPredefinedData().GetData((EFObjectID)_militaryData.avatar_id);
                curHoused += _militaryData.num * avatarPreData.housingSpace;
            }

            return curHoused;
        }
    }

    public bool full
    {
        get { return mFull; }
        set
        {
            mFull = value;
            // The flag is stored in every scene, but the hint component is only touched in the
            // build scene.
            if (!(EFCamera.instance.activeSceneManager is XCBuildSceneManager))
                return;

            if (mFull)
            {
                if (null == mOperateHint)
                    mOperateHint = gameObject.AddComponent<OperateHint>();

                // During an upgrade the component is added but not initialised, so no full hint
                // appears.
                if (EFStateID.STATE_Upgrade != mCurState)
                    mOperateHint.Init(mUIYOffset, "OH_FULL");
            }
            else
            {
                if (null != mOperateHint)
                    mOperateHint.Clear();
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        mMovePosList = new List<MapPos>();
    }

    public override void Clear()
    {
        base.Clear();

        if (null != mOperateHint)
            mOperateHint.Clear();

        if (null != mAvatarList)
            mAvatarList.Clear();
    }

    public override void Reset()
    {
        base.Reset();
        // The high limit scene builds no move tiles and spawns no soldiers on reset.
        if (!(EFCamera.instance.activeSceneManager is XCHighLimitSceneManger))
        {
            UpdateMovePosList();
            CreateArmyOnCamp();
        }
    }
    protected override void InitWithPredefinedData()
    {
        base.InitWithPredefinedData();

        MilitaryCampPredefinedData data = EFUtility.GetBuildingPredefinedData().militaryCamp;

        // mLevel indexes upgradeData directly, so it must be a valid row index.
        mHousingSpace = data.upgradeData[mLevel].housingSpace;
    }

    public override void Init(ObjectData data)
    {
        base.Init(data);

        if (null == _militaryList)
            _militaryList = new List<ArmyData>();

        // Edit and high limit scenes skip spawning. In other scenes the tiles are built first
        // because CreateArmyOnCamp places each soldier via GetArmyPosition.
        if (!(EFCamera.instance.activeSceneManager is XCEditSceneManager || EFCamera.instance.activeSceneManager is XCHighLimitSceneManger))
        {
            UpdateMovePosList();
            CreateArmyOnCamp();
        }
    }

    public override Vector3 GetAttackPosition(EFObject obj, MapPos startPos)
    {
        if (EFCamera.instance.activeSceneManager is XCHighLimitSceneManger)
            return base.GetAttackPosition(obj, startPos);

        // Outside the high limit scene, attackers aim at a random move tile around the camp
        // instead of the base position.
        return EFUtility.MapPosToWorldPos(GetArmyPosition(), ObjectType.OT_Avatar);
    }

    protected override void ConfirmBuild()
    {
        base.ConfirmBuild();

        if (null == _militaryList)
            _militaryList = new List<ArmyData>();

        if (!(EFCamera.instance.activeSceneManager is XCHighLimitSceneManger))
            UpdateMovePosList();

        // Tells the game manager that training levels need refreshing after a new camp is placed.
        EFGameManager.instance.mNeedUpdateTrainLevel = true;
    }

    protected override void CompleteUpgrade()
    {
        base.CompleteUpgrade();

        XCBuildSceneManager sceneManager = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
        if (null != sceneManager)
        {
            sceneManager.InitMilitaryCampHint();
        }

        TrainInfo.Refresh();

        EFGameManager.instance.mNeedUpdateTrainLevel = true;
    }

    protected override void Select()
    {
        base.Select();

        if (null != mOperateHint)
            mOperateHint.Clear();

        if (null == mAvatarList)
            return;

        // Only idle soldiers play the standby animation; soldiers in other states keep what they
        // are doing.
        foreach (EFObject o in mAvatarList)
        {
            if (EFStateID.STATE_Idle == o.State)
                (o as Army).PlayStandByAnim();
        }
    }

    protected override void UnSelect()
    {
        base.UnSelect();

        // Restores the full hint that Select cleared, again skipping initialisation while
        // upgrading.
        if (mFull)
        {
            if (null == mOperateHint)
                mOperateHint = gameObject.AddComponent<OperateHint>();

            if (EFStateID.STATE_Upgrade != mCurState)
                mOperateHint.Init(mUIYOffset, "OH_FULL");
        }
    }

    protected override void CompleteMove()
    {
        base.CompleteMove();

        // The tiles are rebuilt for the new position before any soldier is reassigned to them.
        UpdateMovePosList();
        if (null == mAvatarList)
            return;

        foreach (Army avatar in mAvatarList)
        {
            MapPos pos = EFUtility.WorldPosToMapPos(avatar.transform.position, ObjectType.OT_Avatar);

            // Soldiers still on walkable tiles lose their pending delayed messages and are told to
            // seek at once. NORMAL soldiers on tiles that are no longer walkable are moved to a
            // random move tile and set idle. Other army types on unwalkable tiles are left as they
            // are.
            if (AStarPath.instance.IsWalkable(pos))
            {
                MessageRouter.instance.RemoveDelayedMessage(avatar.uID);
                avatar.moveRightNow = true;
                MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, avatar.uID, avatar.uID, 0.0f);
            }
            else if (ArmyType.NORMAL == avatar.armyType)
            {
                MessageRouter.instance.RemoveDelayedMessage(avatar.uID);
                avatar.transform.position = EFUtility.MapPosToWorldPos(GetArmyPosition(), ObjectType.OT_Avatar);
                MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Idle, avatar.uID, avatar.uID, 0.0f);
            }
        }
    }

    /// <summary>
    /// Spawns one soldier at pos with the player's soldier level, binds it to this camp, starts it
    /// seeking and then counts it in the roster. If OnCreate returns null the roster is still
    /// incremented. If it returns a non-Army object, the method returns before the roster is
    /// touched.
    /// </summary>
    public void CreateArmy(EFObjectID objectID, MapPos pos)
    {
        AvatarData data = null;

        data = new AvatarData(objectID, XCPlayerManager.instance.Player.GetSoldierLevel(objectID), pos, true);

        EFObject newOne = EFCamera.instance.activeSceneManager.OnCreate(data);
        if (null != newOne)
        {
            if (null == mAvatarList)
                mAvatarList = new List<Army>();

            Army avatar = newOne as Army;
            if (null == avatar)
                return;

            avatar.campID = uID;
            mAvatarList.Add(avatar);

            newOne.State = EFStateID.STATE_Seek;
            avatar.moveRightNow = true;
            MessageRouter.instance.SendMessage(EFMessageID.MSG_RESERVED_Enter, newOne.uID, newOne.uID, 0.0f);
        }

        bool isExist = false;
        // The loop does not stop at the first hit, so every entry with this id gets num raised. A
        // new entry with num 1 and level 0 is appended only when none matched.
        foreach (ArmyData d in _militaryList)
        {
            if (d.avatar_id == (int)objectID)
            {
                d.num++;
                isExist = true;
            }
        }
        if (!isExist)
        {
            var ad = new ArmyData();
            ad.avatar_id = (int)objectID;
            ad.level = 0;
            ad.num = 1;
            _militaryList.Add(ad);
        }

        mDirty = true;
    }


    /// <summary>
    /// Decrements the first roster entry for the id and drops it at zero. Only when that succeeds
    /// in the build scene is one matching Army removed from mAvatarList, set to the destroy state
    /// and deactivated. The result tells whether any entry matched.
    /// </summary>
    public bool DestroyArmy(EFObjectID objectID)
    {
        bool destroySucceed = false;
        for (int i = 0; i < _militaryList.Count; ++i)
        {
            if (_militaryList[i].avatar_id == (int)objectID)
            {
                int remain = --_militaryList[i].num;
                if (remain == 0)
                {
                    _militaryList.RemoveAt(i);
                }

                mDirty = true;

                destroySucceed = true;
                break;
            }
        }

        XCBuildSceneManager sceneManager = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
        if (destroySucceed && sceneManager != null)
        {
            // Remove army view.
            Army avatar = null;
            foreach (Army a in mAvatarList)
            {
                if (a.objectID == objectID)
                {
                    avatar = a;
                    break;
                }
            }

            if (avatar != null)
            {
                mAvatarList.Remove(avatar);
                avatar.State = EFStateID.STATE_Destroy;
                avatar.gameObject.SetActive(false);
            }
        }

        return destroySucceed;
    }

    /// <summary>
    /// Removes up to count units from the first matching entry and lowers count by the amount
    /// removed, so the caller can carry the remainder elsewhere. With num 3 and count 5, the entry
    /// is removed and count becomes 2. With num 5 and count 2, num becomes 3 and count 0. Returns
    /// false when count is not positive or nothing matches.
    /// </summary>
    public bool DestroyArmy(EFObjectID objectID, ref int count)
    {
        if (count <= 0)
            return false;

        for (int i = 0, length = _militaryList.Count; i < length; ++i)
        {
            ArmyData d = _militaryList[i];
            if (d.avatar_id == (int)objectID)
            {
                int remain = d.num, countTemp;
                if (remain < count)
                {
                    countTemp = remain;
                    count -= remain;
                    _militaryList.RemoveAt(i);
                }
                else
                {
                    remain -= count;
                    countTemp = count;
                    count = 0;
                    if (remain == 0)
                        _militaryList.RemoveAt(i);
                    else
                        d.num = remain;
                }

                // Remove army view.
                for (int j = mAvatarList.Count - 1; j >= 0 && countTemp > 0; --j)
                {
                    Army a = mAvatarList[j];
                    if (a.objectID != objectID)
                        continue;

                    mAvatarList.RemoveAt(j);
                    a.State = EFStateID.STATE_Destroy;
                    a.gameObject.SetActive(false);

                    --countTemp;
                }

                mDirty = true;

                return true;
            }
        }

        return false;
    }

    public MapPos GetArmyPosition()
    {
        // The integer Random.Range excludes its upper bound, so any index can be chosen. The list
        // must not be empty.
        int random = Random.Range(0, mMovePosList.Count);
        return mMovePosList[random];
    }

    /// <summary>
    /// Shifts the old rect's left-top corner by a third of a unit in x and z and converts it to the
    /// avatar grid as the origin. It then scans width*3 by height*3 tiles from there and keeps
    /// those outside the old collider rect. A 3x3 building scans 81 tiles minus those the collider
    /// covers.
    /// </summary>
    void UpdateMovePosList()
    {
        mMovePosList.Clear();

        Vector3 pos = EFUtility.MapPosToWorldPos(mOldBuildingRect.leftTop, ObjectType.OT_Building);
        pos.x -= 1.0f / 3;
        pos.z += 1.0f / 3;

        MapPos origin = EFUtility.WorldPosToMapPos(pos, ObjectType.OT_Avatar);

        for (int x = 0; x < mBuildingRect.width * 3; ++x)
        {
            for (int y = 0; y < mBuildingRect.height * 3; ++y)
            {
                MapPos newPos = origin + new MapPos(x, y);
                if (!mOldColliderRect.Contain(newPos))
                    mMovePosList.Add(newPos);
            }
        }
    }

    /// <summary>
    /// Spawns one Army per counted unit at a random move tile. Build and edit scenes use the
    /// player's soldier levels; other scenes use the opponent's. Unlike CreateArmy, it leaves the
    /// roster unchanged and does not force soldiers to seek.
    /// </summary>
    void CreateArmyOnCamp()
    {
        XCSceneManager sceneManager = EFCamera.instance.activeSceneManager;

        foreach (ArmyData ad in _militaryList)
        {
            for(int i = 0; i < ad.num; ++i)
            {
                EFObjectID objectId = (EFObjectID)ad.avatar_id;
                PlayerData player = (sceneManager is XCBuildSceneManager || sceneManager is XCEditSceneManager)? XCPlayerManager.instance.Player : XCPlayerManager.instance.Opponent;
                AvatarData data = new AvatarData(objectId, player.GetSoldierLevel(objectId), GetArmyPosition(), true);

                EFObject newOne = sceneManager.OnCreate(data);
                if (null != newOne)
                {
                    if (null == mAvatarList)
                        mAvatarList = new List<Army>();

                    Army army = newOne as Army;
                    if (null == army)
                        continue;

                    army.campID = uID;
                    mAvatarList.Add(army);
                    MessageRouter.instance.SendMessage(EFMessageID.MSG_RESERVED_Enter, newOne.uID, newOne.uID, 0.0f);
                }
            }
        }    
    }
}
