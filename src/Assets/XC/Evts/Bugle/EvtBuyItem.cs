/*
 * Buys one unit of the shop item shop_code through shop.buyItem; the request fields are added in
 * the constructor, so encode only calls the base. decode hides the processing mask and shows a tip
 * for failure codes. On success it stamps the item's last buy time and applies any event score or
 * medal total found in the reply. Data parses the reply into ShopData once, getBuglesByType reads
 * counts from the local shop database, and reinitGem applies a returned gem total.
 */
using System;
using COCLocalization;
using UnityEngine;

public class EvtBuyItem : WWWMessage
{
	private const string api_name = "shop.buyItem";
    public int shop_code;
    private ShopData mData;

	public EvtBuyItem(int shopCode)
    {
        shop_code = shopCode;

		AddData("api_name", api_name);
		AddData("shop_code", shop_code);
        AddData("num", 1);
	}

	public class ShopData
	{
		public int code = 0;
		public int error = 0;
		public int gem = 0;
        public int oil = 0;
		public int gold = 0;
		public ShopData()
		{
		}
	}

	public override void encode()
	{
		base.encode();
	}

	public override void decode()
	{
        ProcessingMask.Hide();
        int code = Convert.ToInt32(RecvData["code"]);
        // Codes -66 and -5 get their own tips, and every other nonzero code shows the bag-full
        // tip. In all failure cases the success steps are skipped.
        if (code != 0)
        {
            if (code == -66)
            {
                EFGlobal.instance.popupTips.PushTip(L.CW_ReachCityError66);
            }
            else if (code == -5)
            {
                EFGlobal.instance.popupTips.PushTip(L.MSG_InputNotEnough);
            }
            else
            {
                EFGlobal.instance.popupTips.PushTip(L.ITEM_BagFullHint);
            }
            return;
        }
        
        // shop_code is also used as the item id; a null GetItemData result would throw on the next
        // line.
        EFObjectID id = (EFObjectID)shop_code;
        EFItem info = XCPlayerManager.instance.GetItemData(id);
        info.lastBuyTime = (int)EFGlobal.ServerTimeStamp;
        // A success tip is pushed once for each optional key, so a reply with both event_score and
        // medal shows it twice, and a reply with neither shows none.
        if (RecvData.ContainsKey("event_score"))
        {
            EmpireTaskExtraData.Instance.EventScore = Convert.ToInt32(RecvData["event_score"]);
            EFGlobal.instance.popupTips.PushTip(L.WM_BuySuccess, Color.green);
        }
        
        if (RecvData.ContainsKey("medal"))
        {
            XCPlayerManager.instance.Player.TotleMedalNum = Convert.ToInt32(RecvData["medal"]);
            EFGlobal.instance.popupTips.PushTip(L.WM_BuySuccess, Color.green);
        }
	}
	
	public ShopData Data
	{
		get
		{
			if(mData == null)
			{
                mData = ItemReflector.getCustomObjectFromJsonData<ShopData>(RecvData);
			}
			return mData;
		}
	}

	public int getBuglesByType(EFBugleID id)
	{
        // Reads the static ShopItemDatabase rather than the reply and returns the first bugle
        // count that matches both this item and id, or 0 when there is none.
        EFObjectID items_id = (EFObjectID)shop_code;
		ShopItemPredefinedData items = ShopItemDatabase.Data;
		foreach(ShopItemPredefinedData.BugleGift bGift in items.m_Bugles)
		{
			if(items_id == bGift.m_id)
			{
				foreach(ShopItemPredefinedData.BugleRef bRef in bGift.m_bugleRefs)
				{
					if(id == bRef.m_id) 
					{
						return bRef.m_number;
					}
				}
			}
		}
		return 0;
	}

    /// <summary>
    /// The gem total changes only when the reply has a gem key, and decode does not call this
    /// method.
    /// </summary>
    public void reinitGem()
    {
        int gem = 0;
        PlayerData PD = null;
        if (RecvData.ContainsKey("gem"))
        {
            PD = XCPlayerManager.instance.Player;
            gem = Convert.ToInt32(RecvData["gem"]);
            PD.InitGem(gem);
        }
    }
}
