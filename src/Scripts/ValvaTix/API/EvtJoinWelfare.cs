/*
 * Joins a welfare task by id. On success it sets the player's gem total from "gem" when that key
 * is present. It calls WelfareUI's join-fund callback only for the reputation fund task.
 */
using System;

public class EvtJoinWelfare : WWWMessage {
    private string api_name = "event.joinWelfare";
    private EFObjectID mTaskID;

    public EvtJoinWelfare() {
    }

    public void setData(EFObjectID taskID) {
        AddData("api_name", api_name);
        // The task id is kept so getData knows which task was joined.
        AddData("id", ((int)taskID).ToString());
        this.mTaskID = taskID;
    }

    public void getData() {
        int code = Convert.ToInt32(RecvData["code"]);
        if (code == (int)XWWWResultValue.SUCCEED) {
            // "gem" holds the new total and is optional.
            if (RecvData.ContainsKey("gem")) {
                int gem = Convert.ToInt32(RecvData["gem"]);
                XCPlayerManager.instance.Player.InitGem(gem);
            }
            // Other task ids update nothing in the UI here.
            if (mTaskID == EFObjectID.WEL_ReputFund) {
                WelfareUI.instance.UpdateJoinFundCallback(mTaskID);
            }
        }
    }
}
