/*
 * Runs the city-war map screen. Init builds one city object per city in CityWar2Data's current
 * world, centres the panel on the player's city and sets up mBfs for path searches. Moves go out
 * as ValvaTix requests, and their callbacks set mLocalAvaterStatus. Update walks the avatar leg by
 * leg along mPlayerData.mPathList, while LateUpdate polls the current city's status and refreshes
 * the countdown, HP and status labels about once a second. OnCityChange applies city changes
 * pushed by the server, and the define keeps the Conditional trace methods below compiled in.
 */
#define SCRIPT_DEBUGGER

using UnityEngine;
using System.Collections.Generic;

public class CW2CityManager : MonoBehaviour
{

    /// <summary>
    /// States of the local avatar. They decide which status text is shown, whether HP regeneration
    /// is computed and whether LateUpdate polls the current city. None has the same value as Idle,
    /// so the two compare equal.
    /// </summary>
    public enum LocalAvaterStatus
    {
        Idle,
        Move,
        Choice,
        BeAttack,
        FightWaiting,
        Fight,
        None = Idle
    }

    /// <summary>
    /// Set to RequestData while a move request is pending; AvaterMoveCallBack sets it back to
    /// Normal.
    /// </summary>
    public enum LockStatus
    {
        Normal,
        RequestData
    }

    public CW2City m_PrefabCity;
    public Transform m_RootCity;
    /// <summary>
    /// Built at runtime by Load, where each city sits at index m_Id - 1.
    /// </summary>
    [System.NonSerialized]
    public CW2City[] mCities;

    /// <summary>
    /// Connection sprites keyed by string; InitConnections recolours them, and Init destroys them
    /// when the world changes.
    /// </summary>
    [System.NonSerialized]
    public Dictionary<string, UISprite> mConnectionPath = new Dictionary<string, UISprite>();

    public UISprite m_PrefabConnect;
    public Transform m_RootConnect;
    public float m_ConnectWidth;

    public CW2CityOperationManager m_PrefabOperation;
    public Transform m_RootOperation;

    /// <summary>
    /// The city whose operation panel is open; SelectCity toggles it.
    /// </summary>
    private CW2City mSelectedCity;

    /// <summary>
    /// Time.time of the last countdown refresh; a value of 0 or -5 makes the next
    /// UpdateWarStatusCountdown call pass its one-second gate.
    /// </summary>
    float mLastUpdateStatusTime;

    /// <summary>
    /// Time.time of the last current-city poll in LateUpdate; UpdateCurrentCityNow sets it to 0 to
    /// force a poll.
    /// </summary>
    public float mLastUpdateChoiceTime = 0f;

    public UITexture m_TexMap;
    public UITexture m_TexCityMap;

    public BubbleUpEffect m_PrefabBubbleUpEffect;

    /// <summary>
    /// Chat camera depth saved in OnEnable and restored in OnDisable.
    /// </summary>
    float _chatCameraDepth;

    public Transform m_CityWarPanel;
    public CW2MiniMap m_MiniMapPanel;


    public CW2BattleSelect m_BattleSelect;

    public CW2Button btnLeftBattle;
    public UILabel m_LblCountdownWar;
    public UILabel m_LblCountdownBattle;
    public UISprite m_ForceLogo;
    public CW2PlayerInfo m_PlayerInfo;
    public GameObject m_PropRoot;
    public CW2FightInfo m_FightInfo;
    public CW2WaitInfo m_WaitInfo;


    public CW2UIPopup m_PopupCountdown;
    public CW2UIPopup m_PopupWarLog;

    /// <summary>
    /// Seconds left before the leave-battle button is enabled. It drops by one on each status tick
    /// in Choice, and a negative value means the wait is over.
    /// </summary>
    float mLeftBattleTime;

    public GameObject cityWarFrontLevelD;
    public GameObject cityWarFrontLevelU;
    public GameObject cityWarSelect;

    public GameObject flagPart;
    public GameObject emptyPart;
    public GameObject AvaterObject;
    public UISprite sprAvater;

    public UISprite sprForceLogo;
    /// <summary>
    /// Set in Init to contentWidth / 1024 and passed to Load.
    /// </summary>
    public float mapScale;

    public GameObject cloud;

    public GameObject unionForceObject;
    public UISprite unionForceID;

    public LocalAvaterStatus mLocalAvaterStatus;
    public LockStatus mLockStatus;

    /// <summary>
    /// Path search over mCities, set up in Init with CheckCityReachable. Search returns an array of
    /// city ids, or null when no route exists.
    /// </summary>
    BFS mBfs = new BFS();

    /// <summary>
    /// Ring buffer of 192 trace codes; __debug_p__ is the next write slot and __debug_loop__ turns
    /// true once the buffer has wrapped.
    /// </summary>
    int[] __debug_status__ = new int[192];
    int __debug_p__ = 0;
    bool __debug_loop__ = false;

    /// <summary>
    /// Because of Conditional, calls vanish when SCRIPT_DEBUGGER is undefined. When full, writing
    /// restarts at slot 0: after 193 pushes the pointer is 1, loop is true and slot 0 holds the
    /// 193rd code.
    /// </summary>
    [System.Diagnostics.Conditional("SCRIPT_DEBUGGER")]
    public void __Debug_Push__(int op)
    {
        if (__debug_p__ == __debug_status__.Length)
        {
            __debug_p__ = 0;
            __debug_loop__ = true;
        }
        __debug_status__[__debug_p__++] = op;
    }

    /// <summary>
    /// Accepts only ids 1 to 96 and ORs in 128, so the stored codes run from 129 (1|128) to 224
    /// (96|128). Any other id is logged instead of stored.
    /// </summary>
    [System.Diagnostics.Conditional("SCRIPT_DEBUGGER")]
    public void __Debug_PushCD__(int city)
    {
        if (city >= 1 && city <= 96)
        {
            __Debug_Push__(city | 128);
        }
        else
        {
            ScriptDebugger.SendLog("Error push city: " + city);
        }
    }

    /// <summary>
    /// Writes the buffer oldest first. If it has wrapped, entries from the pointer to the end come
    /// before 0..pointer-1.
    /// </summary>
    [System.Diagnostics.Conditional("SCRIPT_DEBUGGER")]
    public void __Debug_Flush__(string text)
    {
        System.Text.StringBuilder stb = new System.Text.StringBuilder();
        if (__debug_loop__)
        {
            for (int i = __debug_p__; i < __debug_status__.Length; i++)
            {
                stb.Append(__debug_status__[i]).Append(',');
            }
        }
        for (int i = 0; i < __debug_p__; i++)
        {
            stb.Append(__debug_status__[i]).Append(',');
        }
        // The current stack trace goes out with the codes; ToString(0, Length - 1) drops the
        // trailing comma.
        System.Diagnostics.StackTrace platform = new System.Diagnostics.StackTrace();
        ScriptDebugger.SendLog(text + "\n" + platform.ToString() + "\n" + stb.ToString(0, stb.Length - 1));
    }

    /// <summary>
    /// Clicking the already selected city deselects it. Passing null clears the selection. The
    /// previously selected city always gets OnUnselected first.
    /// </summary>
    public void SelectCity(CW2City city)
    {
        if (mSelectedCity != null)
        {
            mSelectedCity.OnUnselected();
            if (mSelectedCity == city)
            {
                mSelectedCity = null;
                m_PropRoot.SetActive(false);
                CW2CityOperationManager.CloseAll();
                return;
            }
        }
        if (city != null)
        {
            // Opens (or reuses) the operation panel for the new city before it becomes the
            // selection.
            CW2CityOperationManager.OpenOrCreate(city, m_PrefabOperation, m_RootOperation);
            mSelectedCity = city;
            mSelectedCity.OnSelected();
        }
        else
        {
            mSelectedCity = null;
            m_PropRoot.SetActive(false);
            CW2CityOperationManager.CloseAll();
        }
    }

    /// <summary>
    /// Picks the info panel by runtime type: wait data shows m_WaitInfo, fight data shows
    /// m_FightInfo. Another non-null type only activates m_PropRoot and leaves both panels as they
    /// were.
    /// </summary>
    public void SelectPlayer(object data)
    {
        if (data != null)
        {
            if (data is BattleWaitData)
            {
                m_WaitInfo.Init(data as BattleWaitData);
                m_WaitInfo.gameObject.SetActive(true);
                m_FightInfo.gameObject.SetActive(false);
            }
            else if (data is BattleFightData)
            {
                m_FightInfo.Init(data as BattleFightData);
                m_WaitInfo.gameObject.SetActive(false);
                m_FightInfo.gameObject.SetActive(true);
            }
            m_PropRoot.SetActive(true);
        }
        else
        {
            m_PropRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Only starts the cloud fade-in. Teardown happens in OnCloudFadedIn_Return when the animation
    /// ends.
    /// </summary>
    void OnReturnClick()
    {
        CityWar2Data.CityWarUIOpenState = 2;
        CloudFadeUI.instance.animEndDelegate = OnCloudFadedIn_Return;
        CloudFadeUI.instance.FadeIn();
    }

    void OnCloudFadedIn_Return()
    {
        // The delegate is cleared so later fades do not run this teardown again.
        CloudFadeUI.instance.animEndDelegate = null;
        // Each texture is detached from its widget before Resources.UnloadAsset, so no widget
        // keeps a reference to an unloaded asset.
        Object mTex = m_TexMap.mainTexture;
        m_TexMap.mainTexture = null;
        Resources.UnloadAsset(mTex);
        Object mTexCity = m_TexCityMap.mainTexture;
        m_TexCityMap.mainTexture = null;
        Resources.UnloadAsset(mTexCity);
        gameObject.SetActive(false);
        BattleChooseUI.instance.OnCityWarReturn();
        CloudFadeUI.instance.FadeOut();
    }

    /// <summary>
    /// Unloads the same two textures without a fade, then asks the parent to run Close via
    /// SendMessage.
    /// </summary>
    void OnCloseClick()
    {
        Object mTex = m_TexMap.mainTexture;
        m_TexMap.mainTexture = null;
        Resources.UnloadAsset(mTex);
        Object mTexCity = m_TexCityMap.mainTexture;
        m_TexCityMap.mainTexture = null;
        Resources.UnloadAsset(mTexCity);
        gameObject.SetActive(false);
        transform.parent.SendMessage("Close", true);
    }

    /// <summary>
    /// SortCamera runs after the depth change so UICamera's ordering follows the new depth.
    /// </summary>
    void ChangeChatCameraDepth(float depth)
    {
        XCChatManager.instance.m_ChatCamera.depth = depth;
        XCChatManager.instance.m_ChatCamera.gameObject.GetComponent<UICamera>().SortCamera();
    }

    public void OnMapClick()
    {
        SelectCity(null);
    }

    public void OnChoiceMapClick()
    {
        SelectPlayer(null);
    }

    void OnHelpClick()
    {
        HelpLog.Init(HelpLog.HelpType.War, true);
    }

    public void OnMiniMapClick()
    {
        m_MiniMapPanel.Display();
    }

    /// <summary>
    /// Re-centres the map on the city the player currently stands in.
    /// </summary>
    public void OnFouceClick()
    {
        FocusCity((int)CityWar2Data.Instance.mPlayerData.mCurPosCityID);
    }

    public void OnConfigClick()
    {
        PvPArrangeUI.instance.Show(false);
    }

    public void OnRankClick()
    {
        CW2RankAndTaskUI.instance.Init();
    }

    /// <summary>
    /// Asks for confirmation first; LeftCity is sent only if the dialog returns true.
    /// </summary>
    public void OnLeftClick()
    {
        EFGlobal.instance.dialogUI.InitComplex(OnLeftClickHandle, COCLocalization.L.CW_LeftTips);
    }
    private void OnLeftClickHandle(bool ret)
    {
        // Unity's overloaded == makes a destroyed component equal null, so a reply that arrives
        // after this object is destroyed does nothing.
        if (!ret || this == null)
        {
            return;
        }
        LeftCity((int)CityWar2Data.Instance.mPlayerData.mCurPosCityID);
    }

    /// <summary>
    /// Spawns a green "+N" bubble at the city's position under m_RootOperation. Defense rising from
    /// 300 to 450 shows "+150".
    /// </summary>
    public void OnBuild(CW2City city, int defenseAdd)
    {
        BubbleUpEffect bubble = CocUIUtility.CreateInstance<BubbleUpEffect>(m_PrefabBubbleUpEffect, m_RootOperation,
            city.mCachedTransform.localPosition, new Vector3(20, 20, 1));
        bubble.Init("+" + defenseAdd.ToString(), new Color(0, 1, 0));
    }

    /// <summary>
    /// Skipped outside play mode. Saves the chat camera depth, raises it to 5 and tells the socket
    /// center that the map is open.
    /// </summary>
    void OnEnable()
    {
        if (!Application.isPlaying)
            return;
        _chatCameraDepth = XCChatManager.instance.m_ChatCamera.depth;
        ChangeChatCameraDepth(5);

        XCSocketMessageCenter scoketMgr = XCSocketMessageCenter.instance;
        if (scoketMgr != null)
            XCSocketMessageCenter.instance.OpenCityBattleMap();
    }

    /// <summary>
    /// Restores the saved depth, and closes the map on the socket only while the peer is Connected.
    /// </summary>
    void OnDisable()
    {
        if (!Application.isPlaying)
            return;
        ChangeChatCameraDepth(_chatCameraDepth);

        XCSocketMessageCenter scoketMgr = XCSocketMessageCenter.instance;
        if (scoketMgr != null && scoketMgr.GetSocketStatus() == ExitGames.Client.Photon.PeerStateValue.Connected)
            scoketMgr.CloseCityBattleMap();
    }

    /// <summary>
    /// Applies a server push for one city. It does nothing until Load has filled mCities. city_id
    /// goes through int.Parse, which throws on non-numeric text. The bool from
    /// CityWarData.GetCityData gates all visual updates, and the target index m_Id - 1 matches the
    /// layout Load uses.
    /// </summary>
    public void OnCityChange(EZProtocol.CityInfo cityInfo)
    {
        if (mCities == null || mCities.Length == 0)
        {
            return;
        }
        int id = int.Parse(cityInfo.city_id);
        CWCityData data;
        bool selected = CityWarData.GetCityData(id, out data);
        if (data == null)
        {
            return;
        }
        CW2City target = selected ? mCities[data.mPredefinedData.m_Id - 1] : null;
        // access_type values other than 1 to 4 are ignored.
        switch (cityInfo.access_type)
        {
            case 1: /* 建造 */
                // Keeps the old defense so the bubble shows only the rise; no bubble when defense
                // stayed the same or fell.
                int defense = data.mDefense;
                data.mDefense = cityInfo.city_life;
                data.mLastBuildTime = cityInfo.add_blood_time;
                data.mBuildCount++;
                if (selected)
                {
                    target.InitAppearance();
                    int defenseAdd = data.mDefense - defense;
                    if (defenseAdd > 0)
                    {
                        OnBuild(target, defenseAdd);
                    }
                }
                break;
            case 2: /* 所属权发生更改 */
                // A null union_info clears the empire; otherwise the existing empire object is
                // reused, or created, and overwritten.
                data.mOwner.mName = cityInfo.hold_name;
                data.mOwner.mTownCenterLevel = cityInfo.hold_town_level;
                data.mIsNPC = cityInfo.is_npc == 1;
                if (cityInfo.union_info == null)
                {
                    data.mEmpire = null;
                }
                else
                {
                    if (data.mEmpire == null)
                    {
                        data.mEmpire = new CWCityData.CWEmpire();
                    }
                    data.mEmpire.mId = cityInfo.union_info.union_id;
                    data.mEmpire.mName = cityInfo.union_info.union_name;
                    data.mEmpire.mBanner = cityInfo.union_info.union_flag;
                }

                // Connections are reset and every city is redrawn, not only the changed one.
                if (selected)
                {
                    InitConnections();
                    foreach (var c in mCities)
                    {
                        c.InitAppearance();
                    }
                }
                break;
            case 3: /* 攻击和略夺 */
                // The attacker object is created on first use; only its name and the start time
                // are recorded.
                if (data.mAttacker == null)
                {
                    data.mAttacker = new CWCityData.CWPlayer();
                }
                data.mAttacker.mName = cityInfo.attack_name;
                data.mAttackStartTime = cityInfo.attack_time;
                if (selected)
                {
                    target.InitAppearance();
                }
                break;
            case 4: /* 攻击和占领完成*/
                // The attack ends by clearing the attacker's name. Ownership changes only when
                // hold_flag is 1, but defense and shield end time are always replaced.
                if (data.mAttacker != null)
                {
                    data.mAttacker.mName = null;
                }
                if (cityInfo.hold_flag == 1)
                {
                    data.mOwner.mName = cityInfo.hold_name;
                    data.mOwner.mTownCenterLevel = cityInfo.hold_town_level;
                    data.mIsNPC = cityInfo.is_npc == 1;
                    if (cityInfo.union_info == null)
                    {
                        data.mEmpire = null;
                    }
                    else
                    {
                        if (data.mEmpire == null)
                        {
                            data.mEmpire = new CWCityData.CWEmpire();
                        }
                        data.mEmpire.mId = cityInfo.union_info.union_id;
                        data.mEmpire.mName = cityInfo.union_info.union_name;
                        data.mEmpire.mBanner = cityInfo.union_info.union_flag;
                    }
                    if (selected)
                    {
                        InitConnections();
                    }
                }
                data.mDefense = cityInfo.city_life;
                data.mProtectedEndTime = cityInfo.shield_end_time;
                // An add_blood_time of -1 keeps the previous build time.
                if (cityInfo.add_blood_time != -1)
                {
                    data.mLastBuildTime = cityInfo.add_blood_time;
                }
                if (selected)
                {
                    foreach (CW2City c in mCities)
                    {
                        c.InitAppearance();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Hands the city's data and this manager to the war-log popup.
    /// </summary>
    public void OnLogReceived(CWCity city)
    {
        (m_PopupWarLog as CW2UIPopupWarLog).Init(city.m_Data, this);
    }

    /// <summary>
    /// Zeroing the timestamp lets the next UpdateWarStatusCountdown call pass its one-second gate.
    /// </summary>
    public void UpdateStatusNow()
    {
        mLastUpdateStatusTime = 0;
    }

    /// <summary>
    /// Refreshes HP with 10000, and only while the battle-select panel is visible.
    /// </summary>
    public void UpdateChoiceCityMyHp()
    {
        if (m_BattleSelect.gameObject.activeSelf)
        {
            m_BattleSelect.UpdateMyHP(10000);
        }
    }

    /// <summary>
    /// Throttled to once per second of Time.time. Disabled and Require set the battle label and
    /// return early, which skips the war countdown, HP and status updates.
    /// </summary>
    void UpdateWarStatusCountdown()
    {
        if (Time.time - mLastUpdateStatusTime >= 1)
        {
            mLastUpdateStatusTime = Time.time;
            CityWar2Data data = CityWar2Data.Instance;
            int countdown = 0;
            switch (data.mWarStatus)
            {
                case CityWar2Data.Status.Disabled:
                    m_LblCountdownBattle.text = COCLocalization.L.IET_REQ_CLOSED;
                    return;
                case CityWar2Data.Status.Require:
                    m_LblCountdownBattle.text = COCLocalization.L.MSG_WAITING;
                    return;
                // Remaining seconds = mBattleEndTime minus server time: with an end of 1000 and a
                // server time of 940 the label shows 60. Once negative, the status drops to
                // Require and the time is requested again.
                case CityWar2Data.Status.Ready:
                    countdown = (int)(data.mBattleEndTime - EFGlobal.ServerTimeStamp);
                    if (countdown < 0)
                    {
                        m_LblCountdownBattle.text = COCLocalization.L.MSG_WAITING;
                        data.mWarStatus = CityWar2Data.Status.Require;
                        new ValvaTix.EvtCityWar2RequestTime(OnRequestTimeCallBack);
                    }
                    else
                    {
                        m_LblCountdownBattle.text = string.Format(COCLocalization.L.CW_NextBattle2, EFUtility.ConvertToString(countdown));
                    }
                    break;
                case CityWar2Data.Status.War:
                    countdown = (int)(data.mBattleEndTime - EFGlobal.ServerTimeStamp);
                    if (countdown < 0)
                    {
                        m_LblCountdownBattle.text = COCLocalization.L.MSG_WAITING;
                        data.mWarStatus = CityWar2Data.Status.Require;
                        new ValvaTix.EvtCityWar2RequestTime(OnRequestTimeCallBack);
                    }
                    else
                    {
                        m_LblCountdownBattle.text = string.Format(COCLocalization.L.CW_EndBattle2, EFUtility.ConvertToString(countdown));
                    }
                    break;
            }
            // When the war end time has passed, a tip is shown, the player's force id is cleared
            // and BattleChooseUI is re-initialised; otherwise the war label counts down.
            countdown = (int)(data.mWarEndTime - EFGlobal.ServerTimeStamp);
            if (countdown <= 0)
            {
                //攻城战结束
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_WarEndTips);
                XCPlayerManager.instance.Player.FORCE_ID = EFObjectID.FCID_NONE;
                CloudFadeUI.instance.FadeOut();
                BattleChooseUI.instance.Init();
            }
            else
            {
                m_LblCountdownWar.text = string.Format(COCLocalization.L.CW_EndWar2, EFUtility.ConvertToString(countdown));
            }

            // HP regeneration is skipped in Fight, in BeAttack, and in FightWaiting while
            // GetLastBattleTime is still positive.
            bool tmpFlag = true;
            if (mLocalAvaterStatus == LocalAvaterStatus.FightWaiting)
            {
                int lastBattleTime = GetLastBattleTime();
                if (lastBattleTime > 0)
                {
                    tmpFlag = false;
                }
            }
            if (mLocalAvaterStatus != LocalAvaterStatus.Fight && mLocalAvaterStatus != LocalAvaterStatus.BeAttack && tmpFlag)
            {
                // A recover time in the future is pulled back to now, so the elapsed time is never
                // negative.
                if (CityWar2Data.Instance.mPlayerData.mLastRecoverTime > EFGlobal.ServerTimeStamp)
                {
                    CityWar2Data.Instance.mPlayerData.mLastRecoverTime = EFGlobal.ServerTimeStamp;
                }
                // HP = last recovered HP + elapsed seconds × m_RecHpPerSec, capped at 10000.
                // Example: 8000 + 30 × 50 = 9500; after 60 seconds it would be 11000 and becomes
                // 10000.
                int tmpHP = (int)CityWar2Data.Instance.mPlayerData.mLastRecoverHP + (int)(EFGlobal.ServerTimeStamp - CityWar2Data.Instance.mPlayerData.mLastRecoverTime) * (int)CityWar2PredefinedData.Instance.m_RecHpPerSec;
                if (tmpHP > 10000)
                {
                    tmpHP = 10000;
                }
                CityWar2Data.Instance.mPlayerData.mCurHP = (WorseInt)tmpHP;

            }

            // Status text for the current state. A FightWaiting whose time has run out switches to
            // Choice, forces a city poll and shows an empty status.
            string status;
            switch (mLocalAvaterStatus)
            {
                case LocalAvaterStatus.Move:
                    status = string.Format(COCLocalization.L.CW_TipWalk, GetCityName(CityWar2Data.Instance.mPlayerData.avaterMoveTargetCity));
                    break;
                case LocalAvaterStatus.Idle:
                    status = string.Format(COCLocalization.L.CW_TipIdle, GetCityName((int)CityWar2Data.Instance.mPlayerData.mCurPosCityID));
                    break;
                case LocalAvaterStatus.Choice:
                    if (CityWar2Data.Instance.mPlayerData.isAttackForce)
                    {
                        status = string.Format(COCLocalization.L.CW_TipAttack, GetCityName((int)CityWar2Data.Instance.mPlayerData.mCurPosCityID));
                    }
                    else
                    {
                        status = string.Format(COCLocalization.L.CW_TipDefence, GetCityName((int)CityWar2Data.Instance.mPlayerData.mCurPosCityID));
                    }
                    break;
                case LocalAvaterStatus.FightWaiting:

                    int lastBattleTime = GetLastBattleTime();
                    if (lastBattleTime < 0)
                    {
                        mLocalAvaterStatus = LocalAvaterStatus.Choice;
                        UpdateCurrentCityNow();
                        status = string.Empty;
                    }
                    else
                    {
                        status = string.Format(COCLocalization.L.CW_TipFight, lastBattleTime);
                    }
                    break;
                case LocalAvaterStatus.BeAttack:
                    status = string.Format(COCLocalization.L.CW_TipBeAttack, GetCityName((int)CityWar2Data.Instance.mPlayerData.mCurPosCityID));
                    break;
                default:
                    status = GetCityName((int)CityWar2Data.Instance.mPlayerData.mCurPosCityID);
                    break;
            }

            m_PlayerInfo.UpdateStatusAndHp(status);
            
            // Leave-button cooldown. Fill = 1 - remaining / m_BattleLeftTime: with a total of 10
            // and 7 remaining after the decrement, the fill is 0.3. When the count goes below 0,
            // the button is enabled and this block stops running.
            if (mLocalAvaterStatus == LocalAvaterStatus.Choice && mLeftBattleTime >= 0)
            {
                --mLeftBattleTime;
                if (mLeftBattleTime < 0)
                {
                    btnLeftBattle.SetEnable(true);
                }
                else
                {
                    btnLeftBattle.SetEnable(false);
                    btnLeftBattle.FillButton(1f - mLeftBattleTime / (int)CityWar2PredefinedData.Instance.m_BattleLeftTime);
                }
            }
        }
    }

    /// <summary>
    /// Zeroing the timestamp makes LateUpdate's poll interval pass on the next frame.
    /// </summary>
    public void UpdateCurrentCityNow()
    {
        mLastUpdateChoiceTime = 0;
    }

    /// <summary>
    /// Runs only once mCities exists. In Choice, BeAttack or FightWaiting it polls the current city
    /// every m_ChoiceRefreshTime seconds (truncated to int). The countdown is called every frame
    /// but throttles itself.
    /// </summary>
    void LateUpdate()
    {
        if (mCities != null)
        {
            if (mLocalAvaterStatus == LocalAvaterStatus.Choice || mLocalAvaterStatus == LocalAvaterStatus.BeAttack || mLocalAvaterStatus == LocalAvaterStatus.FightWaiting)
            {
                if (Time.time - mLastUpdateChoiceTime >= (int)CityWar2PredefinedData.Instance.m_ChoiceRefreshTime)
                {
                    mLastUpdateChoiceTime = Time.time;
                    RefreshCurrentCityStatus();
                }
            }
            UpdateWarStatusCountdown();
        }
    }

    #region 选择势力

    /// <summary>
    /// Power is the sum of all hero levels: heroes at 10, 12 and 5 send 27 together with the chosen
    /// force id.
    /// </summary>
    public void SelectForce(EFObjectID forceID)
    {
        int power = 0;
        foreach (KeyValuePair<EFObjectID, HeroData> pair in XCPlayerManager.instance.Player.heroDict)
        {
            power += pair.Value.level;
        }
        new ValvaTix.EvtCityWar2AddPower(forceID, power, SelectComplete);
    }

    /// <summary>
    /// A successful force choice opens world 0 through Init.
    /// </summary>
    public void SelectComplete(bool ret)
    {
        if (ret)
        {
            //进入城市战UI
            Init(0);
        }
        else
        {
        }
    }
    #endregion


    #region 服务器数据

    /// <summary>
    /// On success the state becomes Fight and EFGameManager starts the battle.
    /// </summary>
    public void BeginAttack(int cityID, string defenceID)
    {
        new ValvaTix.EvtCityWar2BeginAttack(cityID, defenceID, BeginAttackComplete);
    }

    public void BeginAttackComplete(bool ret)
    {
        if (ret)
        {
            mLocalAvaterStatus = LocalAvaterStatus.Fight;
            EFGameManager.instance.OnWarBattleClick();
        }
    }

    /// <summary>
    /// cityID must match a loaded city, because GetCityData returns null for unknown ids.
    /// </summary>
    public string GetCityName(int cityID)
    {
        return GetCityData(cityID).name;
    }

    #endregion

    /// <summary>
    /// With open true it hides the avatar, empty and flag parts, clears any walk and sets Idle. If
    /// force data is missing, PreInit itself is the request's callback, so its bool result comes
    /// back as open: true reruns this setup and false takes the else branch.
    /// </summary>
    public void PreInit(bool open)
    {
        if (open)
        {
            AvaterObject.SetActive(false);
            emptyPart.SetActive(false);
            flagPart.SetActive(false);
            if (CityWar2Data.Instance.mPlayerData != null)
            {
                CityWar2Data.Instance.mPlayerData.mPathList.Clear();
                CityWar2Data.Instance.mPlayerData.isAvaterMove = false;
            }
            mLocalAvaterStatus = LocalAvaterStatus.Idle;
            if (CityWar2Data.Instance.forceData == null)
            {
                m_CityWarPanel.gameObject.SetActive(false);
                new ValvaTix.EvtCityWar2GetPowers(PreInit);
            }
            else
            {
                flagPart.SetActive(true);

                // Without a force, the force-selection view is shown, plus the union force icon
                // when one is set. With a force, the front layers are shown and Init(0) opens the
                // map.
                if (XCPlayerManager.instance.Player.FORCE_ID == EFObjectID.FCID_NONE)
                {
                    cityWarSelect.gameObject.SetActive(true);
                    cityWarFrontLevelU.SetActive(false);
                    cityWarFrontLevelD.SetActive(false);
                    if (CityWar2Data.Instance.mUnionForce != EFObjectID.FCID_NONE)
                    {
                        unionForceObject.SetActive(true);
                        unionForceID.spriteName = EFUtility.GetForceIcon(CityWar2Data.Instance.mUnionForce);
                    }
                    else
                    {
                        unionForceObject.SetActive(false);
                    }
                    if (CloudFadeUI.instance.proressCloud.activeSelf)
                    {
                        CloudFadeUI.instance.FadeOut();
                    }
                }
                else
                {

                    cityWarSelect.gameObject.SetActive(false);
                    cityWarFrontLevelD.SetActive(true);
                    cityWarFrontLevelU.SetActive(true);
                    Init(0);
                }
            }
        }
        else
        {
            emptyPart.SetActive(true);
            flagPart.SetActive(false);
        }
    }

    /// <summary>
    /// Records 100 + worldId as the open state. An out-of-range worldId clears mCurrentWorld and
    /// throws. If server data is needed, it hides the city root, requests the cities with Init as
    /// callback and returns.
    /// </summary>
    public void Init(int worldId)
    {
        __Debug_Push__(260);
        cityWarSelect.gameObject.SetActive(false);
        m_BattleSelect.gameObject.SetActive(false);
        cloud.SetActive(false);

        btnLeftBattle.SetEnable(false);

        LogoData.Instance.SetLogoDataIcon(sprAvater, XCPlayerManager.instance.Player.CurLogo);
        sprAvater.MakePixelPerfect();
        sprForceLogo.spriteName = EFUtility.GetForceIcon(XCPlayerManager.instance.Player.FORCE_ID);

        CityWar2Data.CityWarUIOpenState = 100 + worldId;
        CityWar2Data data = CityWar2Data.Instance;
        CW2WorldData world = null;

        m_CityWarPanel.gameObject.SetActive(true);
        if (worldId < 0 || worldId >= data.mWorlds.Length)
        {
            data.mCurrentWorld = null;
            throw new System.Exception("Wrong world " + worldId);
        }
        world = data.mWorlds[worldId];

        if (data.NeedServerData || data.mPlayerData == null || world == null)
        {
            m_RootCity.gameObject.SetActive(false);
            new ValvaTix.EvtCityWar2RequestCities(Init);
            return;
        }
        else
        {
            // A new world destroys the old cities and connections. Setting mCities to null makes
            // Load take its build branch.
            if (data.mCurrentWorld != world)
            {
                if (mCities != null)
                {
                    foreach (CW2City obj in mCities)
                    {
                        Destroy(obj.gameObject);
                    }
                    mCities = null;
                    __Debug_Push__(257);
                }

                foreach (UISprite obj in mConnectionPath.Values)
                {
                    Destroy(obj.gameObject);
                }
                mConnectionPath.Clear();

                m_ForceLogo.spriteName = EFUtility.GetForceIcon(XCPlayerManager.instance.Player.FORCE_ID);
            }

            m_PlayerInfo.Init();

            // mCurrentWorld is set before Load, which reads it.
            data.mCurrentWorld = world;

            // Screen width scaled to a 640-high view: 1136×640 gives 1136, and 1920×1080 gives
            // about 1137.8, so mapScale is about 1.11.
            float contentWidth = 640f / Screen.height * Screen.width;
            mapScale = contentWidth / 1024;
            m_TexMap.mainTexture = Resources.Load<Texture2D>("UI/Map/MapCityWar");
            // The map's scale and its uvRect both use m_MapRatio, so the texture tiles in step
            // with its size.
            m_TexMap.cachedTransform.localScale = new Vector3(contentWidth * CityWar2PredefinedData.Instance.m_MapRatio, contentWidth * CityWar2PredefinedData.Instance.m_MapRatio, 1);
            m_TexMap.uvRect = new Rect(0f, 0f, CityWar2PredefinedData.Instance.m_MapRatio, CityWar2PredefinedData.Instance.m_MapRatio);

            m_TexCityMap.mainTexture = Resources.Load<Texture2D>("UI/Map/WarMap");
            m_TexCityMap.uvRect = new Rect(0, 0, 1, 1);

            AvaterObject.SetActive(true);

            m_RootCity.gameObject.SetActive(true);
            gameObject.SetActive(true);
            CW2UIPopup.Popup(m_PopupCountdown);
            mSelectedCity = null;
            m_PropRoot.SetActive(false);
            CWCityOperationManager.CloseAll();
            // Load must come before FocusCity, SetAvaterPos and mBfs.Init, which all read mCities.
            Load(mapScale);

            FocusCity((int)CityWar2Data.Instance.mPlayerData.mCurPosCityID);

            // -5 makes the immediate UpdateWarStatusCountdown call pass its one-second gate.
            mLastUpdateStatusTime = -5;
            
            new ValvaTix.EvtCityWar2RequestTime(OnRequestTimeCallBack);
            UpdateWarStatusCountdown();

            // Tasks are requested only when none are cached.
            if (data.Tasks.Count == 0)
                new ValvaTix.EvtGetPowerTask(OnGetTaskCallBack);

            SetAvaterPos((int)CityWar2Data.Instance.mPlayerData.mCurPosCityID, (int)CityWar2Data.Instance.mPlayerData.mCurPosCityID, 0);

            
            cityWarFrontLevelD.SetActive(true);
            cityWarFrontLevelU.SetActive(true);

            m_MiniMapPanel.gameObject.SetActive(false);

            mBfs.Init(mCities, CheckCityReachable);
            // When the state is bound to a city, the city status is fetched as a first init, and
            // its callback fades the cloud out; otherwise the cloud is faded out here.
            if (BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus == LocalAvaterStatus.Choice
                || BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus == LocalAvaterStatus.FightWaiting
                || BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus == LocalAvaterStatus.BeAttack)
            {
                GetCityStatus((int)data.mPlayerData.mCurPosCityID, true);
            }
            else
            {
                if (CloudFadeUI.instance.proressCloud.activeSelf)
                {
                    CloudFadeUI.instance.FadeOut();
                }
            }

            cloud.SetActive(true);

			StartCoroutine(PlayEffect());
        }
    }
	/// <summary>
	/// Waits 0.3 seconds, then clamps the draggable panel inside its bounds.
	/// </summary>
	System.Collections.IEnumerator PlayEffect()
	{
		yield return new WaitForSeconds(0.3f);
		UIDraggablePanel dgPnl = m_CityWarPanel.GetComponent<UIDraggablePanel>();
		dgPnl.RestrictWithinBounds(true);
	}


    void OnGetTaskCallBack(bool ret)
    {
    }

    void OnRequestTimeCallBack()
    {
    }

    /// <summary>
    /// Centres the view on a city. The panel moves by the negated city position and the clip range
    /// is centred on the city, with a size of contentWidth × 640. A city at (200, -100) puts the
    /// panel at (-200, 100). For an unknown id only the bounds clamp runs.
    /// </summary>
    void FocusCity(int cityID)
    {
        float contentWidth = 640f / Screen.height * Screen.width;
        CW2City city = null;
        city = GetCityData(cityID);

        UIPanel panel = m_CityWarPanel.GetComponent<UIPanel>();
        panel.clipping = UIDrawCall.Clipping.SoftClip;
        if (city != null)
        {
            float x1 = city.mCachedTransform.localPosition.y;
            float y1 = city.mCachedTransform.localPosition.x;
            m_CityWarPanel.localPosition = new Vector3(-y1, -x1, 0);
            panel.clipRange = new Vector4(y1, x1, contentWidth, 640);
            panel.Refresh();
        }

        UIDraggablePanel dgPnl = m_CityWarPanel.GetComponent<UIDraggablePanel>();
        dgPnl.RestrictWithinBounds(true);
    }


    /// <summary>
    /// Only cities owned by the player's force pass; mBfs routes through these.
    /// </summary>
    bool CheckCityReachable(CW2City city)
    {
        if (city.m_Data.mForceID == XCPlayerManager.instance.Player.FORCE_ID)
        {
            return true;
        }
        return false;
    }


    //move
    float curMoveTime;



    /// <summary>
    /// Linear interpolation between two cities, with percent clamped to 0..1. From (0,0) to
    /// (100,50) at 0.25 the avatar sits at (25,12.5), always at z -39.
    /// </summary>
    public void SetAvaterPos(int startCity, int endCity, float percent)
    {
        Vector3 newPos;
        if (percent <= 0)
        {
            newPos = GetCityData(startCity).gameObject.transform.localPosition;
        }
        else if (percent >= 1)
        {
            newPos = GetCityData(endCity).gameObject.transform.localPosition;
        }
        else
        {
            Vector3 startPos = GetCityData(startCity).gameObject.transform.localPosition;
            Vector3 endPos = GetCityData(endCity).gameObject.transform.localPosition;

            newPos = (endPos - startPos) * percent + startPos;
        }

        AvaterObject.transform.localPosition = new Vector3(newPos.x, newPos.y, -39);
    }

    /// <summary>
    /// Fails if neither the current city nor the target belongs to the player's force, or if mBfs
    /// finds no route.
    /// </summary>
    public bool TestAvaterMove(int TargetCityID)
    {
        CW2CityData curCity = GetCityData((int)CityWar2Data.Instance.mPlayerData.mCurPosCityID).m_Data;
        CW2CityData targetCity = GetCityData(TargetCityID).m_Data;
        if (curCity.mForceID != XCPlayerManager.instance.Player.FORCE_ID && targetCity.mForceID != XCPlayerManager.instance.Player.FORCE_ID)
        {
            return false;
        }
        int[] list = mBfs.Search((int)CityWar2Data.Instance.mPlayerData.mCurPosCityID, TargetCityID);
        if (list == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// While walking, mPathList[0] and [1] are the leg in progress. The same end city just trims
    /// the list to that leg; a new target keeps those two entries and appends the new search. No
    /// request is sent in that case: the next arrival calls this again from Idle.
    /// </summary>
    public void AvaterMove(int TargetCityID)
    {
        int[] list;
        if (mLocalAvaterStatus == LocalAvaterStatus.Move)
        {
            if (CityWar2Data.Instance.mPlayerData.avaterMoveEndCity == TargetCityID)
            {
                if (CityWar2Data.Instance.mPlayerData.mPathList.Count > 2)
                {
                    CityWar2Data.Instance.mPlayerData.mPathList.RemoveRange(2, CityWar2Data.Instance.mPlayerData.mPathList.Count - 2);
                }
            }
            else
            {
                list = mBfs.Search(CityWar2Data.Instance.mPlayerData.avaterMoveEndCity, TargetCityID);
                if (list == null)
                {
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_NotReachTips, Color.red);
                    return;
                }
                if (list.Length > 1)
                {
                    CityWar2Data.Instance.mPlayerData.avaterMoveTargetCity = TargetCityID;
                    if (CityWar2Data.Instance.mPlayerData.mPathList.Count > 2)
                    {
                        CityWar2Data.Instance.mPlayerData.mPathList.RemoveRange(2, CityWar2Data.Instance.mPlayerData.mPathList.Count - 2);
                    }
                    for (int i = 0; i < list.Length; i++)
                    {
                        CityWar2Data.Instance.mPlayerData.mPathList.Add(list[i]);
                    }
                }
            }
        }
        else
        {
            // From rest, it searches from the current city, replaces the path, locks and sends the
            // move request. A result of length 1 or less changes nothing.
            list = mBfs.Search((int)CityWar2Data.Instance.mPlayerData.mCurPosCityID, TargetCityID);
            if (list == null)
            {
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_NotReachTips, Color.red);
                return;
            }
            if (list.Length > 1)
            {
                CityWar2Data.Instance.mPlayerData.avaterMoveTargetCity = TargetCityID;
                CityWar2Data.Instance.mPlayerData.mPathList.Clear();
                for (int i = 0; i < list.Length; i++)
                {
                    CityWar2Data.Instance.mPlayerData.mPathList.Add(list[i]);
                }
                mLockStatus = LockStatus.RequestData;
                new ValvaTix.EvtCityWar2Move(AvaterMoveCallBack);
            }
        }
    }

    /// <summary>
    /// Success starts the leg from path[0] to path[1] and stamps the real start time. Failure drops
    /// the path and returns to Idle. The lock is released either way.
    /// </summary>
    void AvaterMoveCallBack(bool ret)
    {
        if (ret)
        {
            CityWar2Data.Instance.mPlayerData.avaterMoveStartCity = CityWar2Data.Instance.mPlayerData.mPathList[0];
            CityWar2Data.Instance.mPlayerData.avaterMoveEndCity = CityWar2Data.Instance.mPlayerData.mPathList[1];
            CityWar2Data.Instance.mPlayerData.isAvaterMove = true;
            curMoveTime = 0;
            CityWar2Data.Instance.mPlayerData.mLastWalkTime = Time.realtimeSinceStartup;
        }
        else
        {
            CityWar2Data.Instance.mPlayerData.mPathList.Clear();
            CityWar2Data.Instance.mPlayerData.avaterMoveTargetCity = (int)CityWar2Data.Instance.mPlayerData.mCurPosCityID;
            mLocalAvaterStatus = LocalAvaterStatus.Idle;
        }
        mLockStatus = LockStatus.Normal;
    }

    /// <summary>
    /// Leg timing uses real time since mLastWalkTime: with m_MoveTime 4 and 1 second elapsed, the
    /// avatar is drawn at 0.25 of the leg.
    /// </summary>
    void Update()
    {
        if (CityWar2Data.Instance.mPlayerData != null && CityWar2Data.Instance.mPlayerData.isAvaterMove)
        {
            curMoveTime = Time.realtimeSinceStartup - CityWar2Data.Instance.mPlayerData.mLastWalkTime;
            if (curMoveTime > CityWar2PredefinedData.Instance.m_MoveTime)
            {
                // Finishing a leg drops the first entry, so the new front becomes the current
                // city. If more entries remain, AvaterMove is called from Idle to request the next
                // leg; otherwise the arrival is reported.
                CityWar2Data.Instance.mPlayerData.isAvaterMove = false;
                CityWar2Data.Instance.mPlayerData.mPathList.RemoveAt(0);
                CityWar2Data.Instance.mPlayerData.mCurPosCityID = (WorseInt)CityWar2Data.Instance.mPlayerData.mPathList[0];
                if (CityWar2Data.Instance.mPlayerData.mPathList.Count > 1)
                {
                    mLocalAvaterStatus = LocalAvaterStatus.Idle;
                    AvaterMove(CityWar2Data.Instance.mPlayerData.avaterMoveTargetCity);
                }
                else
                {
                    ReachCity((int)CityWar2Data.Instance.mPlayerData.mCurPosCityID);
                }
            }
            else
            {
                mLocalAvaterStatus = LocalAvaterStatus.Move;
                SetAvaterPos(CityWar2Data.Instance.mPlayerData.avaterMoveStartCity, CityWar2Data.Instance.mPlayerData.avaterMoveEndCity, curMoveTime / CityWar2PredefinedData.Instance.m_MoveTime);
            }
        }
    }

    /// <summary>
    /// Either reply sets Idle and snaps the avatar onto the current city.
    /// </summary>
    public void ReachCity(int cityID)
    {
        new ValvaTix.EvtCityWar2Reach(cityID, ReachCityCallBack);
    }

    public void ReachCityCallBack(bool ret)
    {
        if (ret)
        {
            mLocalAvaterStatus = LocalAvaterStatus.Idle;
            SetAvaterPos((int)CityWar2Data.Instance.mPlayerData.mCurPosCityID, (int)CityWar2Data.Instance.mPlayerData.mCurPosCityID, 0);
        }
        else
        {
            mLocalAvaterStatus = LocalAvaterStatus.Idle;
            SetAvaterPos((int)CityWar2Data.Instance.mPlayerData.mCurPosCityID, (int)CityWar2Data.Instance.mPlayerData.mCurPosCityID, 0);
        }
    }

    public void JoinCity(int cityID)
    {
        new ValvaTix.EvtCityWar2JoinCity(cityID, JoinCityCallBack);
    }


    /// <summary>
    /// On success it enters Choice, and stamping the poll time makes LateUpdate wait a full
    /// interval. The city status is then fetched as a first init.
    /// </summary>
    public void JoinCityCallBack(bool ret, int cityID)
    {
        if (ret)
        {
            mLocalAvaterStatus = LocalAvaterStatus.Choice;
            mLastUpdateChoiceTime = Time.time;
            GetCityStatus(cityID, true);
        }
    }

    private void RefreshCurrentCityStatus()
    {
        GetCityStatus((int)CityWar2Data.Instance.mPlayerData.mCurPosCityID, false);
    }

    public void LeftCity(int cityID)
    {
        new ValvaTix.EvtCityWar2LeftCity(cityID, LeftCityCallBack);
    }

    /// <summary>
    /// On success it returns to Idle and hides the info and battle-select panels.
    /// </summary>
    public void LeftCityCallBack(bool ret)
    {
        if (ret)
        {
            mLocalAvaterStatus = LocalAvaterStatus.Idle;
            m_PropRoot.SetActive(false);
            m_BattleSelect.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Places the player in a city at once, without a server request, then re-centres the view and
    /// the minimap avatar.
    /// </summary>
    public void ResponeOnCity(int cityID)
    {
        m_BattleSelect.gameObject.SetActive(false);
        CityWar2Data.Instance.mPlayerData.mCurPosCityID = (WorseInt)cityID;
        mLocalAvaterStatus = LocalAvaterStatus.Idle;
        FocusCity(cityID);
        SetAvaterPos((int)CityWar2Data.Instance.mPlayerData.mCurPosCityID, (int)CityWar2Data.Instance.mPlayerData.mCurPosCityID, 0);

        m_MiniMapPanel.UpdateAvatarPos();
    }

    public void GetCityStatus(int cityID, bool isFirstInit)
    {
        new ValvaTix.EvtCityWar2GetCity(cityID, GetCityStatusCallBack, isFirstInit);
    }

    /// <summary>
    /// Success shows battle select for the city and fades out the cloud. On first init the leave
    /// cooldown gets the full m_BattleLeftTime when the opposing side already has cards. Otherwise
    /// it is 0, which becomes -1 on the next tick and enables the button.
    /// </summary>
    public void GetCityStatusCallBack(bool ret, int cityID, bool isFirstInit)
    {
        if (ret)
        {
            //进入城市，，获取攻击和防御卡牌，主城信息
            m_BattleSelect.gameObject.SetActive(true);
            m_BattleSelect.Init(cityID);
            if (CloudFadeUI.instance.proressCloud.activeSelf)
            {
                CloudFadeUI.instance.FadeOut();
            }
            if (isFirstInit)
            {
                // 图标填充倒计时
                mLeftBattleTime = 0;
                if (CityWar2Data.Instance.mPlayerData.isAttackForce)
                {
                    if (CityWar2Data.Instance.mPlayerData.mDefenceCardList.Count > 0)
                    {
                        mLeftBattleTime = (int)CityWar2PredefinedData.Instance.m_BattleLeftTime;
                    }
                }
                else
                {
                    if (CityWar2Data.Instance.mPlayerData.mAttackCardList.Count > 0)
                    {
                        mLeftBattleTime = (int)CityWar2PredefinedData.Instance.m_BattleLeftTime;
                    }
                }
            }
            UpdateWarStatusCountdown();
        }
    }

    /// <summary>
    /// Linear scan on m_Data.mCityId. Returns null if mCities is unset or nothing matches; null
    /// entries are logged and skipped.
    /// </summary>
    public CW2City GetCityData(int cityID)
    {
        if (mCities == null)
        {
            __Debug_Flush__("mCities");
            return null;
        }
        foreach (CW2City city in mCities)
        {
            if (city == null)
            {
                __Debug_Flush__("city " + cityID + "," + object.ReferenceEquals(cityID, null));
            }
            else if (city.m_Data.mCityId == cityID)
            {
                return city;
            }
        }
        return null;
    }

    #region Create Elements

    /// <summary>
    /// Resets every connection sprite to the same default colour and clears each city's
    /// mReachPaths.
    /// </summary>
    public void InitConnections()
    {
        foreach (UISprite conn in mConnectionPath.Values)
        {
            conn.color = new Color(0.34f, 0.28f, 0.21f, 0.8f);
        }
        foreach (CW2City city in mCities)
        {
            city.m_Data.mReachPaths = null;
        }
    }

    /// <summary>
    /// Builds cities only when mCities is empty. Each city goes to index m_Id - 1, so ids must be
    /// unique and run from 1 to the count. Every city gets Init before any gets InitConnection.
    /// Connections and appearance are refreshed on every call.
    /// </summary>
    public void Load(float scale)
    {
        CW2WorldData data = CityWar2Data.Instance.mCurrentWorld;
        if (data != null)
        {
            __Debug_Push__(258);
            int count = data.mCities.Count;
            if (mCities == null || mCities.Length == 0)
            {
                mCities = new CW2City[count];
                __Debug_Push__(256);
                foreach (CW2CityData cityData in data.mCities.Values)
                {
                    int id = cityData.mPredefinedData.m_Id - 1;
                    mCities[id] = CocUIUtility.CreateInstance<CW2City>(m_PrefabCity, m_RootCity);
                    __Debug_Push__(id + 1);
                    mCities[id].m_Data = cityData;
                }
                for (int i2 = 0; i2 < count; i2++)
                {
                    mCities[i2].Init(this, scale);
                }

                for (int i2 = 0; i2 < count; i2++)
                {
                    mCities[i2].InitConnection();
                }
            }

            InitConnections();

            for (int i = 0; i < count; i++)
            {
                mCities[i].InitAppearance();
            }
        }
        else
        {
            __Debug_Push__(259);
        }
    }
    #endregion

    /// <summary>
    /// 150 minus seconds since the last attack: an attack 40 seconds ago gives 110, and the value
    /// is negative after 150 seconds.
    /// </summary>
    public int GetLastBattleTime()
    {
        return 150 - (int)(EFGlobal.ServerTimeStamp - CityWar2Data.Instance.mPlayerData.mLastAttackTime);
    }

    /// <summary>
    /// cityID must belong to a loaded city, since the result is dereferenced.
    /// </summary>
    public void UpdateCityAppearance(int cityID)
    {
        CW2City city = GetCityData(cityID);
        city.InitAppearance();
    }

}
