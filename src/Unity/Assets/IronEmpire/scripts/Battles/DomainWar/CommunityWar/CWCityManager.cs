/*
 * Runs the city war map screen. Init(worldId) either asks the server for cities, passing itself as
 * the callback, or loads the map texture, builds the cities through Load and centres the view on a
 * city the player holds. Load creates each CWCity in slot m_Id - 1, then runs Init, then
 * InitConnection, then InitAppearance on every city, because each pass needs the one before it
 * done for all cities. OnCityChange applies server pushes to the CWCityData and redraws the
 * affected cities. SelectCity keeps at most one city selected and fills the property panel.
 * LateUpdate refreshes the countdown, tax cooldown and shield timers about once a second.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ValvaTix;
using EZProtocol;
using ExitGames.Client.Photon;

public class CWCityManager : MonoBehaviour
{
    public CWCity m_PrefabCity;
    public Transform m_RootCity;
    public UISprite m_PrefabConnect;
    public Transform m_RootConnect;
    public float m_ConnectWidth;
    public CWCityOperationManager m_PrefabOperation;
    public Transform m_RootOperation;
    public UITexture m_TexMap;
    public BubbleUpEffect m_PrefabBubbleUpEffect;
    public Transform m_CityWarPanel;
    public UILabel m_LblCountdownPrefix;
    public UILabel m_LblCountdownValue;
    public UILabel m_LblCountdownSeason;
    public GameObject m_TaeRoot;
    public UILabel m_TaeGoldValue;
    public UILabel m_TaeFoodValue;
    public UILabel m_TaeRubyValue;
    public UITableLeft m_TaeTblTax;
    public UISprite m_BtnBgTaxAll;
    public GameObject m_LblTaxAll;
    public UILabel m_LblTaxAllCooldown;
    public GameObject m_PropRoot;
    public UILabel m_CityName;
    public UILabel m_CityTier;
    public UILabel m_CityDefenseValue;
    public UISprite m_CityDefenseProgress;
    public UILabel m_CpGoldValue;
    public UILabel m_CpFoodValue;
    public UILabel m_CpRubyValue;
    public UITable m_CpTblTax;
    public UILabel m_CityStatus;
    public UISprite m_CityStatusIcon;
    public CWUIPopup m_PopupCountdown;
    public CWUIPopup m_PopupWarLog;
    public CWUIPopup m_PopupWarRank;
    public RandCloud m_RandCloud;

    /// <summary>
    /// Road sprites keyed "lowId-highId". The same sprites are shared with the CWCity instances.
    /// </summary>
    [NonSerialized] public Dictionary<String, UISprite> mConnectionPath = new Dictionary<string, UISprite>();
    /// <summary>
    /// Indexed by predefined city id minus one.
    /// </summary>
    [NonSerialized] public CWCity[] mCities;
    private CWCity mSelectedCity;
    /// <summary>
    /// Time.time of the last one-second refresh. Init sets it to -5 so the first refresh happens at
    /// once.
    /// </summary>
    private float mLastUpdateStatusTime;
    /// <summary>
    /// When true, LateUpdate updates the tax-all cooldown label.
    /// </summary>
    private bool mIsTaxAllCooldown = false;
    /// <summary>
    /// Chat camera depth saved in OnEnable and restored in OnDisable.
    /// </summary>
    private float _chatCameraDepth;

    /// <summary>
    /// Clicking the selected city again, or passing null, clears the selection and closes the panel
    /// and operation menus. Otherwise the previous city is unselected and the new one fills the
    /// panel.
    /// </summary>
    public void SelectCity(CWCity city)
    {
        if (mSelectedCity != null)
        {
            mSelectedCity.OnUnselected();
            if (mSelectedCity == city)
            {
                mSelectedCity = null;
                m_PropRoot.SetActive(false);
                CWCityOperationManager.CloseAll();
                return;
            }
        }

        if (city != null)
        {
            CWCityOperationManager.OpenOrCreate(city, m_PrefabOperation, m_RootOperation);
            mSelectedCity = city;
            mSelectedCity.OnSelected();
            CWCityData data = city.m_Data;
            CWCityTierData tierData = data.mTierData;

            m_PropRoot.SetActive(true);
            m_CityName.text = data.Name;
            m_CityTier.text = data.TierName;

            // Red is 1 - p and green is p, and whichever is above 0.5 is capped at 0.5. For p =
            // 0.8 this gives (0.2, 0.5), and for p = 0.3 it gives (0.5, 0.3). Since red and green
            // add to 1, at most one of them can exceed 0.5.
            float defensePercent = ((float)data.mDefense / (float)tierData.m_MaxDefense);
            float colorRed = 1f - defensePercent;
            float colorGreen = defensePercent;
            if (colorRed > 0.5f)
            {
                colorRed = 0.5f;
            }
            else if (colorGreen > 0.5f)
            {
                colorGreen = 0.5f;
            }

            m_CityDefenseProgress.color = new Color(colorRed, colorGreen, 0f);
            m_CityDefenseProgress.fillAmount = defensePercent;
            m_CityDefenseValue.text = COCLocalization.L.CW_TXT_DEFENSE + " " + data.mDefense.ToString();

            if (data.IsProtected)
            {
                m_CityStatusIcon.enabled = true;
                m_CityStatusIcon.spriteName = "V2-Shield";
                m_CityStatusIcon.MakePixelPerfect();
                m_CityStatus.text = string.Empty;
            }
            else if (data.IsAttacked)
            {
                m_CityStatusIcon.enabled = true;
                m_CityStatusIcon.spriteName = "V2-Train";
                m_CityStatusIcon.MakePixelPerfect();
                m_CityStatus.text = string.Format(COCLocalization.L.MSG_CB_Error03, data.mAttacker == null ? string.Empty : data.mAttacker.mName);
            }
            else
            {
                m_CityStatusIcon.enabled = false;
                m_CityStatus.text = string.Empty;
            }


            // Resources with no matching product entry keep showing "0".
            m_CpGoldValue.text = "0";
            m_CpFoodValue.text = "0";
            m_CpRubyValue.text = "0";
            // Number of production ticks per day. An interval of 3600 gives 24, so a base of 12.5
            // shows floor(300) = 300.
            float count = 86400f / CityWarPredefinedData.Instance.m_ProductInterval;
            foreach (CWProductData product in tierData.m_Products)
            {
                // Only plain resource products count. Entries with an item id, and any other
                // resource type, are left out.
                if (string.IsNullOrEmpty(product.m_ItemId))
                {
                    switch (product.m_ResourceType)
                    {
                        case Resource.RESOURCE_Gold:
                            m_CpGoldValue.text = Mathf.FloorToInt(count * product.m_Base).ToString();
                            break;
                        case Resource.RESOURCE_Food:
                            m_CpFoodValue.text = Mathf.FloorToInt(count * product.m_Base).ToString();
                            break;
                        case Resource.RESOUECE_Red:
                            m_CpRubyValue.text = Mathf.FloorToInt(count * product.m_Base).ToString();
                            break;
                    }
                }
            }

            m_CpTblTax.Reposition();
        }
        else
        {
            mSelectedCity = null;
            m_PropRoot.SetActive(false);
            CWCityOperationManager.CloseAll();
        }
    }

    void OnReturnClick()
    {
        CityWarData.CityWarUIOpenState = 2;
        // The map is torn down in the callback once the cloud fade has covered the screen. The
        // delegate is cleared there so it fires only once.
        CloudFadeUI.instance.animEndDelegate = OnCloudFadedIn_Return;
        CloudFadeUI.instance.FadeIn();
    }

    void OnCloudFadedIn_Return()
    {
        CloudFadeUI.instance.animEndDelegate = null;
        // The texture is detached from the UITexture before Resources.UnloadAsset releases the
        // loaded map.
        System.Object tempTex = m_TexMap.mainTexture;
        m_TexMap.mainTexture = null;
        Resources.UnloadAsset((UnityEngine.Object)tempTex);

        gameObject.SetActive(false);
        BattleChooseUI.instance.OnCityWarReturn();
        CloudFadeUI.instance.FadeOut();
    }

    void OnCloseClick()
    {
        System.Object temp = m_TexMap.mainTexture;
        m_TexMap.mainTexture = null;
        Resources.UnloadAsset((UnityEngine.Object)temp);

        gameObject.SetActive(false);
        // Asks the parent to close, passing true.
        transform.parent.SendMessage("Close", true);
    }

    #region Chat_Camera_Depth
    void ChangeChatCameraDepth(float depth)
    {
        XCChatManager.instance.m_ChatCamera.depth = depth;
        // Re-sorts the NGUI cameras so that event handling follows the new depth.
        XCChatManager.instance.m_ChatCamera.gameObject.GetComponent<UICamera>().SortCamera();
    }
    #endregion

    public void OnMapClick()
    {
        SelectCity(null);
    }

    /// <summary>
    /// The last tax time is stored locally before the request, so the status refresh straight away
    /// shows the cooldown button. Constructing EvtCityWarTaxAll is the only step taken for the
    /// request, and the instance is not kept.
    /// </summary>
    void OnTaxAllClick()
    {
        if (CityWarData.Instance.mPlayerData.CanTaxAll)
        {
            CityWarData.Instance.mPlayerData.mLastTaxAllTime = EFGlobal.ServerTimeStamp;
            OnCityWarStatusChanged();
            new EvtCityWarTaxAll();
        }
    }

    /// <summary>
    /// Callback that may arrive after the object is destroyed. The Unity null check catches that
    /// case.
    /// </summary>
    public void OnTaxedAll(int eventScoreAdd)
    {
        if (this == null)
        {
            return;
        }
        if (eventScoreAdd == 0)
        {
            EFGlobal.instance.dialogUI.InitSimple(COCLocalization.L.CW_ERR_TAXNOTHING);
            return;
        }

        List<CWCity> lstCitiesOwnMine = new List<CWCity>();
        foreach (CWCity city in mCities)
        {
            CWCityData data = city.m_Data;
            // Score is shared among the player's own cities and non-NPC cities held by colleagues.
            if ((data.IsCollegueOccupied && !data.mIsNPC) || data.IsMine)
            {
                lstCitiesOwnMine.Add(city);
            }
        }

        int iScoreCount = lstCitiesOwnMine.Count;
        if (iScoreCount == 0)
        {
            return;
        }
        // Integer split with the remainder given to the first city. For example, 10 points over 3
        // cities show +4, +3, +3. Two points over 3 cities show +2 only, because cities with zero
        // get no bubble.
        int iPerCity = eventScoreAdd / iScoreCount;
        int iLeft = eventScoreAdd - iPerCity * iScoreCount;

        string score;
        string strPositive = "+" + iPerCity.ToString();
        Color color = new Color(1f, 0f, 0f);
        bool bFirst = true;
        foreach (CWCity city in lstCitiesOwnMine)
        {
            if (bFirst)
            {
                int iFirstCity = iPerCity + iLeft;
                score = (iFirstCity > 0) ? "+" + iFirstCity.ToString() : null;
                bFirst = false;
            }
            else
            {
                score = (iPerCity > 0) ? strPositive : null;
            }

            if (score != null)
            {
                BubbleUpEffect effect = CocUIUtility.CreateInstance<BubbleUpEffect>(
                    m_PrefabBubbleUpEffect,
                    m_RootOperation,
                    city.mCachedTransform.localPosition,
                    new Vector3(20f, 20f, 1f)
                    );
                effect.Init(score, color);
            }
        }
    }

    public void OnBuild(CWCity city, int defenseAdd)
    {
        BubbleUpEffect effect = CocUIUtility.CreateInstance<BubbleUpEffect>(
            m_PrefabBubbleUpEffect,
            m_RootOperation,
            city.mCachedTransform.localPosition,
            new Vector3(20f, 20f, 1f)
            );
        effect.Init("+" + defenseAdd.ToString(), new Color(0f, 1f, 0f));
    }

    /// <summary>
    /// Skipped outside play mode. Entering the map raises the chat camera to depth 5 and opens the
    /// city battle map on the socket when a message center exists.
    /// </summary>
    void OnEnable()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        _chatCameraDepth = XCChatManager.instance.m_ChatCamera.depth;
        ChangeChatCameraDepth(5f);
        XCSocketMessageCenter center = XCSocketMessageCenter.instance;
        if (center != null)
        {
            XCSocketMessageCenter.instance.OpenCityBattleMap();
        }
    }

    void OnDisable()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        // The battle map is closed only while the socket is connected.
        ChangeChatCameraDepth(_chatCameraDepth);
        XCSocketMessageCenter center = XCSocketMessageCenter.instance;
        if (center != null)
        {
            if (center.GetSocketStatus() == PeerStateValue.Connected)
            {
                center.CloseCityBattleMap();
            }
        }
   }

    /// <summary>
    /// Ignored until cities are loaded. GetCityData reports whether the city is on the loaded map.
    /// When it is not, only the data is updated and nothing is redrawn. int.Parse throws if city_id
    /// is not numeric.
    /// </summary>
    public void OnCityChange(CityInfo cityInfo)
    {
        if (mCities == null || mCities.Length == 0)
        {
            return;
        }

        int iCityId = int.Parse(cityInfo.city_id);
        CWCityData cityData;
        bool bSreenShow = CityWarData.GetCityData(iCityId, out cityData);
        if (cityData == null)
        {
            return;
        }

        CWCity city = bSreenShow ? mCities[cityData.mPredefinedData.m_Id - 1] : null;
        switch (cityInfo.access_type)
        {
            // Defense was built up: store the new values, redraw this city, and show a green
            // bubble for any gain.
            case 1:
                    {
                        int defensePrevious = cityData.mDefense;
                        cityData.mDefense = cityInfo.city_life;
                        cityData.mLastBuildTime = cityInfo.add_blood_time;
                        ++cityData.mBuildCount;

                        if (bSreenShow)
                        {
                            city.InitAppearance();
                            int defenseAdd = cityData.mDefense - defensePrevious;
                            if (defenseAdd > 0)
                            {
                                OnBuild(city, defenseAdd);
                            }
                        }

                        break;
                    }
            case 2:// 2 玩家城市信息变化 
                {
                    cityData.mOwner.mName = cityInfo.hold_name;
                    cityData.mOwner.mTownCenterLevel = cityInfo.hold_town_level;
                    cityData.mIsNPC = (cityInfo.is_npc == 1);
                    if (cityInfo.union_info == null)
                    {
                        cityData.mEmpire = null;
                    }
                    else
                    {
                        if (cityData.mEmpire == null)
                        {
                            cityData.mEmpire = new CWCityData.CWEmpire();
                        }
                        cityData.mEmpire.mId = cityInfo.union_info.union_id;
                        cityData.mEmpire.mName = cityInfo.union_info.union_name;
                        cityData.mEmpire.mBanner = cityInfo.union_info.union_flag;
                    }

                    if (bSreenShow)
                    {
                        // Ownership affects reach paths, so roads and reach data are reset and
                        // every city is redrawn.
                        InitConnections();

                        foreach (CWCity c in mCities)
                        {
                            c.InitAppearance();
                        }
                    }
                    break;
                }
            case 3:// 3 被攻击(开始攻击) 
                {

                    if (cityData.mAttacker == null)
                    {
                        cityData.mAttacker = new CWCityData.CWPlayer();
                    }
                    cityData.mAttacker.mName = cityInfo.attack_name;

                    cityData.mAttackStartTime = cityInfo.attack_time;

                    if (bSreenShow)
                    {
                        // Only the attacked city needs redrawing.
                        city.InitAppearance();
                    }
                    break;
                }
            // The attack has ended: the attacker name is cleared. When hold_flag is 1 the city
            // changed hands, and owner and union are updated as in case 2. Defense and shield are
            // always updated. An add_blood_time of -1 leaves the last build time as it was. Every
            // city is then redrawn.
            case 4:
                {
                    if (cityData.mAttacker != null)
                    {
                        cityData.mAttacker.mName = null;
                    }

                    if (cityInfo.hold_flag == 1)
                    {
                        cityData.mOwner.mName = cityInfo.hold_name;
                        cityData.mOwner.mTownCenterLevel = cityInfo.hold_town_level;
                        cityData.mIsNPC = (cityInfo.is_npc == 1);

                        if (cityInfo.union_info == null)
                        {
                            cityData.mEmpire = null;
                        }
                        else
                        {
                            if (cityData.mEmpire == null)
                            {
                                cityData.mEmpire = new CWCityData.CWEmpire();
                            }
                            cityData.mEmpire.mId = cityInfo.union_info.union_id;
                            cityData.mEmpire.mName = cityInfo.union_info.union_name;
                            cityData.mEmpire.mBanner = cityInfo.union_info.union_flag;
                        }
                        if (bSreenShow)
                        {
                            InitConnections();
                        }
                    }

                    cityData.mDefense = cityInfo.city_life;
                    cityData.mProtectedEndTime = cityInfo.shield_end_time;
                    if (cityInfo.add_blood_time != -1)
                    {
                        cityData.mLastBuildTime = cityInfo.add_blood_time;
                    }

                    if (bSreenShow)
                    {
                        foreach (CWCity c in mCities)
                        {
                            c.InitAppearance();
                        }
                    }
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Expects m_PopupWarLog to be a CWUIPopupWarLog.
    /// </summary>
    public void OnLogReceived(CWCity city)
    {
        (m_PopupWarLog as CWUIPopupWarLog).Init(city.m_Data, this);
    }

    /// <summary>
    /// Also used as the callback for the war time request. The tax panel only appears in Ready
    /// status when player data exists and ComputeTax returns values, read as gold, food and ruby.
    /// Any selection is cleared at the end.
    /// </summary>
    void OnCityWarStatusChanged()
    {
        if (this == null)
        {
            return;
        }
        switch (CityWarData.Instance.mStatus)
        {
            case CityWarData.Status.Disabled:
            case CityWarData.Status.Require:
            case CityWarData.Status.War:
                m_TaeRoot.SetActive(false);
                mIsTaxAllCooldown = false;
                break;
            case CityWarData.Status.Ready:
                {
                    CWPlayerData playerData = CityWarData.Instance.mPlayerData;
                    if (playerData == null)
                    {
                        m_TaeRoot.SetActive(false);
                        mIsTaxAllCooldown = false;
                    }
                    else
                    {
                        int[] taxes = playerData.ComputeTax();
                        m_TaeRoot.SetActive(taxes != null);
                        if (taxes != null)
                        {
                            m_TaeGoldValue.text = taxes[0].ToString();
                            m_TaeFoodValue.text = taxes[1].ToString();
                            m_TaeRubyValue.text = taxes[2].ToString();
                            m_TaeTblTax.Reposition();

                            // An orange button with a cooldown label sets mIsTaxAllCooldown, so
                            // LateUpdate ticks the label.
                            if (playerData.CanTaxAll)
                            {
                                m_BtnBgTaxAll.spriteName = "V2_BtnGreen";
                                m_LblTaxAllCooldown.gameObject.SetActive(false);
                                m_LblTaxAll.SetActive(true);
                                mIsTaxAllCooldown = false;
                            }
                            else
                            {
                                m_BtnBgTaxAll.spriteName = "V2_BtnOrange";
                                m_LblTaxAllCooldown.gameObject.SetActive(true);
                                m_LblTaxAll.SetActive(false);
                                mIsTaxAllCooldown = true;
                            }
                        }
                        else
                        {
                            mIsTaxAllCooldown = false;
                        }
                        break;
                    }
                }
                break;
        }

        if (mSelectedCity != null)
        {
            SelectCity(null);
        }
    }

    /// <summary>
    /// Runs at most once per second of Time.time. Disabled and Require show a fixed text and
    /// return. Ready and War show a prefix and then append the remaining time.
    /// </summary>
    void UpdateWarStatusCountdown()
    {
        float cur = Time.time;
        if (cur - mLastUpdateStatusTime >= 1f)
        {
            mLastUpdateStatusTime = cur;
            CityWarData warData = CityWarData.Instance;
            switch (warData.mStatus)
            {
                case CityWarData.Status.Disabled:
                    m_LblCountdownValue.text = COCLocalization.L.IET_REQ_CLOSED;
                    return;
                case CityWarData.Status.Require:
                    m_LblCountdownValue.text = COCLocalization.L.MSG_WAITING;
                    return;
                case CityWarData.Status.Ready:
                    m_LblCountdownValue.text = COCLocalization.L.CW_TXT_NEXTWAR;
                    break;
                case CityWarData.Status.War:
                    m_LblCountdownValue.text = COCLocalization.L.CW_TXT_ENDWAR;
                    break;
            }

            long now = EFGlobal.ServerTimeStamp;
            CityWarData data = warData as CityWarData;
            int remainingTime = (int)(data.mCurrentEndTime - now);
            // When the current phase is over, new war times are requested, with the status refresh
            // as the callback.
            if (remainingTime <= 0)
            {
                m_LblCountdownValue.text = COCLocalization.L.MSG_WAITING;
                new EvtCityWarRequestTime(OnCityWarStatusChanged);
            }
            else
            {
                m_LblCountdownValue.text += EFUtility.ConvertToStringShort(remainingTime);
            }

            remainingTime = (int)(data.mSeasonEndTime - now);
            if (remainingTime <= 0)
            {
                m_LblCountdownSeason.text = COCLocalization.L.MSG_WAITING;
            }
            else
            {
                m_LblCountdownSeason.text = string.Format(COCLocalization.L.CW_EndWar2, EFUtility.ConvertToString(remainingTime));
            }
        }
    }

    /// <summary>
    /// The one-second check has to come before UpdateWarStatusCountdown, which resets
    /// mLastUpdateStatusTime. Called first, that method would make this check fail on every tick.
    /// When the cooldown reaches zero, a full status refresh resets the button and clears the flag.
    /// </summary>
    void LateUpdate()
    {
        if (Time.time - mLastUpdateStatusTime >= 1f)
        {
            if (mIsTaxAllCooldown)
            {
                int remainingTime = (int)(CityWarData.Instance.mPlayerData.CanTaxAllRemainTime);
                if (remainingTime <= 0)
                {
                    OnCityWarStatusChanged();
                }
                else
                {
                    m_LblTaxAllCooldown.text = EFUtility.ConvertToStringShort(remainingTime);
                }
            }

            if (mSelectedCity != null)
            {
                CWCityData cityData = mSelectedCity.m_Data;
                if (cityData.IsProtected)
                {
                    // Fills the status text that SelectCity left empty for shielded cities with
                    // the shield time remaining.
                    m_CityStatus.text = EFUtility.ConvertToString((int)cityData.ProtectRemainTime);
                }
            }
        }


        UpdateWarStatusCountdown();
    }

    /// <summary>
    /// Expects m_Name in the form "a:b" and returns null for any other number of parts. With "*s"
    /// as the first part, the current server's name is used, so "*s:X" gives the server name plus
    /// the localized "CW_X".
    /// </summary>
    public static string GetWorldName(CWWorldPredefinedData worldPredefinedData)
    {
        string[] nameInParts = worldPredefinedData.m_Name.Split(':');
        if (nameInParts != null && nameInParts.Length == 2)
        {
            return string.Format(
                  COCLocalization.L.CW_WORLDNAME,
                  nameInParts[0] == "*s" ? EFUtility.GetServerName(XCPlayerManager.instance.Player.SERVER_ID) : COCLocalization.L.GetString(nameInParts[0]),
                  COCLocalization.L.GetString("CW_" + nameInParts[1])
                  );
        }

        return null;
    }

    internal void ShowLeaderboard()
    {
        (m_PopupWarRank as CWUIPopupRank).Init(this, -1);
    }

    /// <summary>
    /// The open state becomes 100 + worldId, so world 2 gives 102. An out-of-range id clears the
    /// current world and throws. Missing server or player data makes it request cities and call
    /// Init again with the same id.
    /// </summary>
    public void Init(int worldId)
    {
        CityWarData.CityWarUIOpenState = 100 + worldId;
        CityWarData cityWarData = CityWarData.Instance;

        CWWorldData worldData = null;
        if (worldId < 0 || worldId >= cityWarData.mWorlds.Length)
        {
            cityWarData.mCurrentWorld = null;
            throw new Exception("Wrong world " + worldId);
        }
        worldData = cityWarData.mWorlds[worldId];

        if (cityWarData.NeedServerData || cityWarData.mPlayerData == null || worldData == null)
        {
            m_RootCity.gameObject.SetActive(false);
            new EvtCityWarRequestCities(Init, worldId);
        }
        else
        {
            // Switching worlds destroys every city and road sprite, so Load rebuilds them from
            // scratch.
            if (cityWarData.mCurrentWorld != worldData)
            {
                // Reload
                if (mCities != null)
                {
                    foreach (CWCity city in mCities)
                    {
                        Destroy(city.gameObject);
                    }
                    mCities = null;
                }
                foreach(UISprite pathUI in mConnectionPath.Values)
                {
                    Destroy(pathUI.gameObject);
                }
                mConnectionPath.Clear();

                m_LblCountdownPrefix.text = GetWorldName(worldData.mWorldPredefinedData)  ;
            }

            cityWarData.mCurrentWorld = worldData;
            // The map fills a screen 640 units tall, with width set by the aspect ratio. At
            // 1136x640 the width is 1136, the city scale is 1136/1024 ≈ 1.11, and the height is
            // 1136 times m_MapRatio.
            float scalerMapUI = 640f / Screen.height * Screen.width;
            float scalerMap = scalerMapUI / 1024f;
            float heightMap = scalerMapUI * CityWarData.sPredefinedData.m_MapRatio;

            m_TexMap.mainTexture = Resources.Load<Texture2D>("UI/Map/MapCityWar");
            m_TexMap.cachedTransform.localScale = new Vector3(scalerMapUI, heightMap, 1f);
            m_TexMap.uvRect = new Rect(0f, 0f, 1f, (float)CityWarData.sPredefinedData.m_MapRatio);
            m_RandCloud.Begin(scalerMapUI, heightMap);

            m_RootCity.gameObject.SetActive(true);
            gameObject.SetActive(true);
            CWUIPopup.Popup(m_PopupCountdown);
            mSelectedCity = null;
            m_PropRoot.SetActive(false);
            CWCityOperationManager.CloseAll();

            // Read before Load, because Load fills mCities.
            bool bNeedInit = (mCities == null || mCities.Length == 0);
            Load(scalerMap);

            if (bNeedInit)
            {
                // A city the player owns wins at once. Otherwise the last colleague-held city
                // found is used. If there is none, a random height within the map is chosen.
                CWCity focusCity = null;
                foreach (CWCity city in mCities)
                {
                    if (city.m_Data.IsMine)
                    {
                        focusCity = city;
                        break;
                    }
                    else if (city.m_Data.IsCollegueOccupied)
                    {
                        focusCity = city;
                    }
                }

                UIPanel mapPanel = m_CityWarPanel.GetComponent<UIPanel>();
                mapPanel.clipping = UIDrawCall.Clipping.SoftClip;
                float y;
                if (focusCity != null)
                {
                    y = focusCity.mCachedTransform.localPosition.y;
                }
                else
                {
                    y = -UnityEngine.Random.Range(0f, scalerMapUI * CityWarData.sPredefinedData.m_MapRatio);
                }
                // The panel is shifted by -y and the clip is centred on y, so the chosen city ends
                // up centred vertically.
                m_CityWarPanel.localPosition = new Vector3(0, -y, 0);
                mapPanel.clipRange = new Vector4(0f, y, scalerMapUI, 640f);
            }

            UIDraggablePanel mapDraggable = m_CityWarPanel.GetComponent<UIDraggablePanel>();
            mapDraggable.RestrictWithinBounds(true);

            mLastUpdateStatusTime = -5f;
            new EvtCityWarRequestTime(OnCityWarStatusChanged);

            UpdateWarStatusCountdown();

            // The fade-out runs only if the cloud overlay is showing.
            if (CloudFadeUI.instance.proressCloud.activeSelf)
                CloudFadeUI.instance.FadeOut();
        }
    }

    /// <summary>
    /// Resets every road to the default brown and clears mReachPaths on each city's data, before
    /// the cities are redrawn from ReachPath.
    /// </summary>
    public void InitConnections()
    {
        foreach (UISprite pathUI in mConnectionPath.Values)
        {
            pathUI.color = new Color(0.34f, 0.28f, 0.21f, 0.8f);
        }

        foreach (CWCity city in mCities)
        {
            city.m_Data.mReachPaths = null;
        }
    }

    /// <summary>
    /// Does nothing when no world is current. Existing cities are reused, and only connections and
    /// appearance are refreshed. A new build assumes predefined ids run from 1 to the city count,
    /// because a gap would leave a null slot.
    /// </summary>
    public void Load(float scale)
    {
        CWWorldData currentWorld = CityWarData.Instance.mCurrentWorld;
        if (currentWorld != null)
        {
            int cityCount = currentWorld.mCities.Count;
            if (mCities == null || mCities.Length == 0)
            {
                mCities = new CWCity[cityCount];
                foreach (CWCityData cityData in currentWorld.mCities.Values)
                {
                    int iIndicies = cityData.mPredefinedData.m_Id - 1;

                    mCities[iIndicies] = CocUIUtility.CreateInstance<CWCity>(m_PrefabCity, m_RootCity);
                    mCities[iIndicies].m_Data = cityData;
                }

                // Every city must be created before any Init, since Init looks up neighbours in
                // mCities.
                for (int i = 0; i < cityCount; ++i)
                {
                    mCities[i].Init(this, scale);
                }

                for (int i = 0; i < cityCount; ++i)
                {
                    mCities[i].InitConnection();
                }
            }

            InitConnections();
            for (int i = 0; i < cityCount; ++i)
            {
                mCities[i].InitAppearance();
            }
        }
    }
}
