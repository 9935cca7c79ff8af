/*
 * Fills one recent-battle row with a role icon, opponent names, signed score change and elapsed
 * time, tinted by the score. Clicking opens the owning window's popup at the row, and dragging
 * hides it.
 */
using UnityEngine;

public class FARecentBattleCard : MonoBehaviour
{
    public UISprite m_SprBackground;
    public UILabel m_LblPlayerName;
    public UILabel m_LblEmpireName;
    public UISprite m_SprEmpireBanner;
    public GameObject m_GoEmpireBannerRoot;
    public UILabel m_LblTwChangeScore;
    public UILabel m_LblTime;

    public UISprite m_SprTypeIcon;

    private ValvaTix.FARecentBattleData _data;
    private FALeaderboard _root;

    public void Init(ValvaTix.FARecentBattleData recentBattleData, FALeaderboard root)
    {
        // Chooses the icon from the defender flag, then MakePixelPerfect resizes the sprite to its
        // native size.
        m_SprTypeIcon.spriteName = recentBattleData.mIsDefender ? "V2-Shield" : "V2-Train";
        m_SprTypeIcon.MakePixelPerfect();

        m_LblPlayerName.text = recentBattleData.mPlayerName;
        if (recentBattleData.mEmpireName == null)
        {
            m_LblEmpireName.text = string.Empty;
            m_GoEmpireBannerRoot.SetActive(false);
        }
        else
        {
            m_LblEmpireName.text = (recentBattleData.mEmpireName.Length > 16) ? recentBattleData.mEmpireName.Substring(0, 16) + "..." : recentBattleData.mEmpireName;
            m_GoEmpireBannerRoot.SetActive(true);
            m_SprEmpireBanner.spriteName = "ES" + recentBattleData.mEmpireBanner;
        }

        // Only a positive score gets a plus sign and green tint; zero and negative scores both
        // show red.
        if (recentBattleData.mScore > 0)
        {
            m_LblTwChangeScore.text = "+" + recentBattleData.mScore.ToString();
            m_SprBackground.color = new Color(0.7f, 1f, 0.7f);
        }
        else
        {
            m_LblTwChangeScore.text = recentBattleData.mScore.ToString();
            m_SprBackground.color = new Color(1f, 0.7f, 0.7f);
        }

        // Elapsed server seconds since the battle. Under 5 seconds shows the right-now text,
        // otherwise the formatted duration.
        var timeElapsed = (int)(EFGlobal.ServerTimeStamp - recentBattleData.mTime);
        m_LblTime.text = timeElapsed < 5 ? COCLocalization.L.CT_RIGHTNOW : EFUtility.ConvertToString(timeElapsed);

        _data = recentBattleData;
        _root = root;
    }

    private void OnClick()
    {
        EmpirePopupUI.sClickPosition = this.transform.position;
        _root.m_PopupUI.Init(_data);
    }

    private void OnDrag()
    {
        _root.m_PopupUI.gameObject.SetActive(false);
    }
}
