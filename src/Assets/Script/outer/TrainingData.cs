/*
 * Keeps a player's unit queues: finished units in storageList, queued units in trainingList and
 * bufferList, plus a start time and a boost end time. Init rebuilds the lists from a server
 * hashtable whose arrays alternate id and count. Adding to storage merges with any entry of the
 * same id, while the training and buffer queues merge only with their last non-closed entry. The
 * nested Army and Magic classes supply the level lookup, battle use, sync type and the building
 * type whose idle level is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public abstract class TrainingData {
    public List<ArmyData> storageList = new List<ArmyData> ();
    public List<ArmyDataEx> trainingList = new List<ArmyDataEx> ();
    public List<ArmyDataEx> bufferList = new List<ArmyDataEx> ();
    /// <summary>
    /// Holds int.MaxValue until loaded. Clear leaves this and boostEndTime unchanged, so Init keeps
    /// the old values when their keys are missing.
    /// </summary>
    public int startTime = int.MaxValue;
    public WorseInt boostEndTime = 0;
    
    /// <summary>
    /// Marks startTime for the next SyncStartTime call, which clears the flag.
    /// </summary>
    public bool timeDirty = false;
    
    protected abstract int GetLevel (EFObjectID id);
    protected abstract void UseInFight (EFObjectID id);    
    protected abstract ArmyDataEx2.DataType GetSyncStartTimeType();
    public abstract int GetMaxIdleBuildingLevel();

    /// <summary>
    /// Storage merges by id anywhere in the list; the level is read only when a new entry is
    /// created.
    /// </summary>
    public void AddStorage (EFObjectID id, int num)
    {
        foreach (ArmyData storage in storageList) {
            if ((int)id == storage.avatar_id) {
                storage.num += num;
                return;
            }
        }
        storageList.Add (new ArmyData ()
        {
            avatar_id = (int)id,
            level = GetLevel (id),
            num = num
        });
    }
    
    /// <summary>
    /// Merges only with the last non-closed entry so queue order is kept: training A then B, then
    /// adding A appends a third entry rather than growing the first.
    /// </summary>
    public void AddTrain (EFObjectID id, int num)
    {
        if (trainingList.Count > 0) {
            ArmyDataEx training = GetLastValidListData (trainingList);
            if (training != null && training.avatar_id == (int)id) {
                training.num += num;
                return;
            }
        }
        trainingList.Add (new ArmyDataEx (id, GetLevel (id), num));
    }
    
    public void AddBuffer (EFObjectID id, int num)
    {
        if (bufferList.Count > 0) {
            ArmyDataEx buffer = GetLastValidListData (bufferList);
            if (buffer != null && buffer.avatar_id == (int)id) {
                buffer.num += num;
                return;
            }
        }
        bufferList.Add (new ArmyDataEx (id, GetLevel (id), num));
    }
    
    /// <summary>
    /// UseInFight runs before the lookup, even when the id has no storage entry. One unit is taken
    /// from the first matching entry, and the entry is removed when it reaches zero.
    /// </summary>
    public void UseStorage (EFObjectID id)
    {
        UseInFight (id);
        
        for (int i = storageList.Count, j = 0; j < i; j++) {
            ArmyData temp = storageList [j];
            if (temp.avatar_id == (int)id) {
                temp.num--;
                if (temp.num == 0) {
                    storageList.RemoveAt (j);
                }
                return;
            }
        }
    }
    
    /// <summary>
    /// ids and counts are parallel arrays; each unit goes through a separate single-unit call, so
    /// UseInFight runs counts[i] times per id.
    /// </summary>
    public void UseStorage (EFObjectID[] ids, int[] counts)
    {
        for (int i = 0; i < ids.Length; i++) {
            for (int j = 0; j < counts [i]; j++) {
                UseStorage (ids [i]);
            }
        }
    }
    
    /// <summary>
    /// Scans from the end, skipping closed entries; returns null for an empty list or one where
    /// every entry is closed.
    /// </summary>
    static ArmyDataEx GetLastValidListData (List<ArmyDataEx> dataList)
    {
        for (int i = dataList.Count - 1; i >= 0; i--) {
            if (!dataList [i].isClose) {
                return dataList [i];
            }
        }
        return null;
    }
    
    /// <summary>
    /// Appends a [type, startTime] pair to the outgoing list only when dirty, then clears the flag
    /// so the same value is not added again.
    /// </summary>
    internal void SyncStartTime (ArrayList list)
    {
        if (timeDirty) {
            list.Add (new ArrayList { (int)GetSyncStartTimeType (), startTime });
            timeDirty = false;
        }
    }
    
    internal void Clear ()
    {
        storageList.Clear ();
        trainingList.Clear ();
        bufferList.Clear ();
    }
    
    /// <summary>
    /// Each array is flat pairs of server id and count, so [a, 3, b, 2] queues 3 of a, then 2 of b.
    /// Ids are converted with TID_S2C, and adjacent equal ids merge through AddTrain or AddBuffer.
    /// </summary>
    internal void Init (Hashtable hash, string trainKey, string bufferKey, string startTimeKey, string boostEndTimeKey)
    {
        Clear ();
        if (hash.ContainsKey (trainKey)) {
            ArrayList train = hash [trainKey] as ArrayList;
            for (int i = 0; i < train.Count; i += 2) {
                EFObjectID id = EFUtility.TID_S2C (Convert.ToInt32 (train [i]));
                AddTrain (id, Convert.ToInt32 (train [i + 1]));
            }
        }
        if (hash.ContainsKey (bufferKey)) {
            ArrayList buffer = hash [bufferKey] as ArrayList;
            for (int i = 0; i < buffer.Count; i += 2) {
                EFObjectID id = EFUtility.TID_S2C (Convert.ToInt32 (buffer [i]));
                AddBuffer (id, Convert.ToInt32 (buffer [i + 1]));
            }
        }
        if (hash.ContainsKey (startTimeKey)) {
            startTime = Convert.ToInt32 (hash [startTimeKey]);
        }
        if (hash.ContainsKey (boostEndTimeKey)) {
            boostEndTime = Convert.ToInt32(hash[boostEndTimeKey]);
        }
    }
    
    internal sealed class Army : TrainingData
    {
        public Army () 
        {}
        
        protected override int GetLevel(EFObjectID id)
        {
            return XCPlayerManager.instance.Player.GetSoldierLevel(id);
        }
        
        protected override void UseInFight(EFObjectID id)
        {
            EFGameManager.instance.armyTrain.UseInFight(id);
        }
        
        protected override ArmyDataEx2.DataType GetSyncStartTimeType()
        {
            return ArmyDataEx2.DataType.ArmyStartTime;
        }
        
        /// <summary>
        /// Highest level among barracks that are neither upgrading nor being built, or 0 when none
        /// qualify; an idle level 3 and an upgrading level 5 give 3.
        /// </summary>
        public override int GetMaxIdleBuildingLevel()
        {
            int maxLevel = 0;
            List<EFObject> buildings = EFCamera.instance.buildSceneManager.GetBuilding(EFObjectID.BID_Barracks);
            foreach (EFObject obj in buildings) {
                if (obj.State != EFStateID.STATE_Upgrade && obj.State != EFStateID.STATE_Build && obj.level >= maxLevel) {
                    maxLevel = obj.level;
                }
            }
            return maxLevel;
        }
    }
    
    internal sealed class Magic : TrainingData
    {
        public Magic ()
        {}
        
        protected override int GetLevel(EFObjectID id)
        {
            return XCPlayerManager.instance.Player.GetMagicLevel(id);
        }
        
        protected override void UseInFight(EFObjectID id)
        {
            EFGameManager.instance.magicTrain.UseInFight(id);
        }
        
        protected override ArmyDataEx2.DataType GetSyncStartTimeType()
        {
            return ArmyDataEx2.DataType.TempleStartTime;
        }
        
        /// <summary>
        /// Same rule as Army, applied to temples.
        /// </summary>
        public override int GetMaxIdleBuildingLevel()
        {
            int maxLevel = 0;
            List<EFObject> buildings = EFCamera.instance.buildSceneManager.GetBuilding(EFObjectID.BID_Temple);
            foreach (EFObject obj in buildings) {
                if (obj.State != EFStateID.STATE_Upgrade && obj.State != EFStateID.STATE_Build && obj.level >= maxLevel) {
                    maxLevel = obj.level;
                }
            }
            return maxLevel;
        }
    }
    
}
