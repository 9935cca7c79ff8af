/*
 * Renders one challenge-ranking row and handles its clicks. Init fills the shared card fields, the
 * medal, the rank-change arrows and the server name, then chooses between a challenge button, a
 * status message or a discount tip. mData is set in Init and is what the popup and a confirmed
 * challenge use, so Init must run before any click. OnClickChallenge prices the challenge and asks
 * for confirmation, and ClickChallengeHandle starts the battle only on yes.
 */
using UnityEngine;
using EZProtocol;

public class EmpireChallengeCard : EmpireDetailCardUI
{
	public UILabel	m_Rank;
	public GameObject m_RankRiseIcon;
	public UILabel	m_RankRiseLabel;
	public GameObject	m_RankFallIcon;
	public UILabel	m_RankFallLabel;
	public GameObject m_RankKeepIcon;
	public Transform m_MenuIcon;

	public UILabelEx m_EmpireName;
	public UISprite m_Medal;
	public UILabelEx m_ServerName;
	public UISprite m_Logo;
	public GameObject	m_ChallengeButton;
	public UILabelEx m_ChallengeMax;
	public UILabelEx	m_DisTips;
	private ChallengeRankData mData;

	public void Init(EmpireAndRankUI root,ChallengeRankData data, int index)
	{
		mData = data;
		int level = EFUtility.PlayerExp2Level (data.Exp);
		
		// The banner is "ES" plus the banner id only when the entry has a guild; a null banner
		// makes the base Init hide the icon.
		Init (data.NickName,
		      data.GuildID == null ? null : "ES" + data.BannerId.ToString (),
		      level,
		      data.ReputationPoint, root);
		LogoData.Instance.SetLogoDataIcon(m_Logo, data.LogoID);
		m_Rank.text = data.Rank.ToString ();
		
		// Ranks 1 to 3 get a medal sprite whose name ends in the rank, so rank 2 gives
		// V2-IconMedal2.
		if(data.Rank <= 3){
			m_Medal.gameObject.SetActive(true);
			m_Medal.spriteName = "V2-IconMedal" + data.Rank.ToString ();
		}else{
			m_Medal.gameObject.SetActive(false);
		}
		
		// A positive delta means the rank number grew, so the entry dropped. Rank 5 with OldRank 3
		// gives 2 and shows the fall label 2, while Rank 3 with OldRank 5 gives -2, shown as rise
		// 2. OldRank -1 counts as no change.
		int rankDelta = data.Rank - data.OldRank;
		
		if(rankDelta == 0 || data.OldRank == -1)
		{
			m_RankRiseIcon.SetActive(false);
			m_RankRiseLabel.gameObject.SetActive(false);
			m_RankFallIcon.SetActive(false);
			m_RankFallLabel.gameObject.SetActive(false);
			m_RankKeepIcon.SetActive(true);
		}
		else if(rankDelta > 0)
		{
			m_RankRiseIcon.SetActive(false);
			m_RankRiseLabel.gameObject.SetActive(false);
			m_RankFallIcon.SetActive(true);
			m_RankFallLabel.gameObject.SetActive(true);
			m_RankKeepIcon.SetActive(false);
			m_RankFallLabel.text = rankDelta.ToString();
		}
		else
		{
			m_RankRiseIcon.SetActive(true);
			m_RankRiseLabel.gameObject.SetActive(true);
			m_RankFallIcon.SetActive(false);
			m_RankFallLabel.gameObject.SetActive(false);
			m_RankKeepIcon.SetActive(false);
			m_RankRiseLabel.text = (-rankDelta).ToString();
		}
		
		m_EmpireName.text = data.GuildID == null ? string.Empty : data.GuildName;
		
		// Puts the menu icon 20 units right of the name's scaled width and keeps the icon's own y
		// and z.
		Vector3 eyepos = m_MenuIcon.localPosition;
		Transform tmp = m_MainName.cachedTransform;
		
		float xPos = tmp.localPosition.x + (tmp.localScale.x * m_MainName.relativeSize.x) + 20.0f;
		m_MenuIcon.localPosition = new Vector3 (xPos, eyepos.y, eyepos.z);
		
		int idx = index % 2;
		
		m_ServerName.text = EFUtility.GetServerName (data.ServerId);
		
		m_ChallengeMax.gameObject.SetActive(false);
		m_ChallengeButton.SetActive(false);
		m_DisTips.gameObject.SetActive(false);
		if(XCPlayerManager.instance.challengeFlag)
		{
			// A challenge is offered only when the viewer is listed, the entry is within the
			// configured rank limit, and both sides pass the honour check.
			if(root.isSelfInRank () && data.Rank <= GameSettingAssets.Instance.ChallengeGlobalRank 
			   && CheckChallengeHonour(data))
			{
				if(data.CanBeAttacked)
				{
					m_ChallengeMax.gameObject.SetActive(false);
					m_ChallengeButton.SetActive(true); 
					DiscntEventData disc = XCPlayerManager.instance.GetChallengeDiscount();
					if(disc == null)
					{
						m_DisTips.gameObject.SetActive(false);
					}
					else
					{
						m_DisTips.gameObject.SetActive(true);
						// Type 0 shows the value as a fixed price. Other types divide it by 10 and
						// keep one significant digit, so 80 becomes 8.
						if(disc.discountType == 0)
						{
							m_DisTips.text = string.Format(COCLocalization.L.DAILY_ChallengeBuyTipFix, disc.discountValue);
						}
						else
						{
							m_DisTips.text = string.Format(COCLocalization.L.DAILY_ChallengeTips,((int)(disc.discountValue) / 10.0f).ToString ("G1"));
						}
					}
				}
				else
				{
					m_ChallengeMax.gameObject.SetActive(true);
					m_ChallengeMax.text = COCLocalization.L.IET_ChallengeMax;
					m_ChallengeButton.SetActive(false);
				}
				
				// Any other member of the viewer's own guild gets the union message instead of a
				// button, which overrides the result above.
				if(XCPlayerManager.instance.Player.GuildInfo != null
				   && data.GuildID == XCPlayerManager.instance.Player.GuildInfo.GuildID
				   && data.UID != XCPlayerManager.instance.Player.GUID)
				{
					m_ChallengeMax.gameObject.SetActive(true);
					m_ChallengeMax.text = COCLocalization.L.IET_ChallengeUnion;
					m_ChallengeButton.SetActive(false);
				}
			}
			else
			{
				m_ChallengeButton.SetActive(false);
				m_ChallengeMax.gameObject.SetActive(false);
			}	
		}
		else
		{
			m_ChallengeButton.SetActive(false);
			m_ChallengeMax.gameObject.SetActive(false);
		}
		
		// The viewer's own row always uses style 2 and never shows the challenge button, whatever
		// was set above.
		if(data.UID == XCPlayerManager.instance.Player.GUID)
		{
			idx = 2;
			m_ChallengeButton.SetActive(false);
		}
		
		SetStyle (idx);
	}
	
	/// <summary>
	/// True only when both the viewer's achievement points and the entry's reputation exceed 3000.
	/// </summary>
	bool CheckChallengeHonour(ChallengeRankData data)
	{
		if(XCPlayerManager.instance.Player.GetAcheivePoint()>3000 && data.ReputationPoint>3000)
			return true;
		return false;
	}

	void OnClick()
	{
		EmpirePopupUI.sClickPosition = this.transform.position;
		mMessageReceiver.SendMessage("OnShowPopup",mData);
	}

	public void OnDrag()
	{
		mMessageReceiver.SendMessage("HidePopup",SendMessageOptions.DontRequireReceiver);
	}
	
	void OnClickChallenge()
	{
		if(XCPlayerManager.instance.challengeLeftTimes > 0)
		{
			// The cost depends on how many challenges are used: with ChallengeMax 5 and 3 left,
			// ChallengeCost[2] is taken.
			int challengeCost = GameSettingAssets.Instance.ChallengeCost[GameSettingAssets.Instance.ChallengeMax-XCPlayerManager.instance.challengeLeftTimes];
			DiscntEventData tempData = XCPlayerManager.instance.GetChallengeDiscount();
			if( tempData != null)
			{
				// A type 0 discount replaces the cost. Any other type is a percent, rounded up, so
				// a cost of 50 at 75 gives ceil(37.5) = 38.
				if(tempData.discountType == 0)
				{
					challengeCost = (int)(tempData.discountValue);
				}
				else
				{
					challengeCost = Mathf.CeilToInt(challengeCost * (int)(tempData.discountValue) / 100.0f); 
				}
				EFGlobal.instance.dialogUI.InitComplex (new DialogUI.deResult (ClickChallengeHandle), 
				                                        string.Format(COCLocalization.L.IBT_ChallengeBuyTip, "[00ff00]" + challengeCost + "[-]") );
			}
			else
			{
				EFGlobal.instance.dialogUI.InitComplex (new DialogUI.deResult (ClickChallengeHandle), 
				                                        string.Format(COCLocalization.L.IBT_ChallengeBuyTip, challengeCost) );
			}
		}
		else
		{
			EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_ChallMaxTime);
		}
	}

	void ClickChallengeHandle(bool ret)
	{
		if(ret)
		{
			EFGameManager.instance.StartChallengeBattle (mData.UID, false);
		}
	}

}
