/*
 * Requests the server timestamp, stores "server_ts" as a long and passes "st", or null when
 * absent, to GameSettingAssets.UpdateToggleS.
 */
using System;
using System.Collections;

public class EvtGetServerTS : WWWMessage {
    public long server_time;
    
    private string api_name = "api.getServerTS";

    public EvtGetServerTS() {
    }

    public void setData() {
        AddData("api_name", api_name);
    }

    public void getData() {
        Hashtable data = base.RecvData;
        server_time = Convert.ToInt64(data["server_ts"]);
        GameSettingAssets.UpdateToggleS(data.ContainsKey("st") ? data["st"] : null);
    }
}
