/*
 * Keeps a per-player training queue, a buffer for finished units that don't fit in storage, and
 * the storage itself, all held in _data. Each change is also reported through
 * EFGameManager.AddToTrainData. Train adds units to the queue and starts the timer. UpdateTrain
 * counts down each frame, and CompleteTrain moves the finished unit into storage or the buffer and
 * starts the next one. CheckBufferToStorage drains the buffer whenever storage frees up. The
 * subclass constructor must set _data before Init runs; Army and Magic supply the data source,
 * capacity, buildings and report types.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public abstract class Training
{
    #region Fields
    /// <summary>
    /// Speed multiplier applied while a boost is active, that is, while server time has not passed
    /// boostEndTime; static, so shared by every instance.
    /// </summary>
    private static readonly WorseFloat mSpeedUpScale   = 4.0f;
    /// <summary>
    /// Type of the unit currently being timed. ID_None means no timer is running, which is what
    /// StartTrain checks before picking the head of the queue.
    /// </summary>
    protected EFObjectID    mCurTrainID     = EFObjectID.ID_None;
    protected TrainingData  _data;
    protected bool          inTraining      = false;
    /// <summary>
    /// Both values are in base (unscaled) seconds. mCurLeftTime counts down by deltaTime *
    /// traingScale, so a faster scale empties it sooner.
    /// </summary>
    public    float         mCurLeftTime    = 0.0f;
    public    float         mCurTotalTime   = 0.0f;
    /// <summary>
    /// Combined speed factor of boost times (1 + tech bonus), recomputed by UpdateTrainScale.
    /// </summary>
    protected WorseFloat    traingScale     = 1.0f;

    /// <summary>
    /// These mirror whether building animations and boost effects are currently on, so that
    /// repeated Set/Begin calls do nothing.
    /// </summary>
    private bool            _productEffect;
    private bool            _boostEffect;
    #endregion

    #region Methods
    public abstract void AddToTain(EFObjectID objectID, int num);
    protected abstract void RemoveFromTrain(EFObjectID objectID, Guid slotID);
    protected abstract void AddToStorage(EFObjectID objectID);
    protected abstract void BufferToStorage(EFObjectID objectID);
    protected abstract void AddToBuffer(EFObjectID objectID);
    protected abstract void RemoveFromBuffer(EFObjectID objectID, Guid slotID);
    internal abstract IArmyBasePredata GetPreData(EFObjectID id);
    protected abstract bool IsValidId(EFObjectID id);

    public abstract int GetMaxStorageCapacity();
    protected abstract List<EFObject> GetBuildings();

    /// <summary>
    /// Order matters here. The scale comes first because TrainOffline converts elapsed offline time
    /// with it, and the buffer is drained last because offline completions may have filled it.
    /// </summary>
    public void Init()
    {
        UpdateTrainScale((int)_data.boostEndTime);
        TrainOffline();
        CheckBufferToStorage();
    }

    /// <summary>
    /// Only reports a StorageRemove of one unit; _data.storageList is not changed here.
    /// </summary>
    public void UseInFight(EFObjectID objectID)
    {
        EFGameManager.instance.AddToTrainData(objectID, ArmyDataEx2.DataType.StorageRemove, 1);
    }

    public int GetTotalTrainTime()
    {
        int num;
        return GetTotalTrainTime(out num);
    }

    /// <summary>
    /// Sums the time of open queue units that still fit into the remaining storage, stopping at the
    /// first unit that would overflow, then subtracts progress already made. Example: storage left
    /// 10, an entry of 3 units of space 5 taking 20s each. The first two fit (10 to 5 to 0) and the
    /// third drives it to -5, so the sum is 40. If 6s of the current unit are done, the result is
    /// 34.
    /// </summary>
    public int GetTotalTrainTime(out int normalTrainTime)
    {
        float gemTime = 0, goldTime = 0;
        var storageLeft = GetMaxStorageCapacity() - GetCurStorageCapacity();
        // When the unit currently being timed cannot itself fit into the remaining storage, the
        // total is reported as zero.
        if (storageLeft - EFUtility.GetAvaterHouseSpace(mCurTrainID) < 0)
        {
            return normalTrainTime = 0;
        }

        foreach (ArmyDataEx data in _data.trainingList)
        {
            if (!data.isClose)
            {
                var id = (EFObjectID)data.avatar_id;
                var pd = GetPreData(id);
                var capacity = pd.housingSpace;
                var num = data.num;

                float goldTransferTime;
                // The returned time is truncated to whole seconds, while the out time (the
                // undivided base duration) stays a float.
                float trainingTime = (int)TransformTrainTime(pd, out goldTransferTime);
                for (var i = 0; i < num; i++)
                {
                    storageLeft -= capacity;
                    if (storageLeft < 0) break;

                    gemTime += trainingTime;
                    goldTime += goldTransferTime;
                }
                if (storageLeft < 0) break;
            }
        }
        // The current unit is counted in full above, so its elapsed base time is taken off here.
        var usedTime = mCurTotalTime - mCurLeftTime;
        // The out value uses the gem-mode sum or the base-duration sum depending on the
        // TrainGemMode toggle; the return value always uses the gem sum.
        normalTrainTime = (int)((GameSettingAssets.Instance.HasToggle(GameSettingAssets.ToggleConfig.TType.TrainGemMode) ? gemTime : goldTime) - usedTime);
        return (int)(gemTime - usedTime);
    }

    /// <summary>
    /// Counts barracks that are neither upgrading nor being built and are at least the required
    /// level, with a floor of 1. Example: barracks at levels 4, 2 and one upgrading, with 3 needed,
    /// gives 1.
    /// </summary>
    public int getMatchBarrackNumber(int needBarrackLevel)
    {
        int matchNum = 0;
        List<EFObject> _allBarrackCKs = EFCamera.instance.buildSceneManager.GetBuilding(EFObjectID.BID_Barracks);
        foreach (EFObject ck in _allBarrackCKs)
        {
            if (ck.State != EFStateID.STATE_Upgrade &&
                ck.State != EFStateID.STATE_Build &&
                ck.level >= needBarrackLevel)
                matchNum++;
        }

        if (matchNum == 0)
        {
            matchNum = 1;
        }

        return matchNum;
    }

    /// <summary>
    /// Housing space used by every queue entry, closed ones included. The space is looked up in the
    /// avatar table directly, not through GetPreData.
    /// </summary>
    public int curUnitNum
    {
        get
        {
            int num = 0;
            foreach (ArmyDataEx data in _data.trainingList)
            {
                AvatarBasePredefinedData temp = EFUtility.GetAvatarPredefinedData().GetData((EFObjectID)data.avatar_id);
                num = num + data.num * temp.housingSpace;
            }

            return num;
        }
    }

    //here return current level 's time
    public int GetTrainingTime(EFObjectID id)
    {
        // Passes isTrain as false and truncates the result to whole seconds.
        return (int) TransformTrainTime(GetPreData(id), false);
    }

    /// <summary>
    /// Records the units, refreshes the scale and reports them. StartTrain only starts a timer when
    /// none is running, so adding behind an active unit keeps that unit's progress.
    /// </summary>
    public void Train(EFObjectID objectID, int count = 1)
    {
        _data.AddTrain(objectID, count);
        UpdateTrainScale((int)_data.boostEndTime);

        AddToTain(objectID, count);

        StartTrain();

        if (!_productEffect)
            SetProductEffectState(true);
    }

    /// <summary>
    /// Example: a tech bonus of 0.25 with an active boost gives 4 * 1.25 = 5; once the boost has
    /// ended it gives 1.25. A timestamp equal to the end time still counts as boosted.
    /// </summary>
    public void UpdateTrainScale(int speedUpEndTime)
    {
        float teckBonus = 1.0f + XCPlayerManager.instance.Player.GetEmpireTeckBonus(EmpireTeckType.TeckTrain);
        float boost = (float)(EFGlobal.ServerTimeStamp > speedUpEndTime ? (WorseFloat)1.0f : mSpeedUpScale);
        traingScale = boost * teckBonus;
    }

    //Training
    public void UpdateTrain()
    {
        if (inTraining)
        {
            mCurLeftTime -= Time.deltaTime * traingScale;
            if (mCurLeftTime <= 0)
            {
                mCurLeftTime = 0;
                CompleteTrain();

                // Refreshed after each completion so that a boost that expired mid-unit applies to
                // the next unit.
                UpdateTrainScale((int)_data.boostEndTime);
            }
        }

        if (_boostEffect)
        {
            UpdateBoostEffect();
        }
    }

    /// <summary>
    /// Moves buffered units into storage one at a time. Each move records the storage add,
    /// decrements the buffer entry and spawns the unit. The loop stops when the head unit's type no
    /// longer fits or the buffer has no open entries.
    /// </summary>
    public void CheckBufferToStorage()
    {
        if (IsEmptyBuffer()) return;

        var data = GetFirstBuffer();
        while (!isFullStorage((EFObjectID)data.avatar_id))
        {
            var space = GetPreData((EFObjectID)data.avatar_id).housingSpace;
            if (!data.isClose)
            {
                if (GetCurStorageCapacity() + space <= GetMaxStorageCapacity())
                {
                    BufferToStorage((EFObjectID)data.avatar_id);

                    _data.AddStorage((EFObjectID)data.avatar_id, 1);
                    RemoveBuffer((EFObjectID)data.avatar_id, data.slotID);
                    OnTrainComplete((EFObjectID)data.avatar_id);
                }
                else
                {
                    break;
                }
            }
            // The head is read again because RemoveBuffer may have just closed the entry being
            // drained.
            data = GetFirstBuffer();
            if (data == null)
                break;
        }
    }

    /// <summary>
    /// Tries storage first, then the buffer; each is limited to the maximum storage capacity. On
    /// success it clears the current id, decrements the head queue entry and starts the next unit,
    /// or turns the production animation off when the queue is empty. The queue is expected to have
    /// an open head entry here.
    /// </summary>
    public bool CompleteTrain()
    {
        bool success = false;
        if (!isFullStorage(mCurTrainID))
        {
            success = true;
            _data.AddStorage(mCurTrainID, 1);
            AddToStorage(mCurTrainID);
        }
        else if (!isFullBuffer(mCurTrainID))
        {
            _data.AddBuffer(mCurTrainID, 1);
            AddToBuffer(mCurTrainID);

            success = true;
        }
        else
        {
            success = false;
        }

        // This is notified even when the unit stays queued because storage and buffer are both
        // full.
        RuntimeTask.OnTrainComplete(mCurTrainID);
        if (success)
        {
            OnTrainComplete(mCurTrainID);

            // Cleared so that the StartTrain call below will pick the new head instead of doing
            // nothing.
            mCurTrainID = EFObjectID.ID_None;
            //decrease the num in train data

            var data = GetFirstTrain();

            // The first open entry is taken to be the one whose unit just finished.
            data.num--;
            if (data.num == 0)
            {
                data.isClose = true;
            }

            inTraining = false;

            if (!IsEmptyTrain())
            {
                StartTrain();
            }
            else
            {
                mCurTotalTime = 0;
                mCurLeftTime = 0;

                SetProductEffectState(false);
            }
        }

        return success;
    }

    /// <summary>
    /// Completes queued units in list order while storage has room, and returns at the first unit
    /// that would not fit. Because only storage room is counted, finished units here never go to
    /// the buffer. mCurTrainID is set per entry so CompleteTrain records the right type. Runs only
    /// in the build scene.
    /// </summary>
    public void TrainFinishNow()
    {
        XCBuildSceneManager bsm = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
        if (bsm == null)
        {
            return;
        }
        int storageLeft = GetMaxStorageCapacity() - GetCurStorageCapacity();
        foreach (ArmyDataEx data in _data.trainingList)
        {
            mCurTrainID = (EFObjectID) data.avatar_id;
            int num = data.num;
            int space = EFUtility.GetAvaterHouseSpace(mCurTrainID);
            for (int i = 0; i < num; i++)
            {
                storageLeft -= space;
                if (storageLeft >= 0)
                {
                    CompleteTrain(); 
                }
                else
                {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Decrements one unit from the matching open buffer entry, closing it and syncing at zero.
    /// Unlike CancelTrain, it reports nothing through RemoveFromBuffer.
    /// </summary>
    public void RemoveBuffer(EFObjectID magicID, Guid slotID)
    {
        List<ArmyDataEx> bufferList = _data.bufferList;
        for (int i = 0, imax = bufferList.Count; i < imax; ++i)
        {
            ArmyDataEx data = bufferList[i];
            if (!data.isClose && data.avatar_id == (int) magicID
                && data.slotID == slotID)
            {
                data.num--;
                if (data.num == 0)
                {
                    data.isClose = true;
                    EFGameManager.instance.BindAllSendData(false);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Reports the removal first, then takes one unit off the matching entry. nonClosed counts the
    /// open entries before the match, so the timer is stopped only when the last unit of the head
    /// entry is cancelled and its type is the one being timed.
    /// </summary>
    public void CancelTrain(bool buffer, EFObjectID id, Guid slot)
    {
        if (buffer)
        {
            RemoveFromBuffer(id, slot);

            List<ArmyDataEx> bufferList = _data.bufferList;
            for (int i = 0, imax = bufferList.Count; i < imax; ++i)
            {
                ArmyDataEx data = bufferList[i];
                if (!data.isClose && data.avatar_id == (int) id && data.slotID == slot)
                {
                    data.num--;
                    if (data.num == 0)
                    {
                        data.isClose = true;
                        EFGameManager.instance.BindAllSendData(false);
                    }
                    break;
                }
            }
        }
        else
        {
            RemoveFromTrain(id, slot);

            int nonClosed = 0;
            List<ArmyDataEx> trainingList = _data.trainingList;
            for (int i = 0, imax = trainingList.Count; i < imax; ++i)
            {
                ArmyDataEx data = trainingList[i];
                if (!data.isClose)
                {
                    if (data.avatar_id == (int) id && data.slotID == slot)
                    {
                        data.num--;
                        if (data.num == 0)
                        {
                            data.isClose = true;
                            EFGameManager.instance.BindAllSendData(false);
                            if (mCurTrainID == id && nonClosed == 0)
                            {
                                mCurTrainID = EFObjectID.ID_None;
                                inTraining = false;
                            }

                            if (IsEmptyTrain())
                                SetProductEffectState(false);
                        }

                        break;
                    }
                    ++nonClosed;
                }
            }

            // If the timer is still running, StartTrain changes nothing and progress is kept;
            // otherwise the new head starts from its full duration.
            if (!IsEmptyTrain())
            {
                StartTrain();
            }
            else
            {
                mCurLeftTime = 0;
                mCurTotalTime = 0;
            }
        }
    }

    protected virtual void OnTrainComplete(EFObjectID id)
    {
    }

    /// <summary>
    /// Convenience overload that discards the base duration.
    /// </summary>
    protected float TransformTrainTime(IArmyBasePredata pd, bool isTrain = true)
    {
        float t;
        return TransformTrainTime(pd, out t, isTrain);
    }

    /// <summary>
    /// The base version returns trainingDur for both values. Subclasses may change the returned
    /// time but keep normalTime as the base duration.
    /// </summary>
    protected virtual float TransformTrainTime(IArmyBasePredata pd, out float normalTime, bool isTrain = true)
    {
        return normalTime = pd.trainingDur;
    }

    /// <summary>
    /// Replays the time spent away since _data.startTime. Each head unit whose scaled elapsed time
    /// exceeds its duration is completed, and duration / scale is subtracted. The remainder becomes
    /// the current unit's remaining time. The current scale is used for the whole offline span.
    /// Example: scale 2, 50s elapsed, first unit 30s: 100 &gt; 30, so it completes and 15 is
    /// subtracted, leaving 35. For a next unit of 80s, 70 is not above 80, so StartTrain(10) is
    /// called.
    /// </summary>
    private void TrainOffline()
    {
        XCBuildSceneManager bsm = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
        if (bsm == null)
        {
            return;
        }

        List<ArmyDataEx> trainingList = _data.trainingList;
        if (trainingList.Count == 0)
            return;

        int now = (int)EFGlobal.ServerTimeStamp;
        ArmyDataEx data = GetFirstTrain();
        if (data != null)
        {
            // Holds the seconds elapsed since the head unit's recorded start, despite its name.
            int leftTime = now - _data.startTime;

            mCurTrainID = (EFObjectID) data.avatar_id;
            while (leftTime >= 0)
            {
                int totalTime = (int)TransformTrainTime(GetPreData(mCurTrainID));
                if (leftTime * traingScale > totalTime)
                {
                    //decrease the num in train data 
                    if (!CompleteTrain())
                    {
                        // With neither storage nor buffer free, the head unit is left shown as
                        // finished with zero remaining time.
                        mCurTotalTime = totalTime;
                        mCurLeftTime = 0;

                        return;
                    }
                    leftTime -= (int)(totalTime / traingScale);

                    data = GetFirstTrain();
                    if (data == null)
                        return;
                    mCurTrainID = (EFObjectID) data.avatar_id;
                }
                else
                {
                    // Cleared so StartTrain re-picks the head and applies the given remaining
                    // time, even if CompleteTrain already started a timer.
                    mCurTrainID = EFObjectID.ID_None; 
                    leftTime = (int) (traingScale * leftTime);
                    StartTrain(totalTime - leftTime);
                    return;
                }
            }
        }
    }
     
    /// <summary>
    /// Closed entries stay in the lists until ClearList runs, so both lookups skip them and return
    /// null when none are open.
    /// </summary>
    private ArmyDataEx GetFirstTrain()
    {
        List<ArmyDataEx> trainingList = _data.trainingList;
        for (int i = 0, imax = trainingList.Count; i < imax; ++i)
        {
            if (!trainingList[i].isClose)
            {
                return trainingList[i];
            }
        }

        return null;
    }

    private ArmyDataEx GetFirstBuffer()
    {
        List<ArmyDataEx> bufferList = _data.bufferList;
        for (int i = 0, imax = bufferList.Count; i < imax; ++i)
        {
            if (!bufferList[i].isClose)
            {
                return bufferList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Does nothing while a unit is being timed. A leftTime of 0 means a fresh unit: full duration,
    /// with startTime stamped and marked dirty. A nonzero value is a resumed remainder from
    /// TrainOffline, and startTime is kept.
    /// </summary>
    private void StartTrain(int leftTime = 0)
    {
        if (mCurTrainID == EFObjectID.ID_None)
        {
            var data = GetFirstTrain();
            if (data == null) return;

            mCurTrainID = (EFObjectID)data.avatar_id;
            var pd = GetPreData(mCurTrainID);
            mCurTotalTime = TransformTrainTime(pd);

            if (leftTime == 0)
            {
                // 新建训练队列
                leftTime = (int)mCurTotalTime;
                _data.startTime = (int)EFGlobal.ServerTimeStamp;
                _data.timeDirty = true;
            }

            inTraining = true;
            mCurLeftTime = leftTime;
        }
    }

    /// <summary>
    /// Each capacity sum is number times housing space per entry, using the subclass's predata
    /// table.
    /// </summary>
    public int GetCurStorageCapacity()
    {
        int capacity = 0;
        foreach (ArmyData data in _data.storageList)
        {
            capacity += data.num * GetPreData((EFObjectID)data.avatar_id).housingSpace;
        }

        return capacity;
    }
    public int GetCurBufferCapacity()
    {
        int capacity = 0;
        foreach (ArmyDataEx data in _data.bufferList)
        {
            capacity += data.num * GetPreData((EFObjectID)data.avatar_id).housingSpace;
        }

        return capacity;
    }
    public int GetCurInTrainCapacity()
    {
        int posInTrain = 0;

        foreach (ArmyDataEx data in _data.trainingList)
        {
             posInTrain +=  data.num * GetPreData((EFObjectID)data.avatar_id).housingSpace;
        }

        return posInTrain;
    }
    /// <summary>
    /// Total space committed across queue, buffer and storage, measured against twice the storage
    /// capacity, which is the combined storage plus buffer limit.
    /// </summary>
    public int GetCanTrainCapacity()
    {
        int added = 0;

        added += GetCurInTrainCapacity();
        added += GetCurBufferCapacity();
        added += GetCurStorageCapacity();

        return added;
    }
    /// <summary>
    /// Example: max storage 200, queue 60, buffer 0, storage 150 gives 400 - 210 = 190.
    /// </summary>
    public int GetLeftTrainCapacity()
    {
        int added = 0;

        added += GetCurInTrainCapacity();
        added += GetCurBufferCapacity();
        added += GetCurStorageCapacity();

        return GetMaxStorageCapacity()*2 - added;
    }
    public bool IsEmptyBuffer()
    {
        List<ArmyDataEx> bufferList = _data.bufferList;
        for (int i = 0, imax = bufferList.Count; i < imax; ++i)
        {
            if (!bufferList[i].isClose)
            {
                return false;
            }
        }

        return true;
    }

    public bool IsEmptyTrain()
    {
        List<ArmyDataEx> trainingList = _data.trainingList;
        for (int i = 0, imax = trainingList.Count; i < imax; ++i)
        {
            if (!trainingList[i].isClose)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Indexes count closed entries too, and 0 is returned both for the first slot and when no slot
    /// matches.
    /// </summary>
    public int GetTrainListPos(Guid slotID)
    {
        List<ArmyDataEx> trainingList = _data.trainingList;
        for (int i = 0, imax = trainingList.Count; i < imax; ++i)
        {
            if (trainingList[i].slotID == slotID)
            {
                return i;
            }
        }

        return 0;
    }

    public int GetBufferListPos(Guid slotID)
    {
        List<ArmyDataEx> bufferList = _data.bufferList;
        for (int i = 0, imax = bufferList.Count; i < imax; ++i)
        {
            if (bufferList[i].slotID == slotID)
            {
                return i;
            }
        }

        return 0;
    }
    /// <summary>
    /// Entries are matched by type only, closed ones included, each adding its remaining num.
    /// </summary>
    public int GetTrainingCount(EFObjectID id)
    {
        int num = 0;

        foreach (ArmyDataEx data in _data.trainingList)
        {
            if (data.avatar_id == (int) id)
            {
                num += data.num; 
            }
        }

        return num;
    }

    /// <summary>
    /// True when one more unit of this type would exceed the limit. Example: 195 of 200 used and a
    /// unit of space 6 means full. The buffer has its own limit of the same size.
    /// </summary>
    public bool isFullStorage(EFObjectID id)
    {
        return GetCurStorageCapacity() + GetPreData(id).housingSpace > GetMaxStorageCapacity();
    }
    public bool isFullBuffer(EFObjectID id)
    {
        return GetCurBufferCapacity() + GetPreData(id).housingSpace > GetMaxStorageCapacity();
    }
    public bool isFullTraining(EFObjectID id)
    {
        return GetCanTrainCapacity() + GetPreData(id).housingSpace > GetMaxStorageCapacity() * 2;
    }
    /// <summary>
    /// Sums the space of every requested unit and tests them all at once.
    /// </summary>
    public bool isFullTraining(List<ArmyData> armyData)
    {
        int needHousingSpace = 0;
        foreach (ArmyData data in armyData)
        {
            var id = (EFObjectID)data.avatar_id;
            needHousingSpace += GetPreData(id).housingSpace * data.num;
        }
        return GetCanTrainCapacity() + needHousingSpace > GetMaxStorageCapacity() * 2;
    }

    /// <summary>
    /// Drops closed entries, then merges adjacent entries of the same type into the first one,
    /// summing num. Merged entries keep the first slotID. Example: [A2, B1, A3 closed, A1, A4]
    /// becomes [A2, B1, A5].
    /// </summary>
    private void ClearList(List<ArmyDataEx> list)
    {
        //删除掉空数据
        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (list[i].isClose)
            {
                list.RemoveAt(i);
            }
        }

        //合并数据
        List<ArmyDataEx> _cache = new List<ArmyDataEx>();
        // -1 is a start marker that no avatar id is expected to equal.
        int id = -1;

        for (int i = 0, imax = list.Count; i != imax; ++i)
        {
            if (id == list[i].avatar_id)
            {
                _cache[_cache.Count - 1].num += list[i].num;
            }
            else
            {
                _cache.Add(list[i]);
                id = list[i].avatar_id;
            }
        }

        //更新
        list.Clear();
        list.AddRange(_cache);
    }
    public void ClearEmptyInList()
    {
        ClearList(_data.trainingList);
        ClearList(_data.bufferList);
    }

    /// <summary>
    /// Closes every entry whose id fails IsValidId, reports each through recorder and returns how
    /// many were closed.
    /// </summary>
    private int ValidateData(List<ArmyDataEx> queue, Action<EFObjectID, Guid> recorder)
    {
        var count = queue.Count;
        int changed = 0;
        for (int i = 0; i < count; i++)
        {
            var data = queue[i];
            var id = (EFObjectID)data.avatar_id;
            if (IsValidId(id))
                continue;
            recorder(id, data.slotID);
            data.num = 0;
            data.isClose = true;
            changed++;
        }
        return changed;
    }

    /// <summary>
    /// Both lists are always checked, since + evaluates both calls; a single sync is sent if
    /// anything changed, and Init then rebuilds the timing state.
    /// </summary>
    internal void Validate()
    {
        // 校验数据
        if (ValidateData(_data.trainingList, RemoveFromTrain)
          + ValidateData(_data.bufferList, RemoveFromBuffer) > 0)
        {
            EFGameManager.instance.BindAllSendData(false);
        }
        Init();
    }

    /// <summary>
    /// Does nothing when the state is unchanged. Each building's anim is cast to ProductAnim to
    /// switch its production animation.
    /// </summary>
    internal void SetProductEffectState(bool on)
    {
        if (_productEffect == on) return;
        _productEffect = on;

        var buildings = GetBuildings();
        if (buildings != null)
        {
            foreach (EFBuilding ck in buildings)
            {
                ((ProductAnim)ck.anim).SetProductState(on);
            }
        }
    }

    /// <summary>
    /// Spawns the boost effect under each building once until EndBoostEffect resets the flag.
    /// </summary>
    internal void BeginBoostEffect()
    {
        if (_boostEffect) return;
        _boostEffect = true;

        var buildings = GetBuildings();
        var fx = XCEffectManager.instance.buildingBoost;
        if (buildings != null)
        {
            foreach (EFBuilding ck in buildings)
            {
                CocUIUtility.CreateInstance(fx, ck.transform);
            }
        }
    }

    /// <summary>
    /// The effect is found by the child name SpeedUp, so the instance created in BeginBoostEffect
    /// must be found under that name.
    /// </summary>
    internal void EndBoostEffect()
    {
        _boostEffect = false;

        var buildings = GetBuildings();
        if (buildings != null)
        {
            foreach (EFBuilding ck in buildings)
            {
                UnityEngine.Object.Destroy(ck.transform.Find("SpeedUp").gameObject);
            }
        }
    }

    /// <summary>
    /// Starts effects for a boost still running and for any non-empty queue; Count includes closed
    /// entries.
    /// </summary>
    internal void InitTrainingEffect()
    {
        if (EFGlobal.ServerTimeStamp < (int)_data.boostEndTime)
        {
            BeginBoostEffect();
        }
        if (_data.trainingList.Count > 0)
        {
            SetProductEffectState(true);
        }
    }

    /// <summary>
    /// Runs every frame from UpdateTrain while the boost effect is on. Once the boost expires, it
    /// removes the effect and drops the scale to the tech bonus alone.
    /// </summary>
    internal void UpdateBoostEffect()
    {
        if (EFGlobal.ServerTimeStamp > (int)_data.boostEndTime)
        {
            EndBoostEffect();
            UpdateTrainScale((int)_data.boostEndTime);
        }
    }
    #endregion

    #region Sub
    /// <summary>
    /// Army variant: uses mArmyData, reports army-specific data types, takes capacity from military
    /// camps and uses barracks as buildings.
    /// </summary>
    internal sealed class Army : Training
    {
        internal Army()
        {
            _data = XCPlayerManager.instance.mArmyData;
        }

        public override void AddToTain(EFObjectID objectID, int num)
        {
            EFGameManager.instance.AddToTrainData(objectID, ArmyDataEx2.DataType.AddToTrain, num);
        }

        protected override void RemoveFromTrain(EFObjectID objectID, Guid slotID)
        {
            EFGameManager.instance.AddToTrainData(objectID, ArmyDataEx2.DataType.RemoveFromTrain, slotID, 1);
        }

        protected override void AddToStorage(EFObjectID objectID)
        {
            EFGameManager.instance.AddToTrainData(objectID, ArmyDataEx2.DataType.TrainToStorage, 1);
        }

        protected override void BufferToStorage(EFObjectID objectID)
        {
            EFGameManager.instance.AddToTrainData(objectID, ArmyDataEx2.DataType.TrainBufToStorage, 1);
        }

        protected override void AddToBuffer(EFObjectID objectID)
        {
            EFGameManager.instance.AddToTrainData(objectID, ArmyDataEx2.DataType.TrainToBuffer, 1);
        }

        protected override void RemoveFromBuffer(EFObjectID objectID, Guid slotID)
        {
            EFGameManager.instance.AddToTrainData(objectID, ArmyDataEx2.DataType.RemoveFromTrainBuf, slotID, 1);
        }

        internal override IArmyBasePredata GetPreData(EFObjectID id)
        {
            AvatarBasePredefinedData pd = EFUtility.GetAvatarPredefinedData().GetData(id);
            return pd;
        }

        protected override void OnTrainComplete(EFObjectID id)
        {
            XCBuildSceneManager bsm = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
            if (bsm != null)
            {
                bsm.CompleteTrainCreateArmy(id);
            }
        }

        /// <summary>
        /// Divides the base duration by the number of eligible barracks, while normalTime keeps it
        /// undivided. Example: 20s with 2 eligible barracks returns 10 and normalTime 20. These two
        /// values feed the gem and gold sums in GetTotalTrainTime.
        /// </summary>
        protected override float TransformTrainTime(IArmyBasePredata pd, out float normalTime, bool isTrain = true)
        {
            float hack = getMatchBarrackNumber(pd.constructLevel);
            if (hack == 0)
                hack = isTrain ? 0.00001f : 1;
            normalTime = pd.trainingDur;
            return normalTime / hack;
        }

        /// <summary>
        /// Sum of camp housing space. With no camps it is 0, and every unit with positive space
        /// then counts as not fitting.
        /// </summary>
        public override int GetMaxStorageCapacity()
        {
            List<MilitaryCamp> mclist = EFCamera.instance.activeSceneManager.militaryCampList;
            int capacity = 0;

            for (int i = 0; i < mclist.Count; ++i)
            {
                capacity += mclist[i].housingSpace;
            }

            return capacity;
        }

        protected override List<EFObject> GetBuildings()
        {
            var cam = EFCamera.instance;
            if (cam == null) return null;
            var sm = cam.activeSceneManager as XCBuildSceneManager;
            if (sm == null) return null;
            return sm.GetBuilding(EFObjectID.BID_Barracks);
        }

        /// <summary>
        /// Accepts ids 202 through 214; Validate closes entries of any other id.
        /// </summary>
        protected override bool IsValidId(EFObjectID id)
        {
            return (int)id >= 202 && (int)id < 215;
        }
    }

    /// <summary>
    /// Magic variant: uses mMagicData and temple data types and buildings.
    /// </summary>
    internal sealed class Magic : Training
    {
        internal Magic()
        {
            _data = XCPlayerManager.instance.mMagicData;
        }

        public override void AddToTain(EFObjectID objectID, int num)
        {
            EFGameManager.instance.AddToTrainData(objectID, ArmyDataEx2.DataType.AddToTemple, num);
        }

        protected override void RemoveFromTrain(EFObjectID objectID, Guid slotID)
        {
            EFGameManager.instance.AddToTrainData(objectID, ArmyDataEx2.DataType.RemoveFromTemple, slotID, 1);
        }

        protected override void AddToStorage(EFObjectID objectID)
        {
            EFGameManager.instance.AddToTrainData(objectID, ArmyDataEx2.DataType.TempleToStorage, 1);
        }

        protected override void BufferToStorage(EFObjectID objectID)
        {
            EFGameManager.instance.AddToTrainData(objectID, ArmyDataEx2.DataType.TempleBufToStorage, 1);
        }

        protected override void AddToBuffer(EFObjectID objectID)
        {
            EFGameManager.instance.AddToTrainData(objectID, ArmyDataEx2.DataType.TempleToBuffer, 1);
        }

        protected override void RemoveFromBuffer(EFObjectID objectID, Guid slotID)
        {
            EFGameManager.instance.AddToTrainData(objectID, ArmyDataEx2.DataType.RemoveFromTempleBuf, slotID, 1);
        }

        internal override IArmyBasePredata GetPreData(EFObjectID id)
        {
            var pd = EFUtility.GetTemplePreData().GetData(id);
            return pd;
        }

        /// <summary>
        /// Capacity comes from the upgrade data for the first temple's level, and is 0 without a
        /// temple.
        /// </summary>
        public override int GetMaxStorageCapacity()
        {
            var temples = EFCamera.instance.activeSceneManager.GetBuilding(EFObjectID.BID_Temple);
            return temples.Count > 0 ? ((TempleUpgradePredefinedData)EFUtility.GetBuildingPredefinedData().GetUpgradeData(EFObjectID.BID_Temple, temples[0].level)).magicCapacity : 0;
        }

        protected override List<EFObject> GetBuildings()
        {
            var cam = EFCamera.instance;
            if (cam == null) return null;
            var sm = cam.activeSceneManager as XCBuildSceneManager;
            if (sm == null) return null;
            return sm.GetBuilding(EFObjectID.BID_Temple);
        }

        protected override bool IsValidId(EFObjectID id)
        {
            // Accepts ids 801 through 804; Validate closes entries of any other id.
            return (int)id > 800 && (int)id < 805;
        }
    }
    #endregion
}
