/*
 * Inventory request messages, each a WWWMessage subclass whose encode adds its server API name
 * with AddData. Setter methods add the request parameters, such as item guids, an item code or a
 * target id. After the response arrives, accessor properties read fields of RecvData, for example
 * code, item, use_items or gem, and parse them again on every read. EvtInvMoveEquipItem and
 * EvtInvMoveItems show ProcessingMask while encoding and hide it in decode, so the mask stays up
 * until a response is decoded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;

using UnityEngine;

using ValvaTix;
using COCLocalization;


public class EvtInvBuyBag : WWWMessage
{
    private const string api_name = "item.buyBag";
        
    public override void encode() 
    { 
        base.encode();     
        AddData("api_name", api_name);      
    }

    public override void decode() 
    {        
        base.decode();
    }

	public Hashtable Data
	{
		get
		{
            return base.RecvData;
		}
	}

    /// <summary>
    /// Reads gem and capacity from the purchase response and passes the gem value to
    /// player.InitGem. It shows a top-limit tip once capacity reaches ItemAssets.maxCapacity, then
    /// refreshes the bag capacity display if that UI instance exists.
    /// </summary>
    public void reinitGem()
    {
        int maxCapacity = 0;
        PlayerData player = XCPlayerManager.instance.Player;

        int costGem = 0;
        int capacity = 0;

        // A missing key yields null, which Convert.ToInt32 turns into 0 instead of throwing.
        costGem = Convert.ToInt32(RecvData["gem"]);
        capacity = Convert.ToInt32(RecvData["capacity"]);

        player.InitGem(costGem);

        maxCapacity = ItemAssets.Instance.maxCapacity;
        // The comparison is >=, so 200 out of a maxCapacity of 200 already shows the tip; the
        // capacity refresh below runs either way.
        if (capacity >= maxCapacity)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_TopLimit);
        }

        // 更新道具总容量
        if (null != UIHerosAndBags.sInstance)
        {
            // Reached only when UIHerosAndBags.sInstance is non-null, so this method still works
            // when that UI has no instance.
            UIHerosAndBags.sInstance.refreshBagCapacity(capacity);
        }
    }
}

/// <summary>
/// Carries only the API name; the response is exposed unparsed through Data.
/// </summary>
public class EvtInvClearItems : WWWMessage
{
    private const string api_name = "item.clearItems";

    public override void encode()
    {
        base.encode();
        AddData("api_name", api_name);    
    }

    public override void decode()
    {
        base.decode();
    }

    public Hashtable Data
    {
        get
        {
            return base.RecvData;
        }
    }
}

public class EvtInvCompoundItem : WWWMessage
{
    private const string api_name = "item.compoundItemV4";

    /// <summary>
    /// Holds the list that UsedItems produced most recently; every read of UsedItems replaces it.
    /// </summary>
    List<Item> useItems;

    /// <summary>
    /// Overwritten each time IsError is read and stays 0 until then.
    /// </summary>
    public int errorCode;

    public override void encode()
    {
        base.encode();
        AddData("api_name", api_name);
    }

    public override void decode()
    {
        base.decode();
    }

    public Hashtable Data
    {
        get
        {
            return base.RecvData;
        }
    }

    /// <summary>
    /// Sends the target guid, the guids of the given items in list order, and the iron amount; an
    /// empty list sends an empty item_list.
    /// </summary>
    public void setEnhanceGuid(string item_guid, List<Item> items, int useIron)
    {
        AddData("item_guid", item_guid);

        ArrayList retVals = new ArrayList();
        foreach (Item it in items)
        {
            retVals.Add(it.item_guid);
        }

        AddData("item_list", retVals);
        AddData("iron", useIron);
    }

    /// <summary>
    /// Returns the raw int code rather than a bool, 0 when the key is absent, and also stores it in
    /// errorCode.
    /// </summary>
    public int IsError
    {
        get
        {
            errorCode = Convert.ToInt32(RecvData["code"]);
            return errorCode;
        }
    }

    public Item CompoundItem
    {
        get
        {
            // A missing or non-Hashtable item value becomes null through the as cast before
            // deserializeCustomItem receives it.
            Item item = XCItemDataManager.Instance.deserializeCustomItem(RecvData["item"] as Hashtable);
            return item;
        }
    }

    public List<Item> UsedItems
    {
        get
        {
            useItems = XCItemDataManager.Instance.deserializeItems(RecvData["use"]);
            return useItems;
        }
    }

    public void reinitGem()
    {
    }

}

/// <summary>
/// Unlike the other messages here, encode and decode do not call the base methods; encode adds only
/// the api_name.
/// </summary>
public class EvtInvDecomposedItems : WWWMessage
{
    /// <summary>
    /// Number of items given to setDecomposedItems; it stays 0 until that method is called.
    /// </summary>
    public WorseInt mDecomposedItemCount = 0;

    public override void encode()
    {
        AddData("api_name", "item.decomposeItemsV2");
    }

    public override void decode()
    {
    }

    /// <summary>
    /// Sends every item's guid under item_guids and records the count, so 3 items give
    /// mDecomposedItemCount 3.
    /// </summary>
    public void setDecomposedItems(List<Item> items)
    {
        ArrayList retVals = new ArrayList();
        foreach (Item it in items)
        {
            retVals.Add(it.item_guid);
        }
        AddData("item_guids", retVals);

        mDecomposedItemCount = items.Count;
    }

    /// <summary>
    /// True for any nonzero code; a missing code reads as 0 and therefore counts as success.
    /// </summary>
    public bool IsError
    {
        get
        {
            int errCode;
            errCode = Convert.ToInt32(RecvData["code"]);
            if (errCode != 0)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Shape of one item_codes entry in the response: an item code and its num.
    /// </summary>
    public class CodeInfo
    {
        public string item_code;
        public int num;
    }

    public List<CodeInfo> Codes
    {
        get
        {
            List<CodeInfo> retVals = null;
            // A missing or non-ArrayList item_codes value reaches deserializeCodeInfos as null
            // through the as cast.
            retVals = deserializeCodeInfos(RecvData["item_codes"] as ArrayList);
            return retVals;
        }
    }

    public List<Item> UsedItems
    {
        get
        {
            List<Item> retVals = null;
            retVals = XCItemDataManager.Instance.deserializeItems(RecvData["use_items"]);
            return retVals;
        }
    }

    private List<CodeInfo> deserializeCodeInfos(ArrayList srcArr)
    {
        List<CodeInfo> tmpArr = ItemReflector.getCustomGenericObjectFromArray<List<CodeInfo>>(srcArr);
        return tmpArr;
    }
}

public class EvtInvDropItems : WWWMessage
{
    private const string api_name = "item.dropItems";
        
    public override void encode() 
    { 
        base.encode();     
        AddData("api_name", api_name);      
    }

    public override void decode()
    {
        base.decode();
    }

    /// <summary>
    /// num is fixed at 1, so each message covers a single unit of item_code.
    /// </summary>
    public void setItemCode(string item_code)
    {
        AddData("item_code", item_code);
        AddData("num", 1);
    }

	public Hashtable Data
	{
		get
		{
            return base.RecvData;
		}
	}


}

public class EvtInvEnhanceItem : WWWMessage
{
    private const string api_name = "item.enhanceItemV2";
        
    public override void encode() 
    { 
        base.encode();     
        AddData("api_name", api_name);      
    }

    public override void decode()
    {     
        base.decode();
    }

	public Hashtable Data
	{
		get
		{
            return base.RecvData;
		}
	}

    /// <summary>
    /// Appends each selected ref's item guid, in selection order, to the list that RequireArrayList
    /// returns for item_guids.
    /// </summary>
    public void setEnhanceGuid(List<UIItemRef> mSelectRefs)
    {
        var itemGuids = RequireArrayList("item_guids");
        foreach (UIItemRef it in mSelectRefs)
        {
            AddData(itemGuids, it.itRef.item_guid);
        }
    }

    public List<Item> UseItems 
    {
        get
        {
            // Deserialized again on every access; a non-ArrayList value reaches deserializeItems
            // as null.
            List<Item> retItem = XCItemDataManager.Instance.deserializeItems(RecvData["use_items"] as ArrayList);
            return retItem;
        }
    }
    public List<Item> EnhanceItems
    {
        get
        {
            List<Item> retItem = XCItemDataManager.Instance.deserializeItems(RecvData["items"] as ArrayList);
            return retItem;
        }
    }

    /// <summary>
    /// True for any nonzero code; a missing code reads as 0.
    /// </summary>
    public bool IsError
    {
        get
        {
            int errCode;
            errCode = Convert.ToInt32(RecvData["code"]);
            if (errCode != 0)
            {
                return true;
            }
            return false;
        }
    }
}

public class EvtInvGetItems : WWWMessage
{
    private const string api_name = "item.getItems";
        
    public override void encode() 
    { 
        base.encode();     
        AddData("api_name", api_name);
        // playerUID is read at encode time, so it must be assigned before encode is called.
        AddData("uid", playerUID);
    }

    public Hashtable Data
    {
        get
        {
            return base.RecvData;
        }
    }

    public string playerUID;
}


public class EvtInvMoveEquipItem : WWWMessage
{
    private const string api_name = "item.moveEquipItem";

	public override void encode() 
    { 
        base.encode();
		AddData ("api_name", api_name);
        // The mask shown here is hidden again in decode.
        ProcessingMask.Show(null);
	}

	public override void decode()
    {
		base.decode();
        ProcessingMask.Hide();

        // Any nonzero code triggers MessageNeedReset with the WM_SSOERROR text; a code of 0 needs
        // no further handling here.
        int errCode = Convert.ToInt32(RecvData["code"]);
        if (errCode != 0)
        {
            EFGlobal.instance.MessageNeedReset(COCLocalization.L.WM_SSOERROR);   
        }
	}


	public void setTargetAndItems(int target, List<Item> items)
    {
        // Converts the items into an ArrayList by reflecting over the Item type, then sends that
        // list along with the target id.
        ArrayList returnVals = ItemReflector.getArrayFromGenericObject(items, typeof(Item));

		AddData("target_id", target);
        AddData("items", returnVals);
	}

	public Hashtable Data
	{
		get
		{
            return base.RecvData;
		}
	}
}

public class EvtInvMoveItems : WWWMessage
{
	public override void encode()
    {
        AddData("api_name", "item.moveItems");
        ProcessingMask.Show(null);
	}

	public override void decode()
    {
        ProcessingMask.Hide();
	}

    /// <summary>
    /// Builds the items array, resets each item's OpType to None and shows the mask again; an empty
    /// list still sends an empty items array.
    /// </summary>
    public void setMovedItems(List<Item> items)
    {
		ArrayList returnVals = ItemReflector.getArrayFromGenericObject(items, typeof(Item));

        AddData("items", returnVals);
		foreach(Item it in items)
		{
			it.OpType =  Item.CType.None;
		}
		ProcessingMask.Show(null);
    }
}
