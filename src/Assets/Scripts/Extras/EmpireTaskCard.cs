/*
 * Fills one task card from an EmpireTaskSingleData. Both public Init methods call the private Init
 * for the description, difficulty stars, rewards and purchaser. They then set the progress display
 * and choose which of the change and claim buttons shows. InitUnclaimed stores the list index that
 * the click handlers use to look the task up again in EmpireTaskExtraData.Instance.m_TaskData, so
 * a card set up only through InitClaimed keeps index -1. Changing a task goes through a diamond
 * confirmation prompt, and its cost grows with each earlier change.
 */
using ValvaTix;
using UnityEngine;

public class EmpireTaskCard : MonoBehaviour
{
	//-------------------------------------------------------
	public UILabel m_LblDescription;

	public UISprite m_SprProgress;
	public UILabel m_LblProgress;

	public UISprite[] m_SprDifficultyStars;
	
	public UILabel m_LblRewardPep;
	public UILabel m_LblRewardScore;
	public UILabel m_LblRewardGold;
	public UILabel m_LblRewardFood;
	public UILabel m_LblRewardDiamond;
	public UITable m_TblReward;

	public UILabel m_LblPurchaser;

	public GameObject m_GOBtnChange;
	public UILabel m_LblChangeDiamondCount;

	public GameObject m_GOBtnClaim;


	#region Public
	//-------------------------------------------------------
	public void InitUnclaimed(EmpireTaskSingleData data, int index)
	{
		mIndex = index;
		
		Init(data);

		int progress = data.Value;
		int total = (int)data.mCompleteValue;
		// Progress is capped at the target so the bar never overfills; for example 12 of 10 shows
		// 10/10 and a full bar.
		if (progress > total)
			progress = total;
		m_SprProgress.fillAmount = (float)progress / (float)total;
		m_LblProgress.text = progress.ToString() + "/" + total.ToString();
		
		// Only an unfinished task offers the change button; a finished one offers claim instead.
		if (progress < total)
		{
			m_GOBtnChange.SetActive(true);
			m_GOBtnClaim.SetActive(false);
			// The cost scales with earlier changes: with a unit value of 5 and two prior changes,
			// the label reads (2 + 1) * 5 = 15.
			m_LblChangeDiamondCount.text = ((data.mChangeTimes + 1) * EmpireTaskPredefinedData.Instance.m_ChangeTaskDiamondValue).ToString();
		}
		else
		{
			m_GOBtnChange.SetActive(false);
			m_GOBtnClaim.SetActive(true);
		}
	}
	
	public void InitClaimed(EmpireTaskSingleData data)
	{
		Init(data);

		m_SprProgress.fillAmount = 1.0f;
		// Claimed cards skip the numeric progress and show a full bar with the received text.
		m_LblProgress.text = COCLocalization.L.DAILY_Received;

		m_GOBtnChange.SetActive(false);
		m_GOBtnClaim.SetActive(false);
	}
	#endregion



	#region Private
	//-------------------------------------------------------
	private int mIndex = -1;

	private void Init(EmpireTaskSingleData data)
	{
		m_LblDescription.text = data.Description;

		int difficulty = (int)data.mDifficultyData.m_Difficulty;
		// Stars from index difficulty onward are blacked out, so difficulty 2 on a five-star row
		// leaves the first two lit.
		for (int i = difficulty; i < m_SprDifficultyStars.Length; ++i)
		{
			m_SprDifficultyStars[i].color = Color.black;
		}
		
		// m_RewardPep is indexed by difficulty minus one, so difficulty must be at least 1.
		m_LblRewardPep.text = EmpireTaskPredefinedData.Instance.m_RewardPep[difficulty - 1].ToString();
		m_LblRewardScore.text = data.RewardScore.ToString();
		m_LblRewardGold.text = data.mRewardGold.ToString();
		m_LblRewardFood.text = data.mRewardFood.ToString();
		m_LblRewardDiamond.text = data.mDifficultyData.m_RewardDiamond.ToString();
		// Makes the table lay out the reward labels again after their text changed.
		m_TblReward.repositionNow = true;
		
		if (data.mPurchaser == null || data.mPurchaser == "g_000000000")
		{
			m_LblPurchaser.text = string.Empty;
		}
		else
		{
			m_LblPurchaser.text = string.Format(COCLocalization.L.IET_ET_TIP_PURCHASER, data.mPurchaser);
		}
	}

	private void OnClaimClick()
	{
		EmpireTaskSingleData data = EmpireTaskExtraData.Instance.m_TaskData[mIndex];
		// Re-reads the task by stored index and claims only if the target is reached. It marks the
		// task complete and dirty before raising the update event.
		if (data.Value >= (int)data.mCompleteValue)
		{
			m_GOBtnClaim.SetActive(false);
			data.mState = EmpireTaskSingleData.State.Complete;
			data.mIsDirty = true;
			new EvtEmpireTaskUpdate(true, null);
		}
	}
	
	private void OnChangeClick()
	{
		// The confirmation object carries only the index; the price is read when the prompt asks
		// for it.
		CConfirmChange confirmChange = new CConfirmChange(mIndex);
		BrareVioManager.instance.gemPrompUI.ConfirmUseDiamond(confirmChange, COCLocalization.L.IET_ET_TIP_CONF_CHANGE);
	}

	[CustomAttributes.PayByServerInterface]
	private class CConfirmChange : GemPromptBox.IConfirmUseDiamond
	{
		private int mIndex;

		public CConfirmChange(int index)
		{
			mIndex = index;
		}

		public void Confirm()
		{
			new EvtEmpireTaskChange(mIndex);
		}

		public int payDiamondCount
		{
			get
			{
				EmpireTaskSingleData data = EmpireTaskExtraData.Instance.m_TaskData[mIndex];
				// Same formula as the change-button label, so the prompt charges what the card
				// showed.
				return (data.mChangeTimes + 1) * EmpireTaskPredefinedData.Instance.m_ChangeTaskDiamondValue;
			}
		}
	}
	#endregion
}
