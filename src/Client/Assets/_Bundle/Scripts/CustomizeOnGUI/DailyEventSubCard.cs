/*
 * Fills one card of the daily discount event list from a DiscntEventData and keeps its countdown
 * running. Init first picks the title and description from localized keys built from the event
 * type. It then shows exactly one of three panels: the empire gift panel, a before/after price
 * panel for ABSOLUTE discounts, or a rate panel for other discounts. Last, it draws the title icon
 * through the static SetIcon. Init must run before the first Update, because Update reads the
 * stored event every frame and calls Init on the owning DailyEventCard once the event is no longer
 * current. SetIcon is public and static, so the compact card for upcoming events reuses the same
 * icon rules.
 */
using UnityEngine;
using ValvaTix;
using COCLocalization;

public class DailyEventSubCard : MonoBehaviour
{
    public UILabelEx eventTitle;
    public UILabelEx eventDesp;
    /// <summary>
    /// Every sprite in this array gets the same resource sprite from SetResourceIcon, so the array
    /// length decides how many places show the resource.
    /// </summary>
    public UISprite[] resourceIcon;
    public UILabelEx leftTime;

    /// <summary>
    /// resourcePart holds the before/after price labels and is shown only for ABSOLUTE discounts
    /// outside the empire gift event.
    /// </summary>
    public GameObject resourcePart;
    public UILabelEx beforeCost;
    public UILabelEx afterCost;

    /// <summary>
    /// discountPart holds the rate label that non-ABSOLUTE discounts show instead of prices.
    /// </summary>
    public GameObject discountPart;
    public UILabelEx discountValue;

    public GameObject empireGiftPart;

    /// <summary>
    /// iconTitle, avaterRoot and lblNum are passed straight to SetIcon, which picks the sprite,
    /// scales the root and may show a count label.
    /// </summary>
    public UISprite iconTitle;
    public Transform avaterRoot;
    public UILabelEx lblNum;

    /// <summary>
    /// Set by Init and read by Update every frame and by OnGoClick; both dereference them without a
    /// null check.
    /// </summary>
    private DiscntEventData mEvtData = null;
    private DailyEventCard mRootCard = null;

    public DailyEventSubCard()
    {

    }

    /// <summary>
    /// The owning card is kept only so that Update can call back into it once this event stops
    /// being current.
    /// </summary>
    public void Init(DiscntEventData evtData, DailyEventCard rootCard)
    {
        mEvtData = evtData;
        mRootCard = rootCard;

        // Cost discounts name a specific unit, so their localized title and description are format
        // strings filled with the target's display name. The key is "DAILY_" + enum name + "Title"
        // or "Desp".
        if(evtData.eventType == DiscountEventType.ArmyCostDiscount || evtData.eventType == DiscountEventType.MagicCostDiscount)
        {
            eventTitle.text = string.Format(L.GetString("DAILY_" + evtData.eventType.ToString() + "Title"), CocUIUtility.ConvertToObjectName(evtData.targetID));
            eventDesp.text = string.Format(L.GetString("DAILY_" + evtData.eventType.ToString() + "Desp"), CocUIUtility.ConvertToObjectName(evtData.targetID));
        }
        else
        {
            eventTitle.text = L.GetString("DAILY_" + evtData.eventType.ToString() + "Title");
            // A hero recovery event tied to one hero (targetID not ID_None) uses a separate
            // formatted description naming that hero. With no target it falls back to the generic
            // key.
            if(evtData.eventType == DiscountEventType.HeroRecoverDiscount && evtData.targetID != EFObjectID.ID_None)
            {
                eventDesp.text = string.Format(L.DAILY_HeroRecoverSingleDesp, CocUIUtility.ConvertToObjectName(evtData.targetID));
            }
            else
            {
                eventDesp.text = L.GetString("DAILY_" + evtData.eventType.ToString() + "Desp");
            }            
        }

        // The empire gift event shows only its own panel and skips all price and resource icon
        // setup.
        if(evtData.eventType == DiscountEventType.EmpireGiftDiscount)
        {
            resourcePart.SetActive(false);
            discountPart.SetActive(false);
            empireGiftPart.SetActive(true);
        }
        else
        {
            empireGiftPart.SetActive(false);

            // For ABSOLUTE discounts, discountValue is the price after the discount. It is shown
            // next to an original price that each event type looks up in its own way.
            if(evtData.discountType == DiscountType.ABSOLUTE)
            {
                resourcePart.SetActive(true);
                discountPart.SetActive(false);

                // Event-type tests come before the targetID tests, so shop, challenge and upgrade
                // events never reach the ID range lookup further down.
                if(evtData.eventType == DiscountEventType.ArmyUpDiscount || evtData.eventType == DiscountEventType.MagicUpDiscount)
                {
                    SetResourceIcon(Resource.RESOURCE_Diamond);
                    beforeCost.text = "12";
                    afterCost.text = evtData.discountValue.ToString();
                }
                else if(evtData.eventType == DiscountEventType.ShopGemDiscount)
                {
                    SetResourceIcon(Resource.RESOURCE_Diamond);
                    // Shop gem discounts read the original price from the gift item entry for
                    // targetID.
                    beforeCost.text = ShopItemDatabase.Data.GetItemGiftData(evtData.targetID).price.ToString();
                    afterCost.text = evtData.discountValue.ToString();
                }
                else if(evtData.eventType == DiscountEventType.ShopMedalDiscount)
                {
                    SetResourceIcon(Resource.RESOUECE_Medal);
                    // Medal and red exchange items keep their original cost in mCrystalNum of
                    // their exchange entries.
                    beforeCost.text = ShopItemDatabase.Data.GetItemExchangeMedalData(evtData.targetID).mCrystalNum.ToString();
                    afterCost.text = evtData.discountValue.ToString();
                }
                else if(evtData.eventType == DiscountEventType.ShopRedDiscount)
                {
                    SetResourceIcon(Resource.RESOUECE_Red);
                    beforeCost.text = ShopItemDatabase.Data.GetItemExchangeData(evtData.targetID).mCrystalNum.ToString();
                    afterCost.text = evtData.discountValue.ToString();
                }
                else if (evtData.eventType == DiscountEventType.ChallengeDiscount)
                {
                    SetResourceIcon(Resource.RESOURCE_Diamond);
                    // The original challenge price depends on how many attempts are used.
                    // ChallengeMax minus challengeLeftTimes indexes ChallengeCost, so a max of 5
                    // with 3 left reads ChallengeCost[2]. With no attempts left it shows the first
                    // price.
                    if(XCPlayerManager.instance.challengeLeftTimes > 0)
                    {
                        beforeCost.text = GameSettingAssets.Instance.ChallengeCost[GameSettingAssets.Instance.ChallengeMax - XCPlayerManager.instance.challengeLeftTimes].ToString();
                    }
                    else
                    {
                        beforeCost.text = GameSettingAssets.Instance.ChallengeCost[0].ToString();
                    }
                    
                    afterCost.text = evtData.discountValue.ToString();
                }
                else if(evtData.targetID == EFObjectID.ID_None)
                {
                    // With no target, only the discounted value is written; beforeCost and the
                    // resource icons keep whatever they held before.
                    afterCost.text = evtData.discountValue.ToString();
                }
                else if((int)evtData.targetID > 800 && (int)evtData.targetID < 805)
                {
                    // Target IDs 801 to 804 are looked up in the temple data using GetMagicLevel.
                    // upgradeData is indexed by level minus one, so level 3 reads upgradeData[2],
                    // and that entry's trainingCost is the original price.
                    int curLvl = (int)XCPlayerManager.Me.GetMagicLevel(evtData.targetID);
                    TempleUpgradeData tData = EFUtility.GetTemplePreData().GetData(evtData.targetID).upgradeData[curLvl - 1];

                    beforeCost.text = tData.trainingCost.ToString();
                    SetResourceIcon(EFUtility.GetTemplePreData().GetData(evtData.targetID).trainingResource);
                    afterCost.text = evtData.discountValue.ToString();
                }
                else
                {
                    // Any other target goes through avatar data. Its current soldier level picks
                    // upgradeData[level - 1] the same way, and the icon comes from that avatar's
                    // trainingResource.
                    int curLvl = (int)XCPlayerManager.Me.GetSoldierLevel(evtData.targetID);
                    AvatarUpgradePredefinedData aData = EFUtility.GetAvatarPredefinedData().GetData(evtData.targetID).upgradeData[curLvl - 1];

                    beforeCost.text = aData.trainingCost.ToString();
                    SetResourceIcon(EFUtility.GetAvatarPredefinedData().GetData(evtData.targetID).trainingResource);
                    afterCost.text = evtData.discountValue.ToString();
                }
            }
            else
            {
                resourcePart.SetActive(false);
                discountPart.SetActive(true);

                // Production boosts show discountValue as a percentage, so 50 becomes "50%". Every
                // other type passes the integer part divided by ten, so 75 reaches
                // DAILY_DiscountTips as 7.5.
                if(evtData.eventType == DiscountEventType.FoodProductUp || evtData.eventType == DiscountEventType.GoldProductUp)
                {
                    discountValue.text = string.Format(L.DAILY_ProductTips, (evtData.discountValue + "%"));
                }
                else
                {
                    discountValue.text = string.Format(L.DAILY_DiscountTips, (int)evtData.discountValue / 10f);
                }                

                // The resource icon follows the same type-then-target order as the ABSOLUTE
                // branch, with food and gold production mapped to their own resources. A target of
                // ID_None sets no icon.
                if(evtData.eventType == DiscountEventType.HeroRecoverDiscount || evtData.eventType == DiscountEventType.ChallengeDiscount
                    || evtData.eventType == DiscountEventType.ShopGemDiscount)
                {
                    SetResourceIcon(Resource.RESOURCE_Diamond);
                }
                else if(evtData.eventType == DiscountEventType.ShopMedalDiscount)
                {
                    SetResourceIcon(Resource.RESOUECE_Medal);
                }
                else if(evtData.eventType == DiscountEventType.ShopRedDiscount)
                {
                    SetResourceIcon(Resource.RESOUECE_Red);
                }
                else if(evtData.eventType == DiscountEventType.FoodProductUp)
                {
                    SetResourceIcon(Resource.RESOURCE_Food);
                }
                else if(evtData.eventType == DiscountEventType.GoldProductUp)
                {
                    SetResourceIcon(Resource.RESOURCE_Gold);
                }
                else if(evtData.targetID == EFObjectID.ID_None)
                {
                    //empty
                }
                else if((int)evtData.targetID > 800 && (int)evtData.targetID < 805)
                {
                    SetResourceIcon(EFUtility.GetTemplePreData().GetData(evtData.targetID).trainingResource);
                }
                else
                {
                    SetResourceIcon(EFUtility.GetAvatarPredefinedData().GetData(evtData.targetID).trainingResource);
                }
            }
        }

        // Runs for every event type, including the empire gift case.
        SetIcon(evtData.eventType, evtData.targetID, iconTitle, avaterRoot, lblNum);
    }

    /// <summary>
    /// Each frame, while the event is current, shows the time left until endTime against the server
    /// clock; otherwise it calls Init on the root card.
    /// </summary>
    void Update()
    {
        if(mEvtData.isCurEvent())
        {
            // Both endTime and the server timestamp are cast to int before subtracting, so
            // ConvertToStringShort receives a whole-number difference.
            leftTime.text = EFUtility.ConvertToStringShort((int)((int)mEvtData.endTime - EFGlobal.ServerTimeStamp));
        }     
        else
        {
            mRootCard.Init();
        }
    }

    /// <summary>
    /// Converts the resource to a sprite name once and applies it to each entry. MakePixelPerfect
    /// then resizes each sprite to the new sprite's native size.
    /// </summary>
    private void SetResourceIcon(Resource res)
    {
        var iconName = CocUIUtility.ConvertResourceType2Constant(res);
        for(int i = 0; i < resourceIcon.Length; ++i)
        {
            resourceIcon[i].spriteName = iconName;
            resourceIcon[i].MakePixelPerfect();
        }
    }

    /// <summary>
    /// Closes the daily task window first, then opens the screen where the discount applies. Army,
    /// magic and hero events open army pages, shop and empire gift events open a shop tab, and
    /// challenges open the top players ranking. The production boost types match no branch, so for
    /// them the click only closes the window.
    /// </summary>
    void OnGoClick()
    {
        DailyTaskUI.CloseSelf();

        if(mEvtData.eventType == DiscountEventType.ArmyCostDiscount || mEvtData.eventType == DiscountEventType.ArmyUpDiscount)
        {
            ArmyUI.instance.Display(ArmyUI.Page.Army);
        }
        else if(mEvtData.eventType == DiscountEventType.ShopGemDiscount)
        {
            // Every shop branch calls ShopUI Init before choosing a tab.
            ShopUI.instance.Init();
            ShopUI.instance.OnMarketClick();
        }
        else if(mEvtData.eventType == DiscountEventType.ShopRedDiscount)
        {
            ShopUI.instance.Init();
            ShopUI.instance.OnExchangeClick();
        }
        else if(mEvtData.eventType == DiscountEventType.ShopMedalDiscount)
        {
            ShopUI.instance.Init();
            ShopUI.instance.OnExchangeMedalClick();
        }
        else if(mEvtData.eventType == DiscountEventType.MagicCostDiscount || mEvtData.eventType == DiscountEventType.MagicUpDiscount)
        {
            ArmyUI.instance.Display(ArmyUI.Page.Artillery);
        }
        else if(mEvtData.eventType == DiscountEventType.HeroRecoverDiscount)
        {
            ArmyUI.instance.Display(ArmyUI.Page.Heroes);
        }
        else if(mEvtData.eventType == DiscountEventType.ChallengeDiscount)
        {
            EmpireAndRankUI.instance.Init(EmpireAndRankUI.Page.TopPlayers, null);
        }
        else if(mEvtData.eventType == DiscountEventType.EmpireGiftDiscount)
        {
            ShopUI.instance.Init();
            ShopUI.instance.OnTreasureClick();
        }
    }

    /// <summary>
    /// Static so that DailyEventSubCardS can share it; it works only on the widgets passed in,
    /// never on instance fields.
    /// </summary>
    public static void SetIcon(DiscountEventType eventType, EFObjectID targetID, UISprite inIconTitle, Transform inAvaterRoot, UILabelEx inLblNum)
    {
        // The count label starts hidden and is shown again only for a shop item whose count is
        // above one.
        inLblNum.gameObject.SetActive(false);

        // Cost discounts use the unit's own icon from avatar or temple data. The cost, challenge
        // and upgrade branches leave the root's scale as it was, while the other branches set it.
        if(eventType == DiscountEventType.ArmyCostDiscount)
        {
            inIconTitle.spriteName = EFUtility.GetAvatarPredefinedData().GetData(targetID).iconName;
        }
        else if(eventType == DiscountEventType.MagicCostDiscount)
        {
            inIconTitle.spriteName = EFUtility.GetTemplePreData().GetData(targetID).iconName;
        }
        else if(eventType == DiscountEventType.HeroRecoverDiscount)
        {
            // A hero recovery event with no target uses a generic icon at 1.2 scale; a single hero
            // uses that hero's icon at 0.7.
            if(targetID == EFObjectID.ID_None)
            {
                inIconTitle.spriteName = "TeckRecover";
                inAvaterRoot.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            }
            else
            {
                inIconTitle.spriteName = EFUtility.GetHeroIconName(targetID, true);
                inAvaterRoot.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            }
        }
        else if(eventType == DiscountEventType.ChallengeDiscount)
        {
            inIconTitle.spriteName = "V2-Rank7";
        }
        else if(eventType == DiscountEventType.ArmyUpDiscount)
        {
            inIconTitle.spriteName = "V2-IconClock";
        }
        else if(eventType == DiscountEventType.MagicUpDiscount)
        {
            inIconTitle.spriteName = "V2-IconClock";
        }
        else if(eventType == DiscountEventType.ShopGemDiscount)
        {
            // Shop events with no target show the shop section's icon at half scale. A specific
            // item shows its gift icon at 0.9 and its count when above one, so num 5 gives "X5".
            if(targetID == EFObjectID.ID_None)
            {
                inIconTitle.spriteName = "ShopIconMarket";
                inAvaterRoot.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            }
            else
            {
                ShopItemPredefinedData.ItemGift itemData = ShopItemDatabase.Data.GetItemGiftData(targetID)as ShopItemPredefinedData.ItemGift;
                int num = (int)itemData.num;
                inIconTitle.spriteName = itemData.m_Icon;
                inAvaterRoot.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                if (num > 1)
                {
                    inLblNum.text = "X" + num;
                    inLblNum.gameObject.SetActive(true);
                }
            }
        }
        else if (eventType == DiscountEventType.ShopRedDiscount)
        {
            if(targetID == EFObjectID.ID_None)
            {
                inIconTitle.spriteName = "ShopIconExchange";
                inAvaterRoot.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            }
            else
            {
                // The exchange entry's m_Id is used to look up the gift item, and the icon and
                // count come from that gift item.
                ShopItemPredefinedData.Exchange exchangeData = ShopItemDatabase.Data.GetItemExchangeData(targetID) as ShopItemPredefinedData.Exchange;
                ShopItemPredefinedData.ItemGift itemData = ShopItemDatabase.Data.GetItemGiftData(exchangeData.m_Id) as ShopItemPredefinedData.ItemGift;
                int num = (int)itemData.num;
                inIconTitle.spriteName = itemData.m_Icon;
                inAvaterRoot.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                if (num > 1)
                {
                    inLblNum.text = "X" + num;
                    inLblNum.gameObject.SetActive(true);
                }
            }

            
        }
        else if(eventType == DiscountEventType.ShopMedalDiscount)
        {
            if(targetID == EFObjectID.ID_None)
            {
                inIconTitle.spriteName = "ShopIconExchangeMedal";
                inAvaterRoot.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            }
            else
            {
                // Same two-step lookup as the red exchange branch, starting from the medal
                // exchange entry.
                ShopItemPredefinedData.ExchangeMedal exchangeData = ShopItemDatabase.Data.GetItemExchangeMedalData(targetID) as ShopItemPredefinedData.ExchangeMedal;
                ShopItemPredefinedData.ItemGift itemData = ShopItemDatabase.Data.GetItemGiftData(exchangeData.m_Id) as ShopItemPredefinedData.ItemGift;
                int num = (int)itemData.num;
                inIconTitle.spriteName = itemData.m_Icon;
                inAvaterRoot.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                if (num > 1)
                {
                    inLblNum.text = "X" + num;
                    inLblNum.gameObject.SetActive(true);
                }
            }
        }
        else if(eventType == DiscountEventType.FoodProductUp)
        {
            inIconTitle.spriteName = "V2_IconApple";
            inAvaterRoot.localScale = new Vector3(1f, 1f, 1f);
        }
        else if(eventType == DiscountEventType.GoldProductUp)
        {
            inIconTitle.spriteName = "V2_IconGold";
            inAvaterRoot.localScale = new Vector3(1f, 1f, 1f);
        }
        else if(eventType == DiscountEventType.EmpireGiftDiscount)
        {
            inIconTitle.spriteName = "RedBox";
            inAvaterRoot.localScale = new Vector3(1.4f, 1.4f, 1.4f);
        }

        // Resizes the icon to its sprite after whichever branch ran; an event type that matches no
        // branch keeps the previous sprite.
        inIconTitle.MakePixelPerfect();
    }
}
