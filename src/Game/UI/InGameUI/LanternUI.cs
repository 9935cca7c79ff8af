/*
 * Opens a question panel in one of two modes: multiple choice with up to four answer buttons, or
 * free text input. Picking button n, or submitting non-empty text, creates an EvtAnswerLantern
 * with the question id and the answer, and its callback closes the panel. Submitting empty text
 * shows a tip and sends nothing.
 */
using System;
using ValvaTix;
using UnityEngine;
public class LanternUI : CocUIBase
{
	public UILabelEx lblQuestion;
	public UILabelEx[] lblAnswer;
	public GameObject[] objBtn; 
	public UICenterGrid centerGrid;
	public GameObject selectPart;
	public GameObject fillPart;
	public UIInput txtInput;

	int mID;

	public void Init(int id, string qustionString, string[] answerString)
	{
		Open(true);
		lblQuestion.text = qustionString;
		mID = id;
		// All four buttons are hidden first, so only as many as there are answers reappear;
		// answerString may hold at most four entries.
		for(int i=0;i<4;i++)
		{
			objBtn[i].SetActive(false);
		}
		for(int i=0;i<answerString.Length;i++)
		{
			lblAnswer[i].text = answerString[i];
			objBtn[i].name = UnityEngine.Random.Range(0,10).ToString();
			objBtn[i].SetActive(true);
		}
		centerGrid.sorted = true;
		centerGrid.repositionNow = true;
		selectPart.SetActive(true);
		fillPart.SetActive(false);
	}

	/// <summary>
	/// This mode does not use answerString.
	/// </summary>
	public void Init(int id, string qustionString, string answerString)
	{
		Open(true);
		lblQuestion.text = qustionString;
		mID = id;
		for(int i=0;i<4;i++)
		{
			objBtn[i].SetActive(false);
		}
		selectPart.SetActive(false);
		fillPart.SetActive(true);
	}

	void OnClickClose()
	{
		// Only deactivates the GameObject, while an answer's callback goes through Close instead.
		gameObject.SetActive(false);
	}

	void OnClick01()
	{
		OnClickClaim(1);
	}

	void OnClick02()
	{
		OnClickClaim(2);
	}
	
	void OnClick03()
	{
		OnClickClaim(3);
	}
	
	void OnClick04()
	{
		OnClickClaim(4);
	}

	/// <summary>
	/// The index counts from 1, matching the OnClick01 to OnClick04 handlers.
	/// </summary>
	void OnClickClaim(int index)
	{
		new EvtAnswerLantern(mID, index, OnClickClaimCallBack);
	}

	void OnClickClaimCallBack()
	{
		Close();
	}

	void OnClickSubmit()
	{
		string answer = txtInput.text;
		if(string.IsNullOrEmpty(answer))
		{
			EFGlobal.instance.popupTips.PushTip(COCLocalization.L.WM_InvoidAnswer, Color.red);
			return;
		}
		new EvtAnswerLantern(mID, answer, OnClickClaimCallBack);
	}
}
