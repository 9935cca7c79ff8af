/*
 * Builds the server request that uses one gift item and reads its reply. encode adds the
 * "item.useItem" api name, and setGuid adds the target type, the target id and the item guid.
 * After the reply is decoded, Code, GainItems and ReinitGifts read the received table. ReinitGifts
 * removes the used item from the local item store, advances the box-open task when the item is a
 * gift, and then stores each gained item.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using ValvaTix;
/// <summary>
/// Item 使用礼包 道具信息
/// </summary>
public class EvtInvUseGift : WWWMessage
{
	private const string api_name = "item.useItem";
	private List<Item> mGainItems;
	
	/// <summary>
	/// 获取目标对象的类型
	/// 英雄,建筑,礼包,资源
	/// </summary>
	public enum ToWhat
	{
		None = 0,
		Hero = 1,
		Building = 2,
		Gift = 3,
		Resource = 4,
	}
	
	public override void encode()
	{
		base.encode ();
		AddData("api_name",api_name);
	}
	
	public override void decode ()
	{
		base.decode ();
	}
	
	#region 
	
	/// <summary>
	/// Gets the data dictionary
	/// </summary>
	/// <value>The data.</value>
	public Hashtable Data
	{
		get
		{
			return RecvData;
		}
	}
	
	/// <summary>
	/// Gets the code
	/// </summary>
	/// <value>The code.</value>
	public int Code
	{
		get
		{
			// A reply without a "code" key reads as 0, which callers treat as success.
			if (!RecvData.ContainsKey ("code"))
				return 0;
			return Convert.ToInt32(RecvData["code"]);
		}
	}

	public void setGuid(string item_guid)
	{
		// Type 3 equals ToWhat.Gift, and the target id is always 1.
		AddData("type", 3);
		AddData("target_id", 1);
		AddData("item_guid", item_guid);
	}

    public List<Item> GainItems
    {
        get
        {
            // The list is deserialized on first read and cached, so later reads return the same
            // list.
            if (mGainItems == null)
                mGainItems = XCItemDataManager.Instance.deserializeItems(RecvData["gain_items"]);
            return mGainItems;
        }
    }
	
	#endregion
	
	/// <summary>
	/// 替换礼包数据.
	/// </summary>
	public void ReinitGifts ()
	{
        Item itOld = null;
        Hashtable gainItem = null;
        List<Item> gainItems = null;

        if (RecvData.ContainsKey("item"))
        {
            gainItem = RecvData["item"] as Hashtable;
            itOld = ItemReflector.getCustomObjectFromJsonData<Item>(gainItem);
            XCItemDataManager.Instance.removeItemWithCheck(itOld);

            if (itOld.ItCf is GiftConfig)
                EmpireTaskExtraData.UpdateTask((int)ETaskTarget.BoxOpen, 1);
        }

        // This reads RecvData, so it only works after the response has been decoded.
        gainItems = GainItems;
        foreach (var itNew in gainItems)
        {
            XCItemDataManager.Instance.setRecvItem(itNew);
        }
	}

	public void reinitGem()
	{
	}
	
}
