/*
 * Drives the battle selection screen, which has a multiplayer area with matchmaking, arena and
 * city war world buttons, and a scrollable single-player stage map with stars and energy. A lazily
 * created static instance is opened through Init, which builds the stage cards and world buttons
 * once and then, on every call, refreshes the labels, the card states and which root is visible.
 * Opening disables every camera that renders none of a fixed set of layers and loads two
 * background textures. Closing restores those cameras, unloads the textures and destroys the
 * object. Battle starts go through CheckArmyState, which parks a continuation in
 * _startBattleAction until the army and hero checks, or their dialogs, resolve.
 */
using CustomAttributes;
using UnityEngine;
using System;
using System.Collections.Generic;
using COCLocalization;

/// <summary>
/// PVP选择界面
/// </summary>
public class BattleChooseUI : CocUIBase
{
    /// <summary>
    /// Backing field for instance. isNull reads it without triggering creation.
    /// </summary>
    private static BattleChooseUI _inst = null;
    public static BattleChooseUI instance
    {
        get
        {
            // Creation is skipped, and null returned, while TutWidgetReference.sInstance is null.
            // Because this is a Unity component, a destroyed instance compares equal to null here,
            // so the next access after UnLoad builds a fresh one.
            if (_inst == null)
            {
                if (TutWidgetReference.sInstance == null)
                    return null;
                if (_inst == null)
                {
                    _inst = CocUIUtility.CreateUI<BattleChooseUI>(null, null);
                }
            }
            return _inst;
        }
    }

    public static bool isNull()
    {
        if (null == _inst)
            return true;
        return false;
    }
    public UILabel m_LblSearchCost;
    public BCLockableButton m_ColosseoButton;
    public UIGrid m_MultiplayButtonsGrid;
    public CWCityManager m_CityWarRoot;
    public GameObject m_MultipAndSinglePlayRoot;
    public CW2CityManager m_CityWar2Root;
    public UILabel m_LblTotalStar;
    public UILabel m_LblEnergy;
    public UILabel m_LblEnergyRecovery;
    public UIPanel m_PnlSinglePlay;
    public Transform m_TsfStages;
    public SinglePlayStageCard m_PrefabStage;
    public UITexture m_TexMultiplay;
    public UITexture m_TexSingleplay;

    private bool _inited = false;
    /// <summary>
    /// Cameras switched off by OnOpenComplete, kept so that OnClose re-enables exactly those and no
    /// others.
    /// </summary>
    private List<UnityEngine.Camera> _disabledCameras = new List<UnityEngine.Camera>();
    /// <summary>
    /// One card per child of m_TsfStages, in child order, so a card's list index is its stage
    /// index.
    /// </summary>
    private List<SinglePlayStageCard> _allStageCards = new List<SinglePlayStageCard>();
    /// <summary>
    /// Continuation for a pending battle start. CheckArmyState sets it and runs it either directly
    /// or after the hero dialog is confirmed.
    /// </summary>
    private System.Action _startBattleAction;

    private UIDraggablePanel _spMapPnl;
    /// <summary>
    /// When true, the next _RefreshSingleStarAndCards re-initialises every card instead of only the
    /// last played one and its successor.
    /// </summary>
    private bool _levelDirty = false;

    /// <summary>
    /// The last city war 2 button created, which is also held in mCityWarEntranceButtons.
    /// </summary>
    private CW2WorldEnteranceButton mCityWar2EntranceButton;
    /// <summary>
    /// Holds the buttons of both city war versions so that Init can refresh their state in one
    /// loop.
    /// </summary>
    private List<CWWorldEnteranceButton> mCityWarEntranceButtons = new List<CWWorldEnteranceButton>();


    public void Init()
    {
        var predefined = CityWarPredefinedData.Instance;
        var predefined2 = CityWar2PredefinedData.Instance;
        PlayerData player = XCPlayerManager.Me;
        int myTowncenterLevel = XCBuildSceneManager.MyTowncenterLevel;


        // Cards and buttons are created only on the first call; later calls only refresh.
        if (!_inited)
        {
            _inited = true;

            _InitSingle(myTowncenterLevel);

            // 城战2.0
            if (predefined2.m_EnableCityWar)
            {
                var cw2EnteranceButtonPrefab = Resources.Load<CW2WorldEnteranceButton>("UI/Prefab/CityWar2WorldEnteranceButton");
                var grid = m_MultiplayButtonsGrid.transform;
                var root = gameObject;
                // The count of town center upgrade entries is used as the highest level, and
                // worlds needing more are never shown.
                int maxTownCenterLevel = EFUtility.GetBuildingPredefinedData().GetWholeUpgradeData(EFObjectID.BID_TownCenter).Length;

                for (int i = 0; i < predefined2.m_AvailableWorlds.Length; i++)
                {
                    var world = predefined2.m_AvailableWorlds[i];
                    //临时，按大本开启:
                    if (world.m_MinTownCenterLevel > maxTownCenterLevel)
                        continue;

                    // A world server id of -1 matches every server; any other id shows the button
                    // only to players on that server.
                    if (world.m_ServerId != -1 && world.m_ServerId != player.SERVER_ID) {
                        continue;
                    }

                    var btn = CocUIUtility.CreateInstance(cw2EnteranceButtonPrefab, grid);
                    btn.Init(root, grid, i);
                    mCityWarEntranceButtons.Add(btn);
                    mCityWar2EntranceButton = btn;
                }

                // Asks the grid to lay out the newly added buttons.
                m_MultiplayButtonsGrid.repositionNow = true;
            }


            // 城战1.0
            if (predefined.m_EnableCityWar)
            {
                var enteranceButtonPrefab = Resources.Load<CWWorldEnteranceButton>("UI/Prefab/CityWarWorldEnteranceButton");
				var grid = m_MultiplayButtonsGrid.transform;
				var root = gameObject;
				int maxTownCenterLevel = EFUtility.GetBuildingPredefinedData().GetWholeUpgradeData(EFObjectID.BID_TownCenter).Length;

                for (int i = 0; i < predefined.m_AvailableWorlds.Length; i++)
                {
                    var world = predefined.m_AvailableWorlds[i];
                    //临时，按大本开启:
                    if (world.m_MinTownCenterLevel > maxTownCenterLevel)
                        continue;

                    if (world.m_ServerId != -1 && world.m_ServerId != player.SERVER_ID)
                    {
                        continue;
                    }

                    var btn = CocUIUtility.CreateInstance(enteranceButtonPrefab, grid);
                    btn.Init(root, grid, i);
                    mCityWarEntranceButtons.Add(btn);
                }

                m_MultiplayButtonsGrid.repositionNow = true;
            }
        }

        Open(true);

        _RefreshSingleStarAndCards(myTowncenterLevel);

        int lastPlayedWorldId;
        // Unpack yields the card index of the last played stage, and the map scrolls to centre
        // that card.
        int lastPlayedIdx = RuntimeSingle.Unpack(XCSaveDataManager.LastPlayedStage, out lastPlayedWorldId);
        MoveCardToCenter(lastPlayedIdx);

        RefreshEnergyString(false);

        // The search cost depends on the player's town center level.
        m_LblSearchCost.text = EFUtility.GetMatchCost(myTowncenterLevel).ToString();

        m_ColosseoButton.gameObject.SetActive(PvPPredefinedData.Instance.PVPOpen);
        // The arena button stays locked until the player owns at least one hero.
        m_ColosseoButton.Unlock = XCPlayerManager.instance.Player.heroDict.Count > 0;

        // 城战相关刷新：
        // 刷新城战战区按钮状态：
        foreach (var btn in mCityWarEntranceButtons)
        {
            btn.RefreshState(myTowncenterLevel);
        }
        if (mCityWar2EntranceButton != null)
            mCityWar2EntranceButton.RefreshState(myTowncenterLevel);
        // 刷新Timeline跳转入口:
        if (predefined.m_EnableCityWar)
        {
            // State 0 or 2 shows the normal multiplayer and single-player view, and 1 opens world
            // 0. Any other value n opens world n - 100, so 103 opens world 3. CheckWorldIdAndEnter
            // falls back to the normal view when that world is unavailable.
            int cityWarOpenState = CityWarData.CityWarUIOpenState;
            switch (cityWarOpenState)
            {
                case 0:
                case 2:
                    m_CityWarRoot.gameObject.SetActive(false);
                    m_MultipAndSinglePlayRoot.SetActive(true);
                    break;

                case 1://进入城战1.0界面的第一战区
                    CheckWorldIdAndEnter(0);
                    break;

                default://进入城战1.0界面的选择战区（这是完整版正式玩法）
                    CheckWorldIdAndEnter(cityWarOpenState - 100);
                    break;
            }
        }
        else {
            m_CityWarRoot.gameObject.SetActive(false);
            m_MultipAndSinglePlayRoot.SetActive(true);
        }

        // The city war 2 view starts hidden; OpenCityWar2 or a city war 2 world button shows it.
        m_CityWar2Root.gameObject.SetActive(false);
    }

    protected override void OnOpenComplete()
    {
        // Any enabled camera whose culling mask shares no layer with this mask is disabled while
        // the screen is open.
        const int hiddenLayersMask = 47104;
        var cameras = UnityEngine.Camera.allCameras;
        for (int i = 0; i != cameras.Length; ++i)
        {
            var camera = cameras[i];
            if (camera.enabled && (camera.cullingMask & hiddenLayersMask) == 0)
            {
                camera.enabled = false;
                _disabledCameras.Add(camera);
            }
        }
        
    }

    protected override void OnOpen()
    {
        LoadTextures();
    }

    protected override void OnCloseComplete()
    {
        base.OnCloseComplete();

        UnloadTextures();
    }

    void LoadTextures()
    {
        m_TexMultiplay.mainTexture = Resources.Load<Texture2D>("UI/Map/MapMulti");
        m_TexSingleplay.mainTexture = Resources.Load<Texture2D>("UI/Map/MapSingle");
    }

    void UnloadTextures()
    {
        // The references are taken and the widgets detached before unloading, so the widgets never
        // point at an unloaded asset.
        var multi = m_TexMultiplay.mainTexture;
        var single = m_TexSingleplay.mainTexture;
        m_TexMultiplay.mainTexture = null;
        m_TexSingleplay.mainTexture = null;
        Resources.UnloadAsset(multi);
        Resources.UnloadAsset(single);
    }

    protected override void OnClose()
    {
        // Re-enables only the cameras this screen turned off, then destroys the screen; the next
        // instance access creates a new one.
        foreach (var camera in _disabledCameras)
        {
            camera.enabled = true;
        }
        _disabledCameras.Clear();
        this.UnLoad();
    }

    void OnCloseClick()
    {
       
        Close();
        
    }

    public void UnLoad()
    {
        Destroy(gameObject);
    }

    public bool IsInit
    {
        get { return _inited; }
    }

    /// <summary>
    /// Checks the army, then hero health, then attack heroes, and runs nextAction when all pass.
    /// With no army it only shows a tip. Injured or missing attack heroes open a yes/no dialog
    /// whose answer reaches OnConfirmRecoverHeroHandle, which is why nextAction is stored before
    /// any check.
    /// </summary>
    public void CheckArmyState(System.Action nextAction)
    {
        //军队检测
        _startBattleAction = nextAction;
        if (!EFCamera.instance.buildSceneManager.HasArmy)
        {
            EFGlobal.instance.popupTips.PushTipDefault(COCLocalization.L.SCM_NOARMY);
            return;
        }

        //英雄检测
        XCBuildSceneManager mapRoot = EFCamera.instance.buildSceneManager;
        Shrine shrine = mapRoot.shrine;
        // The hero checks are skipped when there is no shrine.
        if (shrine != null)
        {
            bool haveinjuried = false;
            foreach (HeroState state in shrine.heroStateDict.Values)
            {
                if (state.isHealth == false)
                {
                    haveinjuried = true;
                    break;
                }
            }
            if (haveinjuried)
            {
                EFGlobal.instance.dialogUI.InitComplex(OnConfirmRecoverHeroHandle
                    , COCLocalization.L.SCM_NOHERO, COCLocalization.L.DC_TITLE, COCLocalization.L.DC_YES, COCLocalization.L.DC_NO
                    );
                
                return;
            }

            if (!shrine.CheckHasAttackHero())
            {
                EFGlobal.instance.dialogUI.InitComplex(OnConfirmRecoverHeroHandle
                    , COCLocalization.L.SCM_NOFIGHTHERO, COCLocalization.L.DC_TITLE, COCLocalization.L.DC_YES, COCLocalization.L.DC_NO
                    );
                return;
            }
        }

        if (_startBattleAction != null)
        {
            _startBattleAction();
        }
    }

    public void OpenCityWar2()
    {
        // Init runs first so that buttons, cards and labels exist before the city war 2 root
        // replaces the normal view. The background textures are then unloaded because the normal
        // view is hidden.
        Init();
        m_CityWar2Root.gameObject.SetActive(true);
        m_MultipAndSinglePlayRoot.SetActive(false);

        UnloadTextures();

        m_CityWar2Root.PreInit(true);
    }

    public void OnCityWarReturn()
    {
        // Reloads the backgrounds that CheckWorldIdAndEnter unloaded when it showed the city war
        // root.
        LoadTextures();

        m_CityWarRoot.gameObject.SetActive(false);
        m_MultipAndSinglePlayRoot.SetActive(true);
    }

    /// <summary>
    /// Yes starts the pending battle despite the hero state. No closes this screen and opens the
    /// hero screen.
    /// </summary>
    private void OnConfirmRecoverHeroHandle(bool ret)
    {
        if (ret == true)
        {
            if (_startBattleAction != null)
            {
                _startBattleAction();
            }
        }
        else
        {
            //打开英雄界面
            Close(true);
            HeroUI.Init(EFObjectID.ID_None);
        }

    }

    #region pvp button callbacks
    void OnClickNormalFind()
    {
        CheckArmyState(StartNormalMatch);
    }

    ///检测是否存在护盾
    void StartNormalMatch()
    {
        // Outside tutorial mode, a shield that ends after the server time triggers a confirmation
        // before matching. Otherwise matching starts at once.
        if (!TutRoot.sTutorialMode && XCPlayerManager.instance.Player.GetShieldTime() > EFGlobal.ServerTimeStamp)
        {
            //护盾存在,询问是否要解除护盾
            EFGlobal.instance.dialogUI.InitComplex(OnClickNormalFindHandle
                , COCLocalization.L.GetString("WM_LOSTSHIELD"), COCLocalization.L.GetString("WM_SHIELDACTIVE")
                );
        }
        else
        {
            OnClickNormalFindHandle(true);
        }
    }

    /// <summary>
    /// On confirmation it requests an opponent and, when any shield time is set, clears the shield.
    /// </summary>
    void OnClickNormalFindHandle(bool ret)
    {
        if (ret)
        {
            //发送查找请求
            EFCamera.instance.activeSceneManager.FindOpponent();
            //如果存在护盾,解除护盾
            if (XCPlayerManager.instance.Player.GetShieldTime() != 0)
            {
                EFGlobal.instance.ClearPlayerShield();
            }
        }
    }

    public void PvPCloudFadeInEnd()
    {
        //打开场景跳转道PVP
        EFGameManager.instance.battleType = EFGameManager.BattleType.PvPBattle;
        BrareVioManager.instance.BuildToPVPBattle();
    }

    /// <summary>
    /// Unlike the PvP path, this one also closes the screen after switching to a normal battle.
    /// </summary>
    public void CloudFadeInEnd()
    {
        EFGameManager.instance.battleType = EFGameManager.BattleType.NormalBattle;
        BrareVioManager.instance.BuildToBattle();
        OnCloseClick();
    }
    #endregion

    #region single play
    /// <summary>
    /// Updates the star total, so 12 normal and 3 hard stars out of 60 give "15/60", then
    /// re-initialises cards. A dirty level re-inits all cards. Otherwise only the last played card
    /// is re-initialised, plus the following card when that Init returns true and a following card
    /// exists.
    /// </summary>
    void _RefreshSingleStarAndCards(int tclv)
    {
        var pdata = SinglePlayData.Instance;

        m_LblTotalStar.text = ((int)pdata.NormalStar + pdata.HardStar).ToString() + "/" + pdata.TotalStar.ToString();

        if (_levelDirty)
        {
            _levelDirty = false;

            int len = _allStageCards.Count;
            for (int j = 0; j < len; ++j)
            {
                _allStageCards[j].Init(j, pdata.Stages, tclv);
            }
        }
        else
        {
            int lastPlayIdx;
            int idx = RuntimeSingle.Unpack(XCSaveDataManager.LastPlayedStage, out lastPlayIdx);
            if (_allStageCards[idx].Init(idx, pdata.Stages, tclv))
            {
                ++idx;
                if (idx < _allStageCards.Count)
                    _allStageCards[idx].Init(idx, pdata.Stages, tclv);
            }
        }
    }

    void _InitSingle(int tclv)
    {
        // Each child transform of m_TsfStages gets a card instance parented to it.
        foreach (var t in m_TsfStages)
        {
            var transform = t as Transform;
            var newCard = CocUIUtility.CreateInstance(m_PrefabStage, transform);
            _allStageCards.Add(newCard);
        }
        // Forces the first refresh to initialise every new card.
        _levelDirty = true;

        UIRoot dynamicRoot = NGUITools.FindInParents<UIRoot>(this.gameObject);
        if (dynamicRoot != null)
        {
            // 设置剪裁大小
            float activeHeight = dynamicRoot.activeHeight;
            // Converts the screen width to UI units. For a 640 active height on a 1280x720 screen,
            // the ratio is about 0.889, the active width about 1138 and the clip width about 758.
            float ratio = activeHeight / Screen.height;
            float activeWidth = ratio * Screen.width;
            float listWidth = activeWidth - 380;  //设计宽度差：两侧69(丫头)，143(玩家头像框)
            var clipper = m_PnlSinglePlay.clipRange;
            clipper.z = listWidth;  //宽
            clipper.w = 640;        //高
            m_PnlSinglePlay.clipRange = clipper;
        }

        _spMapPnl = m_PnlSinglePlay.GetComponent<UIDraggablePanel>();
    }

    /// <summary>
    /// If the clicked card is the last played one, the out value of Unpack is passed to the detail
    /// view as the selection. Any other card gets 1.
    /// </summary>
    internal void OnStageClick(int index)
    {
        //进入第一关时，从1计数。1-1计为第一位。
        int lastPlayedWorldId;
        int lastPlayedStageIdx = RuntimeSingle.Unpack(XCSaveDataManager.LastPlayedStage, out lastPlayedWorldId);
        int selectStageIdx = 0;

        if (lastPlayedStageIdx == index)
        {
            selectStageIdx = lastPlayedWorldId;
        }
        else
        {
            selectStageIdx = 1;
        }

        SinglePlayDetail.Show(index, selectStageIdx, this.transform);
    }

    /// <summary>
    /// Opens a stage's detail view with selection 0 instead of the value OnStageClick would
    /// compute.
    /// </summary>
    internal void TaskShowSinglePlay(int index)
    {
        SinglePlayDetail.Show(index, 0, this.transform);
    }

    /// <summary>
    /// Scrolls the map so that the card parent's position plus the panel's position becomes (190,
    /// 0). For a card at x 800 with the panel at x -300, the move is 190 - 800 + 300 = -310. An
    /// out-of-range index skips the move, but the map is still clamped to its bounds.
    /// </summary>
    void MoveCardToCenter(int idx)
    {
        int len = _allStageCards.Count;
        if (idx >= 0 && idx < len)
        {
            // 通过坐标关系计算
            Vector3 lsc = _allStageCards[idx].transform.parent.localPosition;
            Vector3 lsp = _spMapPnl.panel.cachedTransform.localPosition;
            _spMapPnl.MoveRelative(new Vector3(190 - lsc.x - lsp.x, -lsc.y - lsp.y, 0f));
        }
        _spMapPnl.RestrictWithinBounds(true);
    }
    #endregion

    internal static void RefreshEnergyString(bool refreshCD)
    {
        // Does nothing unless the screen exists and is open.
        if (!IsOpenedUI(_inst))
            return;

        var pdata = SinglePlayData.Instance;

        int currentCount = pdata.CurrentEnergy;
        int maxCount = pdata.MaxEnergy;
        _inst.m_LblEnergy.text = currentCount.ToString() + "/" + maxCount.ToString();


        // The countdown is shown only when requested and while energy is below the maximum;
        // otherwise the label is blanked.
        if (refreshCD && currentCount < maxCount)
        {
            int prev = (int)(EFGlobal.ServerTimeStamp - (long)pdata.LastRecoverTime);
            // Time until the next recovery tick. With an interval of 600 and 1450 seconds since
            // the last recovery, (1450 / 600 + 1) * 600 - 1450 = 350, shown as 5 minutes 50
            // seconds. Under an hour it shows minutes and seconds, otherwise hours and minutes.
            int left = (prev / pdata.RecoverInterval + 1) * pdata.RecoverInterval - prev;
            int hour = left / 3600;
            int min = (left - hour * 3600) / 60;
            int sec = left - hour * 3600 - min * 60;
            string cd = hour == 0 ? (min.ToString() + L.HM_MINUTE + sec + L.HM_SECOND) : (hour.ToString() + L.HM_HOUR + min.ToString() + L.HM_MINUTE);
            _inst.m_LblEnergyRecovery.text = string.Format(COCLocalization.L.IBT_CHANCERECOVER, cd);
        }
        else
        {
            _inst.m_LblEnergyRecovery.text = string.Empty;
        }
    }

    /// <summary>
    /// If the screen is open, the cards are refreshed at the new town center level right away. If
    /// it exists but is closed, the level is marked dirty so the next refresh re-inits every card.
    /// </summary>
    internal static void OnPlayerLevelUp()
    {
        if (IsOpenedUI(_inst))
        {
            _inst._RefreshSingleStarAndCards(XCBuildSceneManager.MyTowncenterLevel);
        }
        else if (_inst != null)
        {
            _inst._levelDirty = true;
        }
    }

    /// <summary>
    /// Diamond payment handler for buying energy; the prompt charges payDiamondCount.
    /// </summary>
    [PayByServerInterface]
    class CConfirmUseDiamond_BuyEnergy : GemPromptBox.IConfirmUseDiamond
    {
        public void Confirm()
        {
            // Only when HasEnoughResource succeeds does it show the processing mask and construct
            // the purchase event.
            if (EFCamera.instance.buildSceneManager.HasEnoughResource(Resource.RESOURCE_Diamond, -SinglePlayData.Instance.EnergyCost))
            {
                ProcessingMask.Show(null);
                new ValvaTix.EvtPurchaseEnergyData();
            }
        }

        public int payDiamondCount
        {
            get { return SinglePlayData.Instance.EnergyCost; }
        }
    }

    internal static void BuyEnergyDialog()
    {
        BrareVioManager.instance.gemPrompUI.ConfirmUseDiamond(
            new CConfirmUseDiamond_BuyEnergy(),
            string.Format(
            COCLocalization.L.IBT_PURCHASEENERGYTIP,
            5));
    }

    void PopupBuyEnergyDialog()
    {
        BuyEnergyDialog();
    }

    /// <summary>
    /// At zero or less energy, the cloud fades back out and an energy purchase is offered.
    /// Otherwise the screen closes, if it exists, and the battle is entered.
    /// </summary>
    internal static void RequestEnergyDataReturn()
    {
        if(SinglePlayData.Instance.CurrentEnergy <= 0)
        {
            CloudFadeUI.instance.FadeOut();
            BuyEnergyDialog();
        }
        else
		{
			if(_inst != null)
				_inst.Close();
			BrareVioManager.instance.BuildToBattle();
		}
    }

    #region 骑剑痛战争相关方法
    /// <summary>
    /// World id chosen by a city war button, read when the cloud fade-in finishes.
    /// </summary>
    int mCityWarEnterWorldId;
    private void OnClickCityWarWorldEnter(CWWorldEnteranceButton btn)
    {
        // A pending fade callback means an entry is already in progress, so further clicks are
        // ignored until the fade handler clears it.
        if (CloudFadeUI.instance.animEndDelegate != null)
            return;
        mCityWarEnterWorldId = btn.mWorldId;
        CloudFadeUI.instance.animEndDelegate = CityWarCloudFadeInEnd;
        CloudFadeUI.instance.FadeIn();
    }
    private void OnClickCityWar2WorldEnter(CWWorldEnteranceButton btn)
    {
        if (CloudFadeUI.instance.animEndDelegate != null)
            return;
        mCityWarEnterWorldId = btn.mWorldId;


        // When the progress cloud is already showing, the fade is skipped and the view opens at
        // once.
        if (!CloudFadeUI.instance.proressCloud.activeSelf)
        {
            CloudFadeUI.instance.animEndDelegate = CityWar2CloudFadeInEnd;
            CloudFadeUI.instance.FadeIn();
        }
        else
            CityWar2CloudFadeInEnd();
    }

    void CheckWorldIdAndEnter(int worldId)
    {
        var worldIds = CityWarData.AvailableWorldIds;
        // A null, empty or non-matching world list keeps the normal view. Only a listed world
        // shows the city war root, which also unloads the background textures it hides.
        if (worldIds == null || worldIds.Count == 0 || !worldIds.Contains(worldId))
        {
            m_CityWarRoot.gameObject.SetActive(false);
            m_MultipAndSinglePlayRoot.SetActive(true);
        }
        else
        {
            m_CityWarRoot.gameObject.SetActive(true);
            m_MultipAndSinglePlayRoot.SetActive(false);

            //卸载背景纹理
            UnloadTextures();

            m_CityWarRoot.Init(worldId);
        }
    }

    private void OnCWHelpClick()
    {
        HelpLog.Init(HelpLog.HelpType.CityWar, true);
    }

    private void CityWarCloudFadeInEnd()
    {
        // Clearing the callback first makes world buttons respond to clicks again.
        CloudFadeUI.instance.animEndDelegate = null;
        CheckWorldIdAndEnter(mCityWarEnterWorldId);
    }

    private void CityWar2CloudFadeInEnd() {
        CloudFadeUI.instance.animEndDelegate = null;
        m_CityWar2Root.gameObject.SetActive(true);
        m_MultipAndSinglePlayRoot.SetActive(false);

        UnloadTextures();

        m_CityWar2Root.PreInit(true);
    }

    #endregion

    void OnClickColosseo(BCLockableButton btn)
    {
        //打开竞技场排行榜UI
        Close(true);
        FALeaderboard.Show(false);
    }
}
