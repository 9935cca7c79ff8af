/*
 * Submits a player report with its type, text, device ID, player name, and site and server IDs.
 * Handset details are added only when the uploadFirmware setting is on. The response is not read.
 */
using UnityEngine;

public class SendReportEvent : WWWMessage
{
    private string api_name = "report.send";

    public SendReportEvent()
    { }

    public void setData(int type, string feedback, string DT_ID, string nickName)
    {
        AddData("api_name", api_name);
        AddData("type", type);
        AddData("reason", feedback);
        AddData("device_id", DT_ID);
        AddData("player_name", nickName);
        AddData("site_id", XCPlayerManager.instance.Player.SITE_ID);
        AddData("server_id", XCPlayerManager.instance.Player.SERVER_ID);
        
        FirmwareHelper mFirmwareHelper = null;
        mFirmwareHelper = FirmwareHelper.Instance;

        if (GameSettingAssets.Instance.uploadFirmware)
        {
            // Brand and model are joined directly, with no separator between them.
            AddData("phone_type", mFirmwareHelper.Brand + mFirmwareHelper.Model);
            AddData("phone_system", mFirmwareHelper.Release);
            AddData("network_type", mFirmwareHelper.ProvidersName);
        }
    }

    public void getData()
    {

    }

    public override bool IsSequenced
    {
        get { return false; }        
    }
}
