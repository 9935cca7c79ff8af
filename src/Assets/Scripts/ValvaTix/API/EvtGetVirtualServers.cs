/*
 * Requests the server list for the player's device and site. getData rebuilds XCPlayerManager's
 * mServerDataList from "servers" and keeps "last_play", which the lastPlay property exposes.
 */
using System.Collections;

public class EvtGetVirtualServers : WWWMessage {
    private int mLastPlay;

    public EvtGetVirtualServers() {
    }

    public int lastPlay { get { return mLastPlay; } }

    public void setData() {
        int serverID = XCPlayerManager.instance.Player.SITE_ID;

        AddData("api_name", WorseAgent.ApiConstant.kGetVirtualServers);
        AddData("device_id", XCPlayerManager.instance.Player.DT_ID);
        AddData("site_id", serverID);
        AddData("ver", Config.Version);
    }

    public void getData() {
        // The list is emptied before the entries are read.
        XCPlayerManager.instance.mServerDataList.Clear();

        mLastPlay = GetInteger("last_play");

        ArrayList arrayList = GetArrayList("servers");
        for (int i = 0; i < arrayList.Count; ++i) {
            Hashtable ht = arrayList[i] as Hashtable;
            ServerData data = new ServerData();
            string name = GetString(ht["name"]);
            // "Alpha#12" gives name "Alpha" and number "12". A name without '#' keeps the whole
            // text and uses the list index as its number.
            string[] buffer = name.Split('#');
            data.name = buffer[0];
            data.number = (buffer.Length > 1) ? buffer[1] : i.ToString();
            data.playerCount = GetInteger(ht["players"]);
            data.onlineCount = GetInteger(ht["online"]);
            data.serverID = GetInteger(ht["server_id"]);
            XCPlayerManager.instance.mServerDataList.Add(data);
        }
    }

    /// <summary>
    /// Reports this message as not sequenced.
    /// </summary>
    public override bool IsSequenced {
        get { return false; }
    }
}
