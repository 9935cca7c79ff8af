/*
 * Asks the server for a given number of random players. When "ret" is true, getData replaces
 * XCPlayerManager's invitePlayers list with one InvitePlayerData per returned entry and returns
 * true. Otherwise it returns false and leaves the list untouched.
 */
using System;
using System.Collections;

public class EvtGetRandomPlayers : WWWMessage {
    private string api_name = "union.getRandomPlayers";

    public EvtGetRandomPlayers() {
    }

    public void setData(int max) {
        AddData("api_name", api_name);
        AddData("number", max);
    }

    public bool getData() {
        if ((bool)RecvData["ret"]) {
            ArrayList players = RecvData["user_infos"] as ArrayList;
            // Cleared only on success, so a failed reply keeps the previous invite list.
            XCPlayerManager.instance.invitePlayers.Clear();
            for (int i = 0; i < players.Count; i++) {
                Hashtable player = players[i] as Hashtable;
                InvitePlayerData ipData = new InvitePlayerData();
                ipData.UID = (string)player["uid"];
                ipData.NickName = (string)player["nickname"];
                ipData.Exp = Convert.ToInt32(player["exp"]);
                // The server's "achieve_point" is stored as ReputationPoint.
                ipData.ReputationPoint = Convert.ToInt32(player["achieve_point"]);
                XCPlayerManager.instance.invitePlayers.Add(ipData);
            }
            return true;
        } else {
            return false;
        }
    }
}
