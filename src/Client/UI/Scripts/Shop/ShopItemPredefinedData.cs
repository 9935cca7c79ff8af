/*
 * Holds shop configuration as a Unity ScriptableObject asset. It keeps id lists for shop catalogs
 * and serializable tables for exchanges, treasures, shields, bugle packs, gifts and empire-shop
 * items. Each lookup method scans one table in order and returns the first entry whose id matches,
 * or null when none does. Exchange and ExchangeMedal lookups match on mShopId, while the others
 * match on m_Id. The BugleRef and BugleGift refresh methods copy their enum id's name into the
 * name field.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class ShopItemPredefinedData : ScriptableObject
{
    public EFObjectID[] m_Defenses;
    public EFObjectID[] m_Army;
    public EFObjectID[] m_Resources;
    public EFObjectID[] m_Decorations;
    public ExchangeRate[] m_ExchangeRate;
    public Treasure[] m_Treasure;
    public TreasurePer[] m_TreasurePer;
    public Shield[] m_Shield;
    public EFObjectID[] m_Avatars;
    public EFObjectID[] m_AmbuAvatars;
    public BugleRef[] m_BugleRefs;
    public BugleGift[] m_Bugles;
    public List<ItemGift> m_Gifts;
    public Exchange[] m_Exchange;
    public ExchangeMedal[] m_ExchangeMedal;
    public EmpireShopItem[] m_EmpireShopItem;
    
    /// <summary>
    /// Exchange and ExchangeMedal carry the same fields, and both are looked up by mShopId rather
    /// than m_Id.
    /// </summary>
    [System.Serializable]
    public class Exchange
    {
        public EFObjectID m_Id;
        public EFObjectID mShopId;//对应EFObjectID中的ID
        public CWorseInt mCrystalNum;
        public bool IsOpen;
    }

    [System.Serializable]
    public class ExchangeMedal
    {
        public EFObjectID m_Id;
        public EFObjectID mShopId;//对应EFObjectID中的ID
        public CWorseInt mCrystalNum;
        public bool IsOpen;
    }
    
    [System.Serializable]
    public class EmpireShopItem
    {
        public EFObjectID m_Id;
        public string mItemCode;
        public CWorseInt mItemNum; //获得物品的数量
        public EFPurchaseType mBuyResType; //购买方式，1，2表示购买所需资源为钻石或鲜花，如果是第3种，那么就是未解锁状态
        public CWorseInt mBuyResNum; //购买所需的数量，如果是第3种类型，那么就是该物品的鲜花，用来解锁
        public CWorseInt mUnlockResNum;//购买该物品需要的皇帝殿等级
        public CWorseInt mShopLevel; //所学要求的商店等级
        public bool IsOpen;
    }

    [System.Serializable]
    public class ExchangeRate
    {
        public SiteId platform;//平台
        public float rate;//汇率（对于RMB）	        
    } 

    [System.Serializable]
    public class Treasure
    {
        public EFObjectID m_Id;
        public string m_Out;
        public Resource m_Resource;
        public int m_In;
        public string m_Icon;
        public float m_Org;
        public float m_Now;
        /// <summary>
        /// m_CD is read-only and returns s_CD, so the serialized data sets the cooldown through
        /// s_CD; the getter relies on CWorseInt converting implicitly to int.
        /// </summary>
        public int m_CD {
            get{ return s_CD; }
        }
        public CWorseInt s_CD;
        public bool m_Value;
        public bool m_Hide;
        /// <summary>
        /// Every newly constructed Treasure starts with m_First set to true.
        /// </summary>
        public bool m_First=true;

        public Treasure() {
        }
    }

    [System.Serializable]
    public class TreasurePer
    {
        public EFObjectID m_Id;
        public Resource m_Out;
        public Resource m_In;
        public float m_Per;
        public string m_Icon;
    }

    [System.Serializable]
    public class Shield
    {
        //影响 EFObjectID.ToString()
        public EFObjectID m_Id;
        public int m_Remain;
        public string m_Icon;
        public CWorseInt m_Out;

        public void refresh() {
        }
    }

    [System.Serializable]
    public class BugleRef
    {
        public EFBugleID m_id;
        public string m_name = string.Empty;
        /// <summary>
        /// New bugle entries default to the Bugle resource type and a price of 100 until serialized
        /// data overrides them.
        /// </summary>
        public EFResType m_ResType = EFResType.Bugle;
        public int    m_pack;
        public EFPurchaseType m_PurchaseType;
        public int    m_price = 100;
        public int    m_number;

        /// <summary>
        /// Sets m_name to the EFBugleID member name of m_id, so the name always follows the enum
        /// and any hand-edited name is overwritten.
        /// </summary>
        public void refresh () {
            m_name = m_id.ToString();
        }
    }

    [System.Serializable]
    public class BugleGift
    {
        public EFObjectID m_id = EFObjectID.GLID_Type_01; 
        public string m_name;
        public EFResType m_ResType = EFResType.Bugle;
        public int    m_pack;
        public EFPurchaseType m_PurchaseType;
        public int    m_price = 100;
        public BugleRef[] m_bugleRefs;

        /// <summary>
        /// Also refreshes every nested BugleRef, so m_bugleRefs must be assigned, because foreach
        /// over a null array throws.
        /// </summary>
        public void refresh () {
            m_name = m_id.ToString();
            foreach (BugleRef item in m_bugleRefs) {
                item.refresh();
            }
        }
    }

    [System.Serializable]
    public class ItemGift
    {
        public EFObjectID m_Id = EFObjectID.PRAY_PrayCopper;
        public string name;
        public EFPurchaseType price_type;
        /// <summary>
        /// price and num start at zero through explicit casts from int.
        /// </summary>
        public CWorseInt price = (CWorseInt)0;
        public CWorseInt num = (CWorseInt)0;
        public bool  isOpen = true;
        public string item_code;
        public string m_Icon;
    }

    /// <summary>
    /// Scans m_Treasure in order and returns the first entry with a matching m_Id, or null; later
    /// duplicates are never returned, and the array must be assigned.
    /// </summary>
    public Treasure GetTreatureData(EFObjectID id)
    {
        foreach(var data in m_Treasure)
        {
            if(data.m_Id == id)
            {
                return data;
            }
        }
        return null;
    }

    /// <summary>
    /// Same first-match scan over the m_Gifts list, keyed on m_Id.
    /// </summary>
    public ItemGift GetItemGiftData(EFObjectID shopID)
    {
        foreach(var data in m_Gifts)
        {
            if(data.m_Id == shopID)
            {
                return data;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Matches on mShopId rather than m_Id, so two entries with the same m_Id but different shop
    /// ids are told apart.
    /// </summary>
    public Exchange GetItemExchangeData(EFObjectID shopID)
    {
        foreach(var data in m_Exchange)
        {
            if(data.mShopId == shopID)
            {
                return data;
            }
        }
        return null;
    }
    
    /// <summary>
    /// First-match scan keyed on m_Id; returns null when no empire-shop item has that id.
    /// </summary>
    public EmpireShopItem GetEmpireShopItemData(EFObjectID shopID)
    {
        foreach(var data in m_EmpireShopItem)
        {
            if (data.m_Id == shopID)
            {
                return data;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Like GetItemExchangeData, this matches on mShopId and returns the first hit or null.
    /// </summary>
    public ExchangeMedal GetItemExchangeMedalData(EFObjectID shopID)
    {
        foreach(var data in m_ExchangeMedal)
        {
            if(data.mShopId == shopID)
            {
                return data;
            }
        }
        return null;
    }
}
