/*
 * Builds the request for the global challenge leaderboard and unpacks the reply into the shared
 * XCPlayerManager instance. setData only adds the API name, and getData reads RecvData once the
 * reply has arrived. The reply sets the challenge flag and the remaining attempt count, then
 * rebuilds challengeRank. The list is kept in ascending Rank order by inserting each player as it
 * is read.
 */
using System.Collections;
using UnityEngine;
using System;

public class EvtLBGetChallenge : WWWMessage
{
    #region local variables
    // private
    private string api_name = "leaderboard.getGlobalList";
    #endregion

    #region public methods

    //---------------------------------------------------------------------------
    public EvtLBGetChallenge()
    {
    }

    //---------------------------------------------------------------------------
    public void setData()
    {
        AddData("api_name", api_name);
    }

    //---------------------------------------------------------------------------
    public void getData()
    {
        Hashtable recvMsg = RecvData;
        if (recvMsg != null)
        {
            // A status of -1 turns the challenge flag off; any other status, including a missing
            // one (Convert.ToInt32(null) gives 0), turns it on.
            int temp = Convert.ToInt32(recvMsg["status"]);
            if (temp == -1)
            {
                XCPlayerManager.instance.challengeFlag = false;
            }
            else
            {
                XCPlayerManager.instance.challengeFlag = true;
            }
                XCPlayerManager.instance.challengeLeftTimes = Convert.ToInt32(recvMsg["left_time"]);

            ArrayList playerRankAry = recvMsg["players"] as ArrayList;
            // The list is emptied first so that players from an earlier reply do not stay mixed in
            // with the new ones.
            XCPlayerManager.instance.challengeRank.Clear();

            for (int i = 0; i < playerRankAry.Count; i++)
            {
                Hashtable ht = playerRankAry[i] as Hashtable;
                ChallengeRankData playerRankInfo = new ChallengeRankData();

                playerRankInfo.UID = (string)ht["uid"];
                playerRankInfo.Rank = Convert.ToInt32(ht["rank"]);
                // OldRank comes from g_rank here, while EvtLBGetTop fills it from s_rank.
                playerRankInfo.OldRank = Convert.ToInt32(ht["g_rank"]);
                playerRankInfo.NickName = (string)ht["nickname"];
                playerRankInfo.Exp = Convert.ToInt32(ht["exp"]);
                playerRankInfo.ReputationPoint = Convert.ToInt32(ht["achieve_point"]);
                
                playerRankInfo.GuildID = (string)ht["union_id"];
                playerRankInfo.GuildName = (string)ht["name"];
                playerRankInfo.BannerId = Convert.ToInt32(ht["flag"]);
                playerRankInfo.ServerId = Convert.ToInt32(ht["server_id"]);

                // When head is absent, LogoID keeps the default that ChallengeRankData gives it.
                if (ht.ContainsKey("head"))
				{
					playerRankInfo.LogoID = (EFObjectID)(Convert.ToInt32(ht["head"]));
				}
                // Only a value of exactly 1 makes the player attackable; 0, a missing key or any
                // other number gives false.
                if(Convert.ToInt32(ht["can"]) == 1)
                {
                    playerRankInfo.CanBeAttacked = true;
                }
                else
                {
                    playerRankInfo.CanBeAttacked = false;
                }

                if (XCPlayerManager.instance.challengeRank.Count == 0)
                {
                    XCPlayerManager.instance.challengeRank.Add(playerRankInfo);
                }
                else
                {
                    bool bInserted = false;
                    // Each player goes in before the first entry with a strictly larger Rank, so
                    // equal ranks keep the order they arrived in. For ranks arriving as 5, 2, 5,
                    // 1, the list becomes [5], [2,5], [2,5,5], then [1,2,5,5].
                    for (int j = 0; j < XCPlayerManager.instance.challengeRank.Count; j++)
                    {
                        if (playerRankInfo.Rank < XCPlayerManager.instance.challengeRank[j].Rank)
                        {
                            XCPlayerManager.instance.challengeRank.Insert(j, playerRankInfo);
                            bInserted = true;
                            break;
                        }
                    }

                    if (!bInserted)
                    {
                        XCPlayerManager.instance.challengeRank.Add(playerRankInfo);
                    }
                }
            }
        }
    }

    #endregion
}
