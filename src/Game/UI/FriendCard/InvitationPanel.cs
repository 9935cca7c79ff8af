/*
 * Runs a friend-invitation panel with a text input and a submit button that allows one request
 * every 10 seconds. Init turns submission off when friend data is missing or the friend list is
 * full. It starts a cooldown if the last request was under 10 seconds ago, and otherwise turns
 * submission on. The class is its own coroutine: DisableSubmit(true) starts it, and each step, one
 * real-time second apart, shows the seconds left until the cooldown ends and the button is turned
 * back on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ValvaTix;

public class InvitationPanel : FriendCardUIBase, System.Collections.IEnumerator
{
	public UIInput m_Input;
	public UIDisabled m_BtnSubmit;
	public UILabel m_SubmitText;

	bool IEnumerator.MoveNext()
	{
		FriendData fd = XCPlayerManager.instance.FriendData;
		if(fd != null)
		{
			// Seconds left in the cooldown: a request sent at 100.0, checked at 103.6, leaves 6.4,
			// shown rounded as 6. Returning false ends the coroutine; with no friend data it ends
			// without turning the button back on.
			float t = 10f - Time.realtimeSinceStartup + fd.SendRequestTime;
			if(t > 0f)
			{
				m_SubmitText.text = string.Format(COCLocalization.L.OM_LeftTime, Mathf.RoundToInt(t).ToString());
				return true;
			}
			else
			{
				EnableSubmit();
			}
		}
		return false;
	}

	object IEnumerator.Current
	{
		get
		{
			// A new real-time wait is returned at each step, so the countdown is not affected by
			// Time.timeScale.
			return new WaitForSecondsRealtime(1f);
		}
	}

	void IEnumerator.Reset()
	{
	}

	public void Init(UIDraggablePanel dgbPnl)
	{
		GetComponent<UIDragPanelContents>().draggablePanel = dgbPnl;
		FriendData fd = XCPlayerManager.instance.FriendData;
		if(fd == null || fd.Friends.Count >= (int)GameSettingAssets.Instance.FriendMax)
		{
			DisableSubmit();
		}
		else if(Time.realtimeSinceStartup - fd.SendRequestTime < 10f)
		{
			DisableSubmit(true);
		}
		else
		{
			EnableSubmit();
		}

		m_Input.validator = Validator;
	}

	/// <summary>
	/// Accepts only lowercase ASCII letters and digits; returning '\0' rejects the typed character.
	/// </summary>
	char Validator(string t, char c)
	{
		if(c >= 'a' && c <= 'z') return c;
		if(c >= '0' && c <= '9') return c;
		return '\0';
	}

	void OnClickSubmit()
	{
		OnSubmit(m_Input.text);
	}

	void OnSubmit(string text)
	{
		FriendData fd = XCPlayerManager.instance.FriendData;
		float time = Time.realtimeSinceStartup;
		// The cooldown is checked here too, not only through the disabled button.
		if(fd == null || time - fd.SendRequestTime < 10f)
		{
			return;
		}
		// Recorded before the request is created, so the countdown started by DisableSubmit
		// measures from this moment.
		fd.SendRequestTime = time;
		new EvtFriendRequest(text);

		DisableSubmit(true);
		m_Input.text = string.Empty;
	}

	void EnableSubmit()
	{
		m_BtnSubmit.Enable();
		m_SubmitText.text = COCLocalization.L.OM_INVITATION_SUBMIT;
		m_Input.enabled = true;
	}

	void DisableSubmit(bool needcd = false)
	{
		m_BtnSubmit.Disable();
		m_Input.enabled = false;
		if(needcd)
		{
			StartCoroutine(this);
		}
		else
		{
			m_SubmitText.text = COCLocalization.L.OM_INVITATION_SUBMIT;
		}
	}
}
