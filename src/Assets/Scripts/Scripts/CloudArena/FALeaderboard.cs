/*
 * Drives a singleton arena window with three views: leaderboard, recent battles and a
 * ready-challenge panel of opponent cards. Show and the click handlers go through
 * SetInterfaceState, which picks the view, toggles the matching roots and calls SearchOpponents or
 * RequestColosseoData. Those either send a server event with SetupInterface as its callback, or
 * rebuild the cards straight from the cached ValvaTix.FAData. The _messageSendUnlocked flag is
 * cleared by every send here and is set again only by the static Unlock. LateUpdate runs once a
 * second, updating countdowns and re-requesting stale data.
 */
using UnityEngine;

public sealed class FALeaderboard : CocUIBase
{
    /// <summary>
    /// Created lazily by Show. After OnCloseComplete destroys the object, Unity's null check treats
    /// this as null, so the next Show builds a fresh window.
    /// </summary>
    private static FALeaderboard _instance;

    /// <summary>
    /// All three intervals are in seconds, compared against Time.realtimeSinceStartup: leaderboard
    /// data older than 60 s is re-requested, a manual opponent refresh is allowed after 20 s, and
    /// opponents auto-refresh after 50 s.
    /// </summary>
    private const float kAutoRequestColosseoDataInterval = 60f;
    private const float kManualRefreshOpponentInterval = 20f;
    private const float kAutoRefreshOpponentInterval = 50f;

    public UIGrid m_GridRoot;
    public GameObject m_BtnBackgroundLeaderboard;
    public GameObject m_BtnBackgroundRecentBattle;
    public GameObject m_BtnReadyOrRefresh;
    public UISprite m_SprBtnReadyOrRefresh;
    public UILabel m_LblBtnReadyOrRefresh;
    public GameObject m_ReadyChallengeRoot;
    public UICenterGrid m_GridOpponentCardRoot;

    public UILabel m_LblRemainChallengeCount;
    public UILabel m_LblRemainChallengeCountRefreshRemain;

    public UILabel m_LblEventCountdown;

    public EmpirePopupUI m_PopupUI;

    /// <summary>
    /// Both request times are set to float.MinValue by OnBattleFinished, so the next elapsed-time
    /// check is huge and forces a new request.
    /// </summary>
    private float _leaderboardRequestTime;
    private float _opponentRequestTime;
    /// <summary>
    /// Starting at float.MinValue makes the first LateUpdate pass its one-second throttle at once.
    /// </summary>
    private float _updateTime = float.MinValue;
    /// <summary>
    /// Holds Undefined until the first SetInterfaceState and again after OnBattleFinished; while
    /// Undefined, LateUpdate does nothing. Current is never stored here.
    /// </summary>
    private InterfaceState _interfaceState;

    /// <summary>
    /// Gates server sends so that once a request goes out, no other is sent until Unlock sets this
    /// back to true.
    /// </summary>
    private bool _messageSendUnlocked = true;

    #region Unity_Loop

    /// <summary>
    /// Overwritten in Awake with the grid's position in the prefab; SetupInterface resets the grid
    /// to it before any scroll-to-self adjustment.
    /// </summary>
    private static float kDefaultGridYPosition = 202;

    /// <summary>
    /// Passing Current keeps the view, except when it is Undefined, which becomes Leaderboard with
    /// a forced refresh. Refresh is true only when the view actually changes or the caller forces
    /// it. For example, a first Show moves Undefined to Leaderboard and refreshes; clicking
    /// Leaderboard while already on it rebuilds nothing, though stale data may still be refetched
    /// below.
    /// </summary>
    private void SetInterfaceState(InterfaceState newState, bool forceRefreshInterface = false)
    {
        // Reopens the window if it is closed or closing, so every state change leaves it visible.
        switch (UIState)
        {
            case State.Unknown:
            case State.Closing:
            case State.Closed:
                Open(true);
                break;
        }
        bool refresh;
        if (newState != InterfaceState.Current)
        {
            refresh = (newState != _interfaceState);
            _interfaceState = newState;
        }
        else if (_interfaceState == InterfaceState.Undefined)
        {
            refresh = true;
            _interfaceState = InterfaceState.Leaderboard;
        }
        else
        {
            refresh = false;
        }
        if (forceRefreshInterface) refresh = true;


        m_PopupUI.gameObject.SetActive(false);

        if (_interfaceState == InterfaceState.ReadyChallenge)
        {
            if (refresh)
            {
                m_GridRoot.gameObject.SetActive(false);
                m_BtnBackgroundLeaderboard.SetActive(true);
                m_BtnBackgroundRecentBattle.SetActive(true);
                m_ReadyChallengeRoot.SetActive(true);

                // Remaining manual cooldown = 20 - (now - last request). A request at 100 s viewed
                // at 112 s leaves 8 s of grey countdown.
                var refreshTime = kManualRefreshOpponentInterval - Time.realtimeSinceStartup + _opponentRequestTime;
                if (refreshTime > 0)
                {
                    SetBtnReadyOrRefreshStateRefreshCooldown(refreshTime);
                }
                else
                {
                    SetBtnReadyOrRefreshStateRefresh();
                }
            }
            // Runs even without refresh, so stale or missing opponent data is fetched whenever
            // this view is re-selected.
            SearchOpponents(refresh);
        }
        else
        {
            if (refresh)
            {
                m_GridRoot.gameObject.SetActive(true);
                m_ReadyChallengeRoot.SetActive(false);
                SetBtnReadyOrRefreshStateReady();

                if (_interfaceState == InterfaceState.Leaderboard)
                {
                    m_BtnBackgroundLeaderboard.SetActive(false);
                    m_BtnBackgroundRecentBattle.SetActive(true);
                }
                else
                {
                    m_BtnBackgroundLeaderboard.SetActive(true);
                    m_BtnBackgroundRecentBattle.SetActive(false);
                }
            }
            RequestColosseoData(refresh);
        }
    }

    /// <summary>
    /// Rebuilds the cards for whichever view is current from ValvaTix.FAData. It is the callback of
    /// the server events and is also called directly when cached data is fresh. The Unity null
    /// check returns early if the window was destroyed before a response arrived.
    /// </summary>
    private void SetupInterface()
    {
        if (this == null) return;

        // Only the not-started marker -1 is handled here; LateUpdate overwrites the label with a
        // countdown when sAwardTime is positive.
        if (ValvaTix.FAData.sAwardTime == -1)
        {
            m_LblEventCountdown.text = COCLocalization.L.WM_EVENTNOTSTART;
        }

        if(_interfaceState == InterfaceState.ReadyChallenge)
        {
            var trRoot = m_GridOpponentCardRoot.transform;
            var opponentCardPrefab = Resources.Load<FAOpponentCard>("UI/Prefab/FAOpponentCard");
            var opponentsData = ValvaTix.FAData.sOpponentsData;
            // Old cards are removed first so that a rebuild never duplicates entries.
            if (trRoot.childCount > 0) Utility.ClearChildren(trRoot);
            if (opponentsData != null)
            {
                foreach (var opponentData in opponentsData)
                {
                    var opponentCard = CocUIUtility.CreateInstance<FAOpponentCard>(opponentCardPrefab, trRoot);
                    opponentCard.Init(opponentData, this);
                }
            }

            m_GridOpponentCardRoot.repositionNow = true;

            m_LblRemainChallengeCount.text = COCLocalization.L.IBT_ATTACKCHANCES + ValvaTix.FAData.sChallengeCount;

            // At or above buyChallengeCount the recovery label shows dashes, because LateUpdate
            // only counts down recovery below that count.
            if (ValvaTix.FAData.sChallengeCount >= PvPPredefinedData.Instance.buyChallengeCount)
                m_LblRemainChallengeCountRefreshRemain.text = "--------";
        }
        else
        {
            var trRoot = m_GridRoot.transform;
            var gridYPosition = kDefaultGridYPosition;
            if (trRoot.childCount > 0) Utility.ClearChildren(trRoot);
            if (_interfaceState == InterfaceState.Leaderboard)
            {
                var leaderboardCardPrefab = Resources.Load<FALeaderboardCard>("UI/Prefab/FALeaderboardCard");
                var playerGuid = XCPlayerManager.instance.Player.GUID;
                // Counts every row including gap rows; it drives both the alternating shading and
                // the scroll position of the player's own row.
                int itemIndex = 0;
                int prevRank = 0;
                foreach (var leaderboardData in ValvaTix.FAData.sLeaderboardData)
                {
                    //---rank gap---
                    if(leaderboardData.mRank != prevRank + 1)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            var intervalObj = CocUIUtility.CreateInstance<Transform>(Resources.Load<Transform>("UI/Prefab/FALeaderboardIntervalCard"), trRoot);
                            intervalObj.GetComponent<UIDragObject>().target = trRoot;
                            ++itemIndex;
                        }
                    }

                    var leaderboardCard = CocUIUtility.CreateInstance<FALeaderboardCard>(leaderboardCardPrefab, trRoot);
                    var isSelfEntry = leaderboardData.mPlayerGUID == playerGuid;
                    // The flag is true when the incremented index is even: the first card (index
                    // 1) gets the 0.8 grey and the second the white. Gap rows advance the index
                    // too.
                    leaderboardCard.Init(leaderboardData, this, 0 == (++itemIndex & 1), isSelfEntry);
                    leaderboardCard.GetComponent<UIDragObject>().target = trRoot;

                    if (isSelfEntry)
                    {
                        // Scrolls by 55 units for each row before the player's entry, minus two
                        // rows. At itemIndex 10 this gives 440, which is used only if it exceeds
                        // the default y.
                        var newGridPosition = 55 * (itemIndex - 2);
                        if (newGridPosition > gridYPosition)
                            gridYPosition = newGridPosition;
                    }

                    prevRank = leaderboardData.mRank;
                }
            }
            else
            {
                var recentBattleCardPrefab = Resources.Load<FARecentBattleCard>("UI/Prefab/FARecentBattleCard");
                foreach (var recentBattleData in ValvaTix.FAData.sRecentBattleData)
                {
                    var recentBattleCard = CocUIUtility.CreateInstance<FARecentBattleCard>(recentBattleCardPrefab, trRoot);
                    recentBattleCard.Init(recentBattleData, this);
                    recentBattleCard.GetComponent<UIDragObject>().target = trRoot;
                }
            }
            // The spring is disabled so an active SpringPosition tween cannot pull the grid away
            // from the position just set.
            trRoot.localPosition = new Vector3(0, gridYPosition, 0);
            var spring = trRoot.GetComponent<SpringPosition>();
            if (spring != null) spring.enabled = false;

            m_GridRoot.repositionNow = true;
        }
    }

    private void SetBtnReadyOrRefreshStateReady()
    {
        m_SprBtnReadyOrRefresh.spriteName = "V2_BtnGreen";
        m_SprBtnReadyOrRefresh.color = Color.white;
        m_LblBtnReadyOrRefresh.text = COCLocalization.L.FA_READYCHALLENGE;
    }

    private void SetBtnReadyOrRefreshStateRefresh()
    {
        if(m_SprBtnReadyOrRefresh.spriteName != "V2_BtnYellow")
        {
            m_SprBtnReadyOrRefresh.spriteName = "V2_BtnYellow";
            m_SprBtnReadyOrRefresh.color = Color.white;
            m_LblBtnReadyOrRefresh.text = COCLocalization.L.FA_REFRESHOPPONENT;
        }
    }

    /// <summary>
    /// The sprite is swapped only on entry, but the label is rewritten on each call. The cooldown
    /// is truncated, so 8.7 s shows as 8.
    /// </summary>
    private void SetBtnReadyOrRefreshStateRefreshCooldown(float cooldown)
    {
        if (m_SprBtnReadyOrRefresh.spriteName != "V2-ProgressGray")
        {
            m_SprBtnReadyOrRefresh.spriteName = "V2-ProgressGray";
            m_SprBtnReadyOrRefresh.color = Color.grey;
        }

        m_LblBtnReadyOrRefresh.text = COCLocalization.L.FA_REFRESHOPPONENT + "\n" + EFUtility.ConvertToString((int)cooldown);
    }

    /// <summary>
    /// Does nothing until TutWidgetReference.sInstance exists. It is also passed as the success
    /// callback of the ticket purchase in OnBuyTicketsClick.
    /// </summary>
    public static void Show(bool forceRefreshInterface = false)
    {
        if (TutWidgetReference.sInstance == null) return;

        if (_instance == null)
        {
            _instance = CocUIUtility.CreateUI<FALeaderboard>(null, null);
        }
        _instance.SetInterfaceState(InterfaceState.Current, forceRefreshInterface);
    }

    /// <summary>
    /// Resetting the view and both timers makes the next Show rebuild the leaderboard from a fresh
    /// request. Until then, LateUpdate stays idle.
    /// </summary>
    public static void OnBattleFinished()
    {
        if (_instance != null)
        {
            _instance._interfaceState = InterfaceState.Undefined;
            _instance._leaderboardRequestTime = float.MinValue;
            _instance._opponentRequestTime = float.MinValue;
        }
    }

    public static void Unlock()
    {
        if (_instance != null) _instance._messageSendUnlocked = true;
    }

    #region Unity_Loop

    /// <summary>
    /// Stores the grid's prefab y in the shared static, and hides the ready/refresh button for a
    /// player with no heroes.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        kDefaultGridYPosition = m_GridRoot.transform.localPosition.y;
        m_BtnReadyOrRefresh.SetActive(XCPlayerManager.instance.Player.heroDict.Count > 0);
    }

    /// <summary>
    /// Throttled to one pass per second. In the challenge view it handles opponent refresh and
    /// challenge recovery; in the other views it only re-requests leaderboard data once 60 s have
    /// passed.
    /// </summary>
    private void LateUpdate()
    {
        if (_interfaceState == InterfaceState.Undefined) return;

        var timeNow = Time.realtimeSinceStartup;
        var newTimings = (timeNow - _updateTime > 1f);
        if (!newTimings) return;

        _updateTime = timeNow;

        if(ValvaTix.FAData.sAwardTime > 0)
        {
            m_LblEventCountdown.text = EFUtility.ConvertToString((int)(ValvaTix.FAData.sAwardTime - EFGlobal.ServerTimeStamp));
        }

        if (_interfaceState == InterfaceState.ReadyChallenge)
        {
            var timeSinceLastUpdate = (timeNow - _opponentRequestTime);
            if (timeSinceLastUpdate > kAutoRefreshOpponentInterval)
            {
                // Clearing the cache guarantees that SearchOpponents sends a new request, as long
                // as the send gate is open.
                ValvaTix.FAData.sOpponentsData = null;
                SearchOpponents(false);
            }
            else
            {
                var refreshTime = kManualRefreshOpponentInterval - timeSinceLastUpdate;
                if (refreshTime > 0)
                {
                    SetBtnReadyOrRefreshStateRefreshCooldown(refreshTime);
                }
                else
                {
                    SetBtnReadyOrRefreshStateRefresh();
                }
            }

            if (ValvaTix.FAData.sChallengeCount < PvPPredefinedData.Instance.buyChallengeCount)
            {
                // When recovery time passes, the count is raised locally and the next recovery is
                // set 3600 server seconds ahead. Colosseo data is then requested, or the panel is
                // rebuilt from cache.
                var timeRemain = (int)(ValvaTix.FAData.sChallengeCountRefreshTime - EFGlobal.ServerTimeStamp);
                m_LblRemainChallengeCountRefreshRemain.text = string.Format(COCLocalization.L.IBT_CHANCERECOVER, EFUtility.ConvertToString(timeRemain));
                if (timeRemain < 0)
                {
                    ++ValvaTix.FAData.sChallengeCount;
                    ValvaTix.FAData.sChallengeCountRefreshTime = EFGlobal.ServerTimeStamp + 3600;
                    m_LblRemainChallengeCount.text = COCLocalization.L.IBT_ATTACKCHANCES + ValvaTix.FAData.sChallengeCount.ToString();
                    m_LblRemainChallengeCountRefreshRemain.text = "--------";
                    RequestColosseoData(true);
                }
            }
        }
        else
        {
            RequestColosseoData(false);
        }
    }

    #endregion

    #region Unity_Events

    public void OnEditLayoutClick()
    {
        PvPArrangeUI.instance.Show(true);
    }

    public void OnLeaderboardClick()
    {
        SetInterfaceState(InterfaceState.Leaderboard);
    }

    public void OnRecentBattleClick()
    {
        SetInterfaceState(InterfaceState.RecentBattle);
    }

    public void OnHelpClick()
    {
        HelpLog.Init(HelpLog.HelpType.PVP, true);
    }

    /// <summary>
    /// The confirm text is formatted with buyChallengeCount; on confirmation Show runs as the
    /// callback.
    /// </summary>
    public void OnBuyTicketsClick()
    {
        BrareVioManager.instance.gemPrompUI.ConfirmUseDiamond(
            new ValvaTix.FA_CConfirmUseDiamond_BuyEnergy(Show),
            string.Format(COCLocalization.L.IBT_PURCHASEENERGYTIP, PvPPredefinedData.Instance.buyChallengeCount));
    }

    public void OnReadyOrRefreshClick()
    {
        SetInterfaceState(InterfaceState.ReadyChallenge);
    }

    public void OnGetRewardClick()
    {
        EFGlobal.instance.dialogUI.InitComplex(GetRewardHandle, COCLocalization.L.FA_GetRewardTips);
    }

    void GetRewardHandle(bool ret)
    {
    }

    /// <summary>
    /// Attacks proceed only when the shrine exists, the guid is non-empty, a PvP layout is set up
    /// and the send gate is open. A missing layout opens a dialog that leads to the layout editor.
    /// On a true result the window closes if it still exists, then the opponent is loaded.
    /// </summary>
    public void OnAttackClick(string guid)
    {
        var trBuildingRoot = EFCamera.instance.buildSceneManager.shrine;
        if (trBuildingRoot == null) return;

        if (string.IsNullOrEmpty(guid))
        {
            EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.IRT_NO_OPPONENT);
            return;
        }

        // 检验是否有布置过PVP地图
        if (!EFCamera.instance.buildSceneManager.CheckPVPInit())
        {
            EFGlobal.instance.dialogUI.InitSimple((result) =>
            {
                OnEditLayoutClick();
            }, COCLocalization.L.IBT_PVPNotInit);
            return;
        }

        if (_messageSendUnlocked)
        {
            _messageSendUnlocked = false;
            new ValvaTix.EvtColosseoChallenge((result) =>
            {
                if (!result) return;

                if (this != null) Close();

                EFCamera.instance.buildSceneManager.FindPvPOpponent(guid);
            });
        }

    }

    private void OnCloseClick()
    {
        Close();
    }

    #endregion

    #endregion

    #region Functions

    /// <summary>
    /// Destroying the object here is what lets Show create a fresh instance next time.
    /// </summary>
    protected override void OnCloseComplete()
    {
        base.OnCloseComplete();
        Destroy(this.gameObject);
    }

    private void HidePopup()
    {
        m_PopupUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// Enables this component after opening so that LateUpdate ticks.
    /// </summary>
    protected override void OnOpenComplete()
    {
        base.OnOpenComplete();
        this.enabled = true;
    }

    #endregion

    #region Server_Interaction

    /// <summary>
    /// Fetches when there is no cached data or the last request is over 20 s old. It clears the
    /// cards and starts a full 20 s cooldown even when the closed gate blocks the send. Otherwise
    /// it rebuilds from cache only if asked.
    /// </summary>
    private void SearchOpponents(bool refreshInterface)
    {
        var timeNow = Time.realtimeSinceStartup;
        if (ValvaTix.FAData.sOpponentsData == null || (timeNow - _opponentRequestTime > kManualRefreshOpponentInterval))
        {
            Utility.ClearChildren(m_GridOpponentCardRoot.transform);
            SetBtnReadyOrRefreshStateRefreshCooldown(kManualRefreshOpponentInterval);
            if (_messageSendUnlocked)
            {
                _messageSendUnlocked = false;
                _opponentRequestTime = timeNow;
                new ValvaTix.EvtGetColosseoOpponents(SetupInterface);
            }
        }
        else if (refreshInterface)
        {
            SetupInterface();
        }
    }

    /// <summary>
    /// Same pattern as SearchOpponents, for leaderboard and recent-battle data, with a 60 s limit
    /// that also matches at exactly 60 s.
    /// </summary>
    private void RequestColosseoData(bool refreshInterface)
    {
        var timeNow = Time.realtimeSinceStartup;
        if (ValvaTix.FAData.sLeaderboardData == null || (timeNow - _leaderboardRequestTime) >= kAutoRequestColosseoDataInterval)
        {
            Utility.ClearChildren(m_GridRoot.transform);
            if (_messageSendUnlocked)
            {
                _messageSendUnlocked = false;
                _leaderboardRequestTime = timeNow;
                new ValvaTix.EvtRequireColosseoData(SetupInterface);
            }
        }
        else if (refreshInterface)
        {
            SetupInterface();
        }
    }

    #endregion

    private enum InterfaceState
    {
        Undefined = 0,
        Current,
        Leaderboard,
        RecentBattle,
        ReadyChallenge
    }
}
