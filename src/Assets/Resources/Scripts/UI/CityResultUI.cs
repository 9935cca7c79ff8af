/*
 * Drives the city battle result panel, a lazily created singleton. Init records damage, stars,
 * gold and food, troop cards, and the final and starting HP fractions once per panel, and creates
 * an EvtCityWarEndAttack. AfterInit adds the red amount and occupation flag, lays out troop cards
 * and win/loss styling, arms the animation and applies the rewards. Update grows the earned stars
 * in turn, moves the HP bar from the starting to the final fraction and counts the resource labels
 * up. It then writes exact values once and plays the result text only when the final fraction is
 * zero.
 */
using UnityEngine;


// =====================================================================================
public class CityResultUI : CocUIBase
{
    private static CityResultUI _instance = null;
    /// <summary>
    /// Returns null while TutWidgetReference.sInstance is null and no panel exists. A panel
    /// destroyed by OnClose compares equal to null under Unity's equality, so the next access
    /// builds a new one from "CityResultUIRoot".
    /// </summary>
    public static CityResultUI instance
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
                    _instance = CocUIUtility.CreateUI<CityResultUI>("CityResultUIRoot");
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Destroying the panel on close makes each result screen single-use.
    /// </summary>
    protected override void OnClose()
    {
        base.OnClose();
        GameObject.Destroy(this.gameObject);
    }

    // 结果信息
    public UILabelEx m_LblResultText;		// 胜利/失败提示文字
    public UILabel m_LblOverallDamageText;	// 总体破坏量
    public UISprite[] m_ArrSprStar;     // 胜利量星星表

    public UILabel m_LblNormalGotGold;          // 普通获得金钱量
    public UILabel m_LblNormalGotFood;          // 普通获得食物量
    public UILabel m_LblNormalGotRed;			// 普通得到的红点量
    public UIGrid m_GridTroopsRoot;				// 兵种卡实例根节点
    public UIDraggablePanel m_DgpnlTroopsClipPanel;	// 兵种卡显示时的幕布

    public GameObject m_ResultRoot;				// 当前战斗的结果信息
    public GameObject m_NormalResultElements;   // 普通胜负的结果文字
    public Transform m_TsfBtnReturnHome;

    public UICenterGrid mCenterGrid;

    public UIWidget[] m_WinWidgets;
    public GameObject[] m_WinObjects;

    private bool mResultUpdated;            // 当前战斗的结果是否已被初始化
    private Vector3[] mPlayStarFinalScale;  // 星星播放完后的值
    private Transform[] mTsfPlayStars;      // 播放星星的东东

    public UISlider HPBar;
    /// <summary>
    /// Final HP fraction from the battle overlay, which AfterInit may adjust; mOrgPercent is the
    /// starting fraction the bar animates from.
    /// </summary>
    WorseFloat mCurPercent;
    float mOrgPercent;
    private int mOverallDmg;                // 总体破坏百分比
    private int mStartCount;                // 战斗星星数
    private WorseInt mGoldGotCount;                // 获得的金钱量
    private WorseInt mFoodFotCount;                // 获得的食物量
    private WorseInt mRedGotCount;				// 取得的红点量
    /// <summary>
    /// Cards currently parented under the grid; mTmpTroopCards holds the cards from Init until
    /// AfterInit lays them out.
    /// </summary>
    private SoldierCard_Camp[] mTroopCards;		// 所有战部解结果兵种卡
    private SoldierCard_Camp[] mTmpTroopCards;	// 所有战斗解结果兵种卡暂存
    /// <summary>
    /// Set by Init and cleared only when the return-home fade ends; while it is set, later Init
    /// calls are ignored.
    /// </summary>
    private bool hasResult = false;

    /// <summary>
    /// Must precede AfterInit, which reads every stored value. The end-attack event is created only
    /// on the first accepted call.
    /// </summary>
    public void Init(int overallDmg, int starCount, int goldGotCount, int foodGotCount, SoldierCard_Camp[] troopCards, float curPercent, float orgPercent)
    {
        if (hasResult) { return; }
        mOverallDmg = overallDmg;
        mStartCount = starCount;
        mGoldGotCount = goldGotCount;       
        mFoodFotCount = foodGotCount;
        mTmpTroopCards = troopCards;
        mCurPercent = curPercent;
        mOrgPercent = orgPercent;

        new ValvaTix.EvtCityWarEndAttack(XCPlayerManager.instance.CityBattleCityData, mOverallDmg, mStartCount);
        hasResult = true;
    }

    public void AfterInit(int redGotCount, bool isOccupied)
    {
        mRedGotCount = redGotCount;  

        // An occupied city ends at exactly 0. A city that is not occupied but sits at 0 is raised
        // to 0.01, so the bar shows 1.00% and the result text, which appears only at zero, stays
        // hidden.
        if (isOccupied)
        {
            mCurPercent = 0;
        }
        else if (mCurPercent == 0f)
        {
            mCurPercent = 0.01f;
        }
        ProcessingMask.Hide();
        // InternalInit must come before InitAnimation, which reactivates the first star
        // InternalInit has just hidden and uses the star transforms it caches.
        InternalInit(mOverallDmg, mStartCount, mTmpTroopCards);//动画效果入口
        int[] resourceGots = new int[] { (int)mGoldGotCount, (int)mFoodFotCount, (int)mRedGotCount };
        UILabel[] resourceGotLabels = new UILabel[] { m_LblNormalGotGold, m_LblNormalGotFood, m_LblNormalGotRed };
        InitAnimation(mOverallDmg, mStartCount, resourceGots, resourceGotLabels);
        m_NormalResultElements.SetActive(true);

        mResultUpdated = true;
        m_DgpnlTroopsClipPanel.gameObject.SetActive(true);
        m_ResultRoot.SetActive(true);
        // The result text starts hidden; Update shows and plays it at the end only when the final
        // fraction is zero.
        m_LblResultText.gameObject.SetActive(false);
        EmpireTaskExtraData.Instance.EventScore += (int)mRedGotCount;
        EFCamera.instance.buildSceneManager.ChangeResource(Resource.RESOURCE_Gold, (int)mGoldGotCount, 12, true);
        EFCamera.instance.buildSceneManager.ChangeResource(Resource.RESOURCE_Food, (int)mFoodFotCount, 12, true);         
        // Task updates are recorded only for positive gold and food amounts, while the resource
        // changes above are applied whatever the amount.
        if((int)mGoldGotCount > 0)
        {
            EmpireTaskExtraData.AddUpdateData(1049856, (int)mGoldGotCount);
        }
        if ((int)mFoodFotCount > 0)
        {
            EmpireTaskExtraData.AddUpdateData(1050112, (int)mFoodFotCount);
        }

        //战斗结束后发送一次服务器数据
        EFGameManager.instance.BindAllSendData(false); //保留卡牌list，下一次不会重新发卡牌。     
    }

    /// <summary>
    /// Opens the panel, caches each star's transform and authored scale on first use, and hides
    /// every star so the animation can reveal them. troopCards must be non-null, since its length
    /// is read.
    /// </summary>
    private void InternalInit(int overallDmg, int starCount, SoldierCard_Camp[] troopCards)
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

        // 战斗兵种卡解结果清理
        if (null != mTroopCards)
        {
            // Cards from an earlier run are deactivated and destroyed before the new set is
            // attached.
            for (int i = 0; i != mTroopCards.Length; ++i)
            {
                GameObject gameObject = mTroopCards[i].gameObject;
                gameObject.SetActive(false);
                GameObject.Destroy(gameObject);
            }
            mTroopCards = null;
        }

        // 构造兵种卡解结果
        Transform tsfGridContentRoot = m_GridTroopsRoot.transform;
        int layer = LayerMask.NameToLayer("Pop");
        // Each card moves to the Pop layer, is parented under the grid at the origin with unit
        // scale, and is tied to the clip panel. Toggling it inactive and then active reruns its
        // disable and enable handlers under the new parent.
        for (int i = 0; i != troopCards.Length; ++i)
        {
            troopCards[i].SetLayer(layer);
            Transform tsfCardItem = troopCards[i].transform;
            GameObject goCardItem = troopCards[i].gameObject;
            tsfCardItem.parent = tsfGridContentRoot;
            tsfCardItem.localPosition = Vector3.zero;
            tsfCardItem.localScale = Vector3.one;
            CocUIUtility.SetDraggablePanel(goCardItem, m_DgpnlTroopsClipPanel);
            goCardItem.SetActive(false);
            goCardItem.SetActive(true);
        }
        // The grid repositions only after every card is attached, so it lays out the full set.
        m_GridTroopsRoot.Reposition();
        mTroopCards = troopCards;

        XCMusicManager.instance.StopBGM();
        // Any star counts as a win, which plays the win sound, clears grayscale and shows
        // m_WinObjects; zero stars greys the widgets and hides those objects.
        if (starCount > 0)
        {
            XCMusicManager.instance.PlaySE("21-Win");

            foreach (var widget in m_WinWidgets)
                widget.grayScale = 0;
            foreach (var gameObject in m_WinObjects)
                gameObject.SetActive(true);
        }
        else
        {
            XCMusicManager.instance.PlaySE("22-Lose");
            foreach (var widget in m_WinWidgets)
                widget.grayScale = 1;
            foreach (var gameObject in m_WinObjects)
                gameObject.SetActive(false);

        }
        mCenterGrid.Reposition();

        // Sets the bar to the final fraction; once mResultUpdated is set, Update overrides it by
        // interpolating from mOrgPercent.
        HPBar.sliderValue = (float)mCurPercent;
    }

    public void OnReturnHomeClick()
    {
        CloudFadeUI.instance.FadeIn();
        CloudFadeUI.instance.animEndDelegate = CloudFadeInEnd_ReturnHome;
        this.StopAllCoroutines();
    }

    // Empire Cloud Fade In End Callback : Return Home
    private void CloudFadeInEnd_ReturnHome()
    {
        hasResult = false;
        Close();
        BrareVioManager.instance.CityBattleToBuild();
    }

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
                // Each star owns an m_AnimationDuration slot: with a duration of 0.5, star index 2
                // grows while mTime runs from 1.0 to 1.5.
                float t = Mathf.Clamp01(mTime / m_AnimationDuration - mPlayStarIndex);
                float anim = m_StarAnimation.Evaluate(t);
                mTsfPlayStar.localScale = new Vector3(anim * mPlayStarFinalScale[mPlayStarIndex].x, anim * mPlayStarFinalScale[mPlayStarIndex].y, 1.0f);
                m_ArrSprStar[mPlayStarIndex].alpha = t;
                if (t == 1.0f)
                {
                    // Last frame Animation
                    mTsfPlayStar.localScale = mPlayStarFinalScale[mPlayStarIndex];
                    mPlayStarIndex++;
                    // The next star starts only if it exists in m_ArrSprStar and is within the
                    // earned count; otherwise star animation stops.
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

            // Lerp Damage Percent of the city.
            float t_Dmg = (float)mTime / mTotalTime;
            // The bar moves linearly from the starting to the final fraction: start 0.75, final
            // 0.45, mTotalTime 2 and mTime 1 give 0.60, shown as "60.00%".
            HPBar.sliderValue = LerpFloat(mOrgPercent, mCurPercent, t_Dmg);
            m_LblOverallDamageText.text = COCLocalization.L.IRT_DAMAGECITY + ":" + string.Format("{0:F2}", (HPBar.sliderValue * 100)) + "%";

            // Lerp Resource
            float t_Resource = mTime / mTotalTime;
            // LerpInt truncates, so the gold, food and red counters climb from 0 in whole numbers.
            for (int i = 0; i != mResourceGots.Length; ++i)
            {
                mResourceGotLabels[i].text = LerpInt(mResourceGots[i], t_Resource);
            }

        }
        else if (!mAnimationFinished)
        {
            // Indicate animation is done (apply last step data)
            mAnimationFinished = true;
            // Runs once after time is up and writes the exact final bar value and resource
            // amounts.
            HPBar.sliderValue = mCurPercent;
            m_LblOverallDamageText.text = COCLocalization.L.IRT_DAMAGECITY + ":" + string.Format("{0:F2}", (HPBar.sliderValue * 100)) + "%";
            for (int i = 0; i != mResourceGots.Length; ++i)
            {
                mResourceGotLabels[i].text = mResourceGots[i].ToString();
            }

            // A zero final fraction occurs only for an occupied city, since AfterInit raises other
            // zeros to 0.01; only then is the result text shown and its Animation played.
            if (mCurPercent == 0f)
            {
                m_LblResultText.gameObject.SetActive(true);

                Animation temp = m_LblResultText.gameObject.GetComponent<Animation>();

                temp.Play();
            }
        }
    }

    #region City Result Animation       
    public AnimationCurve m_StarAnimation;
    public float m_AnimationDuration;
    int mStarCount;
    float mTotalTime;
    float mTime;
    int[] mResourceGots;
    UILabel[] mResourceGotLabels;
    int mPlayStarIndex;
    Transform mTsfPlayStar;
    bool mAnimationFinished;

    void InitAnimation(int totalDamage, int starCount, int[] gots, UILabel[] labels)
    {
        // The animation lasts at least 2 seconds: a duration of 0.8 with 3 stars gives 2.4
        // seconds, while 0 stars gives 2 seconds with no star animation.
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

    string LerpInt(int to, float t)
    {
        int val = (int)(to * t);
        return val.ToString();
    }

    /// <summary>
    /// Returns org at t 0 and to at t 1, moving linearly in between; for example, org 0.75, to 0.45
    /// and t 0.5 give 0.60.
    /// </summary>
    float LerpFloat(float org, float to, float t)
    {
        float delta = to - org;
        float interpolation = delta * t + org;
        return interpolation;
    }
    #endregion
}
