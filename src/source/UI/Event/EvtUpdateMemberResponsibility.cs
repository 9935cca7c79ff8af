/*
 * Sends a member UID and a responsibility value for the union; getData reads nothing from the
 * response.
 */
using UnityEngine;

public class EvtUpdateMemberResponsibility : WWWMessage
{
    private string api_name = "union.updateMemberResponsibility";

    public EvtUpdateMemberResponsibility()
    {

    }
    public void setData(string uid, int job)
    {
        AddData("api_name", api_name);
        AddData("member_uid", uid);
        AddData("rsp_val", job);
    }

    public void getData()
    {

    }
}
