/*
 * Sends a union creation request: the name, the banner id as flag, the description as slogan and
 * the requirement id as restriction. getData reports the reply's ret field as a bool.
 */
using System.Collections;
using ValvaTix;

/// <summary>
/// 建立联盟请求MSG
/// </summary>
public class EvtCreateUnion : WWWMessage
{
    private string api_name = "union.createUnion";
    private string Description;
    private int BannerId;
    private int RequirementId;

    public EvtCreateUnion()
    {
    }

    public void setData(string unionName, string description, int bannerId, int requirementId)
    {
        Description = description;
        BannerId = bannerId;
        RequirementId = requirementId;

        // force is always sent as the string "0", not a number.
        AddData("force", "0");
        AddData("api_name", api_name);
        AddData("name", unionName);
        AddData("flag", BannerId);
        AddData("slogan", Description);
        AddData("restriction", RequirementId);
    }

    public bool getData()
    {
        bool firstLogin = WWWMessage.GetBoolean(RecvData["ret"]);
        return firstLogin;
    }

    /// <summary>
    /// Returns the whole raw reply table, for callers that need fields other than ret.
    /// </summary>
    public Hashtable GetReveivedData()
    {
        return RecvData;
    }
}
