/*
 * Builds one request that both deletes buildings and saves the current player's building list,
 * using the player's GUID as uid. The pending deletion ids are copied into build_ids and the
 * pending list is then cleared, so a second call sends no deletions. setData returns true when
 * there was anything to delete or when a save map was produced.
 */
using System.Collections;
using UnityEngine;

//------------------------------------------------------------------------
public class EvtSetAndDeleteBuildDatas : WWWMessage
{
    #region local variables
    // private
    private string api_name = "api.setAndDeleteBuildDatas";
    #endregion

    #region public methods

    //---------------------------------------------------------------------------
    public EvtSetAndDeleteBuildDatas()
    {
    }

    //---------------------------------------------------------------------------
    public bool setData()
    {
        bool result = false;

        AddData("api_name", api_name);

        //当前用户自己的建筑数据
        PlayerData cur_player = XCPlayerManager.instance.Player;
        AddData("uid", XCPlayerManager.instance.Player.GUID);

        //待删除的列表
        if(cur_player.deleteBuildingList.Count > 0)
        {
            ArrayList deleteList = RequireArrayList("build_ids");
            for(int i = 0 ; i < cur_player.deleteBuildingList.Count ; i++)
            {
                AddData(deleteList, cur_player.deleteBuildingList[i]);
            }
            // The pending deletions are cleared as soon as they are queued, before any reply
            // arrives.
            cur_player.deleteBuildingList.Clear();
            result = true;
        }

        //待保存数据放在服务端组合
        Hashtable dic = XCDataManager.instance.SaveToString(false, true);
        if (dic != null)
        {
            //保存列表
            ArrayList tempSaveList = dic["map"] as ArrayList;
            ArrayList saveList = RequireArrayList("build_list");
            for (int i = 0 ; i < tempSaveList.Count ; i++)
            {
                AddData(saveList, tempSaveList[i] as Hashtable);
            }

            result = true;
        }
        
        return result;
    }
    #endregion
}
