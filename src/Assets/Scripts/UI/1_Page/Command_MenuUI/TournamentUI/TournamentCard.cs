/*
 * Fills one leaderboard row from a TournamentRankData entry: the rank, name, head icon, a level
 * derived from experience, the reputation and, when the player is in a union, its name and flag.
 * The row is tinted blue for the local player and grey for everyone else. One of three markers
 * shows how the rank moved since the last ranking.
 */
using UnityEngine;

public class TournamentCard : MonoBehaviour 
{
	public UILabel rank;
	public UILabel playerName;
	public UISprite playerIcon;
	public UILabel playerReput;
	public UILabel playerLevel;
	public GameObject empireObject;
	public UILabel empireName;
	public UISprite empireIcon;
	public UISprite backGround;
	public GameObject m_RankRiseIcon;
	public UILabel m_RankRiseLabel;
	public GameObject m_RankFallIcon;
	public UILabel m_RankFallLabel;	
	public GameObject m_RankKeepIcon;
	#region Develop
	
	public void Init(TournamentRankData data)
	{
		rank.text = data.curRank.ToString();
		playerName.text = data.nickName;

        LogoDataPreDefineData LogoData = global::LogoData.Instance.GetLogoData(data.headIcon);
        playerIcon.spriteName = LogoData.spriteIcon;
        playerIcon.MakePixelPerfect();

        playerLevel.text = EFUtility.PlayerExp2Level(data.exp).ToString();
        playerReput.text = data.repution.ToString();
		
        // A null unionID is not equal to string.Empty, so only an empty id hides the union group.
        if(data.unionID != string.Empty)
		{
			empireObject.SetActive(true);	
			empireName.text = data.unionName;
			empireIcon.spriteName = "ES" + data.unionFlag;
		}
		else
		{
			empireObject.SetActive(false);	
		}
		
        if(data.uid == XCPlayerManager.instance.Player.GUID)
		{
			backGround.color = new Color(94.0f/255.0f,144.0f/255.0f,212.0f/255.0f,137.0f/255.0f);
		}
		else
		{
			backGround.color = new Color(152.0f/255.0f,152.0f/255.0f,152.0f/255.0f,54.0f/255.0f);
		}

		// A larger rank number is a worse position, so a positive diff is a fall: lastRank 3 and
		// curRank 5 give diff 2, which shows the fall marker with "2". A lastRank of -1 means
		// there is no previous rank, so the keep marker shows.
		int diff = data.curRank - data.lastRank;
		if(diff == 0 || data.lastRank == -1)
		{
			m_RankRiseIcon.SetActive(false);
			m_RankRiseLabel.gameObject.SetActive(false);
			m_RankFallIcon.SetActive(false);
			m_RankFallLabel.gameObject.SetActive(false);
			m_RankKeepIcon.SetActive(true);
		}
		else if (diff > 0)
		{
			m_RankRiseIcon.SetActive(false);
			m_RankRiseLabel.gameObject.SetActive(false);
			m_RankFallIcon.SetActive(true);
			m_RankFallLabel.gameObject.SetActive(true);
			m_RankKeepIcon.SetActive(false);
			m_RankFallLabel.text = diff.ToString();
		}
		else
		{
			m_RankRiseIcon.SetActive(true);
			m_RankRiseLabel.gameObject.SetActive(true);
			m_RankFallIcon.SetActive(false);
			m_RankFallLabel.gameObject.SetActive(false);
			m_RankKeepIcon.SetActive(false);
			// The diff is negated so a rise shows a positive count: moving from 6 to 2 gives diff
			// -4, which shows "4".
			m_RankRiseLabel.text = (-diff).ToString();
		}
	}


	#endregion
}
