/*
 * Fills and drives one card for a weekly or monthly subscription sub-welfare, using a WelfareData
 * entry and the owning WelfareUI. Init picks gold or silver art from the welfare ID and sets the
 * localized texts. The card's status and received score decide which of the shop button, get
 * button and already-got marker is visible, and whether a gift config exists for the shop ID
 * decides between the plain icon and the gift panel. Clicking shop asks for confirmation and then
 * starts a purchase. When payment succeeds, WelfareUI.UpdateMonthPayCallBack calls
 * PaySuccessCallBack, which writes bought-and-claimed state into the shared WelfareData and runs
 * Init again to redraw.
 */
using UnityEngine;
using System;
using EZProtocol;
using CustomPlugins;

public class WelfareMonthCard : MonoBehaviour
{
    public UILabelEx lblTitle;
    public UILabelEx lblDesp00;
    public UILabelEx lblDesp01;

    public UILabelEx lblDay;
    public GameObject btnGet;
    public GameObject btnShop;
    public GameObject AlreadyGet;
    public GameObject goldPart;
    public GameObject sliverPart;
    public UISprite iconSptire;

    public GameObject normalPart;
    public GameObject giftPart;
    public UISprite iconSpriteGift;
    public UILabelEx lblNum;
    public UILabelEx lblGiftInfo;

    WelfareUI mWelfareUI;
    /// <summary>
    /// Public because WelfareUI matches cards through this field, by mConfigData.shopID after a
    /// payment and by mWelfareID when a sub-welfare is redrawn.
    /// </summary>
    public WelfareData mWelfareData;

    public void Init(WelfareData welfareData,WelfareUI welfareUI)
    {
        mWelfareData = welfareData;
        mWelfareUI = welfareUI;
        // WelfareUI hides every pooled month card before refilling them, so Init must switch the
        // card back on itself.
        gameObject.SetActive(true);
        // Only the three WeekSub IDs get the gold art; every other ID gets silver. The same
        // three-way test decides between the 7-day and 30-day text below and between 7 and 30 days
        // in PaySuccessCallBack.
        if (welfareData.mWelfareID == EFObjectID.WEL_WeekSub200 || welfareData.mWelfareID == EFObjectID.WEL_WeekSub300 || welfareData.mWelfareID == EFObjectID.WEL_WeekSub500)
        {
            sliverPart.SetActive(false);
            goldPart.SetActive(true);
        }
        else
        {
            sliverPart.SetActive(true);
            goldPart.SetActive(false);
        }
        // Keys are "DAILY_" plus the ID's string form, with "Title" and "Desp" suffixes for the
        // two description lines.
        lblTitle.text = COCLocalization.L.GetString("DAILY_" + welfareData.mWelfareID);
        lblDesp00.text = COCLocalization.L.GetString("DAILY_" + welfareData.mWelfareID + "Title");
        lblDesp01.text = COCLocalization.L.GetString("DAILY_" + welfareData.mWelfareID + "Desp");
        switch (welfareData.mStatus)
        {
            // Invalid means the subscription is not owned, so only the shop button shows and the
            // day label gives the full period instead of a countdown.
            case WelFareStatus.Invalid:
                {
                    btnShop.SetActive(true);
                    AlreadyGet.SetActive(false);
                    btnGet.SetActive(false);
                    if (welfareData.mWelfareID == EFObjectID.WEL_WeekSub200 || welfareData.mWelfareID == EFObjectID.WEL_WeekSub300 || welfareData.mWelfareID == EFObjectID.WEL_WeekSub500)
                    {
                        lblDay.text = COCLocalization.L.DAILY_WEL_MonthDay7;
                    }
                    else
                    {
                        lblDay.text = COCLocalization.L.DAILY_WEL_MonthDay30;
                    }
                }
                break;
            default:
                {
                    btnShop.SetActive(false);
                    // For an owned card, a received score of 0 means today's reward is unclaimed
                    // and the get button shows; any other value shows the already-got marker
                    // instead.
                    if (welfareData.mReceiveScore == 0)
                    {
                        AlreadyGet.SetActive(false);
                        btnGet.SetActive(true);
                    }
                    else
                    {
                        AlreadyGet.SetActive(true);
                        btnGet.SetActive(false);
                    }
                    // mCurScore is shown as the number of days left, for example 12 gives the
                    // "left day" text formatted with 12.
                    lblDay.text = String.Format(COCLocalization.L.DAILY_WEL_MonthLeftDay, welfareData.mCurScore);
                }
                break;
        }
        // The gift config is looked up by the card's shop ID; null selects the plain icon layout,
        // anything else the gift layout with count and gem text.
        EmpireGiftConfigData configData = EFUtility.GetEmpireGiftConfigWelData(mWelfareData.mConfigData.shopID);
        if (configData == null)
        { 
            normalPart.SetActive(true);
            giftPart.SetActive(false);
            iconSptire.spriteName = welfareData.mConfigData.spriteName;
            // The config scale is multiplied onto the scale MakePixelPerfect just set, per axis,
            // so for example a native (64,64,1) with spriteScale (0.5,0.5,1) ends at (32,32,1).
            iconSptire.MakePixelPerfect();
            iconSptire.transform.localScale = new Vector3(iconSptire.transform.localScale.x * welfareData.mConfigData.spriteScale.x, iconSptire.transform.localScale.y * welfareData.mConfigData.spriteScale.y, iconSptire.transform.localScale.z * welfareData.mConfigData.spriteScale.z);
        }
        else
        {
            normalPart.SetActive(false);
            giftPart.SetActive(true);
            // The count is prefixed with "x", so a count of 3 shows "x3".
            lblNum.text = "x" + configData.count;
            lblGiftInfo.text = string.Format(COCLocalization.L.MSG_EmpireGiftInfo2, configData.gem, configData.count);
            iconSpriteGift.spriteName = welfareData.mConfigData.spriteName;
            iconSpriteGift.MakePixelPerfect();
            iconSpriteGift.transform.localScale = new Vector3(iconSpriteGift.transform.localScale.x * welfareData.mConfigData.spriteScale.x, iconSpriteGift.transform.localScale.y * welfareData.mConfigData.spriteScale.y, iconSpriteGift.transform.localScale.z * welfareData.mConfigData.spriteScale.z);
        }
    }

    /// <summary>
    /// The claim goes through the owner. Its result comes back through
    /// WelfareUI.UpdateGetRewardCallback, which force-redraws and re-inits the matching month card.
    /// </summary>
    void OnClickGet()
    {
        mWelfareUI.GetWelfareReward(mWelfareData.mWelfareID);
    }

    void OnClickShop()
    {
        // If no treasure exists for the shop ID, the click does nothing. Otherwise a confirmation
        // shows with the treasure's m_Now value, and its answer goes to BuyMonthCardHandle.
        ShopItemPredefinedData.Treasure data = ShopItemDatabase.GetTreasure(mWelfareData.mConfigData.shopID);
        if (data != null)
        {
            EFGlobal.instance.dialogUI.InitComplex(new DialogUI.deResult(BuyMonthCardHandle), String.Format(COCLocalization.L.DAILY_WEL_MonthBuyTips, data.m_Now));
        }
    }

    /// <summary>
    /// Runs with the dialog's answer. A false answer does nothing, and the treasure is looked up
    /// again so a missing entry is also skipped.
    /// </summary>
    void BuyMonthCardHandle(bool ret)
    {
        if(ret)
        {
            ShopItemPredefinedData.Treasure data = ShopItemDatabase.GetTreasure(mWelfareData.mConfigData.shopID);
            if(data!=null)
            {
                ShopItemDatabase.ItemTreasure buyData = new ShopItemDatabase.ItemTreasure(data);
                buyData.OnPurchase(0, 100);
            }
        }
    }

    /// <summary>
    /// Sets state locally rather than waiting for a server refresh: Ready status, received score 1
    /// so the get button is hidden, and 7 days for the WeekSub IDs or 30 days for the rest. Init
    /// then redraws from that data.
    /// </summary>
    public void PaySuccessCallBack()
    {
        mWelfareData.mStatus = WelFareStatus.Ready;
        mWelfareData.mReceiveScore = 1;
        if (mWelfareData.mWelfareID == EFObjectID.WEL_WeekSub200 || mWelfareData.mWelfareID == EFObjectID.WEL_WeekSub300 || mWelfareData.mWelfareID == EFObjectID.WEL_WeekSub500)
        {
            mWelfareData.mCurScore = 7;
        }
        else
        {
            mWelfareData.mCurScore = 30;
        }
        Init(mWelfareData,mWelfareUI);
    }
}
