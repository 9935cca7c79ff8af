/*
 * Holds the bag's capacity, its item list and a hero list whose equipment lists are cleared
 * together with the bag. deserializeBagItems replaces the whole item list with what
 * XCItemDataManager builds from a Hashtable. Items are found and removed by item_guid through
 * linear scans of that list. The constructor seeds two heroes, so the hero list is not empty after
 * construction.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ValvaTix;

public class BagItemData
{
    public WorseInt capacity = 0;
    public List<ValvaTix.Item> items;
    public List<HeroData> heros;

    public BagItemData()
    {
        items = new List<ValvaTix.Item>();
        heros = new List<HeroData>();

        addHerosWithDebug();
    }

    /// <summary>
    /// Heroes stay in the list; only their equipment lists and the bag's items are emptied.
    /// </summary>
    public void Clear()
    {
        items.Clear();

        foreach (HeroData hd in heros)
        {
            hd.equipment_list.Clear();
        }
    }

    public ValvaTix.Item getItemByGuid(string item_guid)
    {
        foreach(ValvaTix.Item it in items)
        {
            // Returns the first item whose guid matches, or null when none does.
            if (item_guid == it.item_guid)
            {
                return it;
            }
        }
        return null;
    }
    
    public void addHerosWithDebug()
    {
        HeroData hData = null;
        //Heros
        hData = new HeroData();
        hData.objectID = 1000;
        heros.Add(hData);

        hData = new HeroData();
        hData.objectID = 2000;
        heros.Add(hData);
    }

    public void deserializeBagItems(Hashtable hs)
    {
        ArrayList data = null;
        
        // capacity keeps its previous value when the key is absent.
        if( hs.ContainsKey("capacity") )
        {
            capacity = Convert.ToInt32(hs["capacity"]);
        }
        
        data = hs["items"] as ArrayList;
        // The old item list is dropped rather than merged, so references held to it no longer
        // track the bag.
        items = XCItemDataManager.Instance.deserializeItems(data);
    }

    public void removeItem(ValvaTix.Item itRef)
    {
        // A null itRef throws NullReferenceException here.
        removeItem(itRef.item_guid);
    }

    public void removeItem(string item_guid)
    {
        foreach (ValvaTix.Item it in items)
        {
            if (item_guid == it.item_guid)
            {
                // Breaking right after Remove is required, because continuing a foreach over a
                // modified List throws InvalidOperationException. As a result, only the first item
                // with that guid is removed.
                items.Remove(it);
                break;
            }
        }
    }
}
