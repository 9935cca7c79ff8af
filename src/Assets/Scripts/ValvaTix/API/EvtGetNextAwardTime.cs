/*
 * Requests the next award times and stores them on XCPlayerManager and ValvaTix.FAData. The player
 * rank award time, the union award time and the optional league end time are each set to -1 once
 * the server clock has passed them. The "hero" value is stored without that check.
 */
using System;

public class EvtGetNextAwardTime : WWWMessage {
    private string api_name = "event.getNextAwardTime";

    public EvtGetNextAwardTime() {
    }

    public void setData() {
        AddData("api_name", api_name);
    }

    public void getData() {
        // Read once so that every comparison below uses the same instant.
        int curTime = Convert.ToInt32(EFGlobal.ServerTimeStamp);

        XCPlayerManager.instance.PlayerRankAwardTime = Convert.ToInt32(RecvData["player"]);
        XCPlayerManager.instance.EmpireRankAwardTime = Convert.ToInt32(RecvData["union"]);
        ValvaTix.FAData.sAwardTime = GetLongInteger("hero");

        // Only a time strictly earlier than now becomes -1. With curTime 1000, 999 becomes -1 and
        // 1000 is kept.
        if (curTime > XCPlayerManager.instance.PlayerRankAwardTime) {
            XCPlayerManager.instance.PlayerRankAwardTime = -1;
        }
        if (curTime > XCPlayerManager.instance.EmpireRankAwardTime) {
            XCPlayerManager.instance.EmpireRankAwardTime = -1;
        }
        // When "league" is absent, TournamentEndTime keeps whatever value it already had.
        if (RecvData.ContainsKey("league")) {
            XCPlayerManager.instance.TournamentEndTime = Convert.ToInt32(RecvData["league"]);
            if (curTime > XCPlayerManager.instance.TournamentEndTime) {
                XCPlayerManager.instance.TournamentEndTime = -1;
            }
        }
    }
}
