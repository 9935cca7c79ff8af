/*
 * Singleton MonoBehaviour that drives the client's switches between build, battle variants, friend
 * visits, replay and formation editing, and handles the server responses for them. ChangeGameMode
 * sets isLock and records fromMode and toMode. It then either finishes the switch at once or sends
 * a request. snsReceived, registered with WorseAgent in Start, routes each response by toMode,
 * calls BrareVioManager.OnChangeModeComplete and clears isLock. Update syncs local data every
 * build-mode interval, ticks training and ambient sounds, and gates the daily award. In the listed
 * battle types it runs the viewing countdown and then the battle countdown against
 * EFGlobal.ServerTimeStamp. Button-driven attacks use isBtnLock and a cloud fade whose end
 * callback starts the battle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using EZProtocol;
using ValvaTix;
using ValvaTix.Replay;

public class EFGameManager : MonoBehaviour
{
    /// <summary>
    /// Chooses which request GoToBattleMode sends. Update runs the view and battle timers only for
    /// NormalBattle, AppointBattle and ChallengeBattle. BattleRealStart skips MsgStartBattle for
    /// LocalBattle, CityBattle, PvPBattle and WarBattle.
    /// </summary>
    public enum BattleType
    {
        NormalBattle,
        AppointBattle,
        LocalBattle,
        CityBattle,
        PvPBattle,
        ChallengeBattle,
        WarBattle,
        TryBattle
    }

    public delegate void SingleEnergyCheckComplete(bool ret);

    /// <summary>
    /// Seconds of accumulated deltaTime between automatic BindAllSendData calls in build mode. It
    /// is also the interval of the bird sound.
    /// </summary>
    private const float BuildSendInterval = 15.0f;
    /// <summary>
    /// During a real battle a MsgInBattle is sent once the shared deltaTime accumulator passes this
    /// value.
    /// </summary>
    private const float BattleSendInterval = 40.0f;
    /// <summary>
    /// The queue is built with capacity one above the limit because OnOpponentSearched enqueues
    /// before it trims.
    /// </summary>
    private const int SearchQueueMax = 10;

    private float BirdTime = 0.0f;
    private bool IsSeaArea = false;
    /// <summary>
    /// Starts above the 4-unit threshold so the sea sound plays on the first build-mode frame spent
    /// in a sea area.
    /// </summary>
    private float SeaTime = 5f;
    /// <summary>
    /// Both durations are compared with differences of EFGlobal.ServerTimeStamp, so they are in
    /// that timestamp's units.
    /// </summary>
    public float BattleViewTime = 5f;
    public float BattleTime = 30f;

    public Action searchOpponentComplete;
    public Action realBattleStart;
    public Action realBattleTimeEnd;

    /// <summary>
    /// Shared accumulator: the build-mode sync timer and the in-battle message timer both add to
    /// it. BindAllSendData, UseGemCheck and ForceSync overwrite it.
    /// </summary>
    private float deltaTime = 0.0f;
    public GameMode toMode;
    public GameMode fromMode;

    /// <summary>
    /// Set by ChangeGameMode and SearchNextOpponet. It is cleared only when a mode switch
    /// completes, which makes further switches no-ops until then.
    /// </summary>
    public bool isLock = false;
    /// <summary>
    /// Guards the attack and try-battle buttons. It is released on a failed response or after the
    /// cloud fade starts the battle.
    /// </summary>
    public bool isBtnLock = false;
    /// <summary>
    /// Zero until the opponent's map has loaded. While zero, Update does not count down the viewing
    /// phase.
    /// </summary>
    private long WaitStartTime = 0;
    private long BattleStartTime = 0;
    private bool BattleViewMode = true;
    private bool isBattleRealStart = false;
    private bool isBattleRealEnd = true;
    /// <summary>
    /// False when the mail request came from GetAllMails, which continues the initial load chain.
    /// True when it came from UpdateAllMails, which only refreshes the inbox.
    /// </summary>
    private bool isUpdateMails = false;
    public BattleType battleType = 0;
    public Queue<string> searchQueue = new Queue<string>(SearchQueueMax + 1);
    public bool NeedNews = false;
    public bool NeedFastBattleLog = false;
    /// <summary>
    /// Set once loading completes outside the tutorial. Update consumes it when no news or fast
    /// battle log is pending.
    /// </summary>
    public bool NeedDailyAward = false;
    /// <summary>
    /// Battle id of the last appointed attack. SetRevengeFlag uses it to mark that replay record as
    /// revenged.
    /// </summary>
    private string AttackBattleID;
    /// <summary>
    /// Keeps NeedUpdateAwardTime from sending a second request before the first response arrives.
    /// </summary>
    private bool NeedUpdateRewardTime = false;
    public bool IsLoadDataComplete = false;

    public float m_NoOpInterval = 300.0f; // 5 分钟
    /// <summary>
    /// Measured with Time.realtimeSinceStartup, so the idle timer ignores Time.timeScale.
    /// </summary>
    private float mLastOpTime = 0;

    /// <summary>
    /// Holds either an Action or an Action&lt;bool&gt;. It is consumed once by the next EvtCmdCall
    /// response in snsReceived.
    /// </summary>
    public Delegate onGemCheckComplete;
    internal WorseInt single = (WorseInt)(-1);
    /// <summary>
    /// Requests the new opponent's role data and records the id. Example: with 10 ids held, an 11th
    /// makes the count 11, so the oldest is dropped to keep 10.
    /// </summary>
    internal void OnOpponentSearched(string id)
    {
        GetOpppnentRoleData();
        searchQueue.Enqueue(id);
        if (searchQueue.Count > SearchQueueMax)
            searchQueue.Dequeue();
    }

    //------------------------------------------------

    //Training
    public Training magicTrain;
    /// <summary>
    /// Created in Awake and ticked every build-mode frame in Update.
    /// </summary>
    public Training armyTrain;

    public bool mNeedUpdateTrainLevel = false;
    public bool mNeedUpdateFinishArmy = false;
    public bool mNeedUpdateFinishMagic = false;
    /// <summary>
    /// Run-length list of training actions: consecutive identical actions share one entry with a
    /// count.
    /// </summary>
    public List<ArmyDataEx2> mTrainDataList = new List<ArmyDataEx2>();
    public void AddToTrainData(EFObjectID objectID, ArmyDataEx2.DataType dataType, int num = 1)
    {
        // Overload for entries with no slot, which uses Guid.Empty as the slot id.
        AddToTrainData(objectID, dataType, Guid.Empty, num);
    }
    /// <summary>
    /// Only the last entry is compared. Example: adding A, A, B, A with the same type and slot
    /// gives three entries: A with count 2, B with 1 and A with 1.
    /// </summary>
    public void AddToTrainData(EFObjectID objectID, ArmyDataEx2.DataType dataType, Guid slotID, int num = 1)
    {
        bool isAppend = false;
        if (mTrainDataList.Count > 0)
        {
            ArmyDataEx2 data = mTrainDataList[mTrainDataList.Count - 1];
            if (data.mDateType == dataType && data.avatar_id == objectID && data.mSlotID == slotID)
            {
                data.num += num;
                isAppend = true;
            }
        }

        if (!isAppend)
        {
            ArmyDataEx2 savedata = new ArmyDataEx2(
                            objectID,
                            slotID,
                            dataType,
                            num);
            mTrainDataList.Add(savedata);
        }
    }

    //------------------Editor----------------------
    private int formEditMapNo;
    //----------------------------------------------

    private static EFGameManager _instance = null;

    /// <summary>
    /// Returns null, after logging, if no instance has run Awake yet.
    /// </summary>
    public static EFGameManager instance
    {
        get
        {
            if (null == _instance)
            {
                Debug.Log("SnsGameManager is singleton, please add the script to a gameobjec.");
            }

            return _instance;
        }
    }

    //tmp
    private string tmpUserName = string.Empty;

    void Awake()
    {
        // A second copy keeps the first as the instance and does not create its own training
        // objects.
        if (null != _instance)
        {
            Debug.Log("SnsGameManager is singleton, please add the script only once!");
            return;
        }

        _instance = this;

        magicTrain = new Training.Magic();
        armyTrain = new Training.Army();
    }

    // Use this for initialization
    void Start()
    {
        // All server responses for this class arrive through snsReceived from here on. OnDestroy
        // removes the listener.
        WorseAgent.AddListener(this, snsReceived);

        deltaTime = 0.0f;
        IsLoadDataComplete = false;
        if (!EFGlobal.instance.isEditMode)
        {
            // Tutorial mode is on whenever the player's tutorial step is zero or higher.
            TutRoot.sTutorialMode = XCPlayerManager.instance.Player.GetTutorial() >= 0;
            InputNickName();
            GetNewsByLang();
        }
        EFCamera.instance.playSeaMusic = PlaySeaMusicDelegate;
        mLastOpTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// When the stored nickname fails the format check, the tutorial start waits for the name
    /// dialog's done handler. Otherwise it starts at once.
    /// </summary>
    public void InputNickName()
    {
        if (CheckEmptyNameFormat(XCPlayerManager.instance.Player.GetNickName()))
        {
            InputNameUI.instance.mDoneHandler = BrareVioManager.instance.StartTutorial;
            InputNameUI.instance.Display(true, OnClickInputNameOK);
        }
        else
        {
            BrareVioManager.instance.StartTutorial();
        }
    }

    /// <summary>
    /// True means the name must be entered again. That is the case when it is longer than 10
    /// characters, for example 11, or empty.
    /// </summary>
    bool CheckEmptyNameFormat(string name)
    {
        if (name.Length > 10)
        {
            return true;
        }

        if (string.IsNullOrEmpty(name))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns true only when the trimmed name is committed. A banned word opens a confirm dialog
    /// and returns false. A character the dialog font cannot draw also returns false. An empty
    /// entry returns false.
    /// </summary>
    internal bool OnClickInputNameOK(string input)
    {
        string nickName = input.Trim();
        if (!string.IsNullOrEmpty(nickName))
        {
            tmpUserName = nickName;

            string banString = EFGlobal.instance.FindBanString(nickName);
            if (banString != string.Empty)
            {
                // The dialog's answer goes to OnCheckNickName, which commits the name only on a
                // positive reply.
                EFGlobal.instance.dialogUI.InitComplex(OnCheckNickName,string.Format( COCLocalization.L.WM_BANUSERNAME,banString) );					
                return false;
            }

            // Every character must be drawable by the dialog's dynamic font, otherwise the name is
            // rejected without a message.
            DynamicStrokeFont font = EFGlobal.instance.dialogUI.m_Message.font.dynamicFont;
            for(int i=0; i!=tmpUserName.Length; i++)
            {
                if( !font.HasCharacter(tmpUserName[i]) ) {
                    return false;
                }
            }

            OnCheckNickName(true);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Stores the name after CheckBanString, pushes an immediate sync so the server gets it, and
    /// closes the name UI.
    /// </summary>
    private void OnCheckNickName(bool ret)
    {
        if (ret)
        {
            XCPlayerManager.instance.Player.SetNickName(EFGlobal.instance.CheckBanString( tmpUserName ));
            BindAllSendData();            
            InputNameUI.instance.Hide();
        }
    }

    private void PlaySeaMusicDelegate(bool play)
    {
        IsSeaArea = play;
    }

    // Update is called once per frame
    void Update()
    {
        // Idle detection runs before the edit and reset checks, so it works in every mode.
        float systemTime = Time.realtimeSinceStartup;

        if (Input.touchCount > 0 || Input.anyKey || Input.anyKeyDown)
        {
            mLastOpTime = systemTime;
        }
        else if( (systemTime - mLastOpTime) >= m_NoOpInterval )
        {
            // mLastOpTime is not advanced here, so the reset request repeats each frame until
            // input arrives.
            EFGlobal.instance.MessageNeedReset(65535, 65535.ToString());
        }

        if ( EFGlobal.instance.isEditMode || EFGlobal.isInResetMode ) 
            return;

        switch (BrareVioManager.instance.currentMode)
        {
            case GameMode.MODE_Build:

                // Time.deltaTime is read once so that the sync, bird and sea timers all advance by
                // the same amount.
                float delta = Time.deltaTime;

                deltaTime += delta;

                // Example: at 60 fps the accumulator passes 15 s after about 900 frames, then
                // BindAllSendData also zeroes it.
                if (deltaTime > BuildSendInterval)
                {
                    BindAllSendData();

                    deltaTime = 0.0f;
                }

                magicTrain.UpdateTrain();
                armyTrain.UpdateTrain();

                BirdTime += delta;
                if (BirdTime > BuildSendInterval)
                {
                    XCMusicManager.instance.PlayBirdSE();
                    BirdTime = 0.0f;
                }

                SeaTime += delta;
                // SeaTime keeps growing outside sea areas, so entering one plays the sound on the
                // first frame.
                if (IsSeaArea && SeaTime > 4.0f)
                {
                    SeaTime = 0.0f;
                    XCMusicManager.instance.PlaySeaSE();
                }

                // The award waits until the load chain has finished and both the news and the fast
                // battle log are no longer flagged as needed. The welfares request goes out before
                // the optional daily login request.
                if (IsLoadDataComplete && NeedDailyAward && !NeedFastBattleLog && !NeedNews)
                {
                    GetPreWelfares();
                    if (GameSettingAssets.Instance.HasToggle(GameSettingAssets.ToggleConfig.TType.DailyGift))
                        WorseAgent.PushMessage(new EvtDailyLoginReward());

                    NeedDailyAward = false;
                }

                break;
            case GameMode.MODE_Battle:
                // Other battle types run no timers or in-battle messages here.
                if (battleType == BattleType.NormalBattle ||
                    battleType == BattleType.AppointBattle ||
                    battleType == BattleType.ChallengeBattle)
                {
                    if (BattleViewMode)
                    {
                        // Example: with BattleViewTime 5 and WaitStartTime 100, the battle phase
                        // begins at server time 106, because 6 is greater than 5.
                        if (WaitStartTime > 0 && (EFGlobal.ServerTimeStamp - WaitStartTime) > BattleViewTime)
                        {
                            BattleViewMode = false;

							if(realBattleStart != null)
							{
								realBattleStart();
							}

                            // The battle countdown starts at the moment the viewing phase expired,
                            // not when troops were first placed.
                            BattleStartTime = EFGlobal.ServerTimeStamp;
                        }
                    }
                    else
                    {
						if(realBattleTimeEnd != null)
						{
							// Once the time is over, realBattleTimeEnd is invoked on every frame
							// while it stays assigned.
							if ((EFGlobal.ServerTimeStamp - BattleStartTime) > BattleTime && BattleStartTime > 0)
								realBattleTimeEnd();
						}
                    }

                    if (isBattleRealStart && !isBattleRealEnd)
                    {
                        // The in-battle message only runs between BattleRealStart and EndBattle.
                        if ((deltaTime += Time.deltaTime) > BattleSendInterval)
                        {
                            new MsgInBattle();
                            deltaTime = 0.0f;
                        }
                    }
                }

                break;
            default:

                break;
        }

    }

    /// <summary>
    /// True when the current phase's deadline has passed. The battle timer is used once a real
    /// battle started, otherwise the viewing timer. Example: WaitStartTime 100, now 107 and
    /// BattleViewTime 5 give timeLeft -2, so it returns true.
    /// </summary>
    public bool CheckUnPauseBattleNeedReset()
    {
        float timeLeft = BattleViewTime - (EFGlobal.ServerTimeStamp - WaitStartTime);
        float timeRight = BattleTime - (EFGlobal.ServerTimeStamp - BattleStartTime);
        if (isBattleRealStart)
        {
            if (timeRight < 0)
            {
                return true;
            }
        }
        else
        {
            if (timeLeft < 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Clamped to the range 0 to BattleViewTime. Before the map loads WaitStartTime is 0, so the
    /// elapsed time is huge and the result is 0.
    /// </summary>
    public float GetWaitCountDownTime()
    {
        float leftTime = BattleViewTime - (EFGlobal.ServerTimeStamp - WaitStartTime);

        if (leftTime < 0)
            leftTime = 0;

        if (leftTime > BattleViewTime)
            leftTime = BattleViewTime;
        return leftTime;
    }

    /// <summary>
    /// Clamped to the range 0 to BattleTime, with the same elapsed-time rule using BattleStartTime.
    /// </summary>
    public float GetBattleCountDownTime()
    {
        float leftTime = BattleTime - (EFGlobal.ServerTimeStamp - BattleStartTime);

        if (leftTime < 0)
            leftTime = 0;

        if (leftTime > BattleTime)
            leftTime = BattleTime;

        return leftTime;
    }

    /// <summary>
    /// Called by WorseAgent for each response. EvtCmdCall is handled in every mode, and the
    /// remaining events are only handled in the toMode branch that expects them. It returns true in
    /// all cases.
    /// </summary>
    public bool snsReceived(WWWObject evt)
    {
        EvtGetAllBuildData ebgd = null;
        EvtGetRoleVar egrv = null;
        EvtAttackAppointPlayer eaap = null;
        EvtGetAllMail egam = null;
        EvtGetAllItems egai = null;
        EvtCmdCall e2s = null;
        EvtRedCheck ers = null;
        EvtBattleChallenge bcc = null;

        if (evt is EvtCmdCall)
        {
            e2s = evt as EvtCmdCall;
            var result = e2s.getData();

            if (onGemCheckComplete != null)
            {
                // The field is cleared before the callback runs, so the callback can register a
                // new one. A plain Action runs only when the sync succeeded, while an Action<bool>
                // always receives the result.
                var tmp = onGemCheckComplete;
                onGemCheckComplete = null;

                if (tmp is Action)
                {
                    if (result)
                        ((Action)tmp)();
                }
                else if (tmp is Action<bool>)
                {
                    ((Action<bool>)tmp)(result);
                }
            }
        }

        if (toMode == GameMode.MODE_Battle || toMode == GameMode.MODE_CITY_Battle || 
            toMode == GameMode.MODE_PVP || toMode == GameMode.MODE_WAR)
        {
            if (evt is EvtGetRoleVar)
            {
                // PvP and war maps come from local single-play data and are loaded before the role
                // data is applied.
                if (toMode == GameMode.MODE_PVP || toMode == GameMode.MODE_WAR)
                {
                    XCDataManager.instance.LoadSingleMap(-1,-1, SinglePlayData.Instance.PvpMap);
                }

                egrv = evt as EvtGetRoleVar;
                egrv.getData();

                if (toMode == GameMode.MODE_PVP || toMode == GameMode.MODE_WAR)
                {
                    // PvP and war complete right after the role data arrives, without requesting
                    // the opponent's build data.
                    BrareVioManager.instance.OnChangeModeComplete(toMode);
                    (EFCamera.instance.activeSceneManager as XCPVPSceneManager).InitHeroBattle();
                }
                else if (toMode == GameMode.MODE_Battle)
                {
                    // Normal and city battles need a second request for the opponent's layout,
                    // answered by the EvtGetAllBuildData branch below.
                    GetOpponentMatchMapData();
                }
                else if (toMode == GameMode.MODE_CITY_Battle)
                {
                    GetOpponentCWMapData();
                }
            }
            else if (evt is EvtGetAllBuildData)
            {
                ebgd = evt as EvtGetAllBuildData;

                // Recording starts before the opponent's map is loaded.
                XCBattleSceneManager.StartRecord();

                XCPlayerManager.instance.Opponent.BuildData = EFGlobal.instance.ToLocalBuildFormat(ebgd.getData());
                XCDataManager.instance.LoadFromString(XCPlayerManager.instance.Opponent.BuildData);

                BrareVioManager.instance.OnChangeModeComplete(toMode);

                if (searchOpponentComplete != null)
                    searchOpponentComplete();

                // Setting WaitStartTime here starts the viewing countdown in Update.
                WaitStartTime = EFGlobal.ServerTimeStamp;

                isLock = false;
            }
        }
        else if (toMode == GameMode.MODE_Friend)
        {
            // Friend visits also take two steps: role data, then a FriendMap request carrying the
            // friend's troops, whose response loads the map and finishes the switch.
            if (evt is EvtGetRoleVar)
            {
                egrv = evt as EvtGetRoleVar;
                egrv.getData();

                WorseAgent.PushMessage(new EvtGetAllBuildData.FriendMap(egrv.GetFriendTroops()));
            }
            else if (evt is EvtGetAllBuildData.FriendMap)
            {
                var emap = (EvtGetAllBuildData.FriendMap)evt;

                XCPlayerManager.instance.Opponent.BuildData = EFGlobal.instance.ToLocalBuildFormat(emap.getData());
                XCDataManager.instance.LoadFromString(XCPlayerManager.instance.Opponent.BuildData);
                emap.AddFriendTroops();

                BrareVioManager.instance.OnChangeModeComplete(GameMode.MODE_Friend);
                isLock = false;
            }
        }
        else if (toMode == GameMode.Resolution)
        {
            // Resolution is the target ChangeGameMode uses for returning to build mode. The
            // initial load chain runs mails, then items, then the next award time, and the last
            // step sets IsLoadDataComplete.
            if (evt is EvtGetAllMail)
            {
                egam = evt as EvtGetAllMail;
                egam.getData();

                if (!isUpdateMails)
                {
                    GetAllItems();
                    new EvtEmpireTaskRequest();
                }
                else
                {
                    EmpireAndRankUI.instance.InboxRefreshed();
                }
            }
            else if (evt is EvtGetAllItems)
            {
                egai = evt as EvtGetAllItems;
                egai.getData();

                GetNextAwardTime();
            }
            else if (evt is EvtGetNextAwardTime)
            {
                EvtGetNextAwardTime egnat = evt as EvtGetNextAwardTime;
                egnat.getData();
                // Allows NeedUpdateAwardTime to request again.
                NeedUpdateRewardTime = false;

                EFGlobal.instance.InitFeedBack();

                IsLoadDataComplete = true;

                if (!TutRoot.sTutorialMode)
                {
                    // Outside the tutorial, Update later shows the daily login reward.
                    NeedDailyAward = true;
                }
                
                
            }
            else if (evt is EvtAttackAppointPlayer)
            {
                eaap = evt as EvtAttackAppointPlayer;
                // On success the opponent and a fresh battle record are set, and the revenge flow
                // starts.
                if (eaap.getData())
                {
                    XCPlayerManager.instance.Opponent.GUID = eaap.opponet_id;
                    BattleData battleData = XCPlayerManager.instance.battleData;

                    battleData.BattleID = eaap.battle_id;
                    battleData.AttackPoints = eaap.attackPoints;
                    battleData.BeAttackPoints = eaap.beAttackPoints;
                    battleData.LootGold = 0;
                    battleData.LootOil = 0;
                    battleData.BattleTime = 0;
                    battleData.EmpireMeleeAdd = -1;
                    battleData.IsNPC = false;

                    OnRevengeClick();
                }
                else
                {
                    isBtnLock = false;

                    // Target statuses other than these three release the button with no tip.
                    if (eaap.target_status == "online")
                    {
                        EFGlobal.instance.popupTips.PushTip(COCLocalization.L.GetString("SCM_NOATTACKFORONLINE"));
                    }
                    else if (eaap.target_status == "onattack")
                    {
                        EFGlobal.instance.popupTips.PushTip(COCLocalization.L.GetString("SCM_NOATTACKFORUNDERATTACK"));
                    }
                    else if (eaap.target_status == "onshield")
                    {
                        EFGlobal.instance.popupTips.PushTip(string.Format(COCLocalization.L.GetString("SCM_NOATTACKFORSHIELD"), EFUtility.ConvertToString(eaap.time)));
                    }
                }
            }
            else if (evt is EvtGetGem)
            {
                EvtGetGem eg = evt as EvtGetGem;
                eg.getData();
            }
            else if (evt is EvtRedCheck)
            {
                ers = evt as EvtRedCheck;
                // Only a zero result updates the event score.
                if (ers.getData() == 0)
                {
                    EmpireTaskExtraData.Instance.EventScore = (int)ers.retRed;
                }
            }
            else if (evt is EvtGetGift)
            {
                int ret = ((EvtGetGift)evt).getData();

                OptionUI.instance.mGiftCodeUI.CheckReturn(ret);
            }
            else if (evt is EvtGetWelfares)
            {
                ((EvtGetWelfares)evt).getData();
            }
            else if (evt is EvtDailyLoginReward)
            {
                ShowDailyCards(((EvtDailyLoginReward)evt).RecvReward);
            }
            else if (evt is EvtDailyReceiveReward)
            {
                OnDailyReceived(((EvtDailyReceiveReward)evt).RecvReward);
            }
            else if (evt is EvtGetWelfareReward)
            {
                ((EvtGetWelfareReward)evt).getData();

                // Welfare reward and join responses also close the processing mask opened for the
                // request.
                ProcessingMask.Hide();
            }
            else if (evt is EvtJoinWelfare)
            {
                ((EvtJoinWelfare)evt).getData();

                ProcessingMask.Hide();
            }
            else if (evt is EvtSetHead)
            {
                ((EvtSetHead)evt).getData();
            }
            else if (evt is EvtUnlockHead)
            {
                ((EvtUnlockHead)evt).getData();
            }
            else if (evt is EvtGetLeagueLeadboard)
            {
                ((EvtGetLeagueLeadboard)evt).getData();
            }
            else if (evt is EvtTryBattle)
            {
                // The mask and the button lock are released whether or not the try battle was
                // accepted.
                ProcessingMask.Hide();
                isBtnLock = false;

                EvtTryBattle etb = evt as EvtTryBattle;
                if ( etb.getData() )
                {
                    XCPlayerManager.instance.Opponent.GUID = etb.opponet_id;
                    BattleData battleData = XCPlayerManager.instance.battleData;

                    battleData.BattleID = etb.battle_id;
                    // The same four-zero array instance is assigned to both point fields.
                    int[] emptyPoints = new int[] { 0, 0, 0, 0 };
                    battleData.AttackPoints = emptyPoints;
                    battleData.BeAttackPoints = emptyPoints;
                    battleData.LootGold = 0;
                    battleData.LootOil = 0;
                    battleData.BattleTime = 0;
                    battleData.EmpireMeleeAdd = -1;
                    battleData.IsNPC = false;

                    OnTryFriendBattleClick();
                }

            }
            else if (evt is EvtBattleChallenge)
            {
                ProcessingMask.Hide();
                bcc = evt as EvtBattleChallenge;
                if (bcc.getData())
                {
                    // Closes the rank UI without an error if it has no OnCloseClick handler.
                    EmpireAndRankUI.instance.SendMessage("OnCloseClick", SendMessageOptions.DontRequireReceiver);

                    XCPlayerManager.instance.Opponent.GUID = bcc.opponet_id;
                    BattleData battleData = XCPlayerManager.instance.battleData;

                    battleData.BattleID = bcc.battle_id;
                    battleData.AttackPoints = bcc.attackPoints;
                    battleData.BeAttackPoints = bcc.beAttackPoints;
                    battleData.LootGold = 0;
                    battleData.LootOil = 0;
                    battleData.BattleTime = 0;
                    battleData.EmpireMeleeAdd = -1;
                    battleData.IsNPC = false;
                    XCPlayerManager.instance.isSingleChallenge = bcc.isSingle;
                    OnChallengeClick();
                }
                else
                {
                    // Codes -1 to -11 each map to their own tip, and any other failure code shows
                    // nothing.
                    if (bcc.retCode == -1)
                    {
                        EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IBT_ChallengeTips1);
                    }
                    else if (bcc.retCode == -2)
                    {
                        EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IBT_ChallengeTips2);
                    }
                    else if (bcc.retCode == -3)
                    {
                        EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IBT_ChallengeTips3);
                    }
                    else if (bcc.retCode == -4)
                    {
                        EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IBT_ChallengeTips4);
                    }
                    else if (bcc.retCode == -5)
                    {
                        EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IBT_ChallengeTips5);
                    }
                    else if (bcc.retCode == -6)
                    {
                        EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IBT_ChallengeTips6);
                    }
                    else if (bcc.retCode == -7)
                    {
                        EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IBT_ChallengeTips7);
                    }
                    else if (bcc.retCode == -8)
                    {
                        EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IBT_ChallengeTips8);
                    }
                    else if (bcc.retCode == -9)
                    {
                        EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IBT_ChallengeTips9);
                    }
                    else if (bcc.retCode == -10)
                    {
                        EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IBT_ChallengeTips10);
                    }
                    else if (bcc.retCode == -11)
                    {
                        EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IBT_ChallengeTips11);
                    }
                }
            }
        }
        else if (toMode == GameMode.MODE_FORMEDIT)
        {
            // Formation editing loads the layout into the player's edit data, then requests hero
            // positions. That response builds the edit data and unlocks.
            if (evt is EvtGetAllBuildData)
            {
                ebgd = evt as EvtGetAllBuildData;

                XCPlayerManager.instance.Player.BuildEditData =
                                                    EFGlobal.instance.ToLocalBuildFormat(ebgd.getData());

                GetEditHeroPos();
            }
            else if (evt is EvtGetHeroPos)
            {
                ((EvtGetHeroPos)evt).getData();
                XCDataManager.instance.InitEditBuildData();
                isLock = false;
            }
        }

        return true;
    }

    private void GetEditHeroPos()
    {
        EvtGetHeroPos eghp = new EvtGetHeroPos();
        eghp.setData();
        WorseAgent.PushMessage(eghp);
    }

    /// <summary>
    /// Nothing is shown when the server returned an error or the next reward is still some time
    /// away. Only cards whose initData returns true get an accept handler.
    /// </summary>
    private void ShowDailyCards(EvtDailyLoginReward.Rewards reward)
    {
        if (reward.code != 0 || reward.interval > 0)
            return;
        UIGrid grid = CocUIUtility.CreateUI<UIGrid>("DailyGiftUI");
        foreach (DailyConfig cfg in DailyAssets.Instance.dailyCfgs)
        {
            DailyCardUI card = CocUIUtility.CreateInstance(PrefabAssets.Instance.prefabDailyCard, grid.transform);
            card.name = "Day" + cfg.day;
            card.setDailyConfig(cfg);
            if (card.initData(reward, reward.day, reward.day))
                card.evtOnAcceptClick = OnDailyAccept;
        }
        grid.repositionNow = true;
    }

    /// <summary>
    /// The handler is removed first so a second click cannot send another receive request.
    /// </summary>
    private void OnDailyAccept(DailyCardUI card)
    {
        card.evtOnAcceptClick = null;
        WorseAgent.PushMessage(new EvtDailyReceiveReward());
    }

    /// <summary>
    /// The gift popup is destroyed before the result is checked, so it closes on failure too. The
    /// reward's oil is credited as food.
    /// </summary>
    private void OnDailyReceived(EvtDailyReceiveReward.Rewards reward)
    {
        Destroy(TutWidgetReference.sInstance.m_RootPop.Find("DailyGiftUI").gameObject);
        if (reward.code != 0)
        {
            PopupTips.Push(COCLocalization.L.DAILY_GetRewardFail, Color.red);
            return;
        }
        MePlayerData player = XCPlayerManager.instance.Player;
        player.InitGold(player.GetGold() + reward.gold);
        player.InitFood(player.GetFood() + reward.oil);
        player.InitGem(player.GetCheckGem() + reward.gem);
        foreach (Item item in reward.items)
            XCItemDataManager.Instance.setRecvItem(item);
        if (reward.items.Count > 0)
            EFGlobal.instance.popupItems.pushItems(reward.items, COCLocalization.L.DAILY_MailGet);
        if (reward.gold > 0)
            PopupTips.Push(string.Format(COCLocalization.L.DAILY_GetGold, reward.gold), Color.green);
        if (reward.oil > 0)
            PopupTips.Push(string.Format(COCLocalization.L.DAILY_GetFood, reward.oil), Color.green);
        if (reward.gem > 0)
            PopupTips.Push(string.Format(COCLocalization.L.DAILY_GetGem, reward.gem), Color.green);
    }

    private void GetPreWelfares()
    {
        EvtGetWelfares egws = new EvtGetWelfares();
        egws.setData(true);
        WorseAgent.PushMessage(egws);
    }

    /// <summary>
    /// An active shield is cleared before the revenge attack. BuildToBattle runs only after the
    /// fade-in animation ends.
    /// </summary>
    private void OnRevengeClick()
    {
        if (XCPlayerManager.instance.Player.GetShieldTime() != 0)
        {
            EFGlobal.instance.ClearPlayerShield();
        }

        SetRevengeFlag();
        CloudFadeUI.instance.FadeIn();
        CloudFadeUI.instance.animEndDelegate = RevenageCloudFadeInEnd;
    }

    /// <summary>
    /// The challenge path keeps no button lock, because StartChallengeBattle relies on the
    /// processing mask.
    /// </summary>
    private void OnChallengeClick()
    {
        CloudFadeUI.instance.FadeIn();
        CloudFadeUI.instance.animEndDelegate = ChallengCloudFadeInEnd;
    }

    public void OnTryFriendBattleClick()
    {
        CloudFadeUI.instance.FadeIn();
        CloudFadeUI.instance.animEndDelegate = TryFriendBattleCloudFadeInEnd;
    }

    /// <summary>
    /// The button lock is released only after the switch to battle has been started.
    /// </summary>
    void TryFriendBattleCloudFadeInEnd()
    {
        BrareVioManager.instance.BuildToBattle();
        isBtnLock = false;
    }

    void ChallengCloudFadeInEnd()
    {
        BrareVioManager.instance.BuildToBattle();
    }

    /// <summary>
    /// Shows the processing mask and stores the target city before the begin-attack request is
    /// sent.
    /// </summary>
    public void GoCityBattle(CWCityData city, int[] pathList)
    {
        ProcessingMask.Show();

        XCPlayerManager.instance.CityBattleCityData = city;

        new EvtCityWarBeginAttack(city, pathList);
    }

    /// <summary>
    /// Map, PvP and war battles set battleType before the fade, so GoToBattleMode later picks the
    /// matching request.
    /// </summary>
    public void OnMapBattleClick()
    {
        battleType = BattleType.CityBattle;
        CloudFadeUI.instance.FadeIn();
        CloudFadeUI.instance.animEndDelegate = MapBattleCloudFadeInEnd;
    }

    void MapBattleCloudFadeInEnd()
    {
        BattleChooseUI.instance.SendMessage("Close", true);
        BrareVioManager.instance.BuildToCityBattle();
    }

    public void OnPvPBattleClick()
    {
        battleType = BattleType.PvPBattle;
        CloudFadeUI.instance.FadeIn();
        CloudFadeUI.instance.animEndDelegate = PvPBattleCloudFadeInEnd;
    }

    void PvPBattleCloudFadeInEnd()
    {
        BattleChooseUI.instance.SendMessage("Close", true);
        BrareVioManager.instance.BuildToPVPBattle();
    }

    public void OnWarBattleClick()
    {
        battleType = BattleType.WarBattle;
        CloudFadeUI.instance.FadeIn();
        CloudFadeUI.instance.animEndDelegate = WarBattleCloudFadeInEnd;
    }

    void WarBattleCloudFadeInEnd()
    {
        BattleChooseUI.instance.SendMessage("Close", true);
        BrareVioManager.instance.BuildToWarBattle();
    }

    /// <summary>
    /// Does nothing without a stored battle id, and saves the replay results only when the type
    /// actually changes.
    /// </summary>
    void SetRevengeFlag()
    {
        if (AttackBattleID == null)
        {
            return;
        }
        Record record = Manager.GetRecord(AttackBattleID);
        if (record.Type != ValvaTix.Replay.BattleType.Revenged)
        {
            record.Type = ValvaTix.Replay.BattleType.Revenged;
            Manager.SaveResults();
        }
    }

    void RevenageCloudFadeInEnd()
    {
        BrareVioManager.instance.BuildToBattle();
        isBtnLock = false;
    }

    //------------------------------MapEditor--------------------------------------

    public void OnFormEditClick(int no)
    {
        formEditMapNo = no;
        CloudFadeUI.instance.FadeIn();
        CloudFadeUI.instance.animEndDelegate = FormEditCloudFadeInEnd;
    }

    /// <summary>
    /// When UseGemCheck pushed a sync, the switch waits for its EvtCmdCall response. Otherwise it
    /// proceeds at once.
    /// </summary>
    void FormEditCloudFadeInEnd()
    {
        var gMgr = EFGameManager.instance;
        if (gMgr.UseGemCheck())
        {
            gMgr.onGemCheckComplete = new Action<bool>(FormEditCmdsCallEnd);
        }
        else
        {
            FormEditCmdsCallEnd(false);
        }
    }

    /// <summary>
    /// The bool result is ignored, so the editor opens whether the sync succeeded or not.
    /// </summary>
    void FormEditCmdsCallEnd(bool b)
    {
        BrareVioManager.instance.BuildToFormEdit(formEditMapNo);
    }

    //------------------------------------------------------------

    void GoToBattleMode()
    {
        // Resets the phase flags and sets WaitStartTime to zero. This keeps Update from counting
        // down until the opponent's map arrives.
        isBattleRealStart = false;
        isBattleRealEnd = false;
        BattleViewMode = true;
        WaitStartTime = 0;

        switch (battleType)
        {
            case BattleType.NormalBattle:
                new EvtSearchOpponent();
                break;
            case BattleType.AppointBattle:
                GetOpppnentRoleData();
                break;
            case BattleType.TryBattle:
                GetOpppnentRoleData();
                break;
            // A local level needs no server data, so the switch completes and unlocks right away.
            case BattleType.LocalBattle:
                {
                    XCDataManager.instance.SetupLocalLevel();
                    BrareVioManager.instance.OnChangeModeComplete(toMode);
                    isLock = false;
                }
                break;
            case BattleType.CityBattle:
                GetOpppnentRoleData(true);
                break;
            case BattleType.PvPBattle:
            // PvP and war unlock immediately, while completion still waits for the role data
            // response.
            case BattleType.WarBattle:
                {
                    GetOpppnentRoleData();
                    isLock = false;
                }
                break;
            case BattleType.ChallengeBattle:
                GetOpppnentRoleData();
                break;
            default:
                break;
        }
    }

    void GoToFriendMode()
    {
        EFCamera.instance.SetGameMode(GameMode.MODE_Friend);
        VisitFriend();
    }

    /// <summary>
    /// Ignored while a switch is in progress. It ends the current match with code 2 and returns to
    /// the viewing phase, and the lock stays set for the response handlers to clear.
    /// </summary>
    public void SearchNextOpponet()
    {
        if (isLock)
            return;

        isLock = true;
        new MsgEndBattle(2);
        isBattleRealStart = false;
        BattleViewMode = true;
    }

    /// <summary>
    /// Local battles only sync, and only after a real start. The try battle also restores hero HP.
    /// The end code is 0 if a real battle started and 1 otherwise. In reset mode a server battle
    /// returns before isBattleRealEnd is set.
    /// </summary>
    public void EndBattle()
    {
        if (battleType == BattleType.LocalBattle)
        {
            if (isBattleRealStart)
                BindAllSendData();
        }
        else if (battleType == BattleType.TryBattle)
        {
            var sk = EFCamera.instance.activeSceneManager as XCBattleSceneManager;
            sk.RecoverHeroHP();
            new MsgEndBattle(isBattleRealStart ? 0 : 1);
            XCBattleSceneManager.EndRecord();
        }
        else
        {
            if (EFGlobal.isInResetMode)
                return;

            new MsgEndBattle(isBattleRealStart ? 0 : 1);
            XCBattleSceneManager.EndRecord();
        }

        isBattleRealEnd = true;
    }

    /// <summary>
    /// Sends the end-battle message only after a real start, then always reports the star count and
    /// stops recording.
    /// </summary>
    public void EndChallengeBattle(int star)
    {
        if (isBattleRealStart)
        {
            new MsgEndBattle(0);
        }

        var ecbc = new EvtBattleEndChallenge();
        ecbc.setData(star);
        WorseAgent.PushMessage(ecbc);

        XCBattleSceneManager.EndRecord();

        isBattleRealEnd = true;
    }

    /// <summary>
    /// Ignored while locked. Returning to build mode completes immediately. The other targets send
    /// a request whose response completes the switch and clears isLock.
    /// </summary>
    public void ChangeGameMode(GameMode mode)
    {
        if (isLock)
            return;

        isLock = true;
        fromMode = toMode;
        toMode = mode;
        Debug.Log("toMode" + toMode);

        if (toMode == GameMode.Resolution && fromMode == GameMode.MODE_Battle)
        {
            // Only a return from a normal battle forgets the recently searched opponents.
            searchQueue.Clear();
            EFCamera.instance.SetGameMode(GameMode.MODE_Build);
            GoToBuildMode();
        }
        else if (toMode == GameMode.Resolution && fromMode == GameMode.MODE_CITY_Battle)
        {
            EFCamera.instance.SetGameMode(GameMode.MODE_Build);
            GoToBuildMode();
        }
        else if (toMode == GameMode.Resolution && fromMode == GameMode.MODE_PVP)
        {
            EFCamera.instance.SetGameMode(GameMode.MODE_Build);
            GoToBuildMode();
        }
        else if (toMode == GameMode.Resolution && fromMode == GameMode.MODE_WAR)
        {
            EFCamera.instance.SetGameMode(GameMode.MODE_Build);
            GoToBuildMode();
        }
        else if (toMode == GameMode.Resolution && fromMode == GameMode.MODE_Friend)
        {
            EFCamera.instance.SetGameMode(GameMode.MODE_Build);
            GoToBuildMode();
        }
        else if (toMode == GameMode.Resolution && fromMode == GameMode.MODE_Replay)
        {
            EFCamera.instance.SetGameMode(GameMode.MODE_Build);
            GoToBuildMode();
        }
        else if (toMode == GameMode.Resolution && fromMode == GameMode.MODE_FORMEDIT)
        {
            EFCamera.instance.SetGameMode(GameMode.MODE_Build);
            GoToBuildMode();
        }
        else if (toMode == GameMode.MODE_Friend)
        {
            // Local changes are synced before leaving build mode.
            BindAllSendData();
            GoToFriendMode();
        }
        else if (toMode == GameMode.MODE_Battle)
        {
            BindAllSendData();
            EFCamera.instance.SetGameMode(GameMode.MODE_Battle);
            GoToBattleMode();
        }
        else if (toMode == GameMode.MODE_Replay)
        {
            string battleid = XCPlayerManager.instance.battleData.BattleID;
            // The replay loads asynchronously, and OnGetReplay finishes or cancels the switch.
            MsgGetFullLog.GetFullLog(battleid, OnGetReplay);
        }
        else if (toMode == GameMode.MODE_CITY_Battle)
        {
            BindAllSendData();
            EFCamera.instance.SetGameMode(GameMode.MODE_CITY_Battle);
            GoToBattleMode();
        }
        else if (toMode == GameMode.MODE_PVP)
        {
            BindAllSendData();
            EFCamera.instance.SetGameMode(GameMode.MODE_PVP);
            GoToBattleMode();
        }
        else if (toMode == GameMode.MODE_WAR)
        {
            BindAllSendData();
            EFCamera.instance.SetGameMode(GameMode.MODE_WAR);
            GoToBattleMode();
        }
        else if (toMode == GameMode.MODE_FORMEDIT)
        {
            EFCamera.instance.SetGameMode(GameMode.MODE_FORMEDIT);
            GetFormMapData();
        }

    }

    void OnErrorGameStatus(bool ret)
    {

    }


    void GoToBuildMode()
    {
        BrareVioManager.instance.OnChangeModeComplete(GameMode.MODE_Build);
        isLock = false;
    }

    /// <summary>
    /// Runs once per battle, ignoring repeats and reset mode. If the viewing phase is still active
    /// the battle timer starts now. Otherwise it keeps the start time Update recorded.
    /// </summary>
    public void BattleRealStart()
    {
        if (isBattleRealStart || EFGlobal.isInResetMode)
            return;

        isBattleRealStart = true;

        if (BattleViewMode)
        {
            BattleStartTime = EFGlobal.ServerTimeStamp;
        }

        BattleViewMode = false;

        if (realBattleStart != null)
        {
            realBattleStart();
        }


        switch (battleType)
        {
            case BattleType.LocalBattle:
            case BattleType.CityBattle:
            case BattleType.PvPBattle:
            case BattleType.WarBattle:
                break;
            default:
                XCPlayerManager.instance.Player.InitBattleAcheivePoint();
                XCPlayerManager.instance.Opponent.InitBattleAcheivePoint();

                new MsgStartBattle();
                break;
        }
    }

    void GetFormMapData()
    {
        EvtGetAllBuildData ebgd = new EvtGetAllBuildData();
        ebgd.setData(true, BrareVioManager.instance.FormMapNo);
        WorseAgent.PushMessage(ebgd);
    }

    public void GetGemData()
    {
        EvtGetGem eGem = new EvtGetGem();
        eGem.setData();
        WorseAgent.PushMessage(eGem);
    }

    void GetOpponentMatchMapData()
    {
        EvtGetAllBuildData ebgd = new EvtGetAllBuildData();
        ebgd.setData(false, EvtGetAllBuildData.LayoutType.Match);
        WorseAgent.PushMessage(ebgd);
    }

    void GetOpponentCWMapData()
    {
        EvtGetAllBuildData ebgd = new EvtGetAllBuildData();
        ebgd.setData(false, EvtGetAllBuildData.LayoutType.CityWar);
        WorseAgent.PushMessage(ebgd);
    }

    /// <summary>
    /// mode 2 marks the request as a friend visit, and any other value marks it as an opponent
    /// lookup.
    /// </summary>
    void GetOpppnentRoleData(bool isCityWar = false, int mode = 1)
    {
        new EvtGetRoleVar(mode == 2, isCityWar);
    }

    void VisitFriend()
    {
        GetOpppnentRoleData(false, 2);
    }

    public void GetAllMails()
    {
        EvtGetAllMail egam = new EvtGetAllMail();
        egam.setData(false);
        WorseAgent.PushMessage(egam);

        isUpdateMails = false;
    }

    public void UpdateAllMails(bool isLevelUp = false)
    {
        EvtGetAllMail egam = new EvtGetAllMail();
        egam.setData(isLevelUp);
        WorseAgent.PushMessage(egam);


        isUpdateMails = true;
    }

    public void GetAllItems()
    {
        EvtGetAllItems egai = new EvtGetAllItems();
        egai.setData();
        WorseAgent.PushMessage(egai);
    }

    /// <summary>
    /// NeedNews is set only outside the tutorial, while the announcement display and the fast
    /// battle log request happen either way.
    /// </summary>
    public void GetNewsByLang()
    {
        if (XCPlayerManager.instance.announcemnets.Count > 0 && XCPlayerManager.instance.CheckNewsCount() > 0)
        {
            if (!TutRoot.sTutorialMode)
            {
                NeedNews = true;
            }

            AnnounceLog.instance.Display();
        }

        new MsgGetFastLog();
    }

    public void GetNextAwardTime()
    {
        EvtGetNextAwardTime egnat = new EvtGetNextAwardTime();
        egnat.setData();
        WorseAgent.PushMessage(egnat);
    }

    public void NeedUpdateAwardTime()
    {
        if (!NeedUpdateRewardTime)
        {
            NeedUpdateRewardTime = true;
            GetNextAwardTime();
        }
    }

    /// <summary>
    /// Ignored while a button action is pending. The battle id is kept for the revenge flag.
    /// </summary>
    public void AttackPlayerWithID(string uid, string battleID)
    {
        if (isBtnLock)
        {
            return;
        }
        isBtnLock = true;
        battleType = BattleType.AppointBattle;
        EvtAttackAppointPlayer eaap = new EvtAttackAppointPlayer();
        eaap.setData(uid, battleID);
        WorseAgent.PushMessage(eaap);
        AttackBattleID = battleID;
    }

    /// <summary>
    /// The callback goes with the request, and the response is handled in snsReceived's
    /// EvtTryBattle branch.
    /// </summary>
    public void TryBattleAttackPlayerWithID(string uid,Action<int,int> callback)
    {
        if (isBtnLock)
        {
            return;
        }
        isBtnLock = true;
        battleType = BattleType.TryBattle;
        EvtTryBattle etb = new EvtTryBattle();
        etb.setData(uid, callback);
        WorseAgent.PushMessage(etb);
    }

    /// <summary>
    /// The processing mask, not isBtnLock, blocks repeated challenges until the response hides it.
    /// </summary>
    public void StartChallengeBattle(string uid, bool single)
    {
        ProcessingMask.Show();
        battleType = BattleType.ChallengeBattle;
        EvtBattleChallenge ecb = new EvtBattleChallenge();
        ecb.setData(uid, single);
        WorseAgent.PushMessage(ecb);
    }

    public void ServerCheckRed(int num)
    {
        EvtRedCheck ers = new EvtRedCheck();
        ers.setData(num);
        WorseAgent.PushMessage(ers);
    }

    public void TrainSpeedUp(EvtSpeedup.SpeedUpType type)
    {
        EvtSpeedup es = new EvtSpeedup(type);
        WorseAgent.PushMessage(es);
    }

    /// <summary>
    /// The request is pushed only when setData reports there is something to send.
    /// </summary>
    public void SaveMapDataImmediate()
    {
        if (EFGlobal.isInResetMode)
            return;

        if (EFGlobal.instance.isEditMode)
            return;

        EvtSetAndDeleteBuildDatas egbd = new EvtSetAndDeleteBuildDatas();
        if (egbd.setData())
        {
            WorseAgent.PushMessage(egbd);
        }
    }

    /// <summary>
    /// Raises the shared accumulator to 40. This passes the build threshold on the next build
    /// frame, and in battle the next frame's delta pushes it past 40.
    /// </summary>
    public static void ForceSync()
    {
        instance.deltaTime = BattleSendInterval;
    }

    /// <summary>
    /// Returns true only when a sync message was actually pushed. Callers then wait for its
    /// response through onGemCheckComplete.
    /// </summary>
    public bool UseGemCheck()
    {
        if (EFGlobal.isInResetMode)
            return false;

        if (EFGlobal.instance.isEditMode)
            return false;

        EvtCmdCall ec = new EvtCmdCall();
        deltaTime = 0.0f;
        if (ec.setData(false))
        {
            WorseAgent.PushMessage(ec);
            return true;
        }
        return false;
    }

    public void GetGiftCode(string code)
    {
        EvtGetGift eg = new EvtGetGift();
        eg.setData(code);
        WorseAgent.PushMessage(eg);
    }

    /// <summary>
    /// Skipped in reset or edit mode and while the processing mask is up. When quitting with
    /// nothing to send, an offline message is sent instead. The timer is reset even if nothing was
    /// pushed.
    /// </summary>
    public void BindAllSendData(bool isQuit = false)
    {
        if (EFGlobal.isInResetMode)
            return;

        if (EFGlobal.instance.isEditMode || ProcessingMask.IsActive)
            return;

        EvtCmdCall ec = new EvtCmdCall();
        if (ec.setData(isQuit))
        {
            WorseAgent.PushMessage(ec);
        }
        else if(isQuit)
        {
            new EvtOffline();
        }

        if (EmpireTaskExtraData.IsNeedSync)
        {
            new EvtEmpireTaskUpdate();
        }

        deltaTime = 0.0f;
    }

    public void QuitSave(bool isQuit)
    {
        if (EFGlobal.isInResetMode || EFGlobal.instance.isEditMode)
            return;

        // Only build mode syncs on quit, and the quit flag is passed only when the socket status
        // is not normal.
        if (toMode == GameMode.Resolution)
            BindAllSendData(isQuit && XCSocketMessageCenter.instance.mStatus != XCSocketMessageCenter.SK_STATUS.normal);

        WorseAgent.FlushAllMessages();
    }

    void OnDestroy()
    {
        if(WorseAgent.IsCreated)
            WorseAgent.RemoveListener(this);
    }

    public bool IsRealBattle
    {
        get { return isBattleRealStart; }
    }

    /// <summary>
    /// Both outcomes release the lock. On failure a dialog offers the way back to build mode.
    /// </summary>
    void OnGetReplay(int code)
    {
        if (code != 0)
        {
            isLock = false;
            DialogUI.InitSimpleA(BrareVioManager.instance.ReplayToBuild, COCLocalization.L.IET_NOBATTLELOG2);
        }
        else
        {
            BrareVioManager.instance.OnChangeModeComplete(GameMode.MODE_Replay);
            isLock = false;
        }
    }

}
