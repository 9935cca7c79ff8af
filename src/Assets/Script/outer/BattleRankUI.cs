/*
 * Shows a rank badge for an index, grouping indexes above 0 in threes. For example, 5 gives sprite
 * V2-Rank2 with label 2; indexes 0 and 16 hide the label.
 */
using UnityEngine;

public class BattleRankUI : MonoBehaviour
{
    public UISprite sprRank;
    public UILabel lblLevel;
    
    public void Init(int index)
    {
        sprRank.spriteName = index == 0 ? "V2-Rank0" : "V2-Rank" + ((index - 1) / 3 + 1);
        if (index == 0 || index == 16)
        {
            lblLevel.gameObject.SetActive(false);
        }
        else
        {
            lblLevel.gameObject.SetActive(true);
            lblLevel.text = ((index - 1) % 3 + 1).ToString();
        }
    }
}
