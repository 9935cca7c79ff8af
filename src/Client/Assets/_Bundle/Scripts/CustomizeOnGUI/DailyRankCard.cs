/*
 * Shows one row of a daily task ranking: rank, nickname and score as text, plus a guild block.
 */
using UnityEngine;
using ValvaTix;

public class DailyRankCard : MonoBehaviour
{
    public UILabel rank;
    public UILabelEx nickName;
    public UILabel score;

    public GameObject GuildPart;
    public UILabelEx guildName;
    public UISprite guildFlag;

    private void Start()
    {
    }

    public void Init(TaskRankData rankData)
    {
        rank.text = rankData.rank.ToString();
        nickName.text = rankData.nickName.ToString();
        score.text = rankData.score.ToString();

        // The guild block is shown only when unionId is non-null; its flag sprite name is "ES"
        // followed by unionFlag.
        if(rankData.unionId != null)
        {
            guildName.text = rankData.unionName;
            guildFlag.spriteName = "ES" + rankData.unionFlag;
            GuildPart.SetActive(true);
        }
        else
        {
            GuildPart.SetActive(false);
        }
    }
}
