/*
 * Shows one tier of the rank table when Start runs, so tournamentIndex must be set before then.
 */
using UnityEngine;

public class TournamentDetailCard : MonoBehaviour 
{
    public int tournamentIndex;
    public UISprite rankIcon;
    public UILabelEx rankName;
    public UILabelEx rankRepution;

	#region Develop
	
	// Use this for initialization
	void Start () 
    {
        // Integer division groups four indexes per tier: indexes 1 to 4 give idx 0, so the sprite
        // is "V2-Rank1" and the key is "DAILY_Rank0"; index 5 gives idx 1.
        int idx = (tournamentIndex - 1) / 4;
        rankIcon.spriteName = "V2-Rank" + (idx + 1);
        rankIcon.MakePixelPerfect();
        rankName.text = COCLocalization.L.GetString("DAILY_Rank" + idx);
		int reput = (int)TournamentAssets.Instance.tournamentData[tournamentIndex].ReputitonRequire;
        rankRepution.text = reput.ToString();
	}
	
	#endregion
}
