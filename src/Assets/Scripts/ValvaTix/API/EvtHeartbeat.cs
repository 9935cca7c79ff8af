/// <summary>
/// Constructing EvtHeartbeat sends a heartbeat at once, and its response calls
/// WorseAgent.OnHeartBeatReturn. Constructing EvtOffline sends "api.offline" and has no response
/// override.
/// </summary>
public class EvtHeartbeat : WWWMessage
{
    public EvtHeartbeat()
    {
        AddData("api_name", WorseAgent.ApiConstant.kPostHeartBeat);
        WorseAgent.SendMessage(this);
    }

    public override void OnResponse(object o)
    {
        WorseAgent.OnHeartBeatReturn();
    }
}

public class EvtOffline : WWWMessage
{
    public EvtOffline()
    {
        AddData("api_name", "api.offline");
        WorseAgent.SendMessage(this);
    }
}
