/*
 * Asks for a number of random unions. When "ret" is true, getData rebuilds XCPlayerManager's
 * guildJoin list from the reply, hands every entry to EmpireDataCache and returns true. A false
 * "ret" returns false without touching the list.
 */
using System;
using System.Collections;

public class EvtGetRandomUnions : WWWMessage {
    private string api_name = "union.getRandomUnions";

    public EvtGetRandomUnions() {
    }

    public void setData(int limit) {
        AddData("api_name", api_name);
        AddData("number", limit);
    }

    public bool getData() {
        if ((bool)RecvData["ret"]) {
            ArrayList unions = RecvData["unions"] as ArrayList;
            // Cleared only on success, so a failed reply leaves the earlier join list in place.
            XCPlayerManager.instance.guildJoin.Clear();
            for (int i = 0; i < unions.Count; i++) {
                Hashtable union = unions[i] as Hashtable;
                GuildJoinData gjData = new GuildJoinData();
                gjData.GuildID = (string)union["union_id"];
                gjData.GuildName = (string)union["name"];
                // Server keys map as follows: repute to ReputationPoint, cur_num and max_num to
                // the member counts, flag to BannerId and restriction to RequirementId.
                gjData.ReputationPoint = Convert.ToInt32(union["repute"]);
                gjData.MemberCount = Convert.ToInt32(union["cur_num"]);
                gjData.MaxCount = Convert.ToInt32(union["max_num"]);
                gjData.BannerId = Convert.ToInt32(union["flag"]);
                gjData.Level = Convert.ToInt32(union["level"]);
                gjData.RequirementId = Convert.ToInt32(union["restriction"]);
                XCPlayerManager.instance.guildJoin.Add(gjData);
                // The same object is both listed for joining and cached.
                EmpireDataCache.CacheData(gjData);
            }
            return true;
        } else {
            return false;
        }
    }
}
