/*
 * Keeps one scene-wide instance that holds the top-level UI panels and weather effects and
 * switches the game between build, battle, city battle, PvP, war, replay, friend-visit and
 * formation-edit modes. Awake publishes the instance. Start loads the player's base unless in edit
 * mode, decides which panels start visible, opens the socket, applies the weather flags and
 * validates both training queues. Each public XToY method acts only from its source mode and then
 * calls SwitchMode, which updates currentMode, asks EFGameManager to change mode and toggles
 * panels; OnChangeModeComplete then opens and initialises the panels for battle, friend and
 * city-battle modes. Update and FixedUpdate forward every frame to the scene manager EFCamera
 * reports as active, and static helpers move and zoom the camera.
 */
using UnityEngine;

public class BrareVioManager : MonoBehaviour
{
    /// <summary>
    /// Mode this manager treats as active. Every transition method compares against it before
    /// calling SwitchMode, and Start hands it to the camera, so the value set on the component is
    /// the starting mode.
    /// </summary>
    public GameMode currentMode;

    public CommomUI commomUI;
    public BuildUI buildUI;
    public BattleUI battleUI;
    public PvPBattleUI pvpBattleUI;
    public BuildingInfoUI buildingInfoUI;
    public GameObject ChatUI;
    public GameObject FriendUI;
    public GameObject FastLogUI;
    public ReplayUI ReplayUI;
    public TaskBriefBoxUI taskBriefBoxUI;
    public CityBattleUI cityBattleUI;
    public FormEditModeUI formEditUI;

    public GemPromptBox gemPrompUI;

    public GameObject snowEffect;
    public GameObject rainEffect;

    /// <summary>
    /// Map number stored by BuildToFormEdit just before switching to formation edit; nothing else
    /// in this class writes it.
    /// </summary>
    public int     FormMapNo;

    /// <summary>
    /// Read by Info, which only acts when this holds a MilitaryCamp.
    /// </summary>
    private EFBuilding    mSelectedBuilding = null;

    /// <summary>
    /// Written by BuildToFriend and copied into the opponent's GUID inside SwitchMode, so it must
    /// be set before the friend switch runs.
    /// </summary>
    private string FriendID = string.Empty;

    /// <summary>
    /// Null until Awake runs; if several instances exist, the one whose Awake ran last is returned.
    /// </summary>
    private static BrareVioManager _instance = null;
    public static BrareVioManager instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Same effect as snowEffect.SetActive(isOpen); SetRainEffect works the same way for rain.
    /// </summary>
    public void SetSnowEffect(bool isOpen)
    {
        if (isOpen) snowEffect.SetActive(true);
        else snowEffect.SetActive(false);
    }

    public void SetRainEffect(bool isOpen)
    {
        if (isOpen) rainEffect.SetActive(true);
        else rainEffect.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        SDKProxy.ExtraData("enterServer");

        // Main-menu textures are released here because the menu is no longer shown in this scene.
        ResourceManager.instance.Unload(TextureType.MainMenu);
        EFCamera.instance.SetGameMode(currentMode);

        // In edit mode no player layout is parsed and the build, common and chat panels stay
        // hidden. Otherwise the saved build data string is loaded first, so the panels open over a
        // populated base.
        if (!EFGlobal.instance.isEditMode)
        {
            XCDataManager.instance.LoadFromString(XCPlayerManager.instance.Player.BuildData);

            buildUI.gameObject.SetActive(true);
            commomUI.gameObject.SetActive(true);
            ChatUI.gameObject.SetActive(true);
        }
        else
        {
            buildUI.gameObject.SetActive(false);
            commomUI.gameObject.SetActive(false);
            ChatUI.gameObject.SetActive(false);
        }
        // These panels start hidden in both branches; SwitchMode or OnChangeModeComplete opens
        // them later.
        formEditUI.gameObject.SetActive(false);
        cityBattleUI.gameObject.SetActive(false);
        FriendUI.SetActive(false);
        FastLogUI.SetActive(false);
        ReplayUI.gameObject.SetActive(false);
        battleUI.gameObject.SetActive(false);
        pvpBattleUI.gameObject.SetActive(false);

        // Guild chat status and the network socket are set up only outside edit mode.
        if (!EFGlobal.instance.isEditMode)
        {
            CheckChatUIStatus();

            EFGlobal.instance.CreateSocket();
        }

        // Only a flag value of exactly 1 turns an effect on; 0 or any other value, such as 2,
        // leaves it off.
        if (XCSaveDataManager.instance.configData.snowFlag == 1)
            SetSnowEffect(true);
        else
            SetSnowEffect(false);

        if (XCSaveDataManager.instance.configData.rainFlag == 1)
            SetRainEffect(true);
        else
            SetRainEffect(false);

        RuntimeTask.RefreshRewardableCount();
        RuntimeTask.ClearUpdateState();

        // Both training queues are checked once the scene and player data are in place.
        EFGameManager manager = EFGameManager.instance;
        manager.armyTrain.Validate();
        manager.magicTrain.Validate();
    }

    //新手引导
    public void StartTutorial()
    {
        // Tutorial mode is on when GetTutorial returns 0 or more. A negative value such as -1
        // turns it off and skips initialising the task brief box.
        TutRoot.sTutorialMode = XCPlayerManager.instance.Player.GetTutorial() >= 0;
        if (TutRoot.sTutorialMode)
        {
            taskBriefBoxUI.Init();
        }
    }

    void Update()
    {
        // The active scene manager decides what runs each frame. XCLowLimitSceneManager does its
        // unit updates here, while XCHighLimitSceneManger leaves UpdateLogic empty and works in
        // FixedUpdateLogic.
        EFCamera.instance.activeSceneManager.UpdateLogic();
    }

    void FixedUpdate()
    {
        EFCamera.instance.activeSceneManager.FixedUpdateLogic();
    }

    /// <summary>
    /// Does nothing while EFGameManager.isLock is set, so currentMode stays unchanged and callers
    /// cannot assume the switch happened. A toMode that matches no branch is also ignored. fromMode
    /// is kept so the build branch can tell whether it is returning from war.
    /// </summary>
    private void SwitchMode(GameMode toMode)
    {
        if (EFGameManager.instance.isLock)
        {
            return;
        }

        GameMode fromMode = currentMode;

        // commomUI stays visible in plain battle. battleUI itself is not shown here;
        // OnChangeModeComplete activates and enables it.
        if (toMode == GameMode.MODE_Battle)
        {
            currentMode = GameMode.MODE_Battle;
            EFGameManager.instance.ChangeGameMode(currentMode);

            buildUI.gameObject.SetActive(false);
            ShopUI.instance.OnCloseClick();
            FastLogUI.SetActive(false);
            ReplayUI.gameObject.SetActive(false);
            ChatUI.SetActive(false);
            BattleChooseUI.instance.UnLoad();
            commomUI.gameObject.SetActive(true);
            cityBattleUI.gameObject.SetActive(false);
            pvpBattleUI.gameObject.SetActive(false);
        }
        else if (toMode == GameMode.MODE_CITY_Battle)
        {
            // City battle hides commomUI but leaves cityBattleUI as it is; OnChangeModeComplete
            // shows and initialises it.
            currentMode = GameMode.MODE_CITY_Battle;
            EFGameManager.instance.ChangeGameMode(currentMode);

            buildUI.gameObject.SetActive(false);
            ShopUI.instance.OnCloseClick();
            FastLogUI.SetActive(false);
            ReplayUI.gameObject.SetActive(false);
            ChatUI.SetActive(false);
            BattleChooseUI.instance.UnLoad();
            commomUI.gameObject.SetActive(false);
            pvpBattleUI.gameObject.SetActive(false);
        }
        else if (toMode == GameMode.MODE_PVP)
        {
            // PvP and war toggle exactly the same panels and both show pvpBattleUI. They differ
            // only in the mode passed to ChangeGameMode and in war reopening the city-war screen
            // on the way back to build.
            currentMode = GameMode.MODE_PVP;
            EFGameManager.instance.ChangeGameMode(currentMode);

            buildUI.gameObject.SetActive(false);
            ShopUI.instance.OnCloseClick();
            FastLogUI.SetActive(false);
            ReplayUI.gameObject.SetActive(false);
            ChatUI.SetActive(false);
            BattleChooseUI.instance.UnLoad();
            commomUI.gameObject.SetActive(false);
            cityBattleUI.gameObject.SetActive(false);
            pvpBattleUI.gameObject.SetActive(true);
        }
        else if (toMode == GameMode.MODE_WAR)
        {
            currentMode = GameMode.MODE_WAR;
            EFGameManager.instance.ChangeGameMode(currentMode);

            buildUI.gameObject.SetActive(false);
            ShopUI.instance.OnCloseClick();
            FastLogUI.SetActive(false);
            ReplayUI.gameObject.SetActive(false);
            ChatUI.SetActive(false);
            BattleChooseUI.instance.UnLoad();
            commomUI.gameObject.SetActive(false);
            cityBattleUI.gameObject.SetActive(false);
            pvpBattleUI.gameObject.SetActive(true);
        }
        else if (toMode == GameMode.MODE_Build)
        {
            currentMode = GameMode.MODE_Build;
            // In edit mode EFGameManager is not asked to change mode; only the camera is told.
            if (!EFGlobal.instance.isEditMode)
            {
                EFGameManager.instance.ChangeGameMode(GameMode.MODE_Build);
            }
            else
            {
                EFCamera.instance.SetGameMode(currentMode);
            }

            buildUI.gameObject.SetActive(true);
            ShopUI.instance.OnCloseClick();
            battleUI.gameObject.SetActive(false);
            cityBattleUI.gameObject.SetActive(false);
            FriendUI.SetActive(false);
            ReplayUI.gameObject.SetActive(false);
            commomUI.gameObject.SetActive(true);
            ChatUI.SetActive(true);
            cityBattleUI.gameObject.SetActive(false);
            pvpBattleUI.gameObject.SetActive(false);
            formEditUI.gameObject.SetActive(false);

            // The chat panel has just been re-shown, so its guild status is refreshed to match the
            // player's current guild.
            CheckChatUIStatus();

            // Coming back from war reopens the city-war screen; no other source mode does this.
            if (fromMode == GameMode.MODE_WAR)
            {
                BattleChooseUI.instance.OpenCityWar2();
            }

            // Both training queues are reinitialised on every return to build mode.
            EFGameManager.instance.armyTrain.Init();
            EFGameManager.instance.magicTrain.Init();
        }
        else if (toMode == GameMode.MODE_Replay)
        {
            currentMode = GameMode.MODE_Replay;
            // Replay is the only branch that sets the camera mode directly and also calls
            // ChangeGameMode.
            EFCamera.instance.SetGameMode(currentMode);
            EFGameManager.instance.ChangeGameMode(currentMode);

            buildUI.gameObject.SetActive(false);
            ShopUI.instance.OnCloseClick();
            battleUI.gameObject.SetActive(false);
            FriendUI.SetActive(false);
            ReplayUI.gameObject.SetActive(true);
            ChatUI.SetActive(false);
            commomUI.gameObject.SetActive(false);
            cityBattleUI.gameObject.SetActive(false);
        }
        else if (toMode == GameMode.MODE_Friend)
        {
            // The opponent GUID is written before ChangeGameMode, so it already holds the friend's
            // ID when the mode change runs.
            XCPlayerManager.instance.Opponent.GUID = FriendID;
            currentMode = GameMode.MODE_Friend;
            EFGameManager.instance.ChangeGameMode(currentMode);

            // DontRequireReceiver means no error is raised if nothing on that object handles
            // OnCloseClick.
            EmpireAndRankUI.instance.SendMessage("OnCloseClick", SendMessageOptions.DontRequireReceiver);

            buildUI.gameObject.SetActive(false);
            ShopUI.instance.OnCloseClick();
            FriendUI.SetActive(true);
            FastLogUI.SetActive(false);
            ChatUI.SetActive(false);
            commomUI.gameObject.SetActive(true);
            cityBattleUI.gameObject.SetActive(false);
        }
        else if (toMode == GameMode.MODE_FORMEDIT)
        {
            currentMode = GameMode.MODE_FORMEDIT;
            EFGameManager.instance.ChangeGameMode(currentMode);

            buildUI.gameObject.SetActive(false);
            ShopUI.instance.OnCloseClick();
            FriendUI.SetActive(false);
            FastLogUI.SetActive(false);
            ChatUI.SetActive(true);
            commomUI.gameObject.SetActive(false);
            cityBattleUI.gameObject.SetActive(false);
            formEditUI.gameObject.SetActive(true);
        }
    }

    internal void OnChangeModeComplete( GameMode toGameMode )
    {
        Debug.Log("toGameMode" + toGameMode);
        if (toGameMode == GameMode.MODE_Battle)
        {
            // The panel's GameObject is activated only if it is inactive, and the component is
            // enabled whether or not it was. EmpireTaskExtraData updates then start for the
            // battle.
            if( !battleUI.gameObject.activeSelf )
                battleUI.gameObject.SetActive( true );
            battleUI.enabled = true;
            
            EmpireTaskExtraData.BeginUpdate();
        }
        else if (toGameMode == GameMode.MODE_Friend)
        {
            // FriendUI is a plain GameObject field, so its FriendUI component is fetched here and
            // initialised only after the mode change completes.
            FriendUI.GetComponent<FriendUI>().Init();
        }
        else if (toGameMode == GameMode.MODE_CITY_Battle)
        {
            cityBattleUI.gameObject.SetActive(true);
            cityBattleUI.InitCityBattleUI();
            
            EmpireTaskExtraData.BeginUpdate();
        }
    }

    /// <summary>
    /// Each transition acts only from its own source mode. For example, BattleToBuild called while
    /// in MODE_PVP does nothing, and PvP must use PvPBattleToBuild.
    /// </summary>
    public void BuildToBattle()
    {
        if (currentMode == GameMode.MODE_Build)
            SwitchMode(GameMode.MODE_Battle);
    }

    public void BuildToCityBattle()
    {
        if (currentMode == GameMode.MODE_Build)
            SwitchMode(GameMode.MODE_CITY_Battle);
    }

    public void BuildToPVPBattle()
    {
        if (currentMode == GameMode.MODE_Build)
            SwitchMode(GameMode.MODE_PVP);
    }

    public void BuildToWarBattle()
    {
        if (currentMode == GameMode.MODE_Build)
            SwitchMode(GameMode.MODE_WAR);
    }

    public void BattleToBuild()
    {
        if (currentMode == GameMode.MODE_Battle)
            SwitchMode(GameMode.MODE_Build);
    }
    public void PvPBattleToBuild()
    {
        if (currentMode == GameMode.MODE_PVP)
            SwitchMode(GameMode.MODE_Build);
    }
    public void WarBattleToBuild()
    {
        if (currentMode == GameMode.MODE_WAR)
            SwitchMode(GameMode.MODE_Build);
    }

    public void CityBattleToBuild()
    {
        if (currentMode == GameMode.MODE_CITY_Battle)
            SwitchMode(GameMode.MODE_Build);
    }

    public void BuildToFriend(string friendId)
    {
        // Friend mode is also accepted, so opening another friend while already visiting reruns
        // the friend branch with the new ID.
        if (currentMode == GameMode.MODE_Build || currentMode == GameMode.MODE_Friend)
        {
            FriendID = friendId;
            SwitchMode(GameMode.MODE_Friend);
        }
    }

    public void BuildToFormEdit(int mapNo)
    {
        if (currentMode == GameMode.MODE_Build)
        {
            FormMapNo = mapNo;
            SwitchMode(GameMode.MODE_FORMEDIT);
        }
    }

    public void FormEditToBuild()
    {
        if (currentMode == GameMode.MODE_FORMEDIT)
        {
            SwitchMode(GameMode.MODE_Build);
        }
    }

    public void FriendToBuild()
    {
        if (currentMode == GameMode.MODE_Friend)
            SwitchMode(GameMode.MODE_Build);
    }

    public void BuildToReplay()
    {
        if (currentMode == GameMode.MODE_Build)
            SwitchMode(GameMode.MODE_Replay);
    }

    public void ReplayToBuild()
    {
        if (currentMode == GameMode.MODE_Replay)
            SwitchMode(GameMode.MODE_Build);
    }

    /// <summary>
    /// Opens the building info panel only when the selected building is a MilitaryCamp and the
    /// panel exists; any other building type is ignored.
    /// </summary>
    void Info()
    {
        MilitaryCamp building = mSelectedBuilding as MilitaryCamp;
        if (building != null && buildingInfoUI != null)
            buildingInfoUI.Init(building);
    }

    public void CheckChatUIStatus()
    {
        if (XCPlayerManager.instance.Player.GuildInfo.HasGuild)
        {
            XCChatManager.instance.SetGuildStatus(true);
        }
        else
        {
            XCChatManager.instance.SetGuildStatus(false);
        }
    }

    /// <summary>
    /// The target is moved into the camera's local space, its local z is zeroed and it is moved
    /// back. The camera therefore slides within its own view plane and never along its forward
    /// axis: a point at local (3, 2, 7) moves it 3 right and 2 up. Bounds clamping is then
    /// requested by message.
    /// </summary>
    public static void SetCameraPosition(Vector3 position)
    {
        EFCamera cam = EFCamera.instance;
        Transform t = cam.transform;

        Vector3 v = t.InverseTransformPoint( position );
        v.z = 0;
        v = t.TransformPoint( v );

        t.localPosition = v;

        cam.SendMessage("ConstrainToBounds", SendMessageOptions.DontRequireReceiver);
    }

    public static Vector3 GetCameraPosition()
    {
        return EFCamera.instance.transform.position;
    }

    /// <summary>
    /// Applies the same view-plane projection as SetCameraPosition and compares the result with
    /// localPosition using Unity's approximate Vector3 equality. It skips ConstrainToBounds, so a
    /// point that SetCameraPosition would clamp may not compare equal afterwards.
    /// </summary>
    public static bool IsCameraPosition(Vector3 position)
    {
        Vector3 v = EFCamera.instance.transform.InverseTransformPoint(position);
        v.z = 0;
        v = EFCamera.instance.transform.TransformPoint(v);

        return EFCamera.instance.transform.localPosition == v;
    }

    /// <summary>
    /// The camera is orthographic, so this size is the zoom level; SetCameraSize writes it directly
    /// with no clamping.
    /// </summary>
    public static float GetCameraSize()
    {
        return EFCamera.instance.camera.orthographicSize;
    }

    public static void SetCameraSize(float size)
    {
        EFCamera.instance.camera.orthographicSize = size;
    }
}
