/*
 * Keeps per-item purchase cooldown records in an asset and serves them by object ID through a
 * dictionary that is built on the first lookup.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EFItem {
	public EFObjectID objectID;
	[System.NonSerialized]public int lastBuyTime;
	public int coolDownTime;
	public bool isDirty;
}

public class ItemPredefinedData : ScriptableObject
{
	public EFItem[] itemData;
	[System.NonSerialized]
    private Dictionary<EFObjectID, EFItem> items = null;

    public EFItem GetItemData(EFObjectID id)
    {
       
        // The dictionary is filled from itemData on the first call, and a duplicate objectID there
        // makes Add throw.
        if(items == null)
        {
            items = new Dictionary<EFObjectID, EFItem>();
            foreach (var temporary in itemData)
            {
                items.Add(temporary.objectID, temporary);
            }
        }
		EFItem ret;
		
		// An unknown ID gets a new zeroed record that is cached, so later calls return the same
		// instance.
		if (!items.TryGetValue(id, out ret))
		{
			ret = new EFItem();
			ret.objectID = id;
			ret.lastBuyTime = 0;
			ret.coolDownTime = 0;
			ret.isDirty = false;
			
			items.Add(id, ret);
		}
		
        return ret;
    }

    public void Init()
    {
		foreach (var _item in itemData)
		{
			_item.lastBuyTime = 0;
		}
    }
}
