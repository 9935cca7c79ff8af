/*
 * Brief task dialog that shows the current task's description, progress and rewards, with Claim or
 * Go buttons. Init(rt) fills it from a task, while Init() shows a tutorial welcome version.
 * Claiming runs a reward flow whose callback tweens the dialog and refills it with the next head
 * task. OnOpen and OnClose hide and restore the achievement button, and the tutorial paths end in
 * CompleteWelcomeUI.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TaskBriefBoxUI : CocUIBase
{
	/// <summary>
	/// The widgets a task display needs, together with a reusable pool of reward items.
	/// </summary>
	[Serializable]
	public class Common
	{
		public UILabel m_LblDescription;
		public UICenterGrid m_GridReward;

		public GameObject m_RootBtnClaim;
		public GameObject m_RootBtnGo;

		public GameObject m_RootProgress;
		public UILabel m_LblProgress;
		public UISlider m_SldProgress;

		/// <summary>
		/// _rewardIndex counts how many pooled items are in use since the last ClearRewards. Items
		/// beyond it stay hidden.
		/// </summary>
		private int _rewardIndex;
		private List<UIUniItem> _rewards = new List<UIUniItem>();

		public void ClearRewards()
		{
			foreach (var uuItem in _rewards)
				uuItem.gameObject.SetActive(false);
			_rewardIndex = 0;
		}

		/// <summary>
		/// Reuses the next hidden item and creates a new one under the reward grid only when all
		/// pooled items are in use.
		/// </summary>
		public UIUniItem GetUIUniItem()
		{
			UIUniItem item;
			if (_rewardIndex == _rewards.Count)
			{
				item = UIUniItem.Create(m_GridReward.transform);
				_rewards.Add(item);
			}
			else
			{
				item = _rewards[_rewardIndex];
				item.gameObject.SetActive(true);
			}
			++_rewardIndex;
			return item;
		}
	}

	public Common m_TaskCommon;

	public GameObject m_RootBtnNo;
	public GameObject m_RootBtnAll;
	public GameObject m_RootBtnHelp;

	public TweenScale	m_TsfDialog;
	public GameObject	m_RootRewardTip;

	RuntimeTask mData;

	void OnClaimClick()
	{
		new RuntimeTask.RewardFlow(m_TaskCommon, mData, _Complete);
	}

	void OnGoClick()
	{
		Close();
		if (TutRoot.sTutorialMode)
		{
			CompleteWelcomeUI(true);
		}
		else
		{
			TaskGuide.Run(mData.Guide);
		}
	}

	public void Init(RuntimeTask rt)
	{
		// Unity's overloaded equality makes this compare true for a destroyed component, so a
		// destroyed box returns here without touching its widgets.
		RuntimeTask.ClearUpdateState();

		if (this == null)
			return;

		// A null task falls back to the head task, and nothing opens when there is none.
		if (rt == null)
		{
			rt = RuntimeTask.HeadTask;
			if (rt == null)
				return;
		}

		mData = rt;

		m_RootBtnAll.SetActive(true);
		m_RootBtnNo.SetActive(false);
		m_RootBtnHelp.SetActive(true);

		m_RootRewardTip.SetActive(true);

		InitCommon(m_TaskCommon, rt);

		Open(true);
	}

	/// <summary>
	/// Fills any Common from a task. A complete task shows Claim and hides progress. Otherwise Go
	/// is shown, and progress too if the task has any.
	/// </summary>
	public static void InitCommon(Common common, RuntimeTask rt)
	{
		common.m_LblDescription.text = rt.Desc;

		if (rt.IsComplete)
		{
			common.m_RootBtnClaim.SetActive(true);
			common.m_RootBtnGo.SetActive(false);

			common.m_RootProgress.SetActive(false);
		}
		else
		{
			common.m_RootBtnClaim.SetActive(false);
			common.m_RootBtnGo.SetActive(true);

			if (rt.HasProgress)
			{
				int nCur = rt.Progress;
				int nMax = rt.MaxProgress;
				common.m_LblProgress.text = nCur + " / " + nMax;
				// For example, 3 of 10 shows "3 / 10" and sets the slider to 0.3.
				common.m_SldProgress.sliderValue = (float)nCur / nMax;

				common.m_RootProgress.SetActive(true);
			}
			else
			{
				common.m_RootProgress.SetActive(false);
			}
		}

		var gold	= rt.GetReward(Resource.RESOURCE_Gold);
		var food	= rt.GetReward(Resource.RESOURCE_Food);
		var diamond = rt.GetReward(Resource.RESOURCE_Diamond);
		var red		= rt.GetReward(Resource.RESOUECE_Red);
		var items	= rt.GetItems();

		// Reward slots are filled in a fixed order: gold, food, diamond, red, then items. A
		// resource appears only when its amount is positive, and the grid is laid out again
		// afterwards.
		common.ClearRewards();

		if (gold > 0)
			common.GetUIUniItem().Setup(Resource.RESOURCE_Gold, gold);
		if (food > 0)
			common.GetUIUniItem().Setup(Resource.RESOURCE_Food, food);
		if (diamond > 0)
			common.GetUIUniItem().Setup(Resource.RESOURCE_Diamond, diamond);
		if (red > 0)
			common.GetUIUniItem().Setup(Resource.RESOUECE_Red, red);

		if (items.Length > 0)
		{
			foreach (var item in items)
				common.GetUIUniItem().Setup(item);
		}

		common.m_GridReward.Reposition();
	}

	/// <summary>
	/// Called by the reward flow. If another task follows, the dialog tween starts. Otherwise the
	/// box closes.
	/// </summary>
	void _Complete(RuntimeTask headTask)
	{
		if (headTask != null)
		{
			mData = headTask;
			m_TsfDialog.Play(true);
		}
		else
		{
			OnCloseClick();
		}
	}

	/// <summary>
	/// When the tween ends shrunk (scale x below 0.2), the content is refilled and the tween is
	/// played backwards. The task swap therefore happens while the dialog is nearly invisible.
	/// </summary>
	void OnDialogFinished(TweenScale twScale)
	{
		InitCommon(m_TaskCommon, mData);
		if (twScale.cachedTransform.localScale.x < 0.2f)
		{
			m_TsfDialog.Play(false);
		}
	}

	/// <summary>
	/// Welcome variant for tutorial mode. It shows no rewards, no progress and no Claim button,
	/// only Go and No with the welcome text.
	/// </summary>
	public void Init()
	{
		m_TaskCommon.m_RootBtnClaim.SetActive(false);
		m_TaskCommon.m_RootProgress.SetActive(false);
		m_TaskCommon.ClearRewards();

		m_TaskCommon.m_RootBtnGo.SetActive(true);

		m_RootBtnAll.SetActive(false);
		m_RootBtnNo.SetActive(true);
		m_RootBtnHelp.SetActive(false);
		m_RootRewardTip.SetActive(false);

		m_TaskCommon.m_LblDescription.text = COCLocalization.L.TUT_TIP_WELCOME;

		Open(true);
	}

	void OnAllClick()
	{
		var tw = EmpireAndRankUI.instance;
		// Tab index 1 in tab group 4 is selected before Init so the ranking window opens on that
		// tab.
		tw.m_TabGroups[4].m_SelectedTabIndex = 1;
		tw.Init(EmpireAndRankUI.TabGroup.Achievement);
	}

	void OnHelpClick()
	{
		HelpLog.Init(HelpLog.HelpType.Strategy);
	}

	void OnNoClick()
	{
		Close();
		if (TutRoot.sTutorialMode)
		{
			CompleteWelcomeUI(false);
		}
	}

	void OnCloseClick()
	{
		Close();
		if (TutRoot.sTutorialMode)
		{
			CompleteWelcomeUI(true);
		}
	}

    protected override void OnOpen()
    {
        base.OnOpen();

		BrareVioManager.instance.buildUI.achievementBtn.SetActive(false);
    }

    protected override void OnClose()
    {
        base.OnClose();

		BrareVioManager.instance.buildUI.achievementBtn.SetActive(true);
    }

    /// <summary>
    /// Leaves tutorial mode and saves tutorial data with -2. Accepting turns on automatic task
    /// display and the non-cancel task guide, then reopens this box on the head task. Declining
    /// turns both flags off and requests news.
    /// </summary>
    void CompleteWelcomeUI(bool startTutorial)
	{
		TutRoot.sTutorialMode = false;

		var instance = XCSaveDataManager.instance;
		instance.SaveTutorialData(-2);

		if (startTutorial)
		{
			instance.configData.taskAutoShowUpdate = true;
			instance.configData.taskGuideNonCancel = true;
			instance.configData.SaveFlags();
			Init(null);
		}
		else
		{
			instance.configData.taskAutoShowUpdate = false;
			instance.configData.taskGuideNonCancel = false;
			instance.configData.SaveFlags();
			EFGameManager.instance.GetNewsByLang();
		}
	}
}
