/*
 * Sends a shield timestamp change for the local player or the opponent; isPlayer picks whose GUID
 * goes in the uid field.
 */
using ValvaTix;


public class EvtChangeShield : WWWMessage
{
    private string api_name = "api.changeShield";

    public EvtChangeShield()
    {
    }
    public void setData(bool isPlayer, long timeStamp)
    {
        AddData("api_name", api_name);
        AddData("timestamp", timeStamp);
        if(isPlayer)
        {
            AddData("uid", XCPlayerManager.instance.Player.GUID);
        }
        else
        {
            AddData("uid", XCPlayerManager.instance.Opponent.GUID);
        }
    }
}
