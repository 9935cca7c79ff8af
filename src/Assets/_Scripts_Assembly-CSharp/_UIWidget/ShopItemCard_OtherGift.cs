/*
 * Configures one NGUI shop card for several kinds of shop entry (treasures, shields, gifts,
 * exchanges and medal exchanges), one Init overload per kind. Each Init fills the icon, name,
 * description, price and badge widgets, then calls CheckResource with the cost resource and
 * amount. Cooldown-limited items look up the player's item record into mItemData. The card enables
 * itself only while that cooldown is still running. Update then reads the same mItemData to
 * refresh the remaining-time label, so mItemData and the enabled flag form the state shared
 * between Init and Update.
 */
using UnityEngine;

public class ShopItemCard_OtherGift : ShopItemCard
{
	public UISprite m_Icon;

	public GameObject m_CooldownText;

	public UISprite m_IncomeResourceIcon;

	public UILabel m_IncomeResourceCount;

	public GameObject firstPayRoot;

	public GameObject valuePayRoot;

	public GameObject dzPayRoot;

	public UILabelEx dzTextInfo;

	public UILabelEx lblNumRoot;

	public UILabel lblGiftCount;

	/// <summary>
	/// Time.time of the last countdown refresh. Init sets it to -600 so the first Update check
	/// gives at least 600, which is at least 60, and the label refreshes on the very next frame.
	/// </summary>
	private float mLastUpdateTime;

	/// <summary>
	/// Player item record that holds lastBuyTime and coolDownTime. Only the cooldown paths set it,
	/// and Update reads it.
	/// </summary>
	private EFItem mItemData;

	/// <summary>
	/// The card starts disabled, so Update does not run. It is re-enabled only when a cooldown is
	/// still pending. Treasures with a zero income are hidden outright. One-time treasures are
	/// hidden when the player has no record for them or has already bought them.
	/// </summary>
	public override void Init(ShopItemDatabase.ItemTreasure data, bool isAvailable)
	{
		base.enabled = false;
		if (data.IncomeCountValue == 0)
		{
			base.gameObject.SetActive(value: false);
			return;
		}
		if (data is ShopItemDatabase.ItemTreasureOnce)
		{
			// A lastBuyTime of zero counts as never bought. The same test drives the first-pay
			// badge below.
			EFItem itemData = XCPlayerManager.instance.GetItemData(data.Id);
			if (itemData == null || itemData.lastBuyTime != 0)
			{
				base.gameObject.SetActive(value: false);
				return;
			}
		}
		if (data is ShopItemDatabase.ItemTreasureCooldown)
		{
			int serverTimeStamp = (int)EFGlobal.ServerTimeStamp;
			mItemData = XCPlayerManager.instance.GetItemData(data.Id);
			// Availability requires a record and more elapsed time than coolDownTime. For example,
			// with lastBuyTime 1000, coolDownTime 3600 and server time 4000, 3000 is not above
			// 3600, so the item is unavailable and the countdown starts.
			isAvailable = mItemData != null && serverTimeStamp - mItemData.lastBuyTime > mItemData.coolDownTime;
			m_CooldownText.SetActive(value: true);
			m_TimeLabel.gameObject.SetActive(value: true);
			// Shows the configured Cooldown from the treasure data. When the card is enabled,
			// Update replaces it with the remaining time computed from mItemData.
			m_TimeLabel.text = EFUtility.ConvertToString((data as ShopItemDatabase.ItemTreasureCooldown).Cooldown);
			if (!isAvailable)
			{
				base.enabled = true;
				mLastUpdateTime = -600f;
			}
		}
		else
		{
			m_CooldownText.SetActive(value: false);
			m_TimeLabel.gameObject.SetActive(value: false);
		}
		m_OutgoResourceCount.text = data.OutgoCount;
		_Init(data, isAvailable);
		m_Icon.spriteName = data.mIconName;
		m_Icon.MakePixelPerfect();
		m_ItemName.text = data.Name;
		ShopItemPredefinedData.Treasure treatureData = ShopItemDatabase.Data.GetTreatureData(data.Id);
		if (data.IsIABTreasure)
		{
			m_BtnInfo.SetActive(value: true);
			m_Intro.text = data.Desc;
			EFItem itemData2 = XCPlayerManager.instance.GetItemData(data.Id);
			// This is only a first guess. The treasure data check below turns the badge off again
			// when there is no treasure data or its m_First is false. The badge therefore shows
			// only for an in-app-purchase treasure that has never been bought and is flagged
			// m_First.
			firstPayRoot.SetActive(itemData2 != null && itemData2.lastBuyTime == 0);
		}
		else
		{
			firstPayRoot.SetActive(value: false);
			m_BtnInfo.SetActive(value: false);
		}
		EmpireGiftConfigData empireGiftConfigData = EFUtility.GetEmpireGiftConfigData(data.Id);
		if (empireGiftConfigData != null)
		{
			// When an empire gift config exists, it replaces the description set above with the
			// description plus a localized line built from its gem and count values.
			m_Intro.text = "*" + data.Desc + "\n\n*" + string.Format(COCLocalization.L.MSG_EmpireGiftInfo, empireGiftConfigData.gem, empireGiftConfigData.count);
			lblGiftCount.text = "x" + empireGiftConfigData.count;
		}
		if (treatureData != null)
		{
			if (treatureData.m_Value)
			{
				valuePayRoot.SetActive(value: true);
			}
			else
			{
				valuePayRoot.SetActive(value: false);
			}
			if (!treatureData.m_First)
			{
				firstPayRoot.SetActive(value: false);
			}
		}
		else
		{
			firstPayRoot.SetActive(value: false);
			valuePayRoot.SetActive(value: false);
		}
		m_IncomeResourceIcon.gameObject.SetActive(value: true);
		m_IncomeResourceIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(data.IncomeResource);
		m_IncomeResourceIcon.MakePixelPerfect();
		m_IncomeResourceCount.text = data.IncomeCount;
		// Items bought through in-app purchase show only a price text with no resource icon. Other
		// items show the icon of their cost resource.
		if (data.IsIABTreasure)
		{
			m_OutgoResourceIcon.gameObject.SetActive(value: false);
		}
		else
		{
			m_OutgoResourceIcon.gameObject.SetActive(value: true);
			m_OutgoResourceIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(data.OutgoResource);
			m_OutgoResourceIcon.MakePixelPerfect();
		}
		CheckResource(data.OutgoResource, data.OutgoCountValue);
		lblNumRoot.gameObject.SetActive(value: false);
		dzPayRoot.SetActive(value: false);
	}

	/// <summary>
	/// Shield items always pay in diamonds. Availability is computed inline, the same way as in
	/// _InitCooldown.
	/// </summary>
	public override void Init(ShopItemDatabase.ItemShield data, bool isAvailable)
	{
		base.enabled = false;
		int serverTimeStamp = (int)EFGlobal.ServerTimeStamp;
		mItemData = XCPlayerManager.instance.GetItemData(data.Id);
		isAvailable = mItemData != null && serverTimeStamp - mItemData.lastBuyTime > mItemData.coolDownTime;
		_Init(data, isAvailable);
		m_Icon.spriteName = data.mIcon;
		m_Icon.MakePixelPerfect();
		// Unlike _InitCooldown, this shows the cooldown label whenever a record exists, even when
		// coolDownTime is zero.
		if (mItemData != null)
		{
			m_CooldownText.SetActive(value: true);
			m_TimeLabel.gameObject.SetActive(value: true);
			m_TimeLabel.text = EFUtility.ConvertToString(mItemData.coolDownTime);
			if (!isAvailable)
			{
				base.enabled = true;
				mLastUpdateTime = -600f;
			}
		}
		else
		{
			m_CooldownText.SetActive(value: false);
			m_TimeLabel.gameObject.SetActive(value: false);
		}
		m_IncomeResourceIcon.gameObject.SetActive(value: false);
		m_IncomeResourceCount.text = string.Empty;
		m_OutgoResourceIcon.gameObject.SetActive(value: true);
		m_OutgoResourceIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(Resource.RESOURCE_Diamond);
		m_OutgoResourceIcon.MakePixelPerfect();
		m_OutgoResourceCount.text = data.DiamondCost.ToString();
		m_BtnInfo.SetActive(value: true);
		firstPayRoot.SetActive(value: false);
		valuePayRoot.SetActive(value: false);
		m_ItemName.text = data.Name;
		m_Intro.text = data.Desc;
		CheckResource(Resource.RESOURCE_Diamond, data.DiamondCost);
		lblNumRoot.gameObject.SetActive(value: false);
		dzPayRoot.SetActive(value: false);
	}

	public override void Init(ShopItemDatabase.ItemShopGift data, bool isAvailable)
	{
		// Because && short-circuits, _InitCooldown runs only when isAvailable is true. Otherwise
		// the cooldown widgets, mItemData and the enabled flag are left as they were.
		_Init(data, isAvailable && _InitCooldown(data.Id));
		m_Icon.spriteName = data.mIcon;
		m_Icon.MakePixelPerfect();
		m_IncomeResourceIcon.gameObject.SetActive(value: false);
		m_IncomeResourceCount.text = string.Empty;
		m_OutgoResourceIcon.gameObject.SetActive(value: true);
		m_OutgoResourceIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(Resource.RESOURCE_Diamond);
		m_OutgoResourceIcon.MakePixelPerfect();
		m_OutgoResourceCount.text = data.DiamondCost.ToString();
		m_BtnInfo.SetActive(value: true);
		firstPayRoot.SetActive(value: false);
		valuePayRoot.SetActive(value: false);
		m_ItemName.text = data.Name;
		m_Intro.text = data.Desc;
		lblNumRoot.gameObject.SetActive(value: false);
		ShopItemPredefinedData.ItemGift itemGiftData = ShopItemDatabase.Data.GetItemGiftData(data.Id);
		// A quantity badge such as "x3" appears only for gift counts above one.
		if (itemGiftData != null && itemGiftData.num > 1)
		{
			lblNumRoot.gameObject.SetActive(value: true);
			lblNumRoot.text = "x" + itemGiftData.num;
		}
		DiscntEventData dataResult;
		// A discount event tied to this item id takes priority (dzType 1). Otherwise an event
		// registered under ID_None applies to all items (dzType 2). With neither, dzType is 0 and
		// the discount badge is hidden.
		if (XCPlayerManager.instance.CheckCurEvent(DiscountEventType.ShopGemDiscount, data.Id, out dataResult))
		{
			dzType = 1;
			dzCount = (int)dataResult.discountValue;
		}
		else if (XCPlayerManager.instance.CheckCurEvent(DiscountEventType.ShopGemDiscount, EFObjectID.ID_None, out dataResult))
		{
			dzType = 2;
			dzCount = (int)dataResult.discountValue;
		}
		else
		{
			dzType = 0;
		}
		if (dzType == 0)
		{
			dzPayRoot.SetActive(value: false);
		}
		else
		{
			dzPayRoot.SetActive(value: true);
			int num = 0;
			if (dzType == 1)
			{
				// For dzType 1, dzCount is the discounted price itself. The badge shows it in
				// tenths of the list price: with cost 200 and dzCount 160, 160*10/200 gives "8",
				// and the new price is 160.
				dzTextInfo.text = string.Format(COCLocalization.L.IN_DZ, (dzCount * 10f / data.DiamondCost).ToString("0.#"));
				num = dzCount;
			}
			else if (dzType == 2)
			{
				dzTextInfo.text = string.Format(COCLocalization.L.IN_DZ, (float)dzCount / 10f);
				// For dzType 2, dzCount is a percentage of the list price. With cost 200 and
				// dzCount 80, the badge shows 8 and the new price is round(200*80/100) = 160.
				num = (int)Mathf.Round((float)(data.DiamondCost * dzCount) / 100f);
			}
			// Shows the list price, an arrow, then the discounted price wrapped in NGUI colour
			// tags so it renders green.
			m_OutgoResourceCount.text = data.DiamondCost.ToString() + "➨[00FF00]" + num + "[-]";
		}
		// CheckResource receives the list DiamondCost, not the discounted num.
		CheckResource(Resource.RESOURCE_Diamond, data.DiamondCost);
	}

	/// <summary>
	/// Same layout as the gift card, but the cost resource is RESOUECE_Red. Discount events are
	/// matched on the exchange's mShopId rather than the item id.
	/// </summary>
	public override void Init(ShopItemDatabase.ItemExchange data, bool isAvailable)
	{
		_Init(data, isAvailable && _InitCooldown(data.Id));
		m_Icon.spriteName = data.mIcon;
		m_Icon.MakePixelPerfect();
		m_IncomeResourceIcon.gameObject.SetActive(value: false);
		m_IncomeResourceCount.text = string.Empty;
		m_OutgoResourceIcon.gameObject.SetActive(value: true);
		m_OutgoResourceIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(Resource.RESOUECE_Red);
		m_OutgoResourceIcon.MakePixelPerfect();
		m_OutgoResourceCount.text = data.DiamondCost.ToString();
		m_BtnInfo.SetActive(value: true);
		firstPayRoot.SetActive(value: false);
		valuePayRoot.SetActive(value: false);
		m_ItemName.text = data.Name;
		m_Intro.text = data.Desc;
		lblNumRoot.gameObject.SetActive(value: false);
		if (data.mExchange != null)
		{
			ShopItemPredefinedData.ItemGift itemGiftData = ShopItemDatabase.Data.GetItemGiftData(data.mExchange.m_Id);
			if (itemGiftData != null && itemGiftData.num > 1)
			{
				lblNumRoot.gameObject.SetActive(value: true);
				lblNumRoot.text = "x" + itemGiftData.num;
			}
		}
		// Names the GameObject after the item id, which makes the card findable by id in the
		// hierarchy.
		base.gameObject.name = data.Id.ToString();
		DiscntEventData dataResult;
		if (XCPlayerManager.instance.CheckCurEvent(DiscountEventType.ShopRedDiscount, data.mExchange.mShopId, out dataResult))
		{
			dzType = 1;
			dzCount = (int)dataResult.discountValue;
		}
		else if (XCPlayerManager.instance.CheckCurEvent(DiscountEventType.ShopRedDiscount, EFObjectID.ID_None, out dataResult))
		{
			dzType = 2;
			dzCount = (int)dataResult.discountValue;
		}
		else
		{
			dzType = 0;
		}
		if (dzType == 0)
		{
			dzPayRoot.SetActive(value: false);
		}
		else
		{
			dzPayRoot.SetActive(value: true);
			int num = 0;
			if (dzType == 1)
			{
				dzTextInfo.text = string.Format(COCLocalization.L.IN_DZ, (dzCount * 10f / data.DiamondCost).ToString("0.#"));
				num = dzCount;
			}
			else if (dzType == 2)
			{
				dzTextInfo.text = string.Format(COCLocalization.L.IN_DZ, (float)dzCount / 10f);
				num = (int)Mathf.Round((float)(data.DiamondCost * dzCount) / 100f);
			}
			m_OutgoResourceCount.text = data.DiamondCost.ToString() + "➨[00FF00]" + num + "[-]";
		}
		CheckResource(Resource.RESOUECE_Red, data.DiamondCost);
	}

	/// <summary>
	/// Same layout as the exchange card, but priced in medals. It uses a fixed sprite name for the
	/// cost icon and the ShopMedalDiscount event type.
	/// </summary>
	public override void Init(ShopItemDatabase.ItemExchangeMedal data, bool isAvailable)
	{
		_Init(data, isAvailable && _InitCooldown(data.Id));
		m_Icon.spriteName = data.mIcon;
		m_Icon.MakePixelPerfect();
		m_IncomeResourceIcon.gameObject.SetActive(value: false);
		m_IncomeResourceCount.text = string.Empty;
		m_OutgoResourceIcon.gameObject.SetActive(value: true);
		m_OutgoResourceIcon.spriteName = "V2-IconMedal1";
		m_OutgoResourceIcon.MakePixelPerfect();
		m_OutgoResourceCount.text = data.DiamondCost.ToString();
		m_BtnInfo.SetActive(value: true);
		firstPayRoot.SetActive(value: false);
		valuePayRoot.SetActive(value: false);
		m_ItemName.text = data.Name;
		m_Intro.text = data.Desc;
		lblNumRoot.gameObject.SetActive(value: false);
		if (data.mExchangeMedal != null)
		{
			ShopItemPredefinedData.ItemGift itemGiftData = ShopItemDatabase.Data.GetItemGiftData(data.mExchangeMedal.m_Id);
			if (itemGiftData != null && itemGiftData.num > 1)
			{
				lblNumRoot.gameObject.SetActive(value: true);
				lblNumRoot.text = "x" + itemGiftData.num;
			}
		}
		DiscntEventData dataResult;
		if (XCPlayerManager.instance.CheckCurEvent(DiscountEventType.ShopMedalDiscount, data.mExchangeMedal.mShopId, out dataResult))
		{
			dzType = 1;
			dzCount = (int)dataResult.discountValue;
		}
		else if (XCPlayerManager.instance.CheckCurEvent(DiscountEventType.ShopMedalDiscount, EFObjectID.ID_None, out dataResult))
		{
			dzType = 2;
			dzCount = (int)dataResult.discountValue;
		}
		else
		{
			dzType = 0;
		}
		if (dzType == 0)
		{
			dzPayRoot.SetActive(value: false);
		}
		else
		{
			dzPayRoot.SetActive(value: true);
			int num = 0;
			if (dzType == 1)
			{
				dzTextInfo.text = string.Format(COCLocalization.L.IN_DZ, (dzCount * 10f / data.DiamondCost).ToString("0.#"));
				num = dzCount;
			}
			else if (dzType == 2)
			{
				dzTextInfo.text = string.Format(COCLocalization.L.IN_DZ, (float)dzCount / 10f);
				num = (int)Mathf.Round((float)(data.DiamondCost * dzCount) / 100f);
			}
			m_OutgoResourceCount.text = data.DiamondCost.ToString() + "➨[00FF00]" + num + "[-]";
		}
		CheckResource(Resource.RESOUECE_Medal, data.DiamondCost);
	}

	/// <summary>
	/// Runs only while a cooldown is pending, since Init leaves the component disabled otherwise.
	/// It refreshes the label at most once every 60 seconds of Time.time.
	/// </summary>
	private void Update()
	{
		if (Time.time - mLastUpdateTime >= 60f && mItemData != null)
		{
			mLastUpdateTime = Time.time;
			int serverTimeStamp = (int)EFGlobal.ServerTimeStamp;
			// The remaining time is coolDownTime minus the elapsed time since lastBuyTime. With
			// coolDownTime 3600, lastBuyTime 1000 and server time 4000, it shows 600.
			m_TimeLabel.text = EFUtility.ConvertToString(mItemData.coolDownTime - serverTimeStamp + mItemData.lastBuyTime);
		}
	}

	/// <summary>
	/// Shared cooldown setup for gift, exchange and medal cards. It returns whether the item can be
	/// bought now, meaning a record exists and the cooldown has elapsed. It also stores mItemData
	/// for Update.
	/// </summary>
	private bool _InitCooldown(EFObjectID id)
	{
		base.enabled = false;
		int serverTimeStamp = (int)EFGlobal.ServerTimeStamp;
		mItemData = XCPlayerManager.instance.GetItemData(id);
		bool flag = mItemData != null && serverTimeStamp - mItemData.lastBuyTime > mItemData.coolDownTime;
		// The cooldown label is shown only for a positive coolDownTime. The card is enabled for
		// ticking only when that cooldown has not yet elapsed.
		if (mItemData != null && mItemData.coolDownTime > 0)
		{
			m_CooldownText.SetActive(value: true);
			m_TimeLabel.gameObject.SetActive(value: true);
			m_TimeLabel.text = EFUtility.ConvertToString(mItemData.coolDownTime);
			if (!flag)
			{
				base.enabled = true;
				mLastUpdateTime = -600f;
			}
		}
		else
		{
			m_CooldownText.SetActive(value: false);
			m_TimeLabel.gameObject.SetActive(value: false);
		}
		return flag;
	}
}
