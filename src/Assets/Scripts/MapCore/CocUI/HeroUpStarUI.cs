/*
 * Runs a hero's star upgrade. Init hands the hero data to both child parts. A click checks the
 * soul items and food against the next star's cost, and a confirm dialog then sends a server
 * event. The callback deducts food, raises the star locally only when the server reports success,
 * and re-runs Init to refresh both parts.
 */
using UnityEngine;
using ValvaTix;

public class HeroUpStarUI : MonoBehaviour
{
    public StarDisplayPart displayPart;
    public StarDetailPart detailPart;
    /// <summary>
    /// Set by Init. Every handler reads it, so Init must run before any click.
    /// </summary>
    HeroData mHeroData;
    public void Init(HeroData heroData)
    {
        mHeroData = heroData;
        displayPart.Init(heroData);
        detailPart.Init(heroData);
    }

    void OnUpstarClick()
    {
        HeroBasePredefinedData heroData = EFUtility.GetHeroPreData().GetData((EFObjectID)mHeroData.objectID);
        int soulNum = XCItemDataManager.Instance.GetItemCount(heroData.unlockAndUpInfo.itemCode);
        // Costs are looked up for starValue + 1, so a star-2 hero is checked against the star-3
        // soul count.
        int neeedSoul = heroData.GetUnlockData(mHeroData.starValue + 1);
        if (soulNum < neeedSoul)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.HM_SoulNotEnough);
            return;
        }
        int needFood = heroData.GetUnlockNeedFood(mHeroData.starValue + 1);
        if (XCPlayerManager.instance.Player.GetFood() < needFood)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.HM_FoodNotEnough);
            return;
        }
        EFGlobal.instance.dialogUI.InitComplex(new DialogUI.deResult(OnUnstarClickHandle), string.Format(COCLocalization.L.HM_NeedSoulAndFoodTips, neeedSoul, needFood));
    }

    private void OnUnstarClickHandle(bool ret)
    {
        // Declining the dialog sends nothing and changes no state.
        if (ret)
        {
            HeroBasePredefinedData heroData = EFUtility.GetHeroPreData().GetData((EFObjectID)mHeroData.objectID);
            //向服务器发送一个数据
            new ValvaTix.EvtUpdateHeroStar((EFObjectID)mHeroData.objectID, XCItemDataManager.Instance.GetItemByCode(heroData.unlockAndUpInfo.itemCode).item_guid,
                new System.Action<bool>(OnUpstarClickCallBack));
        }
    }

    private void OnUpstarClickCallBack(bool ret)
    {
        if (ret)
        {
            HeroBasePredefinedData heroData = EFUtility.GetHeroPreData().GetData((EFObjectID)mHeroData.objectID);
            // This is computed before the increment, so the deducted food is the cost of the star
            // that was just confirmed.
            int needFood = heroData.GetUnlockNeedFood(mHeroData.starValue + 1);
            XCPlayerManager.instance.Player.AddFood(-needFood);
            ++mHeroData.starValue;
            Init(mHeroData);
        }
    }
}
