/*
 * Four request classes for activity tasks, each naming its endpoint in its base constructor. Each
 * one shows the processing mask when it is created and hides it at the top of response, before the
 * code is checked, so the mask also closes on failure. EvtGetActivities rebuilds the player's
 * daily task list and passes it to DailyTaskUI.ShowTask. EvtGetActivitiesRange builds a ranking by
 * activity id or by union id. The two reward requests report the result with a coloured tip and,
 * on success, notify DailyTaskUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValvaTix;
using CustomPlugins;
using UnityEngine;
using COCLocalization;

/// <summary>
/// 活动任务数据接口
/// </summary>
public class EvtGetActivities : CommonWWWEvent
{
    public EvtGetActivities()
        : base("event.getActivities")
    {
        // The mask stays up until response runs.
        ProcessingMask.Show();
    }

    protected override void response(int code)
    {
        ProcessingMask.Hide();

        // A nonzero code returns before the Clear below, so the previous task list survives a
        // failed request.
        if (code != 0)
        {
            return;
        }

        List<DailyTaskPreData> taskList = XCPlayerManager.instance.mDailyTaskList;
        // The shared list is cleared and refilled in place, so other code holding the same
        // reference sees the new tasks.
        taskList.Clear();

        ArrayList arrData = GetArrayList("data");

        foreach (Hashtable htData in arrData)
        {
            DailyTaskPreData taskData = new DailyTaskPreData();
            taskData.taskID = (EFObjectID)Convert.ToInt32(htData["id"]);
            taskData.endTime = Convert.ToInt32(htData["end_time"]);
            taskData.curScore = (WorseInt)Convert.ToInt32(htData["score"]);
            taskData.lastScore = (WorseInt)Convert.ToInt32(htData["get_score"]);
            taskData.status = (WorseInt)Convert.ToInt32(htData["rank_status"]);
            taskData.rank = (WorseInt)Convert.ToInt32(htData["rank"]);

            // When "rewards" is missing, rewardData is set to null below, so readers must allow
            // for a null reward.
            Hashtable rewards = htData["rewards"] as Hashtable;
            if (rewards != null)
            {
                taskData.rewardData.gem = (WorseInt)Convert.ToInt32(rewards["gem"]);
                taskData.rewardData.red = (WorseInt)Convert.ToInt32(rewards["event_score"]);

                Hashtable item = rewards["item"] as Hashtable;

                if (item != null)
                {
                    // Item code, level and count arrive as parallel comma-separated strings, and
                    // entry i takes element i of each. For example, "a,b", "1,2" and "5,10" give
                    // item a at level 1 times 5 and item b at level 2 times 10.
                    string[] arrItemCode = (item["item_code"] as string).Split(',');
                    string[] arrLevel = (item["level"] as string).Split(',');
                    string[] arrNum = (item["num"] as string).Split(',');

                    for (int i = 0; i < arrItemCode.Length; i++)
                    {
                        RewardItem rewardItem = new RewardItem();
                        rewardItem.itemCode = arrItemCode[i];
                        rewardItem.level = (WorseInt)Convert.ToInt32(arrLevel[i]);
                        rewardItem.num = (WorseInt)Convert.ToInt32(arrNum[i]);

                        taskData.rewardData.mRewardItem.Add(rewardItem);
                    }
                }
                else
                {
                    // Rewards without "item" still keep their gem and red values, but the item
                    // list is set to null.
                    taskData.rewardData.mRewardItem = null;
                }
            }
            else
            {
                taskData.rewardData = null;
            }

            Hashtable chest = htData["chest"] as Hashtable;

            if (chest != null)
            {
                // Chest thresholds and box counts are parallel lists indexed together. The length
                // of "scores" sets how many chests are built.
                taskData.rewardChest.Clear();

                ArrayList arrTimes = chest["scores"] as ArrayList;
                ArrayList arrBoxNum = chest["nums"] as ArrayList;
                for (int i = 0; i < arrTimes.Count; ++i)
                {
                    DailyTaskRewardChest rewardChest = new DailyTaskRewardChest();
                    rewardChest.requireValue = (WorseInt)Convert.ToInt32(arrTimes[i]);
                    rewardChest.boxNum = (WorseInt)Convert.ToInt32(arrBoxNum[i]);
                    taskData.rewardChest.Add(rewardChest);
                }
            }
            taskList.Add(taskData);
        }


        // The UI receives the same shared list that was just filled.
        DailyTaskUI.ShowTask(taskList);
    }
}

/// <summary>
/// 获取活动任务排名
/// </summary>
public class EvtGetActivitiesRange : CommonWWWEvent
{
    /// <summary>
    /// Both constructors use the same endpoint. This one asks by activity "id", and the other asks
    /// by "unid" with a union id string.
    /// </summary>
    public EvtGetActivitiesRange(int id)
        : base("event.getActivityRange")
    {
        AddData("id", id);
        ProcessingMask.Show();
    }

    public EvtGetActivitiesRange(string unionId)
        : base("event.getActivityRange")
    {
        AddData("unid", unionId);
        ProcessingMask.Show();
    }

    protected override void response(int code)
    {
        ProcessingMask.Hide();
        if (code != 0)
        {
            return;
        }

        List<TaskRankData> rankList = new List<TaskRankData>();
        ArrayList arrData = GetArrayList("data");
        for (int i = 0; i < arrData.Count; ++i)
        {
            Hashtable htData = arrData[i] as Hashtable;
            TaskRankData rankData = new TaskRankData();
            rankData.rank = Convert.ToInt32(htData["rank"]);
            rankData.score = Convert.ToInt32(htData["score"]);
            rankData.nickName = (string)(htData["nickname"]);
            // Union fields are read only when "union_id" is present. Otherwise unionId is null,
            // which marks an entry with no union.
            if (htData.ContainsKey("union_id"))
            {
                rankData.unionId = htData["union_id"] as string;
                rankData.unionName = htData["name"] as string;
                rankData.unionFlag = Convert.ToInt32(htData["flag"]);
            }
            else
            {
                rankData.unionId = null;
            }
            rankList.Add(rankData);
        }

        // The total count comes from the top level of the reply and is -1 when absent.
        DailyTaskUI.ShowRank(rankList, GetIntegerOrDefault(RecvData, "count", -1));
    }
}

/// <summary>
/// 领取活动任务排名奖励
/// </summary>
public class EvtGetActivitiesRankReward : CommonWWWEvent
{
    public EvtGetActivitiesRankReward(int id)
        : base("event.getLeadboardReward")
    {
        AddData("id", id);
        ProcessingMask.Show();
    }

    protected override void response(int code)
    {
        ProcessingMask.Hide();

        // A failure shows a red tip and skips GotRankReward. Success shows a green tip, then
        // passes the id echoed in the reply.
        if (code != 0)
        {
            PopupTips.Push(L.DAILY_GetRankRewardFailureTips, Color.red);
            return;
        }

        PopupTips.Push(L.DAILY_GetRankRewardTips, Color.green);
        DailyTaskUI.GotRankReward((EFObjectID)GetInteger("id"));
    }
}

/// <summary>
/// 领取活动任务奖励
/// </summary>
public class EvtGetActivitiesTaskReward : CommonWWWEvent
{
    public EvtGetActivitiesTaskReward(int id)
        : base("event.getScoreReward")
    {
        AddData("id", id);
        ProcessingMask.Show();
    }

    protected override void response(int code)
    {
        ProcessingMask.Hide();

        if (code != 0)
        {
            PopupTips.Push(L.DAILY_GetRewardFail, Color.red);
            return;
        }

        // "left" and "id" are taken from the reply, not from the values sent in the constructor.
        int left = GetInteger("left");
        EFObjectID processID = (EFObjectID)GetInteger("id");
        Hashtable htData = GetHashtable("data");

        PopupItems popupItems = EFGlobal.instance.popupItems;

        // Only the first key found, in the order gem, event_score, oil, gold, items, is applied.
        // "end" is the new total, stored as the player's amount, while the named key holds the
        // amount gained, which is shown in the popup.
        if (htData.ContainsKey("gem"))
        {
            int end = Convert.ToInt32(htData["end"]);
            int gem = Convert.ToInt32(htData["gem"]);
            XCPlayerManager.instance.Player.InitGem(end);
            popupItems.pushResource(EFObjectID.GID_DIAMOND, gem, L.DAILY_MailGet, 2f);
        }
        else if (htData.ContainsKey("event_score"))
        {
            int end = Convert.ToInt32(htData["end"]);
            int red = Convert.ToInt32(htData["event_score"]);
            // Event score is stored on EmpireTaskExtraData, not on the player.
            EmpireTaskExtraData.Instance.EventScore = end;
            popupItems.pushResource(EFObjectID.GID_RED, red, L.DAILY_MailGet, 2f);
        }
        else if (htData.ContainsKey("oil"))
        {
            int end = Convert.ToInt32(htData["end"]);
            int food = Convert.ToInt32(htData["oil"]);
            // The "oil" amount is applied to the player's food.
            XCPlayerManager.instance.Player.InitFood(end);
            popupItems.pushResource(EFObjectID.GID_FOOD, food, L.DAILY_MailGet, 2f);
        }
        else if (htData.ContainsKey("gold"))
        {
            int end = Convert.ToInt32(htData["end"]);
            int gold = Convert.ToInt32(htData["gold"]);
            XCPlayerManager.instance.Player.InitGold(end);
            popupItems.pushResource(EFObjectID.GID_GOLD, gold, L.DAILY_MailGet, 2f);
        }
        else if (htData.ContainsKey("items"))
        {
            XCItemDataManager itemDM = XCItemDataManager.Instance;
            List<Item> items = itemDM.deserializeItems(htData["items"]);
            popupItems.pushItems(items, L.DAILY_MailGet, 2f);

            // Each item is recorded after the popup is queued.
            foreach (Item item in items)
            {
                itemDM.setRecvItem(item);
            }
        }

        // This runs on every successful code, even when none of the reward keys matched.
        DailyTaskUI.GotTaskReward(processID, left);
    }
}
