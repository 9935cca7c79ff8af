/*
 * Natural obstacle that the player clears the way a building is upgraded, with clear cost,
 * resource and time taken from predefined data. When clearing finishes, it grants a random loot
 * resource and experience, sends the worker back, queues itself for deletion and removes itself
 * from the scene. Cancelling only releases the worker and changes state.
 */
using System;
using System.Linq;
using CostumRange = BuildingRange;
using ValvaTix;

public class EFNatural : EFBuilding
{
    protected override void InitWithPredefinedData()
    {
        NaturalBasePredefinedData baseData = EFUtility.GetNaturalPreData().GetData(objectID);

        mName = baseData.name;
        mUIYOffset = baseData.uiYOffset;
        mWidth = baseData.buildingWidth;
        mHeight = baseData.buildingHeight;
        mColliderWidth = baseData.colliderWidth;
        mColliderHeight = baseData.colliderHeight;

        mUpgradeResource = baseData.clearResource;
        mUpgradeCost = baseData.clearCost;
        mUpgradeTime = EFUtility.ConvertToSec(0, baseData.clearTimeHour, baseData.clearTimeMinute, baseData.clearTimeSecond);
        // Movable only in edit mode.
        mCanMove = EFGlobal.instance.isEditMode;
    }

    protected override void CompleteUpgrade()
    {
        // Random.value lies in [0,1], so fRnd <= lootRes1Prob picks the first loot entry with that
        // probability; with 0.7, a roll of exactly 0.7 still picks entry 1.
        float fRnd = UnityEngine.Random.value;
        Resource lootRes;
        int lootValue = 0;
        NaturalBasePredefinedData nData = EFUtility.GetNaturalPreData().GetData(objectID);
        if (fRnd <= EFUtility.GetNaturalPreData().lootRes1Prob)
        {
            lootRes = nData.lootResource1;
            lootValue = nData.lootCount1;
        }
        else
        {
            lootRes = nData.lootResource2;
            lootValue = nData.lootCount2;
        }
        // Loot is doubled after the entry is chosen, so a lootCount of 300 grants 600.
        lootValue *= 2;

        EFCamera.instance.buildSceneManager.ChangeResource(lootRes, lootValue, 8, true);

        // Experience is the doubled loot divided by 500 and rounded up, so 600 gives 1.2 and thus
        // 2 exp.
        int expValue = UnityEngine.Mathf.CeilToInt(lootValue / 500f);
        XCPlayerManager.instance.Player.AddExp(expValue);
        AchievementPreData.UpdateAchievement(4, 1);
        EmpireTaskExtraData.UpdateTask(5243136, 1);

        EFCamera.instance.buildSceneManager.MakeWorkerBackHut(uID);
        MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, uID, uID);

        XCNaturalManager.instance.ShowLootResource(mUIYOffset, lootRes, lootValue, transform.position);

        // UI cleanup and deselection happen before DestroyObject removes this object.
        if (mUpgradeBar != null)
        {
            mUpgradeBar.Clear();
        }
        if (mBriefInfo != null)
        {
            mBriefInfo.Clear();
        }
        if (!XCPlayerManager.instance.Player.deleteBuildingList.Contains(uID))
        {
            XCPlayerManager.instance.Player.deleteBuildingList.Add(uID);
        }
        if (EFCamera.instance.activeSceneManager.Selected == gameObject)
        {
            EFCamera.instance.buildSceneManager.Selected = null;
            EFCamera.instance.buildSceneManager.UpdateBuildingOperate();
        }

        EFCamera.instance.activeSceneManager.DestroyObject(this);
    }

    override protected void CancelUpgrade()
    {
        if (mUpgradeBar != null)
        {
            mUpgradeBar.Clear();
        }

        EFCamera.instance.buildSceneManager.MakeWorkerBackHut(uID);
        MessageRouter.instance.SendMessage(EFMessageID.MSG_ChangeState, uID, uID);
    }
}
