/*
 * A laboratory building that researches one soldier or magic at a time, keeping the flag, the
 * research ID and an absolute end time in LaboratoryData. StartResearch looks up the duration for
 * the current level, stores the end time on the server clock and shows a ResearchBar.
 * CheckResearchState runs from Init and Reset, only in the build scene and outside an upgrade. It
 * finishes research whose end time has passed, or else rebuilds the bar; when the lab is idle and
 * static it shows an OH_RESEARCH hint instead. An upgrade pauses research by pushing the end time
 * forward by the full upgrade time, and ContinueResearch returns the unused remainder on
 * completion or cancel. CompleteResearch raises the player's level, relevels matching armies in
 * the scene and reports the result to RuntimeTask.
 */
using UnityEngine;

public class Laboratory : EFBuilding
{
    protected LaboratoryData mLaboratoryData;

    protected ResearchBar mResearchBar;
    protected OperateHint mOperateHint;

    protected EFObjectID mResearchID;

    public Laboratory()
    {
    }

    public bool isResearch
    {
        get
        {
            return mLaboratoryData.isResearch;
        }
    }

    public EFObjectID researchID
    {
        get
        {
            return mResearchID;
        }
    }

    /// <summary>
    /// Zero when no research bar exists; otherwise the value comes from the bar.
    /// </summary>
    public int researchLeftTime
    {
        get
        {
            int time = 0;
            if ( mResearchBar != null)
            {
                time = mResearchBar.leftTime;
            }
            return time;
        }
    }

    public string researchLeftTimeText
    {
        get
        {
            string  timeText = string.Empty;
            if ( mResearchBar != null )
            {
                timeText = mResearchBar.timeText;
            }
            return timeText;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    public override void Clear()
    {
        base.Clear();

        if ( mResearchBar != null )
        {
            mResearchBar.Clear();
        }

        if ( mOperateHint != null )
        {
            mOperateHint.Clear();
        }
    }

    public override void Init(ObjectData data)
    {
        base.Init(data);

        mLaboratoryData = mBuildingData as LaboratoryData;
        // The stored ID is cast back to the enum so CheckResearchState can resume the right
        // research.
        mResearchID = (EFObjectID)mLaboratoryData.researchID;

        CheckResearchState();
    }

    public override void Reset()
    {
        base.Reset();

        CheckResearchState();
    }

    protected override void ConfirmBuild()
    {
        base.ConfirmBuild();
        mLaboratoryData = mBuildingData as LaboratoryData;
    }

    protected override void Upgrade()
    {
        // Research pauses during an upgrade: the end time moves forward by the whole upgrade time,
        // and the bar and hint are removed. For example, an mUpgradeTime of 300 moves an end time
        // of 1000 to 1300.
        if ( mLaboratoryData.isResearch )
        {
            mLaboratoryData.researchEndTime += (int)mUpgradeTime;
            if ( mResearchBar != null )
            {
                mResearchBar.Clear();
            }

            if ( mOperateHint != null )
            {
                mOperateHint.Clear();
            }
        }
        base.Upgrade();
    }

    protected override void CompleteUpgrade()
    {
        base.CompleteUpgrade();

        // Returns the part of the pause that was not used, then redisplays or finishes the
        // research.
        ContinueResearch();

        XCMusicManager.instance.PlaySE("09-buildingFinish");
    }

    protected override void CancelUpgrade()
    {
        // A cancelled upgrade ends the pause early, so the remaining upgrade time is taken back
        // off the research end time.
        base.CancelUpgrade();

        ContinueResearch();
    }

    public void StartResearch( EFObjectID objectID )
    {
        mResearchID = objectID;
        int level = 0;
        int upgradeTime = 0;

        // IDs strictly between HERO_HALL and HERO_COUNT are magic, timed from temple data; every
        // other ID is a soldier, timed from avatar data.
        if ( objectID > EFObjectID.HERO_HALL && objectID < EFObjectID.HERO_COUNT )
        {
            level = XCPlayerManager.instance.Player.GetMagicLevel( mResearchID );
            // The duration comes from the upgradeData entry at level - 1, so level 1 reads entry
            // 0.
            TempleUpgradeData data = EFUtility.GetTemplePreData().GetData( objectID ).upgradeData[level - 1];

            upgradeTime = EFUtility.ConvertToSec(data.m_UpgradeTimeDay, data.m_UpgradeTimeHour, data.m_UpgradeTimeMinute);
        }
        else
        {
            level = XCPlayerManager.instance.Player.GetSoldierLevel( mResearchID );
            AvatarUpgradePredefinedData data = EFUtility.GetAvatarPredefinedData().GetData( objectID ).upgradeData[ level-1 ];

            upgradeTime = EFUtility.ConvertToSec(data.upgradeTimeDay, data.upgradeTimeHour, data.upgradeTimeMinute);
        }

        mLaboratoryData.isResearch = true;
        mLaboratoryData.researchID = (int)objectID;
        // The end time is absolute on the server clock, so CheckResearchState can compare it with
        // the current server time on a later Init or Reset.
        mLaboratoryData.researchEndTime = (int)EFGlobal.ServerTimeStamp + upgradeTime;
        mDirty = true;

        // The bar component is added once and then reused for later research.
        if ( mResearchBar == null )
        {
            mResearchBar = gameObject.AddComponent<ResearchBar>();
        }

        mResearchBar.Init( mUIYOffset, mLaboratoryData.researchEndTime, upgradeTime, mResearchID );
        ((ProductAnim)mAnim).SetProductState(true);
    }

    public void CompleteResearch()
    {
        if ( mResearchBar != null )
        {
            mResearchBar.Clear();
        }

        // The research hint only appears while the building is in the static operate state.
        if ( operateState == OperateState.Static)
        {
            if ( mOperateHint == null )
            {
                mOperateHint = gameObject.AddComponent<OperateHint>();
            }

            mOperateHint.Init( mUIYOffset, "OH_RESEARCH" );
        }

        EFObjectID researchID = (EFObjectID)mLaboratoryData.researchID;
        int researchLevel = 0;

        mLaboratoryData.isResearch = false;
        mDirty = true;

        mAnim.SetIdle();
        ((ProductAnim)mAnim).SetProductState(false);

        // The level is raised before it is read back, so researchLevel holds the new level passed
        // to armies and to RuntimeTask.
        if ( researchID > EFObjectID.HERO_HALL && researchID < EFObjectID.HERO_COUNT )
        {
            XCPlayerManager.instance.Player.AddMagicLevel( researchID, 1 );
            researchLevel = XCPlayerManager.instance.Player.GetMagicLevel( researchID );
        }
        else
        {
            // Soldier armies already in the active scene with the researched ID are switched to
            // the new level.
            XCPlayerManager.instance.Player.AddSoldierLevel( researchID, 1 );
            researchLevel = XCPlayerManager.instance.Player.GetSoldierLevel( researchID );
            //update on battle avatar
            foreach ( EFAvatar avatar in EFCamera.instance.activeSceneManager.GetArmyList())
            {
                if ( avatar.objectID == researchID)
                {
                    (avatar as Army).LevelChange(researchLevel);
                }
            }
        }
        RuntimeTask.OnResearchComplete(researchID, researchLevel);

    }

    protected override void Select()
    {
        base.Select();
        if ( mOperateHint != null )
        {
            mOperateHint.Clear();
        }
    }

    protected override void UnSelect()
    {
        base.UnSelect();

        // The hint comes back only if one was created earlier, no research is running and the lab
        // is not upgrading.
        if ( mOperateHint != null && mLaboratoryData != null && !mLaboratoryData.isResearch && mCurState != EFStateID.STATE_Upgrade )
        {
            mOperateHint.Init( mUIYOffset, "OH_RESEARCH" );
        }
    }

    private void CheckResearchState()
    {
        // Outside the build scene nothing is shown. During an upgrade the display stays off until
        // ContinueResearch calls this again.
        if ( !( EFCamera.instance.activeSceneManager is XCBuildSceneManager ) || mCurState == EFStateID.STATE_Upgrade )
        {
            return;
        }

        if ( mLaboratoryData.isResearch )
        {
            // Research that ended while away is finished at once. Otherwise the bar is rebuilt
            // from the stored end time and the full duration for the current level.
            if ( EFGlobal.ServerTimeStamp >= mLaboratoryData.researchEndTime )
            {
                CompleteResearch();
            }
            else
            {
                if ( mResearchBar == null )
                {
                    mResearchBar = gameObject.AddComponent<ResearchBar>();
                }
                int level = 0;
                int upgradeTime = 0;

                if ( mResearchID > EFObjectID.HERO_HALL && mResearchID < EFObjectID.HERO_COUNT )
                {
                    level = XCPlayerManager.instance.Player.GetMagicLevel( mResearchID );
                    TempleUpgradeData data = EFUtility.GetTemplePreData().GetData( mResearchID ).upgradeData[level - 1];

                    upgradeTime = EFUtility.ConvertToSec(data.m_UpgradeTimeDay, data.m_UpgradeTimeHour, data.m_UpgradeTimeMinute);
                }
                else
                {
                    level = XCPlayerManager.instance.Player.GetSoldierLevel( mResearchID );
                    AvatarUpgradePredefinedData data = EFUtility.GetAvatarPredefinedData().GetData( mResearchID ).upgradeData[level - 1];

                    upgradeTime = EFUtility.ConvertToSec(data.upgradeTimeDay, data.upgradeTimeHour, data.upgradeTimeMinute);
                }
                mResearchBar.Init( mUIYOffset, mLaboratoryData.researchEndTime, upgradeTime, mResearchID );
                ((ProductAnim)mAnim).SetProductState(true);
            }
        }
        else if ( operateState == OperateState.Static )
        {
            if ( mOperateHint == null )
            {
                mOperateHint = gameObject.AddComponent<OperateHint>();
            }

            mOperateHint.Init( mUIYOffset, "OH_RESEARCH" );
        }
    }

    private void ContinueResearch()
    {
        if ( !mLaboratoryData.isResearch )
        {
            return;
        }

        // The end time was pushed forward by the full upgrade time, so the upgrade time still left
        // (updateEndTime minus now, floored at 0) is subtracted again. For example, with an end
        // time pushed to 1300, updateEndTime 1050 and now 800, 250 is taken off and the end time
        // becomes 1050.
        int timeStamp = (int)EFGlobal.ServerTimeStamp;
        int researchTime = (int)(mBuildingData.updateEndTime - timeStamp);

        if ( researchTime < 0 )
        {
            researchTime = 0;
        }

        mLaboratoryData.researchEndTime -= researchTime;
        mDirty = true;
        CheckResearchState();
    }
}
