/*
 * Maps a tournament rank index to a tier sprite and a Roman numeral sub-level, and index 0 shows
 * the sprite alone.
 */
using UnityEngine;

public class TournamentIcon : MonoBehaviour 
{
    public UISprite rankIcon;
    public UILabelEx levelName;

	#region Develop

    public void SetIcon(int index)
    {
        // Division binds before concatenation, so four indexes share a sprite: 1 to 4 give
        // "V2-Rank1", 5 to 8 give "V2-Rank2", and 0 gives "V2-Rank0".
        rankIcon.spriteName = "V2-Rank" + (index+3) / 4;
        rankIcon.MakePixelPerfect();
        if(index == 0)
        {
            levelName.gameObject.SetActive(false);
        }
        else
        {
            levelName.gameObject.SetActive(true);
            int nLevel = (index - 1) % 4;
            if(nLevel == 0)
            {
                levelName.text = "I";
            }
            else if(nLevel == 1)
            {
                levelName.text = "II";
            }
            else if(nLevel == 2)
            {
                levelName.text = "III";
            }
            else
            {
                levelName.text = "IV";
            }
        }
    }
	
	#endregion
}
