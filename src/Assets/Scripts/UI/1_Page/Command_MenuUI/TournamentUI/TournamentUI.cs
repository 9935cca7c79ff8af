/*
 * Drives the tournament page by switching between a loading view, the main content and a detail
 * panel that explains how to join or how the tiers work. DisplayNormal with needUpdate true shows
 * the loading view and sends a leaderboard request. DisplayNormalInfo fills the content from
 * XCPlayerManager data and rebuilds the reached-rank cards and the leaderboard rows on every call.
 * Update refreshes the countdown about once a second, and a rank rise since the last view triggers
 * the level-up popup.
 */
using UnityEngine;
using System.Collections.Generic;


public class TournamentUI : CocUIBase
{
    #region UI Prefab
    public GameObject detailObject;
    public GameObject contentObject;
    public TournamentPop popObject;
    public GameObject loadObject;
    #endregion

    #region Content UI Items
    public UILabelEx curTourName;
    public TournamentIcon curIcon;
    public UILabelEx endLeftTime;
    public UILabelEx curGold;
    public UILabelEx curFood;
    public UILabelEx curRepution;

    public UILabelEx nextTourName;
    public TournamentIcon nextIcon;
    public UILabelEx nextGold;
    public UILabelEx nextFood;
    public UIGrid nextGrid;
    public GameObject prbLevelCard;

    public GameObject nextNormalPart;
    public GameObject nextTopPart;
    public TournamentIcon topIcon;

    #endregion

    #region Detail UI Items

    public GameObject btnBack;
    public UILabelEx LblTourLevelTips;
    public UILabelEx LblMaxFood;
    public UILabelEx LblMaxGlod;
    public UIGrid detailGrid;
    public GameObject prbDetailCard;
    /// <summary>
    /// Holds the cards created by DisplayNormalInfo so the next call can destroy them before it
    /// rebuilds.
    /// </summary>
    private List<GameObject> mLevelCardList = new List<GameObject>();
    private List<GameObject> mDetailCardList = new List<GameObject>();
    #endregion

	#region Develop
    private static TournamentUI _instance = null;
    /// <summary>
    /// Creates the page on first access, but only once TutWidgetReference.sInstance exists; before
    /// that it returns null.
    /// </summary>
    public static TournamentUI instance//singleton
    {
        get
        {
            if ((null == _instance) && (null != TutWidgetReference.sInstance))
            {
                if (null == _instance)
                {
                    _instance = CocUIUtility.CreateUI<TournamentUI>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Reports whether a page instance exists, not whether it is currently visible.
    /// </summary>
    public static bool isDisplay()
    {
        if(_instance == null)
            return false;

        return true;
    }

    void Start()
    {
        // Starts hidden; DisplayLevelPop shows it when the rank has risen.
        popObject.gameObject.SetActive(false);
    }

    private float time = 0.0f;

    protected override void Update()
    {
        base.Update();
        this.enabled = true;
        // Time accumulates and resets to 0 once it passes one second, so the label refreshes about
        // once a second and any leftover fraction is dropped.
        time += Time.deltaTime;
        if (time > 1.0f)
        {
            time = 0;
            if (endLeftTime.gameObject.activeSelf)
            {
                // -1 marks a tournament with no end time yet. Otherwise the seconds left are the
                // end time minus the server time, e.g. 7200 - 3600 = 3600.
                if (XCPlayerManager.instance.TournamentEndTime == -1)
                {
                    endLeftTime.text = COCLocalization.L.DAILY_TourNotStart;
                }
                else
                {
                    endLeftTime.text = EFUtility.ConvertToString((int)(XCPlayerManager.instance.TournamentEndTime - EFGlobal.ServerTimeStamp));
                }
            }
        }
    }

    /// <summary>
    /// Detail panel without a back button, shown when the player has no tournament rank. A retCode
    /// of -1 picks the not-started tip; any other value picks a tip based on achievement points.
    /// </summary>
    public void DisplayEmpty(int retCode = 0)
    {
        Open(true);
        btnBack.SetActive(false);
        detailObject.SetActive(true);
        contentObject.SetActive(false);
        loadObject.SetActive(false);

		if(retCode == -1)
		{
			LblTourLevelTips.text = COCLocalization.L.DAILY_TourNotStart;
		}
		else
		{
	        // Below 100 achievement points the player sees the join tip, otherwise the battle tip.
	        if (XCPlayerManager.instance.Player.GetAcheivePoint() < 100.0f)
	        {
	            LblTourLevelTips.text = COCLocalization.L.DAILY_TournamentJoinTips;
	        }
	        else
	        {
                LblTourLevelTips.text = COCLocalization.L.DAILY_TournamentBattleTips;
	        }
		}
        // The last tournamentData entry is the top tier, so its gold reward is the maximum. Food
        // is that gold scaled by foodPrecent and shown as a float string: 1000 × 0.25 gives "250".
        int gold = (int)TournamentAssets.Instance.tournamentData[TournamentAssets.Instance.tournamentData.Count - 1].MaxGoldReward;
        LblMaxGlod.text = (gold).ToString();
        LblMaxFood.text = (gold * (float)TournamentAssets.Instance.foodPrecent).ToString();
    }

    /// <summary>
    /// Same panel as DisplayEmpty, but with the back button and the tier explanation tip; it is
    /// opened from the info button.
    /// </summary>
    public void DisplayDetail()
    {
        Open(true);
        btnBack.SetActive(true);
        detailObject.SetActive(true);
        contentObject.SetActive(false);
        loadObject.SetActive(false);
        LblTourLevelTips.text = COCLocalization.L.DAILY_TournamentLevelTips;
        int gold = (int)TournamentAssets.Instance.tournamentData[TournamentAssets.Instance.tournamentData.Count - 1].MaxGoldReward;
        LblMaxGlod.text = (gold).ToString();
        LblMaxFood.text = (gold * (float)TournamentAssets.Instance.foodPrecent).ToString();
    }


    /// <summary>
    /// needUpdate true shows the loading view and requests fresh leaderboard data. False shows the
    /// content that is already filled, as when returning from the detail panel.
    /// </summary>
    public void DisplayNormal(bool needUpdate = true)
    {
        Open(true);
        detailObject.SetActive(false);
        loadObject.SetActive(false);
        btnBack.SetActive(false);
        if(needUpdate)
        {
            loadObject.SetActive(true);
            contentObject.SetActive(false);
            GetTournament();

        }
        else
        {
            contentObject.SetActive(true);
        }
    }

    public void DisplayNormalInfo()
    {
        
        // Rank 0 means the player has no tournament rank, so the empty panel is shown instead.
        if (XCPlayerManager.instance.Player.mTournamentRank == 0)
        {
            DisplayEmpty();
            return;
        }

        // 恢复UI
        loadObject.SetActive(false);
        contentObject.SetActive(true);

        int rank = (int)XCPlayerManager.instance.Player.mTournamentRank;
        // 当前等级数据
        curIcon.SetIcon(rank);
        curTourName.text = COCLocalization.L.DAILY_TourCur + TournamentAssets.Instance.GetRankText(rank);

        // tournamentData is indexed directly by rank.
        int gold = (int)TournamentAssets.Instance.tournamentData[rank].MaxGoldReward;
        curGold.text = gold.ToString();
        curFood.text = ((int)(gold * (float)TournamentAssets.Instance.foodPrecent)).ToString();
        // Reputation range of the current tier, from this rank's value to the next rank's value,
        // e.g. "1000-1500".
        curRepution.text = TournamentAssets.Instance.GetCurRepution(rank) + "-" + TournamentAssets.Instance.GetCurRepution(rank + 1);

        // 结束时间            
        endLeftTime.text = EFUtility.ConvertToStringShort(10000);

        // 下等级数据
        int nextRank = rank + 1;
        // Past the last entry there is no next tier, so the top-tier part shows the highest tier
        // icon instead.
        if (nextRank >= TournamentAssets.Instance.tournamentData.Count)
        {
            nextTopPart.SetActive(true);
            nextNormalPart.SetActive(false);
            topIcon.SetIcon(TournamentAssets.Instance.tournamentData.Count - 1);
        }
        else
        {
            nextTopPart.SetActive(false);
            nextNormalPart.SetActive(true);
            nextIcon.SetIcon(nextRank);
            nextTourName.text = TournamentAssets.Instance.GetRankText(nextRank);

            int nextGoldNum = (int)TournamentAssets.Instance.tournamentData[nextRank].MaxGoldReward;
            nextGold.text = nextGoldNum.ToString();
            // Food is truncated to an int here, unlike on the detail panel.
            nextFood.text = ((int)(nextGoldNum * (float)TournamentAssets.Instance.foodPrecent)).ToString();
        }

        // Destroy is deferred to the end of the frame; clearing the list only drops the references
        // before the rebuild.
        foreach (GameObject cardObj in mLevelCardList)
        {
            Destroy(cardObj);
        }
        mLevelCardList.Clear();

        // One card per reached rank, highest first: rank 3 gives cards 3, 2 and 1, and card 3 is
        // marked current by TournamentLevelCard.
        for (int i = rank; i >= 1; i--)
        {
            GameObject cardItem = Instantiate(prbLevelCard) as GameObject;
            cardItem.transform.parent = nextGrid.transform;
            cardItem.transform.localScale = Vector3.one;
            cardItem.transform.localPosition = Vector3.zero;
            cardItem.GetComponent<TournamentLevelCard>().Init(i);
            mLevelCardList.Add(cardItem);
        }
        // Makes the UIGrid lay out its new children on its next update.
        nextGrid.repositionNow = true;

        foreach (GameObject cardObj in mDetailCardList)
        {
            Destroy(cardObj);
        }
        mDetailCardList.Clear();

        // 详情
        for (int i = 0; i < XCPlayerManager.instance.mTournamentRankData.Count; i++)
        {
            GameObject cardItem = Instantiate(prbDetailCard) as GameObject;
            cardItem.transform.parent = detailGrid.transform;
            cardItem.transform.localScale = Vector3.one;
            cardItem.transform.localPosition = Vector3.zero;
            cardItem.GetComponent<TournamentCard>().Init(XCPlayerManager.instance.mTournamentRankData[i]);
            mLevelCardList.Add(cardItem);
        }
        detailGrid.repositionNow = true;

        // The popup shows only when the rank went up since the last view.
        if (XCPlayerManager.instance.Player.mTournamentRank > XCPlayerManager.instance.Player.mTournamentOldRank)
        {
            DisplayLevelPop();
        }

    }


    void DisplayLevelPop()
    {
        popObject.gameObject.SetActive(true);
        popObject.PopUp();
        // Recording the new rank as the old rank keeps the popup from showing again on the next
        // refresh.
        XCPlayerManager.instance.Player.mTournamentOldRank = XCPlayerManager.instance.Player.mTournamentRank;
    }

    void OnClickClose()
    {
        base.Close(true);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Returns to the content without sending another leaderboard request.
    /// </summary>
    void OnClickBack()
    {
        DisplayNormal(false);
    }

    void OnClickInfo()
    {
        DisplayDetail();
    }

    void OnClickLevelUpPopClose()
    {
        popObject.gameObject.SetActive(false);
    }

    private void GetTournament()
    {        
        EvtGetLeagueLeadboard evt = new EvtGetLeagueLeadboard();
        evt.setData();
        WorseAgent.PushMessage(evt);
    }

    #endregion
}
