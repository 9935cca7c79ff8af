/*
 * Claims the reward of a welfare task. On success it sets new totals for gems, event score, food
 * and gold, and collects the gained amounts and items into one combined popup. It then stores the
 * received items and tells WelfareUI the task id and "get_score". On failure it shows a red tip.
 * The return value reports success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValvaTix;
using UnityEngine;

public class EvtGetWelfareReward : WWWMessage {
    private string api_name = "event.getWelfareReward";
    private EFObjectID mTaskID;

    public EvtGetWelfareReward() {
    }

    public void setData(EFObjectID taskID) {
        AddData("api_name", api_name);
        // The id goes out as a string, and the task id is kept for the callback after the reply.
        AddData("id", ((int)taskID).ToString());
        this.mTaskID = taskID;
    }

    public bool getData() {
        int code = Convert.ToInt32(RecvData["code"]);
        if (code == (int)XWWWResultValue.SUCCEED) {
            PopupItemsData piData = new PopupItemsData();
            int get_score = Convert.ToInt32(RecvData["get_score"]);
            Hashtable data = RecvData["data"] as Hashtable;

            // The resource key holds the amount gained, which is shown in the popup. "end" holds
            // the new total, which is written to the player.
            if (data.ContainsKey("gem")) {
                int end = Convert.ToInt32(data["end"]);
                int gem = Convert.ToInt32(data["gem"]);
                XCPlayerManager.instance.Player.InitGem(end);
                
                piData.GiftId.Add(EFObjectID.GID_DIAMOND);
                piData.GiftCount.Add(gem);
            }

            if (data.ContainsKey("event_score")) {
                int end = Convert.ToInt32(data["end"]);
                int red = Convert.ToInt32(data["event_score"]);
                EmpireTaskExtraData.Instance.EventScore = end;

                piData.GiftId.Add(EFObjectID.GID_RED);
                piData.GiftCount.Add(red);
            }

            if (data.ContainsKey("oil")) {
                int end = Convert.ToInt32(data["end"]);
                int oil = Convert.ToInt32(data["oil"]);
                // Food and gold are set with an extra argument of 17.
                XCPlayerManager.instance.Player.InitFood(end, 17);

                piData.GiftId.Add(EFObjectID.GID_FOOD);
                piData.GiftCount.Add(oil);
            }

            if (data.ContainsKey("gold")) {
                int end = Convert.ToInt32(data["end"]);
                int gold = Convert.ToInt32(data["gold"]);
                XCPlayerManager.instance.Player.InitGold(end, 17);

                piData.GiftId.Add(EFObjectID.GID_GOLD);
                piData.GiftCount.Add(gold);
            }

            // This item list is used only for the popup.
            if (data.ContainsKey("items")) {
                List<Item> items = XCItemDataManager.Instance.deserializeItems(data["items"]);
                piData.Items = items;
            }

            EFGlobal.instance.popupItems.pushCombineGifts(piData, COCLocalization.L.DAILY_MailGet, 2f);

            // Deserialized a second time, after the popup is queued, and each item is handed to
            // setRecvItem.
            if (data.ContainsKey("items")) {
                List<Item> items = XCItemDataManager.Instance.deserializeItems(data["items"]);
                foreach (Item item in items) {
                    XCItemDataManager.Instance.setRecvItem(item);
                }
            }

            WelfareUI.instance.UpdateGetRewardCallback(mTaskID, get_score);

            return true;
        }
        else {
            // Any code other than success shows the failure tip and returns false.
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.DAILY_GetRewardFail, Color.red);
            return false;
        }
    }
}
