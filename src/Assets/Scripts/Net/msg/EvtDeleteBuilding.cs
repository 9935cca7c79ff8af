/*
 * Sends the ids in the player's or the opponent's delete list under build_ids, then empties that
 * list.
 */
using System.Collections;
using ValvaTix;

/// <summary>
/// 删除建筑请求MSG
/// </summary>
public class EvtDeleteBuilding : WWWMessage
{
    private string api_name = "api.deleteBuilds";

    public EvtDeleteBuilding()
    {
    }
    /// <summary>
    /// Ids are appended one by one to the array from RequireArrayList, and the source list is then
    /// cleared so they are sent once. With an empty list the request holds only api_name and uid,
    /// and false is returned.
    /// </summary>
    public bool setData(bool isPlayer)
    {
        AddData("api_name", api_name);
        PlayerData playerData;
        if (isPlayer)
        {
            playerData = XCPlayerManager.instance.Player;
            AddData("uid", XCPlayerManager.instance.Player.GUID);
        }
        else
        {
            playerData = XCPlayerManager.instance.Opponent;
            AddData("uid", XCPlayerManager.instance.Opponent.GUID);
        }

        if (playerData.deleteBuildingList.Count > 0)
        {
            ArrayList data = RequireArrayList("build_ids");
            for (int i = 0; i < playerData.deleteBuildingList.Count; ++i)
            {
                AddData(data, playerData.deleteBuildingList[i]);
            }
            playerData.deleteBuildingList.Clear();
            return true;
        }
        return false;
    }
}
