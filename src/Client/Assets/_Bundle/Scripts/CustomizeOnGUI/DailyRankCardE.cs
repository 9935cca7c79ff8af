/*
 * Shows one guild row of a ranking and keeps its data, so that a click can pass it to
 * DailyTaskUI.ShowEmpireWarDetail.
 */
using COCLocalization;
using ValvaTix;
using UnityEngine;

public class DailyRankCardE : MonoBehaviour
{
    public UISprite rankIcon;
    public UILabel rank;
    public UILabel guildName;
    public UISprite guildFlag;
    public UISprite guildFlag2;
    public UILabel score;

    private TaskRankData _data;

    public void Init(TaskRankData rankData, bool myG)
    {
        var rankV = rankData.rank;
        // Only ranks 1 to 3 get a medal sprite, named "V2-IconMedal" plus the rank. Rank 0 or
        // anything above 3 hides it.
        var showIcon = (rankV > 0 && rankV <= 3);
        rankIcon.gameObject.SetActive(showIcon);
        if (showIcon)
        {
            Utility.SetSpriteNameMaxSize(rankIcon, "V2-IconMedal" + rankV, 30f);
        }
        rank.text = rankV.ToString();
        var fName = "ES" + rankData.unionFlag;
        Utility.SetSpriteNameMaxSize(guildFlag, fName, 50f);
        Utility.SetSpriteNameMaxSize(guildFlag2, fName, 24f);
        // The guild name label is filled from the row's nickName field.
        guildName.text = rankData.nickName;
        score.text = rankData.score.ToString();

        _data = rankData;

        // myG recolours the background of the child named "0-Spr-DownBg"; that child must exist,
        // because Find's result is used directly.
        if (myG)
        {
            transform.Find("0-Spr-DownBg").GetComponent<UISprite>().color = new Color(0.65f, 1, 0.184f);
        }
    }

    private void OnDetailClick()
    {
        DailyTaskUI.ShowEmpireWarDetail(_data);
    }
}
