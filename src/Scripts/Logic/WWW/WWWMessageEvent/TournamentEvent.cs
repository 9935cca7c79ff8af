/*
 * Requests the league leaderboard. On code 0 it rebuilds the shared ranking list, updates the
 * player's tournament rank when "lv" is present, shows the normal view and returns true. On any
 * other code it passes that code to DisplayEmpty and returns false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CustomPlugins;

public class EvtGetLeagueLeadboard : WWWMessage
{
    string api_name = "leaderboard.getLeagueList";

    public EvtGetLeagueLeadboard()
        : base()
    {

    }

    public void setData()
    {
        AddData( "api_name", api_name );
    }

    public bool getData()
    {
        int code  =  Convert.ToInt32(RecvData["code"]);

        if (code == 0)
        {
            List<TournamentRankData> rankData = XCPlayerManager.instance.mTournamentRankData;
            // The shared list is cleared and refilled in place only on success, so a failed
            // request keeps the previous ranking.
            rankData.Clear();

            ArrayList arrPlayers = RecvData["players"] as ArrayList;

            for ( int i = 0; i != (int)arrPlayers.Count; ++i )
            {
                Hashtable htLeadboard = arrPlayers[ i ] as Hashtable;
                TournamentRankData data = new TournamentRankData();
                data.uid = htLeadboard[ "uid" ] as string;
                data.nickName = htLeadboard[ "nickname" ] as string;
                data.headIcon = (EFObjectID)Convert.ToInt32(htLeadboard ["head"]);
                data.exp = Convert.ToInt32(htLeadboard["exp"]);
                data.curRank = Convert.ToInt32(htLeadboard["rank"]);
                data.lastRank = Convert.ToInt32(htLeadboard["l_rank"]);
                data.repution = Convert.ToInt32(htLeadboard["achieve_point"]);

                // Without "union_id" the entry gets an empty string, not null, as its union id.
                if (htLeadboard.ContainsKey("union_id"))
                {
                    data.unionID = htLeadboard["union_id"] as string;
                    data.unionName = htLeadboard["name"] as string;
                    data.unionFlag = Convert.ToInt32(htLeadboard["flag"]);
                }
                else
                {
                    data.unionID = string.Empty;
                }
                rankData.Add( data );
            }

            if (RecvData.ContainsKey( "lv" ))
            {
                // The old rank keeps the value from before this reply, and it is saved before the
                // overwrite.
                XCPlayerManager.instance.Player.mTournamentOldRank = XCPlayerManager.instance.Player.mTournamentRank;
                XCPlayerManager.instance.Player.mTournamentRank = (WorseInt)Convert.ToInt32(RecvData["lv"]);
                // A negative level is clamped to 0, so -1 becomes 0, before the icon is refreshed.
                if( (int)XCPlayerManager.instance.Player.mTournamentRank < 0 )
                {
                    XCPlayerManager.instance.Player.mTournamentRank = (WorseInt)0;
                }
                XCPlayerManager.instance.Player.UpdateTourIcon();
            }

            TournamentUI.instance.DisplayNormalInfo();

            return true;
        }
        else
        {
            TournamentUI.instance.DisplayEmpty(code);
            return false;
        }
    }
}
