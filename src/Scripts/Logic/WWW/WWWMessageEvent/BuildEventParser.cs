/*
 * Requests all building data, either for the player or, when isPlayer is false, for the current
 * opponent's GUID, with the layout sent as "li". getData only returns the raw reply. The nested
 * FriendMap keeps a friend troop list, sends a match-layout request for the opponent, and later
 * spreads those troops over the military camps of the active friend scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CustomPlugins;
using UnityEngine;
using ValvaTix;

public class EvtGetAllBuildData : WWWMessage
{
    string api_name = "api.getAllBuildData";

    public EvtGetAllBuildData() : base()
    {}

    public void setData( bool isPlayer, LayoutType ltype )
    {
        AddData( "api_name", api_name );

        if ( !isPlayer )
        {
            AddData( "uid", XCPlayerManager.instance.Opponent.GUID );
        }

        // Match sends "m" and CityWar sends "cw". This overload never sends a numeric map.
        switch ( ltype )
        {
            case LayoutType.Match :
                AddData( "li", "m" );
                break;

            case LayoutType.CityWar :
                AddData( "li", "cw" );
                break;
        }
    }

    public void setData( bool isPlayer, int mapNo )
    {
        AddData( "api_name", api_name );

        if ( !isPlayer )
        {
            AddData( "uid", XCPlayerManager.instance.Opponent.GUID );
        }

        // This overload sends the map number itself as "li", in place of the letter code.
        AddData( "li", mapNo );
    }

    public Hashtable getData()
    {
        return RecvData;
    }

    public enum LayoutType : int
    {
        Match   = 0,
        CityWar = 1
    }


    /// <summary>
    /// 好友部队添加用map获取
    /// </summary>
    internal class FriendMap : EvtGetAllBuildData
    {
        private ArrayList _ftrs;

        internal FriendMap(ArrayList friendTroops)
        {
            _ftrs = friendTroops;
            setData(false, LayoutType.Match);
        }

        internal void AddFriendTroops()
        {
            if (_ftrs == null)
            {
                return;
            }

            XCSceneManager xcSM = EFCamera.instance.activeSceneManager;
            // Without a friend scene this returns early and keeps _ftrs, so a later call can still
            // place the troops.
            if (!(xcSM is XCFriendSceneManager))
            {
                return;
            }

            List<MilitaryCamp> camps = xcSM.militaryCampList;
            int campCount = camps.Count;

            // The list is flat pairs: troop id at even indexes and count right after it.
            ArrayList troopList = _ftrs;
            int count = troopList.Count;
            int campIndex = 0;
            PlayerData opponent = XCPlayerManager.instance.Opponent;
            for (int i=0; i<count; i += 2)
            {
                EFObjectID avatarID = EFUtility.TID_S2C(Convert.ToInt32(troopList[i]));
                // Converted ids of 800 and above are skipped, along with their counts.
                if ((int)avatarID >= 800)
                {
                    continue;
                }
                int num = Convert.ToInt32(troopList[i + 1]);
                // Each camp gets at most the rounded-up share. For example, 7 troops over 3 camps
                // gives a share of 3, and the camps receive 3, 3 and 1.
                int avgNum = Mathf.CeilToInt((float)num / (float)campCount);

                do
                {
                    // campIndex carries over between troop types, so the next type starts at the
                    // camp after the last one filled.
                    camps[campIndex++].militaryList.Add(new ArmyData(){avatar_id = (int)avatarID, level = (WorseInt)opponent.GetSoldierLevel(avatarID), num = (num > avgNum ? avgNum : num)});
                    if (campIndex == campCount)
                    {
                        campIndex = 0;
                    }
                    num -= avgNum;
                } while (num > 0);
            }

            // Each camp is Reset only after all troops have been added.
            for(int i=0; i<campCount; ++i)
            {
                camps[i].Reset();
            }
            // Clearing the list makes any further call a no-op.
            _ftrs = null;
        }
    }
}
