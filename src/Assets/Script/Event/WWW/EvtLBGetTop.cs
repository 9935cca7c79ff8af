/*
 * Requests a slice of the leaderboard and rebuilds XCPlayerManager.playerRank from the reply,
 * along with the challenge flag and the remaining attempt count. setData asks for entries from 0
 * up to max with type 1. getData first passes the raw reply through
 * EFGlobal.ToLocalPlayerRankFormat and reads the player list from the converted table. The list is
 * kept sorted by ascending Rank using the same insertion rule as EvtLBGetChallenge.
 */
using System.Collections;
using UnityEngine;
using System;

public class EvtLBGetTop : WWWMessage
{
    #region local variables
    // private
    private string api_name = "leaderboard.getList";
    #endregion

    #region public methods

    //---------------------------------------------------------------------------
    public EvtLBGetTop()
    {
    }

    //---------------------------------------------------------------------------
    public void setData(int max)
    {
        AddData("api_name", api_name);
        // start is fixed at 0, so max sets how far down the board the slice reaches. For example,
        // max 50 sends start 0 and end 50.
        AddData("start",0);
        AddData("end", max);
        AddData("type", 1);
    }

    //---------------------------------------------------------------------------
    public void getData()
    {
        // The rest of getData reads the converted table, except left_time, which is read from the
        // raw RecvData.
        Hashtable recvMsg = EFGlobal.instance.ToLocalPlayerRankFormat(RecvData);
        if (recvMsg != null)
        {
            // A status of -1 disables challenging; any other value enables it.
            int temp = Convert.ToInt32(recvMsg["status"]);
            if (temp == -1)
            {
                XCPlayerManager.instance.challengeFlag = false;
            }
            else
            {
                XCPlayerManager.instance.challengeFlag = true;
            }
                XCPlayerManager.instance.challengeLeftTimes = Convert.ToInt32(RecvData["left_time"]);

            // playerRank is the key in the converted table, not in the server's raw reply.
            ArrayList playerRankAry = recvMsg["playerRank"] as ArrayList;
                XCPlayerManager.instance.playerRank.Clear();

                for (int i = 0; i < playerRankAry.Count; i++)
                {
                    Hashtable ht = playerRankAry[i] as Hashtable;
                    PlayerRankData playerRankInfo = new PlayerRankData();

                    playerRankInfo.UID = (string)ht["uid"];
                    playerRankInfo.Rank = Convert.ToInt32(ht["rank"]);
                    // OldRank is filled from s_rank here, while the global challenge list uses
                    // g_rank.
                    playerRankInfo.OldRank = Convert.ToInt32(ht["s_rank"]);
                    playerRankInfo.NickName = (string)ht["nickname"];
                    playerRankInfo.Exp = Convert.ToInt32(ht["exp"]);
                    playerRankInfo.ReputationPoint = Convert.ToInt32(ht["achieve_point"]);
                    
                    playerRankInfo.GuildID = (string)ht["union_id"];
                    playerRankInfo.GuildName = (string)ht["name"];
                    playerRankInfo.BannerId = Convert.ToInt32(ht["flag"]); 
					if (ht.ContainsKey("head"))
					{
						playerRankInfo.LogoID = (EFObjectID)(Convert.ToInt32(ht["head"]));
					}
					// ChallengeTimes is only set when the entry carries times; otherwise it keeps
					// the default from PlayerRankData.
					if (ht.ContainsKey("times"))
					{
						playerRankInfo.ChallengeTimes = Convert.ToInt32(ht["times"]);
					}
                    // Only can equal to 1 marks the player as attackable.
                    if(Convert.ToInt32(ht["can"]) == 1)
                    {
                        playerRankInfo.CanBeAttacked = true;
                    }
                    else
                    {
                        playerRankInfo.CanBeAttacked = false;
                    }

                    if (XCPlayerManager.instance.playerRank.Count == 0)
                    {
                        XCPlayerManager.instance.playerRank.Add(playerRankInfo);
                    }
                    else
                    {
                        bool bInserted = false;
                        // Because the test is a strict less-than, a player whose Rank equals an
                        // existing one goes after it. Ranks 3, 1, 3 end up as [1,3,3], with the
                        // two 3s in arrival order.
                        for (int j = 0; j < XCPlayerManager.instance.playerRank.Count; j++)
                        {
                            if (playerRankInfo.Rank < XCPlayerManager.instance.playerRank[j].Rank)
                            {
                                XCPlayerManager.instance.playerRank.Insert(j, playerRankInfo);
                                bInserted = true;
                                break;
                            }
                        }

                        if (!bInserted)
                        {
                            XCPlayerManager.instance.playerRank.Add(playerRankInfo);
                        }
                    }
                }
        }
    }

    #endregion
}
