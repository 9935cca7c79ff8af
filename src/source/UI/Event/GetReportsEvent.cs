/*
 * Fetches the player's submitted reports and rebuilds the shared feedback list from the reply.
 */
using UnityEngine;
using System.Collections;

public class GetReportsEvent : WWWMessage
{
    private string api_name = "report.getReports";

    public GetReportsEvent()
    {
    }

    public void setData()
    {
        AddData("api_name", api_name);
        // The device ID is filled from the hardware ID only when it is unset, so later requests
        // reuse the same stored value.
        if (XCPlayerManager.instance.Player.DT_ID == null)
        {
            XCPlayerManager.instance.Player.DT_ID = EFGlobal.GetHardID();
        }
        AddData("device_id", XCPlayerManager.instance.Player.DT_ID);

        AddData("site_id", XCPlayerManager.instance.Player.SITE_ID);
        AddData("server_id", XCPlayerManager.instance.Player.SERVER_ID);
    }

    public void getData()
    {
        // The list is cleared before ret is checked, so a false ret leaves it empty rather than
        // stale.
        XCPlayerManager.instance.feedbackDataList.Clear();
        if ((bool)RecvData["ret"])
        {
            ArrayList reportsList = RecvData["reports"] as ArrayList;
            for (int i = 0; i < reportsList.Count; i++)
            {
                Hashtable item = reportsList[i] as Hashtable;
                FeedbackData Data = new FeedbackData();
                Data.id = (string)item["id"];
                Data.type = System.Convert.ToInt32(item["type"]);
                Data.reason = (string)item["reason"];
                Data.dealResult = (string)item["deal_result"];
                Data.TimeStamp = System.Convert.ToInt32(item["send_ts"]);
                // Every rebuilt entry starts unread. It counts as dealt with whenever deal_result
                // has at least one character.
                Data.isRead = false;
                if (Data.dealResult.Length > 0)
                {
                    Data.isDealed = true;
                }
                else
                {
                    Data.isDealed = false;
                }
                XCPlayerManager.instance.feedbackDataList.Add(Data);
            }
        }
    }


    public override bool IsSequenced
    {
        get { return false;}        // 意见反馈相关消息与其他消息无序
    }
}
