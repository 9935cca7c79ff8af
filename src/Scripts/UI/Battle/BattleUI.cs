/*
 * Drives the battle screen HUD: it fills in enemy info, builds one troop card per battle agent,
 * tracks the selected card, shows countdowns and damage stars, and passes the outcome to the
 * result screen. OnEnable picks the local-battle or networked Init overload. Both run
 * MatchInternalInit and then InternalInit, which reset state and rebuild the cards, and OnDisable
 * clears the cards and unsubscribes. The game manager's start and timeout events set
 * mBattleStarted and mBattleEnded. LateUpdate reads these flags to choose which countdown to show
 * and to fire OnBattleEnd once star animations finish.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleUI : MonoBehaviour {
    /// <summary>
    /// Seconds LateUpdate waits after the battle is marked ended before OnBattleEnd runs; time only
    /// counts down in frames where no star animation is pending.
    /// </summary>
    private const float kEndbattleCountdown = 1f;

    public UILabel m_EnemyLevel;
    public UILabel m_EnemyName;
    public UILabel m_OverallDamagePercent;
    public UISprite[] m_OverallDamageStars;
    public UIGrid m_TroopsGrid;
    public GameObject m_Selection;
    public Vector3 m_SelectionOffset;
    public SoldierCard_Camp m_SoldierCardPrefab;
    /// <summary>
    /// Minimum seconds between refreshes of the countdown text in LateUpdate; only non-local
    /// battles refresh it, so an interval of 0.5 updates it at most twice a second.
    /// </summary>
    public float m_UpdateInterval;
    public BattleStarAnimation m_BattleStarAnimation;
    public UILabel m_EnemyGold;
    public UILabel m_EnemyFood;

    public UILabel m_PointVictory;
    public UILabel m_PointDefeat;

    public UILabel m_FindNextCostText;
    public GameObject m_FindNextButton;

    public UILabel m_BattleRemainTimeText;
    public UILabel m_BattleRemainPrefix;

    public UISprite m_EmpireMeleeBanner;
    public UILabel m_EmpireMeleeScore;

    public GameObject m_NormalAndSingleBattleElements;
    public GameObject m_NormalBattleElements;
    public GameObject m_EmpireChallengeElements;
    public GameObject m_HandHintElements;
    public GameObject m_BattleStartElements;
    public Transform m_CooldownElements;
    public GameObject m_EmpireMeleeElements;
    public EmpireChallengeResourceBar[] m_EmpireChallengeResourceBars;
    public UISprite m_EmpireChallengeEnemyResourceIcon;
    public UILabel m_EmpireChallengeEnemyResourceValue;

    public GameObject EmpireInfo;
    public UILabel EmpireName;
    public UISprite EmpireBanner;
    public UISprite logoIcon;

    protected Transform mTroopsGridTransform;
    protected Transform mSelectionTransform;
    /// <summary>
    /// Added to a card's local position to place the selection marker; computed once in
    /// InternalInit.
    /// </summary>
    protected Vector3 mSelectionOffset;
    /// <summary>
    /// Card currently highlighted; OnSoldierCardEmpty and OnCreateSoldier compare against it.
    /// </summary>
    protected SoldierCard_Camp _selected;
    protected float mLastUpdateTime;

    protected bool mBattleStarted;
    protected bool mBattleEnded;
    /// <summary>
    /// Remaining end delay; reset to kEndbattleCountdown on every init and decreased in LateUpdate.
    /// </summary>
    protected float mEndbattleCountdown;
    /// <summary>
    /// Star animations started but not yet finished; incremented in PlayStarAnimation and
    /// decremented in StarAnimationEnd, and the end countdown pauses while it is above zero.
    /// </summary>
    protected int mPlayingStarAnimationCount;

    /// <summary>
    /// Set in OnEnable for LocalBattle. It turns off countdown refresh, limits event subscription
    /// to battle start, and makes the end button ask for confirmation even before the battle
    /// starts.
    /// </summary>
    protected bool mIsLocalBattle;
    protected EmpireChallengeResourceBar mCurrentEmpireChallengeResourceBar;
    protected int mEmpireChallengeRobbedValue;

    /// <summary>
    /// Player's own gold and food when a local battle opens, passed to the result screen in
    /// OnBattleEnd.
    /// </summary>
    protected int mSinglePlayStartGold;
    protected int mSinglePlayStartFood;

    /// <summary>
    /// Local-battle setup called by OnEnable: runs the shared init, then hides the countdown and
    /// find-next button and shows only the common element group.
    /// </summary>
    public void Init(int enemyLevel, string enemyName, int enemyGold, int enemyFood) {
        MatchInternalInit(enemyLevel, enemyName);
        UpdateEnemyResource(enemyGold, enemyFood);

        m_BattleRemainPrefix.gameObject.SetActive(false);
        m_BattleRemainTimeText.gameObject.SetActive(false);

        m_FindNextButton.SetActive(false);

        m_NormalAndSingleBattleElements.SetActive(true);
        m_NormalBattleElements.SetActive(false);
        m_EmpireChallengeElements.SetActive(false);
        m_EmpireMeleeElements.SetActive(false);

        // All challenge resource bars start hidden here, as they do in the networked overload.
        foreach (EmpireChallengeResourceBar resourceBar in m_EmpireChallengeResourceBars)
            resourceBar.gameObject.SetActive(false);

        var data = XCPlayerManager.instance.Opponent;
        // The opponent's guild block is shown with its name and banner sprite only when the
        // opponent has a guild.
        if (data.GuildInfo.HasGuild) {
            EmpireInfo.gameObject.SetActive(true);
            EmpireName.text = data.GuildInfo.GuildName;
            EmpireBanner.spriteName = "ES" + data.GuildInfo.BannerId;
        } else {
            EmpireInfo.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Networked-battle setup: also fills the victory and defeat point labels from entries 3 and 0
    /// of AttackPoints and shows the "starts in" prefix, while the time text stays empty until
    /// LateUpdate writes the wait countdown.
    /// </summary>
    public void Init(int enemyLevel, string enemyName, int enemyGold, int enemyFood, BattleData bd) {
        MatchInternalInit(enemyLevel, enemyName);
        UpdateEnemyResource (enemyGold, enemyFood);

        m_PointVictory.text = bd.AttackPoints[3].ToString();
        m_PointDefeat.text = bd.AttackPoints[0].ToString();
        m_BattleRemainPrefix.text = COCLocalization.L.IBT_BATTLESTARTSIN + ":";
        m_BattleRemainPrefix.gameObject.SetActive(true);
        m_BattleRemainTimeText.text = string.Empty;
        m_BattleRemainTimeText.gameObject.SetActive(true);

        m_FindNextCostText.text = EFUtility.GetMatchCost(XCPlayerManager.instance.Player.GetTownCenterLevel()).ToString();
        // Find-next is offered only for NormalBattle, and OnBattleStart hides it again.
        m_FindNextButton.SetActive(EFGameManager.instance.battleType == EFGameManager.BattleType.NormalBattle);

        m_NormalAndSingleBattleElements.SetActive(true);
        m_NormalBattleElements.SetActive(true);
        m_EmpireChallengeElements.SetActive(false);
        m_EmpireMeleeElements.SetActive(false);

        foreach (EmpireChallengeResourceBar resourceBar in m_EmpireChallengeResourceBars)
            resourceBar.gameObject.SetActive(false);

        var data = XCPlayerManager.instance.Opponent;
        if (data.GuildInfo.HasGuild) {
            EmpireInfo.gameObject.SetActive(true);
            EmpireName.text = data.GuildInfo.GuildName;
            EmpireBanner.spriteName = "ES" + data.GuildInfo.BannerId;

            // The melee score appears only when the opponent has a guild and EmpireMeleeAdd is
            // zero or more; its banner uses the player's own guild, falling back to banner id "1"
            // when the player's GuildInfo is null.
            if (bd.EmpireMeleeAdd >= 0) {
                GuildInfoData mine = XCPlayerManager.Me.GuildInfo;
                m_EmpireMeleeElements.SetActive(true);
                m_EmpireMeleeScore.text = bd.EmpireMeleeAdd.ToString();
                Utility.SetSpriteNameMaxSize(m_EmpireMeleeBanner, "ES" + (mine == null ? "1" : mine.BannerId.ToString()), 23f, false);
            }
        } else {
            EmpireInfo.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Resets the star row, builds one card per entry of the scene manager's military array, and
    /// selects the first card; the cast to XCBattleSceneManager is used without a null check.
    /// </summary>
    protected void InternalInit() {
        for (int i = 0; i != m_OverallDamageStars.Length; ++i)
        {
            // Grays every star; StarAnimationEnd restores color one star at a time by setting
            // grayScale to 0.
            m_OverallDamageStars[i].grayScale = 1f;
        }

        mTroopsGridTransform = m_TroopsGrid.transform;

        m_Selection.SetActive(false);
        mSelectionTransform = m_Selection.transform;
        // Card local positions are relative to the grid, so the grid's own local position is
        // folded in once here and each selection only adds the card's position.
        mSelectionOffset = m_SelectionOffset + mTroopsGridTransform.localPosition;

        AvatarPredefinedData avatarPredefinedData = EFUtility.GetAvatarPredefinedData();
        TemplePreData templePreData = EFUtility.GetTemplePreData();
        XCBattleSceneManager sceneManager = EFCamera.instance.activeSceneManager as XCBattleSceneManager;

        PlayerData playerData = XCPlayerManager.instance.Player;

        int uiLayer = LayerMask.NameToLayer("LegacyUI");
        SoldierCard_Camp sc = null;

        var draggablePanel = mTroopsGridTransform.parent.GetComponent<UIDraggablePanel>();

        AUAgent[] military = sceneManager.military;
        // Each card's index equals the agent's index in military, which CollectUsedArmy,
        // TrySelectCard and the scene manager's selection rely on.
        for (int index = 0; index < military.Length; ++index) {
            AUAgent agent = military[index];
            SoldierCard_Camp soldierCard = CocUIUtility.CreateInstance(m_SoldierCardPrefab, mTroopsGridTransform);

            EFObjectID id = agent.Id;
            int level = 0;
            string icon;
            // Branches are tested in order. Ids from BID_Warrior up to but excluding BID_Warlock
            // get a soldier level and avatar name, and ids strictly between BID_Undecided and
            // BID_WarKingAltar get a hero icon with level 0. BID_SmallCastle uses the player's
            // guild banner sprite, and anything else gets a magic level and temple icon.
            if (id >= EFObjectID.BID_Warrior && id < EFObjectID.BID_Warlock) {
                level = playerData.GetSoldierLevel(id);
                icon = avatarPredefinedData.GetData(id).name;
            } else if (id > EFObjectID.BID_Undecided && id < EFObjectID.BID_WarKingAltar) {
                icon = EFUtility.GetHeroIconName(id, false);
            } else if (id == EFObjectID.BID_SmallCastle) {
                icon = "ES" + XCPlayerManager.instance.Player.GuildInfo.BannerId.ToString();
            } else {
                level = playerData.GetMagicLevel(id);
                icon = templePreData.GetData(id).iconName;
            }
						
            // The count shown is the agent's m_Remain truncated to int.
            soldierCard.Init(this, index, (int)agent.m_Remain, level, icon);
            soldierCard.SetLayer(uiLayer);
            soldierCard.SetDraggablePanel(draggablePanel);

            if (sc == null)
            {
                sc = soldierCard;
            }
        }

        // The grid lays out its children before the draggable panel resets to the new content; any
        // exception from ResetPosition is swallowed so first-card selection and star init still
        // run.
        m_TroopsGrid.Reposition();
        try {
            draggablePanel.ResetPosition();
        } catch {
            // ignored
        }

        // With an empty military array no card exists, and the selection marker stays hidden.
        if (sc != null)
        {
            OnSoldierCardSelected(sc);
        }

        m_BattleStarAnimation.Init();
    }

    /// <summary>
    /// Shared by both Init overloads. Writes the enemy labels, resets the damage text to "0%",
    /// shows the hand hint and puts the cooldown group at y -20 (OnBattleStart moves it to -88).
    /// Then it rebuilds the cards and clears the end-of-battle state.
    /// </summary>
    void MatchInternalInit(int enemyLevel, string enemyName) {
        m_EnemyLevel.text = enemyLevel.ToString();
        m_EnemyName.text = enemyName;
        m_OverallDamagePercent.text = "0%";

        m_HandHintElements.SetActive(true);
        m_BattleStartElements.SetActive(false);

        m_CooldownElements.localPosition = new Vector3(0f, -20f, 0f);

        InternalInit();
        mBattleStarted = false;
        mBattleEnded = false;
        mEndbattleCountdown = kEndbattleCountdown;
        mPlayingStarAnimationCount = 0;
        PlayerData opponent = XCPlayerManager.instance.Opponent;

        LogoData.Instance.SetLogoDataIcon(logoIcon, opponent.CurLogo);
    }

    /// <summary>
    /// For a local battle, the displayed enemy level comes from the unpacked single value: level 2
    /// with difficulty 1 gives 3*2+1+1*(2*2+5) = 16, and difficulty 0 gives 7. Networked battles
    /// use the opponent's exp instead and also subscribe to the timeout event.
    /// </summary>
    void OnEnable() {
        EFGameManager instance = EFGameManager.instance;
        PlayerData playerData = XCPlayerManager.instance.Player;
        PlayerData opponnet = XCPlayerManager.instance.Opponent;
        XCBattleSceneManager sceneManager = EFCamera.instance.activeSceneManager as XCBattleSceneManager;
        if(instance.battleType == EFGameManager.BattleType.LocalBattle)
        {
            mIsLocalBattle = true;
            instance.realBattleStart += new System.Action(OnBattleStart);
            int level, difficulty;
            level = RuntimeSingle.Unpack((int)instance.single, out difficulty);
            Init(3 * level + 1 + difficulty * (2 * level + 5),
                opponnet.GetNickName(),
                sceneManager.canRobGoldCount,
                sceneManager.canRobFoodCount);
            mSinglePlayStartGold = playerData.GetGold();
            mSinglePlayStartFood = playerData.GetFood();
        }
        else
        {
            mIsLocalBattle = false;
            EFGameManager.instance.realBattleStart += new System.Action(OnBattleStart);
            EFGameManager.instance.realBattleTimeEnd += new System.Action(OnBattleTimeout);
            Init(EFUtility.PlayerExp2Level(opponnet.GetExp()),
                opponnet.GetNickName(),
                sceneManager.canRobGoldCount,
                sceneManager.canRobFoodCount,
                XCPlayerManager.instance.battleData);
        }
    }

    /// <summary>
    /// Destroys the troop cards and removes both handlers; removing the timeout handler that a
    /// local battle never added leaves the event unchanged.
    /// </summary>
    public void OnDisable() {
        Utility.ClearChildren(mTroopsGridTransform);

        EFGameManager instance = EFGameManager.instance;
        instance.realBattleStart -= new System.Action(OnBattleStart);
        instance.realBattleTimeEnd -= new System.Action(OnBattleTimeout);

        BrareVioManager.instance.commomUI.gameObject.SetActive (true);
    }

    /// <summary>
    /// Handles two things: the throttled countdown text for networked battles, and the delayed end
    /// once mBattleEnded is set.
    /// </summary>
    public void LateUpdate() {
        float currentTime = Time.time;

        if (!mIsLocalBattle && currentTime - mLastUpdateTime >= m_UpdateInterval) {
            mLastUpdateTime = currentTime;

            if (mBattleStarted) {
                // Shows the battle countdown after start and the wait countdown before it, with
                // fractions dropped by the int cast.
                m_BattleRemainTimeText.text = EFUtility.ConvertToString((int)EFGameManager.instance.GetBattleCountDownTime());
            } else {
                m_BattleRemainTimeText.text = EFUtility.ConvertToString((int)EFGameManager.instance.GetWaitCountDownTime());
            }
        }

        // The delay only advances in frames with no pending star animation, so an animation that
        // is still running holds OnBattleEnd back until it reports its end.
        if (mBattleEnded && mEndbattleCountdown > 0 && mPlayingStarAnimationCount == 0) {
            mEndbattleCountdown -= Time.deltaTime;
            if (mEndbattleCountdown <= 0) {
                OnBattleEnd();
            }
        }
    }

    public void UpdateEnemyResource (int gold, int food) {
        m_EnemyGold.text = gold.ToString ();
        m_EnemyFood.text = food.ToString ();
    }

    public void UpdateEnemyGold(int enemyGold)
    {
        m_EnemyGold.text = enemyGold.ToString();
    }

    public void UpdateEnemyFood(int enemyFood)
    {
        m_EnemyFood.text = enemyFood.ToString();
    }

    public void UpdateBattleRemainTime(string remain)
    {
        m_BattleRemainTimeText.text = remain;
    }

    public void UpdateBattleRemainPrefix(string prefix)
    {
        m_BattleRemainPrefix.text = prefix;
    }

    /// <summary>
    /// Appends "%" to the integer, so 45 becomes "45%".
    /// </summary>
    public void UpdateOverallDamagePercent(int percent)
    {
        m_OverallDamagePercent.text = percent + "%";
    }

    /// <summary>
    /// Starts the animation for every star index below count, capped at the number of star sprites;
    /// count 5 with three sprites plays stars 0, 1 and 2.
    /// </summary>
    public void UpdateOverallDamageStars(int count)
    {
        for (int i = 0, imax = Mathf.Min(m_OverallDamageStars.Length, count); i < imax; ++i) {
            PlayStarAnimation(i);
        }
    }

    public void HideFindNextButton() {
        m_FindNextButton.SetActive(false);
    }

    /// <summary>
    /// Handler for the game manager start event: switches the prefix to "ends in", which LateUpdate
    /// then pairs with the battle countdown, and swaps the hand hint for the start elements.
    /// </summary>
    public void OnBattleStart()
    {
        m_BattleRemainPrefix.text = COCLocalization.L.IBT_BATTLEENDSIN + ":";
        HideFindNextButton();
        mBattleStarted = true;

        m_HandHintElements.SetActive(false);
        m_BattleStartElements.SetActive(true);

        m_CooldownElements.localPosition = new Vector3(0f, -88f, 0f);
    }

    /// <summary>
    /// Handler for the timeout event; it only marks the battle ended and leaves the actual end to
    /// LateUpdate's delay.
    /// </summary>
    public void OnBattleTimeout()
    {
        ReadyEndBattle();
    }

    void ReadyEndBattle() {
        if (!mBattleEnded) {
            mBattleEnded = true;
        }
    }

    /// <summary>
    /// Keeps each grid card whose agent has m_Used above zero, showing that used count, and
    /// destroys the rest. Unity's Destroy is deferred to the end of the frame, so childCount and
    /// GetChild indices stay valid throughout the loop.
    /// </summary>
    protected SoldierCard_Camp[] CollectUsedArmy(AUAgent[] military) {
        Transform tr = mTroopsGridTransform;
        int childCount = tr.childCount;
        List<SoldierCard_Camp> cards = new List<SoldierCard_Camp>(childCount);
        for(int i = 0; i < childCount; ++i) {
            SoldierCard_Camp card = tr.GetChild(i).GetComponent<SoldierCard_Camp>();
            AUAgent agent = military[card.Index];
            if(agent.m_Used > 0) {
                card.UpdateCount(agent.m_Used);
                cards.Add(card);
            } else {
                Destroy(card.gameObject);
            }
        }

        return cards.ToArray();
    }

    /// <summary>
    /// A local battle first ends the scene itself and clears the player's NeedUpdate flags before
    /// the manager's EndBattle. Challenge battles count as victory only with more than one star;
    /// other types need at least one. Deactivating at the end triggers OnDisable.
    /// </summary>
    void OnBattleEnd()
    {
        XCBattleSceneManager sceneManager = EFCamera.instance.activeSceneManager as XCBattleSceneManager;
        if (mIsLocalBattle) 
        {
            sceneManager.EndBattle();
        }
        EFGameManager instance = EFGameManager.instance;
        ResultUI resultUI = ResultUI.instance;
        PlayerData data = XCPlayerManager.instance.Player;
        SoldierCard_Camp[] cards = CollectUsedArmy(sceneManager.military);
        switch (instance.battleType)
        {
            case EFGameManager.BattleType.LocalBattle:
                data.NeedUpdateGold = false;
                data.NeedUpdateFood = false;
                data.NeedUpdateGem = false;
                data.NeedUpdateAcheivePoint = false;
                instance.EndBattle();
                resultUI.Init(
                    (sceneManager.star > 0 ? COCLocalization.L.IRT_VICTORY : COCLocalization.L.IRT_DEFEAT),
                    sceneManager.overallDamageRatio,
                    sceneManager.star,
                    sceneManager.goldPlundered,
                    sceneManager.foodPlundered,
                    mSinglePlayStartGold,
                    mSinglePlayStartFood,
                    cards
                );
                break;
            case EFGameManager.BattleType.ChallengeBattle:
                //挑战赛
                instance.EndChallengeBattle(sceneManager.star);
                resultUI.Init(
                    (sceneManager.star > 1 ? COCLocalization.L.IRT_VICTORY : COCLocalization.L.IRT_DEFEAT),
                    sceneManager.overallDamageRatio,
                    sceneManager.star,
                    sceneManager.goldPlundered,
                    sceneManager.foodPlundered,
                    sceneManager.CalcAcheivementPoint(),
                    cards
                );
                break;
            default:
                instance.EndBattle();

                resultUI.Init(
                    (sceneManager.star > 0 ? COCLocalization.L.IRT_VICTORY : COCLocalization.L.IRT_DEFEAT),
                    sceneManager.overallDamageRatio,
                    sceneManager.star,
                    sceneManager.goldPlundered,
                    sceneManager.foodPlundered,
                    sceneManager.CalcAcheivementPoint(),
                    cards
                );
                break;
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves the marker onto the card and tells the scene manager which agent index to deploy; that
    /// call is skipped when the active scene manager is not a battle scene manager.
    /// </summary>
    public void OnSoldierCardSelected(SoldierCard_Camp card)
    {
        m_Selection.SetActive(true);
        mSelectionTransform.localPosition = card.transform.localPosition + mSelectionOffset;
        _selected = card;

        XCBattleSceneManager sceneManager = EFCamera.instance.activeSceneManager as XCBattleSceneManager;
        if (sceneManager != null)
        {
            sceneManager.SelectAUAgent(card.Index);
        }
    }

    /// <summary>
    /// Runs only when auto-select is on and the emptied card is the selected one. It releases the
    /// current touch, then searches forward from the next sibling and wraps to the start. With five
    /// cards and card 2 empty, it tries 3, 4, 0, 1; if none qualifies, the selection stays on the
    /// empty card.
    /// </summary>
    internal void OnSoldierCardEmpty(SoldierCard_Camp card)
    {
        if (!XCSaveDataManager.instance.configData.autoSelectNextSoldier) {
            return;
        }

        SoldierCard_Camp selected = _selected;
        if (card != selected) return;

        var sm = EFCamera.instance.activeSceneManager as XCBattleSceneManager;
        sm.OnRelease();
        EFCamera.instance.ResetTouches();
        AUAgent[] military = sm.military;

        int child_cnt = mTroopsGridTransform.childCount;
        int self_idx = card.transform.GetSiblingIndex();
        for (int i = self_idx + 1;i < child_cnt;++ i) {
            if(TrySelectCard(i, military)) {
                return;
            }
        }
        for (int i = 0; i < self_idx; ++i) {
            if(TrySelectCard(i, military)) {
                return;
            }
        }
    }

    /// <summary>
    /// Fails for indices outside military and for agents reported empty, so such cards are skipped.
    /// </summary>
    bool TrySelectCard(int i, AUAgent[] military) {
        var card = mTroopsGridTransform.GetChild(i).GetComponent<SoldierCard_Camp>();
        int idx = card.Index;

        if(idx < 0 || idx >= military.Length) {
            return false;
        }
        if(military[idx].IsEmpty) {
            return false;
        }

        OnSoldierCardSelected (card);
        return true;
    }

    public void OnFindNextClick()
    {
        EFCamera.instance.activeSceneManager.FindOpponent();
    }

    /// <summary>
    /// After the start, or in a local battle, ending goes through a confirmation dialog that calls
    /// OnEndBattleConfirm. A networked battle that has not started ends at once, fades clouds in
    /// and returns to the build scene when the fade finishes.
    /// </summary>
    public void OnBattleEndClick()
    {
        if (mBattleStarted || mIsLocalBattle) {
            EFGlobal.instance.dialogUI.InitComplex(OnEndBattleConfirm, COCLocalization.L.IBT_ENDBATTLE_DC_MESSAGE, COCLocalization.L.IBT_ENDBATTLE_DC_TITLE);
        } else {
            XCBattleSceneManager sceneManager = EFCamera.instance.activeSceneManager as XCBattleSceneManager;
            CloudFadeUI.instance.FadeIn();
            CloudFadeUI.instance.animEndDelegate = CloudFadeInEnd_BattleEnd;

            if (EFGameManager.instance.battleType == EFGameManager.BattleType.ChallengeBattle) {
                EFGameManager.instance.EndChallengeBattle(sceneManager.star);
            } else {
                EFGameManager.instance.EndBattle();
            }
        }
    }

    void CloudFadeInEnd_BattleEnd() {
        BrareVioManager.instance.BattleToBuild();
    }

    /// <summary>
    /// Only the selected card's count is refreshed, and only if its index matches the created
    /// soldier's.
    /// </summary>
    public void OnCreateSoldier(int idx, int count) {
        SoldierCard_Camp card = _selected;
        if(card != null && card.Index == idx) {
            card.UpdateCount(count);
        }
    }

    /// <summary>
    /// The mBattleEnded guard keeps a confirm that arrives after the battle is already marked ended
    /// from running OnBattleEnd a second time.
    /// </summary>
    public void OnEndBattleConfirm(bool result)
    {
        if (result && !mBattleEnded)
        {
            OnBattleEnd();
        }
    }

    /// <summary>
    /// Counts only animations that Play reports as started, so only those hold back the end
    /// countdown.
    /// </summary>
    void PlayStarAnimation(int whichStar) {
        if (m_BattleStarAnimation.Play(whichStar)) {
            mPlayingStarAnimationCount++;
        }
    }

    /// <summary>
    /// Releases one hold on the end countdown and colors the finished star.
    /// </summary>
    public void StarAnimationEnd(int whichStar) {
        mPlayingStarAnimationCount--;
        m_OverallDamageStars[whichStar].grayScale = 0f;
    }
}
