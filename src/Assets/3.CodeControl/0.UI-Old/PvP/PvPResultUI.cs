/*
 * Shows the end-of-battle result popup through a singleton that is created when first needed.
 * PvPBattleUI calls Init with the star count and both HP percents, which is accepted once until
 * the popup is dismissed, and then AfterInit with the gathered amount. AfterInit opens the UI,
 * picks the win or lose sound, tint and text, and starts an animation for Update to play. In it
 * the stars pop in one after another while the gathered amount and score percent count up from
 * zero. Returning home fades in clouds, clears the result, closes and destroys the popup and calls
 * PvPBattleToBuild.
 */
using UnityEngine;

public class PvPResultUI : CocUIBase {
    public UILabelEx m_LblResultText;
    //星星节点
    public UISprite[] m_ArrSprStar;

    //物资节点
    public UILabel m_LblNormalGotGold;
    public UILabel m_LblScoreNum;

    //弹出对话框
    public GameObject m_ResultRoot;

    //返回按钮
    public Transform m_TsfBtnReturnHome;

    public UIWidget[] m_WinWidgets;
    public GameObject[] m_WinObjects;

    bool mResultUpdated = false;

    Vector3[] mPlayStarFinalScale = null;
    Transform[] mTsfPlayStars = null;
    int mStartCount = 0;
    WorseInt mGotCount = 0;

    bool hasResult = false;

    float mFriendPercent = 0f;
    float mEnemyPercent = 0f;
    #region singleton
    static PvPResultUI _instance = null;
    public static PvPResultUI instance {
        get {
            // A popup is created only when no instance exists and TutWidgetReference.sInstance is
            // set; otherwise the existing instance, or null, is returned.
            if (null == _instance && null != TutWidgetReference.sInstance) {
                //查找对象
                if (null == _instance) {
                    //无法找到则重新创建
                    _instance = CocUIUtility.CreateUI<PvPResultUI>("PvPResultUIRoot");
                }
            }
            return _instance;
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        // Unity reports a destroyed object as null, so the next instance access creates a fresh
        // popup.
        Destroy(gameObject);
    }

    #endregion
    public void Init(int starCount, float friendPercent, float enemyPercent) {
        // Further calls are ignored until CloudFadeInEnd_BattleEnd clears hasResult, so the first
        // result reported stays.
        if (hasResult)
            return;
        mStartCount = starCount;
        mFriendPercent = friendPercent;
        mEnemyPercent = enemyPercent;
        hasResult = true;
    }
    public void AfterInit(int GotCount) {
        mGotCount = GotCount;
        ProcessingMask.Hide();
        InternalInit(mStartCount);
        // Only one amount and one label are animated here, but InitAnimation accepts arrays of
        // them.
        int[] gots = { mGotCount };
        UILabel[] labels = { m_LblNormalGotGold };
        InitAnimation(mStartCount, gots, labels, mFriendPercent, mEnemyPercent);
        mResultUpdated = true;
        m_ResultRoot.SetActive(true);
    }
    void InternalInit(int starCount) {
        this.Open();
        // Star transforms and their editor-set scales are cached on first use; those scales are
        // the sizes each star grows to.
        if (null == mTsfPlayStars || null == mPlayStarFinalScale) {
            mTsfPlayStars = new Transform[m_ArrSprStar.Length];
            mPlayStarFinalScale = new Vector3[m_ArrSprStar.Length];
            for (int i = 0; i != m_ArrSprStar.Length; ++i) {
                mTsfPlayStars[i] = m_ArrSprStar[i].transform;
                mPlayStarFinalScale[i] = mTsfPlayStars[i].localScale;
            }
        }
        for (int i = 0; i < m_ArrSprStar.Length; ++i) {
            m_ArrSprStar[i].gameObject.SetActive(false);
        }
        XCMusicManager.instance.StopBGM();
        // Any star counts as a win, which removes the gray tint and shows the win objects; zero
        // stars grays the widgets and hides the objects.
        if (starCount > 0) {
            XCMusicManager.instance.PlaySE("21-Win");
            foreach (var item in m_WinWidgets) {
                item.grayScale = 0f;
            }
            foreach (var item in m_WinObjects) {
                item.SetActive(true);
            }
            m_LblResultText.text = CalcScoreText(mStartCount, mEnemyPercent, mFriendPercent);
        }
        else {
            XCMusicManager.instance.PlaySE("22-Lose");
            foreach (var item in m_WinWidgets) {
                item.grayScale = 1;
            }
            foreach (var item in m_WinObjects) {
                item.SetActive(false);
            }
            m_LblResultText.text = CalcScoreText(mStartCount, mEnemyPercent, mFriendPercent);
        }
        m_LblResultText.gameObject.SetActive(true);
    }

    public void OnReturnHomeClick() {
        CloudFadeUI.instance.FadeIn();
        CloudFadeUI.instance.animEndDelegate = CloudFadeInEnd_BattleEnd;
        StopAllCoroutines();
    }
    void CloudFadeInEnd_BattleEnd()
    {
		hasResult=false;
        Close();
        BrareVioManager.instance.PvPBattleToBuild();
    }

    // ============ animation ============
    protected override void Update() {
        base.Update();
        enabled = true;
        if (!mResultUpdated) {
            return;
        }
        mTime += Time.deltaTime;
        // Within mTotalTime the current star grows along the curve and fades in, with t as its own
        // progress; e.g. duration 0.5, time 0.8 and index 1 give t = 0.6.
        if (mTime <= mTotalTime) {
            if (null != mTsfPlayStar) {
                float t = Mathf.Clamp01(mTime / m_AnimationDuration - mPlayStarIndex);
                float scale = m_StarAnimation.Evaluate(t);
                mTsfPlayStar.localScale = new Vector3(scale * mPlayStarFinalScale[mPlayStarIndex].x, scale * mPlayStarFinalScale[mPlayStarIndex].y, 1);
                m_ArrSprStar[mPlayStarIndex].alpha = t;
                // A finished star snaps to its final scale, and the next one appears at zero alpha
                // while fewer than mStarCount have played.
                if (t == 1) {
                    mTsfPlayStar.localScale = mPlayStarFinalScale[mPlayStarIndex];
                    // 看是否要起动下一个
                    ++mPlayStarIndex;
                    if (mPlayStarIndex < m_ArrSprStar.Length && mPlayStarIndex < mStarCount) {
                        mTsfPlayStar = mTsfPlayStars[mPlayStarIndex];
                        mTsfPlayStar.gameObject.SetActive(true);
                        m_ArrSprStar[mPlayStarIndex].alpha = 0;
                    } else {
                        mTsfPlayStar = null;
                    }
                }
            }
            // Counters rise in a straight line from zero (a gain of 300 shows 150 at t2 = 0.5); a
            // loss shows the enemy's percent and a win shows the player's.
            float t2 = mTime / mTotalTime;
            for (int i = 0; i != mResourceGots.Length; ++i) {
                mResourceGotLabels[i].text = LerpInt(mResourceGots[i], t2);
            }
            // 显示得分
            if (mStartCount == 0)
                m_LblScoreNum.text = string.Format(COCLocalization.L.IBT_PVPResultScoreEnemy, LerpFloat(mEnemyPercent, t2).ToString("F2"));
            else
                m_LblScoreNum.text = string.Format(COCLocalization.L.IBT_PVPResultScoreFriend, LerpFloat(mFriendPercent, t2).ToString("F2"));
        } else if (!mAnimationFinished) {
            // Once time is up, the exact final values are written a single time.
            mAnimationFinished = true;
            for (int i = 0; i != mResourceGots.Length; ++i) {
                mResourceGotLabels[i].text = mResourceGots[i].ToString();
            }
            // 显示得分
            if (mStartCount == 0)
                m_LblScoreNum.text = string.Format(COCLocalization.L.IBT_PVPResultScoreEnemy, mEnemyPercent.ToString("F2"));
            else
                m_LblScoreNum.text = string.Format(COCLocalization.L.IBT_PVPResultScoreFriend, mFriendPercent.ToString("F2"));
        }
    }

    // 星星变化动画
    int mStarCount = 0;
    float mTotalTime = 0;
    float mTime = 0;
    public AnimationCurve m_StarAnimation = null;
    public float m_AnimationDuration;
    void InitAnimation(int starCount, int[] gots, UILabel[] labels, float friendPercent, float enemyPercent) {
        // Total time is at least 2 s; e.g. 0.5 per star gives 2 s for 3 stars and 2.5 s for 5
        // stars.
        mTotalTime = Mathf.Max(2, m_AnimationDuration * starCount);
        mTime = 0;
        mStarCount = starCount;
        mResourceGots = gots;
        mResourceGotLabels = labels;
        mPlayStarIndex = 0;
        // With no stars to play, Update only runs the counters.
        if (mPlayStarIndex < m_ArrSprStar.Length && mPlayStarIndex < mStarCount) {
            mTsfPlayStar = mTsfPlayStars[mPlayStarIndex];
            mTsfPlayStar.gameObject.SetActive(true);
            m_ArrSprStar[mPlayStarIndex].alpha = 0;
        } else {
            mTsfPlayStar = null;
        }
        enabled = true;
        mAnimationFinished = false;
    }
    /// <summary>
    /// Casting to int truncates toward zero.
    /// </summary>
    string LerpInt(int to, float t) {
        return ((int)(to * t)).ToString();
    }
    float LerpFloat(float org, float to, float t) {
        float dis = to - org;
        float showDis = (dis) * t + org;
        return showDis;
    }
    float LerpFloat(float to, float t) {
        float dis = to * t;
        return dis;
    }
    int mPlayStarIndex = 0;
    Transform mTsfPlayStar = null;
    int[] mResourceGots;
    UILabel[] mResourceGotLabels;
    bool mAnimationFinished = false;
    /// <summary>
    /// For a loss the text depends on how far the enemy leads: by more than 50, by less than 5, or
    /// in between. For a win a player score of exactly 100 is checked first, then the same margins;
    /// e.g. a win at 80 against 20 has a margin of 60 and gives IBT_PVPWin01.
    /// </summary>
    string CalcScoreText(int startCount, float enemyScroe, float friendScore) {
        string text = string.Empty;
        if (startCount == 0)
        {
            float subValue = enemyScroe - friendScore;
            if (subValue > 50f)
                text = COCLocalization.L.IBT_PVPLoss00;
            else if (subValue < 5f)
                text = COCLocalization.L.IBT_PVPLoss01;
            else
                text = COCLocalization.L.IBT_PVPLoss;
        }
        else
        {
            float subValue = friendScore - enemyScroe;
            if (friendScore == 100f)
                text = COCLocalization.L.IBT_PVPWin00;
            else if (subValue > 50f)
                text = COCLocalization.L.IBT_PVPWin01;
            else if (subValue < 5f)
                text = COCLocalization.L.IBT_PVPWin02;
            else
                text = COCLocalization.L.IBT_PVPWin;
        }
        return text;
    }
}
