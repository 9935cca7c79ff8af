/*
 * Keeps one shared BagItemData in a static field and persists it as JSON in PlayerPrefs under a
 * single key. loadData fills the field only while it is null, and checkProfile follows it with
 * saveData when nothing was stored, so an empty bag gets written. Clear drops the cached copy, so
 * the next loadData rereads PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using CustomPlugins;
using ValvaTix;

// 物品相关数据的组件类。
[AutoRecycle]
public class ItemDataTester {
	
	const string BAG_ITEM_NAME = "BagItem";
	
	static BagItemData sBagItemData = null;
	
	public static void checkProfile()
	{
		loadData();

		if (null == sBagItemData)
		{
			Debug.Log("===>Save default data.");
			saveData();
		}
    }
	
	public static BagItemData debugBagItemData()
	{
		return sBagItemData;
	}
	
	public static void loadData()
	{
		string strBagItem = null;
		Hashtable hData   = null;

        // An already cached bag, including unsaved edits, is kept instead of being replaced by the
        // stored JSON.
        if (null != sBagItemData)
        {
            return;
        }
		
		if (PlayerPrefs.HasKey(BAG_ITEM_NAME))
		{
			strBagItem = PlayerPrefs.GetString(BAG_ITEM_NAME);
            Debug.Log("saveData==>"+strBagItem);

			hData = Json.Decode(strBagItem) as Hashtable;

			sBagItemData = new BagItemData ();
            sBagItemData.deserializeBagItems(hData);
            // Capacity has a floor of 12: a stored 8 is raised to 12, and a stored 15 stays as it
            // is.
            if (sBagItemData.capacity < 12)
            {
                sBagItemData.capacity = 12;
            }
        }
    }

    public static void saveData()
    {
        string strBagItem   = null;
        Hashtable hData     = null;

        if (null == sBagItemData)
        {
            sBagItemData = new BagItemData();
        }

        hData = ItemReflector.getJsonDataFromObject(sBagItemData);
        strBagItem = Json.Encode(hData);
        Debug.Log("saveData==>" + strBagItem);
        PlayerPrefs.SetString(BAG_ITEM_NAME, strBagItem);
    }	
	
	public static void Clear()
	{
		sBagItemData = null;
	}
}
