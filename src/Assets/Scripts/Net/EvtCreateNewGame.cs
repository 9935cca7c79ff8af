/*
 * Requests account creation through api.loginSocial with createnew=1, sending the player's SNS id,
 * device token id and site id; EvtGCLogin sends the same fields with createnew=0.
 */
using ValvaTix;

/// <summary>
/// 建立用户请求MSG
/// </summary>
public class EvtCreateNewGame : WWWMessage
{
    private string sns_uid;
    private string device_token_id;
    private string api_name = "api.loginSocial";

    public EvtCreateNewGame()
    {
    }

    public void setData()
    {
        device_token_id = XCPlayerManager.instance.Player.DT_ID;
        sns_uid = XCPlayerManager.instance.Player.SNS_ID;
        int site_id = XCPlayerManager.instance.Player.SITE_ID;

        AddData("api_name", api_name);
        AddData("sns_uid", sns_uid);
        AddData("device_id", device_token_id);
        AddData("site_id", site_id);
        AddData("createnew", 1);
    }
}
