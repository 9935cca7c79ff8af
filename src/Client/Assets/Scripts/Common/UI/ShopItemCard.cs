/*
 * Holds the state and behaviour that all shop cards share: the item record, whether it can be
 * bought, and an optional discount pair. A subclass Init overload fills the labels and calls _Init
 * to store the record and set the enabled state. It may then set dzType and dzCount before
 * CheckResource colours the price. A tap does one of three things: it flips the card back from its
 * info side, explains why a disabled item can't be bought, or starts the purchase with the
 * discount and closes the shop when that succeeds.
 */
using UnityEngine;



public abstract class ShopItemCard : MonoBehaviour
{
	public static readonly Color sNormalResourceColor = Color.white;
	public static readonly Color sNormalStrokeColor = new Color(0.36f, 0.21f, 0.07f, 0.99f);
	public static readonly Color sUnavailableResourceColor = Color.red;

	public UILabel m_ItemName;
	public UILabel m_TimeLabel;
	public UILabelEx m_OutgoResourceCount;
	public UISprite m_OutgoResourceIcon;
		
	public GameObject m_BtnInfo;
	public UILabel m_Intro;

	protected ShopItemDatabase.ItemBase mData;
	/// <summary>
	/// Discount mode read by CheckResource and passed to OnPurchase. With 1, dzCount is the final
	/// price; with 2, dzCount is a percentage of the price; any other value leaves the price
	/// unchanged.
	/// </summary>
	protected int dzType;
	protected int dzCount;
	protected bool mEnabled = true;

	/// <summary>
	/// Colours the price label red when the player holds less of res than the discounted price.
	/// Example: count 250 with dzType 2 and dzCount 80 becomes round(250 * 80 / 100) = 200. A
	/// resource not listed in the switch leaves result false, so it shows as unaffordable.
	/// </summary>
	protected void CheckResource(Resource res, int count)
	{
		var player = XCPlayerManager.instance.Player;

		var result = false;
		if (dzType == 1)
		{
			count = dzCount;
		}
		else if (dzType == 2)
		{
			count = (int)Mathf.Round(count * dzCount / 100f);
		}
		switch (res)
		{
		case Resource.RESOURCE_Diamond:
			result = count <= player.GetGem();
			break;
		case Resource.RESOURCE_Food:
			result = count <= player.GetFood();
			break;
		case Resource.RESOURCE_Gold:
			result = count <= player.GetGold();
			break;
		case Resource.RESOUECE_Red:
			result = count <= EmpireTaskExtraData.Instance.EventScore;
			break;
		case Resource.RESOUECE_Medal:
			result = count <= player.TotleMedalNum;
			break;
		}

		if (result)
		{
			CocUIUtility.SetLabelColor(m_OutgoResourceCount, sNormalResourceColor, sNormalStrokeColor);
		}
		else
		{
			CocUIUtility.SetLabelColor(m_OutgoResourceCount, sUnavailableResourceColor);
		}
	}

	protected void _Init(ShopItemDatabase.ItemBase data, bool isAvailable)
	{
		GetComponent<ShopItemCardAnimation>().Reset();
		mData = data;
		mEnabled = isAvailable;
		if (mEnabled)
		{
			Enable();
		}
		else
		{
			Disable();
		}
        // Every init resets dzCount to 100. Subclasses that apply a discount set dzType and
        // dzCount after this call so the reset doesn't overwrite them.
        dzCount = 100;
	}

	public virtual void Init(ShopItemDatabase.ItemTreasure data, bool isAvailable) {}
	public virtual void Init(ShopItemDatabase.ItemBuilding data, bool isAvailable) {}
	public virtual void Init(ShopItemDatabase.ItemShield data, bool isAvailable) {}
	public virtual void Init(ShopItemDatabase.ItemShopGift data, bool isAvailable) {}
	public virtual void Init(ShopItemDatabase.ItemExchange data, bool isAvailable) {}
    public virtual void Init(ShopItemDatabase.ItemExchangeMedal data, bool isAvailable) { }

	//button event handler
	protected void OnClick()
	{
		// The name label is inactive while the card shows its info side, so here the tap only
		// flips the card back.
		if (!m_ItemName.gameObject.activeInHierarchy)
		{
			GetComponent<ShopItemCardAnimation>().PlayAnimation(false);
			return;
		}

		if (!mEnabled)
		{
			if (mData is ShopItemDatabase.ItemBuilding)
			{
				var bld = mData as ShopItemDatabase.ItemBuilding;
				var preData = EFUtility.GetTownCenterLevelPreData();
				var data = preData.GetData(bld.Id);
				if (data.isMax)
				{
					EFGlobal.instance.popupTips.PushTipDefault(COCLocalization.L.IST_MAXCOUNT);
				}
				else
				{
				    EFGlobal.instance.popupTips.PushTipDefault(string.Format(COCLocalization.L.IST_LEVELLIMIT, data.requirement));
				}
			}
			else if (mData is ShopItemDatabase.ItemShield || mData is ShopItemDatabase.ItemTreasureCooldown
                || mData is ShopItemDatabase.ItemShopGift)
			{
				var curTime = (int)EFGlobal.ServerTimeStamp;

				var item = XCPlayerManager.instance.GetItemData(mData.Id);
				// A missing item record gives an error tip. Otherwise the tip shows the remaining
				// time, cooldown minus elapsed: bought at 1000 with cooldown 3600 and now 4000
				// leaves 600 seconds.
				if (item == null || (curTime - item.lastBuyTime) <= item.coolDownTime)
				{
					if (item == null)
					{
						EFGlobal.instance.popupTips.PushTipDefault(COCLocalization.L.IRT_DATA_STATUS_ERROR);
					}
					else
					{
						var timeText = EFUtility.ConvertToString(item.coolDownTime - curTime + item.lastBuyTime);

						if (mData is ShopItemDatabase.ItemShield)
						{
							EFGlobal.instance.popupTips.PushTipDefault(string.Format(COCLocalization.L.IST_SHIELDCOOLDOWN, timeText));
						}
						else if (mData is ShopItemDatabase.ItemTreasureCooldown)
						{
							EFGlobal.instance.popupTips.PushTipDefault(string.Format(COCLocalization.L.IST_TREASURECOOLDOWN, timeText));
						}
						else if (mData is ShopItemDatabase.ItemShopGift)
						{
							EFGlobal.instance.popupTips.PushTipDefault(string.Format(COCLocalization.L.IST_PRAYCOOLDOWN, timeText));
						}
					}
				}
			}
		}
		else
		{
			if (mData.OnPurchase(dzType,dzCount))
			{
				ShopUI.instance.OnCloseClick();
			}
		}
	}

	protected void OnInfoClick()
	{
		GetComponent<ShopItemCardAnimation>().PlayAnimation(true);
	}

	public void Disable()
	{
		var uis = GetComponents<UIDisabled2>();
		foreach (var ui in uis)
		{
			ui.Disable();
		}
		mEnabled = false;
	}

	public void Enable()
	{
		var uis = GetComponents<UIDisabled2>();
		foreach (var ui in uis)
		{
			ui.Enable();
		}
		mEnabled = true;
	}

	public EFObjectID GetItemId()
	{
		var bld = mData as ShopItemDatabase.ItemBuilding;
		return bld != null ? bld.Id : EFObjectID.ID_None;
	}
}
