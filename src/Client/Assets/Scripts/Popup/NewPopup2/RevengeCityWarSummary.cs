/*
 * Defines the city-war request events. Each is a CommonWWWEvent bound to a server command: its
 * constructor adds request fields, and its response override reads the reply by result code.
 * Replies write into CityWar2Data.Instance and XCPlayerManager, set the local avatar state on
 * BattleChooseUI, and report success through a callback supplied by the caller. Failures show a
 * tip; for the city, time and power lookups they also fade the cloud screen and re-init
 * BattleChooseUI. EvtCityWar2BeginAttack stores the opponent GUID that EvtCityWar2EndAttack later
 * sends, so the two must run in that order.
 */
namespace ValvaTix
{
    using System.Collections;

    public class EvtCityWar2RequestCities : CommonWWWEvent
    {
        /// <summary>
        /// Called with 0, and only when the world data was built.
        /// </summary>
        private System.Action<int> mCallback = null;
        public EvtCityWar2RequestCities(System.Action<int> callback) : base("union.getPowerCities")
        {
            mCallback = callback;
        }

        /// <summary>
        /// Codes that are not listed do nothing, and the callback is not called.
        /// </summary>
        override protected void response(int code)
        {
            switch (code)
            {
                case 0:
                    {
                        CityWar2Data cwData = CityWar2Data.Instance;
                        // Records when the full city list was last fetched, in realtime seconds.
                        cwData.mLastRequestAllCitiesTime = UnityEngine.Time.realtimeSinceStartup;
                        // 世界資訊
                        ArrayList citiesStatus = GetArrayList("cities");
                        // Builds the world from the cities array. A null result leads to the error
                        // tip below instead of the callback.
                        CW2WorldData newWorld = cwData.InitWorldWithServerData(citiesStatus, 0);
                        // 自己資訊
                        Hashtable userData = GetHashtable("user");
                        // Player data is created on first use and then updated in place.
                        if (cwData.mPlayerData == null)
                        {
                            cwData.mPlayerData = new CW2PlayerData();
                        }
                        // Server status Fight maps to FightWaiting, Choice maps to Choice, and any
                        // other value maps to Idle.
                        cwData.mPlayerData.mServerPlayerStatus = (CW2PlayerData.CW2PlayerStatus)System.Convert.ToInt32(userData["status"]);
                        if (cwData.mPlayerData.mServerPlayerStatus == CW2PlayerData.CW2PlayerStatus.Fight)
                        {
                            BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus = CW2CityManager.LocalAvaterStatus.FightWaiting;
                        }
                        else if (cwData.mPlayerData.mServerPlayerStatus == CW2PlayerData.CW2PlayerStatus.Choice)
                        {
                            BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus = CW2CityManager.LocalAvaterStatus.Choice;

                        }
                        else
                        {
                            BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus = CW2CityManager.LocalAvaterStatus.Idle;
                        }

                        // rc_ts and ah_ts are kept as server timestamps, while mv_ts is converted
                        // below.
                        cwData.mPlayerData.mCurPosCityID = System.Convert.ToInt32(userData["pos"]);
                        cwData.mPlayerData.mLastRecoverHP = System.Convert.ToInt32(userData["hp"]);
                        cwData.mPlayerData.mLastRecoverTime = System.Convert.ToInt32(userData["rc_ts"]);
                        cwData.mPlayerData.mLastAttackTime = System.Convert.ToInt32(userData["ah_ts"]);
                        // Moves the server move time onto the realtime clock. With server time
                        // 5000 and mv_ts 4990, timeDelta is 10, so mLastWalkTime is 10 s before
                        // the current realtime. A future mv_ts is clamped to now.
                        float timeDelta = EFGlobal.ServerTimeStamp - System.Convert.ToInt32(userData["mv_ts"]);
                        if (timeDelta < 0f)
                        {
                            timeDelta = 0f;
                        }
                        cwData.mPlayerData.mLastWalkTime = UnityEngine.Time.realtimeSinceStartup - timeDelta;

                        // The path list starts with the current city, then the server path.
                        // Position 4 with path [7,9] gives [4,7,9]: the avatar moves from 4 toward
                        // 7, with final target 9. With an empty path the list holds only the
                        // current city, and the movement fields keep their earlier values.
                        ArrayList path = userData["path"] as ArrayList;
                        cwData.mPlayerData.mPathList.Clear();
                        cwData.mPlayerData.mPathList.Add(cwData.mPlayerData.mCurPosCityID);
                        for (int i = 0; i < path.Count; i++)
                        {
                            cwData.mPlayerData.mPathList.Add(System.Convert.ToInt32(path[i]));
                        }
                        if (cwData.mPlayerData.mPathList.Count > 1)
                        {
                            cwData.mPlayerData.isAvaterMove = true;
                            cwData.mPlayerData.avaterMoveTargetCity = cwData.mPlayerData.mPathList[cwData.mPlayerData.mPathList.Count - 1];
                            cwData.mPlayerData.avaterMoveStartCity = cwData.mPlayerData.mPathList[0];
                            cwData.mPlayerData.avaterMoveEndCity = cwData.mPlayerData.mPathList[1];
                        }

                        if (newWorld != null)
                        {
                            mCallback(0);
                        }
                        else
                        {
                            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_GetCitysError01);
                            CloudFadeUI.instance.FadeOut();
                            BattleChooseUI.instance.Init();
                        }
                    }
                    break;
                // -1 and -66 show their tips, and -2 shows the time left until power_ts. All three
                // fade out and re-init BattleChooseUI without calling the callback.
                case -1:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_GetCitysError01);
                    CloudFadeUI.instance.FadeOut();
                    BattleChooseUI.instance.Init();
                    break;
                case -2:
                    EFGlobal.instance.popupTips.PushTip(string.Format(COCLocalization.L.CW_GetCitysError02, EFUtility.ConvertToString(GetInteger("power_ts") - (int)EFGlobal.ServerTimeStamp)));
                    CloudFadeUI.instance.FadeOut();
                    BattleChooseUI.instance.Init();
                    break;
                case -66:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_ReachCityError66);
                    CloudFadeUI.instance.FadeOut();
                    BattleChooseUI.instance.Init();
                    break;
            }
        }
    }

    public class EvtCityWar2RequestTime : CommonWWWEvent
    {
        /// <summary>
        /// Invoked only when mWarStatus changes.
        /// </summary>
        private System.Action mCallback = null;
        public EvtCityWar2RequestTime(System.Action callback) : base("union.getPowerTimes")
        {
            mCallback = callback;
        }

        override protected void response(int code)
        {
            // The status fields and both end times are read and stored before the code is checked,
            // so they are written on failure too.
            CityWar2Data cwData = CityWar2Data.Instance;
            int status = GetInteger("status");
            int cwStatus = GetInteger("power_ts_status");
            cwData.mBattleEndTime = (System.Int64)GetLongInteger("end_ts");
            cwData.mWarEndTime = (System.Int64)GetLongInteger("power_ts");

            if (code == 0)
            {
                // power_ts_status -1 and 1 are refusals; 1 also shows the wait until power_ts.
                if (cwStatus == -1)
                {
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_GetCitysError01);
                    CloudFadeUI.instance.FadeOut();
                    BattleChooseUI.instance.Init();
                }
                else if (cwStatus == 1)
                {
                    EFGlobal.instance.popupTips.PushTip(string.Format(COCLocalization.L.CW_GetCitysError02, EFUtility.ConvertToString(GetInteger("power_ts") - (int)EFGlobal.ServerTimeStamp)));
                    CloudFadeUI.instance.FadeOut();
                    BattleChooseUI.instance.Init();
                }
                else if (cwData.mWarEndTime == -1)
                { // 您的服務器還不夠強大，暫時無法參加戰鬥.
                    // A power_ts of -1 marks the war as disabled. The callback fires only on that
                    // change; then the error tip, fade and re-init follow.
                    if (cwData.mWarStatus != CityWar2Data.Status.Disabled)
                    {
                        cwData.mWarStatus = CityWar2Data.Status.Disabled;
                        mCallback.Invoke();
                    }
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_GetCitysError01);
                    CloudFadeUI.instance.FadeOut();
                    BattleChooseUI.instance.Init();
                }
                else
                {
                    // status -1 means war and -2 means ready. Other values leave mWarStatus
                    // unchanged and skip the callback.
                    switch (status)
                    {
                        case -1:
                            // war
                            if (cwData.mWarStatus != CityWar2Data.Status.War)
                            {
                                cwData.mWarStatus = CityWar2Data.Status.War;
                                mCallback.Invoke();
                            }
                            break;
                        case -2:
                            // ready
                            if (cwData.mWarStatus != CityWar2Data.Status.Ready)
                            {
                                cwData.mWarStatus = CityWar2Data.Status.Ready;
                                mCallback.Invoke();
                            }
                            break;
                    }
                }
            }
            else
            {
                // A non-zero code fades out and re-inits BattleChooseUI, with no tip.
                CloudFadeUI.instance.FadeOut();
                BattleChooseUI.instance.Init();
            }
        }
    }

    public class EvtCityWar2BeginAttack : CommonWWWEvent
    {
        private System.Action<bool> mCallback = null;
        /// <summary>
        /// Kept so that a successful reply can store it as the opponent GUID.
        /// </summary>
        private string mOppID = null;
        public EvtCityWar2BeginAttack(int cityID, string defendId, System.Action<bool> callback) : base("union.attack")
        {
            mCallback = callback;
            AddData("city_id", cityID);
            AddData("defend_uid", defendId);
            mOppID = defendId;
            // The mask shown here is hidden as the first step of response, whatever the code.
            ProcessingMask.Show();
        }

        override protected void response(int code)
        {
            ProcessingMask.Hide();

            switch (code)
            {
                // Success stores both HP values and the opponent GUID, which EvtCityWar2EndAttack
                // then sends as defend_uid.
                case 0:
                    CityWar2Data.Instance.mPlayerData.mCurHP = GetInteger("hp");
                    CityWar2Data.Instance.mPlayerData.mEnemyHP = GetInteger("defend_hp");
                    XCPlayerManager.instance.Opponent.GUID = mOppID;
                    mCallback(true);
                    break;
                // -1 and -2 refresh the current city after the tip. Codes -1 to -4, -66 and -60
                // never call the callback; only unknown codes call it, with false.
                case -1:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_AttackCityError01);
                    BattleChooseUI.instance.m_CityWar2Root.UpdateCurrentCityNow(); // 時間到.戰爭期間失效!
                    break;
                case -2:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_AttackCityError02);
                    BattleChooseUI.instance.m_CityWar2Root.UpdateCurrentCityNow();  // 戰鬥中，主城狀態變更
                    break;
                case -3:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_LeftCityError01);  // 你的被打爛了，無法開戰
                    break;
                case -4:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_LeftCityError01);  // 你的被消滅了，無法開戰
                    break;
                case -66:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_ReachCityError66);
                    break;
                case -60:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_DisconnectWarning);
                    break;
                default:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_CB_ErrorD);
                    mCallback(false);
                    break;
            }
        }
    }

    public class EvtCityWar2EndAttack : CommonWWWEvent
    {
        private System.Action<bool> mCallback = null;
        public EvtCityWar2EndAttack(int attackScore, int defendScore, System.Action<bool> callback) : base("union.endPowerAttack")
        {
            mCallback = callback;
            // City and defender come from the current state: mCurPosCityID and the opponent GUID
            // stored by a successful EvtCityWar2BeginAttack.
            AddData("city_id", CityWar2Data.Instance.mPlayerData.mCurPosCityID);
            AddData("defend_uid", XCPlayerManager.instance.Opponent.GUID);
            AddData("attack_score", attackScore);
            AddData("defend_score", defendScore);
        }

        override protected void response(int code)
        {
            switch (code)
            {
                case 0:
                    // score holds the medals earned in this attack; total_score holds the new
                    // medal total.
                    CityWar2Data.Instance.mPlayerData.mGetMedal = GetInteger("score");
                    XCPlayerManager.instance.Player.CurMedalNum = GetInteger("total_score");
                    mCallback(true);
                    break;
                case -66:
                    // 提示物件不在原來的位置上，戰鬥結束。
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_ReachCityError66EA);
                    mCallback(false);
                    break;
                case -2:
                case -1:
                default:
                    mCallback(false);
                    break;
            }
            // Runs after the callback, for every code.
            ProcessingMask.Hide();
        }
    }

    public class EvtCityWar2GetPowers : CommonWWWEvent
    {
        private System.Action<bool> mCallback = null;
        public EvtCityWar2GetPowers(System.Action<bool> callback) : base("union.getPowers")
        {
            mCallback = callback;
        }

        override protected void response(int code)
        {
            switch (code)
            {
                case 0:
                    // The three-slot array is allocated once; its entries are replaced on each
                    // success.
                    if (CityWar2Data.Instance.forceData == null)
                    {
                        CityWar2Data.Instance.forceData = new ForceData[3];
                    }
                    ArrayList powers = GetArrayList("powers");

                    // Reads the first three powers entries in order, so the reply must hold at
                    // least three. Slot i gets force ID 10001 + i.
                    for (int i=0; i<3; ++i)
                    {
                        Hashtable power = powers[i] as Hashtable;
                        CityWar2Data.Instance.forceData[i] = new ForceData();
                        CityWar2Data.Instance.forceData[i].forceID = (EFObjectID)(10001 + i);
                        CityWar2Data.Instance.forceData[i].score = System.Convert.ToInt32(power["score"]);
                        CityWar2Data.Instance.forceData[i].status = (ForceStatus)System.Convert.ToInt32(power["status"]);
                    }
                    // u_power_id is offset by 10000, so u_power_id 2 gives 10002, the ID held by
                    // forceData[1].
                    CityWar2Data.Instance.mUnionForce = (EFObjectID)(10000 + GetInteger("u_power_id"));
                    mCallback(true);
                    break;
                case -1:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_GetCitysError01);
                    CloudFadeUI.instance.FadeOut();
                    BattleChooseUI.instance.Init();
                    break;
                case -2:
                    EFGlobal.instance.popupTips.PushTip(string.Format(COCLocalization.L.CW_GetCitysError02, EFUtility.ConvertToString(GetInteger("power_ts") - (int)EFGlobal.ServerTimeStamp)));
                    CloudFadeUI.instance.FadeOut();
                    BattleChooseUI.instance.Init();
                    break;
                default:
                    // Other codes report failure with no tip.
                    mCallback(false);
                    break;
            }
        }
    }

    public class EvtCityWar2AddPower : CommonWWWEvent
    {
        private System.Action<bool> mCallback = null;
        private EFObjectID mForceID = EFObjectID.FCID_NONE;
        public EvtCityWar2AddPower(EFObjectID forceID, int score, System.Action<bool> callback) : base("union.addPower")
        {
            ProcessingMask.Show();
            // FCID_ONE sends type 1, FCID_TWO sends type 2, and any other ID, FCID_NONE included,
            // sends type 3.
            int type = 0;
            if (forceID == EFObjectID.FCID_ONE)
            {
                type = 1;
            }
            else if (forceID == EFObjectID.FCID_TWO)
            {
                type = 2;
            }
            else
            {
                type = 3;
            }
            mForceID = forceID;
            AddData("type", type);
            AddData("score", score);
            mCallback = callback;
        }

        override protected void response(int code)
        {
            ProcessingMask.Hide();
            switch (code)
            {
                case 0:

                    // On success the chosen force becomes the player's FORCE_ID, and the socket is
                    // told about the join before the callback runs.
                    XCPlayerManager.instance.Player.FORCE_ID = mForceID;
                    XCSocketMessageCenter.instance.SendJoinForce();
                    mCallback(true);
                    break;
                // Code 66 shows the reach-city tip. Every other non-zero code shows the general
                // join error.
                case 66:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_ReachCityError66);
                    mCallback(false);
                    break;
                default:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_JoinPowerErrorAll);
                    mCallback(false);
                    break;
            }
        }
    }
}
