/*
 * Hosts the PvP arrangement screen that holds the hero and skill arrangers, reached through a
 * lazily created singleton. Show opens it in leaderboard or normal mode. The Go action closes it
 * and sends the arrangement, but only once at least one hero is placed and one skill is arranged.
 */
using UnityEngine;

public class PvPArrangeUI : CocUIBase
{
    static PvPArrangeUI _instance = null;
    public static PvPArrangeUI instance
    {
        get
        {
            // Unity's null check is also true after OnClose has destroyed the instance, so the
            // next access creates a fresh one. While TutWidgetReference.sInstance is absent,
            // nothing is created and null is returned.
            if (null == _instance)
            {

                if (null == TutWidgetReference.sInstance)
                {
                    return null;
                }
               
                if (_instance == null)
                {
                    _instance = CocUIUtility.CreateUI<PvPArrangeUI>(null, null);
                }
            }
            return _instance;
        }

    }

    public UIPanel panel;
    public PvPHeroArrange heroArrange;
    public PvPSkillArrange skillAArrange;

    bool mIsLeadBoard = false;
    void Init()
    {

    }

    public void OnCloseClick()
    {
        Close();
        // When the screen was opened from the leaderboard, closing also calls
        // FALeaderboard.Show(false).
        if (mIsLeadBoard)
        {
            FALeaderboard.Show(false);
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        // The screen is destroyed rather than hidden, so a Show after a close works on a newly
        // created instance.
        Destroy(gameObject);
    }

    public void Show(bool isLeadBoard)
    {
        mIsLeadBoard = isLeadBoard;
        if (mIsLeadBoard)
        {
            Open(true);
        }
        else
        {
            Open(false);
            Vector3 position = panel.transform.localPosition;
            position.z = -500;
            panel.transform.localPosition = position;
        }
        Init();
    }

    /// <summary>
    /// Pushes a tip and stays open when no hero has a PvP position or no skill is arranged.
    /// Otherwise it closes, marks every hero dirty and sends the set-skill event.
    /// </summary>
    void OnClickGo()
    {
        if (CheckAttackHero())
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IBT_PVPHeroNotYetTips);
            return;
        }

        if (XCPlayerManager.instance.Player.mSkillAvaterData.mArrangedSkillList.Count == 0)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IBT_PVPSkillNotYetTips);
            return;
        }

        OnCloseClick();
        foreach (var hero in XCPlayerManager.instance.Player.heroDict.Values)
        {
            hero.IsDirty = true;
        }
        EFGlobal.instance.SendSetSkillEvent();
    }
    /// <summary>
    /// Returns true when no hero has a PvPPos other than -1, which includes an empty heroDict.
    /// </summary>
    bool CheckAttackHero()
    {
        foreach (var hero in XCPlayerManager.instance.Player.heroDict.Values)
        {
            if (hero.PvPPos != -1)
            {
                return false;
            }
        }
        return true;
    }

}
