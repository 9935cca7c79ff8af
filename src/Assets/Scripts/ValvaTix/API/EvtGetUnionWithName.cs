/*
 * Searches unions by name with a result limit. getData always empties XCPlayerManager's
 * guildSearch list first. On success it refills the list, caches every entry in EmpireDataCache
 * and returns true. On failure it shows a not-found tip and returns false.
 */
using System;
using System.Collections;

public class EvtGetUnionWithName : WWWMessage {
    private string api_name = "union.getUnionsWithName";

    public EvtGetUnionWithName() {
    }

    public void setData(string searchName, int limit) {
        AddData("api_name", api_name);
        AddData("name", searchName);
        AddData("number", limit);
    }

    public bool getData() {
        // Read before "ret" is checked, but used only on success.
        ArrayList unions = RecvData["unions"] as ArrayList;
        // Cleared before "ret" is checked, so a failed search leaves the list empty.
        XCPlayerManager.instance.guildSearch.Clear();
        if ((bool)RecvData["ret"]) {
            for (int i = 0; i < unions.Count; i++) {
                Hashtable union = unions[i] as Hashtable;
                GuildJoinData gjData = new GuildJoinData();
                gjData.GuildID = (string)union["union_id"];
                gjData.GuildName = (string)union["name"];
                gjData.ReputationPoint = Convert.ToInt32(union["repute"]);
                gjData.MemberCount = Convert.ToInt32(union["cur_num"]);
                gjData.MaxCount = Convert.ToInt32(union["max_num"]);
                gjData.BannerId = Convert.ToInt32(union["flag"]);
                gjData.Level = Convert.ToInt32(union["level"]);
                // The restriction is read through GetInteger instead of Convert.ToInt32.
                gjData.RequirementId = GetInteger(union["restriction"]);
                XCPlayerManager.instance.guildSearch.Add(gjData);
                EmpireDataCache.CacheData(gjData);
            }
            return true;
        } else {
            // A false "ret" tells the player that no union was found.
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_NotFoundUnion);
            return false;
        }
    }
}
