/*
 * Shows one rank the player has reached. It is labelled current in green when it equals the
 * player's tournament rank, and ascended in grey otherwise.
 */
using UnityEngine;

public class TournamentLevelCard : MonoBehaviour 
{
    public TournamentIcon rankIcon;
    public UILabelEx rankName;
    public UILabelEx rankStatus;

	#region Develop
	
	public void Init(int rank)
	{
        rankIcon.SetIcon(rank);
        rankName.text = TournamentAssets.Instance.GetRankText(rank);

        if(rank ==  XCPlayerManager.instance.Player.mTournamentRank)
        {
            rankStatus.text = COCLocalization.L.DAILY_TourCur;
            // The three-argument Color keeps alpha at 1.
            rankStatus.color = new Color(26.0f / 255.0f, 135.0f / 255.0f, 0.0f);
        }
        else
        {
            rankStatus.text = COCLocalization.L.DAILY_TourAscended;
            rankStatus.color = new Color(64.0f / 255.0f, 64.0f / 255.0f, 64.0f / 255.0f);
        }
    }
	
	#endregion
}
