/*
 * Sends a building list to api.setBuildDatas, either for the local player or, when isPlayer is
 * false, for the current opponent identified by uid. The second argument to SaveToString switches
 * between the two. setData returns true only when SaveToString produced a table, whose map list is
 * copied into build_list.
 */
using System.Collections;
using UnityEngine;

public class EvtSetBuildData : WWWMessage
{
    #region local variables
    // private
    private string api_name = "api.setBuildDatas";
    #endregion

    #region public methods

    //---------------------------------------------------------------------------
    public EvtSetBuildData()
    {
    }

    //---------------------------------------------------------------------------
    public bool setData(bool isPlayer)
    {
        AddData("api_name", api_name);

        //待保存数据放在服务端组合
        Hashtable dic;
        if (isPlayer)
        {
            dic = XCDataManager.instance.SaveToString(false, true);
        }
        else
        {
            // Only the opponent save carries a uid; the player save leaves it out.
            AddData("uid", XCPlayerManager.instance.Opponent.GUID);
            dic = XCDataManager.instance.SaveToString(false, false);
        }
        if (dic != null)
        {
            //保存列表
            ArrayList tempSaveList = dic["map"] as ArrayList;
            ArrayList saveList = RequireArrayList("build_list");
            for(int i = 0 ; i < tempSaveList.Count ; i++)
            {
                AddData(saveList, tempSaveList[i] as Hashtable);
            }

            return true;
        }
        
        return false;
    }
    #endregion
}
