/*
 * Fills one member row of the empire list from a GuildMemberDetailData record and routes taps and
 * drags on the row to the parent screen through mMessageReceiver. Init stores the record, fills
 * the labels, picks a row style, places the menu icon and, only on the MyEmpire page, works out
 * the last-seen text. OnClick sends the stored record, so Init must run before it.
 */
using UnityEngine;
using EZProtocol;

public class EmpireMemberCardUI : EmpireDetailCardUI
{
	public UILabel	m_Job;
	public UILabel	m_Index;
	public Transform m_MenuIcon;
	public UILabel	m_TroopsDonate;
	public UILabel	m_TroopsReceive;
	public UILabel m_Stars;
	public UILabel	m_LblMedal;
	public UILabel	m_lblDonate;
	public UILabel	m_LeftTime;
	public UILabel	m_APc;
	public UISprite	m_Logo;
	private GuildMemberDetailData mData;

	public void Init(EmpireAndRankUI root, GuildMemberDetailData data, int index,
	                 ref int remainKnightCount)
	{
		mData = data;
		
		int level = EFUtility.PlayerExp2Level (data.Exp);
		
		Init (data.NickName, null, level, data.ReputationPoint, root);
		LogoData.Instance.SetLogoDataIcon(m_Logo, data.LogoID);
		m_Job.text = CocUIUtility.ConvertJob (data.Job);
		m_Index.text = (index + 1).ToString ();
		m_TroopsDonate.text = string.Format (COCLocalization.L.IET_TROOPS_DONATE, data.TroopsDonated.ToString ());
		m_TroopsReceive.text = string.Format (COCLocalization.L.IET_TROOPS_RECEIVE, data.TroopsReceived.ToString ());
		
		m_Stars.text = data.Pep.ToString ();
		m_LblMedal.text = data.Medal.ToString();
		m_lblDonate.text = data.Donate.ToString();
		m_APc.text = data.APc.ToString();
		// Style index alternates 0 and 1 by row parity; the local player's own row uses style 2
		// and hides the menu icon.
		int idx = index % 2;
		
		if(data.UID == XCPlayerManager.instance.Player.GUID){
			idx = 2;
			m_MenuIcon.gameObject.SetActive(false);
		}else{
			m_MenuIcon.gameObject.SetActive(true);
			Vector3 eyepos = m_MenuIcon.localPosition;
			Transform tmp = m_MainName.cachedTransform;
			
			// Puts the icon 10 units right of the name's drawn width, which is its local scale
			// times its relative size.
			m_MenuIcon.localPosition = new Vector3 (tmp.localPosition.x + (tmp.localScale.x * m_MainName.relativeSize.x) + 10.0f, 
			                                        eyepos.y, eyepos.z);
		}
		SetStyle (idx);
		
		// Player Left Time
		
		if (mMessageReceiver.CurrentPage == EmpireAndRankUI.Page.MyEmpire) {
			m_LeftTime.gameObject.SetActive(true);
			// LastLeftTime 1 shows as online, and -1 as the week-or-more text; any other value is
			// treated as a timestamp.
			if(data.LastLeftTime == 1)
			{
				m_LeftTime.color = new Color(0.855f,0.0f,0.0f);
				m_LeftTime.text = COCLocalization.L.IET_Online;
			}								
			else
			{
				m_LeftTime.color = new Color(0.502f,0.502f,0.502f);
				if(data.LastLeftTime == -1)
				{
					m_LeftTime.text = COCLocalization.L.IET_LeftTimeWeek;	
				}								
				else
				{
					// Elapsed minutes: for example, 7200 seconds gives 120, so the hour text shows
					// 2. Under a minute gives 0, which is shown as 1; 10080 minutes is seven days.
					int min = (int)(EFGlobal.ServerTimeStamp - data.LastLeftTime) / 60;
					if(min < 60)
					{
						m_LeftTime.text = string.Format(COCLocalization.L.IET_LeftTimeMin,(min < 1) ? 1: min);	
					}								
					else if(min < 60 * 24)
					{
						m_LeftTime.text =  string.Format(COCLocalization.L.IET_LeftTimeHour,min / 60);	
					}								
					else if(min < 10080)
					{
						m_LeftTime.text = string.Format(COCLocalization.L.IET_LeftTimeDay,min / 60 / 24);	
					}								
					else
					{
						m_LeftTime.text = COCLocalization.L.IET_LeftTimeWeek;
					}
				}
			}
		} else {
			m_LeftTime.gameObject.SetActive(false);			
		}
	}

	public void OnClick()
	{
		EmpirePopupUI.sClickPosition = this.transform.position;
		mMessageReceiver.SendMessage("OnShowPopup",mData);
	}

	public void OnDrag()
	{
		// DontRequireReceiver keeps Unity from logging an error when no component handles
		// HidePopup.
		mMessageReceiver.SendMessage("HidePopup",SendMessageOptions.DontRequireReceiver);
	}

}
