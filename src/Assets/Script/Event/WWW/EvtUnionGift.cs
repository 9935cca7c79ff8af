/*
 * Four union gift requests: the gift list, a gift's recipients, drawing a gift, and gift
 * configuration. Each constructor shows the processing mask, and each response hides it before
 * reading the code. A code of 0 fills shared lists on XCPlayerManager or on the given gift data,
 * and the callback is then called without a null check. Any other code calls the callback with
 * false only when the callback is non-null. Each list is cleared before it is refilled, so the
 * callbacks receive the stored list objects themselves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// 条目：公会礼包数据
/// 回调：void Callback(bool isSuc,List<EmpireGiftData> itemData)
/// </summary>
public class EvtRequestUnionGift : CommonWWWEvent
{
    /// <summary>
    /// Called with true and the shared UnionGiftData list on success, and with false and null on
    /// failure.
    /// </summary>
    private Action<bool,List<EmpireGiftData>> _callback;
    public EvtRequestUnionGift(Action<bool,List<EmpireGiftData>> callback) : base("union.requestGifts")
    {
        _callback = callback;

        ProcessingMask.Show(null);
    }

    protected override void response(int code)
    {
        ProcessingMask.Hide();
        //获取未领取的数据列表
        List<EmpireGiftData> lootedList = XCPlayerManager.instance.UnionGiftData;
        // The list is cleared before the code is checked, so a failed reply also leaves it empty.
        lootedList.Clear();
        switch (GetInteger("code"))
        {
            case 0:
                ArrayList giftAy = GetArrayList("gifts");
                // If code is 0 but gifts is missing, the list stays empty and the callback is not
                // called at all.
                if(giftAy != null)
                {
                    foreach (Hashtable st in giftAy)
                    {
                        EmpireGiftData item = new EmpireGiftData();
                        //送礼物者
                        EmpireGiftDetailData item_o = new EmpireGiftDetailData();
                        // Gifts without a sender name get fixed placeholder details under the
                        // MSG_Master label.
                        if (st.ContainsKey("name"))
                        {
                            item_o.name = GetString(st["name"]);
                            item_o.head = GetInteger(st["head"]);
                            item_o.exp = GetInteger(st["exp"]);
                            item_o.job = GetInteger(st["role"]);
                        }
                        else
                        {
                            item_o.name = COCLocalization.L.MSG_Master;
                            item_o.head = 3116;
                            item_o.exp = 65536;
                            item_o.job = 5;
                        }
                        item.sender = item_o;
                        //礼包奖励
                        Hashtable reward = st["rewards"] as Hashtable;
                        item.gem = GetInteger(reward["gem"]);
                        //礼包剩余数量
                        item.leftNumber = GetInteger(st["count"]);
                        //礼包ID
                        item.giftID = GetInteger(st["id"]);
                        //礼包状态
                        item.curStatus = GetInteger(st["state"]);
                        //礼包过期时间
                        if(item.curStatus != (int)EF_EmpireGiftStatus.OUTTIME)
                        {
                            // Expired gifts keep the default endTime because expiry is only read
                            // for other states.
                            item.endTime = GetInteger(st["expiry"]);
                        }
                        

                        lootedList.Add(item);
                    }
                    //回调 通知UI层
                    _callback(true, lootedList);
                }
                break;
            default:
                if (_callback != null) _callback(false, null);
                break;
        }
    }
}

/// <summary>
/// Fills the gift's benList with the members who have received it, then passes that same list to
/// the callback.
/// </summary>
public class EvtRequestUnionGiftDetail : CommonWWWEvent
{
    private Action<bool, List<EmpireGiftDetailData>> _callback;
    private EmpireGiftData _giftData;

    public EvtRequestUnionGiftDetail(Action<bool, List<EmpireGiftDetailData>> callback, EmpireGiftData giftData)
        : base("union.requestGiftDetail")
    {
        AddData("id", giftData.giftID);

        _callback = callback;
        _giftData = giftData;

        ProcessingMask.Show(null);
    }

    protected override void response(int code)
    {
        ProcessingMask.Hide();

        List<EmpireGiftDetailData> list = _giftData.benList;
        // The list is created on first use and reused after that, so every earlier reference to
        // benList sees the new contents.
        if (list == null)
        {
            _giftData.benList = list = new List<EmpireGiftDetailData>();
        }
        else
        {
            list.Clear();
        }
        switch (GetInteger("code"))
        {
            case 0:
                ArrayList ay = GetArrayList("benlist");
                if (ay != null)
                {
                    // Each recipient is a positional array in the order name, head, job, exp. Note
                    // that job comes before exp here, unlike the field order used elsewhere in
                    // this file.
                    foreach (ArrayList st in ay)
                    {
                        EmpireGiftDetailData item = new EmpireGiftDetailData();
                        item.name = GetString(st[0]);
                        item.head = GetInteger(st[1]);
                        item.job = GetInteger(st[2]);
                        item.exp = GetInteger(st[3]);

                        list.Add(item);
                    }                
                }
                
                //回调 通知UI层
                _callback(true, list);
                // The callback gets true with an empty list when benlist is absent.
                break;
            default:
                if (_callback != null) _callback(false, null);
                break;
        }
    }
}

/// <summary>
/// Claims a gift by id. On success the new gem total is applied and the callback receives the id
/// and the remaining count.
/// </summary>
public class EvtDrawUnionGift : CommonWWWEvent
{
    private Action<bool, int,int> _callback;
    /// <summary>
    /// Echoed back to the callback so the UI can tell which gift was drawn.
    /// </summary>
    private int mID;

    public EvtDrawUnionGift(Action<bool, int, int> callback, string name, int id)
        : base("union.drawGift")
    {
        AddData("id", id);
        
        mID = id;
        _callback = callback;

        ProcessingMask.Show(null);
    }

    protected override void response(int code)
    {
        ProcessingMask.Hide();
        int left;
        switch (GetInteger("code"))
        {
            case 0:
                //参悟钻石
                XCPlayerManager.instance.Player.InitGem(GetInteger("gem"));
                //剩余数量
                left = GetInteger("count");                               
                //回调 通知UI层
                _callback(true, mID, left);
                break;
            default:
                // On failure the callback receives 0 for both the id and the count.
                if (_callback != null) _callback(false, 0, 0);
                break;
        }
    }
}

/// <summary>
/// 获取公会礼包的具体数据
/// </summary>
public class EvGetUnionGiftConfig : CommonWWWEvent
{
    private Action<bool> _callback;
    /// <summary>
    /// Chooses which of the two XCPlayerManager config lists the reply replaces.
    /// </summary>
    private bool mIsShop = true;
    /// <summary>
    /// The same ArrayList that is sent as ids; it is enumerated again in the response, so every
    /// element must be a boxed int.
    /// </summary>
    private ArrayList mIds;

    public EvGetUnionGiftConfig(Action<bool> callback, ArrayList ids, bool isShop) : base("shop.getUnionGiftConfig")
    {
        AddData("ids", ids);
        _callback = callback;
        mIds = ids;

        ProcessingMask.Show(null);
        mIsShop = isShop;
    }

    protected override void response(int code)
    {
        ProcessingMask.Hide();

        switch (GetInteger("code"))
        {
            case 0:
                if (mIsShop)
                {
                    XCPlayerManager.instance.mEmpireGiftConfigData.Clear();
                }
                else
                {
                    XCPlayerManager.instance.mEmpireGiftConfigWelData.Clear();
                }
                // Only ids that were requested are read. An id whose string form is not a key in
                // the reply is skipped, so the list can end up shorter than mIds.
                foreach (int id in mIds)
                {
                    if (RecvData.ContainsKey(id.ToString()))
                    {
                        // Each entry supplies rewards.gem and count; for example, an entry for id
                        // 7 is read from the reply key "7".
                        Hashtable item_data = RecvData[id.ToString()] as Hashtable;
                        EmpireGiftConfigData data = new EmpireGiftConfigData();
                        data.shopID = (EFObjectID)id;
                        //礼包奖励
                        Hashtable reward = item_data["rewards"] as Hashtable;
                        data.gem = GetInteger(reward["gem"]);
                        //礼包总数量
                        data.count = GetInteger(item_data["count"]);
                        if (mIsShop)
                        {
                            XCPlayerManager.instance.mEmpireGiftConfigData.Add(data);
                        }else
                        {
                            XCPlayerManager.instance.mEmpireGiftConfigWelData.Add(data);
                        }
                        
                    }
                }

                //回调 通知UI层
                _callback(true);
                break;
            default:
                if (_callback != null) _callback(false);
                break;
        }
    }
}
