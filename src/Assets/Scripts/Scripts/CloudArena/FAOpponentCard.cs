/*
 * Fills one card from FALeaderboardData: a medal for ranks 1–3, a rank-segment icon and text,
 * names, empire banner and score. It then keeps the data and the owning window for its click
 * handlers. A click opens the shared popup at the card; the attack click forwards the player GUID
 * to the window.
 */
using UnityEngine;

public class FAOpponentCard : MonoBehaviour
{
    public UISprite m_SprRankMedal;
    public GameObject m_GoRankMedalRoot;
    public UILabel m_LblRank;
    public UILabel m_LblPlayerName;
    public UILabel m_LblEmpireName;
    public UISprite m_SprEmpireBanner;
    public GameObject m_GoEmpireBannerRoot;
    public UILabel m_LblTwScore;
    public UISprite m_SprRankIcon;
    public UILabelEx m_RankDesp;

    protected ValvaTix.FALeaderboardData _data;
    protected FALeaderboard _root;

    public void Init(ValvaTix.FALeaderboardData opponentData, FALeaderboard root)
    {
        var rank = opponentData.mRank;
        var rankString = rank.ToString();
        // Ranks of 0 or below, and ranks above 3, get no medal.
        if (rank <= 3 && rank > 0)
        {
            m_GoRankMedalRoot.SetActive(true);
            m_SprRankMedal.spriteName = "V2-IconMedal" + rankString;
        }
        else
        {
            m_GoRankMedalRoot.SetActive(false);
        }

        // Takes the first segment whose max is at least the rank. The icon uses index i+1 and the
        // text key uses i, both two digits: rank 150 with maxes 10, 100, 500 gives FARank03 and
        // IBT_FARank02.
        int[] segMaxValues = PvPPredefinedData.Instance.pvpRankSegmentMaxValues;
        for(int i=0;i<segMaxValues.Length;i++)
        {
            if(rank <= segMaxValues[i])
            {
                m_SprRankIcon.spriteName = "FARank" + (i + 1).ToString("D2");
                m_RankDesp.text = COCLocalization.L.GetString("IBT_FARank" + i.ToString("D2"));
                // Setting the array to null marks that a segment matched; if it is still non-null,
                // no max covered the rank and the fallback below applies.
                segMaxValues = null;
                break;
            }
        }

        if(segMaxValues != null) // Not set yet
        {
            m_SprRankIcon.spriteName = "FARank12";
            m_RankDesp.text = COCLocalization.L.IBT_FARank11;
        }

        m_SprRankIcon.MakePixelPerfect();

        m_LblRank.text = rankString;
        m_LblPlayerName.text = opponentData.mPlayerName;
        if (opponentData.mEmpireName == null)
        {
            m_LblEmpireName.text = string.Empty;
            m_GoEmpireBannerRoot.SetActive(false);
        }
        else
        {
            // Names longer than 16 characters are cut to 16 and followed by an ellipsis. A null
            // name clears the label and hides the banner.
            m_LblEmpireName.text = (opponentData.mEmpireName.Length > 16) ? opponentData.mEmpireName.Substring(0, 16) + "..." : opponentData.mEmpireName;
            m_GoEmpireBannerRoot.SetActive(true);
            m_SprEmpireBanner.spriteName = "ES" + opponentData.mEmpireBanner;
        }
        m_LblTwScore.text = opponentData.mScore.ToString();

        _data = opponentData;
        _root = root;
    }

    protected void OnClick()
    {
        EmpirePopupUI.sClickPosition = this.transform.position;
        _root.m_PopupUI.Init(_data);
    }

    private void OnAttackClick()
    {
        _root.OnAttackClick(_data.mPlayerGUID);
    }

}
