/*
 * Releases a castle's stored army units onto the map one at a time during a battle or replay. Init
 * places the castle at its birth cell and adds a level badge. It then fills the army list either
 * from replay data or from the empire castle, and records that list for replay. UpdateLogic drains
 * the list every half second, creating avatars through the active scene manager. LogicState
 * reports 1 once every entry has been passed.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class SmallCastle : EFObject
{
    private EmpireBadge mEmpireBadge = null;

    private int mSendArmyIndex = 0;
    private float mSendArmyTimer = 0;
    private List<ArmyData> mMilitaryList = null;

    private MapPos mBirthPos;

    public override void Init(ObjectData data)
    {
        uID = data.uniqueID;
        mLevel = (WorseInt)0;

        // The birth cell sets the castle's position and is also the spawn point of every avatar
        // sent in UpdateLogic.
        mBirthPos = EFUtility.OneDimenToTwoDimen(data.leftTopPos, ObjectType.OT_Avatar);
        transform.position = EFUtility.MapPosToWorldPos(mBirthPos, ObjectType.OT_Avatar);

        // Set empire badge
        mEmpireBadge = gameObject.AddComponent<EmpireBadge>();
        // The badge icon name is "ES" followed by the data level; for example, level 3 gives
        // "ES3".
        string icoName = "ES" + data.level.ToString();
        mEmpireBadge.Init(5.8f, icoName);

        mSendArmyIndex = 0;
        mSendArmyTimer = 0;
        // The replay path reuses the army list that was recorded earlier instead of reading the
        // empire castle.
        if (data is ValvaTix.Replay.SmallCastleData)
        {
            ValvaTix.Replay.SmallCastleData replayData = (ValvaTix.Replay.SmallCastleData)data;
            mMilitaryList = replayData.mArmy;
        }
        else
        {
            // save small castle's data
            XCBattleSceneManager manager = EFCamera.instance.activeSceneManager as XCBattleSceneManager;
            if (manager != null)
            {
                mMilitaryList = new List<ArmyData>();
                EmpireCastle empire = EFCamera.instance.buildSceneManager.empireCastle;
                // In a normal battle the entries are moved by reference and the empire's armies
                // are consumed. In a try battle each entry is copied, so decrementing num here
                // leaves the empire's counts untouched.
                if (EFGameManager.instance.battleType != EFGameManager.BattleType.TryBattle)
                {
                    foreach (ArmyData army in empire.militaryList)
                    {
                        mMilitaryList.Add(army);
                    }
                    empire.ConsumeAllArmy();
                }
                else//仅仅作为进攻尝试，不消耗数据，此处用新数据替换
                {
                    foreach (ArmyData army in empire.militaryList)
                    {
                        mMilitaryList.Add(new ArmyData(army));
                    }
                }
                // record data for replay
                manager.RecordAgent(data.leftTopPos, mMilitaryList);
            }
        }
    }

    public override void UpdateLogic()
    {
        int count = mMilitaryList.Count;
        if (count == 0) { return; }

        mSendArmyTimer += Time.deltaTime;
        // The interval is subtracted rather than reset so leftover time carries over: a timer of
        // 0.52 sends one unit and keeps 0.02.
        if (mSendArmyTimer > 0.5f)
        {
            ArmyData army = mMilitaryList[mSendArmyIndex];

            // An emptied entry advances the index once. Reaching the end returns before the timer
            // is reduced.
            if (army.num <= 0)
            {
                mSendArmyIndex++;
                if (mSendArmyIndex == count)
                {
                    return;
                }
                army = mMilitaryList[mSendArmyIndex];
            }
            army.num--;

            // The avatar's type and level come from the current entry.
            AvatarData data = new AvatarData((EFObjectID)army.avatar_id, (int)army.level, mBirthPos, true);
            XCHighLimitSceneManger manager = EFCamera.instance.activeSceneManager as XCHighLimitSceneManger;
            if (manager != null)
            {
                manager.OnCreate(data);
                // Only a battle manager tracks the count of alive army units.
                if (manager is XCBattleSceneManager)
                {
                    ((XCBattleSceneManager)manager).aliveArmyCount++;
                }
                manager.UpdateAI();
            }
            mSendArmyTimer -= 0.5f;
        }
    }

    public override int LogicState
    {
        get
        {
            int state = base.LogicState;
            if (state == 0)
            {
                // A null list, or an index equal to the entry count, means no units remain to
                // send, so the castle reports state 1.
                if (mMilitaryList == null || mMilitaryList.Count == mSendArmyIndex)
                {
                    state = 1;
                }
            }
            return state;
        }
    }

    public override void Clear()
    {
        base.Clear();
        if (mEmpireBadge != null)
        {
            mEmpireBadge.Clear();
        }
    }

    public override Vector3 GetAttackPosition(EFObject obj, MapPos startPos)
    {
        return Vector3.zero;
    }
}
