/*
 * Fills a union ranking row; the rank shown is the zero-based index plus one, and rows alternate
 * style 0 and 1 by index parity, e.g. index 4 shows "5" with style 0.
 */
using UnityEngine;

public class CW2RankCardUI : EmpireDetailCardUI
{
    public UISprite unionLogo;
    public UILabelEx lblUnionName;
    public UILabel lblNo;
    public UILabel lblMedalNum;
    public UILabelEx lblServerName;

    public void Init(UnionRankData data, int index)
    {
        lblMedalNum.text = data.unionScore.ToString();
        unionLogo.spriteName = "ES" + data.unionFlag;
        lblNo.text = (index + 1).ToString();
        lblUnionName.text = data.unionName;
        lblServerName.text = EFUtility.GetServerName(data.serverIndex);

        m_LblLevel.text = data.unionLevel.ToString();

        int style = index % 2;
        SetStyle(style);
    }
}
