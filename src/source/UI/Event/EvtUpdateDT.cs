/*
 * Sends a target UID along with the player's device token ID and site ID, both read from the
 * current player at call time; the response is not read.
 */
using UnityEngine;

public class EvtUpdateDT : WWWMessage
{
    private string uid;
    private string device_token_id;
    private string api_name = "api.updateDeviceToken";

    public EvtUpdateDT() { }

    public void setData(string targetUID)
    {
        device_token_id = XCPlayerManager.instance.Player.DT_ID;
        uid = targetUID;
        int site_id = XCPlayerManager.instance.Player.SITE_ID;
        AddData("api_name", api_name);
        AddData("uid", uid);
        AddData("device_id", device_token_id);
        AddData("site_id", site_id);
    }

    public void getData()
    {

    }
}
