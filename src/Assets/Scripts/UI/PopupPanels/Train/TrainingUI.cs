/*
 * Controller for the training popup. Train and cancel requests go to the active
 * XCBuildSceneManager, and afterwards every soldier card's enabled state is refreshed from the
 * remaining capacity of the magic or army queue. Press-and-hold input is tracked in
 * mContinuesTaps: a Begin call adds an entry, an End call sets matching entries to None, and
 * StopContinuesTap clears the list. Cards are held per queue entry, per buffer entry and per id.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrainingUI : MonoBehaviour
{
    public UILabel m_TotalTime;
    public UILabel m_FinishNowDiamondCount;

	public UIGrid m_SoldierCardsRoot;
    public TrainingSoldierCard m_TrainingSoldierCardPrefab;
    public SoldierCard_Train m_SoldierCardPrefab;

    public float m_UpdateInterval;
    public float m_ContinuesTapInterval;
    public float m_ContinuesTapStartInterval;

    public UILabel m_CapacityTip;

    public UIDisabled2 m_FinishNowButton;

	protected float mLastUpdateTime = 0.0f;

	protected float mLastContinuesTapCheckTime = 0.0f;
    protected bool mCanFinishNow = false;
    //data
    protected List<TrainingSoldierCard> mTrainingSoldierCards = new List<TrainingSoldierCard>();

	// buff
	protected List<TrainingSoldierCard> mBufferSoldierCards = new List<TrainingSoldierCard>();

	protected Dictionary<EFObjectID, SoldierCard_Train> mSoldierCards = new Dictionary<EFObjectID, SoldierCard_Train>();

	/// <summary>
	/// Not initialized here, so it must be assigned before any Begin, End or Stop call, or those
	/// calls throw NullReferenceException.
	/// </summary>
	protected List<ContinuesTap> mContinuesTaps;

    public void OnTrain(EFObjectID id)
    {
        // Training is ignored while the gem prompt is open or opening.
        if (BrareVioManager.instance.gemPrompUI.UIState == CocUIBase.State.Opened || BrareVioManager.instance.gemPrompUI.UIState == CocUIBase.State.Opening)
        {
            return;
        }
        // Nothing happens unless the active scene manager is an XCBuildSceneManager.
        XCBuildSceneManager sceneMansger = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
        if (sceneMansger != null)
        {
            sceneMansger.Train(id);
            UpdateCardEnable(id);
        }

    }

    /// <summary>
    /// Both branches refresh every soldier card with the same value. Only the capacity source
    /// changes, magicTrain for ids inside the magic range and armyTrain otherwise.
    /// </summary>
    public void UpdateCardEnable(EFObjectID id)
    {
        int leftCapability = 0;
        if ((int)id > (int)EFObjectID.TMID_None && (int)id < (int)EFObjectID.TMID_Max)
        {
            leftCapability = EFGameManager.instance.magicTrain.GetLeftTrainCapacity();
            foreach (SoldierCard_Train s in mSoldierCards.Values)
            {
                s.UpdateEnable(leftCapability);
            }
        }
        else
        {
            leftCapability = EFGameManager.instance.armyTrain.GetLeftTrainCapacity();
            foreach (SoldierCard_Train s in mSoldierCards.Values)
            {
                s.UpdateEnable(leftCapability);
            }
        }
    }

    public void OnCancelTrain(TrainingSoldierCard card)
    {
        XCBuildSceneManager sceneMansger = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
        if (sceneMansger != null)
        {
            sceneMansger.CancelTrain(card);
            UpdateCardEnable(card.mId);
        }
    }

	public void OnBeginAddTrain(SoldierCard_Train card)
	{
		mContinuesTaps.Add(new ContinuesTap(ContinuesTapMode.AddTrain, card));
	}

	/// <summary>
	/// Matches on id and mode, so ending an add leaves a cancel tap on the same id running. Entries
	/// are marked None, not removed, and stay in the list until StopContinuesTap.
	/// </summary>
	public void OnEndAddTrain(EFObjectID id)
	{
		for (int i = 0; i != mContinuesTaps.Count; ++i)
		{
			ContinuesTap tap = mContinuesTaps[i];
			if (tap.mTappedId == id && tap.mContinuesTapMode == ContinuesTapMode.AddTrain)
			{
				tap.mContinuesTapMode = ContinuesTapMode.None;
			}
		}
	}

	public void OnBeginCancelTrain(TrainingSoldierCard card)
	{
		mContinuesTaps.Add(new ContinuesTap(ContinuesTapMode.CancelTrain, card));
	}

	public void OnEndCancelTrain(EFObjectID id)
	{
		for (int i = 0; i != mContinuesTaps.Count; ++i)
		{
			ContinuesTap tap = mContinuesTaps[i];
			if (tap.mTappedId == id && tap.mContinuesTapMode == ContinuesTapMode.CancelTrain)
			{
				tap.mContinuesTapMode = ContinuesTapMode.None;
			}
		}
	}

	protected void ClearSoldierCards()
	{
		foreach (KeyValuePair<EFObjectID, SoldierCard_Train> pair in mSoldierCards)
		{
			// Object.Destroy only takes effect at the end of the frame, so the card is deactivated
			// first to hide it at once.
			GameObject target = pair.Value.gameObject;
			target.SetActive(false);
			Destroy(target);
		}
		mSoldierCards.Clear();
	}

	public void StopContinuesTap()
	{
		mContinuesTaps.Clear();
	}

	protected enum ContinuesTapMode
	{
		None = 0,
		AddTrain,
		CancelTrain,
	}

	/// <summary>
	/// Records the mode, the tapped id, the Time.time at creation and exactly one card reference;
	/// the other reference stays null.
	/// </summary>
	protected class ContinuesTap
	{
		public ContinuesTapMode mContinuesTapMode;
		public EFObjectID mTappedId;
		public float mTappedTime;
		public SoldierCard_Train mTrainCard;
		public TrainingSoldierCard mTrainingCard;

		public ContinuesTap(ContinuesTapMode m, SoldierCard_Train c)
		{
			mContinuesTapMode = m;
			mTappedId = c.GetItemId();
			mTappedTime = Time.time;
			mTrainCard = c;
			mTrainingCard = null;
		}

		public ContinuesTap(ContinuesTapMode m, TrainingSoldierCard c)
		{
			mContinuesTapMode = m;
			mTappedId = c.GetItemId();
			mTappedTime = Time.time;
			mTrainCard = null;
			mTrainingCard = c;
		}
	}
}
