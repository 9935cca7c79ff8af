/// <summary>
/// Constructing it sends a reset for one welfare id and shows the processing mask. The response
/// hides the mask and passes the code, the reply and that id to WelfareUI.OnWelfareReset.
/// </summary>
public class EvtResetWelfare : CommonWWWEvent
{
    EFObjectID _id;

    public EvtResetWelfare(EFObjectID id)
        : base("event.resetWelfare")
    {
        _id = id;

        AddData("id", (int)id);

        ProcessingMask.Show(null);
    }

    protected override void response(int code)
    {
        ProcessingMask.Hide();
        WelfareUI.instance.OnWelfareReset(code, RecvData, _id);
    }
} 
