/*
 * Asks the server to exchange union roles with a target uid. getData shows a success or failure
 * tip and, on success, updates the player's guild job from "grade".
 */
using System;
using UnityEngine;

public class EvtImpeachMemberResponsibility : WWWMessage {
    private string api_name = "union.exchangeRole";

    public EvtImpeachMemberResponsibility() {
    }

    public void setData(string targetUid) {
        AddData("api_name", api_name);
        AddData("change_uid", targetUid);
    }

    public void getData() {
        int code = Convert.ToInt32(RecvData["code"]);
        if (code == (int)XWWWResultValue.SUCCEED) {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_ImpeachSuccess, Color.green);
            // Without "grade", the player's job is left unchanged even on success.
            if (RecvData.ContainsKey("grade")) {
                XCPlayerManager.instance.Player.GuildInfo.Job = Convert.ToInt32(RecvData["grade"]);
            }
        } else {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_ImpeachFail, Color.red);
        }
    }
}
