/*
 * Shared base for build-mode scene managers. It runs logic units in UpdateLogic while leaving
 * fixed-step logic empty, and counts how many units are moving each frame to expose a
 * movement-load flag. AttachStateMachine gives soldiers and heroes the build-mode army machine and
 * resource buildings their own machine. Selection sends Select and UnSelect messages and refreshes
 * building operations through the abstract hook. GetMilitary and HasArmy read troop storage plus
 * the heroes held by shrines.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class XCLowLimitSceneManager : XCSceneManager
{
    /// <summary>
    /// reachMoveBurden turns true only when more than 30 units, that is 31 or more, were moving
    /// during the last UpdateLogic.
    /// </summary>
    private static readonly int Max_Move_Count = 30;
    private int mAvatarMoveCount = 0;

    public bool reachMoveBurden
    {
        get { return mAvatarMoveCount > Max_Move_Count; }
    }

    public abstract void UpdateBuildingOperate();

    public override void UpdateLogic()
    {
        base.UpdateLogic();

        // The counter is reset at the start of each pass, so it reflects only this frame's moving
        // units.
        mAvatarMoveCount = 0;

        foreach (ILogicObject unit in _logicUnits)
        {
            switch (unit.LogicState)
            {
                case 0:
                    unit.UpdateLogic();
                    EFObject obj = unit as EFObject;
                    if (obj != null && obj.State == EFStateID.STATE_Move)
                    {
                        ++mAvatarMoveCount;
                    }
                    break;
                case 1:
                    RemoveLogicObject(unit);
                    break;
            }
        }
        
    }

    public override void FixedUpdateLogic()
    {
    }

    protected override void AttachStateMachine(EFObject obj)
    {
        if (obj.objectID == EFObjectID.AID_Worker
            || obj.objectID == EFObjectID.AID_Farmer)
        {
            EFStateMachine sm = obj.gameObject.AddComponent<NPCStateMachine>();
            obj.SetStateMachine(sm);
        }
        else if (obj.objectID >= EFObjectID.AID_SoldierBegin
                && obj.objectID < EFObjectID.AID_SoldierEnd
				|| obj.objectID > EFObjectID.AID_HeroBegin
				&& obj.objectID < EFObjectID.AID_HeroEnd)
        {
            // Soldiers and heroes share the build-mode army machine here; unlike battle mode,
            // friendly and enemy heroes are not told apart.
            EFStateMachine sm = obj.gameObject.AddComponent<ArmyStateMachine_BuildMode>();
            obj.SetStateMachine(sm);
        }
        else if (obj.objectID == EFObjectID.BID_GoldMine || obj.objectID == EFObjectID.BID_Farm)
        {
            EFStateMachine sm = obj.gameObject.AddComponent<ResourceStateMachine>();
            obj.SetStateMachine(sm);
        }
        else
        {
            EFStateMachine sm = obj.gameObject.AddComponent<BuildingStateMachine>();
            obj.SetStateMachine(sm);
        }
    }

    /// <summary>
    /// Null is stored too, which drops the selection without sending UnSelect to the old object. In
    /// edit mode the selected building's info is passed to the edit panel.
    /// </summary>
    protected void Select(GameObject obj)
    {
        mSelected = obj;
        if (mSelected == null)
            return;

        mSelected.SendMessage("Select", SendMessageOptions.DontRequireReceiver);
        UpdateBuildingOperate();
		if( EFGlobal.instance.isEditMode ) {
			EFGlobal.instance.EditMode.panelEdit.SetBuildInfo( mSelected.GetComponent<EFBuilding>() );
		}
    }

    /// <summary>
    /// Does nothing when nothing is selected. The field is cleared before UpdateBuildingOperate
    /// runs, so the refresh sees no selection, and the build speed-up panel is then hidden.
    /// </summary>
    protected void UnSelect()
    {
        if( mSelected == null )
            return;
        mSelected.SendMessage( "UnSelect", SendMessageOptions.DontRequireReceiver );
        mSelected = null;
        UpdateBuildingOperate();
        BrareVioManager.instance.buildUI.mBuildSpeedUI.SetActive(false);
    }

    /// <summary>
    /// Stored troops are summed per avatar ID, so two entries of one ID with 5 and 3 give 8. Each
    /// shrine then adds its available heroes into the same dictionary.
    /// </summary>
    public Dictionary<EFObjectID, WorseInt> GetMilitary()
    {
        Dictionary<EFObjectID, WorseInt> dict = new Dictionary<EFObjectID, WorseInt>();
        List<ArmyData> armyList = XCPlayerManager.instance.mArmyData.storageList;
        for (int i = 0; i < armyList.Count; ++i)
        {
            ArmyData item = armyList[i];
            EFObjectID id = (EFObjectID)item.avatar_id;
            if (dict.ContainsKey(id))
                dict[id] += item.num;
            else
                dict.Add(id, item.num);
        }

        // add hero
        foreach (KeyValuePair<int, EFObject> kv in mDictOther)
        {
            if (kv.Value.objectID == EFObjectID.BID_Shrine)
            {
                Shrine shrine = kv.Value as Shrine;
                shrine.GetAvailableArmy(dict);
            }
        }

        return dict;
    }
    
    public bool HasArmy
    {
        get
        {
			EFGameManager manager = EFGameManager.instance;

            // True as soon as troop storage holds anything. Otherwise a shrine must have an
            // attack-slot hero that is healthy and whose data passes the shrine-level requirement;
            // false when neither holds.
            if (manager.armyTrain.GetCurStorageCapacity() > 0)
            {
                return true;
            }

            foreach( EFObject obj in mDictOther.Values )
            {
				if( obj.objectID != EFObjectID.BID_Shrine )
					continue;

				Shrine shrine = (Shrine)obj;
				System.Collections.Generic.Dictionary<EFObjectID, HeroState> heroStateDict = shrine.heroStateDict;
				HeroPredefinedData mgr = EFUtility.GetHeroPreData();
				foreach( EFObjectID id in shrine.slotHeroAttackList ) {
					HeroState heroState;
					if( heroStateDict.TryGetValue( id, out heroState ) && heroState.isHealth
						    && mgr.GetData(id).GetRequireShrineLevel(0, shrine.level)
					) {
						return true;
					}
				}
            }
            return false;
        }
    }
}
