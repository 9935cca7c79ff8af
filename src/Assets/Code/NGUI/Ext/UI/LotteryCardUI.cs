/*
 * Shows one lottery reward card. setDailyConfig stores a LotteryConfig and fills the gold, oil,
 * red and gem blocks plus an optional item slot, and a click goes to whoever subscribed to
 * evtOnAcceptClick. Selection only changes how gray the background sprites are. getGiftValue and
 * getGiftItem read back what setDailyConfig stored, so they need it to have run first.
 */
using UnityEngine;
using System;

using ValvaTix;

public class LotteryCardUI : MonoBehaviour
{
	public SystemGiftBlockUI giftGold;
	public SystemGiftBlockUI giftOil;
	public SystemGiftBlockUI giftRed;
	public UIItemRef giftItemRef;
	public SystemGiftBlockUI giftGem;
	public UILabel txtItemNumber;

	public Action<LotteryCardUI> evtOnAcceptClick;

	private LotteryConfig mLotteryCfg;
	public UISprite[] sprBack;

	void Awake()
	{
		// Every card starts fully gray, as if unselected, until SetSelect(true) is called.
		SetBackGroundGray(false);
	}

	public void SetSelect(bool isSelect)
	{
		SetBackGroundGray(isSelect);
	}

	public int getGiftValue(EFObjectID id)
	{
		if(id == EFObjectID.GID_GOLD)
			return (int)mLotteryCfg.gold;

		if(id == EFObjectID.GID_FOOD)
			return (int)mLotteryCfg.oil;

		if(id == EFObjectID.GID_RED)
			return (int)mLotteryCfg.red;

		if(id == EFObjectID.GID_DIAMOND)
			return (int)mLotteryCfg.gem;

		// Any other id carries no reward on this card.
		return 0;
	}
	void SetBackGroundGray (bool isSelect)	
	{
		for (int i=0; i<sprBack.Length; i++) 
		{
			if(isSelect){
				// Selected means full color (grayScale 0) and unselected means fully gray
				// (grayScale 1).
				sprBack[i].grayScale = 0f;
			}else{
				sprBack[i].grayScale = 1f;
			}
		}
	}
	public Item getGiftItem()
	{
		return giftItemRef.itRef;
	}

	public void setDailyConfig(LotteryConfig dCfg)
	{
		ItemConfig iCfg = null;
		mLotteryCfg = dCfg;
		setGiftValue(giftGold, EFObjectID.GID_GOLD, (int)mLotteryCfg.gold);
		setGiftValue(giftOil, EFObjectID.GID_FOOD, (int)mLotteryCfg.oil);
		setGiftValue(giftRed, EFObjectID.GID_RED, (int)mLotteryCfg.red);
		
		iCfg = ItemAssets.Instance.getItemConfig(mLotteryCfg.item_code);
		if(iCfg != null)
		{
			giftItemRef.gameObject.SetActive(true);
			giftItemRef.itRef = new Item();
			giftItemRef.itRef.item_guid = iCfg.item_code;
			giftItemRef.itRef.item_code = iCfg.item_code;
			giftItemRef.refresh(false);
			// The count reads "x 3" for an item_num of 3. When no item config matches, the slot is
			// hidden and this label is left unchanged.
			txtItemNumber.text = "x "+mLotteryCfg.item_num;
		}
		else
			giftItemRef.gameObject.SetActive(false);
		setGiftValue(giftGem, EFObjectID.GID_DIAMOND, (int)mLotteryCfg.gem);
	}

	private void setGiftValue(SystemGiftBlockUI uiRef, EFObjectID id, int val)
	{
		// Amounts below 1 hide the block. For example, gold 0 hides giftGold and gold 500 shows
		// it.
		bool isShow = (1 <= val);
		uiRef.gameObject.SetActive(isShow);
		
		if(isShow)
		{
			uiRef.Init(id, val, EConfig.QType.white);
		}
	}

	void OnAcceptClick()
	{
		// Does nothing when no listener is attached.
		if(evtOnAcceptClick != null)
			evtOnAcceptClick(this);
	}
}
