/*
 * Two small requests. EvtGetGem asks api.getRoleVar for "gem", keeps it in Gem and sets the
 * player's gem count. EvtGetGift sends a gift code to invite.getGift and returns the reply's
 * "code" for the caller to act on.
 */
using System;
using CustomPlugins;

public class EvtGetGem : WWWMessage
{
    string api_name = "api.getRoleVar";

    public int Gem = 0;

    public EvtGetGem()
        : base()
    {

    }

    public void setData()
    {
        AddData( "api_name", api_name );
        AddData( "var_name", "gem" );
    }

    public void getData()
    {
        Gem = Convert.ToInt32( RecvData[ "gem" ] );
        PlayerData pd = XCPlayerManager.instance.Player;
        pd.InitGem( Gem );
    }

}

public class EvtGetGift : WWWMessage
{
    string api_name = "invite.getGift";

    public int Gem = 0;

    public EvtGetGift()
        : base()
    {

    }

    public void setData(string giftCode)
    {
        AddData( "api_name", api_name );
        AddData("gift_code", giftCode);
    }

    public int getData()
    {
        // The raw result code is returned unchanged, so the caller decides what each value means.
        return Convert.ToInt32(RecvData["code"]);
    }

}
