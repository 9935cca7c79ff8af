/*
 * Runs the magic-training panel. OnEnable builds one card per open temple spell, and Update
 * redraws the training and buffer queues every frame through UpdateUIInfo. LateUpdate repeats
 * train or cancel actions for held taps. UpdateUIInfo also sets mCanFinishNow, which OnFinishNow
 * reads to choose between a gem prompt and a queue-full tip. Finishing early goes through
 * CConfirmUseDiamond_Train, whose Confirm finishes the magic training on the game manager.
 * Speeding up goes through a dialog whose answer reaches OnSpeedHandle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MagicUI : TrainingUI
{
	/// <summary>
	/// This is the gem-prompt callback for finishing all magic training at once. It holds the gem
	/// cost and exposes it as payDiamondCount.
	/// </summary>
	private class CConfirmUseDiamond_Train : GemPromptBox.IConfirmUseDiamond
							, GemPromptBox.IConfirmUseDiamondWR
	{
		public void Confirm()
		{
			EFGameManager.instance.magicTrain.TrainFinishNow();
			EFGameManager.instance.mNeedUpdateFinishMagic = true;
		}		
		
		public int payDiamondCount{
			get{return (int)mCount;}
		}
		
		WorseInt mCount;
		internal CConfirmUseDiamond_Train(int count){
			mCount = (WorseInt)count;
		}
		
		int GemPromptBox.IConfirmUseDiamondWR.UDR(){
			return 11;
		}
	}

    public UIGrid trainingCardRoot;

    public GameObject mSpeedPart;
    public GameObject mSpeedInfoPart;
    public UILabel mSpeedLeftTime;
    public UILabel mSpeedInfo;
    public GameObject mFinishNowObject;
    public GameObject mFullTips;


    void OnEnable()
    {
        // Old cards go first, because each enable adds a fresh card per open spell to
        // mSoldierCards.
        ClearSoldierCards();

        EFGameManager.instance.magicTrain.Init();

        TemplePreData templeData = EFUtility.GetTemplePreData();
        PlayerData player = XCPlayerManager.instance.Player;
        Transform trainingCardsRoot = m_SoldierCardsRoot.transform;
        // This is the highest level among idle buildings. A spell is trainable only when this
        // level reaches the spell's templeLevel.
        int buildingEducationLevel = XCPlayerManager.instance.mMagicData.GetMaxIdleBuildingLevel();
        
        foreach(TemplePre magicPre in EFUtility.GetTemplePreData().GetDict().Values)
        {
            if(magicPre.isOpen)
            {
                
                int currentLevel = player.GetMagicLevel(magicPre.magicID);
                TemplePre preData = templeData.GetData(magicPre.magicID);
                // Levels are 1-based, so level 1 reads upgradeData[0]. The player must hold at
                // least level 1 of each open spell.
                TempleUpgradeData curLevelData = preData.upgradeData[currentLevel-1];
                EFObjectID id = preData.magicID;
                SoldierCard_Train card = CocUIUtility.CreateInstance<SoldierCard_Train>(m_SoldierCardPrefab, trainingCardsRoot);
                // Trainable spells get cost, resource and level. Locked ones get only the icon and
                // a level-limit message naming the required temple level and building.
                if(buildingEducationLevel >= (int)magicPre.templeLevel)
                    card.Init(this, id, (int)curLevelData.trainingCost, preData.trainingResource, currentLevel, preData.iconName);
                else
                    card.Init(this, id, preData.iconName, string.Format(COCLocalization.L.ITT_LEVELLIMIT, preData.templeLevel, preData.constructName));
                card.name = id.ToString();
                mSoldierCards.Add(id, card);
            }
        }
        m_SoldierCardsRoot.Reposition();
        UpdateCardEnable(EFObjectID.TMID_Meteor);
        
        int discount = XCPlayerManager.instance.GetSpeedUpDiscount(false);
        // With a discount, the tip shows the base 12 with an arrow to the discounted value in
        // green NGUI color markup. Without one, it shows just 12.
        if(discount != 0)
        {
            mSpeedInfo.text = string.Format(COCLocalization.L.DAILY_SpeedupTips, "12➨[00ff00]"+discount+"[-]");
        }
        else
            mSpeedInfo.text = string.Format(COCLocalization.L.DAILY_SpeedupTips, 12);
        // Held-tap tracking restarts empty on every enable.
        mContinuesTaps = new List<ContinuesTap>();
    }

    void OnClose()
    {
        EFGameManager.instance.BindAllSendData(false);
    }

	void UpdateUIInfo()
	{
		List<ArmyDataEx> trainingList= XCPlayerManager.instance.mMagicData.trainingList;
        Training training = EFGameManager.instance.magicTrain;
		// i counts only open entries, so card index i and list index j differ when closed slots
		// are skipped. For example, entries [open, closed, open] fill cards 0 and 1 from j = 0 and
		// j = 2.
		int i=0;
        
        for (int j = 0; j < trainingList.Count; j++)
        {
            if (!trainingList[j].isClose)
            {
                EFObjectID id = (EFObjectID) trainingList[j].avatar_id;
                string trainTimeLeft = string.Empty;
                float barVal = -1f;
                // Only the first open entry gets a progress bar and time left; the others get
                // barVal -1 and an empty time. For example, 30 of 120 seconds left gives barVal 1
                // - 30/120 = 0.75.
                if (i == 0)
                {
                    trainTimeLeft = EFUtility.ConvertToString(Mathf.RoundToInt(training.mCurLeftTime));
                    barVal = 1 - (training.mCurLeftTime/(float)training.mCurTotalTime);
                }
                // Existing cards are reused by position. A new card is created only when the queue
                // is longer than the card list.
                if (i < mTrainingSoldierCards.Count)
                {
                    mTrainingSoldierCards[i].UpdateData(id, training.GetPreData(id).iconName, trainingList[j].slotID, barVal, trainTimeLeft, trainingList[j].num);
                    mTrainingSoldierCards[i].name = "B" + i.ToString("d2");
                }
                else
                {
                    TrainingSoldierCard soldierCard = CocUIUtility.CreateInstance<TrainingSoldierCard>(m_TrainingSoldierCardPrefab, trainingCardRoot.transform);
                    soldierCard.Init(this, id, training.GetPreData(id).iconName, barVal, trainTimeLeft, trainingList[j].num, trainingList[j].slotID, false);
                    mTrainingSoldierCards.Add(soldierCard);
                    soldierCard.name = "B" + i.ToString("d2");

                }
                ++i;
            }
        }

		// Cards from index i on have no open training entry this frame.
		for (int j = i; j < mTrainingSoldierCards.Count; j++)
		{
            TrainingSoldierCard card = mTrainingSoldierCards[j];
            mTrainingSoldierCards.Remove(mTrainingSoldierCards[j]);
            UnityEngine.Object.Destroy(card.gameObject);
		}
        i = 0;

        // The buffer queue repeats the same matching but never shows a progress bar or time. Its
        // cards are created with the last Init argument set to true.
        List<ArmyDataEx> bufferList= XCPlayerManager.instance.mMagicData.bufferList;

        for (int j = 0; j < bufferList.Count; j++)
        {
            if (!bufferList[j].isClose)
            {
                EFObjectID id = (EFObjectID)bufferList[j].avatar_id;
                string trainTimeLeft = string.Empty;
                float barVal = -1f;
                if (i < mBufferSoldierCards.Count)
                {
                    mBufferSoldierCards[i].UpdateData(id, training.GetPreData(id).iconName, bufferList[j].slotID, barVal, trainTimeLeft, bufferList[j].num);
                    mBufferSoldierCards[i].name = "A" + i.ToString("d2");
                }
                else
                {
                    TrainingSoldierCard soldierCard = CocUIUtility.CreateInstance<TrainingSoldierCard>(m_TrainingSoldierCardPrefab, trainingCardRoot.transform);
                    soldierCard.Init(this, id, training.GetPreData(id).iconName, barVal, trainTimeLeft, bufferList[j].num, bufferList[j].slotID, true);
                    mBufferSoldierCards.Add(soldierCard);
                    soldierCard.name = "A" + i.ToString("d2");
                }
                ++i;
            }
        }
        

        for (int j = i; j < mBufferSoldierCards.Count; j++)
        {
            TrainingSoldierCard card = mBufferSoldierCards[j];
            mBufferSoldierCards.Remove(mBufferSoldierCards[j]);
            UnityEngine.Object.Destroy(card.gameObject);
        }
        // With sorted set, the grid orders children by name. The "A" buffer cards therefore come
        // before the "B" training cards, and the d2 padding keeps B02 ahead of B10.
        trainingCardRoot.sorted = true;
        trainingCardRoot.Reposition();
        m_CapacityTip.text = string.Format(COCLocalization.L.ITT_CAPACITY,training.GetCanTrainCapacity(),training.GetMaxStorageCapacity());
        int totalTimeLeft;
        // Returns the total training time and also reports the time still left, which sets the gem
        // price below.
        int totalTime =  training.GetTotalTrainTime(out totalTimeLeft);
        // When there is nothing left to finish, finish-now is hidden. The full tip shows only when
        // training cards are still listed.
        if (totalTime == 0)
        {
            mCanFinishNow = false;
            m_TotalTime.text = COCLocalization.L.IRT_NONE;
            if (mTrainingSoldierCards.Count == 0)
            {
                mFinishNowObject.SetActive(false);
                mFullTips.SetActive(false);
            }
            else
            {
                mFinishNowObject.SetActive(false);
                mFullTips.SetActive(true);
            }
        }
        else
        {
            mCanFinishNow = true;
            m_TotalTime.text = EFUtility.ConvertToString(totalTime);
            mFinishNowObject.SetActive(true);
            mFullTips.SetActive(false);
        }
        if (mCanFinishNow)
        {
            // The price is recomputed every frame from the time left.
            m_FinishNowDiamondCount.text = EFUtility.ConvertTrainTimeToGem(totalTimeLeft).ToString();
            m_FinishNowButton.Enable();
        }
        else
        {
            m_FinishNowButton.Disable();
            m_FinishNowDiamondCount.text = "0";
        }

        // This is the seconds of boost remaining, taken from the boost end time and server time.
        // Zero or less means no boost is running.
        int curSpedUpLeftTime = (int)XCPlayerManager.instance.mMagicData.boostEndTime - (int)EFGlobal.ServerTimeStamp;

        // During a boost, the speed-up button part is hidden and the remaining time is shown
        // instead.
        if (curSpedUpLeftTime > 0)
        {
            mSpeedPart.SetActive(false);
            mSpeedInfoPart.SetActive(true);
            mSpeedLeftTime.text = EFUtility.ConvertToStringShort(curSpedUpLeftTime);
        }
        else
        {
            mSpeedPart.SetActive(true);
            mSpeedInfoPart.SetActive(false);
        }

        UpdateCanStorageInfo();
	}
	/// <summary>
	/// The whole panel is rebuilt every frame, not only when something changes.
	/// </summary>
	void Update()
	{
		UpdateUIInfo();
	}

    public void UpdateCanStorageInfo()
    {
        Training training =EFGameManager.instance.magicTrain;
        // Free room starts as max minus used storage and passes through the training cards in list
        // order. Each CalcNeedRoom receives what earlier cards left and returns the room for the
        // next card.
        int storage = training.GetMaxStorageCapacity() - training.GetCurStorageCapacity();
        for (int i = 0; i < mTrainingSoldierCards.Count; i++)
        {
            storage = mTrainingSoldierCards[i].CalcNeedRoom(storage);
        }
    }

    public void LateUpdate()
    {
        float now = Time.time;
        int tapCount = mContinuesTaps.Count;
        // Held taps are checked at most once per m_ContinuesTapInterval. A tap starts repeating
        // only after m_ContinuesTapStartInterval has passed since it was tapped.
        if (tapCount > 0 && now - mLastContinuesTapCheckTime >= m_ContinuesTapInterval)
        {
            // The loop walks backward so RemoveAt does not shift entries still to be visited.
            for (int i = tapCount - 1; i >= 0; i--)
            {
                ContinuesTap tap = mContinuesTaps[i];
                if (now - tap.mTappedTime >= m_ContinuesTapStartInterval)
                {
                    switch (tap.mContinuesTapMode)
                    {
                        case ContinuesTapMode.AddTrain:
                            // Training keeps being added while the card reports no unavailable
                            // reason. Any reason ends the repeat.
                            if (tap.mTrainCard.unavailableReason == 0)
                                OnTrain(tap.mTappedId);
                            else
                                tap.mContinuesTapMode = ContinuesTapMode.None;
                            break;
                        case ContinuesTapMode.CancelTrain:
                            // The cancel repeats only while the card exists, is not destroyed and
                            // still holds the tapped id. A card that now shows another spell is
                            // therefore not cancelled.
                            if (tap.mTrainingCard != null && !tap.mTrainingCard.mDestroyed && tap.mTappedId == tap.mTrainingCard.GetItemId())
                                OnCancelTrain(tap.mTrainingCard);
                            else
                                tap.mContinuesTapMode = ContinuesTapMode.None;
                            break;
                    }
                }
                // Taps set to None, here or earlier, leave the list.
                if (tap.mContinuesTapMode == ContinuesTapMode.None)
                {
                    mContinuesTaps.RemoveAt(i);
                }
            }
            mLastContinuesTapCheckTime = now;
        }
    }

    void OnFinishNow()
    {
        // Finish-now acts only when the active scene manager is an XCBuildSceneManager.
        XCBuildSceneManager sceneManager = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
        if (sceneManager != null)
        {
            // Uses mCanFinishNow as set by the latest UpdateUIInfo.
            if (mCanFinishNow)
            {
                int totalTimeLeft;
                EFGameManager.instance.magicTrain.GetTotalTrainTime(out totalTimeLeft);
                // The cost is recomputed here, so the prompt gets the current time left instead of
                // the label's text.
                int gemCount = EFUtility.ConvertTrainTimeToGem(totalTimeLeft);
                // Without enough gems, the gem shop opens instead of the prompt.
                if (XCPlayerManager.instance.Player.GetGem() >= gemCount)
                    BrareVioManager.instance.gemPrompUI.ConfirmUseDiamond(new CConfirmUseDiamond_Train(gemCount));
                else
                    BrareVioManager.instance.gemPrompUI.EnterGemShop();
            }
            else
            {
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITT_TOOMANYINQUEUE);
            }
        }
    }

    void OnClickSpeedUp()
    {
        // Speed-up is offered only after the previous boost has ended.
        if ((int)XCPlayerManager.instance.mMagicData.boostEndTime < EFGlobal.ServerTimeStamp)
        {
            int discount = XCPlayerManager.instance.GetSpeedUpDiscount(false);
            // The price text shows the base 12 in red, or the discount value in green.
            if (discount == 0)
                EFGlobal.instance.dialogUI.InitComplex(new DialogUI.deResult(OnSpeedHandle), string.Format(COCLocalization.L.ITT_SpeedUpTips, "[ff0000]12[-]"));
            else
                EFGlobal.instance.dialogUI.InitComplex(new DialogUI.deResult(OnSpeedHandle), string.Format(COCLocalization.L.ITT_SpeedUpTips, "[00ff00]" + discount + "[-]"));
        }
    }

    void OnSpeedHandle(bool ret)
    {
        // Speeds up only when the dialog returns true.
        if (ret)
        {
            EFGameManager.instance.TrainSpeedUp(EvtSpeedup.SpeedUpType.SU_Temple);
        }
    }
}
