/*
 * Builds and parses a revenge request against one player. setData fills in the target uid,
 * protocol version 2 and, when given, a battle id. getData reads the reply: on success it fills
 * both star arrays and closes the empire-and-rank UI. Otherwise it either records the target's
 * status or retags the stored replay as revenged.
 */
using System;
using System.Collections;
using ValvaTix;
using ValvaTix.Replay;
using COCLocalization;

public class EvtAttackAppointPlayer : WWWMessage
{
	private string api_name = "api.revenge";
	public string opponet_id;
	public string battle_id;
	public int[] attackPoints;
	public int[] beAttackPoints;
    public string target_status;
    public int time;

    public EvtAttackAppointPlayer()
    {
    }

    public void setData(string uid, string battleID)
    {
        AddData("api_name", api_name);
        AddData("appoint_uid", uid);
        AddData("v", 2);
        if(battleID != null)
        {
            AddData("battle_id", battleID);
            battle_id = battleID;
        }
        opponet_id = uid;
    }

    public bool getData()
    {
        // On success, "attack" and "beattack" map keys star_0, star_1 and so on to values. Each
        // array is sized from its table's Count, so the keys must run from zero without gaps.
        if(((bool)RecvData["ret"]))
        {
			Hashtable data = RecvData["data"] as Hashtable;
			battle_id = (string) data["battle_id"];
            Hashtable points = data["attack"] as Hashtable;
			attackPoints = new int[points.Count];
			for(int i = 0; i < attackPoints.Length; ++i)
			{
				attackPoints[i] = Convert.ToInt32(points["star_" + i]);
			}

            points = data["beattack"] as Hashtable;
			beAttackPoints = new int[points.Count];
			for(int i = 0; i < beAttackPoints.Length; ++i)
			{
				beAttackPoints[i] = Convert.ToInt32(points["star_" + i]);
			}

            EmpireAndRankUI.instance.SendMessage("OnCloseClick");
            return true;
        }
        else if(RecvData.ContainsKey("data"))
        {
            Hashtable data = RecvData["data"] as Hashtable;
            target_status = (string)data["status"];
            if (target_status == "onshield")
            {
                time = Convert.ToInt32(data["time"]);
            }
        }
        else
        {
            // With no data table, the record is looked up by the battle id saved in setData. Only
            // a Match or MatchWatch record is retagged Revenged and saved.
            PopupTips.Push(L.IET_Revenged);
            Record r = Manager.GetRecord(battle_id);
			if(r != null)
			{
			if(r.Type == BattleType.Match || r.Type == BattleType.MatchWatch)
			{
				r.Type = BattleType.Revenged;
				Manager.SaveResults();
			}
			}
        }
        return false;
    }
}
