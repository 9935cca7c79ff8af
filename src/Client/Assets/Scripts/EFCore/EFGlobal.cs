/*
 * Keeps one MonoBehaviour as the game's global hub. Awake claims the static instance and destroys
 * any later copy, Start registers the WorseAgent listener and starts the SDK login, and Update
 * drives the wall-effect frame counter and a timed code check that quits the game if the countdown
 * runs out. Pause, resume and quit hooks save the game, schedule or clear local notifications, and
 * compare wall-clock gaps with realtime gaps to force a reset. Server errors reach
 * MessageNeedReset through snsReceived; it runs BeforeReset and shows a dialog whose button calls
 * GameReset, which ends in a delayed reload of the Login scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

using ValvaTix;

/// <summary>
/// EF global.
/// </summary>
[AutoRecycle]
public class EFGlobal : MonoBehaviour
{
    /// <summary>
    /// Inspector references. Awake hides DebugPanel without a null check, so it must be assigned in
    /// the scene.
    /// </summary>
    public UIPanel DebugPanel = null;
    public EditMode EditMode = null;
    public DialogUI dialogUI = null;
    public PopupTips popupTips = null;
    public PopupItems popupItems = null;
    public PopupAchievementUI popupAchievement = null;
    public LevelupAnimation levelupAnimation = null;
    public GameObject btnLogin91 = null;
    public GameObject feedBack = null;
    public UILabel PimeTime = null;
    /// <summary>
    /// When true, OnApplicationPause and OnApplicationQuit return at once, which skips saves,
    /// notifications and the time checks.
    /// </summary>
    [NonSerialized]
    public bool isEditMode = false;
    /// <summary>
    /// Realtime reading taken by SetServerTime; ServerTimeStamp measures the elapsed seconds from
    /// here.
    /// </summary>
    private static float StartTime = 0;    
    public ShopItemDatabase.ItemTreasure mTreasure;
    
    [NonSerialized]
    private bool IsDestroyed = false;

    // 本次回合論異常
    public static bool isInResetMode = false;

    // 本次回合論異常維持過程
    public static bool isLockReset = false;

    /// <summary>
    /// Realtime and Unix wall-clock readings taken at the last pause in the 2dtest scene, which
    /// resume compares. mLastPauseTimeD stays 0 until the first such pause, and that skips the
    /// resume check.
    /// </summary>
    [NonSerialized]
    public float mLastPauseTimeR = 0;

    [NonSerialized]
    public long mLastPauseTimeD = 0;

    /// <summary>
    /// Realtime at which the current check interval began. A correct code and GameReset both
    /// restart it.
    /// </summary>
    [NonSerialized]
    public float mCheckTime = 0;

    /// <summary>
    /// Realtime at which the code prompt appeared; the quit countdown runs from this value.
    /// </summary>
    [NonSerialized]
    public float mCheckCountDownTime = 0;

    /// <summary>
    /// Code the player must type back. It is compared as a string in CheckInputHanle.
    /// </summary>
    [NonSerialized]
    private int checkNum = 0;

    /// <summary>
    /// True while Update counts down to quitting, false while it waits for the next prompt.
    /// </summary>
    [NonSerialized]
    private bool inCheckNum = false;

    /// <summary>
    /// The single live instance. Awake sets it and only Clear resets it.
    /// </summary>
    private static EFGlobal _instance = null;

    [NonSerialized]
    public bool HasChangedUT = false;

    /// <summary>
    /// Ban-word trie that SetFliterWord fills and that CheckBanString and FindBanString query.
    /// </summary>
    public Filter.TrieFilter stringFilter = new Filter.TrieFilter();

    /// <summary>
    /// Server Unix seconds at the last SetServerTime call.
    /// </summary>
    private static long ServerTime = 0;

    public static EFGlobal instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        // A second copy destroys itself and sets IsDestroyed, so that Start and OnDestroy skip the
        // listener and socket work that belongs to the first instance.
        if (null != _instance)
        {
            IsDestroyed = true;
            Destroy(gameObject);
            return;
        }

        _instance = this;
        GameResetUtility.MarkAsGlobal(gameObject);

        DebugPanel.gameObject.SetActive(false);

        HasChangedUT = false;        

        LocalData<WorseAgent>.GetInstance();
    }

    /// <summary>
    /// Wall-effect frame index, recomputed each Update from flameCount and always between 0 and 88.
    /// </summary>
    public int WallEffectIndex;// 城墙特效在帧动画里的下标

    /// <summary>
    /// flameCount moves back and forth by 0.1 per frame; inPhase is true while it rises.
    /// </summary>
    private float flameCount;
    private bool inPhase = false;

	void Start () 
    {
        // Stores the device identifier as DT_ID before login. StartLogin later replaces it with
        // the SDK value.
        XCPlayerManager.instance.Player.DT_ID = GetHardID();
        // Starts the first check interval.
        mCheckTime = Time.realtimeSinceStartup;
        if(!IsDestroyed)
            WorseAgent.AddListener(this, snsReceived, true);
        // Clears notifications left from an earlier session before the SDK login starts.
        ClearAllNotification();
        SDKProxy.Login();
	}

    // Update is called once per frame
    void Update()
    {
        //WallEffect伪动态
        if (inPhase)
        {
            // Rising at 0.1 per frame, the counter needs about 880 frames to pass 88 and turn
            // around.
            flameCount += 0.1f;
            if (flameCount > 88)
            {
                inPhase = false;
            }
        }
        else
        {
            flameCount -= 0.1f;
            if (flameCount < 0)
            {
                inPhase = true;
            }
        }
        // The counter turns around just past 0 or 88, and truncation toward zero maps values such
        // as -0.1 to 0, so the index stays within 0 to 88.
        WallEffectIndex = (int)flameCount;

        

        var setting = GameSettingAssets.Instance;
        // 檢查作弊
        if (setting.HasCheatTime)
        {
            // Both branches compare this realtime value with a start time, using limits cast to
            // whole seconds.
            var ct = Time.realtimeSinceStartup;
            if (inCheckNum)
            {
                // 作弊驗證計時中

                if ((ct - mCheckCountDownTime) > (int)setting.CheckCheatCountDownTime)
                {
                    // 時間到，離開遊戲
                    GameQuit();
                }
            }
            else
            {
                // After CheckCheatTime seconds without a prompt, a code from 1000 to 9998 is shown
                // (the upper bound of Range is exclusive). CheckInputHanle ends the countdown when
                // the code is typed back; otherwise the branch above quits the game.
                if ((ct - mCheckTime) > (int)setting.CheckCheatTime)
                {
                    // 要求玩家輸入驗證碼
                    checkNum = UnityEngine.Random.Range(1000, 9999);
                    dialogUI.InitInput(CheckInputHanle, string.Format(COCLocalization.L.MSG_CheckTimeCheat, checkNum));

                    // 開始倒數
                    inCheckNum = true;
                    // The countdown starts now. mCheckTime is left alone until the code is
                    // entered.
                    mCheckCountDownTime = ct;
                }
            }
        }

        // ESC EXIT，for android
        if (Input.GetKeyDown(KeyCode.Escape))
            SDKProxy.Exit(true);
    }

    /// <summary>
    /// Only the surviving instance does this cleanup: it removes its listener if WorseAgent still
    /// exists, then closes the chat socket.
    /// </summary>
    void OnDestroy()
    {
        if (!IsDestroyed)
        {
            if(WorseAgent.IsCreated)
                WorseAgent.RemoveListener(this);
            CloseSocket();
        }         
    }

    void OnApplicationPause(bool isPause)
    {
        if (instance.isEditMode)
        {
            return;
        }

        if (isPause)
        {
            // Only the 2dtest scene saves and records pause times; notifications are scheduled in
            // any scene.
            if (SceneManager.GetActiveScene().name == "2dtest")
            {
                if (null != EFGameManager.instance)
                    EFGameManager.instance.QuitSave(false);
                mLastPauseTimeR = Time.realtimeSinceStartup;
                mLastPauseTimeD = EFUtility.UnixTimeStamp;
            }

            SendAllNotification();
        }
        else
        {
            // Resume checks need a recorded pause, because mLastPauseTimeD is 0 before the first
            // one.
            if (SceneManager.GetActiveScene().name == "2dtest" && mLastPauseTimeD > 0)
            {
                var deltaD = EFUtility.UnixTimeStamp - mLastPauseTimeD;

                // A gap over 180 s, or a clock that went backwards, shows the reset dialog.
                // Otherwise the wall gap is compared with the realtime gap: deltaD 60 with a
                // realtime gap of 300 differs by 240, which is over 180, so ResetGame runs without
                // a dialog.
                if (deltaD > 3 * 60 || deltaD < 0)
                {
                    // 離開 > 3分，或是逃離時間修改
                    MessageNeedReset(COCLocalization.L.WM_NOOPMESSAGE);
                }
                else if (Mathf.Abs((int)(deltaD - (long)(Time.realtimeSinceStartup - mLastPauseTimeR))) > (60 * 3))
                {
                    // 時間的誤差超過 3 分鐘
                    ResetGame();
                }
            }
            // Resuming clears scheduled notifications whatever scene is active.
            ClearAllNotification();
        }
    }

    void OnApplicationQuit()
    {
        if (instance.isEditMode)
        {
            return;
        }

        // Quitting saves with QuitSave(true), closes the socket and schedules notifications for
        // work still running.
        if (null != EFGameManager.instance)
            EFGameManager.instance.QuitSave(true);
        CloseSocket();
        SendAllNotification();
    }

    public void Set91Login()
    {
        SDKProxy.Login();
    }

    /// <summary>
    /// info is not used; only the login button is shown again, if it is assigned.
    /// </summary>
    public void CancelLogin(string info)
    {
        if (btnLogin91 != null)
            btnLogin91.SetActive(true);
    }

    // 91Login回傳UID
    public void Get91PassPort(string info)
    {
        // StartLogin stores this SDK user ID as DT_ID and then loads the Login scene.
        StartLogin(info);
    }

    private void StartLogin(string dtID)
    {
        XCPlayerManager.instance.Player.DT_ID = dtID;
        SceneManager.LoadScene("Login");
    }

    public void LogoutSuccessd()
    {
        GameQuit();
    }

    /// <summary>
    /// Yields one frame first, so Set91Login runs in a later frame than the one that started the
    /// coroutine.
    /// </summary>
    IEnumerator CallLoginFromSDK()
    {
        // 等待 GameSDK 完成初始化
        yield return null;
        Set91Login();
    }

    /// <summary>
    /// Socket helpers do nothing when XCSocketMessageCenter has no instance.
    /// </summary>
    public void CreateSocket()
    {
        if (null != XCSocketMessageCenter.instance)
            XCSocketMessageCenter.instance.CreateSocket(XCPlayerManager.instance.Player.GUID, XCPlayerManager.instance.Player.GetNickName());
    }

    public void CloseSocket()
    {
        if (null != XCSocketMessageCenter.instance)
            XCSocketMessageCenter.instance.CloseSocket();
    }

    public void JoinChatGuild()
    {
        // Joins guild chat only when the player has a guild.
        if (null != XCSocketMessageCenter.instance && XCPlayerManager.instance.Player.GuildInfo.HasGuild)
            XCSocketMessageCenter.instance.SendJoinGuild(XCPlayerManager.instance.Player.GuildInfo.GuildID, XCPlayerManager.instance.Player.GuildInfo.GuildName);
    }
    public void RequestArmy(int current,int max)
    {
        if (null != XCSocketMessageCenter.instance)
            XCSocketMessageCenter.instance.SendRequestArmy(current, max);
    }
    /// <summary>
    /// WorseAgent listener registered in Start. Positive codes other than 9007 raise the reset
    /// dialog and return false. Zero, negative codes and 9007 continue: a GetReportsEvent then has
    /// its data read and the read-report state loaded.
    /// </summary>
    public bool snsReceived(WWWObject evt)
    {
        int code = (int)(evt as WWWMessage).GetInteger("code");

        if (code > 0 && code != 9007)
        {
            // 其他伺服器端的訊息錯誤訊息
            MessageNeedReset(code, code.ToString());
            return false;
        }

        if (evt is GetReportsEvent)
        {
            (evt as GetReportsEvent).getData();
            XCSaveDataManager.instance.LoadReadReportData();
        }
        return true;
    }

    public void UpdateSoldierVal(int curVol, int totalVol)
    {
        // Creating the event is the whole action; the object is not kept.
        new EvtUpdateSoldierVol(curVol, totalVol);
    }

    /// <summary>
    /// Extends a shield that is still active from its end time; otherwise the shield starts at the
    /// current server time. With ServerTimeStamp 1000 and time 600, a shield ending at 1500 becomes
    /// 2100, and one ending at 900 becomes 1600.
    /// </summary>
    public void SetPlayerShield(int time)
    {
        int versionTime = 0;
        //如果本身有盾
        if(XCPlayerManager.instance.Player.GetShieldTime() > ServerTimeStamp)
        {
            versionTime = System.Convert.ToInt32(XCPlayerManager.instance.Player.GetShieldTime() + time);
        }
        else
        {
            versionTime = System.Convert.ToInt32(ServerTimeStamp + time);
        }

        XCPlayerManager.instance.Player.SetShieldTime(versionTime);
    }

    public void ClearPlayerShield()
    {
        // Zero is below any current server time, so SetPlayerShield treats the shield as expired.
        XCPlayerManager.instance.Player.SetShieldTime(0);
    }

    /// <summary>
    /// oldLevel and newLevel are not sent; only a level-up message goes to the socket.
    /// </summary>
    public void LogLevelUp(int oldLevel, int newLevel)
    {
        if (null != XCSocketMessageCenter.instance)
            XCSocketMessageCenter.instance.SendLevelUp();
    }

    /// <summary>
    /// The reply reaches snsReceived, which reads the report data and loads the read-report state.
    /// </summary>
    public void GetReports()
    {
        GetReportsEvent newEvent = new GetReportsEvent();
        newEvent.setData();
        WorseAgent.PushMessage(newEvent);
    }

    public void SendReport(int type, string feedback, string deviceID, string nickName)
    {
        SendReportEvent newEvent = new SendReportEvent();
        newEvent.setData(type, feedback, deviceID, nickName);
        WorseAgent.PushMessage(newEvent);
    }

    /// <summary>
    /// Counts feedback entries that have been handled but not yet read.
    /// </summary>
    public int GetUnreadReportNum()
    {
        int ret = 0;
        for (int i = 0; i < XCPlayerManager.instance.feedbackDataList.Count; ++i)
        {
            if (XCPlayerManager.instance.feedbackDataList[i].isDealed == true &&
                XCPlayerManager.instance.feedbackDataList[i].isRead == false)
            {
                ret++;
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns true at the first welfare entry that passes CheckWelfareTips, and false for an empty
    /// list.
    /// </summary>
    public bool GetNewWelfare()
    {
        foreach (WelfareData data in XCPlayerManager.instance.mWelfareDataList)
        {
            if (XCPlayerManager.instance.CheckWelfareTips(data))
                return true;
        }
        return false;
    }

    //初始化玩家手冊要求得反馈數據
    public void InitFeedBack()
    {
        GetReports();
    }

    /// <summary>
    /// The three item-use helpers differ only in target: a building ID, a hero ID cast to int, or
    /// no target for war recovery.
    /// </summary>
    public void UseSpeedUpItem(int build_id, string item_guid)
    {
        var itemEvent = new EvtInvUseItem();
        itemEvent.setTargetAndGuid(EvtInvUseItem.ToWhat.Building, build_id, item_guid);
        WorseAgent.PushMessage(itemEvent);
    }

    public void UseHeroRecoverItem(EFObjectID heroID, string item_guid)
    {
        var itemEvent = new EvtInvUseItem();
        itemEvent.setTargetAndGuid(EvtInvUseItem.ToWhat.HeroRecover, (int)heroID, item_guid);
        WorseAgent.PushMessage(itemEvent);
    }

    public void UseWarRecoverItem(string item_guid)
    {
        var itemEvent = new EvtInvUseItem();
        itemEvent.setTargetAndGuid(EvtInvUseItem.ToWhat.WarRecover, item_guid);
        WorseAgent.PushMessage(itemEvent);
    }

    public void SendSendGiftEvent(string targetID, EFObjectID shopItem)
    {
        var sendEvent = new EvtSendGift();
        sendEvent.setData(targetID, shopItem);
        WorseAgent.PushMessage(sendEvent);
    }

    public void SendSetSkillEvent()
    {
        var sendEvent = new EvtSetSkill();
        // The event is pushed only when setData returns true.
        if (sendEvent.setData())
            WorseAgent.PushMessage(sendEvent);
    }

    /// <summary>
    /// Anchors the server clock; ServerTimeStamp adds the realtime seconds elapsed since this call.
    /// </summary>
    public void SetServerTime(Int64 time)
    {
        ServerTime = time;
        StartTime = Time.realtimeSinceStartup;        
    }

    public static Int64 ServerTimeStamp
    {
        get
        {
            // Example: SetServerTime(1000) at realtime 50 gives 1012 at realtime 62.7, because the
            // cast drops the fraction. Before any call both fields are 0, so the result is the
            // seconds since startup.
            return ServerTime + (Int64)(Time.realtimeSinceStartup - StartTime);
        }
    }

    public void GetLoginServerTime()
    {
        var newEvent = new EvtGetServerTS();
        newEvent.setData();
        WorseAgent.PushMessage(newEvent);
    }

    public void SetFliterWord()
    {
        // Clears m_values before adding each BanString entry as a key.
        stringFilter.m_values.Clear();

        var banString = BanString.Instance.banString;
        foreach (var ele in banString)
        {
            stringFilter.AddKey(ele);
        }
    }

    public string CheckBanString(string input)
    {
        // Returns the input with filter matches replaced by '*'.
        return stringFilter.Replace(input, '*');
    }

    public string FindBanString(string input)
    {
        return stringFilter.FindOne(input);
    }

    private void SendNotification(int type, int seconds, string alertBody)
    {
        // type identifies the notification slot, and seconds is the delay before it fires. The
        // title is always DC_TITLE.
        Debug.Log("seconds" + seconds.ToString() + "alertBody" + alertBody);
        Utility.UpdateLocalNotification(type, COCLocalization.L.DC_TITLE, alertBody, seconds);
    }

    public void SendAllNotification()
    {
        // Without a camera or build-scene manager, no notifications are scheduled.
        var cam = EFCamera.instance;
        if (null == cam)
        {
            return;
        }

        var buildSceneMgr = cam.buildSceneManager;
        if (null == buildSceneMgr)
        {
            return;
        }

        var configData = XCSaveDataManager.instance.configData;

        if (!configData.disableLocalNotificationBuild)
        {
            IEnumerable<EFBuilding> buildingList = buildSceneMgr.GetBuildingList();
            foreach (EFBuilding ele in buildingList)
            {
                if (ele.State == EFStateID.STATE_Upgrade)
                {
					string str;
					// Object IDs 101 to 112 use the WM_NOTIF_REM text; all other upgrading
					// buildings use WM_NOTIF_BUILD.
					if( (int)ele.objectID > 100 &&  (int)ele.objectID < 113)
					{
						str = COCLocalization.L.WM_NOTIF_REM;
					}
					else
					{
						str = COCLocalization.L.WM_NOTIF_BUILD;
					}
                    // Each upgrading building gets its own slot, 100 plus its object ID, timed to
                    // its remaining upgrade time.
                    SendNotification(100 + (int)ele.objectID, ele.upgradeLeftTime,
						string.Format(str, COCLocalization.L.GetString(ele.name)));
                }
            }
        }

        if (!configData.disableLocalNotificationTrain)
        {
            var manager = EFGameManager.instance;
            if (null != manager)
            {
                int trainTime = manager.armyTrain.GetTotalTrainTime();
                int magicTime = manager.magicTrain.GetTotalTrainTime();
                // One training notification in slot 0 uses the longer of the army and magic
                // totals. It is skipped when both are 0.
                int noticeTime = trainTime > magicTime ? trainTime : magicTime;
                if (noticeTime > 0)
                {
                    SendNotification(0, noticeTime, COCLocalization.L.WM_NOTIF_TRAIN);
                }
            }
        }
    }

    public void ClearAllNotification()
    {
        Utility.ClearLocalNotifications();
    }

    private string GetErrorMessage(int code)
    {
        // 408 and 10000 share the network message. Unknown codes are formatted into WM_OTHERERROR.
        switch (code)
        {
            case 408:
            case 10000:
                return COCLocalization.L.WM_NETERROR;
			
            case 3903:
                return COCLocalization.L.WM_DATACHECKERROR;
			
            case 9001:
                return COCLocalization.L.WM_CLOSEERROR;

            case 3001:
                return COCLocalization.L.WM_COMDATACHECKERROR;

            case 8001:
                return COCLocalization.L.WM_8001;

            case 8002:
                return COCLocalization.L.WM_8002;

            default:
                return string.Format(COCLocalization.L.WM_OTHERERROR, code);
        }
    }

    /// <summary>
    /// Sets isInResetMode first, so further MessageNeedReset calls return early. Then it hides the
    /// mask, stops socket reconnects, closes the socket and drops pending WorseAgent messages.
    /// </summary>
    private void BeforeReset()
    {
        // 強制進入誠實驗模式
        isInResetMode = true;

        // 若有處存到一半，就強至隱藏
        ProcessingMask.Hide();

        // 停止重連
        XCSocketMessageCenter.instance.mReconnectCount = 0;
        XCSocketMessageCenter.instance.mReconnectFlag = false;

        // 關閉 socket 
        CloseSocket();

        // WorseAgent 清除一切訊息
        WorseAgent.ClearAllMessages();
    }

    /// <summary>
    /// Ignored once a reset is under way. Code 65535 shows the no-operation message with its own
    /// title and button; other codes show the mapped text, then ':' and errCode. The dialog button
    /// calls GameReset.
    /// </summary>
    public void MessageNeedReset(int code, string errCode)
    {
        if (isInResetMode)
            return;
        BeforeReset();
        if (code == 65535)
        {
            dialogUI.InitReset(GameReset, COCLocalization.L.WM_NOOPMESSAGE, COCLocalization.L.WM_NOOPTITLE, COCLocalization.L.WM_NOOPBUTTON);
        }
        else
            dialogUI.InitReset(GameReset, GetErrorMessage(code) + ":" + errCode, COCLocalization.L.GetString("SBM_WARNING"));
    }

    /// <summary>
    /// Same flow as above, but with a message supplied by the caller.
    /// </summary>
    public void MessageNeedReset(string msg)
    {
        if (isInResetMode)
            return;
        BeforeReset();
        dialogUI.InitReset(GameReset, msg, COCLocalization.L.GetString("SBM_WARNING"));
    }

    /// <summary>
    /// isLockReset turns repeat calls into no-ops until DelayedReset clears it. Player data is
    /// replaced while DT_ID is kept. In the Login scene the reload waits 2 seconds; elsewhere it
    /// waits 0. Heartbeats stop at once, before the reload.
    /// </summary>
    public void GameReset(bool ret = true)
    {
        if (isLockReset)
            return;
        isLockReset = true;
        Debug.LogError("GameReset");
        mCheckTime = Time.realtimeSinceStartup;

        XCPlayerManager player = XCPlayerManager.instance;
        string str = player.Player.DT_ID;
        player.Player = new MePlayerData(); // 必須使用new因為要避免remove
        player.Opponent = new PlayerData();
        player.Player.DT_ID = str;

        if(SceneManager.GetActiveScene().name == "Login")
        {
            StartCoroutine(DelayedReset(2f));
        }
        else
        {
            StartCoroutine(DelayedReset(0f));
        }

        WorseAgent.RegisterHeartBeat(false);
    }

    /// <summary>
    /// Resets without a dialog by running BeforeReset and GameReset on the current instance.
    /// Passing false does nothing.
    /// </summary>
    public static void ResetGame(bool isReset = true)
    {
        if (!isReset)
            return;
        var _global = instance;
        _global.BeforeReset();
        _global.GameReset();
    }

    /// <summary>
    /// Both reset flags stay set until the wait ends, so further resets and reset dialogs stay
    /// blocked until Login loads.
    /// </summary>
    private System.Collections.IEnumerator DelayedReset(float time)
    {
        yield return new WaitForSeconds(time);
        isInResetMode = false;
        isLockReset = false;
        ProcessingMask.Hide();
        SceneManager.LoadScene("Login");
    }

    public static void GameQuit(bool isQuit = true)
    {
        if (isQuit)
            Application.Quit();
    }

    /// <summary>
    /// Dialog callback. A match restarts the check interval and ends the countdown; a mismatch
    /// returns false and the countdown keeps running.
    /// </summary>
    private bool CheckInputHanle(string name)
    {
        if (name == checkNum.ToString())
        {
            mCheckTime = Time.realtimeSinceStartup;
            inCheckNum = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Collects each value of serverFormat that is itself a Hashtable containing serverTestKey into
    /// one ArrayList stored under localKey; all other values are dropped. Example: {a:{build_id:3},
    /// b:5, c:{x:1}} with "map" and "build_id" gives {map:[{build_id:3}]}. The list follows
    /// Hashtable enumeration order, not insertion order.
    /// </summary>
    private Hashtable ConvertServerFormat(Hashtable serverFormat, string localKey, string serverTestKey)
    {
        ArrayList arrayHashtable = new ArrayList();

        Hashtable returnValue = new Hashtable();
        returnValue[localKey] = arrayHashtable;
        // [" ...,{"k2":1},{"k2":1} ... "]
        foreach (var one in serverFormat.Values)
        {
            var hashTable = one as Hashtable;
            if (null != hashTable)
            {
                // {key1:... "k2":XXXX , key3: ... }
                if (hashTable.ContainsKey(serverTestKey))
                {
                    arrayHashtable.Add(hashTable);
                }
            }
        }

        return returnValue;
    }

    public Hashtable ToLocalBattleResultFormat(Hashtable serverFormat)
    {
        return ConvertServerFormat(serverFormat, "logs", "battle_id");
    }

    public Hashtable ToLocalBuildFormat(Hashtable serverFormat)
    {           
        return ConvertServerFormat(serverFormat, "map", "build_id");
    }

    public Hashtable ToLocalBattleLogFormat(Hashtable serverFormat)
    {
        return ConvertServerFormat(serverFormat, "playdata", "act_type");
    }

    public Hashtable ToLocalPlayerRankFormat(Hashtable serverFormat)
    {
        return ConvertServerFormat(serverFormat, "playerRank", "achieve_point");
    }

    // 挑戰界面排行榜
    public Hashtable ToLocalChallengeRankFormat(Hashtable serverFormat)
    {
        return ConvertServerFormat(serverFormat, "players", "achieve_point");
    }

    // 回傳系統的HardID
    public static string GetHardID()
    {
        // Start stores this value as the player's DT_ID.
        return SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// Resets the static server clock and the instance, so a new EFGlobal can claim the instance in
    /// Awake. The two reset flags are left as they are.
    /// </summary>
    public static void Clear()
    {
        ServerTime = 0;
        StartTime = 0;
        _instance = null;
    }
    
}
