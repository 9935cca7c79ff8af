/*
 * Fetches an activity's rank reward table by id. If none is stored for that id yet, it builds a
 * DailyTaskConfigData from the reply, adds it to the player manager's list and shows it through
 * DailyTaskUI.ShowReward.
 */
using System.Collections;
using System.Collections.Generic;

namespace ValvaTix
{
    public class EvtGetActivitieConfig : CommonWWWEvent
    {
        public EvtGetActivitieConfig(int id) : base("event.getActivityConfig")
        {
            AddData("id", id);
            ProcessingMask.Show(null);
        }

        protected override void response(int code)
        {
            // Hidden before the code check, so the mask goes away on failure codes too.
            ProcessingMask.Hide();

            // Not ok
            if (code != 0) {
                return;
            }

            // The id is read back from the reply, not taken from the constructor argument. If a
            // config for it is already stored, nothing is parsed or shown.
            EFObjectID taskID = (EFObjectID)System.Convert.ToInt32(RecvData["id"]);
            if (XCPlayerManager.instance.GetTaskConfigData(taskID) == null) {
                DailyTaskConfigData configData = new DailyTaskConfigData();
                configData.rewardList = new List<DailyTaskRewardList>();
                configData.taskID = taskID;
                ArrayList rankList = RecvData["data"] as ArrayList;
                for (int i = 0; i < rankList.Count; ++i) {
                    Hashtable rankHash = rankList[i] as Hashtable;
                    // Rank entries with two or fewer keys are skipped. The others give a start and
                    // end rank plus gem and event_score rewards.
                    if (rankHash.Count > 2) {
                        DailyTaskRewardList dailyrewardList = new DailyTaskRewardList();
                        dailyrewardList.startRank = System.Convert.ToInt32(rankHash["start"]);
                        dailyrewardList.endRank = System.Convert.ToInt32(rankHash["end"]);
                        dailyrewardList.rewardData.gem = System.Convert.ToInt32(rankHash["gem"]);
                        dailyrewardList.rewardData.red = System.Convert.ToInt32(rankHash["event_score"]);
                        Hashtable rewardList = rankHash["item"] as Hashtable;
                        if (rewardList != null) {
                            // item_code, level and num are parallel comma-separated strings
                            // indexed by the item_code count, so level and num need at least as
                            // many entries. For example "x,y", "1,2" and "5,3" yield two items: x
                            // at level 1 times 5 and y at level 2 times 3.
                            string[] itemCodeArr = (rewardList["item_code"] as string).Split(',');
                            string[] levelArr = (rewardList["level"] as string).Split(',');
                            string[] numArr = (rewardList["num"] as string).Split(',');
                            for (int k = 0; k < itemCodeArr.Length; k++) {
                                RewardItem rewardItem = new RewardItem();
                                rewardItem.itemCode = itemCodeArr[k];
                                rewardItem.level = System.Convert.ToInt32(levelArr[k]);
                                rewardItem.num = System.Convert.ToInt32(numArr[k]);
                                dailyrewardList.rewardData.mRewardItem.Add(rewardItem);
                            }
                        }
                        configData.rewardList.Add(dailyrewardList);
                    }
                }
                XCPlayerManager.instance.mDailyTaskConfigList.Add(configData);
                DailyTaskUI.ShowReward(configData);
            }
        }
    }
}
