/*
 * Requests "shop.getItems" and copies each returned item's last buy time onto the local shop item
 * data. Shop codes with no local item are skipped.
 */
using System;
using System.Collections;
using CustomPlugins;

public class EvtGetAllItems : WWWMessage
{
    string api_name = "shop.getItems";

    public EvtGetAllItems() : base()
    {}

    public void setData()
    {
        AddData( "api_name", api_name );
    }

    public void getData()
    {
        ItemPredefinedData itemPD = XCPlayerManager.instance.items;
        // Init runs before "ret" is checked, so a failed reply still leaves the item data
        // reinitialised, with no buy times applied.
        itemPD.Init();
        if ( (Boolean)RecvData["ret"] )
        {
            ArrayList array = RecvData["items"] as ArrayList;
            for ( int i = 0; i < array.Count; i++ )
            {
                Hashtable table = array[i] as Hashtable;
                int id = Convert.ToInt32( table["shop_code"] );
                EFItem buyableItem = itemPD.GetItemData((EFObjectID)id);

                if (buyableItem != null)
                {
                    buyableItem.lastBuyTime = GetInteger(table["last_buy_time"]);
                }
            }
        }
    }
}
