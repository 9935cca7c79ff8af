/*
 * Builds requests for the union.unionOp endpoint and reads back its replies. Each setData method
 * records the action in ActType and adds api_name, a cmd value and any id to the outgoing message
 * through AddData. After the reply arrives, getData checks the ret flag and, only for the
 * member-list request, overwrites XCPlayerManager's shared guildDetail with the guild fields and a
 * rebuilt member list. It then splits the guild's repute among members into APc shares weighted by
 * activity and rank, and finally re-sorts the list by its default ordering.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class EvtUnionOpEvent : WWWMessage
{
    #region local variables
    // private
    private string api_name = "union.unionOp";

    //public
    public UnionActType ActType;
    public string GuildId;
    #endregion

    #region public methods

    //---------------------------------------------------------------------------
    public EvtUnionOpEvent()
    {
    }

    //---------------------------------------------------------------------------
    public void setDataAdd(string guild_id)
    {
        // ActType is what getData later checks; only Get causes the reply to be parsed.
        ActType = UnionActType.Add;
        AddData("api_name", api_name);
        AddData("cmd", "add");
        AddData("union_id", guild_id);
        // GuildId is kept so that each parsed member can be stamped with it as UnionID.
        GuildId = guild_id;
    }

    //---------------------------------------------------------------------------
    public void setDataKick(string kick_uid)
    {
        ActType = UnionActType.Kick;
        AddData("api_name", api_name);
        AddData("cmd", "kick");
        AddData("kick_uid", kick_uid);
    }

    //---------------------------------------------------------------------------
    public void setDataQuit()
    {
        ActType = UnionActType.Quit;
        AddData("api_name", api_name);
        AddData("cmd", "quit");
    }

    //---------------------------------------------------------------------------
    public void setDataGetNumbers(string guild_id)
    {
        ActType = UnionActType.Get;
        AddData("api_name", api_name);
        AddData("cmd", "getMembers");
        AddData("union_id", guild_id);
        GuildId = guild_id;
    }

    //---------------------------------------------------------------------------
    public bool getData()
    {
        // A reply without a ret key counts as success; only an explicit false returns false.
        if (RecvData.ContainsKey("ret") && !GetBoolean("ret")) return false;

        if (ActType == UnionActType.Get)
        {
            Hashtable recvMsg = RecvData;
            long nowtime = EFGlobal.ServerTimeStamp;
            if (recvMsg != null)
            {
                GuildDetailData getData = XCPlayerManager.instance.guildDetail;
                int repute = Convert.ToInt32(recvMsg["repute"]);
                getData.MaxCount = Convert.ToInt32(recvMsg["max_num"]);
                getData.Description = (string)recvMsg["slogan"];
                getData.RequirementId = Convert.ToInt32(recvMsg["restriction"]);
                getData.ReputationPoint = repute;
                getData.Level = Convert.ToInt32(recvMsg["level"]);
                getData.Stars = Convert.ToInt32(recvMsg["star"]);
                // power_id is offset by 10000 to form the object id, so 5 becomes 10005.
                getData.ForceID = (EFObjectID)(10000 + Convert.ToInt32(recvMsg["power_id"]));
                getData.ForceMedalNum = (WorseInt)Convert.ToInt32(recvMsg["power_score"]);

                ArrayList ay = recvMsg["members"] as ArrayList;
                int num = ay.Count;
                List<GuildMemberDetailData> guildList = getData.guildMemberDetail;
                guildList.Clear();
                for (int i = 0; i < num; i++)
                {
                    Hashtable ht = (Hashtable)ay[i];
                    GuildMemberDetailData data = new GuildMemberDetailData();
                    long status = Convert.ToInt64(ht["status"]);

                    // Rank follows the server's member order, fixed before any sorting below.
                    data.Rank = i + 1;
                    data.NickName = (string)ht["nickname"];
                    data.Exp = Convert.ToInt32(ht["exp"]);
                    data.UID = (string)ht["uid"];
                    data.ReputationPoint = Convert.ToInt32(ht["achieve_point"]);

                    data.Job = Convert.ToInt32(ht["role_grade"]);
                    data.TroopsDonated = Convert.ToInt32(ht["send_solider_num"]);
                    data.TroopsReceived = GetInteger(ht["receive_solider_num"]);
                    data.Pep = Convert.ToInt32(ht["star"]);
                    // Status is both stored and used below as an offline timestamp when it is
                    // above 1; 0 or 1 keeps full points.
                    data.LastLeftTime = (int)status;
                    // A missing head falls back to 3001 and a missing contribute to 0 through the
                    // default-taking reader.
                    data.LogoID = (EFObjectID)GetIntegerOrDefault(ht["head"],3001);
                    data.Medal = Convert.ToInt32(ht["power_score"]);
                    data.Donate = GetIntegerOrDefault(ht["contribute"], 0);
                    data.UnionID = GuildId;
                    getData.guildMemberDetail.Add(data);

                    //APC
                    if (repute == 0)
                    {
                        data.APc = 0;
                    }
                    else
                    {
                        data.APc = data.ReputationPoint;
                        if (status > 1)
                        {
                            //offline
                            int leftTime = (int)(nowtime - status);
                            if (leftTime >= 2 * 7 * 86400)
                            {
                                data.APc = 0;
                            }
                            else if (leftTime >= 7 * 86400)
                            {
                                // Seven to thirteen whole days offline scale points by (14 - days)
                                // * 0.125; for example 10 days turns 1000 into 1000 * 4 * 0.125 =
                                // 500, and 14 or more days give 0 above.
                                data.APc = (int)Math.Round(data.APc * (14 - leftTime / 86400) * 0.125);
                            }
                        }
                    }
                }

                // This sort is descending by APc, so the most active members take the larger tiers
                // below.
                guildList.Sort((u1, u2)=>
                {
                    return u2.APc.CompareTo(u1.APc);
                });

                // j is declared outside the loop so that, afterwards, it tells how many members
                // received a share.
                int j = 0;
                for (; j < num; j++)
                {
                    var mtemp = guildList[j];
                    // After the descending sort, every member past the first zero APc is also
                    // zero, so the loop can stop here.
                    if (mtemp.APc == 0) break;
                    // Ranks 1 to 10 take 40 percent of their APc, 11 to 20 take 20 percent, 21 to
                    // 30 take 10 percent and the rest 5 percent, floored; APc 1000 at j = 0 gives
                    // 400.
                    double tempAPc = mtemp.APc;
                    //calc jiaocheng
                    if (j < 10) tempAPc *= 0.4;
                    else if (j < 20) tempAPc *= 0.2;
                    else if (j < 30) tempAPc *= 0.1;
                    else tempAPc *= 0.05;
                    int jiaochen = (int)Math.Floor(tempAPc);

                    repute -= jiaochen;
                    // When repute runs out, this member gets only what was left, and every later
                    // member gets 0.
                    if (repute < 0)
                    {
                        mtemp.APc = repute + jiaochen;
                        repute = 0;
                    }
                    else
                    {
                        mtemp.APc = jiaochen;
                    }
                }

                // The j > 0 check keeps the index valid when no member had a nonzero APc.
                if (repute > 0 && j > 0)
                {
                    //剩余声望加给最后一个人
                    guildList[j - 1].APc += repute;
                }

                // This parameterless sort uses the element type's own comparison and replaces the
                // APc order.
                guildList.Sort();
            }
        }
        return true;
    }

    //---------------------------------------------------------------------------
    public Hashtable GetReveivedData()
    {
        // This returns the raw reply table, for callers that need fields getData does not map.
        return RecvData;
    }
    #endregion
}
