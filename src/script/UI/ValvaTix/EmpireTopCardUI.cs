/*
 * Draws one row of the guild ranking on top of EmpireDetailCardUI's common card: rank, a medal for
 * places 1 to 3, rank movement, member count and a row style. Movement and the empire point icon
 * appear only in the top-empire list; otherwise the keep icon and the active point icon show. A
 * click forwards the row's GuildRankData through SendMessage as OnViewEmpireDetail.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////

public class EmpireTopCardUI : EmpireDetailCardUI 
{
	public UILabel 		m_Rank;
	public GameObject 	m_RankRiseIcon;
	public UILabel	 	m_RankRiseLabel;
	public GameObject 	m_RankFallIcon;
	public UILabel	 	m_RankFallLabel;
	public GameObject 	m_RankKeepIcon;

	public UILabel 		m_Members;
	public UISprite 	m_Medal;

	private GuildRankData mData;

	public GameObject	empirePoint;
	public GameObject	avtievePoint;

	////////////////////////////////////////////////////////////////////////////
	// UI Event
	////////////////////////////////////////////////////////////////////////////
	
	public void Init(EmpireAndRankUI root, GuildRankData data, int index, bool isTopEmpire)
	{
		mData = data;

		Init(data.GuildName, "ES" + data.BannerId.ToString(), data.Level, data.ReputationPoint, root);

		m_Rank.text = data.Rank.ToString();
		if(data.Rank <= 3)
		{
			m_Medal.gameObject.SetActive(true);
			m_Medal.spriteName = "V2-IconMedal"+data.Rank.ToString();
		}
		else
		{
			m_Medal.gameObject.SetActive(false);
		}

		if(isTopEmpire)
		{
			// A positive change means the rank number grew, so the guild dropped. An OldRank of -1
			// means there is no previous rank and counts as unchanged. Example: old 5 and new 2
			// give -3, which shows the rise icon with 3.
			int changeRank = data.Rank - data.OldRank;
			if(changeRank==0 || data.OldRank==-1)
			{
				m_RankRiseIcon.SetActive(false);
				m_RankRiseLabel.gameObject.SetActive(false);
				m_RankFallIcon.SetActive(false);
				m_RankFallLabel.gameObject.SetActive(false);
				m_RankKeepIcon.SetActive(true);
			}
			else if(changeRank > 0)
			{
				m_RankRiseIcon.SetActive(false);
				m_RankRiseLabel.gameObject.SetActive(false);
				m_RankFallIcon.SetActive(true);
				m_RankFallLabel.gameObject.SetActive(true);
				m_RankKeepIcon.SetActive(false);
				m_RankFallLabel.text = changeRank.ToString();
			}
			else
			{
				m_RankRiseIcon.SetActive(true);
				m_RankRiseLabel.gameObject.SetActive(true);
				m_RankFallIcon.SetActive(false);
				m_RankFallLabel.gameObject.SetActive(false);
				m_RankKeepIcon.SetActive(false);
				m_RankRiseLabel.text = (-changeRank).ToString();
			}
		}
		else
		{
			m_RankRiseIcon.SetActive(false);
			m_RankRiseLabel.gameObject.SetActive(false);
			m_RankFallIcon.SetActive(false);
			m_RankFallLabel.gameObject.SetActive(false);
			m_RankKeepIcon.SetActive(true);
		}
		
		m_Members.text =string.Format(COCLocalization.L.IET_MEMBERS, data.MemberCount.ToString(), data.MaxCount.ToString());
		// Rows alternate between style 0 and style 1 by index parity, and the player's own guild
		// always gets style 2.
		int style = index % 2;
		if (data.GuildID == XCPlayerManager.instance.Player.GuildInfo.GuildID)
		{
			style = 2;
		}
		SetStyle(style);

		if(isTopEmpire)
		{
			empirePoint.SetActive(true);
			avtievePoint.SetActive(false);
		}
		else
		{
			empirePoint.SetActive(false);
			avtievePoint.SetActive(true);
		}
	}
	
	
	////////////////////////////////////////////////////////////////////////////
	// UI Event
	////////////////////////////////////////////////////////////////////////////
	
	public void OnClick()
	{
		mMessageReceiver.SendMessage("OnViewEmpireDetail", mData);
	}
}
