/*
 * A singleton daily-activities window that switches between a task carousel, a rank list and a
 * reward list. Display creates or reopens it in a loading state and constructs an
 * EvtGetActivities. The static ShowTask, ShowRank, ShowReward and the reward callbacks then fill
 * the shared instance, and each of them does nothing while no instance exists. mTaskIndex picks
 * the visible task card, and the grid slides 800 units per card to show it. Update refreshes card
 * timers about once a second, but only after ShowTask has marked the data ready and while the task
 * panel is shown. OnDestroy clears the singleton, so the next Display builds a fresh window.
 */
using UnityEngine;
using ValvaTix;
using System.Collections.Generic;

public class DailyTaskUI : CocUIBase
{
  
    public DailyTaskCard dailyTaskCardPrefab;
    public UIGrid gridParent;
    public GameObject TaskPart;
    public DailyRankCard dailyRankCardPrefab;
    public DailyRankCardE dailyRankCardEPrefab;
    public UIGrid gridRankParent;
    public GameObject RankPart;
    public DailyRewardCard dailyRewardCardPrefab;
    public UIGrid gridRewardParent;
    public GameObject RewardPart;
    public DailyEventCard eventCardPrefab;
    public GameObject emptyPart;
    public UILabel emptyDesp;
    public UIDraggablePanel rankPanel;
    public UILabel lblTitle;
    public GameObject arrowPart;
    public UILabel rankCountTips;
    /// <summary>
    /// Shared by every static entry point; null until Display creates the window and again after
    /// OnDestroy.
    /// </summary>
    private static DailyTaskUI _inst = null;
  
    /// <summary>
    /// False from Display until ShowTask runs, so Update does not tick cards that are being
    /// rebuilt.
    /// </summary>
    bool isDataReady = false;
    float refreshTimeLimit = 0F;
    protected override void Update()
    {
        base.Update();
        base.enabled = true;
        if(!isDataReady)
            return;

        if(!TaskPart.activeSelf)
            return;

        // Time adds up across frames and resets to zero once it passes one second, dropping the
        // overshoot; at 60 fps that is about every 61 frames.
        refreshTimeLimit += Time.deltaTime;
        if(refreshTimeLimit <= 1f)
            return;

        refreshTimeLimit = 0F;
        foreach(Transform tb in gridParent.transform)
        {
            DailyTaskCard dtc = tb.GetComponent<DailyTaskCard>();
            if(dtc != null)
                dtc.UpdateTime();
        }
    }
    
    public static void Display()
    {
        if(_inst == null)
        {
            // Without this tutorial reference no window is created, and Display returns before
            // touching _inst.
            if(TutWidgetReference.sInstance == null)
            {
                return;
            }
            _inst = CocUIUtility.CreateUI<DailyTaskUI>(null,null);
        }
        
        // Every Display call, new or reused, resets to a loading view: all panels are hidden and
        // only the empty panel shows the loading text.
        _inst.Open(true);
        _inst.TaskPart.SetActive(false );
        _inst.RankPart.SetActive(false);
        _inst.RewardPart.SetActive(false);
        _inst.arrowPart.SetActive(false);
        _inst.emptyPart.SetActive(true);
        _inst.emptyDesp.text = COCLocalization.L.DAILY_LoadingNow;
        
        new EvtGetActivities();
        _inst.isDataReady = false;
	}

    internal void ClearUI()
    {
        TaskPart.SetActive(false );
        RankPart.SetActive(false);
        RewardPart.SetActive(false);
    } 
    
    public static void ShowTask(List<DailyTaskPreData> data)
    {
        if(_inst == null)
            return;
        
        // Children are rebuilt below, so the carousel restarts at the first card.
        _inst.mTaskIndex = 0;
        Transform parent = _inst.gridParent.transform;
        Utility.ClearChildren(parent);

        XCPlayerManager xmp = XCPlayerManager.instance;

        // The event card is created before any task card, so it becomes child 0 and is the first
        // slide.
        int eventCount = xmp.eventDataList.Count;
        if(eventCount > 0)
        {
            DailyEventCard eventCard = CocUIUtility.CreateInstance<DailyEventCard>(_inst.eventCardPrefab, parent);
            eventCard.Init();
        }
        List<DailyTaskPreData> list = xmp.mDailyTaskList;        
        foreach( DailyTaskPreData id in list )
        {
			DailyTaskCard comp = CocUIUtility.CreateInstance<DailyTaskCard >(_inst.dailyTaskCardPrefab, parent);
			comp.Init(id, _inst);
		}
		
		// The NGUI grid lays out the new children on its next update, not right away.
		_inst.gridParent.repositionNow = true;
		
		_inst.TaskPart.SetActive(true);
        _inst.RankPart.SetActive(false);
        // The empty message is shown only when there are neither tasks nor events; otherwise the
        // arrows appear and the title follows the current slide.
        if(list.Count == 0 && eventCount == 0)
        {
            _inst.emptyPart.SetActive(true);
            _inst.emptyDesp.text = COCLocalization.L.DAILY_EmptyTask;
            _inst.arrowPart.SetActive(false);
            _inst.lblTitle.text = COCLocalization.L.DAILY_CurTask;
        }
        else
        {
            _inst.emptyPart.SetActive(false);
            _inst.arrowPart.SetActive(true);
            DailyTaskCard dtCard = _inst.CurrentTaskCard;
            // The title falls back to the event text when the child at mTaskIndex has no
            // DailyTaskCard component.
            _inst.lblTitle.text = dtCard != null ? dtCard.taskName : COCLocalization.L.DAILY_TodayEvent;
        }

		_inst.isDataReady = true;
	}
    
    /// <summary>
    /// Returns null when mTaskIndex is past the last child, for example on an empty grid (0
    /// children, index 0), or when that child is not a task card.
    /// </summary>
    DailyTaskCard CurrentTaskCard
    {
        get
        {
            Transform parent = gridParent.transform;
            int count = parent.childCount;
            if(count <= mTaskIndex)
                return null;
            return parent.GetChild(mTaskIndex).GetComponent<DailyTaskCard>();
        }
    }
    
    /// <summary>
    /// Returns the first task card whose data has the given id; children without a DailyTaskCard
    /// are skipped, and null means no match.
    /// </summary>
    DailyTaskCard FindTaskCard(EFObjectID taskId)
    {
        foreach(Transform tb in gridParent.transform)
        {
            DailyTaskCard dtc = tb.GetComponent<DailyTaskCard>();
            if(dtc != null && dtc.mTaskData.taskID == taskId)
            {
                return dtc;
            }
        }
        return null;
    }
    
    public static void ShowRank(List<TaskRankData> taskRankData, int rankCount)
    {
        if(_inst == null)
            return;
        
        Transform parent = _inst.gridRankParent.transform;
        Utility.ClearChildren(parent);
        
        DailyTaskCard dtCard = _inst.CurrentTaskCard;
        // The single-column layout with guild highlighting is used only when the current slide is
        // the empire melee task and rankCount is not -1; every other case, including a null
        // current card, uses the two-column layout.
        if(dtCard != null && dtCard.mTaskData.taskID == EFObjectID.TASK_EmpireMelee && rankCount != -1)
        {
            GuildInfoData guildInfo = XCPlayerManager.Me.GuildInfo;
            // With no guild, the sentinel "NONE" is compared against each row's unionId in place
            // of a real id.
            string GuildId = guildInfo.HasGuild ? guildInfo.GuildID : "NONE";
            
            _inst.gridRankParent.maxPerLine = 1;
            foreach ( TaskRankData rd in taskRankData)
            {
                DailyRankCardE comp = CocUIUtility.CreateInstance<DailyRankCardE>(_inst.dailyRankCardEPrefab, parent);
                comp.Init(rd, GuildId == rd.unionId);
            }
            _inst.rankCountTips.text = string.Empty;
        }
        else
        {
            _inst.gridRankParent.maxPerLine = 2;
            foreach ( TaskRankData rd in taskRankData)
            {
                DailyRankCard comp = CocUIUtility.CreateInstance<DailyRankCard>(_inst.dailyRankCardPrefab, parent);
                comp.Init(rd);
            }
            // The count tip appears only for a positive rankCount; 0 and negative values leave it
            // blank.
            _inst.rankCountTips.text = rankCount <= 0 ? string.Empty : string.Format( COCLocalization.L.DAILY_RankCountTips, rankCount);
        }
		_inst.gridRankParent.repositionNow = true;
		
		_inst.TaskPart.SetActive(false);
        _inst.RankPart.SetActive(true);
    }
    
    /// <summary>
    /// A cached config is shown at once; otherwise the panels are cleared and an
    /// EvtGetActivitieConfig is constructed with the id cast to int.
    /// </summary>
    public void GetRewardList(EFObjectID taskID)
    {
        DailyTaskConfigData taskData = XCPlayerManager.instance.GetTaskConfigData(taskID);
        if(taskData == null)
        {
            ClearUI();
            new EvtGetActivitieConfig((int)taskID);
        }
        else
            ShowReward(taskData);
    }
    
    public static void ShowReward(DailyTaskConfigData taskData)
    {
        if(_inst == null)
            return;
        
        Transform parent = _inst.gridRewardParent.transform;
        Utility.ClearChildren(parent);
        int style = 0;
        foreach(DailyTaskRewardList rewardList in taskData.rewardList)
        {
            DailyRewardCard comp = CocUIUtility.CreateInstance<DailyRewardCard >(_inst.dailyRewardCardPrefab, parent);
            comp.Init(rewardList);
            // Styles alternate 0, 1, 0, …; the third reward gets 2 % 2 = 0.
            comp.SetStyle(style++ % 2);
        }
        _inst.gridRewardParent.repositionNow = true;
        
        _inst.TaskPart.SetActive(false);
        _inst.RankPart.SetActive(false);
        _inst.RewardPart.SetActive(true);
    }
    
    /// <summary>
    /// Hides all panels and constructs an EvtGetActivitiesRange for the chosen row's union id.
    /// </summary>
    internal static void ShowEmpireWarDetail (TaskRankData data)
    {
        if(_inst == null)
            return;
        
        _inst.ClearUI();
        new EvtGetActivitiesRange(data.unionId);
    }
    
    /// <summary>
    /// Index of the carousel slide in gridParent's children; it includes the leading event card
    /// when one exists.
    /// </summary>
    int mTaskIndex;
    private void _ShowCurrentTask()
    {
        DailyTaskCard dtCard = CurrentTaskCard;
        _inst.lblTitle.text = dtCard != null ? dtCard.taskName : COCLocalization.L.DAILY_TodayEvent;
        Vector3 p = gridParent.transform.localPosition;
        // The grid moves left 800 units per slide (index 2 gives x = -1600) over a 0.3 second
        // tween; only x changes.
        p.x = mTaskIndex * -800;
        TweenPosition.Begin(gridParent.gameObject, 0.3F, p);
    }
    private void NextTask()
    {
        // Wraps forward: with 3 children, index 2 becomes 3 and then 0.
        ++mTaskIndex;
        if(mTaskIndex >= gridParent.transform.childCount)
            mTaskIndex = 0;
        _ShowCurrentTask();
    }
    private void LastTask()
    {
        // Wraps backward: index 0 becomes -1 and then childCount - 1.
        --mTaskIndex;
        if(mTaskIndex < 0)
            mTaskIndex = gridParent.transform.childCount - 1;
        _ShowCurrentTask();
    }

	void OnClickClose()
	{
		Close (true);
        // Destroying the object fires OnDestroy, which nulls _inst, so later static calls do
        // nothing until Display runs again.
        Destroy(gameObject);
	}
    
    void OnClickBack()
    {
        // The rank rows are dropped, and the scroll is reset only while the rank panel is visible,
        // before the view returns to the task panel.
        Utility.ClearChildren(gridRankParent.transform);
        if (RankPart.activeInHierarchy == true)
            rankPanel.ResetPosition();
        TaskPart.SetActive(true);
        RankPart.SetActive(false);
        RewardPart.SetActive(false);
    }

    public void OnHelpClick()
    {
        HelpLog.Init(HelpLog.HelpType.Activity);
    }
    
    public static void CloseSelf()
	{
		if(_inst == null)
			return;
		_inst.OnClickClose();
	}
    
	public static void GotRankReward(EFObjectID taskID)
	{
		if(_inst == null)
			return;
		DailyTaskCard dtc = _inst.FindTaskCard(taskID);
		if(dtc != null)
		{
			// The status is set before the button refresh so that the refresh reads the new value.
			dtc.mTaskData.status = 1;
			dtc.UpdateGetRankRewardButton();
		}
	}
	
    public static void GotTaskReward(EFObjectID taskID, int leftBox)
	{
		if(_inst == null)
			return;
        
		DailyTaskCard dtc = _inst.FindTaskCard(taskID);
		if(dtc != null)
		{
			// The score becomes the boxes already taken: with 5 total boxes and 2 left, lastScore
			// is 3.
			dtc.mTaskData.lastScore = dtc.mTotleBox - leftBox;
			dtc.UpdateGetRankTaskButton(leftBox);
		}
	}
    void OnDestroy()
    {
        _inst = null;
    }
}
/// <summary>
/// One rank row; unionId is also compared with the player's guild id in ShowRank to mark the
/// player's own guild.
/// </summary>
public class TaskRankData
{
	public int rank;
	public int score;
    public string nickName;
    public string unionId;
    public string unionName;
    public int unionFlag;
}
