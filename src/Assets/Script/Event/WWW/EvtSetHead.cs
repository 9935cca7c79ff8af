using UnityEngine;
using System;

/// <summary>
/// Sends a chosen avatar logo id as an int. getData applies the logo to the local player and
/// refreshes the icon only when the reply code is 0, so the avatar never changes before the server
/// accepts it.
/// </summary>
public class EvtSetHead : WWWMessage
{
    #region local variables
    // private
    private string api_name = "invite.setHead";
    /// <summary>
    /// Kept from setData so getData can apply the same logo once the reply is accepted.
    /// </summary>
    private EFObjectID mLogoID;
    #endregion

    //---------------------------------------------------------------------------
    public EvtSetHead()
    {
    }

    //---------------------------------------------------------------------------
    public void setData(EFObjectID logoID)
    {
        AddData("api_name", api_name);
        AddData("id", (int)logoID);
        mLogoID = logoID;
    }

    //---------------------------------------------------------------------------
    public void getData()
    {
        int retCode = Convert.ToInt32(RecvData["code"]);
        if (retCode == 0)
        {
			XCPlayerManager.instance.Player.CurLogo = mLogoID;
			XCPlayerManager.instance.Player.UpdateLogoIcon();
        }
    }
}
