/*
 * Drives the end-of-battle result panel, a lazily created singleton. Init stores the star count
 * and the friend and enemy percentages. AfterInit then takes the gold amount, sets the music, star
 * sprites, win/loss styling and result text, and arms the animation. Update grows the earned stars
 * one after another and counts the gold label and score text up from zero over mTotalTime, then
 * writes the exact final values once when time runs out. Returning home runs a cloud fade whose
 * end callback clears the result flag, closes and destroys the panel, and switches from the war
 * battle back to the build scene.
 */
using UnityEngine;

public class CW2ResultUI : CocUIBase
{
    private static CW2ResultUI _instance = null;
    /// <summary>
    /// Returns null while TutWidgetReference.sInstance is null and no panel exists; otherwise it
    /// builds the panel from "CW2ResultUIRoot". Unity's overloaded equality treats a destroyed
    /// object as null, so the next access after OnClose creates a fresh panel.
    /// </summary>
    public static CW2ResultUI instance
    {
        get
        {
            if (null == _instance)
            {

                if (TutWidgetReference.sInstance == null)
                {
                    return null;
                }

                if (_instance == null)
                {
                    _instance = CocUIUtility.CreateUI<CW2ResultUI>("CW2ResultUIRoot");
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Destroying the panel on close makes each result screen single-use; the instance getter
    /// rebuilds it when it is needed again.
    /// </summary>
    protected override void OnClose()
    {
        base.OnClose();
        GameObject.Destroy(this.gameObject);
    }

    // 结果信息
    public UILabelEx m_LblResultText;		// 胜利/失败提示文字
    public UISprite[] m_ArrSprStar;     // 胜利量星星表

    public UILabel m_LblNormalGotGold;          // 普通获得金钱量
    public UILabel m_LblScoreNum;// 积分

    public GameObject m_ResultRoot;// 当前战斗的结果信息
    public Transform m_TsfBtnReturnHome;

    public UIWidget[] m_WinWidgets;
    public GameObject[] m_WinObjects;


    private bool mResultUpdated;            // 当前战斗的结果是否已被初始化
    private Vector3[] mPlayStarFinalScale;  // 星星播放完后的值
    private Transform[] mTsfPlayStars;      // 播放星星的东东
    private int mStartCount;                // 战斗星星数
    private WorseInt mGotCount;                // 获得的金钱量
    /// <summary>
    /// Set by Init and cleared only in the fade-end callback; while it is set, later Init calls are
    /// ignored, so the first result wins.
    /// </summary>
    private bool hasResult = false;
    private float mFriendPercent;
    private float mEnemyPercent;   

    /// <summary>
    /// Must run before AfterInit, which reads the three stored values; a second call before
    /// returning home is ignored.
    /// </summary>
    public void Init(int starCount, float friendPercent,float enemyPercent)
    {
        if (hasResult) { return; }
        mStartCount = starCount;
        mFriendPercent = friendPercent;
        mEnemyPercent = enemyPercent;
        hasResult = true;
    }

    /// <summary>
    /// InternalInit must run before InitAnimation, because InitAnimation reactivates the first star
    /// that InternalInit has just hidden and reads the star transforms InternalInit caches. Setting
    /// mResultUpdated last is what lets Update begin animating.
    /// </summary>
    public void AfterInit(int GotCount)
    {
        mGotCount = GotCount;
        ProcessingMask.Hide();
        InternalInit(mStartCount);//动画效果入口
        int[] resourceGots = new int[]{ (int)mGotCount };
        UILabel[] resourceGotLabels = new UILabel[] { m_LblNormalGotGold };
        InitAnimation(mStartCount, resourceGots, resourceGotLabels, mFriendPercent, mEnemyPercent);

        mResultUpdated = true;
        m_ResultRoot.SetActive(true);    
    }

    /// <summary>
    /// Opens the panel and, on first use, caches each star's transform and authored scale so the
    /// animation can grow stars from zero back to that size. It hides every star, stops the
    /// background music and plays the win or loss sound. A win (starCount &gt; 0) clears grayscale
    /// and shows m_WinObjects; a loss greys the widgets and hides those objects. Both branches take
    /// the result text from CalcScoreText.
    /// </summary>
    private void InternalInit(int starCount)
    {
        Open();
       
        // 星星特效的一些预处理
        if (null == mTsfPlayStars || null == mPlayStarFinalScale)
        {
            mTsfPlayStars = new Transform[m_ArrSprStar.Length];
            mPlayStarFinalScale = new Vector3[m_ArrSprStar.Length];
            for (int i = 0; i != m_ArrSprStar.Length; ++i)
            {
                mTsfPlayStars[i] = m_ArrSprStar[i].transform;
                mPlayStarFinalScale[i] = mTsfPlayStars[i].localScale;
            }
        }

        // 星星特效播放重置
        for (int i = 0; i < m_ArrSprStar.Length; ++i)
        {
            m_ArrSprStar[i].gameObject.SetActive(false);
        }

        XCMusicManager.instance.StopBGM();
        if (starCount > 0)
        {
            XCMusicManager.instance.PlaySE("21-Win");                        
           
            foreach (var widget in m_WinWidgets)         
                widget.grayScale = 0;          
            foreach(var gameObject in m_WinObjects)
                gameObject.SetActive(true);
                 
            m_LblResultText.text = CalcScoreText(mStartCount, mEnemyPercent, mFriendPercent);
        }
        else
        {
            XCMusicManager.instance.PlaySE("22-Lose");
            foreach (var widget in m_WinWidgets)
                widget.grayScale = 1;
            foreach (var gameObject in m_WinObjects)
                gameObject.SetActive(false);

            m_LblResultText.text = CalcScoreText(mStartCount, mEnemyPercent, mFriendPercent);

        }
        m_LblResultText.gameObject.SetActive(true);
    }

    public void OnReturnHomeClick()
    {
        // Stops running coroutines and starts the cloud fade; the scene switch happens in
        // CloudFadeInEnd_BattleEnd once the fade finishes.
        this.StopAllCoroutines();
        CloudFadeUI.instance.FadeIn();
        CloudFadeUI.instance.animEndDelegate = CloudFadeInEnd_BattleEnd;
    }

    // Empire Cloud Fade In End Callback : Battle End
    private void CloudFadeInEnd_BattleEnd()
    {
        // Clearing hasResult lets a later panel accept Init again; Close then destroys this object
        // through OnClose.
        hasResult = false;
        Close();
        BrareVioManager.instance.WarBattleToBuild();
    }

    #region Result Animation

    public AnimationCurve m_StarAnimation;
    public float m_AnimationDuration;
    /// <summary>
    /// Limits the star animation and is set by InitAnimation, while mStartCount, set by Init, picks
    /// the texts; AfterInit feeds both the same value.
    /// </summary>
    int mStarCount;
    float mTotalTime;
    float mTime;
    int[] mResourceGots;
    UILabel[] mResourceGotLabels;
    int mPlayStarIndex;
    Transform mTsfPlayStar;
    bool mAnimationFinished;
    protected override void Update()
    {
        base.Update();
        enabled = true;

        // Animation Start
        if (!mResultUpdated)
            return;
        // Nothing animates until AfterInit sets mResultUpdated; mTime then accumulates scaled
        // frame time.
        mTime += Time.deltaTime;
        if (mTime <= mTotalTime)
        {
            #region Star Animation (Post fix)
            if (null != mTsfPlayStar)
            {
                // Each star owns a slot of m_AnimationDuration seconds. With a duration of 0.5,
                // star index 1 has t rise from 0 at mTime 0.5 to 1 at mTime 1.0, and Clamp01 holds
                // t at 1 once the slot has passed.
                float t = Mathf.Clamp01(mTime / m_AnimationDuration - mPlayStarIndex);
                float anim = m_StarAnimation.Evaluate(t);
                // Scales x and y by the curve value times the authored scale, keeps z at 1, and
                // fades alpha in along with t.
                mTsfPlayStar.localScale = new Vector3(anim * mPlayStarFinalScale[mPlayStarIndex].x, anim * mPlayStarFinalScale[mPlayStarIndex].y,1.0f);
                m_ArrSprStar[mPlayStarIndex].alpha = t;
                if (t == 1.0f)
                {
                    // Last frame Animation
                    mTsfPlayStar.localScale = mPlayStarFinalScale[mPlayStarIndex];
                    mPlayStarIndex++;
                    // The next star starts only if it exists in m_ArrSprStar and is within the
                    // earned count; otherwise mTsfPlayStar becomes null and star animation stops.
                    if (mPlayStarIndex < m_ArrSprStar.Length && mPlayStarIndex < mStarCount)
                    {
                        mTsfPlayStar = mTsfPlayStars[mPlayStarIndex];
                        mTsfPlayStar.gameObject.SetActive(true);
                        m_ArrSprStar[mPlayStarIndex].alpha = 0;
                    }
                    else
                    {
                        mTsfPlayStar = null;
                    }
                }
            }

            #endregion

            // Lerp Resource
            float t_Resource = mTime / mTotalTime;
            // LerpInt truncates, so the labels climb from 0 in whole steps; for example, 1000 gold
            // at t 0.37 shows 370.
            for (int i = 0; i != mResourceGots.Length; ++i)
            {
                mResourceGotLabels[i].text = LerpInt(mResourceGots[i], t_Resource);
            }
            // Zero stars shows the enemy percentage and any stars show the friend percentage, each
            // counted up from 0 with two decimals.
            if (mStartCount == 0)
            {
                m_LblScoreNum.text = string.Format(COCLocalization.L.IBT_PVPResultScoreEnemy, LerpFloat(mEnemyPercent, t_Resource).ToString("F2"));
            }
            else
            {
                m_LblScoreNum.text = string.Format(COCLocalization.L.IBT_PVPResultScoreFriend, LerpFloat(mFriendPercent, t_Resource).ToString("F2"));
            }

        }
        else if (!mAnimationFinished)
        {
            // Indicate animation is done (apply last step data)
            mAnimationFinished = true;
            // Runs once after mTime passes mTotalTime and writes the exact gold and score values,
            // which truncated interpolation may not have reached on the last animated frame.
            for (int i = 0; i != mResourceGots.Length; ++i)
            {
                mResourceGotLabels[i].text = mResourceGots[i].ToString();
            }
            if (mStartCount == 0)
            {
                m_LblScoreNum.text = string.Format(COCLocalization.L.IBT_PVPResultScoreEnemy, mEnemyPercent.ToString("F2"));
            }
            else
            {
                m_LblScoreNum.text = string.Format(COCLocalization.L.IBT_PVPResultScoreFriend, mFriendPercent.ToString("F2"));                
            }
        }
    }

    void InitAnimation(int starCount, int[] gots, UILabel[] labels, float friendPercent, float enemyPercent)
    {
        // The animation lasts at least 2 seconds: a duration of 0.5 with 3 stars gives 1.5, which
        // is raised to 2. With 0 stars no star plays and only the counters run.
        mTotalTime = Mathf.Max(2, m_AnimationDuration * starCount);
        mTime = 0;
        mStarCount = starCount;
        mResourceGots = gots;
        mResourceGotLabels = labels;
        mPlayStarIndex = 0;
        if (mPlayStarIndex < m_ArrSprStar.Length && mPlayStarIndex < mStarCount)
        {
            mTsfPlayStar = mTsfPlayStars[mPlayStarIndex];
            mTsfPlayStar.gameObject.SetActive(true); // 上面将所有星星都设置Inactive，所以这里需要重新启用
            m_ArrSprStar[mPlayStarIndex].alpha = 0.0f;
        }
        else
        {
            mTsfPlayStar = null;
        }

        enabled = true;
        mAnimationFinished = false;
    }
    /// <summary>
    /// Interpolates from zero and truncates toward zero.
    /// </summary>
    string LerpInt(int to, float t)
    {
        int val = (int)(to * t);
        return val.ToString();
    }
    float LerpFloat(float org, float to, float t)
    {
        float delta = to - org;
        float interpolation = delta * t + org;
        return interpolation;
    }
    float LerpFloat(float to, float t)
    {
        float interpolation = to * t;
        return interpolation;
    }
    /// <summary>
    /// Picks the text from the percentage gap. On a loss the gap is enemy minus friend: enemy 60
    /// and friend 5 give 55, above 50, so IBT_PVPLoss00; a gap under 5 gives IBT_PVPLoss01,
    /// otherwise IBT_PVPLoss. On a win, friend exactly 100 is checked first and gives IBT_PVPWin00.
    /// Otherwise friend minus enemy above 50 gives IBT_PVPWin01, under 5 gives IBT_PVPWin02, and
    /// anything else gives IBT_PVPWin.
    /// </summary>
    string CalcScoreText(int startCount, float enemyScroe, float friendScore)
    {
        string resultText = string.Empty;
        if (startCount == 0)
        {
            float Score = enemyScroe - friendScore;
            if (Score > 50)
            {
                resultText = COCLocalization.L.IBT_PVPLoss00;
            }
            else if (Score < 5)
            {
                resultText = COCLocalization.L.IBT_PVPLoss01;
            }
            else
            {
                resultText = COCLocalization.L.IBT_PVPLoss;
            }
        }
        else
        {
            float Score = friendScore - enemyScroe;
            if (friendScore == 100)
            {
                resultText = COCLocalization.L.IBT_PVPWin00;
            }
            else if (Score > 50)
            {
                resultText = COCLocalization.L.IBT_PVPWin01;
            }
            else if (Score < 5)
            {
                resultText = COCLocalization.L.IBT_PVPWin02;
            }
            else
            {
                resultText = COCLocalization.L.IBT_PVPWin;
            }
        }
        return resultText; 
    }
    #endregion
}
