/*
 * Collects every locally changed piece of player state into one command-call request and applies
 * the server's reply. SetData walks the dirty flags and lists on the player, achievements, items,
 * heroes and the training queue. It copies each changed value into the send table and clears its
 * mark so the value goes out once. GetData checks the reply code, training result, shield items
 * and gem total, and resets the client through MessageNeedReset when the server rejects the data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValvaTix;
using COCLocalization;

public class EvtCmdCall : WWWMessage
{
    private const string api_name = "api.cmdsCall";

    public EvtCmdCall()
    {
    }

    /// <summary>
    /// With isQuit the request also carries quit=1. The return value is whether SetData found
    /// changed state; false means the message holds only api_name, client and ct, plus geu when
    /// present.
    /// </summary>
    public bool setData(bool isQuit = false)
    {
        AddData("api_name", api_name);
        if (isQuit)
            AddData("quit", 1);
        return SetData(SendData);
    }

    /// <summary>
    /// Sends only tutorial progress, and only when its flag is set. The flag is cleared here, so a
    /// later SetData won't send it again; when the flag is clear, nothing is added and the method
    /// returns false.
    /// </summary>
    public bool setDataDurTutorial()
    {
        PlayerData playerData = XCPlayerManager.instance.Player;
        if (playerData.NeedUpdateTutorial)
        {
            AddData("api_name", api_name);

            AddData("tutorial", playerData.GetTutorial());
            playerData.NeedUpdateTutorial = false;
            return true;
        }
        return false;
    }

    public bool getData()
    {
        return GetData(RecvData);
    }

    /// <summary>
    /// Each block follows one rule: if a value or list is dirty, add it under its key, clear the
    /// mark and set needSave. Marks are cleared when the data is copied, not when the reply
    /// arrives.
    /// </summary>
    internal static bool SetData(Hashtable sendData)
    {
        bool needSave = false;
        XCPlayerManager instance = XCPlayerManager.instance;
        MePlayerData playerData = instance.Player;

        // client and ct are always added and don't set needSave. Hashtable.Add throws on a
        // duplicate key, so the table passed in must not already hold any key this method adds.
        sendData.Add("client", "1");
        sendData.Add("ct", (int)EFGlobal.ServerTimeStamp);


        if (playerData.deleteBuildingList.Count > 0)
        {
            // The delete list is copied into a new ArrayList before it is cleared, so the sent
            // list is not emptied along with it.
            sendData.Add("build_ids", new ArrayList(playerData.deleteBuildingList));
            playerData.deleteBuildingList.Clear();
            needSave = true;
        }

        // Only the "map" entry of the saved building table is sent, as build_list.
        Hashtable buildHash = XCDataManager.instance.SaveToString(false, true);
        if (buildHash != null && buildHash.Count > 0)
        {
            sendData.Add("build_list", buildHash["map"]);
            needSave = true;
        }

        //prepare mission data
        ArrayList achDataList = new ArrayList();
        // Each dirty achievement becomes a table of id, completed step and raw current value, and
        // its dirty mark is cleared.
        foreach (AchievementBasePreData getData in AchievementPreData.sInstance.data)
        {
            if (getData.IsDirty)
            {
                ArrayList t = achDataList;
                t.Add(new Hashtable {
                        { "id" , getData.Id },
                        { "compelete_lv" , (int)getData.CompletedStep },
                        { "value" , getData.RawCurrentValue } });
                getData.IsDirty = false;
            }
        }
        if (achDataList.Count > 0)
        {
            sendData.Add("mission_list", achDataList);
            needSave = true;
        }

        if (playerData.NeedUpdateShieldEndTime)
        {
            sendData.Add("timestamp", playerData.GetShieldTime());
            playerData.NeedUpdateShieldEndTime = false;
            needSave = true;
        }

        ArrayList data = new ArrayList();
        foreach (EFItem item in instance.items.itemData)
        {
            if (item.isDirty)
            {
                data.Add((int)item.objectID);
                item.isDirty = false;
            }
        }
        if (data.Count > 0)
        {
            sendData.Add("item_list", data);
            needSave = true;
        }

        if (playerData.NeedUpdateNickName)
        {
            sendData.Add("nickname", playerData.GetNickName());
            playerData.NeedUpdateNickName = false;
            needSave = true;
        }

        if (playerData.NeedUpdateGem)
        {
            // The gem change is sent only when GetAddGem is nonzero, followed by SetCheckGem;
            // GetData later compares the server total against GetCheckGem. The flag is cleared
            // even when the change is zero, and that case doesn't count as a save.
            if (playerData.GetAddGem() != 0)
            {
                sendData.Add("gem", playerData.GetAddGem());
                playerData.SetCheckGem();
                needSave = true;
            }
            playerData.NeedUpdateGem = false;
        }

        if (playerData.NeedUpdateFood)
        {
            sendData.Add("oil", playerData.GetFood());
            playerData.NeedUpdateFood = false;
            needSave = true;
        }

        if (playerData.NeedUpdateGold)
        {
            sendData.Add("gold", playerData.GetGold());
            playerData.NeedUpdateGold = false;
            needSave = true;
        }

        if (playerData.NeedUpdateExp)
        {
            sendData.Add("exp", playerData.GetExp());
            playerData.NeedUpdateExp = false;
            needSave = true;
        }

        if (playerData.NeedUpdateAcheivePoint)
        {
            sendData.Add("achieve_point", playerData.GetAcheivePoint());
            playerData.NeedUpdateAcheivePoint = false;
            needSave = true;
        }

        if (playerData.NeedUpdateCastleStatus)
        {
            sendData.Add("castle", playerData.GetCastleStatus());
            playerData.NeedUpdateCastleStatus = false;
            needSave = true;
        }

        if (playerData.NeedUpdateSoldierLevel)
        {
            string strSoldierLevel = string.Empty;
            // Joins thirteen soldier levels for object IDs 202 through 214 with ';'. The last
            // index skips the separator, giving 13 values and 12 semicolons, such as "3;1;...;2".
            for (int i = 0; i < 13; ++i)
            {
                if (i == 12)
                    strSoldierLevel += playerData.GetSoldierLevel((EFObjectID)(202 + i)).ToString();
                else
                    strSoldierLevel = strSoldierLevel + playerData.GetSoldierLevel((EFObjectID)(202 + i)).ToString() + ";";
            }
            sendData.Add("solider_levels", strSoldierLevel);
            playerData.NeedUpdateSoldierLevel = false;
            needSave = true;
        }

        if (playerData.NeedUpdateMagicLevel)
        {
            string strMagicLevel = string.Empty;
            // Same format for four magic levels, object IDs 801 through 804, for example
            // "2;1;1;3".
            for (int i = 0; i < 4; ++i)
            {
                if (i == 3)
                    strMagicLevel += playerData.GetMagicLevel((EFObjectID)(801 + i)).ToString();
                else
                    strMagicLevel = strMagicLevel + playerData.GetMagicLevel((EFObjectID)(801 + i)).ToString() + ";";
            }
            sendData.Add("maglvs", strMagicLevel);
            playerData.NeedUpdateMagicLevel = false;
            needSave = true;
        }

        if (playerData.NeedUpdateNatureUpdateTime)
        {
            sendData.Add("obstacle_update_ts", (long)playerData.GetNatureTime());
            playerData.NeedUpdateNatureUpdateTime = false;
            needSave = true;
        }

        if (playerData.NeedUpdateTownCenterLevel)
        {
            sendData.Add("town", playerData.GetTownCenterLevel());
            playerData.NeedUpdateTownCenterLevel = false;
            needSave = true;
        }

        if (playerData.NeedUpdateTutorial)
        {
            sendData.Add("tutorial", playerData.GetTutorial());
            playerData.NeedUpdateTutorial = false;
            needSave = true;
        }

        if (playerData.NeedUpdateTryOption)
        {
            sendData.Add("fmt", playerData.GetTryOption());
            playerData.NeedUpdateTryOption = false;
            needSave = true;
        }

        //hero
        data = new ArrayList();
        // Each dirty hero is sent in full: level, slots, hp, exp, recovery start, defence position
        // and PvP fields. Level, hp, exp and recovery start are cast to int.
        foreach (HeroData hero in playerData.heroDict.Values)
        {
            if (hero.IsDirty)
            {
                Hashtable item = new Hashtable();
                item["hero_id"] = hero.objectID;
                item["level"] = (int)hero.level;
                item["slot_index"] = hero.slotIndex;
                item["slot_attack_index"] = hero.slotAttackIndex;
                item["hp"] = (int)hero.hp;
                item["exp"] = (int)hero.exp;
                item["recover_start_time"] = (int)hero.recoverStartTime;
                item["position"] = hero.defencePos;
                item["pvp_pos"] = hero.PvPPos;
                item["pvp_id"] = hero.PvPFormID;

                data.Add(item);
                hero.IsDirty = false;
            }
        }
        if (data.Count != 0)
        {
            sendData.Add("hero_list", data);
            needSave = true;
        }

        EFGameManager gameInst = EFGameManager.instance;
        List<ArmyDataEx2> trainData = gameInst.mTrainDataList;
        int trainListCount = trainData.Count;
        data = new ArrayList();

        // These three flags go into the "tr" list as bare type codes, ahead of any grouped queue
        // entries, and are cleared here.
        if (gameInst.mNeedUpdateTrainLevel)
        {
            data.Add((int)ArmyDataEx2.DataType.TrainMaxLevel);
            gameInst.mNeedUpdateTrainLevel = false;
        }

        if (gameInst.mNeedUpdateFinishArmy)
        {
            data.Add((int)ArmyDataEx2.DataType.FinishArmyNum);
            gameInst.mNeedUpdateFinishArmy = false;
        }

        if (gameInst.mNeedUpdateFinishMagic)
        {
            data.Add((int)ArmyDataEx2.DataType.FinishMagicNum);
            gameInst.mNeedUpdateFinishMagic = false;
        }

        if (trainListCount > 0)
        {
            Training magic = gameInst.magicTrain;
            Training army = gameInst.armyTrain;

            // Adjacent queue entries with the same mDateType merge into one sub-list: the type,
            // then per entry an optional position, avatar id and count. Example with types A, A,
            // B: at i=0 entries 0 and 1 are collected, B at j=2 closes the list and sets i=1, so
            // ++i resumes at 2. At i=2, j hits the last entry, which stores [B, id, num] and sets
            // i=2, ending the loop. Same-type entries that aren't adjacent give separate
            // sub-lists.
            for (int i = 0; i < trainListCount; ++i)
            {
                ArmyDataEx2 firstItem = trainData[i];
                ArrayList subTrainData = new ArrayList();

                subTrainData.Add((int)firstItem.mDateType);
                for (int j = i; j < trainListCount; ++j)
                {
                    ArmyDataEx2 secondItem = trainData[j];
                    if (firstItem.mDateType != secondItem.mDateType)
                    {
                        data.Add(subTrainData);
                        i = j - 1;
                        break;
                    }
                    else
                    {
                        // For the four remove types, a queue position looked up from the slot id
                        // comes before each avatar id. This range test relies on those types
                        // having contiguous enum values from RemoveFromTemple to
                        // RemoveFromTrainBuf.
                        if ((int)firstItem.mDateType >= (int)ArmyDataEx2.DataType.RemoveFromTemple
                        && (int)firstItem.mDateType <= (int)ArmyDataEx2.DataType.RemoveFromTrainBuf)
                        {
                            switch (secondItem.mDateType)
                            {
                                case ArmyDataEx2.DataType.RemoveFromTemple:
                                    subTrainData.Add(magic.GetTrainListPos(secondItem.mSlotID));
                                    break;
                                case ArmyDataEx2.DataType.RemoveFromTempleBuf:
                                    subTrainData.Add(magic.GetBufferListPos(secondItem.mSlotID));
                                    break;
                                case ArmyDataEx2.DataType.RemoveFromTrain:
                                    subTrainData.Add(army.GetTrainListPos(secondItem.mSlotID));
                                    break;
                                case ArmyDataEx2.DataType.RemoveFromTrainBuf:
                                    subTrainData.Add(army.GetBufferListPos(secondItem.mSlotID));
                                    break;

                            }
                        }

                        // Avatar ids are converted with TID_C2S before sending.
                        subTrainData.Add(EFUtility.TID_C2S(secondItem.avatar_id));
                        subTrainData.Add(secondItem.num);


                        if (j == trainListCount - 1)
                        {
                            data.Add(subTrainData);
                            i = j;
                        }
                    }
                }
            }
            // The army and magic data both get the whole list, including the flag codes and the
            // sub-lists of every type.
            instance.mArmyData.SyncStartTime(data);
            instance.mMagicData.SyncStartTime(data);
            trainData.Clear();	// avoid to train twice

            // Runs only when the queue had entries, after the positions above were looked up from
            // these lists.
            magic.ClearEmptyInList();
            army.ClearEmptyInList();
        }
        // "tr" is sent whenever flags or queue entries exist, even when the queue itself was
        // empty.
        if (data.Count > 0)
        {
            sendData.Add("tr", data);
            needSave = true;
        }

        string resetUsage = playerData.ResetUsage();
        if (resetUsage != null)
        {
            // Trailing '=' characters are stripped. This key doesn't set needSave, so on its own
            // it leaves the method returning false.
            sendData.Add("geu", resetUsage.TrimEnd('='));
        }

        return needSave;
    }

    /// <summary>
    /// Checks run in a fixed order: the reply code, then the training result, then shield items,
    /// then the gem total. True comes back only when the gem check accepts the server's total.
    /// </summary>
    internal static bool GetData(Hashtable recvData)
    {
        bool needSave = false;
        MePlayerData playerData = XCPlayerManager.Me;

        // Code -1 resets with V_BUILD_DATA_PROLIFE and returns before any other field is read.
        if (Convert.ToInt32(recvData["code"]) == -1)
        {
            EFGlobal.instance.MessageNeedReset((int)NetCodeHandler.error_raw.V_BUILD_DATA_PROLIFE, ((int)NetCodeHandler.error_raw.V_BUILD_DATA_PROLIFE).ToString());
            return false;
        }

        if (recvData.ContainsKey("tr"))
        {
            Hashtable trainCode = recvData["tr"] as Hashtable;
            // A training result carrying "e" passes that value to MessageNeedReset and stops.
            // Otherwise an optional event_score overwrites the stored score.
            if (trainCode.ContainsKey("e"))
            {
                EFGlobal.instance.MessageNeedReset(Convert.ToInt32(trainCode["e"]), L.MSG_TrainingCheckError);
                return false;
            }
            if (trainCode.ContainsKey("event_score"))
            {
                EmpireTaskExtraData.Instance.EventScore = Convert.ToInt32(trainCode["event_score"]);
            }
        }

        if (recvData["item"] != null)
        {
            ArrayList items = recvData["item"] as ArrayList;
            for (int i = 0; i < items.Count; ++i)
            {
                EFObjectID id = (EFObjectID)Convert.ToInt32(items[i]);
                // For each of the three shield item ids, a success tip is shown, the gem total
                // replaces the local count and a showing processing mask is hidden. Other item ids
                // are ignored.
                if (id == EFObjectID.IID_SHIELD_DAY
                    || id == EFObjectID.IID_SHIELD_2DAY
                    || id == EFObjectID.IID_SHIELD_WEEK)
                {
                    EFGlobal.instance.popupTips.PushTip(L.IRT_CHK_SUCCESS, UnityEngine.Color.green);
                    playerData.InitGem(Convert.ToInt32(recvData["gem"]));
                    if (ProcessingMask.IsActive)
                    {
                        ProcessingMask.Hide();
                    }
                }
            }
        }
        // Cleared on every reply that gets past the two error checks above.
        playerData.WaitUpdateShieldEndTimeUI = false;

        // Runs only while a processing mask is showing and the reply carries gem. With a check
        // value of 100, a server total of 120 is accepted and returns true; 80 triggers a
        // V_GEM_NOT_ENOUGH reset and returns false.
        if (ProcessingMask.IsActive && recvData["gem"] != null)
        {
            int gem = Convert.ToInt32(recvData["gem"]);
            if (gem >= playerData.GetCheckGem())
            {
                playerData.InitGem(Convert.ToInt32(recvData["gem"]));
                needSave = true;
            }
            else
            {
                EFGlobal.instance.MessageNeedReset((int)NetCodeHandler.error.V_GEM_NOT_ENOUGH, ((int)NetCodeHandler.error.V_GEM_NOT_ENOUGH).ToString());
            }
        }

        return needSave;
    }
}
