/*
 * Sends a challenge request for an opponent, with type 1 for a single challenge and -1 otherwise.
 * On result code 0 it reads the battle id, both star arrays and the player's gem total from the
 * reply.
 */
using System;
using System.Collections;
using ValvaTix;

public class EvtBattleChallenge : WWWMessage
{
    private string api_name = "api.challenge";
    public string battle_id;
	public int[] attackPoints;
	public int[] beAttackPoints;
    public string opponet_id;
    public int retCode = 0;
    public bool isSingle = false;

    public EvtBattleChallenge()
    {
    }

    public void setData(string opponentID, bool single)
    {
        AddData("api_name", api_name);
        AddData("op_id", opponentID);
        AddData("v", 2);
        opponet_id = opponentID;
        isSingle = single;
        if(isSingle)
        {
            AddData("type", 1);
        }
        else
        {
            AddData("type", -1);
        }
    }

    public bool getData()
    {
        retCode = Convert.ToInt32(RecvData["code"]);
        Hashtable data = (Hashtable)RecvData["data"];
        if (retCode == 0 /*ok*/)
        {
			battle_id = (string)data["battle_id"];
            Hashtable points = data["attack"] as Hashtable;
			attackPoints = new int[points.Count];
			for(int i = 0; i < attackPoints.Length; ++i)
			{
				attackPoints[i] = Convert.ToInt32(points["star_" + i]);
				// Entries 0 and 1 of attackPoints are always overwritten with zero, whatever the
				// server sent; only index 2 and up keep the server's values.
				if(i < 2)
				{
					attackPoints[i] = 0;
				}
			}

            points = data["beattack"] as Hashtable;
			beAttackPoints = new int[points.Count];
			for(int i = 0; i < beAttackPoints.Length; ++i)
			{
				beAttackPoints[i] = Convert.ToInt32(points["star_" + i]);
			}

            int gem = Convert.ToInt32(data["gem"]);
            // The server's gem total replaces the local one through InitGem.
            XCPlayerManager.instance.Player.InitGem(gem);

            return true;
        }

        return false;
    }
}
