/*
 * Builds a guild update request carrying slogan, restriction and flag, then copies those values
 * into the local player's guild info once the response reports success. Call setData before
 * sending, because getData applies the values it stored.
 */
using UnityEngine;

public class EvtUpdateUnionData : WWWMessage
{
    private string mDescription;
    private int mRequirementID;
    private int mBannerID;

    private string api_name = "union.updateUnionData";

    public EvtUpdateUnionData()
    {

    }

    public void setData(string description, int requirementId, int bannerId)
    {
        mDescription = description;
        mRequirementID = requirementId;
        mBannerID = bannerId;

        AddData("api_name", api_name);
        AddData("slogan", description);
        AddData("restriction", requirementId);
        AddData("flag", bannerId);
    }

    public void getData()
    {
        // On any other result code the local guild info stays unchanged.
        if (GetInteger("code") != (int)XWWWResultValue.SUCCEED)
            return;
        XCPlayerManager.instance.Player.GuildInfo.Description = mDescription;
        XCPlayerManager.instance.Player.GuildInfo.RequirementId = mRequirementID;
        XCPlayerManager.instance.Player.GuildInfo.BannerId = mBannerID;
    }
}
