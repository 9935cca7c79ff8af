/*
 * Fills the cards for treasures, shields, shop gifts, and red-currency and medal exchanges. Each
 * Init overload sets icons, prices and badges for its item type around the shared _Init and
 * CheckResource calls. Cooldown items read the player's item record and count as available only
 * when the time since the last purchase exceeds the cooldown. While that time has not passed, the
 * component enables itself so Update refreshes the remaining time once a minute. The gift and
 * exchange overloads look up discount events and show the original price next to the discounted
 * one.
 */
using UnityEngine;



public class ShopItemCard_Other : ShopItemCard
{
	//for diamonds, shield, ...
	public UISprite m_Icon;
	public GameObject m_CooldownText;
	public UISprite m_IncomeResourceIcon;
	public UILabel m_IncomeResourceCount;
    public GameObject firstPayRoot;
    public GameObject valuePayRoot;
    public GameObject dzPayRoot;
    public UILabelEx dzTextInfo;
    public UILabelEx lblNumRoot;

	/// <summary>
	/// Time.time of the last countdown refresh. It is set to -600 so the first enabled Update
	/// refreshes at once.
	/// </summary>
	float mLastUpdateTime;
	/// <summary>
	/// The player record for the current item, which Update uses to compute the remaining cooldown.
	/// </summary>
	EFItem mItemData;

	//update shield cooldown every minute
	void Update()
	{
		// Runs at most once per 60 seconds of Time.time. The text is the cooldown minus the time
		// since purchase: cooldown 3600, bought at 1000 and now 1600 shows 3000 seconds.
		if (Time.time - mLastUpdateTime >= 60 && mItemData != null)
		{
			mLastUpdateTime = Time.time;

			var curTime = (int)EFGlobal.ServerTimeStamp;
			m_TimeLabel.text = EFUtility.ConvertToString(mItemData.coolDownTime - curTime + mItemData.lastBuyTime);
		}
	}

	public override void Init(ShopItemDatabase.ItemTreasure data, bool isAvailable)
	{
		// Stays disabled until a cooldown that is still running turns it on, so Update does
		// nothing for other items.
		enabled = false;

		//empty treasures hasn't any value
		if (data.IncomeCountValue == 0)
		{
			gameObject.SetActive(false);
			return;
		}

		// One-time treasures are hidden when the player has no record of them or has already
		// bought one, which a non-zero lastBuyTime marks.
		if (data is ShopItemDatabase.ItemTreasureOnce)
		{
			var item = XCPlayerManager.instance.GetItemData(data.Id);
			if (item == null || item.lastBuyTime != 0)
			{
				gameObject.SetActive(false);
				return;
			}
		}

		//cooldown from the last buying time
		if (data is ShopItemDatabase.ItemTreasureCooldown)
		{
			var curTime = (int)EFGlobal.ServerTimeStamp;
			
			mItemData = XCPlayerManager.instance.GetItemData(data.Id);
			// Unavailable when there is no record or the cooldown hasn't fully passed. Elapsed
			// time exactly equal to the cooldown still counts as cooling down.
			isAvailable = mItemData != null && curTime - mItemData.lastBuyTime > mItemData.coolDownTime;

			m_CooldownText.SetActive(true);
			m_TimeLabel.gameObject.SetActive(true);
			// Starts with the full cooldown length. Update replaces it with the remaining time,
			// but only while the item is unavailable.
			m_TimeLabel.text = EFUtility.ConvertToString((data as ShopItemDatabase.ItemTreasureCooldown).Cooldown);
			if (!isAvailable)
			{
				enabled = true;
				mLastUpdateTime = -600;
			}
		}
		else
		{
			m_CooldownText.SetActive(false);
			m_TimeLabel.gameObject.SetActive(false);
		}

		m_OutgoResourceCount.text = data.OutgoCount;
		
		_Init(data, isAvailable);

		m_Icon.spriteName = data.mIconName;
		m_Icon.MakePixelPerfect();

		m_ItemName.text = data.Name;
		
		var iapData = ShopItemDatabase.Data.GetTreatureData(data.Id);
		if (data.IsIABTreasure)
		{
			m_BtnInfo.SetActive(true);
			m_Intro.text = data.Desc;

            //firstPay
            var passivity = XCPlayerManager.instance.GetItemData(data.Id);
            // The first-purchase badge shows for in-app treasures the player has never bought. The
            // block below hides it again when the treasure data is missing or not flagged m_First.
            firstPayRoot.SetActive(passivity != null && passivity.lastBuyTime == 0);
		}
		else
		{
            firstPayRoot.SetActive(false);
			m_BtnInfo.SetActive(false);
		}

        // valuePayRoot follows m_Value; with no treasure data both badges are hidden.
        if (iapData != null)
        {
            if (iapData.m_Value)
            {
                valuePayRoot.SetActive(true);
            }
            else
            {
                valuePayRoot.SetActive(false);
            }
            if (!iapData.m_First)
            {
                firstPayRoot.SetActive(false);
            }
        }
        else
        {
            firstPayRoot.SetActive(false);
            valuePayRoot.SetActive(false);
        }

		m_IncomeResourceIcon.gameObject.SetActive(true);
		m_IncomeResourceIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(data.IncomeResource);
		m_IncomeResourceIcon.MakePixelPerfect();
		m_IncomeResourceCount.text = data.IncomeCount;

		//hide out income resource if it is defined as IAB purchase
		if (data.IsIABTreasure)
		{
			// In-app purchases hide the resource icon, but the price text from OutgoCount stays.
			m_OutgoResourceIcon.gameObject.SetActive(false);
		}
		else
		{
			m_OutgoResourceIcon.gameObject.SetActive(true);
			m_OutgoResourceIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(data.OutgoResource);
			m_OutgoResourceIcon.MakePixelPerfect();
		}

		// Affordability is checked against the numeric OutgoCountValue, not the OutgoCount text.
		CheckResource(data.OutgoResource, data.OutgoCountValue);

        lblNumRoot.gameObject.SetActive(false);
        dzPayRoot.SetActive(false);
	}

	public override void Init(ShopItemDatabase.ItemShield data, bool isAvailable)
	{
		enabled = false;

		var curTime = (int)EFGlobal.ServerTimeStamp;
		
		mItemData = XCPlayerManager.instance.GetItemData(data.Id);
		isAvailable = mItemData != null && curTime - mItemData.lastBuyTime > mItemData.coolDownTime;
		
		_Init(data, isAvailable);

		m_Icon.spriteName = data.mIcon;
		m_Icon.MakePixelPerfect();

		// Without a record the shield stays unavailable and the cooldown row is hidden. With one,
		// the full cooldown length is shown, and Update takes over while the cooldown is still
		// running.
		if (mItemData != null)
		{
			m_CooldownText.SetActive(true);
			m_TimeLabel.gameObject.SetActive(true);
			m_TimeLabel.text = EFUtility.ConvertToString(mItemData.coolDownTime);
			if (!isAvailable)
			{
				enabled = true;
				mLastUpdateTime = -600;
			}
		}
		else
		{
			m_CooldownText.SetActive(false);
			m_TimeLabel.gameObject.SetActive(false);
		}

		m_IncomeResourceIcon.gameObject.SetActive(false);
		m_IncomeResourceCount.text = string.Empty;

		m_OutgoResourceIcon.gameObject.SetActive(true);
		m_OutgoResourceIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(Resource.RESOURCE_Diamond);
		m_OutgoResourceIcon.MakePixelPerfect();
		m_OutgoResourceCount.text = data.DiamondCost.ToString();

		m_BtnInfo.SetActive(true);

        firstPayRoot.SetActive(false);
        valuePayRoot.SetActive(false);

		m_ItemName.text = data.Name;
		m_Intro.text = data.Desc;

		CheckResource(Resource.RESOURCE_Diamond, data.DiamondCost);

        lblNumRoot.gameObject.SetActive(false);
        dzPayRoot.SetActive(false);
	}

	public override void Init(ShopItemDatabase.ItemShopGift data, bool isAvailable)
	{
		// Availability needs both the caller's flag and an elapsed cooldown. Because &&
		// short-circuits, _InitCooldown runs only when the caller passed true.
		_Init(data, isAvailable && _InitCooldown(data.Id));

		m_Icon.spriteName = data.mIcon;
		m_Icon.MakePixelPerfect();

		m_IncomeResourceIcon.gameObject.SetActive(false);
		m_IncomeResourceCount.text = string.Empty;

		m_OutgoResourceIcon.gameObject.SetActive(true);
		m_OutgoResourceIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(Resource.RESOURCE_Diamond);
		m_OutgoResourceIcon.MakePixelPerfect();
		m_OutgoResourceCount.text = data.DiamondCost.ToString();

		m_BtnInfo.SetActive(true);

        firstPayRoot.SetActive(false);
        valuePayRoot.SetActive(false);

		m_ItemName.text = data.Name;
		m_Intro.text = data.Desc;

        lblNumRoot.gameObject.SetActive(false);
        // The quantity badge shows "x" plus the count only for gifts that bundle more than one
        // item.
        var giftdata = ShopItemDatabase.Data.GetItemGiftData(data.Id);
        if (giftdata != null && giftdata.num > 1)
        {
            lblNumRoot.gameObject.SetActive(true);
            lblNumRoot.text = "x" + giftdata.num;
        }

        DiscntEventData discntData;
        // An event keyed to this item gives a fixed price (dzType 1). Failing that, a shop-wide
        // event keyed to ID_None gives a percentage (dzType 2); otherwise there is no discount.
        // This runs after _Init, which resets dzCount to 100.
        if (XCPlayerManager.instance.CheckCurEvent(DiscountEventType.ShopGemDiscount, data.Id, out discntData))
        {
            dzType = 1;
            dzCount = (int)discntData.discountValue;
        }
        else if (XCPlayerManager.instance.CheckCurEvent(DiscountEventType.ShopGemDiscount, EFObjectID.ID_None, out discntData))
        {
            dzType = 2;
            dzCount = (int)discntData.discountValue;
        }
        else
        {
            dzType = 0;
        }
        if (dzType == 0)
        {
            dzPayRoot.SetActive(false);
        }
        else
        {
            dzPayRoot.SetActive(true);
            int num = 0;
            if (dzType == 1)
            {
                // The shown discount is the fixed price over the original, in tenths: cost 100
                // with dzCount 80 formats as 8 and charges 80.
                dzTextInfo.text = string.Format(COCLocalization.L.IN_DZ, (dzCount * 10f / data.DiamondCost).ToString("0.#"));
                num = dzCount;
            }
            else if (dzType == 2)
            {
                // Percentage events show dzCount / 10, so 80 shows as 8. They charge round(cost *
                // 80 / 100), so a cost of 250 becomes 200.
                dzTextInfo.text = string.Format(COCLocalization.L.IN_DZ, (dzCount / 10f));
                num = (int)Mathf.Round(data.DiamondCost * dzCount / 100f);
            }
            // The label shows the original price, an arrow, and the discounted price wrapped in
            // NGUI green colour markup.
            m_OutgoResourceCount.text = data.DiamondCost.ToString() + "➨[00FF00]" + num.ToString() + "[-]";
        }

		// CheckResource gets the undiscounted cost and applies dzType and dzCount itself.
		CheckResource(Resource.RESOURCE_Diamond, data.DiamondCost);
	}

	public override void Init(ShopItemDatabase.ItemExchange data, bool isAvailable)
	{
        _Init(data, isAvailable && _InitCooldown(data.Id));

        m_Icon.spriteName = data.mIcon;
        m_Icon.MakePixelPerfect();

        m_IncomeResourceIcon.gameObject.SetActive(false);
        m_IncomeResourceCount.text = string.Empty;

        m_OutgoResourceIcon.gameObject.SetActive(true);
        // Exchange costs are held in DiamondCost but paid in the red currency. CheckResource
        // compares that currency against the event score.
        m_OutgoResourceIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(Resource.RESOUECE_Red);
        m_OutgoResourceIcon.MakePixelPerfect();
        m_OutgoResourceCount.text = data.DiamondCost.ToString();

        m_BtnInfo.SetActive(true);

        firstPayRoot.SetActive(false);
        valuePayRoot.SetActive(false);

        m_ItemName.text = data.Name;
        m_Intro.text = data.Desc;

        lblNumRoot.gameObject.SetActive(false);
        if (data.mExchange != null)
        {
            // The quantity badge reads the gift data of the exchanged item's id, not the
            // exchange's own id.
            var giftdata = ShopItemDatabase.Data.GetItemGiftData(data.mExchange.m_Id);
            if (giftdata != null && giftdata.num > 1)
            {
                lblNumRoot.gameObject.SetActive(true);
                lblNumRoot.text = "x" + giftdata.num;
            }
        }
        gameObject.name = data.Id.ToString();

        DiscntEventData discntData;
        // Uses the same discount lookup order as gifts, but with red-currency events keyed by the
        // exchange's shop id.
        if (XCPlayerManager.instance.CheckCurEvent(DiscountEventType.ShopRedDiscount, data.mExchange.mShopId, out discntData))
        {
            dzType = 1;
            dzCount = (int)discntData.discountValue;
        }
        else if (XCPlayerManager.instance.CheckCurEvent(DiscountEventType.ShopRedDiscount, EFObjectID.ID_None, out discntData))
        {
            dzType = 2;
            dzCount = (int)discntData.discountValue;
        }
        else
        {
            dzType = 0;
        }
        if (dzType == 0)
        {
            dzPayRoot.SetActive(false);
        }
        else
        {
            dzPayRoot.SetActive(true);
            int num = 0;
            if (dzType == 1)
            {
                dzTextInfo.text = string.Format(COCLocalization.L.IN_DZ, (dzCount * 10f / data.DiamondCost).ToString("0.#"));
                num = dzCount;
            }
            else if (dzType == 2)
            {
                dzTextInfo.text = string.Format(COCLocalization.L.IN_DZ, (dzCount / 10f));
                num = (int)Mathf.Round(data.DiamondCost * dzCount / 100f);
            }
            m_OutgoResourceCount.text = data.DiamondCost.ToString() + "➨[00FF00]" + num.ToString() + "[-]";
        }

        CheckResource(Resource.RESOUECE_Red, data.DiamondCost);
	}

	public override void Init(ShopItemDatabase.ItemExchangeMedal data, bool isAvailable)
	{
        _Init(data, isAvailable && _InitCooldown(data.Id));
        
        m_Icon.spriteName = data.mIcon;
        m_Icon.MakePixelPerfect();

        m_IncomeResourceIcon.gameObject.SetActive(false);
        m_IncomeResourceCount.text = string.Empty;

        m_OutgoResourceIcon.gameObject.SetActive(true);
        // The medal price icon uses a fixed sprite name rather than a resource-type conversion.
        m_OutgoResourceIcon.spriteName = "V2-IconMedal1";
        m_OutgoResourceIcon.MakePixelPerfect();
        m_OutgoResourceCount.text = data.DiamondCost.ToString();

        m_BtnInfo.SetActive(true);

        firstPayRoot.SetActive(false);
        valuePayRoot.SetActive(false);

        m_ItemName.text = data.Name;
        m_Intro.text = data.Desc;

        lblNumRoot.gameObject.SetActive(false);
        if (data.mExchangeMedal != null)
        {
            var giftdata = ShopItemDatabase.Data.GetItemGiftData(data.mExchangeMedal.m_Id);
            if (giftdata != null && giftdata.num > 1)
            {
                lblNumRoot.gameObject.SetActive(true);
                lblNumRoot.text = "x" + giftdata.num;
            }
        }

        DiscntEventData discntData;
        // Medal discounts follow the same order, a fixed price first and then a shop-wide
        // percentage, keyed by the medal exchange's shop id.
        if (XCPlayerManager.instance.CheckCurEvent(DiscountEventType.ShopMedalDiscount, data.mExchangeMedal.mShopId, out discntData))
        {
            dzType = 1;
            dzCount = (int)discntData.discountValue;
        }
        else if (XCPlayerManager.instance.CheckCurEvent(DiscountEventType.ShopMedalDiscount, EFObjectID.ID_None, out discntData))
        {
            dzType = 2;
            dzCount = (int)discntData.discountValue;
        }
        else
        {
            dzType = 0;
        }
        if (dzType == 0)
        {
            dzPayRoot.SetActive(false);
        }
        else
        {
            dzPayRoot.SetActive(true);
            int num = 0;
            if (dzType == 1)
            {
                dzTextInfo.text = string.Format(COCLocalization.L.IN_DZ, (dzCount * 10f / data.DiamondCost).ToString("0.#"));
                num = dzCount;
            }
            else if (dzType == 2)
            {
                dzTextInfo.text = string.Format(COCLocalization.L.IN_DZ, (dzCount / 10f));
                num = (int)Mathf.Round(data.DiamondCost * dzCount / 100f);
            }
            m_OutgoResourceCount.text = data.DiamondCost.ToString() + "➨[00FF00]" + num.ToString() + "[-]";
        }

        // Affordability is compared against the player's total medal count.
        CheckResource(Resource.RESOUECE_Medal, data.DiamondCost);
	}

	/// <summary>
	/// Loads the player record for id and shows the cooldown row only when the record has a
	/// positive cooldown. It enables the countdown while the cooldown is still running and returns
	/// whether the item can be bought now. Example: a cooldown of 0 hides the row and returns true
	/// once any time has passed since lastBuyTime. A missing record returns false.
	/// </summary>
	bool _InitCooldown(EFObjectID id)
	{
		enabled = false;

		var curTime = (int)EFGlobal.ServerTimeStamp;
		
		mItemData = XCPlayerManager.instance.GetItemData(id);
		var isAvailable = mItemData != null && curTime - mItemData.lastBuyTime > mItemData.coolDownTime;
		
		if (mItemData != null && mItemData.coolDownTime > 0)
		{
			m_CooldownText.SetActive(true);
			m_TimeLabel.gameObject.SetActive(true);
			m_TimeLabel.text = EFUtility.ConvertToString(mItemData.coolDownTime);
			if (!isAvailable)
			{
				enabled = true;
				mLastUpdateTime = -600;
			}
		}
		else
		{
			m_CooldownText.SetActive(false);
			m_TimeLabel.gameObject.SetActive(false);
		}

		return isAvailable;
	}
}
