/*
 * Requests a leaderboard list of type 4 for positions 0 to 50 and, when the response code is zero,
 * rebuilds the shared actieveRank list on XCPlayerManager from the returned "unions" entries.
 */
using System.Collections;

public class EvtLBGetTopActive : CommonWWWEvent {
    public EvtLBGetTopActive()
        : base("leaderboard.getList") {
        AddData("start", 0);
        AddData("end", 50);
        AddData("type", 4);
    }

    protected override void response(int code) {
        if (code != 0) {
            return;
        }

        // Any nonzero code returns before this point, so the previous list stays untouched.
        XCPlayerManager.instance.actieveRank.Clear();

        foreach (object o in GetArrayList("unions")) {
            Hashtable union = (Hashtable)o;

            // Rank is taken from the count before adding, so entries are numbered 1, 2, 3 in
            // response order.
            GuildRankData grData = new GuildRankData {
                Rank = XCPlayerManager.instance.actieveRank.Count + 1,
                GuildID = GetString(union["id"]),
                GuildName = GetString(union["name"]),
                ReputationPoint = GetInteger(union["a"]),
                Level = GetInteger(union["lv"]),
                MemberCount = GetInteger(union["cur"]),
                MaxCount = GetInteger(union["max"]),
                BannerId = GetInteger(union["f"]),
            };

            XCPlayerManager.instance.actieveRank.Add(grData);
        }
    }
}
