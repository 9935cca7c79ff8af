/*
 * Wraps each server action in its own event class derived from CommonWWWEvent. The constructor
 * passes an action name to the base, packs parameters with AddData, stores a caller callback and,
 * in most classes, shows ProcessingMask. The matching response(int code) hides that mask first,
 * then switches on the reply code. On 0 it reads reply fields with GetInteger, GetLongInteger or
 * GetArrayList, writes them into shared singletons such as CityWar2Data.Instance,
 * CityWarData.Instance, XCPlayerManager and the BattleChooseUI city war root, and then runs the
 * callback. Negative codes mostly push a localized tip, and several of them leave the callback
 * unrun.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ValvaTix
{
    /// <summary>
    /// Reads the planned path from CityWar2Data.Instance.mPlayerData.mPathList when the event is
    /// built, not when it is sent. Element 0 is the start and the rest is the route. For a list of
    /// 5, 8, 12 this sends start_pos 5 and path [8, 12], and mCityID becomes 5. The list must hold
    /// at least one entry, because element 0 is read without a check.
    /// </summary>
    public class EvtCityWar2Move : CommonWWWEvent
    {
        /// <summary>
        /// Gets true only on code 0. On code -60 it is not run at all.
        /// </summary>
        System.Action<bool> mCallback;

        /// <summary>
        /// Holds the start city, not the destination. The success branch refreshes this city's data
        /// and appearance.
        /// </summary>
        int mCityID;

        public EvtCityWar2Move(System.Action<bool> callback)
            : base("union.move")
        {
            ArrayList pathList = new ArrayList();
            // Starts at 1 so the start city is sent only as start_pos and never repeated inside
            // path.
            for (int i = 1; i < CityWar2Data.Instance.mPlayerData.mPathList.Count; i++)
            {
                pathList.Add(CityWar2Data.Instance.mPlayerData.mPathList[i]);
            }
            AddData("path", pathList);
            AddData("start_pos", CityWar2Data.Instance.mPlayerData.mPathList[0]);
            mCallback = callback;
            mCityID = CityWar2Data.Instance.mPlayerData.mPathList[0];
        }

        protected override void response(int code)
        {
            switch (code)
            {
                case 0:
                    // Stores the returned status and power_id for the start city before asking the
                    // root to redraw it. The caller hears of success only after both steps.
                    CityWar2Data.Instance.UpdateCityWithServerData(mCityID, base.GetInteger("status"), base.GetInteger("power_id"));
                    BattleChooseUI.instance.m_CityWar2Root.UpdateCityAppearance(mCityID);
                    mCallback(true);
                    break;

                case -6:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_MoveCityError04);
                    mCallback(false);
                    break;

                case -66:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_ReachCityError66);
                    mCallback(false);
                    break;

                // Shows a disconnect tip and returns without running the callback. A caller
                // waiting on the result gets nothing for this code.
                case -60:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_DisconnectWarning);
                    break;

                default:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_MoveCityErrorAll);
                    mCallback(false);
                    break;
            }
        }
    }

    //第四版 占领区域 参数 人物最后驻扎的地图id
    public class EvtCityWar2Reach : CommonWWWEvent
    {
        /// <summary>
        /// Gets true only on code 0. Code -66 leaves it unrun and starts a retry through the dialog
        /// instead.
        /// </summary>
        System.Action<bool> mCallback;

        /// <summary>
        /// The city asked for. On success this id is updated and redrawn.
        /// </summary>
        int mCityID;

        public EvtCityWar2Reach(int cityID, System.Action<bool> callback)
            : base("union.reach")
        {
            AddData("city_id", cityID);
            mCallback = callback;
            mCityID = cityID;
        }

        protected override void response(int code)
        {
            switch (code)
            {
                case 0:
                    CityWar2Data.Instance.UpdateCityWithServerData(mCityID, base.GetInteger("status"), base.GetInteger("power_id"));
                    BattleChooseUI.instance.m_CityWar2Root.UpdateCityAppearance(mCityID);
                    mCallback(true);
                    break;

                // Codes -3 and -4 share one tip. These codes and -5 also replace the local
                // mCurPosCityID with the server's "pos" value, cast to WorseInt, so later moves
                // start from where the server says the player is.
                case -3:
                case -4:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_ReachCityError0304);
                    CityWar2Data.Instance.mPlayerData.mCurPosCityID = (WorseInt)base.GetInteger("pos");
                    mCallback(false);
                    break;

                case -5:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_ReachCityError05);
                    CityWar2Data.Instance.mPlayerData.mCurPosCityID = (WorseInt)base.GetInteger("pos");
                    mCallback(false);
                    break;

                case -66:
                    // Shows a simple dialog rather than a tip and leaves mCallback unrun. When the
                    // dialog answers, ServerBusyCallBack starts a new reach.
                    EFGlobal.instance.dialogUI.InitSimple(ServerBusyCallBack, COCLocalization.L.CW_ReachCityError66);
                    break;

                default:     // -60 超时
                    // Reports failure without any tip.
                    mCallback(false);
                    break;
            }
        }

        /// <summary>
        /// Ignores ret, so either dialog answer retries. It reaches the city held in mCurPosCityID,
        /// cast back to int, and does not reuse the mCityID of this request.
        /// </summary>
        void ServerBusyCallBack(bool ret)
        {
            BattleChooseUI.instance.m_CityWar2Root.ReachCity((int)CityWar2Data.Instance.mPlayerData.mCurPosCityID);
        }
    }

    //第四版 加入阵营
    public class EvtCityWar2JoinCity : CommonWWWEvent
    {
        /// <summary>
        /// Receives a success flag plus the city id that was asked for, so one handler can serve
        /// requests for several cities.
        /// </summary>
        System.Action<bool, int> mCallback;

        int mCity;

        /// <summary>
        /// Shows the mask here. response hides it before anything else, so the mask stays up until
        /// a reply is handled.
        /// </summary>
        public EvtCityWar2JoinCity(int cityId, System.Action<bool, int> callback)
            : base("union.joinCity")
        {
            mCallback = callback;
            AddData("city_id", cityId);
            mCity = cityId;
            ProcessingMask.Show();
        }

        protected override void response(int code)
        {
            ProcessingMask.Hide();

            switch (code)
            {
                case 0:
                    mCallback(true, mCity);
                    break;

                case -4:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_JoinCityError04);
                    mCallback(false, mCity);
                    break;

                case -66:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_ReachCityError66);
                    mCallback(false, mCity);
                    break;

                case -60:
                    // Disconnect gives only a tip. The callback is not run for this code.
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_DisconnectWarning);
                    break;

                default:
                    mCallback(false, mCity);
                    break;
            }
        }
    }

    //第四版 退出地图
    public class EvtCityWar2LeftCity : CommonWWWEvent
    {
        /// <summary>
        /// Gets true only on code 0. Code -60 does not run it.
        /// </summary>
        System.Action<bool> mCallback;

        int mCityID;

        public EvtCityWar2LeftCity(int cityId, System.Action<bool> callback)
            : base("union.leftCity")
        {
            mCallback = callback;
            AddData("city_id", cityId);
            mCityID = cityId;
            ProcessingMask.Show();
        }

        protected override void response(int code)
        {
            ProcessingMask.Hide();

            switch (code)
            {
                // Stores the returned status and power_id for the left city. Unlike the move and
                // reach events, this branch does not ask the root to redraw the city.
                case 0:
                    CityWar2Data.Instance.UpdateCityWithServerData(mCityID, base.GetInteger("status"), base.GetInteger("power_id"));
                    mCallback(true);
                    break;

                case -1:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_LeftCityError01);
                    mCallback(false);
                    break;

                case -2:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_LeftCityError02);
                    mCallback(false);
                    break;

                case -66:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_ReachCityError66);
                    mCallback(false);
                    break;

                case -60:
                    // As in the other events, disconnect shows a tip without running the callback.
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_DisconnectWarning);
                    break;

                default:
                    mCallback(false);
                    break;
            }
        }

    }
    //第四版 获取地图信息
    public class EvtCityWar2GetCity : CommonWWWEvent
    {
        /// <summary>
        /// Receives the success flag, the requested city id and the first-init flag. The flag is
        /// passed back unchanged so the caller can tell a first load from a refresh.
        /// </summary>
        System.Action<bool, int, bool> mCallback;

        int mCityID;

        bool mIsFirstInit;

        /// <summary>
        /// Shows the mask at construction. Each reply branch runs only after response has hidden
        /// it.
        /// </summary>
        public EvtCityWar2GetCity(int cityId, System.Action<bool, int, bool> callback, bool isFirtInit)
            : base("union.getCityById")
        {
            mCallback = callback;
            AddData("city_id", cityId);
            mCityID = cityId;
            mIsFirstInit = isFirtInit;
            ProcessingMask.Show();
        }

        protected override void response(int code)
        {
            ProcessingMask.Hide();

            switch (code)
            {
                case 0:
                    // Rebuilds the defender list "ph" from scratch. The local player's entry,
                    // matched by uid against Player.GUID, goes to index 0 and the others keep
                    // server order. For ph = [A, Me, B] the list becomes [Me, A, B].
                    CityWar2Data.Instance.mPlayerData.mDefenceCardList.Clear();
                    ArrayList tPhArray = GetArrayList("ph");
                    for (int i = 0; i < tPhArray.Count; i++)
                    {
                        Hashtable tDetailDic = tPhArray[i] as Hashtable;
                        BattleWaitData tData = new BattleWaitData();
                        tData.uid = tDetailDic["uid"] as string;
                        tData.name = tDetailDic["nickname"] as string;
                        tData.logoID = (EFObjectID)Convert.ToInt32(tDetailDic["head"]);
                        // Force ids are stored as 10000 plus the server's power_id, so power_id 3
                        // becomes 10003. The leaderboard request below subtracts the same 10000
                        // before sending.
                        tData.forceID = (EFObjectID)(10000 + Convert.ToInt32(tDetailDic["power_id"]));
                        tData.exp = Convert.ToInt32(tDetailDic["exp"]);
                        tData.HP = Convert.ToInt32(tDetailDic["hp"]);
                        tData.isAttackForce = false;
                        if (tData.uid == XCPlayerManager.instance.Player.GUID)
                        {
                            CityWar2Data.Instance.mPlayerData.mDefenceCardList.Insert(0, tData);
                        }
                        else
                        {
                            CityWar2Data.Instance.mPlayerData.mDefenceCardList.Add(tData);
                        }
                    }

                    // Rebuilds the attacker list "pa" the same way, with isAttackForce set to
                    // true. The local player is again moved to the front.
                    CityWar2Data.Instance.mPlayerData.mAttackCardList.Clear();
                    ArrayList tPaArray = GetArrayList("pa");
                    for (int i = 0; i < tPaArray.Count; i++)
                    {
                        Hashtable tDetailDic = tPaArray[i] as Hashtable;
                        BattleWaitData tData = new BattleWaitData();
                        tData.uid = tDetailDic["uid"] as string;
                        tData.name = tDetailDic["nickname"] as string;
                        tData.logoID = (EFObjectID)Convert.ToInt32(tDetailDic["head"]);
                        tData.forceID = (EFObjectID)(10000 + Convert.ToInt32(tDetailDic["power_id"]));
                        tData.exp = Convert.ToInt32(tDetailDic["exp"]);
                        tData.HP = Convert.ToInt32(tDetailDic["hp"]);
                        tData.isAttackForce = true;
                        if (tData.uid == XCPlayerManager.instance.Player.GUID)
                        {
                            CityWar2Data.Instance.mPlayerData.mAttackCardList.Insert(0, tData);
                        }
                        else
                        {
                            CityWar2Data.Instance.mPlayerData.mAttackCardList.Add(tData);
                        }
                    }

                    // tHasPlayer records whether any "vs" pairing involves the local player on
                    // either side, as uid or as d_uid. Such pairings go to the front of
                    // mFightCardList.
                    bool tHasPlayer = false;
                    CityWar2Data.Instance.mPlayerData.mFightCardList.Clear();
                    ArrayList tVsArray = GetArrayList("vs");
                    for (int i = 0; i < tVsArray.Count; i++)
                    {
                        Hashtable tDetailDic = tVsArray[i] as Hashtable;
                        BattleFightData tData = new BattleFightData();
                        tData.uid = tDetailDic["uid"] as string;
                        tData.name = tDetailDic["nickname"] as string;
                        tData.logoID = (EFObjectID)Convert.ToInt32(tDetailDic["head"]);
                        tData.forceID = (EFObjectID)(10000 + Convert.ToInt32(tDetailDic["power_id"]));
                        tData.exp = Convert.ToInt32(tDetailDic["exp"]);
                        tData.eUid = tDetailDic["d_uid"] as string;
                        tData.eName = tDetailDic["d_nickname"] as string;
                        tData.eLogoID = (EFObjectID)Convert.ToInt32(tDetailDic["d_head"]);
                        tData.eForceID = (EFObjectID)(10000 + Convert.ToInt32(tDetailDic["d_power_id"]));
                        tData.eExp = Convert.ToInt32(tDetailDic["d_exp"]);
                        if (tData.uid == XCPlayerManager.instance.Player.GUID || tData.eUid == XCPlayerManager.instance.Player.GUID)
                        {
                            CityWar2Data.Instance.mPlayerData.mFightCardList.Insert(0, tData);
                            tHasPlayer = true;
                        }
                        else
                        {
                            CityWar2Data.Instance.mPlayerData.mFightCardList.Add(tData);
                        }
                    }
                    // A pairing with the player keeps FightWaiting when it is already set and
                    // otherwise switches to BeAttack. With no such pairing the status resets to
                    // Choice, even if it was FightWaiting before.
                    if (tHasPlayer)
                    {
                        if (BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus != CW2CityManager.LocalAvaterStatus.FightWaiting)
                        {
                            BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus = CW2CityManager.LocalAvaterStatus.BeAttack;
                        }
                        else
                        {
                            BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus = CW2CityManager.LocalAvaterStatus.FightWaiting;
                        }
                    }
                    else
                    {
                        BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus = CW2CityManager.LocalAvaterStatus.Choice;
                    }

                    // Uses the overload that takes only power_id. The city data is then read back
                    // through GetCityData, and the player counts as a defender only when that
                    // city's mForceID equals the player's FORCE_ID.
                    CityWar2Data.Instance.UpdateCityWithServerData(mCityID, GetInteger("power_id"));
                    if (BattleChooseUI.instance.m_CityWar2Root.GetCityData(mCityID).m_Data.mForceID ==
                        XCPlayerManager.instance.Player.FORCE_ID)
                    {
                        CityWar2Data.Instance.mPlayerData.isAttackForce = false;
                    }
                    else
                    {
                        CityWar2Data.Instance.mPlayerData.isAttackForce = true;
                    }
                    // Stores the totals as the server sends them. They are separate from the list
                    // lengths above.
                    CityWar2Data.Instance.mPlayerData.mAttackCount = GetInteger("pa_cnt");
                    CityWar2Data.Instance.mPlayerData.mDefenceCount = GetInteger("ph_cnt");
                    // Time.time is recorded here, so the root can measure how long ago the choice
                    // data was refreshed.
                    BattleChooseUI.instance.m_CityWar2Root.mLastUpdateChoiceTime = Time.time;
                    mCallback(true, mCityID, mIsFirstInit);
                    break;

                // Code -1 stores the last recovered hp and its rc_ts time, then hands the server's
                // "pos" to ResponeOnCity. The callback is not run on this path.
                case -1:
                    CityWar2Data.Instance.mPlayerData.mLastRecoverHP = GetInteger("hp");
                    CityWar2Data.Instance.mPlayerData.mLastRecoverTime = GetLongInteger("rc_ts");
                    BattleChooseUI.instance.m_CityWar2Root.ResponeOnCity(GetInteger("pos"));
                    break;

                default:
                    // Any other code reports failure and echoes the city id and the first-init
                    // flag.
                    mCallback(false, mCityID, mIsFirstInit);
                    break;
            }
        }

    }

    //第四版 回血
    public class EvtRecoverHp : CommonWWWEvent
    {
        /// <summary>
        /// Gets true only on code 0. On -60 it is not run.
        /// </summary>
        System.Action<bool> mCallback;

        public EvtRecoverHp(System.Action<bool> callback)
            : base("union.recoverHp")
        {
            mCallback = callback;
            ProcessingMask.Show();
        }

        protected override void response(int code)
        {
            ProcessingMask.Hide();

            switch (code)
            {
                case 0:
                    // Replaces the gem count with the server's value. The recovered hp and its
                    // timestamp are stored before the two root refreshes, so those refreshes are
                    // asked for only after the data is in place.
                    XCPlayerManager.instance.Player.InitGem(base.GetInteger("gem"));
                    CityWar2Data.Instance.mPlayerData.mLastRecoverHP = (WorseInt)base.GetInteger("hp");
                    CityWar2Data.Instance.mPlayerData.mLastRecoverTime = base.GetLongInteger("rc_ts"); ;
                    BattleChooseUI.instance.m_CityWar2Root.UpdateStatusNow();
                    BattleChooseUI.instance.m_CityWar2Root.UpdateChoiceCityMyHp();
                    mCallback(true);
                    break;

                case -66:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_ReachCityError66);
                    mCallback(false);
                    break;

                case -60:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_DisconnectWarning);
                    break;

                default:
                    // Unknown codes show the generic recover tip and report failure.
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_RecoverHpError);
                    mCallback(false);
                    break;
            }
        }
    }

    //第四版 阵营任务内容
    public class EvtGetPowerTask : CommonWWWEvent
    {
        System.Action<bool> mCallback;

        public EvtGetPowerTask(System.Action<bool> callback)
            : base("union.getPowerTasks")
        {
            mCallback = callback;
            ProcessingMask.Show();
        }

        protected override void response(int code)
        {
            ProcessingMask.Hide();

            switch (code)
            {
                case 0:
                    // Stays 0 when the task list is empty, because "score" is read only when at
                    // least one task exists. Every task then receives the same score as its
                    // curMedal.
                    int tCurMedal = 0;
                    ArrayList tTasks = GetArrayList("tasks");
                    if (tTasks.Count > 0)
                    {
                        tCurMedal = GetInteger("score");
                    }

                    // Clears and refills CityWar2Data.Instance.Tasks in place instead of assigning
                    // a new list. Code that holds this list object sees the new content.
                    List<ForceTaskData> tTargetList = CityWar2Data.Instance.Tasks;
                    tTargetList.Clear();
                    for (int i = 0; i < tTasks.Count; i++)
                    {
                        Hashtable tDetailDic = tTasks[i] as Hashtable;
                        ForceTaskData tData = new ForceTaskData();
                        // Reads raw values through WWWMessage.GetInteger rather than
                        // Convert.ToInt32. Task force ids get the same 10000 offset as the city
                        // war cards.
                        tData.cityID = WWWMessage.GetInteger(tDetailDic["id"]);
                        tData.curStatus = (TaskStatus)WWWMessage.GetInteger(tDetailDic["status"]);
                        tData.curForce = (EFObjectID)(10000 + WWWMessage.GetInteger(tDetailDic["power_id"]));
                        tData.curMedal = tCurMedal;
                        tTargetList.Add(tData);
                    }
                    mCallback(true);
                    break;

                default:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_GetPowerTaskError);
                    mCallback(false);
                    break;
            }
        }
    }

    //第四版 阵营任务领奖
    public class EvtRewardTask : CommonWWWEvent
    {
        System.Action<bool> mCallback;

        /// <summary>
        /// The task id is sent under the key "city_id".
        /// </summary>
        public EvtRewardTask(int taskID, System.Action<bool> callback)
            : base("union.rewardTask")
        {
            AddData("city_id", taskID);
            mCallback = callback;
            ProcessingMask.Show();
        }

        protected override void response(int code)
        {
            ProcessingMask.Hide();

            switch (code)
            {
                case 0:
                    // Success stores only event_score in EmpireTaskExtraData. Other player totals
                    // are left untouched.
                    int tCurEventScore = GetInteger("event_score");
                    EmpireTaskExtraData.Instance.EventScore = tCurEventScore;
                    mCallback(true);
                    break;

                default:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_RewardTaskError);
                    mCallback(false);
                    break;
            }
        }

    }

    //军团排行榜
    public class EvtGetUnionLeadboard : CommonWWWEvent
    {
        /// <summary>
        /// On success it receives a newly built list. On failure it receives null, so callers must
        /// check the flag before using the list.
        /// </summary>
        System.Action<bool, List<UnionRankData>> mCallback;

        EFObjectID mForceID;

        public EvtGetUnionLeadboard(EFObjectID forceID, System.Action<bool, List<UnionRankData>> callback)
            : base("union.getUnionLeadboard")
        {
            mForceID = forceID;
            // Undoes the 10000 offset, so forceID 10002 sends power_id 2.
            int forceValue = (int)mForceID - 10000;
            AddData("power_id", forceValue);
            mCallback = callback;
            ProcessingMask.Show();
        }

        protected override void response(int code)
        {
            ProcessingMask.Hide();

            switch (code)
            {
                case 0:
                    ArrayList tRankArr = GetArrayList("unions");
                    // A new list is built for each reply, in the order the server sends the
                    // unions.
                    List<UnionRankData> tTargetList = new List<UnionRankData>();
                    for (int i = 0; i < tRankArr.Count; i++)
                    {
                        Hashtable tDetailDic = tRankArr[i] as Hashtable;
                        UnionRankData tData = new UnionRankData();
                        tData.unionLevel = Convert.ToInt32(tDetailDic["level"]);
                        tData.unionFlag = Convert.ToInt32(tDetailDic["flag"]);
                        tData.unionScore = Convert.ToInt32(tDetailDic["score"]);
                        tData.unionID = tDetailDic["union_id"] as string;
                        tData.unionName = tDetailDic["name"] as string;
                        tData.serverIndex = Convert.ToInt32(tDetailDic["server_id"]);
                        
                        // "caesar" is optional. When it is absent, bossName keeps its default.
                        if (tDetailDic.ContainsKey("caesar"))
                        {
                            tData.bossName = tDetailDic["caesar"] as string;
                        }
                        tTargetList.Add(tData);
                    }
                    mCallback(true, tTargetList);
                    break;
                default:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_GetUnionLeadboardError);
                    mCallback(false, null);
                    break;
            }
        }

    }

    //第四版 科技升级
    public class EvtUnionSkillLevelUp : CommonWWWEvent
    {
        /// <summary>
        /// Receives the tech type that was asked for, so one handler can serve several upgrades.
        /// </summary>
        System.Action<bool, EmpireTeckType> mCallback;

        EmpireTeckType mTeckType;

        public EvtUnionSkillLevelUp(EmpireTeckType teckType, int level, System.Action<bool, EmpireTeckType> callback)
            : base("union.skillLevelUp")
        {
            mTeckType = teckType;
            // Sends the enum's integer value as the id and the level as given by the caller.
            AddData("id", (int)mTeckType);
            AddData("level", level);
            mCallback = callback;
            ProcessingMask.Show();
        }

        protected override void response(int code)
        {
            ProcessingMask.Hide();

            switch (code)
            {
                case 0:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_TeckLevelUpSuccess, Color.green);

                    // Success overwrites the guild donation total with "contributes" and the force
                    // medal count with "score".
                    XCPlayerManager.instance.Player.GuildInfo.empireDonate = GetInteger("contributes");
                    XCPlayerManager.instance.guildDetail.ForceMedalNum = GetInteger("score");
                    mCallback(true, mTeckType);
                    break;

                default:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_TeckLevelUpFail);
                    mCallback(false, mTeckType);
                    break;
            }
        }
    }

    //第四版  捐赠资源
    public class EvtUnionDonate : CommonWWWEvent
    {
        /// <summary>
        /// The callback arguments are resource type, new resource amount, force donation
        /// ("contributes") and union donation ("contribute"), in that order.
        /// </summary>
        System.Action<EFPurchaseType, int, int, int> mCallback;

        public EvtUnionDonate(EFPurchaseType resType, int num, System.Action<EFPurchaseType, int, int, int> callback)
            : base("union.contribute")
        {
            // Gold sends type 1 and Food sends type 2. Any other resource sends no "type" field at
            // all.
            if (resType == EFPurchaseType.Gold)
            {
                AddData("type", 1);
            }
            else if (resType == EFPurchaseType.Food)
            {
                AddData("type", 2);
            }
            AddData("value", num);
            mCallback = callback;
            ProcessingMask.Show();
        }

        protected override void response(int code)
        {
            ProcessingMask.Hide();

            switch (code)
            {
                case 0:
                    EFPurchaseType tResType = EFPurchaseType.Gold;
                    int tRes = 0;
                    int tUnionDonate = 0;
                    int tForceDonate = 0;
                    // The reply carries either gold or oil, and oil maps back to Food. If neither
                    // key is present the callback gets Gold with an amount of 0.
                    if (mResponseData.ContainsKey("gold"))
                    {
                        tRes = base.GetInteger("gold");
                        tResType = EFPurchaseType.Gold;
                    }
                    else if (mResponseData.ContainsKey("oil"))
                    {
                        tRes = base.GetInteger("oil");
                        tResType = EFPurchaseType.Food;
                    }
                    tUnionDonate = base.GetInteger("contribute");
                    tForceDonate = base.GetInteger("contributes");
                    // The callback runs before the success tip. Failure codes only show a tip and
                    // never run the callback.
                    mCallback(tResType, tRes, tForceDonate, tUnionDonate);
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_DonateSuccess);
                    break;

                default:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_DonateResourceError);
                    break;
            }
        }
    }

    //第四版 购买物品
    public class EvtUnionBuyItem : CommonWWWEvent
    {
        /// <summary>
        /// The callback gets true, the reply's "num" and a medal figure. It is run only on success.
        /// </summary>
        System.Action<bool, int, int> mCallback;

        public EvtUnionBuyItem(int shopCode, System.Action<bool, int, int> callback)
            : base("union.buyItem")
        {
            AddData("shop_code", shopCode);
            mCallback = callback;
            ProcessingMask.Show();
        }

        protected override void response(int code)
        {
            ProcessingMask.Hide();

            switch (code)
            {
                case 0:
                    int tLastSell = base.GetInteger("num");
                    int tLastMedal = base.GetInteger("contribute");
                    // The medal figure ends as "contribute" when that key is present. Otherwise it
                    // is "medal" when that key is present.
                    if (mResponseData.ContainsKey("contribute"))
                    {
                        tLastMedal = base.GetInteger("contribute");
                    }
                    else if (mResponseData.ContainsKey("medal"))
                    {
                        tLastMedal = base.GetInteger("medal");
                    }
                    if (mResponseData.ContainsKey("items"))
                    {
                        // When the reply lists items, this event is handed to CollectLoots so they
                        // are taken into the inventory before the callback runs.
                        XCItemDataManager.CollectLoots(this);
                    }
                    mCallback(true, tLastSell, tLastMedal);
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_BuyEmpireItemSuccess, Color.green);
                    break;

                // Codes -66 and -5, and every unknown code, show a tip only and leave the callback
                // unrun.
                case -66:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_ReachCityError66);
                    break;

                case -5:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_BagFullHint);
                    break;

                default:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_BuyEmpireItemError);
                    break;
            }
        }


    }

    //第四版 解锁
    public class EvtUnionUnlockItem : CommonWWWEvent
    {
        System.Action<bool, int, int> mCallback;

        public EvtUnionUnlockItem(int shopCode, System.Action<bool, int, int> callback)
            : base("union.unlockItem")
        {
            AddData("shop_code", shopCode);
            mCallback = callback;
            ProcessingMask.Show();
        }

        protected override void response(int code)
        {
            ProcessingMask.Hide();

            switch (code)
            {
                case 0:
                    // Success passes "num" and "contributes" to the callback. Failure shows a tip
                    // only and does not run the callback.
                    int tSell = GetInteger("num");
                    int tDonate = GetInteger("contributes");
                    mCallback(true, tSell, tDonate);
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_UnlockEmpireItemSuccess, Color.green);
                    break;

                default:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_UnlockEmpireItemError);
                    break;
            }
        }
    }


    public class EvtRewardOnline : CommonWWWEvent
    {
        System.Action<bool, int> mCallback;

        public EvtRewardOnline(int step, System.Action<bool, int> callback)
            : base("api.rewardOnline")
        {
            // The server's stage is one above the caller's step, so step 0 sends stage 1.
            AddData("stage", step + 1);
            mCallback = callback;
            ProcessingMask.Show();
        }

        protected override void response(int code)
        {
            ProcessingMask.Hide();
            switch (code)
            {
                case 0:
                    // The callback receives the reply's "gem" value. Failure only shows a tip.
                    int tCursor = GetInteger("gem");
                    mCallback(true, tCursor);
                    break;

                default:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IET_ET_EM_CLAIM);
                    break;
            }
        }
    }


    /////////////////////////////////////////////////////////////////////////////////////////////////////////////

    public class EvtAnswerLantern : CommonWWWEvent
    {
        System.Action mCallback;
        /// <summary>
        /// Holds the items from the last reply that contained any. It stays null when the reply had
        /// no "items".
        /// </summary>
        List<Item> gainItems = null;

        /// <summary>
        /// The two constructors differ only in the answer type, int or string. Both send it under
        /// "answer".
        /// </summary>
        public EvtAnswerLantern(int index, int answer, System.Action callback)
            : base("item.answer")
        {
            AddData("id", index);
            AddData("answer", answer);
            mCallback = callback;
            ProcessingMask.Show();
        }

        public EvtAnswerLantern(int index, string answer, System.Action callback)
            : base("item.answer")
        {
            AddData("id", index);
            AddData("answer", answer);
            mCallback = callback;
            ProcessingMask.Show();
        }

        protected override void response(int code)
        {
            ProcessingMask.Hide();

            switch (code)
            {
                case 0:
                    // Any received items are shown in the item popup and then each one is
                    // registered through setRecvItem.
                    if (RecvData.ContainsKey("items"))
                    {
                        gainItems = XCItemDataManager.Instance.deserializeItems(RecvData["items"]);
                        EFGlobal.instance.popupItems.pushItems(gainItems, COCLocalization.L.ITEM_Lantern_AnswerOK, 2f);

                        foreach (Item item in gainItems)
                        {
                            XCItemDataManager.Instance.setRecvItem(item);
                        }
                    }

                    // When the reply carries a score, the success tip includes it through the
                    // format string. Otherwise a plain success tip is shown.
                    if (RecvData.ContainsKey("score"))
                    {
                        EFGlobal.instance.popupTips.PushTip(string.Format(COCLocalization.L.ITEM_Lantern_AnswerOKScore, Convert.ToInt32(RecvData["score"])), Color.green);
                    }
                    else
                    {
                        EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_Lantern_AnswerOK, Color.green);
                    }
                    break;

                case -2:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_BagFullHint);
                    break;

                case -3:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_Lantern_AnswerWrong);
                    break;

                default:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_Lantern_AnswerFail);
                    break;
            }

            // Runs after the switch for every reply code, success or not, and receives no result.
            // The caller must learn the outcome from other state.
            mCallback();
        }
    }

    //英雄升星
    public class EvtUpdateHeroStar : CommonWWWEvent
    {
        System.Action<bool> mCallback;

        public EvtUpdateHeroStar(EFObjectID heroID, string itemID, System.Action<bool> callback)
            : base("api.updateHeroStar")
        {
            // Sends the hero id as its integer value and the guid of the item spent.
            AddData("hero_id", (int)heroID);
            AddData("item_guid", itemID);
            mCallback = callback;
            ProcessingMask.Show();
        }

        protected override void response(int code)
        {
            ProcessingMask.Hide();
            switch (code)
            {
                case 0:
                    // When the reply returns the item, it is rebuilt through ItemReflector and
                    // passed to removeItemWithCheck to update the local inventory. Failure shows a
                    // tip only and does not run the callback.
                    if (RecvData.ContainsKey("item"))
                    {
                        Item tItem = null;
                        Hashtable tItemData = null;
                        tItemData = RecvData["item"] as Hashtable;
                        tItem = ItemReflector.getCustomObjectFromJsonData<Item>(tItemData);
                        XCItemDataManager.Instance.removeItemWithCheck(tItem);
                    }
                    mCallback(true);
                    break;

                default:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.HM_UpStarFail);
                    break;
            }
        }
    }

    //解锁英雄
    public class EvtUnlockHero : CommonWWWEvent
    {
        System.Action<bool> mCallback;

        public EvtUnlockHero(EFObjectID heroID, string itemID, System.Action<bool> callback)
            : base("api.unlockHero")
        {
            AddData("hero_id", (int)heroID);
            AddData("item_guid", itemID);
            ProcessingMask.Show();
            mCallback = callback;
        }

        protected override void response(int code)
        {
            ProcessingMask.Hide();
            switch (code)
            {
                case 0:
                    // Same item handling as the star upgrade. The callback is run only on success.
                    if (RecvData.ContainsKey("item"))
                    {
                        Item tItem = null;
                        Hashtable tItemData = null;
                        tItemData = RecvData["item"] as Hashtable;
                        tItem = ItemReflector.getCustomObjectFromJsonData<Item>(tItemData);
                        XCItemDataManager.Instance.removeItemWithCheck(tItem);
                    }
                    mCallback(true);
                    break;

                default:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.HM_UnlockFail);
                    break;
            }
        }
    }

    /// <summary>
    /// Fills CityWarData.Instance, which is separate from the CityWar2Data used by the classes
    /// above. The callback receives the world id that was requested.
    /// </summary>
    public class EvtCityWarRequestCities : CommonWWWEvent
    {
        System.Action<int> mCallback;
        int mWorldId;
        public EvtCityWarRequestCities(System.Action<int> callback, int worldId)
            : base("union.getAllCities")
        {
            mCallback = callback;
            mWorldId = worldId;
            AddData("map", worldId);
        }

        protected override void response(int code)
        {
            switch (code)
            {
                case 0:
                    CityWarData tVars = CityWarData.Instance;
                    // Records realtimeSinceStartup as the time of the last full city request.
                    tVars.mLastRequestAllCitiesTime = Time.realtimeSinceStartup;
                    ArrayList tArray = GetArrayList("cities");
                    // Builds the world for mWorldId from "cities". The result may be null, which
                    // the player branch below treats as having no occupied city.
                    CWWorldData world = tVars.InitWorldWithServerData(tArray, mWorldId);

                    ArrayList tPlayer = GetArrayList("player");
                    // Creates the player data only when none exists yet, so fields this reply does
                    // not set keep their earlier values.
                    tVars.mPlayerData = tVars.mPlayerData ?? new CWPlayerData();
                    // No player entry, or no world, clears the occupied city and sets its id to
                    // -1.
                    if (tPlayer.Count == 0 || world == null)
                    {
                        tVars.mPlayerData.mOccupiedCity = null;
                        tVars.mPlayerData.mOccupiedCityId = -1;
                    }
                    else
                    {
                        // The player array is positional: [0] occupied city id, [1] last tax time,
                        // [2] last attack time. A city id of 0 also means no city.
                        int city = WWWMessage.GetInteger(tPlayer[0]);
                        if (city == 0)
                        {
                            tVars.mPlayerData.mOccupiedCity = null;
                            tVars.mPlayerData.mOccupiedCityId = -1;
                        }
                        else
                        {
                            tVars.mPlayerData.mOccupiedCityId = city;
                            // When the id is not in world.mCities, TryGetValue sets the out value
                            // to its default. The id can then be set while mOccupiedCity is null.
                            world.mCities.TryGetValue(tVars.mPlayerData.mOccupiedCityId, out tVars.mPlayerData.mOccupiedCity);
                        }
                        tVars.mPlayerData.mLastTaxAllTime = WWWMessage.GetLongInteger(tPlayer[1]);
                        tVars.mPlayerData.mLastAttackTime = WWWMessage.GetLongInteger(tPlayer[2]);
                    }
                    mCallback(mWorldId);
                    break;

                case -1:
                    // Code -1 asks for a reset with an error message. Any other non-zero code is
                    // ignored and the callback is not run.
                    EFGlobal.instance.MessageNeedReset(COCLocalization.L.WM_EXPECTION_ERROR);
                    break;
            }
        }
    }

    public class EvtCityWarBuild : CommonWWWEvent
    {
        CWCity mCity;
        /// <summary>
        /// Holds the build cost captured when the request is made, so a refund gives back that
        /// amount even if the city's cost changes later.
        /// </summary>
        WorseInt mCostGold;

        public EvtCityWarBuild(CWCity city)
            : base("union.addCityLife")
        {
            mCity = city;
            mCostGold = (WorseInt)city.m_Data.BuildCostGold;
            AddData("city_id", city.m_Data.mCityId);
        }

        protected override void response(int code)
        {
            // The build scene manager is fetched before the switch because every failure branch
            // uses it to refund gold.
            XCBuildSceneManager instance = EFCamera.instance.buildSceneManager;

            switch (code)
            {
                case 0:
                    EvtCmdCall custom = new EvtCmdCall();
                    // The custom command is pushed only when setData(false) returns true.
                    if (custom.setData(false))
                    {
                        WorseAgent.PushMessage(custom);
                    }
                    CWCityData data = mCity.m_Data;
                    // Keeps the old defense so the gain can be worked out after the server value
                    // replaces it.
                    int oldDef = data.mDefense;

                    data.mDefense = GetInteger("curr_life");
                    data.mLastBuildTime = GetLongInteger("time");
                    // The build count is increased locally instead of being read from the reply.
                    data.mBuildCount++;
                    mCity.InitAppearance();

                    // With an old defense of 40 and curr_life 55, add is 15 and OnBuild is called.
                    // A gain of zero or less skips it.
                    int add = data.mDefense - oldDef;
                    if (add > 0)
                    {
                        mCity.mManager.OnBuild(mCity, add);
                    }
                    break;

                case -1://操作异常
                    // Each code from -1 to -5 gives mCostGold back through ChangeResource with the
                    // same purchase source and then shows its own tip. Any other code does
                    // nothing.
                    instance.ChangeResource(Resource.RESOURCE_Gold, (int)mCostGold, (int)XCPurchaseEventManager.PurchaseSource.CONST_PURCHASE_SOURCE_MINEFIELDRECOVE, true);
                    EFGlobal.instance.popupTips.PushTipDefault(COCLocalization.L.MSG_CB_Error01);
                    break;

                case -2://城池生命值已满
                    instance.ChangeResource(Resource.RESOURCE_Gold, (int)mCostGold, (int)XCPurchaseEventManager.PurchaseSource.CONST_PURCHASE_SOURCE_MINEFIELDRECOVE, true);
                    EFGlobal.instance.popupTips.PushTipDefault(COCLocalization.L.CW_ERR_BUILDFULL);
                    break;
                case -3://建造时间未到，无法再修复
                    instance.ChangeResource(Resource.RESOURCE_Gold, (int)mCostGold, (int)XCPurchaseEventManager.PurchaseSource.CONST_PURCHASE_SOURCE_MINEFIELDRECOVE, true);
                    // Formats the cooldown message with an empty string instead of a remaining
                    // time.
                    EFGlobal.instance.popupTips.PushTipDefault(string.Format(COCLocalization.L.MSG_CB_Error03, string.Empty));
                    break;
                case -4://时间错误
                    instance.ChangeResource(Resource.RESOURCE_Gold, (int)mCostGold, (int)XCPurchaseEventManager.PurchaseSource.CONST_PURCHASE_SOURCE_MINEFIELDRECOVE, true);
                    EFGlobal.instance.popupTips.PushTipDefault(COCLocalization.L.MSG_CB_Error04);
                    break;
                case -5://生命值过低
                    instance.ChangeResource(Resource.RESOURCE_Gold, (int)mCostGold, (int)XCPurchaseEventManager.PurchaseSource.CONST_PURCHASE_SOURCE_MINEFIELDRECOVE, true);
                    EFGlobal.instance.popupTips.PushTipDefault(COCLocalization.L.MSG_CB_Error05);
                    break;
            }
        }
    }
}
