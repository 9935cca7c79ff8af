using System;

/// <summary>
/// 丢弃（砸碎）背包里的道具，客户端已先行移除
/// </summary>
public class EvtInvSmashItem : WWWMessage
{
    private const string api_name = "item.smashItem";

    public override void encode()
    {
        base.encode();
        AddData("api_name", api_name);
    }

    public void setSmashGuid(string item_guid)
    {
        AddData("item_guid", item_guid);
    }

    public override void decode()
    {
        base.decode();

        int errCode = Convert.ToInt32(RecvData["code"]);
        if (errCode != 0)
        {
            EFGlobal.instance.MessageNeedReset(COCLocalization.L.WM_SSOERROR);
        }
    }
}
