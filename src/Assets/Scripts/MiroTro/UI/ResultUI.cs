/*
 * Shows the end-of-battle result screen. It displays a result text, stars that pop in one after
 * another, a damage percentage and resource totals that count up from zero, and the troop cards
 * that were used. Each of the two Init overloads runs InternalInit to open the window, swap in the
 * troop cards and pick win or lose styling, then InitAnimation to set the counters that Update
 * plays back each frame while mResultUpdated is true. The normal overload reveals the result at
 * once and grants tournament and tech rob bonuses. The single overload keeps the result hidden
 * until ResultCome reports the server outcome, showing a processing mask if none arrives within a
 * second. Both overloads push progress counts to empire tasks, and OnReturnHomeClick fades out and
 * closes the window, which destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResultUI : CocUIBase
{
    public UILabel m_LblResultText;
    public UILabel m_LblOverallDamageText;

    public UISprite[] m_ArrSprStar;

    public UILabel m_LblNormalGotGold;
    public UILabel m_LblNormalGotFood;
    public UILabel m_LblNormalGotAchieve;
    public UILabel m_LblNormalGoldRobTeck;
    public UILabel m_LblNormalFoodRobTeck;

    public UILabel m_LblSingleGotGold;
    public UILabel m_LblSingleGotFood;

    public UISprite m_SprECResourceGotIcon;
    public UILabel m_LblECResourceGotValue;

    public UIGrid m_GridTroopsRoot;
    public UIDraggablePanel m_DgpnlTroopsClipPanel;

	public GameObject	m_ResultRoot;
    public GameObject m_ProcessingMask;

    public GameObject m_NormalResultElements;
    public GameObject m_SingleResultElements;
    public GameObject m_EmpireChallengeResultElements;

    public GameObject m_LootRoot;
    public GameObject m_EmpireChallengeLootRoot;
    public GameObject m_MutilLootRoot;
	public Transform m_TsfBtnReturnHome;
    public UICenterGrid mCenterGrid;

	public UIWidget[] m_WinWidgets;
	public GameObject[] m_WinObjects;

	public UILabelEx m_SingleBattleTips;

    public GameObject battleRewardRoot;
    public Animator bgRoot, battleRankRoot;
    public UILabel goldReward, foodReward;
    public UILabelEx lblReward;
    public GameObject shrineRoot;
    public GameObject contentRoot;
    public GameObject m_MeleeRoot;
    public UISprite m_MeleeBanner;
    public UILabel m_MeleeAdd;
    /// <summary>
    /// Cached singleton. OnClose destroys the object, so the next use of instance builds a fresh
    /// window from the ResultUIRoot prefab.
    /// </summary>
    private static ResultUI _instance = null;

    public static ResultUI instance
    {
        get
        {
            if (null == _instance)
            {
                // While TutWidgetReference.sInstance is null the getter creates nothing and
                // returns null, so callers must handle a null result.
                if (null == TutWidgetReference.sInstance)
                {
                    return null;
                }

                if (_instance == null)
                {
                    _instance = CocUIUtility.CreateUI<ResultUI>("ResultUIRoot");
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Troop cards currently parented under the grid. InternalInit destroys this set before
    /// adopting the next array.
    /// </summary>
    private SoldierCard_Camp[] mTroopCards;

    /// <summary>
    /// Gate for Update: the count-up only advances while this is true. The normal Init sets it at
    /// once; the single Init clears it and waits for ResultCome(true).
    /// </summary>
    private bool mResultUpdated = false;

    /// <summary>
    /// Star scales as authored in the scene. They are captured once so the animation can grow each
    /// star from zero back to them.
    /// </summary>
    private Vector3[] mPlayStarFinalScale;
    private Transform[] mTsfPlayStars;
    //the loot item
    private UIItemRef mLootRef = null;
    /// <summary>
    /// Item views created for multi-loot results. ClearMutilRef destroys them at the start of each
    /// Init.
    /// </summary>
    private List<UIItemRef> mMutilRef = new List<UIItemRef>();
    public AnimationCurve m_StarAnimation;
    public float m_AnimationDuration;
    private int mStarCount;
    /// <summary>
    /// Length of the whole count-up, in seconds: one m_AnimationDuration per star, but never less
    /// than one duration.
    /// </summary>
    private float mTotalTime;
    private float mTime;
    private int[] mResourceGots;
    private UILabel[] mResourceGotLabels;
    private int mTotalDamage;
    /// <summary>
    /// Index and transform of the star being animated. A null transform means no earned star is
    /// left to play.
    /// </summary>
    private int mPlayStarIndex;
    private Transform mTsfPlayStar;
    private bool mAnimationFinished;

    /// <summary>
    /// Closing destroys the whole window, so instance creates a new one on the next call.
    /// </summary>
    protected override void OnClose()
    {
        base.OnClose();
        Destroy(gameObject);
    }

    /// <summary>
    /// Sets up the result for a normal-style battle. Only a NormalBattle passes its stars to
    /// InitBattleReward; other types pass 0, which hides the tournament panel.
    /// </summary>
    public void Init(string resultText, int overallDmg, int starCount, int goldGotCount, int foodGotCount, int achieveGotCount, SoldierCard_Camp[] troopCards)
	{
        ClearMutilRef();
        
        InternalInit(resultText, overallDmg, starCount, troopCards);
        if (EFGameManager.instance.battleType == EFGameManager.BattleType.NormalBattle)
        {
            InitBattleReward(starCount);
        }
        else
        {
            InitBattleReward(0);
        }

        
        // The tech rob bonus adds rate times each looted amount, truncated. For example, 1000 gold
        // at rate 0.15 grants 150 extra gold. The extra amounts are kept in _moreGold and
        // _moreFood so Update can count them up.
        float rate = XCPlayerManager.instance.Player.GetEmpireTeckBonus(EmpireTeckType.TeckRob);
        // Rates at or below 0.00001 are treated as no bonus.
        if (rate > 0.00001f)
        {
            XCBuildSceneManager build = EFCamera.instance.buildSceneManager;
            _moreGold = (int)(goldGotCount * rate);
            _moreFood = (int)(foodGotCount * rate);
            if (goldGotCount > 0 && _moreGold > 0)
            {
                build.ChangeResource(Resource.RESOURCE_Gold, (int)(goldGotCount * rate),COCDDz.MethodType.TechnologyReward);
            }
            if (foodGotCount > 0 && _moreFood > 0)
            {
                build.ChangeResource(Resource.RESOURCE_Food, (int)(foodGotCount * rate),COCDDz.MethodType.TechnologyReward);
            }
        }
        // The rob labels start empty. Update fills each one only when its bonus is positive.
        m_LblNormalGoldRobTeck.text = string.Empty;
        m_LblNormalFoodRobTeck.text = string.Empty;

        // Gold, food and achievement values pair by index with these three labels, and Update
        // counts each label up to its value.
        int[] resourceGots = { goldGotCount, foodGotCount, achieveGotCount };
        UILabel[] resGotLabels = { m_LblNormalGotGold, m_LblNormalGotFood, m_LblNormalGotAchieve };

        InitAnimation(overallDmg, starCount, resourceGots, resGotLabels);

		m_NormalResultElements.SetActive(true);
		m_SingleResultElements.SetActive(false);
        m_EmpireChallengeResultElements.SetActive(false);
        m_MeleeRoot.SetActive(false);
		// The normal result needs no server reply, so the result root is shown and the animation
		// starts immediately.
		mResultUpdated = true;

		m_DgpnlTroopsClipPanel.gameObject.SetActive(true);
		m_ResultRoot.SetActive(true);
        m_ProcessingMask.SetActive(false);

        // Only positive achievement gains count toward the task; zero and negative values are
        // skipped.
        if (achieveGotCount != 0)
        {
            if (achieveGotCount > 0)
            {
                EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.Rss_Count1, achieveGotCount);
            }
        }
        if (goldGotCount > 0)
        {
            EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.Rss_Count3, goldGotCount);
        }
        if (foodGotCount > 0)
        {
            EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.Rss_Count4, foodGotCount);
        }

        // Appoint battles also feed the Task5 counters, on top of the Task3 counters that every
        // call here feeds.
        bool appoint = EFGameManager.instance.battleType == EFGameManager.BattleType.AppointBattle;
        if (starCount > 0)
        {
            AchievementPreData.UpdateAchievement(AchievementType.Win_One, 1);
            RuntimeTask.OnMultiComplete(starCount);

            // Star counters are cumulative. Three stars count toward both the two-star and
            // three-star targets, two stars count only toward the two-star one, and one star
            // counts toward neither.
            switch (starCount)
            {
                case 3:
                    if (appoint)
                    {
                        EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.Task5_WorStarCount2, 1);
                        EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.Task5_WorStarCount3, 1);
                    }

                    EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.Task3_WorStarCount2, 1);
                    EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.Task3_WorStarCount3, 1);
                    break;
                case 2:
                    if (appoint)
                    {
                        EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.Task5_WorStarCount2, 1);
                    }
                    EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.Task3_WorStarCount2, 1);
                    break;
            }

            if (appoint)
            {
                EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.Task5_WorFightCount, 1);
            }
            EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.Task3_WorFightCount, 1);
        }
        // The land counters are bumped whether the battle was won or lost.
        if (appoint)
        {
            EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.Task5_LandCount3, 1);
        }
        EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.Task3_LandCount3, 1);

        var bData = XCPlayerManager.instance.battleData;
        if (starCount > 0 && bData.EmpireMeleeAdd > 0)
        {
            // The melee bonus is scaled by thirds of the stars and floored. With EmpireMeleeAdd 10
            // and 2 stars, 10 / 3 * 2 = 6.67 shows as +6.
            var add = Mathf.FloorToInt(bData.EmpireMeleeAdd / 3f * starCount);
            var guild = XCPlayerManager.Me.GuildInfo;
            m_MeleeRoot.SetActive(true);
            // The banner sprite name is the prefix plus the guild's banner id, or 1 with no guild,
            // with 25 passed as the max size.
            Utility.SetSpriteNameMaxSize(m_MeleeBanner,"ES"+(guild==null ? 1: guild.BannerId),25);
            m_MeleeAdd.text = "+" + add;
        }
    }

    /// <summary>
    /// init single battle result UI
    /// </summary>
    public void Init(string resultText, int overallDmg, int starCount, int goldGotCount, int foodGotCount, int startGold, int startFood, SoldierCard_Camp[] troopCards)
	{
        // Clearing the previous multi-loot items first keeps ResultCome from appending to items
        // left over from an earlier battle.
        ClearMutilRef();

        InternalInit(resultText, overallDmg, starCount, troopCards);

        // The tip is shown only for a zero-star result.
        if (starCount == 0)
        {
            m_SingleBattleTips.gameObject.SetActive(true);
        }
        else
        {
            m_SingleBattleTips.gameObject.SetActive(false);
        }

		// In tutorial mode the return button is centred at x 0. CloudFadeInEnd_ReturnHome moves it
		// back to x -100 when the window closes.
		if (TutRoot.sTutorialMode)
		{
			Vector3 pos = m_TsfBtnReturnHome.localPosition;
			pos.x = 0;
			m_TsfBtnReturnHome.localPosition = pos;
		}

        int[] resourceGots = { goldGotCount, foodGotCount };
        UILabel[] resGotLabels = { m_LblSingleGotGold, m_LblSingleGotFood };

        InitAnimation(overallDmg, starCount, resourceGots, resGotLabels);

		m_NormalResultElements.SetActive(false);
		m_SingleResultElements.SetActive(true);
        m_EmpireChallengeResultElements.SetActive(false);

        m_MeleeRoot.SetActive(false);
		// The result stays hidden and Update stays idle until ResultCome(true) sets
		// mResultUpdated.
		mResultUpdated = false;

		m_DgpnlTroopsClipPanel.gameObject.SetActive(false);
		m_ResultRoot.SetActive(false);

        // Shows the processing mask only if no result has arrived after one second.
        StartCoroutine(ShowMask());

        // Task progress uses the raw gains, before the clamp below.
        if (goldGotCount > 0)
        {
            EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.PrTask_Rss_Count1, goldGotCount);
        }
        if (foodGotCount > 0)
        {
            EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.PrTask_Rss_Count2, foodGotCount);
        }

        var player = XCPlayerManager.Me;
        // Gains are clamped to the storage room left. With a gold max of 5000, a start of 4800 and
        // 500 gained, only 200 is reported; a negative gain becomes 0.
        foodGotCount = Mathf.Clamp(foodGotCount, 0, player.GetFoodMax() - startFood);
        goldGotCount = Mathf.Clamp(goldGotCount, 0, player.GetGoldMax() - startGold); ;
        // Gold and food are reset to their values at battle start, and the clamped gains are
        // passed to the EvtUpdateLevelData built next.
        player.InitGold(startGold, COCDDz.MethodType.LocalGame);
        player.InitFood(startFood, COCDDz.MethodType.LocalGame);

        // Constructed with the clamped gains and the star count; the instance is not kept.
        new ValvaTix.EvtUpdateLevelData(goldGotCount, foodGotCount, starCount);
        if (starCount > 0)
        {
            // Applies the same cumulative star rule as the normal overload, but feeds the PrTask
            // counters.
            switch (starCount)
            {
                case 3:
                    EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.PrTask_WorStarCount2, 1);
                    EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.PrTask_WorStarCount3, 1);
                    break;
                case 2:
                    EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.PrTask_WorStarCount2, 1);
                    break;
            }
            EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.PrTask_WorFightCount, 1);
        }
        EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.PrTask_LandCount3, 1);


    }

    /// <summary>
    /// Shared setup for both overloads. It opens the window first, then resets the stars, replaces
    /// the troop cards and applies win or lose styling.
    /// </summary>
    private void InternalInit(string resultText, int overallDmg, int starCount, SoldierCard_Camp[] troopCards)
	{
        Open();
        m_SingleBattleTips.gameObject.SetActive(false);
        // Star transforms and their authored scales are captured only on the first call. Later
        // calls reuse them, since the animation leaves each star at its final scale.
        if (mTsfPlayStars == null || mPlayStarFinalScale == null)
		{
			mTsfPlayStars = new Transform[m_ArrSprStar.Length];
			mPlayStarFinalScale = new Vector3[m_ArrSprStar.Length];
			for (int i = 0; i != m_ArrSprStar.Length; ++i)
			{
				mTsfPlayStars[i] = m_ArrSprStar[i].transform;
				mPlayStarFinalScale[i] = mTsfPlayStars[i].localScale;
			}
		}

		m_LblResultText.text = resultText;

		// All stars start hidden; InitAnimation and Update reveal only as many as were earned.
		for (int i = 0; i < m_ArrSprStar.Length; ++i)
		{
			m_ArrSprStar[i].gameObject.SetActive(false);
		}

		// Cards from a previous result are deactivated and destroyed so they do not linger in the
		// grid.
		if (mTroopCards != null)
		{
			for (int i = 0; i != mTroopCards.Length; ++i)
			{
				GameObject go = mTroopCards[i].gameObject;
				go.SetActive(false);
				Destroy(go);
			}
			mTroopCards = null;
		}

		Transform tsfParent = m_GridTroopsRoot.transform;
		int troopCardLayer = LayerMask.NameToLayer("Pop");
		// Each card is moved to the Pop layer, reparented under the grid at zero position and unit
		// scale, and hooked to the drag panel so the list can scroll.
		for (int i = 0; i != troopCards.Length; ++i)
		{
			troopCards[i].SetLayer(troopCardLayer);

			Transform tsf = troopCards[i].transform;
			GameObject go = troopCards[i].gameObject;

			tsf.parent = tsfParent;
			tsf.localPosition = Vector3.zero;
			tsf.localScale = Vector3.one;
			CocUIUtility.SetDraggablePanel(go, m_DgpnlTroopsClipPanel);

			go.SetActive(false);
			go.SetActive(true);
		}
		// The grid is laid out once after all cards are added. The array is kept so the next call
		// can destroy these cards.
		m_GridTroopsRoot.Reposition();
		mTroopCards = troopCards;

		XCMusicManager.instance.StopBGM();
		bool isWin = false;
		// A challenge battle needs at least 2 stars to count as a win; every other battle type
		// wins with 1.
		if (EFGameManager.instance.battleType == EFGameManager.BattleType.ChallengeBattle)
		{
			if (starCount > 1)
			{
				isWin = true;
			}
		}
		else
		{
			if (starCount > 0)
				isWin = true;
		}

		if (isWin)
		{
			XCMusicManager.instance.PlaySE("21-Win");

			// A win clears the grayscale on the result widgets and shows the win-only objects. A
			// loss grays the widgets and hides those objects.
			foreach (UIWidget w in m_WinWidgets)
			{
				w.grayScale = 0;
			}

			foreach (GameObject go in m_WinObjects)
			{
				go.SetActive(true);
			}
		}
		else
		{
			XCMusicManager.instance.PlaySE("22-Lose");

			foreach (UIWidget w in m_WinWidgets)
			{
				w.grayScale = 1;
			}

			foreach (GameObject go in m_WinObjects)
			{
				go.SetActive(false);
			}
		}

        mCenterGrid.Reposition();
	}

    /// <summary>
    /// Grants and shows the tournament reward. Nothing happens beyond hiding the panel for 0 stars
    /// or while the tournament is closed. A rank outside the data table leaves the panel active,
    /// with no reward granted and no animation started.
    /// </summary>
    private void InitBattleReward(int starCount)
    {
        if (starCount == 0 || !TournamentAssets.Instance.isOpen)
        {
            battleRewardRoot.SetActive(false);
            return;
        }
        
        battleRewardRoot.SetActive(true);
        int rank = (int)XCPlayerManager.instance.Player.mTournamentRank;
        if (rank < TournamentAssets.Instance.tournamentData.Count)
        {
            // Food is a fixed share of the rank's max gold, then both are scaled by the star
            // share. With MaxGoldReward 1000, foodPrecent 0.5 and starPrecent[1] 0.8, 2 stars
            // grant 800 gold and 400 food. starPrecent needs at least as many entries as the star
            // count.
            int maxGold = (int)(TournamentAssets.Instance.tournamentData[rank].MaxGoldReward);
            int maxFood = (int)(maxGold * TournamentAssets.Instance.foodPrecent);

            maxGold = (int)(maxGold * TournamentAssets.Instance.starPrecent[starCount - 1]);
            maxFood = (int)(maxFood * TournamentAssets.Instance.starPrecent[starCount - 1]);
            EFCamera.instance.buildSceneManager.ChangeResource(Resource.RESOURCE_Gold, maxGold,COCDDz.MethodType.TournamentReward);
            EFCamera.instance.buildSceneManager.ChangeResource(Resource.RESOURCE_Food, maxFood, COCDDz.MethodType.TournamentReward);
            StartCoroutine(PlayBattleRewardAnim(rank, maxGold, maxFood));
        }
    }


    /// <summary>
    /// Plays the reward panel in timed steps: the background animation first, the rank icon 1
    /// second later, the shrine after another second, then the +gold, +food and rank text 0.52
    /// seconds after that. OnReturnHomeClick stops it through StopAllCoroutines.
    /// </summary>
    IEnumerator PlayBattleRewardAnim(int level ,int gold, int food)
    {
        battleRankRoot.gameObject.SetActive(false);
        shrineRoot.SetActive(false);
        contentRoot.SetActive(false);
        bgRoot.SetBool("PlayAnim", true);
        yield return new WaitForSeconds(1f);
        battleRankRoot.gameObject.SetActive(true);
        TournamentIcon ui = battleRankRoot.GetComponent<TournamentIcon>();
        if (ui != null)
        {
            ui.SetIcon(level);
        }
        battleRankRoot.SetBool("PlayAnim", true);
        yield return new WaitForSeconds(1f);
        shrineRoot.SetActive(true);
        yield return new WaitForSeconds(0.52f);
        contentRoot.SetActive(true);
        goldReward.text = "+"+gold;
        foodReward.text = "+"+food;
        lblReward.text = TournamentAssets.Instance.GetRankText(level);
    }

    public void OnReturnHomeClick()
    {
        EFGameManager gm = EFGameManager.instance;
        // Leaving waits for the end-battle message to return, except in local and challenge
        // battles. Otherwise the click only stops running coroutines. ResultCome(false) also comes
        // through here.
        if (ValvaTix.Replay.MsgEndBattle.EventReturned || 
            gm.battleType == EFGameManager.BattleType.LocalBattle ||
            gm.battleType == EFGameManager.BattleType.ChallengeBattle)
        {
            CloudFadeUI.instance.FadeIn();
            // The fade calls CloudFadeInEnd_ReturnHome when it ends. Task data is flushed with
            // EndUpdate(true) at the same time.
            CloudFadeUI.instance.animEndDelegate = CloudFadeInEnd_ReturnHome;
            EmpireTaskExtraData.EndUpdate(true);
        }
        StopAllCoroutines();
    }

    /// <summary>
    /// Runs once the fade covers the screen. It undoes the tutorial button shift, closes (and so
    /// destroys) this window, then asks the manager object to switch back to the build scene;
    /// DontRequireReceiver avoids an error if nothing handles the message.
    /// </summary>
    private void CloudFadeInEnd_ReturnHome()
    {
        if (TutRoot.sTutorialMode)
        {
            Vector3 pos = m_TsfBtnReturnHome.localPosition;
            pos.x = -100;
            m_TsfBtnReturnHome.localPosition = pos;
        }
        Close();
        BrareVioManager.instance.SendMessage("BattleToBuild", SendMessageOptions.DontRequireReceiver);
    }

	/// <summary>
	/// Destroys every multi-loot item view and empties the list. Both Init overloads call this
	/// before a new result.
	/// </summary>
	public void ClearMutilRef()
	{
        foreach (UIItemRef temp in mMutilRef)
        {
            Destroy(temp.gameObject);
        }
        mMutilRef.Clear();

	}

    /// <summary>
    /// Re-lays out the multi-loot items; it needs a UICenterGrid on m_MutilLootRoot.
    /// </summary>
    public void RefreshGrid()
    {
        m_MutilLootRoot.GetComponent<UICenterGrid>().Reposition();
    }

    /// <summary>
    /// Receives the server outcome of a battle. A true result reveals the result and starts the
    /// count-up; a false one leaves as if Return Home were clicked. In multi mode each call appends
    /// one item with the given stack count; otherwise the single loot view is replaced.
    /// </summary>
    public void ResultCome(bool result, ValvaTix.Item loot, bool isMutil = false, int number = 0)
    {
        if (result)
        {
            mResultUpdated = true;

            m_DgpnlTroopsClipPanel.gameObject.SetActive(true);
            m_ResultRoot.SetActive(true);
            m_ProcessingMask.SetActive(false);
            if (isMutil)
            {
                
                if (loot != null)
                {
                    UIItemRef itemRef  = XCItemDataManager.Instance.createTemporaryUIItemRef(loot.item_code, m_MutilLootRoot,null);
                    itemRef.itRef.stack = number;
                    if (mMutilRef != null)
                    {
                        itemRef.refresh(true);
                    }
                    mMutilRef.Add(itemRef);
                    // This item code also advances the collect-count task by the stack number.
                    if (loot.item_code == "3010001")
                    {
                        EmpireTaskExtraData.AddUpdateData((int)EmpireTaskTargetType.Task7_CollectCount, number);
                    }
                }
            }
            else
            {
                // The previous single loot view is destroyed even when no new loot arrives, so a
                // null loot leaves none shown.
                if (mLootRef != null)
                {
                    Destroy(mLootRef.gameObject);
                }
                if (loot != null)
                {
                    mLootRef = XCItemDataManager.Instance.createTemporaryUIItemRef(loot.item_code, m_LootRoot,null);
                    if (mLootRef != null)
                    {
                        mLootRef.refresh(false);
                    }
                }

            }
        }
        else
        {
            OnReturnHomeClick();
        }
    }

    /// <summary>
    /// Hides the mask, waits one second, and shows it only if no result has arrived by then, so
    /// quick replies never flash the mask.
    /// </summary>
    IEnumerator ShowMask()
    {
        m_ProcessingMask.SetActive(false);
        yield return new WaitForSeconds(1.0f);

        if (!mResultUpdated)
        {
            m_ProcessingMask.SetActive(true);
        }
    }

    /// <summary>
    /// Drives the count-up each frame once mResultUpdated is set. During mTotalTime it grows the
    /// stars one after another and lerps the labels up from 0; on the first frame afterwards it
    /// writes the exact final values once.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        enabled = true;

        if (!mResultUpdated) return;

        mTime += Time.deltaTime;

        if (mTime <= mTotalTime)
        {
            if (mTsfPlayStar != null)
            {
                // Each star gets its own slice of time: t is mTime measured in durations, minus
                // the star index, clamped to 0..1. With a duration of 0.5 and mTime 0.7, star 1
                // has t = 1.4 - 1 = 0.4.
                float t = Mathf.Clamp01(mTime / m_AnimationDuration - mPlayStarIndex);
                float curveValue = m_StarAnimation.Evaluate(t);
                mTsfPlayStar.localScale = new Vector3(curveValue * mPlayStarFinalScale[mPlayStarIndex].x, curveValue * mPlayStarFinalScale[mPlayStarIndex].y, 1);

                m_ArrSprStar[mPlayStarIndex].alpha = t;

                // Once its slice is full, the star snaps to its authored scale and the next earned
                // star appears at zero alpha. After the last earned star, no star is played.
                if (t == 1.0f)
                {
                    mTsfPlayStar.localScale = mPlayStarFinalScale[mPlayStarIndex];
                    mPlayStarIndex++;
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

            // All labels share one progress value over the whole time, so they reach their totals
            // as the last star finishes.
            float t2 = mTime / mTotalTime;

            m_LblOverallDamageText.text = COCLocalization.L.IRT_OVERALLDAMAGE + ":" + LerpInt(mTotalDamage, t2) + "%";

            for (int i = 0; i != mResourceGots.Length; ++i)
            {
                mResourceGotLabels[i].text = LerpInt(mResourceGots[i], t2);
            }
            if (_moreGold > 0)
            {
                m_LblNormalGoldRobTeck.text = "+" + LerpInt(_moreGold, t2);
            }
            if (_moreFood > 0)
            {
                m_LblNormalFoodRobTeck.text = "+" + LerpInt((int)_moreFood, t2);
            }
        }
        else if(!mAnimationFinished)
        {
            // Truncation in LerpInt can stop short of the totals, so the exact values are written
            // here once, guarded by mAnimationFinished.
            mAnimationFinished = true;

            m_LblOverallDamageText.text = COCLocalization.L.IRT_OVERALLDAMAGE + ":" + mTotalDamage.ToString() + "%";

            for (int i = 0; i != mResourceGots.Length; ++i)
            {
                mResourceGotLabels[i].text = mResourceGots[i].ToString();
            }
            if (_moreGold > 0)
            {
                m_LblNormalGoldRobTeck.text = "+" + _moreGold;
            }
            if (_moreFood > 0)
            {
                m_LblNormalFoodRobTeck.text = "+" +_moreFood;
            }
        }
    }

    /// <summary>
    /// Resets the count-up state and needs InternalInit to have filled mTsfPlayStars first. With a
    /// duration of 0.5, 3 stars give 1.5 seconds and 0 stars give 0.5. The first star is shown at
    /// alpha 0 only if at least one was earned.
    /// </summary>
    private void InitAnimation(int totalDamage, int starCount, int[] gots, UILabel[] labels)
    {
        mTotalTime = Mathf.Max(m_AnimationDuration, m_AnimationDuration * starCount);
        mTime = 0;
        mStarCount = starCount;
        mResourceGots = gots;
        mResourceGotLabels = labels;
        mTotalDamage = totalDamage;

        mPlayStarIndex = 0;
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

        enabled = true;
        mAnimationFinished = false;
    }

    /// <summary>
    /// Truncates toward zero: LerpInt(150, 0.5) gives "75" and LerpInt(7, 0.9) gives "6".
    /// </summary>
    string LerpInt(int to, float t)
    {
        return ((int)(to * t)).ToString();
    }
    /// <summary>
    /// Tech rob bonus amounts set by the normal Init and counted up by Update; a value of zero
    /// keeps its label empty.
    /// </summary>
    private int _moreGold = 0;
    private int _moreFood = 0;
}
