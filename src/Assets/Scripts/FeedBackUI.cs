/*
 * A feedback panel with a submit view and a history view. Start registers snsReceived with
 * WorseAgent and OnDestroy removes it; that callback handles both the report list response and the
 * send confirmation. Enabling the panel and opening the history both call GetReports. When the
 * list arrives, one row is rebuilt per feedback entry and the first entry is selected, or a
 * no-feedback message is shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class FeedBackUI : MonoBehaviour {

	public GameObject HistoryFeedBack;
	public GameObject CommitFeedBack;
	public UIInput inputContext;
	public GameObject FeedbackInfo;
	public GameObject HistoryParent;
	public UILabel displayContext;
	public UILabel displayDealResult;
	public UILabel unReadNum;
	public GameObject newLogo;

	int selectIndex = 0;
	string inputString;
	string nameString;

	List<FeedBackInfo> listInfo = new List<FeedBackInfo>();

	void Start () {
		
		WorseAgent.AddListener(this, snsReceived);
		CommitFeedBack.SetActive(true);
		HistoryFeedBack.SetActive(false);
		newLogo.SetActive(false);
	}

	void OnEnable()
	{
		if(EFGlobal.instance != null)
		{
			// The hardware id is the fallback name; a nickname from the player manager replaces
			// it.
			nameString = EFGlobal.GetHardID();
		}
		if(XCPlayerManager.instance != null)
		{
			if(XCPlayerManager.instance.Player != null)
			{
				nameString = XCPlayerManager.instance.Player.GetNickName();
			}
			else
			{
				nameString = XCPlayerManager.instance.Player.DT_ID;
			}
		}
		if(EFGlobal.instance != null)
		{
			EFGlobal.instance.GetReports();
		}
	}

	void OnDestroy()
	{
		if(WorseAgent.IsCreated)
			WorseAgent.RemoveListener(this);
	}

	void Update () {
		
	}

	public bool snsReceived(WWWObject evt)
	{
        SendReportEvent sre = null;

		if(evt is GetReportsEvent)
		{
			int unreadNum = EFGlobal.instance.GetUnreadReportNum();
			if(unreadNum > 0)
			{
				newLogo.SetActive(true);
				unReadNum.text = unreadNum.ToString();
			}
			// Old rows are destroyed and listInfo is cleared, so row indices match
			// feedbackDataList positions; rows are placed 40 units apart at y = 0, -40, -80, and
			// so on.
			int posY = 0;
			foreach(Transform child in HistoryParent.transform)
			{
				Destroy(child.gameObject);
			}
			listInfo.Clear();
			for(int i=0 ; i<XCPlayerManager.instance.feedbackDataList.Count ; i++)
			{
				FeedbackData fd = XCPlayerManager.instance.feedbackDataList[i];
				GameObject info = Instantiate(FeedbackInfo) as GameObject;
				info.transform.parent = HistoryParent.transform;
				info.transform.localPosition = new Vector3(0,posY,0);
				info.transform.localScale = new Vector3(1,1,1);
				FeedBackInfo cinfo = info.GetComponent<FeedBackInfo>();
                System.DateTime gameOrgin = new System.DateTime(1970,1,1);
                // TimeStamp counts seconds from 1970-01-01, and each second is 10,000,000 ticks,
                // so 86400 gives 1970-01-02; ToLocalTime treats this unspecified-kind value as
                // UTC.
                System.DateTime chinaTime = new System.DateTime(fd.TimeStamp * 10000000L + gameOrgin.Ticks);
				string chinaDateTime = chinaTime.ToLocalTime().ToShortDateString() + "   " + chinaTime.ToLocalTime().ToShortTimeString();
				listInfo.Add(cinfo);				
				cinfo.InitTitle(i , chinaDateTime , fd.isRead , fd.isDealed , gameObject);
				posY -= 40;
			}
			if(XCPlayerManager.instance.feedbackDataList.Count > 0)
			{
				// Selecting the first entry fills the detail labels and highlights row 0.
				FeedbackInfoClick(0);
			}
			else
			{
				displayContext.text = COCLocalization.L.GetString(COCLocalization.L.MSG_NOFEEDBACK);
				displayDealResult.text = "";
			}
		}
		else if(evt is SendReportEvent)
		{
			sre = evt as SendReportEvent;
			sre.getData();
			EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.MSG_FINISHFEEDBACK);
			inputContext.text = "";
		}
		return true;
	}

	/// <summary>
	/// Shows the reason for the chosen entry. A handled entry also shows its result in green and is
	/// marked read and saved; an unhandled one shows the waiting text. The chosen row keeps its
	/// normal colour and all other rows are greyed.
	/// </summary>
	void FeedbackInfoClick(int titleIndex)
	{
		FeedbackData fd = XCPlayerManager.instance.feedbackDataList[titleIndex];
		displayContext.text = fd.reason;
		if(fd.isDealed)
		{
			displayDealResult.text = "[00FF00]" +  fd.dealResult + "[-]";
			fd.isRead = true;
			int surplusNum = XCSaveDataManager.instance.SaveReadReportData();
			// The badge is hidden only when no unread entries remain.
			if(surplusNum == 0)
			{
				newLogo.SetActive(false);
				unReadNum.text = surplusNum.ToString();
			}
		}
		else
		{
			displayDealResult.text = COCLocalization.L.MSG_WAITING;
		}
		for(int i=0 ;i<listInfo.Count ; i++)
		{
			if(i == titleIndex)
			{
				listInfo[i].ChangeTextColor(true);
			}
			else
			{
				listInfo[i].ChangeTextColor(false);
			}
		}
	}

	void OnClickClose()
	{
		gameObject.SetActive(false);
	}

	void OnClickBack()
	{
		CommitFeedBack.SetActive(true);
		HistoryFeedBack.SetActive(false);
		int unreadNum = EFGlobal.instance.GetUnreadReportNum();
		if(unreadNum > 0)
		{
			newLogo.SetActive(true);
			unReadNum.text = unreadNum.ToString();
		}
	}

	void OnClickHistory()
	{
		CommitFeedBack.SetActive(false);
		HistoryFeedBack.SetActive(true);
		EFGlobal.instance.GetReports();
	}

	/// <summary>
	/// Whitespace-only input is rejected with a prompt; otherwise the trimmed text is sent with the
	/// player id and the name chosen in OnEnable.
	/// </summary>
	void OnClickSubmit()
	{    
		if(!IsInvaildString(inputContext.text))
		{
			inputString = inputContext.text.Trim();
			EFGlobal.instance.SendReport(selectIndex,inputString,XCPlayerManager.instance.Player.DT_ID , nameString);
		}
		else
		{
			EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.MSG_INPUTFEEDBACK);
		}
	}

   /// <summary>
   /// True for null, empty or whitespace-only text.
   /// </summary>
   bool IsInvaildString(string str )
    {
		return string.IsNullOrEmpty(str) || str.Trim().Length == 0;
    }
}
