/*
 * Shows a help window with a list of numbered title and description cards for one game topic. The
 * static Init creates a single HelpLog through CocUIUtility on first use and reuses it afterwards.
 * _Init picks localization key prefixes for the topic, opens the window, and rebuilds the cards
 * only when the topic differs from the previous one. Closing destroys the window object, and
 * OnDestroy clears the static reference, so the next Init builds a fresh instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class HelpLog : CocUIBase
{
    #region 数据定义
    /// <summary>
    /// Each value is used as an index into kMaxHelpCount, so the order here must match that array.
    /// </summary>
    public enum HelpType
    {
        Uninited = 0,
        Strategy,
        CityWar,
        Enhance,
        PVP,
        Activity,
        Challenge,
        Ambush,
        War,
        Hero
    }
    #endregion

    #region 组件
    public HelpCardUI m_CardPrefab;
    public UITable m_TableRoot;
    #endregion

    #region 运行时数据
    private List<HelpCardUI> mHelpCards = new List<HelpCardUI>();
    /// <summary>
    /// Starts as Uninited (0) on every new instance, so the first real topic always builds cards.
    /// </summary>
    private HelpType mLastHelpType;
    /// <summary>
    /// Number of cards per HelpType, with slot 0 for Uninited. For example, Enhance (3) builds 4
    /// cards and War (8) builds 11. A new HelpType needs an entry here or the lookup goes out of
    /// range.
    /// </summary>
    private static int[] kMaxHelpCount = new int[]{
        0,
        12, 11, 4, 9, 8, 5, 7, 11, 7
    };
    #endregion

    #region 消息响应
    private static HelpLog sHelpLogInstance = null;

    public static void Init(HelpType type)
    {
        Init(type, false);
    }

    public static void Init(HelpType type, bool keepCurrentWindow)
    {
        if (sHelpLogInstance == null)
        {
            // Only one help window exists at a time, and later calls reuse it until it is
            // destroyed.
            sHelpLogInstance = CocUIUtility.CreateUI<HelpLog>("Help");
        }
        sHelpLogInstance._Init(type, keepCurrentWindow);
    }

    private void _Init(HelpType type, bool keepCurrentWindow)  
    {
        string strPrefix = string.Empty;
        string descPrefix = string.Empty;
        
        switch (type)
        {
            // Uninited returns before the window is opened or any cards are touched.
            case HelpType.Uninited:
                return;
            case HelpType.Strategy:
                strPrefix = "HELP_TITLE";
                descPrefix = "HELP_DESC";
                break;
            case HelpType.CityWar:
                strPrefix = "HELP_TITLE_CB_";
                descPrefix = "HELP_DESC_CB_";
                break;
            case HelpType.Enhance:
                strPrefix = "HELP_TITLE_EH_";
                descPrefix = "HELP_DESC_EH_";
                break;
            case HelpType.PVP:
                strPrefix = "HELP_TITLE_PP_";
                descPrefix = "HELP_DESC_PP_";
                break;
            case HelpType.Activity:
                strPrefix = "HELP_TITLE_AT_";
                descPrefix = "HELP_DESC_AT_";
                break;
            case HelpType.Challenge:
                strPrefix = "HELP_TITLE_CL_";
                descPrefix = "HELP_DESC_CL_";
                break;
            case HelpType.Ambush:
                strPrefix = "HELP_TITLE_AMB_";
                descPrefix = "HELP_DESC_AMB_";
                break;
            case HelpType.War:
                strPrefix = "HELP_TITLE_WAR_";
                descPrefix = "HELP_DESC_WAR_";
                break;
            case HelpType.Hero:
                strPrefix = "HELP_HERO_TITLE_";
                descPrefix = "HELP_HERO_DESC_";
                break;
        }

        // Open receives the negation of keepCurrentWindow. The window is opened even when the
        // topic has not changed.
        Open(!keepCurrentWindow);
        // The same topic as last time keeps the existing cards rather than rebuilding them.
        if (type == mLastHelpType)
            return;
        mLastHelpType = type;          
        foreach (var c in mHelpCards)
        {
            var g = c.gameObject;
            // Destroy takes effect at the end of the frame, so the old card is deactivated first
            // to hide it at once.
            g.SetActive(false);
            GameObject.Destroy(g);
        }
        mHelpCards.Clear();
              
        var count = kMaxHelpCount[(int)type];
        var trTableRoot = m_TableRoot.transform;
        // Cards are numbered from 1 to count inclusive, and each number is combined with the
        // prefixes in HelpCardUI.Init.
        for (int i = 1; i <= count; i++)
        {
            HelpCardUI hc = CocUIUtility.CreateInstance<HelpCardUI>(m_CardPrefab, trTableRoot);
            hc.Init(i, strPrefix, descPrefix);
            mHelpCards.Add(hc);
        }
        // Lays out the newly created cards in the table.
        m_TableRoot.Reposition();
    }

    private void OnClickClose()
    {
        Close();
    }

    protected override void OnClose()
    {
        base.OnClose();
        // Destroying the object triggers OnDestroy, which clears the static instance.
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        sHelpLogInstance = null;
    }
    #endregion
}
