/*
 * Leaderboard row that fills the shared opponent-card fields through the base Init, then adds a
 * row tint and a rank-change indicator. Dragging it hides the owning window's popup.
 */
using UnityEngine;

public sealed class FALeaderboardCard : FAOpponentCard
{
    public UISprite m_SprBackground;

    public GameObject m_RankChangeDecRoot;
    public UILabel m_LblRankChangeDec;

    public GameObject m_RankChangeIncRoot;
    public UILabel m_LblRankChangeInc;

    public GameObject m_RankChangeEqualRoot;

    public void Init(ValvaTix.FALeaderboardData leaderboardData, FALeaderboard root, bool isOdd, bool isSelf)
    {
        Init(leaderboardData, root);

        if (isSelf)
        {
            // The player's own row is tinted green; other rows alternate between white and 0.8
            // grey according to the flag.
            m_SprBackground.color = new Color(0.4f, 0.8f, 0.4f);
        }
        else
        {
            var c = isOdd ? 1.0f : 0.8f;
            m_SprBackground.color = new Color(c, c, c);
        }

        // Previous rank minus current rank, so a positive value is a climb: mSRank 10 and mRank 7
        // shows 3 on the increase indicator. Exactly one of the three roots is active afterwards.
        var rankChange = leaderboardData.mSRank - leaderboardData.mRank;
        if (rankChange > 0)
        {
            m_RankChangeDecRoot.SetActive(false);
            m_RankChangeIncRoot.SetActive(true);
            m_RankChangeEqualRoot.SetActive(false);
            m_LblRankChangeInc.text = rankChange.ToString();
        }
        else if (rankChange < 0)
        {
            m_RankChangeDecRoot.SetActive(true);
            m_RankChangeIncRoot.SetActive(false);
            m_RankChangeEqualRoot.SetActive(false);
            m_LblRankChangeDec.text = (-rankChange).ToString();
        }
        else
        {
            m_RankChangeDecRoot.SetActive(false);
            m_RankChangeIncRoot.SetActive(false);
            m_RankChangeEqualRoot.SetActive(true);
        }

    }

    private void OnDrag()
    {
        _root.m_PopupUI.gameObject.SetActive(false);
    }
}
