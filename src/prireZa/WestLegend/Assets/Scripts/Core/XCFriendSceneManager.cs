/*
 * Runs a base built from opponent data. On creation it fills the storages with the opponent's gold
 * and food. Presses keep at most one selected object, and the operation menu offers only info,
 * plus the empire view on the empire castle when the opponent has a guild.
 */
using UnityEngine;
using System.Collections.Generic;

public class XCFriendSceneManager : XCLowLimitSceneManager
{
    /************************************/
    /* public function
    /************************************/
    public XCFriendSceneManager()
    {
    }
    public override void Exit()
    {
        // The selection is cleared after the base exit runs.
        base.Exit();

        // unselect
        UnSelect();
    }
    public override void OnCreate(List<ObjectData> initData)
    {
        base.OnCreate(initData);

        // resources
        AssignResourceToStorages(Resource.RESOURCE_Gold, mOpponentData.GetGold());
        AssignResourceToStorages(Resource.RESOURCE_Food, mOpponentData.GetFood());
    }
    public override void OnPress(GameObject obj, Vector3 hitPos)
    {  
        // With nothing selected, a press on the ground does nothing. A press on the ground or on
        // the selected object clears the selection, and a press on another object moves the
        // selection to it.
        if (obj==null)
        {
            return;
        }
        if (mSelected == null)
        {
            if (obj.layer != LayerMask.NameToLayer("Ground"))
            {
                Select(obj);
            }
        }
        else if (obj.layer == LayerMask.NameToLayer("Ground"))
        {
            UnSelect();
        }
        else if (mSelected == obj)
        {
            UnSelect();
        }
        else
        {
            UnSelect();
            Select(obj);
        }
        
    }
    public override void UpdateBuildingOperate()
    {
        // Bit flags for the menu; with no building selected it stays 0, and OnSelect gets 0 and
        // null.
        int type = 0;
        // info
        EFBuilding _building = null;
        if (mSelected != null)
        {
             _building = mSelected.GetComponent<EFBuilding>();
            if (_building != null)
            {
                // Info needs level above 0 and is never offered for the rally point.
                if (_building.level > 0 && _building.objectID!=EFObjectID.BID_RallyPoint)
                {
                    type |= BuildingOperate.Type.OPERATE_Info;
                }
                // empire
               if (_building.objectID == EFObjectID.BID_EmpireCastle)
               {
                   if (XCPlayerManager.instance.Opponent.GuildInfo.HasGuild)
                   {
                       type |= BuildingOperate.Type.OPERATE_ViewEmpire;
                   }
               }
            }
        }
        BrareVioManager.instance.commomUI.OnSelect(type, _building);
    }
}
