/*
 * Shows one achievement on an inbox card and runs its claim flow. Init may first recompute the
 * wall achievement's progress from the built walls, then stores the panel and data and calls
 * Refresh. Refresh picks one of three states from CompletedStep and CurrentValue and returns a
 * code for it. A claim click advances CompletedStep at once and then waits for the game manager's
 * gem check; its callback grants the exp and gem rewards for the step just claimed, refreshes with
 * a star animation and updates the claimable counters and tips.
 */
using UnityEngine;

public class AchievementCardUI : InboxCardUI
{
    [System.Serializable]
    public class Reward
    {
        public GameObject m_Root;
        public UILabel m_Count;
        public UISprite m_Icon;
        public UIDisabled m_Background;
    }

    public GameObject[] m_Stars;
    public UILabel m_Title;
    public UILabel m_Description;
    public GameObject m_ProgressRoot;
    public UIFilledSprite m_Progress;
    public UILabel m_ProgressDesc;
    public GameObject m_BtnClaimRoot;
    public Reward[] m_Rewards;

    public GameObject reward;
    public UILabel rewardExpNum;
    public UILabel rewardGemNum;
    public GameObject complete;

    EmpireAndRankUI mMessageReceiver;

    AchievementBasePreData mData;

    /// <summary>
    /// Returns Refresh's state code: 'A' claimable, 'B' in progress, 'C' all three steps claimed.
    /// The wall scan for id 9 runs once per data object, guarded by mIsChecked.
    /// </summary>
    public char Init(EmpireAndRankUI root, AchievementBasePreData data)
    {
        switch (data.Id)
        {                
            // 以防以后有特殊逻辑
            case 9:
            if (!data.mIsChecked)
            {

                var walls = EFCamera.instance.buildSceneManager.GetBuilding(EFObjectID.BID_Wall);
                // Buckets by level tier: [0] levels 3-4, [1] 5-9, [2] 10 and up; walls below level
                // 3 are not counted.
                var counter = new int[3];
                foreach (var iter in walls)
                {
                    var level = iter.level;
                    if (level >= 10)
                    {
                        counter[2]++;
                        continue;
                    }

                    if (level >= 5)
                    {
                        counter[1]++;
                        continue;
                    }

                    if (level >= 3)
                    {
                        counter[0]++;
                    }
                }

                // 再来一次，这样相当于那些>10级的也满足了5级以上的条件
                counter[1] += counter[2];
                // Makes the counts cumulative; e.g. walls at levels 12, 6, 4 and 2 give [1,1,1],
                // which becomes [3,2,1].
                counter[0] += counter[1];

                for (int i = 0; i != counter.Length; ++i)
                {
                    // Caps each count at 1023 so it fits the 10 bits it gets in the packed value.
                    if (counter[i] > 1023) counter[i] = 1023;
                }

                // Packs the three counts into one int, 10 bits each; [3,2,1] gives 1<<20 | 2<<10 |
                // 3 = 1050627.
                var raw = counter[2] << 20 | counter[1] << 10 | counter[0];

                // 不相同时才同步
                if (raw != data.RawCurrentValue)
                {
                    data.RawCurrentValue = raw;
                    // IsDirty is set only when the packed value changed, so a scan with the same
                    // result causes no sync.
                    data.IsDirty = true;
                }

                data.mIsChecked = true;
            }
            break;
        }

        mMessageReceiver = root;
        mData = data;

        CocUIUtility.SetDraggablePanel(this, transform.parent.parent.GetComponent<UIDraggablePanel>());

        return Refresh(false) ;
    }

    char Refresh(bool playAnimation)
    {
        m_Title.text = mData.Name;

        // Step is the number of claimed stages, clamped so it can index the three-entry reward and
        // completion arrays.
        int step = Mathf.Clamp(mData.CompletedStep, 0, 3);
        m_Description.text = mData.GetDescription(step);

        char a;
        
        if (step >= 3)
        {
            m_BtnClaimRoot.SetActive(false);
            m_ProgressRoot.SetActive(false);

            reward.SetActive(false);
            complete.SetActive(true);

            // Called on every refresh of a finished achievement, not only on the refresh that
            // finishes it.
            mMessageReceiver.AchievementCompletes();

            a = 'C';
        }
        else
        {
            reward.SetActive(true);
            rewardExpNum.text = "x" + mData.rewardExp[step].ToString();
            rewardGemNum.text = "x" + mData.rewardGem[step].ToString();

            complete.SetActive(false);
            // Reaching the target swaps the progress bar for the claim button; e.g. CurrentValue 7
            // against completeValue 10 stays 'B' with fill 0.7 and text "7/10".
            if (mData.CurrentValue >= mData.completeValue[step])
            {
                m_BtnClaimRoot.SetActive(true);
                m_ProgressRoot.SetActive(false);
                a = 'A';
            }
            else
            {
                m_BtnClaimRoot.SetActive(false);
                m_ProgressRoot.SetActive(true);
                m_Progress.fillAmount = (float)mData.CurrentValue / mData.completeValue[step];
                m_ProgressDesc.text = mData.CurrentValue.ToString() + "/" + mData.completeValue[step].ToString();
                a = 'B';
            }
        }

        // Lights the first step stars and hides the rest.
        for (int i = 0; i < step; ++i)
        {
            m_Stars[i].SetActive(true);
        }
        
        for (int i = step; i < m_Stars.Length; ++i)
        {
            m_Stars[i].SetActive(false);
        }

        if (playAnimation)
        {
            // Animates the newest star, index step - 1; true is passed only after a claim has
            // raised CompletedStep to at least 1.
            m_Stars[step - 1].GetComponent<AchievementStarAnimation>().Play();
        }

        return a;
    }

    void OnClaimClick()
    {   
        // The step is advanced and marked dirty before the gem check runs, and the button is
        // hidden so it cannot be pressed again in the meantime.
        mData.CompletedStep += 1;
        mData.IsDirty = true;

        m_BtnClaimRoot.SetActive(false);
        // The callback is registered before UseGemCheck starts, and the processing mask stays up
        // until GemCheckComplete hides it.
        EFGameManager.instance.onGemCheckComplete = GemCheckComplete;
        ProcessingMask.Show();
        EFGameManager.instance.UseGemCheck();        
    }

    void GemCheckComplete()
    {
        // CompletedStep was already advanced, so minus one is the stage just claimed; outside 0..2
        // the method returns at once.
        int step = mData.CompletedStep - 1;
        if (step < 0 || step >= 3) return;
        
        XCPlayerManager.instance.Player.AddExp((int)mData.rewardExp[step]);

        Refresh(true);

        // 隐藏ProcessingMask
        ProcessingMask.Hide();

        int giftGem = (int)mData.rewardGem[step];

        if (giftGem > 0)
        {
            EFGlobal.instance.popupItems.pushResource(EFObjectID.GID_DIAMOND, giftGem, COCLocalization.L.DAILY_MailGet);
        }

        // The shared claimable count is lowered but never below zero, then the panel and the build
        // UI are told to update their tips.
        if (AchievementPreData.sClaimableCount > 0)
        {
            AchievementPreData.sClaimableCount--;
        }
        mMessageReceiver.SendMessage("UpdateAchievementClaimableTip", SendMessageOptions.DontRequireReceiver);

        BrareVioManager.instance.buildUI.UpdateAchievementAndTaskClaimable();
    }
}
