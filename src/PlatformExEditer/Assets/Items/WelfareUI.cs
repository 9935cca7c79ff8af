/*
 * Holds the runtime state of each welfare in WelfareData and runs the welfare window. The window
 * is created lazily as a singleton. Display shows a loading placeholder and sends EvtGetWelfares,
 * and ShowWelfare builds the selection list from XCPlayerManager.instance.mWelfareDataList and
 * selects one entry. WelfareCardSelect fills the right-hand side according to the selected
 * welfare's UIType, reusing pooled month and detail cards and setting the join, time and reset
 * widgets; one frame later WaitAndPrint switches which panel is visible. Update refreshes the
 * countdown labels about once a second while a timed welfare is selected. The server callbacks
 * write into the shared WelfareData objects and force a reselect to redraw.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EZProtocol;
using CustomPlugins;


/// <summary>
/// Per-welfare state. The two end times are compared with EFGlobal.ServerTimeStamp, so they are
/// points on that clock. The meaning of mReceiveScore depends on UIType: for CardSub a nonzero
/// value means claimed, and for CircleRank it is compared with mCurScore. For NeedJoin,
/// mJoinRequire is compared with the config's joinRequire; for WEL_Accumulative, a value of 1 shows
/// the reset part.
/// </summary>
public class WelfareData
{
    public WelfareConfigData mConfigData;
    //活动结束时间
    public long mWelfareEndLeftTime = 0; 
    //领奖截止时间
    public long mRewardEndLeftTime = 0;
    public WorseInt mCurScore=0;
    public WorseInt mReceiveScore = 0;
    public EFObjectID mWelfareID=0;
    public WelFareStatus mStatus = 0;
    public WorseInt mJoinRequire = 0;
}

public class WelfareUI : CocUIBase
{
    public WelfareSelectCard prefabWelfareSelectCard;
    public UIGrid girdWelfareSelect;
    /// <summary>
    /// Destroyed and rebuilt on every ShowWelfare call.
    /// </summary>
    List<WelfareSelectCard> selectCardList = new List<WelfareSelectCard>();

    public WelfareDetailCard prefabWelfareDetailCard;
    public UIGrid girdWelfareDetail;
    public UIDraggablePanel panelWelfareDetail;
    /// <summary>
    /// Pool that only grows; cards beyond the selected welfare's data length stay hidden.
    /// </summary>
    List<WelfareDetailCard> detailCardList = new List<WelfareDetailCard>();


    //Common Part
    public UILabelEx welfareIntro;
    //需要参与
    public GameObject joinPart;
    //有时效
    public GameObject timeInfo;
    public GameObject joinButton;
    public GameObject shopButton;
    //长期有效
    public GameObject foreverInfo;

    //时间
    public UILabelEx welEndTime;
    public UILabelEx rewardEndTime;
    //参加花费
    public UILabelEx joinRequire;
    //重置面板
    public GameObject resetPart;
    //Empty Part
    public GameObject emptyPart;
    public UILabelEx emptyDesp;
    public GameObject contentPart;

    //月卡
    public GameObject monthPart;
    public UICenterGrid girdWelfareMonth;
    public WelfareMonthCard prefabWelfareMonthCard;
    /// <summary>
    /// Pool of month cards, filled in order by the CardMain branch; cards that are not needed stay
    /// hidden.
    /// </summary>
    List<WelfareMonthCard> monthCardList = new List<WelfareMonthCard>();
    //detailPart
    public GameObject detailPart;

    public WelfareFirstCard firstPart;

    public WelfareCircleRankCard circlePart;

    /// <summary>
    /// Set by SetEndTimeLabel. deltaTime accumulates frame time between countdown refreshes.
    /// </summary>
    bool mNeedUpdateTime;
    float deltaTime;
     
    /// <summary>
    /// The currently shown welfare, compared by reference in WelfareCardSelect and read by
    /// UpdateWelfareTime and the click handlers.
    /// </summary>
    WelfareData mSelectData;
    private static WelfareUI _instance = null;

    public static WelfareUI instance
    {
        // Returns null while TutWidgetReference.sInstance is null; otherwise the window is created
        // once. The Unity null check also counts a destroyed window as null, so the next access
        // after OnClickClose creates a new one.
        get
        {
            if (null == _instance)
            {
                if (TutWidgetReference.sInstance == null)
                {
                    return null;
                }
                if (_instance == null)
                {
                    _instance = CocUIUtility.CreateUI<WelfareUI>();
                }
            }

            return _instance;
        }
    }
    public static bool isDisplay()
    {
        if (_instance == null)
        {
            return false;
        }
        return true;
    }
    

    /// <summary>
    /// Every month card whose config shop ID equals the paid ID gets the local success update.
    /// </summary>
    public void UpdateMonthPayCallBack(EFObjectID shopID)
    {
        foreach(WelfareMonthCard card in monthCardList)
        {
            if(card.mWelfareData.mConfigData.shopID == shopID)
            {
                card.PaySuccessCallBack();
            }
        }
    }
    
    protected override void Update()
    {
        base.Update();
        enabled = true;
        if (mNeedUpdateTime)
        {
            // Frame times add up until they pass one second, then the total resets to zero and the
            // labels refresh. With 0.3 s frames this happens on the fourth frame (1.2 s), and the
            // extra 0.2 s is dropped.
            deltaTime += Time.deltaTime; 
            if (deltaTime > 1.0f)
            {
                deltaTime = 0f;
                UpdateWelfareTime();
            }
        }
    }

    void UpdateWelfareTime()
    {
        // Remaining time is the end stamp minus the server stamp, cast to int. Zero or less shows
        // the invalid text, so an end of 1000 at server time 1200 gives -200 and shows invalid.
        int welfareLeftTime = (int)(mSelectData.mWelfareEndLeftTime - EFGlobal.ServerTimeStamp);
        int rewardLeftTime = (int)(mSelectData.mRewardEndLeftTime - EFGlobal.ServerTimeStamp);
        if (welfareLeftTime <= 0)
        {
            welEndTime.text = COCLocalization.L.DAILY_WEL_Invalid;
        }
        else
        {
            welEndTime.text = EFUtility.ConvertToStringShort(welfareLeftTime);
        }
        if (rewardLeftTime <= 0)
        {
            rewardEndTime.text = COCLocalization.L.DAILY_WEL_Invalid;
        }
        else
        {
            rewardEndTime.text = EFUtility.ConvertToStringShort(rewardLeftTime);
        }
    }

    public void Display()
    {
        // The placeholder stays up with the content hidden until ShowWelfare swaps the two parts.
        Open(true);
        emptyDesp.text = COCLocalization.L.DAILY_LoadingNow;
        emptyPart.SetActive(true);
        contentPart.SetActive(false);
        GetWelfares();
    }

    void GetWelfares()
    {
        EvtGetWelfares getWelEvt = new EvtGetWelfares();
        getWelEvt.setData(false);
        WorseAgent.PushMessage(getWelEvt);
    }

    public void GetWelfareReward(EFObjectID welfareID)
    {
        ProcessingMask.Show();
        EvtGetWelfareReward getWelfareRewardEvt = new EvtGetWelfareReward();

        getWelfareRewardEvt.setData(welfareID);
        WorseAgent.PushMessage(getWelfareRewardEvt);
    } 

    /// <summary>
    /// Always joins WEL_ReputFund, whichever welfare is selected.
    /// </summary>
    void JoinFund()
    {
        ProcessingMask.Show();
        EvtJoinWelfare getWelfareRewardEvt = new EvtJoinWelfare();

        getWelfareRewardEvt.setData(EFObjectID.WEL_ReputFund);
        WorseAgent.PushMessage(getWelfareRewardEvt);
    }

    public void ShowWelfare(bool displayLogin)
    {
        // With no welfares, the empty text replaces the loading text. Otherwise the old select
        // cards are destroyed and a new list is built.
        if (XCPlayerManager.instance.mWelfareDataList.Count == 0)
        {
            emptyDesp.text = COCLocalization.L.DAILY_EmptyTask;
            emptyPart.SetActive(true);
            contentPart.SetActive(false);
        }
        else
        {
            emptyPart.SetActive(false);
            contentPart.SetActive(true);

            foreach (WelfareSelectCard card in selectCardList)
            {
                Destroy(card.gameObject);
            }
            selectCardList.Clear();

            Transform welfareSelectParent = girdWelfareSelect.transform;
            foreach (WelfareData data in XCPlayerManager.instance.mWelfareDataList)
            {
                // CardSub welfares get no list entry; they appear only as month cards inside their
                // main card's panel.
                if (data.mConfigData.UIType != WelFareUIType.CardSub)
                {
                    WelfareSelectCard selectCard = CocUIUtility.CreateInstance<WelfareSelectCard>(prefabWelfareSelectCard, welfareSelectParent);
                    selectCard.Init(data, this);
                    selectCardList.Add(selectCard);
                }
            }
            if (selectCardList.Count > 0)
            {
                // When displayLogin is set, only the WEL_Login card is auto-selected, and if there
                // is none nothing is selected. Otherwise the first card is selected.
                if (displayLogin)
                {
                    foreach (WelfareSelectCard card in selectCardList)
                    {
                        if (card.mWelfareID == EFObjectID.WEL_Login)
                        {
                            card.OnClick();
                            break;
                        }
                    }
                }
                else
                {
                    selectCardList[0].OnClick();
                }
            }
            girdWelfareSelect.repositionNow = true;
        }
    }
     
    /// <summary>
    /// Applies a claimed reward. For a CardSub, getScore becomes the day count and the received
    /// score is set to 1, which shows the already-got marker. For any other type, getScore becomes
    /// the received score. Each matching entry is force-redrawn.
    /// </summary>
    public void UpdateGetRewardCallback(EFObjectID id,int getScore)
    {
        WelfareData data = null;
        foreach (WelfareData licenseData in XCPlayerManager.instance.mWelfareDataList)
        {
            if (licenseData.mWelfareID == id)
            {
                if (licenseData.mConfigData.UIType == WelFareUIType.CardSub)
                {
                    licenseData.mCurScore = getScore;
                    licenseData.mReceiveScore = 1;
                }
                else
                {
                    licenseData.mReceiveScore = getScore;
                }
                WelfareCardSelect(licenseData,true);
                data = licenseData;
            }
        }
        //领取后更新提示 
        if (data != null)
        {
            // A sub card has no list entry, so the tip of its main card is refreshed instead,
            // because that tip depends on the sub cards.
            if (data.mConfigData.UIType == WelFareUIType.CardSub)
            {
                WelfareData mainCardData = GetMainCard(data.mWelfareID); if (mainCardData != null)
                {
                    foreach (WelfareSelectCard card in selectCardList)
                    {
                        if (card.mWelfareID == mainCardData.mWelfareID)
                        {
                            card.UpdateTips();
                        }
                    }
                }
            }
            else
            {
                foreach (WelfareSelectCard card in selectCardList)
                {
                    if (card.mWelfareID == id)
                    {
                        card.UpdateTips();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Linear search through every welfare's subWelfare IDs; returns the first parent that lists
    /// subCardID, or null when none does.
    /// </summary>
    public WelfareData GetMainCard(EFObjectID subCardID)
    {
        foreach (WelfareData data in XCPlayerManager.instance.mWelfareDataList)
        {
            foreach (EFObjectID id in data.mConfigData.subWelfare)
            {
                if (id == subCardID)
                {
                    return data;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Marks the joined welfare as Ready and redraws it, so the NeedJoin branch shows the time
    /// labels instead of the join part.
    /// </summary>
    public void UpdateJoinFundCallback(EFObjectID id)
    {
        foreach (WelfareData licenseData in XCPlayerManager.instance.mWelfareDataList)
        {
            if (licenseData.mWelfareID == id)
            {
                licenseData.mStatus = WelFareStatus.Ready;
                WelfareCardSelect(licenseData,true);
            }
        }
    }
     
    public void ClearSelect()
    {
        foreach (WelfareSelectCard card in selectCardList)
        {
            card.UnSelect();
        }
    }

    public void WelfareCardSelect(WelfareData selectData,bool forceRefrash=false)
    {
        // The comparison is by reference, so selecting the same data object again does nothing
        // unless the call is forced.
        if (selectData == mSelectData && !forceRefrash)
        {
            return;
        }
        // The detail grid is hidden here and turned on again by WaitAndPrint, for the default type
        // only.
        girdWelfareDetail.gameObject.SetActive(false);
        mSelectData = selectData;
        if (mSelectData.mConfigData.UIType == WelFareUIType.CardSub)
        {
            // A sub card uses the description of its main card.
            welfareIntro.text = COCLocalization.L.GetString("DAILY_" + GetMainCard(mSelectData.mWelfareID).mWelfareID.ToString() + "Desp");
        }
        else if ((int)mSelectData.mWelfareID > 4000 && (int)mSelectData.mWelfareID < 4016)
        {
            welfareIntro.text = COCLocalization.L.DAILY_WEL_PartyDesp;
        }
        else
        {
            welfareIntro.text = COCLocalization.L.GetString("DAILY_" + mSelectData.mWelfareID.ToString() + "Desp");
        }
        // All month cards are hidden first, then one slot is reused or created for each sub ID
        // that has data. A missing ID uses no slot, so with sub IDs [A,B,C] and B missing, A fills
        // slot 0, C fills slot 1 and slot 2 stays hidden.
        if (mSelectData.mConfigData.UIType == WelFareUIType.CardMain)
        {
            foreach(WelfareMonthCard card in monthCardList)
            {
                card.gameObject.SetActive(false);
            }
            int monthIndex = 0;
            Transform parent = girdWelfareMonth.transform;
            foreach (EFObjectID id in mSelectData.mConfigData.subWelfare)
            {
                WelfareData subData = XCPlayerManager.instance.GetWelfareData(id);
                if (subData == null)
                { 
                }
                else
                {
                    if (monthIndex < monthCardList.Count)
                    {
                        monthCardList[monthIndex].Init(subData,this);
                    }
                    else
                    {
                        WelfareMonthCard monthCard = CocUIUtility.CreateInstance<WelfareMonthCard>(prefabWelfareMonthCard, parent);
                        monthCard.Init(subData, this);
                        monthCardList.Add(monthCard);
                    }
                    monthIndex++;
                }
            }
            girdWelfareMonth.repositionNow = true;
        }
        else if (mSelectData.mConfigData.UIType == WelFareUIType.CardSub)
        {
            // Only re-inits the existing month card with the same ID and builds nothing new.
            foreach (WelfareMonthCard card in monthCardList)
            {
                if (card.mWelfareData.mWelfareID == mSelectData.mWelfareID)
                {
                    card.Init(mSelectData, this);
                }
            }
        }
        else if (mSelectData.mConfigData.UIType == WelFareUIType.First)
        {
            firstPart.Init(mSelectData, this);
        }
        else if (mSelectData.mConfigData.UIType == WelFareUIType.CircleRank)
        {
            circlePart.Init(mSelectData, this);
        }
        else
        {
            foreach (WelfareDetailCard card in detailCardList)
            {
                card.gameObject.SetActive(false);
            }
            Transform detailParent = girdWelfareDetail.transform;
            // One detail card per config data entry, reused from the pool where possible. The
            // string Init returns becomes the object name, and the grid is marked sorted.
            for (int i = 0; i < mSelectData.mConfigData.data.Length; i++)
            {
                if (i < detailCardList.Count)
                {
                    detailCardList[i].gameObject.name = detailCardList[i].Init(i, mSelectData, this);
                    detailCardList[i].transform.localScale = Vector3.one;
                }
                else
                {
                    WelfareDetailCard detailCard = CocUIUtility.CreateInstance<WelfareDetailCard>(prefabWelfareDetailCard, detailParent);
                    detailCard.gameObject.name = detailCard.Init(i, mSelectData, this);
                    detailCardList.Add(detailCard);
                }
            }
            girdWelfareDetail.sorted = true;
        }

        // All join, time and reset widgets are switched off first, and the branch below turns on
        // only the ones that apply.
        joinButton.SetActive(false);
        timeInfo.SetActive(false);
        foreverInfo.SetActive(false);
        shopButton.SetActive(false);
        joinPart.SetActive(false);
        resetPart.SetActive(false);
        if (mSelectData.mConfigData.UIType == WelFareUIType.NeedJoin)
        {
            // A NeedJoin welfare that is not joined yet shows the join part. When the player's
            // mJoinRequire is below the config's joinRequire the shop button shows, otherwise the
            // join button, so a requirement of 5 with 3 shows the shop button.
            if(mSelectData.mStatus == WelFareStatus.Invalid)
            {
                joinPart.SetActive(true);
                if(selectData.mJoinRequire<selectData.mConfigData.joinRequire)
                {
                    shopButton.SetActive(true);
                }
                else
                {
                    joinButton.SetActive(true);
                }
                if (selectData.mWelfareID == EFObjectID.WEL_ReputFund)
                {
                    joinRequire.text = string.Format(COCLocalization.L.DAILY_WEL_ReputFundRequire,selectData.mConfigData.joinRequire,selectData.mJoinRequire);
                }
                else
                {
                    joinRequire.text = COCLocalization.L.GetString("DAILY_" + mSelectData.mWelfareID.ToString() + "Require");
                }
            }
            else
            {
                SetEndTimeLabel();
            }
        }
        else
        {
			// The reset part shows only for WEL_Accumulative while mJoinRequire is 1;
			// OnWelfareReset sets it back to 0.
			if(mSelectData.mWelfareID == EFObjectID.WEL_Accumulative && mSelectData.mJoinRequire == 1)
			{
				resetPart.SetActive(true);
			}
            SetEndTimeLabel();
        }
        detailPart.SetActive(false);
        // The panel switch waits one frame in WaitAndPrint, after the cards above have been
        // filled.
        StartCoroutine(WaitAndPrint());
    }

    void SetEndTimeLabel()
    {
        // Welfares that never expire show the static label and stop the countdown. Timed ones
        // refresh at once, so the labels are not stale for the first second, and then turn on the
        // once-per-second ticking.
        if (mSelectData.mConfigData.isForver)
        {
            foreverInfo.SetActive(true);
            timeInfo.SetActive(false);
            mNeedUpdateTime = false;
        }
        else
        {
            UpdateWelfareTime();
            timeInfo.SetActive(true);
            foreverInfo.SetActive(false);
            mNeedUpdateTime = true;
        }
    }

    IEnumerator WaitAndPrint()
    {
        // Runs one frame later. Each UIType turns on only its own panel. detailPart was hidden in
        // WelfareCardSelect, and only the default branch shows it again, repositioning the grid
        // and resetting the scroll panel when there are detail cards.
        yield return null;
        if (mSelectData.mConfigData.UIType == WelFareUIType.CardMain || mSelectData.mConfigData.UIType == WelFareUIType.CardSub)
        {
            circlePart.gameObject.SetActive(false);
            monthPart.SetActive(true);
            firstPart.gameObject.SetActive(false);
        }
        else if (mSelectData.mConfigData.UIType == WelFareUIType.First)
        {
            circlePart.gameObject.SetActive(false);
            monthPart.SetActive(false);
            firstPart.gameObject.SetActive(true);
        }
        else if (mSelectData.mConfigData.UIType == WelFareUIType.CircleRank)
        {
            circlePart.gameObject.SetActive(true);
            monthPart.SetActive(false);
            firstPart.gameObject.SetActive(false);
        }
        else
        {
            circlePart.gameObject.SetActive(false);
            monthPart.SetActive(false);
            detailPart.SetActive(true);
            firstPart.gameObject.SetActive(false);
            girdWelfareDetail.gameObject.SetActive(true);
            if (detailCardList.Count > 0)
            {
                girdWelfareDetail.Reposition();
                panelWelfareDetail.ResetPosition();
            }
        }
    }

    public void OnClickClose()
    {
        // Destroying the window makes the instance getter treat it as null, so the next access
        // creates a new window.
        Close(true);
        Destroy(gameObject);
    }

    void OnClickShop()
    {
        // This window is closed before the shop opens on its treasure tab.
        OnClickClose();
        ShopUI temp = ShopUI.instance;
        temp.Init();
        temp.OnTreasureClick();
    }

    void OnClickJoin()
    {
        // If the gem count is below joinRequireCost the gem shop prompt opens; otherwise a
        // confirmation shows the cost and JoinFund runs only after the player confirms.
        if (XCPlayerManager.instance.Player.GetGem() < mSelectData.mConfigData.joinRequireCost)
        {
            BrareVioManager.instance.gemPrompUI.EnterGemShop();
        }
        else
        {
            EFGlobal.instance.dialogUI.InitComplex(delegate(bool r)
            {
                if (r)
                {
                    JoinFund();
                }
            }, String.Format(COCLocalization.L.DAILY_WEL_ButFundTips, mSelectData.mConfigData.joinRequireCost));
        }
    }

    void OnClickReset()
    {
        // Confirmation for resetting WEL_Accumulative; the reset event is created only after a
        // true answer.
        DialogUI.InitComplexR(delegate(bool r)
        {
			if (r)
			{
				new EvtResetWelfare(EFObjectID.WEL_Accumulative);
			}
        }, COCLocalization.L.WM_RESET_ACCWEL);
    }

    internal void OnWelfareReset(int code, Hashtable data, EFObjectID wid)
    {
        // Unknown IDs are ignored. mJoinRequire is cleared whatever the code, which hides the
        // reset part, and the scores are copied from "score" and "get_score" only when code is 0.
        WelfareData mdata = XCPlayerManager.instance.GetWelfareData(wid);
        if (mdata == null)
            return;

        mdata.mJoinRequire = 0;
        if (code == 0)
        {
            mdata.mCurScore = Convert.ToInt32(data["score"]);
            mdata.mReceiveScore = Convert.ToInt32(data["get_score"]);
        }

        // The Unity bool check is false once this window has been destroyed, so no redraw happens
        // after it is closed.
        if(this)
            WelfareCardSelect(mdata, true);
    }
}
