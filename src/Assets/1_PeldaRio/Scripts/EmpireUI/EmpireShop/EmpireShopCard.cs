/*
 * Shows one guild shop item as a card and handles buying it and unlocking more stock. Init reads
 * the shop tech level and remaining stock from the player to choose a locked or unlocked look. Buy
 * and unlock clicks recheck those conditions, confirm through a dialog and send an event. On
 * success, the callback stores the server's new stock and balance, refreshes the card and notifies
 * the EmpireShopObjectRoot.
 */
using UnityEngine;
using ValvaTix;
using ValvaTix.Replay;

public class EmpireShopCard : MonoBehaviour
{
    public UISprite[] GraySprite;

    public UIItemRef itemIcon;
    public BoxCollider btnCollider;
    public UILabelEx lblNeed;
    public UILabelEx lblLeftNum;
    public GameObject needResource;
    public UISprite resourceDonate;
    public UISprite resourceMedal;
    public UILabelEx resourceNum;
    public UISprite GrayAddButton;
    public UISprite GrayBuyButton;

    /// <summary>
    /// Item definition from Init. Every handler reads it, so Init must run before any click.
    /// </summary>
    private ShopItemPredefinedData.EmpireShopItem mData;
    private int mShopTeckLevel;
    /// <summary>
    /// Remaining stock cached for UpdateBuyButton. It is refreshed from the player after each
    /// successful buy or unlock.
    /// </summary>
    private int mLeftNum;
    private EmpireShopObjectRoot mRoot;
    public void Init(ShopItemPredefinedData.EmpireShopItem data, EmpireShopObjectRoot root)
    {
        mData = data;
        mRoot = root;

        mShopTeckLevel = XCPlayerManager.instance.Player.GetEmpireSkillLevel(EmpireTeckType.TeckShop);
        mLeftNum = XCPlayerManager.instance.Player.GetEmpireShopNum(mData.m_Id);

        lblLeftNum.text = string.Format(COCLocalization.L.IET_LeftEmpireShopNumber, mLeftNum);

        // The item is unlocked when its shop level is at or below the shop tech level. For
        // example, item level 3 unlocks at tech level 3, while tech level 2 shows the needed-level
        // label instead.
        if (mData.mShopLevel <= mShopTeckLevel)
        {
            SetSpriteGray(false);
            lblNeed.gameObject.SetActive(false);
            needResource.SetActive(true);
            if (mData.mBuyResType == EFPurchaseType.Donate)
            {
                resourceDonate.gameObject.SetActive(false);
                resourceMedal.gameObject.SetActive(true);
            }
            else if(mData.mBuyResType == EFPurchaseType.Medal)
            {
                resourceDonate.gameObject.SetActive(true);
                resourceMedal.gameObject.SetActive(false);
            }
            resourceNum.text = mData.mBuyResNum.ToString();

            // The add button is grayed for jobs below 3, matching the job check in OnClickUnLock.
            if (XCPlayerManager.instance.Player.GuildInfo.Job < 3)
                GrayAddButton.grayScale = 1f;
            else
                GrayAddButton.grayScale = 0f;

            UpdateBuyButton();
        }
        else
        {
            SetSpriteGray(true);
            lblNeed.gameObject.SetActive(true);
            lblNeed.text = string.Format(COCLocalization.L.IET_EmpireShopNeedTeck, mData.mShopLevel);
            needResource.SetActive(false);
        }

        // The icon gets a fresh item with the configured code and stack at level 0, with dragging
        // turned off.
        itemIcon.itRef = new ValvaTix.Item();
        itemIcon.itRef.item_code = data.mItemCode;
        itemIcon.itRef.level = 0;
        itemIcon.itRef.stack = data.mItemNum;
        itemIcon.useDrag = false;
        itemIcon.refresh(false);

        if (mData.mBuyResType == EFPurchaseType.Donate)
        {
            resourceDonate.gameObject.SetActive(true);
            resourceMedal.gameObject.SetActive(false);
        }
        else if (mData.mBuyResType == EFPurchaseType.Medal)
        {
            resourceDonate.gameObject.SetActive(false);
            resourceMedal.gameObject.SetActive(true);
        }

        
    }

    /// <summary>
    /// Grayscale 1 marks the button unusable: either no stock is left, or the price exceeds
    /// myDonate for Donate items or TotleMedalNum for Medal items. For example, price 200 against
    /// 150 donate grays it. With stock left and any other purchase type, the button keeps its
    /// previous grayscale.
    /// </summary>
    void UpdateBuyButton()
    {
        if (mLeftNum <= 0)
        {
            GrayBuyButton.grayScale = 1f;
            return;
        }

        if (mData.mBuyResType == EFPurchaseType.Donate)
        {
            if (mData.mBuyResNum > XCPlayerManager.instance.Player.GuildInfo.myDonate)
                GrayBuyButton.grayScale = 1f;
            else
                GrayBuyButton.grayScale = 0;
        }
        else if (mData.mBuyResType == EFPurchaseType.Medal)
        {
            if (mData.mBuyResNum > XCPlayerManager.instance.Player.TotleMedalNum)
                GrayBuyButton.grayScale = 1f;
            else
                GrayBuyButton.grayScale = 0f;
        }
    }

    void SetSpriteGray(bool isGray)
    {
        if (isGray)
        {
            foreach (UISprite sprite in GraySprite)
                sprite.grayScale = 1f;
        }
        else
        {
            foreach (UISprite sprite in GraySprite)
                sprite.grayScale = 0f;
        }
    }

    /// <summary>
    /// Rechecks tech level, stock and balance at click time, since they can change after Init. The
    /// first failed check shows a tip instead of the dialog.
    /// </summary>
    void OnClickBuy()
    {
        mShopTeckLevel = XCPlayerManager.instance.Player.GetEmpireSkillLevel(EmpireTeckType.TeckShop);
        if (mData.mShopLevel > mShopTeckLevel)
        {
            EFGlobal.instance.popupTips.PushTip(string.Format(COCLocalization.L.IET_EmpireShopNeedTeck, mData.mShopLevel));
            return;
        }

        if (XCPlayerManager.instance.Player.GetEmpireShopNum(mData.m_Id) <= 0)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_NotEnoughItemTips);
            return;
        }

        if (mData.mBuyResType == EFPurchaseType.Donate)
        {
            if (mData.mBuyResNum > XCPlayerManager.instance.Player.GuildInfo.myDonate)
            {
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_NotEnoughResource);
                return;
            }
        }
        else if (mData.mBuyResType == EFPurchaseType.Medal)
        {
            if (mData.mBuyResNum > XCPlayerManager.instance.Player.TotleMedalNum)
            {
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_NotEnoughResource);
                return;
            }
        }

        EFGlobal.instance.dialogUI.InitComplex(OnClickBuyHandle, COCLocalization.L.IET_BuyTips);
    }

    void OnClickBuyHandle(bool ret)
    {
        if (ret)
        {
            new EvtUnionBuyItem((int)mData.m_Id, OnClickBuyCallback);
        }
    }

    /// <summary>
    /// num is the new stock and resourceNum the new balance of the price resource, both from the
    /// server. Player data is updated before the root refreshes.
    /// </summary>
    void OnClickBuyCallback(bool ret, int num, int resourceNum)
    {
        if (ret)
        {
            XCPlayerManager.instance.Player.SetEmpireShopNum(mData.m_Id, num);
            mLeftNum = XCPlayerManager.instance.Player.GetEmpireShopNum(mData.m_Id);
            lblLeftNum.text = string.Format(COCLocalization.L.IET_LeftEmpireShopNumber, mLeftNum);
            UpdateBuyButton();

            if (mData.mBuyResType == EFPurchaseType.Medal)
                XCPlayerManager.instance.Player.TotleMedalNum = resourceNum;
            else if (mData.mBuyResType == EFPurchaseType.Donate)
                XCPlayerManager.instance.Player.GuildInfo.myDonate = resourceNum;

            mRoot.AfterBuyUpdate();
        }
    }

    /// <summary>
    /// Unlocking needs job 3 or higher and enough guild empireDonate to cover mUnlockResNum.
    /// </summary>
    void OnClickUnLock()
    {
        if (XCPlayerManager.instance.Player.GuildInfo.Job < 3)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_NoAuthority);
            return;
        }

        if (mData.mUnlockResNum > XCPlayerManager.instance.Player.GuildInfo.empireDonate)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_UnlockNotEnough);
            return;
        }

        EFGlobal.instance.dialogUI.InitComplex(OnClickUnlockHandle, string.Format(COCLocalization.L.IET_UnlockTips, mData.mUnlockResNum));
    }

    void OnClickUnlockHandle(bool ret)
    {
        if (ret)
        {
            new EvtUnionUnlockItem((int)mData.m_Id, OnClickUnlockCallback);
        }
    }

    /// <summary>
    /// Stores the new stock and the guild's new empireDonate, then lets the root refresh.
    /// </summary>
    void OnClickUnlockCallback(bool ret, int num, int empireDonate)
    {
        if (ret)
        {
            XCPlayerManager.instance.Player.SetEmpireShopNum(mData.m_Id, num);
            mLeftNum = XCPlayerManager.instance.Player.GetEmpireShopNum(mData.m_Id);
            lblLeftNum.text = string.Format(COCLocalization.L.IET_LeftEmpireShopNumber, mLeftNum);
            UpdateBuyButton();

            XCPlayerManager.instance.Player.GuildInfo.empireDonate = empireDonate;

            mRoot.AfterUnlockUpdate();
        }
    }
}
