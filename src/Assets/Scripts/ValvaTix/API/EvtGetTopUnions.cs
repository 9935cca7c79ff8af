/*
 * Requests the union leaderboard. When the reply exists and "ret" is true, getData rebuilds
 * XCPlayerManager's guildRank list, caches every entry in EmpireDataCache and returns true.
 * Otherwise it returns false and leaves the list as it was.
 */
using System;
using System.Collections;

public class EvtGetTopUnions : WWWMessage {
    private string api_name = "leaderboard.getList";

    public EvtGetTopUnions() {
    }

    public void setData(int start, int num) {
        AddData("api_name", api_name);
        AddData("start", 0);
        // The range always starts at 0 and ends at num.
        AddData("end", num);
        AddData("type", 2);
    }

    public bool getData() {
        Hashtable data = base.RecvData;
        // A null reply counts as failure, just like a false "ret".
        if (data != null) {
            if ((bool)data["ret"]) {
                ArrayList unions = data["unions"] as ArrayList;
                // Cleared only on success, so a failed call keeps the earlier ranking.
                XCPlayerManager.instance.guildRank.Clear();
                for (int i = 0; i < unions.Count; i++) {
                    Hashtable union = unions[i] as Hashtable;
                    GuildRankData grData = new GuildRankData();
                    grData.GuildID = (string)union["union_id"];
                    grData.Rank = Convert.ToInt32(Convert.ToInt32(union["rank"]));
                    // A previous rank of -1 is kept as is; any other value is raised by one, so 0
                    // becomes 1 and 4 becomes 5. The current "rank" is stored without change.
                    int sRank = Convert.ToInt32(Convert.ToInt32(union["s_rank"]));
                    if (sRank == -1) {
                        grData.OldRank = sRank;
                    } else {
                        grData.OldRank = sRank + 1;
                    }
                    grData.GuildName = (string)union["name"];
                    grData.ReputationPoint = Convert.ToInt32(union["repute"]);
                    grData.MemberCount = Convert.ToInt32(union["cur_num"]);
                    grData.MaxCount = Convert.ToInt32(union["max_num"]);
                    grData.BannerId = Convert.ToInt32(union["flag"]);
                    grData.Level = Convert.ToInt32(union["level"]);
                    XCPlayerManager.instance.guildRank.Add(grData);
                    // Each ranked entry is also cached.
                    EmpireDataCache.CacheData(grData);
                }
                return true;
            } else {
                return false;
            }
        } else {
            return false;
        }
    }
}
