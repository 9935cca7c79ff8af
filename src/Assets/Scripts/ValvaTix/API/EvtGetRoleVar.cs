/*
 * Fetches a player's role variables and writes them into a PlayerData. The public constructor
 * targets the current opponent, and EvtGetRoleVarM asks for "$p" and applies the reply to
 * XCPlayerManager.Me. _getData fills resources, ranks, guild info, soldier and magic levels,
 * heroes, logos, league rank, power, medals and skills. When the target is
 * XCPlayerManager.instance.Player, it also refreshes the tutorial, task extras, the item manager's
 * hero list, training queues and online reward state. GetFriendTroops reads the raw stored-troop
 * list from the same reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValvaTix;

/// <summary>
/// Besides filling the target PlayerData, _getData leaves the basic values in the public fields
/// below for callers to read.
/// </summary>
public class EvtGetRoleVar : WWWMessage {
    /// <summary>
    /// NickName
    /// </summary>
    public string NickName;

    /// <summary>
    /// Gem
    /// </summary>
    public int Gem;

    /// <summary>
    /// Gold
    /// </summary>
    public int Gold;

    /// <summary>
    /// Food
    /// </summary>
    public int Food;

    /// <summary>
    /// Exp
    /// </summary>
    public int Exp;

    /// <summary>
    /// AcheivePoint
    /// </summary>
    public int AcheivePoint;

    /// <summary>
    /// The opponent's GUID is read when the request is built, so it must be set before construction
    /// and should not change before getData runs.
    /// </summary>
    public EvtGetRoleVar(bool isFriend, bool isCityWar)
        : this() {
        // Fill request and parameter
        AddData("uid", XCPlayerManager.instance.Opponent.GUID);
        // "$f" is sent for a friend and "$o" otherwise; "li" is added only for city war.
        AddData("var_name", isFriend ? "$f" : "$o");
        if (isCityWar)
            AddData("li", "cw");
    }

    /// <summary>
    /// Sets only the API name, so subclasses such as EvtGetRoleVarM can add their own parameters
    /// without the opponent uid.
    /// </summary>
    protected EvtGetRoleVar()
        : base("api.getRoleVar") {
    }

    /// <summary>
    /// A nonzero "code" returns before anything is written, so the target keeps its old data.
    /// </summary>
    protected void _getData(PlayerData ptrData) {
        if (GetInteger("code") != 0) {
            return;
        }

        Hashtable data = base.RecvData;
        string uid = (string)base.RecvData["uid"];

        // Reference comparison: self handling applies only when ptrData is the very object held in
        // XCPlayerManager.instance.Player.
        bool selfData = (ptrData == XCPlayerManager.instance.Player);

        NickName = (string)base.RecvData["nickname"];
        Gem = Convert.ToInt32(base.RecvData["gem"]);
        AcheivePoint = Convert.ToInt32(base.RecvData["achieve_point"]);
        Exp = Convert.ToInt32(base.RecvData["exp"]);
        Gold = Convert.ToInt32(base.RecvData["gold"]);
        Food = Convert.ToInt32(base.RecvData["oil"]);

        // For self, heroDict is kept and entries are replaced one by one below. For anyone else it
        // is emptied so that only the heroes in this reply remain.
        if (selfData) {
            ptrData.InitTutorial(GetInteger("tutorial"));

            EmpireTaskExtraData.Instance.m_Pep = GetInteger("star");
            EmpireTaskExtraData.Instance.EventScore = GetInteger("event_score");
        } else {
            ptrData.heroDict.Clear();
        }

        // Both ranks are optional; a missing key leaves the previous rank.
        if (data.ContainsKey("s_rank")) { ptrData.sRank = Convert.ToInt32(RecvData["s_rank"]); }
        if (data.ContainsKey("g_rank")) { ptrData.gRank = Convert.ToInt32(RecvData["g_rank"]); }

        ptrData.GUID = uid;
        ptrData.InitNickName(NickName);
        ptrData.InitGem(Gem);
        ptrData.InitGold(Gold);
        ptrData.InitFood(Food);
        ptrData.InitExp(Exp);
        ptrData.InitAcheivePoint(AcheivePoint);
        ptrData.InitShieldTime(Convert.ToInt32(RecvData["shield_end_time"]));
        // When the server sends a string instead of a number, long.MaxValue is passed in its
        // place.
        if (RecvData["obstacle_update_ts"] is string) {
            ptrData.InitNatureTime(9223372036854775807);
        } else {
            ptrData.InitNatureTime(Convert.ToDouble(RecvData["obstacle_update_ts"]));
        }

        // A string value, or anything that is not a Hashtable, clears the guild info; only a
        // Hashtable sets it.
        if (RecvData["union"] is string) {
            XCGuildManager.instance.ClearGuildInfo(ptrData);
        } else {
            Hashtable unionTable = RecvData["union"] as Hashtable;
            if (unionTable != null) {
                XCGuildManager.instance.SetGuildInfo(ptrData, unionTable);
            } else {
                XCGuildManager.instance.ClearGuildInfo(ptrData);
            }
        }

        // Applied after the guild info is set or cleared, and only when the key is present.
        if (data.ContainsKey("union_left_ts")) {
            ptrData.GuildInfo.LeftTime = GetLongInteger("union_left_ts");
        }

        // Required. The levels are semicolon-separated in id order starting at EFObjectID.IRON:
        // "3;2;1" gives IRON 3, IRON+1 2 and IRON+2 1. An empty segment, for example from a
        // trailing ';', makes int.Parse throw.
        string soliderLevelStr = (string)RecvData["solider_levels"];
        string[] soliderLevelGroup = soliderLevelStr.Split(';');
        ptrData.PreInitSoldierLevel();
        for (int i = 0; i < soliderLevelGroup.Length; i++) {
            ptrData.InitSoldierLevel(EFObjectID.IRON + i, int.Parse(soliderLevelGroup[i]));
        }
        // The pre-init runs even when "maglvs" is missing or empty. Levels map from
        // EFObjectID.WARRIOR + i, just as soldiers do from IRON.
        ptrData.PreInitMagicLevel();
        if (RecvData.ContainsKey("maglvs")) {
            string magicLvStr = (string)RecvData["maglvs"];
            if (!string.IsNullOrEmpty(magicLvStr)) {
                string[] magicLvGroup = magicLvStr.Split(';');
                for (int i = 0; i < magicLvGroup.Length; i++) {
                    ptrData.InitMagicLevel(EFObjectID.WARRIOR + i, int.Parse(magicLvGroup[i]));
                }
            }
        }

        // heroes
        XCItemDataManager dataman = XCItemDataManager.Instance;
        // The self hero list is emptied here and refilled entry by entry in the loop below.
        if (selfData) {
            dataman.SelfData.heros.Clear();
        }

        // "hero_list" is required; the loop reads it without a null check.
        ArrayList heroList = RecvData["hero_list"] as ArrayList;
        for (int i = 0; i < heroList.Count; i++) {
            Hashtable someHero = heroList[i] as Hashtable;
            HeroData heroData = new HeroData();
            heroData.objectID = Convert.ToInt32(someHero["hero_id"]);
            heroData.level = (WorseInt)Convert.ToInt32(someHero["level"]);
            heroData.slotIndex = Convert.ToInt32(someHero["slot_index"]);
            // Without "slot_attack_index", the attack slot defaults to the defence slot.
            if (someHero.ContainsKey("slot_attack_index")) {
                heroData.slotAttackIndex = Convert.ToInt32(someHero["slot_attack_index"]);
            } else {
                heroData.slotAttackIndex = Convert.ToInt32(someHero["slot_index"]);
            }

            heroData.starValue = (WorseInt)Convert.ToInt32(someHero["star"]);
            heroData.hp = (WorseInt)Convert.ToInt32(someHero["hp"]);
            heroData.exp = (WorseInt)Convert.ToInt32(someHero["exp"]);
            heroData.recoverStartTime = (WorseInt)Convert.ToInt32(someHero["recover_start_time"]);
            heroData.defencePos = Convert.ToInt32(someHero["position"]);

            // A null or empty "pvp_pos" becomes -1.
            if (someHero["pvp_pos"] != null && !someHero["pvp_pos"].Equals(String.Empty)) { heroData.PvPPos = Convert.ToInt32(someHero["pvp_pos"]); } else { heroData.PvPPos = -1; }
            // An id at or beyond the number of predefined PvP forms falls back to 0, as does a
            // missing id.
            if (someHero["pvp_id"] != null && !someHero["pvp_id"].Equals(String.Empty)) {
                heroData.PvPFormID = Convert.ToInt32(someHero["pvp_id"]);
                if (heroData.PvPFormID >= PvPPredefinedData.Instance.pvpForm.Length) {
                    heroData.PvPFormID = 0;
                }
            } else {
                heroData.PvPFormID = 0;
            }

            // For self, each deserialized item is swapped for whatever getItemByGuid returns for
            // its guid. For others, the deserialized item itself is stored.
            if (someHero.ContainsKey("equipment_list")) {
                List<Item> heroEquips = XCItemDataManager.Instance.deserializeItems(someHero["equipment_list"]);

                Item item = null;
                foreach (Item equipItem in heroEquips) {
                    if (selfData) {
                        item = dataman.getItemByGuid(equipItem.item_guid);
                        heroData.equipment_list.Add(item);
                    } else {
                        heroData.equipment_list.Add(equipItem);
                    }
                }
            }

            heroData.IsDirty = false;

            EFObjectID heroID = (EFObjectID)heroData.objectID;
            // For self, an existing entry is removed first so that Add does not throw. For others,
            // heroDict was emptied earlier, but a hero_id repeated within one reply would still
            // make Add throw.
            if (selfData && ptrData.heroDict.ContainsKey(heroID)) { ptrData.heroDict.Remove(heroID); }
            ptrData.heroDict.Add(heroID, heroData);

            if (selfData) { dataman.SelfData.heros.Add(heroData); }
        }

        // 头像
        if (data.ContainsKey("head")) {
            // "id" is the current logo and "ids" is the full unlocked list, which replaces the old
            // one.
            Hashtable mailTable = RecvData["head"] as Hashtable;
            ptrData.CurLogo = (EFObjectID)Convert.ToInt32(mailTable["id"]);

            ArrayList logoArray = mailTable["ids"] as ArrayList;
            ptrData.LogoUnlockFlag.Clear();
            for (int i = 0; i < logoArray.Count; ++i) {
                ptrData.LogoUnlockFlag.Add((EFObjectID)Convert.ToInt32(logoArray[i]));
            }
        }

        // league
        if (data.ContainsKey("league")) {
            // A negative league rank is stored as 0, and the old rank is set equal to the new one.
            ptrData.mTournamentRank = (WorseInt)Convert.ToInt32(data["league"]);
            if ((int)ptrData.mTournamentRank < 0) {
                ptrData.mTournamentRank = (WorseInt)0;
            }
            ptrData.mTournamentOldRank = ptrData.mTournamentRank;
        }

        // power
        if (data.ContainsKey("power")) {
            // The server's power value is translated through EFUtility.ConvertServerForce.
            ptrData.FORCE_ID = EFUtility.ConvertServerForce(Convert.ToInt32(data["power"]));
        }

        // medal
        if (data.ContainsKey("medal")) {
            // Index 0 is the total and index 1 is the current count: [50, 12] gives TotleMedalNum
            // 50 and CurMedalNum 12.
            ArrayList medal = RecvData["medal"] as ArrayList;
            ptrData.CurMedalNum = (WorseInt)Convert.ToInt32(medal[1]);
            ptrData.TotleMedalNum = (WorseInt)Convert.ToInt32(medal[0]);
        }

        // skill
        if (data.ContainsKey("skill")) {
            // Both lists are emptied and rebuilt. "skills" holds [itemCode, exp] pairs and "use"
            // holds item code strings.
            Hashtable skill = RecvData["skill"] as Hashtable;
            ptrData.mSkillAvaterData.mArrangedSkillList.Clear();
            ptrData.mSkillAvaterData.mSkillAvaterList.Clear();

            ArrayList alSkillAvaters = skill["skills"] as ArrayList;
            ArrayList alUsingSkillAvaters = skill["use"] as ArrayList;

            foreach (object entry in alSkillAvaters) {
                ArrayList one = entry as ArrayList;
                SkillAvaterExpData oneSac = new SkillAvaterExpData();
                oneSac.itemCode = one[0] as string;
                oneSac.exp = (WorseInt)Convert.ToInt32(one[1]);
                ptrData.mSkillAvaterData.mSkillAvaterList.Add(oneSac);
            }

            foreach (string one in alUsingSkillAvaters) {
                ptrData.mSkillAvaterData.mArrangedSkillList.Add(one);
            }
        }

        if (selfData) {
            XCPlayerManager playman = XCPlayerManager.instance;

            TrainingData dataArmy = playman.mArmyData;
            TrainingData dataMagic = playman.mMagicData;

            // Both queues are cleared even when "tr" is absent, so a reply without troops leaves
            // them empty.
            dataArmy.Clear();
            dataMagic.Clear();
            if (data.ContainsKey("tr")) {
                Hashtable troop = RecvData["tr"] as Hashtable;
                // The army queue reads keys a, ar, at and as; the magic queue reads b, br, bt and
                // bs from the same table.
                dataArmy.Init(troop, "a", "ar", "at", "as");
                dataMagic.Init(troop, "b", "br", "bt", "bs");
                if (troop.ContainsKey("c")) {
                    ArrayList alStorageTroop = troop["c"] as ArrayList;
                    // "c" is a flat list of pairs [server tid, count, ...]; a tid of 128 or more
                    // goes to magic storage, the rest to army. [5, 10, 130, 2] adds 10 of
                    // TID_S2C(5) to army and 2 of TID_S2C(130) to magic.
                    for (int i = 0; i < alStorageTroop.Count; i += 2) {
                        int tid_s = Convert.ToInt32(alStorageTroop[i]);
                        EFObjectID tid_c = EFUtility.TID_S2C(tid_s);
                        int num = Convert.ToInt32(alStorageTroop[i + 1]);
                        if (tid_s >= 128) {
                            dataMagic.AddStorage(tid_c, num);
                        } else {
                            dataArmy.AddStorage(tid_c, num);
                        }
                    }
                }
            }

            // "online" is [step, total time, timestamp]. Without it, the step is set to
            // int.MaxValue.
            if (data.ContainsKey("online")) {
                ArrayList alReward = RecvData["online"] as ArrayList;
                XCPlayerManager.instance.OnlineRewardStep = (WorseInt)Convert.ToInt32(alReward[0]);
                XCPlayerManager.instance.OnlineTotleTime = Convert.ToInt32(alReward[1]);
                XCPlayerManager.instance.OnlineTimeStamp = Convert.ToInt32(alReward[2]);
            } else {
                XCPlayerManager.instance.OnlineRewardStep = (WorseInt)int.MaxValue;
            }
        }
    }

    /*
	 * 此方法用于获得玩家当前的下线后放置的部队信息
	 * 返回null 或者arraylist
	 */
    internal ArrayList GetFriendTroops() {
        // Returns the same flat [server tid, count, ...] list without the TID_S2C conversion that
        // _getData applies.
        if (RecvData.ContainsKey("tr")) {
            Hashtable troop = RecvData["tr"] as Hashtable;
            if (troop.ContainsKey("c")) {
                return troop["c"] as ArrayList;
            }
        }

        return null;
    }

    /// <summary>
    /// Matches the public constructor, which sent the opponent's uid.
    /// </summary>
    public virtual void getData() {
        _getData(XCPlayerManager.instance.Opponent);
    }
}

/// <summary>
/// Built through the protected constructor, so no uid is sent. The "$p" reply is applied to
/// XCPlayerManager.Me, and self handling runs only if Me is the same object as
/// XCPlayerManager.instance.Player.
/// </summary>
class EvtGetRoleVarM : EvtGetRoleVar {
    public EvtGetRoleVarM()
        : base() {
            AddData("var_name", "$p");
    }

    override public void getData() {
        _getData(XCPlayerManager.Me);
    }
}
