/*
 * Decoration building that loads its size and upgrade data from predefined tables. When its level
 * carries an effect, it registers a benefit record with the player or the opponent, depending on
 * the active scene. That benefit can hold a gem store, which FillDiamond offers to top up;
 * CConfirmUseDiamond adds the paid amount to the decoration's leftResource once the gem prompt
 * confirms. Selling credits the sell price. Diamond-priced decorations wait for a gem check
 * callback before they are removed, while others are removed at once, and letter decorations keep
 * the build scene's letter count in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CostumRange = BuildingRange;
using ValvaTix;

public class EFDecoration : EFBuilding
{
    private DecorationBasePreData mPreData;
    private WorseInt curGemValue;
    private WorseInt maxGemValue;
    private WorseInt useGemValue;
    public DecorationBinefitData mBineFitData;

    override protected void InitWithPredefinedData()
    {
        mPreData = EFUtility.GetDecorationPreData().GetData(objectID);
        mName = mPreData.name;
        mUIYOffset = mPreData.uiYOffset;
        mWidth = mPreData.buildingWidth;
        mHeight = mPreData.buildingHeight;
        mColliderWidth = mPreData.colliderWidth;
        mColliderHeight = mPreData.colliderHeight;
        // Reset first, so a level without an effect keeps no benefit left from an earlier init.
        mBineFitData = null;
        DecorationUpgradePredefinedData data = EFUtility.GetDecorationPreData().GetUpgradeData(objectID, mLevel);
        if (data != null)
        {
            mUpgradeTime = EFUtility.ConvertToSec(data.buildTimeDay, data.buildTimeHour, data.buildTimeMinute, data.buildTimeSecond);
            mUpgradeCost = data.buildCost;
            mUpgradeResource = data.buildResource;
            if (data.effect != null)
            {
                mBineFitData = new DecorationBinefitData();
                mBineFitData.bineFit = data.effect;
                mBineFitData.mBuild = this;
                // In battle and replay scenes the benefit goes to the opponent's list, in the
                // build scene to the player's, and in any other scene it is not registered.
                if (EFCamera.instance.activeSceneManager is XCBattleSceneManager
                    || EFCamera.instance.activeSceneManager is XCReplaySceneManager)
                {
                    XCPlayerManager.instance.Opponent.mGDecBinefit.Add(mBineFitData);
                }
                else if (EFCamera.instance.activeSceneManager is XCBuildSceneManager)
                {
                    XCPlayerManager.instance.Player.mGDecBinefit.Add(mBineFitData);
                }
            }
        }
        else
        {
            // Without upgrade data for this level, only the cost comes from base data; upgrade
            // time and resource keep their current values.
            mUpgradeCost = mPreData.buildCost;
        }
    }

    public override void Init(ObjectData data)
    {
        base.Init(data);
    }

    protected override void CompleteUpgrade()
    {
        base.CompleteUpgrade();
    }

    protected override void ConfirmBuild()
    {
        base.ConfirmBuild();
        if (EFUtility.IsLetterDecoration(objectID))
        {
            EFCamera.instance.buildSceneManager.CachedLetterCount++;
        }
    }

    /// <summary>
    /// Callback handed to the gem prompt; it stores the amount to pay and the decoration to credit.
    /// </summary>
    private class CConfirmUseDiamond : GemPromptBox.IConfirmUseDiamond, GemPromptBox.IConfirmUseDiamondWR
    {
        private WorseInt mCount;
        private EFBuilding mBuilding;

        internal CConfirmUseDiamond(int count, EFBuilding building)
        {
            mCount = count;
            mBuilding = building;
        }

        int GemPromptBox.IConfirmUseDiamondWR.UDR()
        {
            return 9;
        }
        #region IConfirmUseDiamond 成员
        /// <summary>
        /// Adds the paid count to the decoration's stored leftResource and marks the building
        /// Dirty.
        /// </summary>
        public void Confirm()
        {
            SpcDecorationData data = mBuilding.BuildingData as SpcDecorationData;
            data.leftResource += mCount;
            mBuilding.Dirty = true;
        }

        public int payDiamondCount
        {
            get { return mCount; }
        }
        #endregion
    }

    /// <summary>
    /// Both branches add uID to the player's deleteBuildingList once. Diamond sales leave the scene
    /// removal to GemCheckComplete while ProcessingMask is shown.
    /// </summary>
    public void Sell()
    {
        EFCamera.instance.buildSceneManager.ChangeResource(mUpgradeResource, sellPrice, 7, true);
        if (mUpgradeResource == Resource.RESOURCE_Diamond)
        {
            if (!XCPlayerManager.instance.Player.deleteBuildingList.Contains(uID))
            {
                XCPlayerManager.instance.Player.deleteBuildingList.Add(uID);
            }
            // The callback is assigned before UseGemCheck starts the check.
            EFGameManager.instance.onGemCheckComplete = GemCheckComplete;
            ProcessingMask.Show(null);
            EFGameManager.instance.UseGemCheck();
        }
        else
        {
            if (mBriefInfo != null)
            {
                mBriefInfo.Clear();
            }

            if (!XCPlayerManager.instance.Player.deleteBuildingList.Contains(uID))
            {
                XCPlayerManager.instance.Player.deleteBuildingList.Add(uID);
            }
            // If this decoration is selected, the selection is cleared and the operate UI
            // refreshed before the object is destroyed.
            if (EFCamera.instance.activeSceneManager.Selected == gameObject)
            {
                EFCamera.instance.buildSceneManager.Selected = null;
                EFCamera.instance.buildSceneManager.UpdateBuildingOperate();
            }

            EFCamera.instance.activeSceneManager.DestroyObject(this);
            if (EFUtility.IsLetterDecoration(objectID))
            {
                EFCamera.instance.buildSceneManager.CachedLetterCount--;
            }

            // The data manager's building entry is removed only when FindInBuldingData finds its
            // uniqueID.
            if (XCDataManager.instance.FindInBuldingData(mBuildingData.uniqueID))
            {
                XCDataManager.instance.mBuildingData.Remove(mBuildingData);
            }
        }
    }

    /// <summary>
    /// Finishes a diamond sale with the same deselect, destroy and letter-count steps as the direct
    /// path, then hides the mask shown in Sell.
    /// </summary>
    void GemCheckComplete()
    {
        if (mBriefInfo != null)
        {
            mBriefInfo.Clear();
        }
        if (EFCamera.instance.activeSceneManager.Selected == gameObject)
        {
            EFCamera.instance.buildSceneManager.Selected = null;
            EFCamera.instance.buildSceneManager.UpdateBuildingOperate();
        }
        EFCamera.instance.activeSceneManager.DestroyObject(this);
        if (EFUtility.IsLetterDecoration(objectID))
        {
            EFCamera.instance.buildSceneManager.CachedLetterCount--;
        }
        ProcessingMask.Hide();
    }

    //填满菱形
    public void FillDiamond()
    {
        //已放入资源量
        curGemValue = ((SpcDecorationData)this.BuildingData).leftResource;
        //菱形容量
        maxGemValue = mBineFitData.bineFit.maxValue;
        //可用容量
        useGemValue = maxGemValue - curGemValue;
        // Example: a capacity of 500 with 320 stored gives useGemValue 180, while a full store
        // shows no dialog. This needs mBineFitData, which only a level with an effect provides.
        if (curGemValue < maxGemValue)
        {
            EFGlobal.instance.dialogUI.InitComplex(FillResourceSure, string.Format(COCLocalization.L.MSG_FillGemTips, useGemValue));
        }
    }
    /// <summary>
    /// Dialog callback that uses the useGemValue saved by FillDiamond. With enough gems it opens
    /// the gem confirmation, otherwise the gem shop; a cancelled dialog does nothing.
    /// </summary>
    private void FillResourceSure(bool ret)
    {
        if (ret)
        {
            if (XCPlayerManager.instance.Player.GetGem() >= useGemValue)
            {
                BrareVioManager.instance.gemPrompUI.ConfirmUseDiamond(new CConfirmUseDiamond(useGemValue, this));
            }
            else
            {
                BrareVioManager.instance.gemPrompUI.EnterGemShop();
            }
        }
    }
}
