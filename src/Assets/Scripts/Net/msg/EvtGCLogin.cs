/*
 * Logs in with the player's SNS id, device token id and site id through api.loginSocial with
 * createnew=0. getData reduces the reply's binding flags to a single SnsIdStatus code and records
 * whether login succeeded.
 */
using ValvaTix;


/// <summary>
/// 用户登录MSG
/// </summary>
public class EvtGCLogin : WWWMessage
{
    private string sns_uid;
    private string device_token_id;
    private string api_name = "api.loginSocial";
    public bool isloginSuccessd;
    public int exp;
    public string sns_bind_uid;

    public int SnsIdStatus;

    public EvtGCLogin()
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
        AddData("createnew", 0);
    }
    public void getData()
    {
        // SnsIdStatus codes: 1 means sns_bind and device_bind_sns are both false; 2 means sns_bind
        // with same; 3 means only device_bind_sns. Code 4 means sns_bind, not same, device bound,
        // and 5 means sns_bind, not same, device not bound. sns_bind_uid is read only for 4 and 5.
        bool snsbind = (bool)RecvData["sns_bind"];
        if (snsbind)
        {
            bool same = (bool)RecvData["same"];
            if (same)
            {
                SnsIdStatus = 2;
            }
            else
            {
                sns_bind_uid = (string)RecvData["sns_bind_uid"];
                bool bind = (bool)RecvData["device_bind_sns"];
                if (bind)
                {
                    SnsIdStatus = 4;
                }
                else
                {
                    SnsIdStatus = 5;
                }
            }
        }
        else
        {
            bool bind = (bool)RecvData["device_bind_sns"];
            if (bind)
            {
                SnsIdStatus = 3;
            }
            else
            {
                SnsIdStatus = 1;
            }
        }
        isloginSuccessd = (bool)RecvData["login"];
    }
}
