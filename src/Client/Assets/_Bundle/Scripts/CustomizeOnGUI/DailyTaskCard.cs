/*
 * Shows one daily task: description, rank, score, time left, a progress bar over reward chest
 * tiers, the rank reward, and the chest boxes still to claim. Init computes all of this from a
 * DailyTaskPreData. UpdateTime and the two button methods later refresh single parts without
 * recomputing. The click handlers pass the task ID on to request events or to the DailyTaskUI that
 * Init stored.
 */
using UnityEngine;
using COCLocalization;
using ValvaTix;

public class DailyTaskCard : MonoBehaviour
{
    public string taskName;
    public UILabelEx taskDesp;
    public UILabelEx lblCurRank;
    public UILabelEx lblCurScore;
    public UILabelEx lblEndTime;
    public UILabel lblBoxNumber;
    public UILabelEx lblRankPartDesp;
    public UILabelEx lblBtnGetRank;
    public UILabelEx lblNowRankTips;

    /// <summary>
    /// One label pair per chest tier; there must be at least as many labels as rewardChest entries.
    /// </summary>
    public UILabel[] giftNum;
    public UILabel[] taskNum;
    public UIScrollBar progressBar;
    /// <summary>
    /// Reset in Init and summed over the box counts of reached tiers, with no deduction for what
    /// lastScore holds.
    /// </summary>
    public WorseInt mTotleBox = 0;

    public GameObject RewardPart;
    public UILabelEx gemNum;
    public UILabelEx redNem;
    public UIItemRef[] rewardItmes;

    public UIButtonEx2 btnGetRankReward;
    public UIButtonEx2 btnGetTaskReward;

    public DailyTaskPreData mTaskData;
    private DailyTaskUI mTaskUI;

    public BoxCollider ColliderGetRankReward;
    public BoxCollider ColliderGetTaskReward;

    /// <summary>
    /// Returns true once endTime has passed, without touching the label. While time remains it
    /// refreshes the label and returns false.
    /// </summary>
    public bool UpdateTime()
    {
        int leftTime = mTaskData.endTime - (int)EFGlobal.ServerTimeStamp;
        if(leftTime >= 0)
        {
            lblEndTime.text = EFUtility.ConvertToStringShort(leftTime);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only ever disables. A status other than CAN_GET turns the button off and shows the
    /// already-claimed text, while CAN_GET leaves the button unchanged.
    /// </summary>
    public void UpdateGetRankRewardButton()
    {
        if(mTaskData.status != DailyTaskStatus.CAN_GET)
        {
            btnGetRankReward.Disable();
            lblBtnGetRank.text = L.TK_AleadyGetReward;
            ColliderGetRankReward.enabled = false;
        }
    }

    /// <summary>
    /// A count of zero or below disables the button and is shown as "X0".
    /// </summary>
    public void UpdateGetRankTaskButton(int leftBox)
    {
        if(leftBox <= 0)
        {
            btnGetTaskReward.Disable();
            ColliderGetTaskReward.enabled = false;
            leftBox = 0;
        }
        else
        {
            btnGetTaskReward.Enable();
            ColliderGetTaskReward.enabled = true;
        }

        lblBoxNumber.text = "X" + leftBox;
    }


    public void Init(DailyTaskPreData taskData, DailyTaskUI taskUI)
    {
        mTotleBox = 0;
        mTaskUI = taskUI;
        mTaskData = taskData;
        // taskName is a plain string, not a label; both it and the description come from localized
        // keys built from the task ID.
        taskName = L.GetString("DAILY_" + mTaskData.taskID.ToString());
        taskDesp.text = L.GetString("DAILY_" + mTaskData.taskID.ToString() + "Desp");
        if(mTaskData.rank > 0)
        {
            lblCurRank.text = mTaskData.rank.ToString();
        }
        else
        {
            lblCurRank.text = L.ITEM_None;
        }

        lblCurScore.text = mTaskData.curScore.ToString();
        // Same remaining-time calculation as UpdateTime. A negative value takes the last else
        // branch and also keeps the box button disabled further down.
        int leftTime = mTaskData.endTime - (int)EFGlobal.ServerTimeStamp;
        if(leftTime >= 0)
        {
            lblEndTime.text = EFUtility.ConvertToStringShort(leftTime);

            // The reward panel appears only with reward data and a positive score; otherwise a tip
            // replaces it and the rank reward stays off.
            if(mTaskData.rewardData != null && mTaskData.curScore > 0)
            {
                gemNum.text = mTaskData.rewardData.gem.ToString();
                redNem.text = mTaskData.rewardData.red.ToString();

                for(int i = 0; i < rewardItmes.Length; i++)
                {
                    rewardItmes[i].gameObject.SetActive(false);
                }

                if(mTaskData.rewardData.mRewardItem != null)
                {
                    for(int i = 0; i < mTaskData.rewardData.mRewardItem.Count; i++)
                    {
                        rewardItmes[i].useScale = true;
                        rewardItmes[i].mTargetZoom = 0.6f;
                        rewardItmes[i].useDrag = false;
                        rewardItmes[i].itRef = new Item();
                        rewardItmes[i].itRef.item_code = mTaskData.rewardData.mRewardItem[i].itemCode;
                        rewardItmes[i].itRef.level = mTaskData.rewardData.mRewardItem[i].level;
                        rewardItmes[i].itRef.stack = mTaskData.rewardData.mRewardItem[i].num;
                        rewardItmes[i].refresh(true);
                        rewardItmes[i].gameObject.SetActive(true);
                    }
                }
                RewardPart.SetActive(true);
                lblRankPartDesp.gameObject.SetActive(false);

                if(mTaskData.status == DailyTaskStatus.CAN_GET)
                {
                    // Even with CAN_GET, the button stays off until the score reaches the first
                    // tier's requirement, so rewardChest needs at least one entry here.
                    if(mTaskData.curScore < mTaskData.rewardChest[0].requireValue)
                    {
                        btnGetRankReward.Disable();
                        lblBtnGetRank.text = L.TK_NotEnoughRank;
                        ColliderGetRankReward.enabled = false;
                    }
                    else
                    {
                        btnGetRankReward.Enable();
                        lblBtnGetRank.text = L.TK_GetReward;
                        ColliderGetRankReward.enabled = true;
                    }
                }
                else
                {
                    btnGetRankReward.Disable();
                    lblBtnGetRank.text = L.TK_AleadyGetReward;
                    ColliderGetRankReward.enabled = false;
                }
            }
            else
            {
                btnGetRankReward.Disable();
                lblRankPartDesp.text = L.DAILY_NotRankTips;
                lblRankPartDesp.gameObject.SetActive(true);
                RewardPart.SetActive(false);
                ColliderGetRankReward.enabled = false;
            }
        }
        else
        {
            lblEndTime.text = L.DAILY_NotStart;
            btnGetRankReward.Disable();
            lblRankPartDesp.text = L.DAILY_NotStartTips;
            lblRankPartDesp.gameObject.SetActive(true);
            RewardPart.SetActive(false);
            ColliderGetRankReward.enabled = false;
        }

        for(int i = 0; i < mTaskData.rewardChest.Count; i++)
        {
            giftNum[i].text = "X" + mTaskData.rewardChest[i].boxNum.ToString();
            taskNum[i].text = mTaskData.rewardChest[i].requireValue.ToString();
        }

        int lastScore = mTaskData.lastScore;
        int curScore = (int)mTaskData.curScore;
        int totleBox = 0;
        int rank = 0;
        int barValue = 0;
        int lastValue = 0;
        // Tiers are walked in order, each worth 20 of the bar's 100. A reached tier adds its boxes
        // and 20, and the first unreached tier adds a partial share and stops the walk, so later
        // tiers are never counted. With requirements 100, 300, 600 and a score of 400, two reached
        // tiers give 40, then 20 * (400 - 300) / (600 - 300) = 6. That makes barValue 46, rank 2
        // and barSize 0.46.
        for(int i = 0; i < mTaskData.rewardChest.Count; i++)
        {
            //bar
            if(mTaskData.rewardChest[i].requireValue <= curScore)
            {
                totleBox += mTaskData.rewardChest[i].boxNum;
                //rank
                rank = i + 1;
                barValue += 20;
            }
            else
            {
                //bar
                barValue += (int)(20.0f * (curScore - lastValue) / ((int)mTaskData.rewardChest[i].requireValue - lastValue));
                break;
            }
            mTotleBox += mTaskData.rewardChest[i].boxNum;
            lastValue = mTaskData.rewardChest[i].requireValue;
        }

        // lastScore is subtracted as a box count, so 5 earned boxes with a lastScore of 3 leave 2
        // to show.
        totleBox -= lastScore;

        lblNowRankTips.text = string.Format(L.TK_NowRankTips, rank);

        //1.判断是不是可领取
        if(totleBox <= 0 || leftTime < 0)
        {
            btnGetTaskReward.Disable();
            ColliderGetTaskReward.enabled = false;
            totleBox = 0;
        }
        else
        {
            btnGetTaskReward.Enable();
            ColliderGetTaskReward.enabled = true;
        }

        // The count shown was forced to zero above when nothing is claimable or time has run out.
        lblBoxNumber.text = "X" + totleBox;

        progressBar.barSize = barValue / 100f;
    }

    void OnClickGetTaskReward()
    {
        // Creating the event object is the whole action here; the object is not kept and the card
        // is not refreshed by this handler.
        new EvtGetActivitiesTaskReward((int)mTaskData.taskID);
    }

    void OnClickGetRankReward()
    {
        new EvtGetActivitiesRankReward((int)mTaskData.taskID);
    }

    void OnClickSeeRank()
    {
        // The task UI is cleared before the rank list for this task is requested.
        mTaskUI.ClearUI();

        new EvtGetActivitiesRange((int)mTaskData.taskID);
    }

    void OnClickSeeReward()
    {
        mTaskUI.GetRewardList(mTaskData.taskID);
    }
}
