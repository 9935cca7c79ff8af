/*
 * Reports the end of a challenge with its star result. On result code 0 it reads the battle id,
 * both star arrays and the gem total, and the gem total replaces the local count.
 */
using System;
using System.Collections;
using ValvaTix;


/// <summary>
/// 演練結束通知MSG
/// </summary>
public class EvtBattleEndChallenge : WWWMessage
{
    private string api_name = "api.endChallenge";
    public string battle_id;
    public int[] attackPoints;
    public int[] beAttackPoints;
    public string opponet_id;
    public int retCode = 0;

    public EvtBattleEndChallenge()
    {
    }
    public void setData(int star)
    {
        AddData("api_name", api_name);
        AddData("star", star);
        // The type is read from XCPlayerManager.isSingleChallenge when the call is made, not
        // passed in: 1 when set, -1 otherwise.
        if (XCPlayerManager.instance.isSingleChallenge)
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
        if (retCode == 0/*kOK*/)
        {
			battle_id = (string)data["battle_id"];
            Hashtable points = data["attack"] as Hashtable;
			// Both arrays are sized by their table's Count and filled from keys star_0 upward.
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
            int gem = Convert.ToInt32(data["gem"]);
            XCPlayerManager.instance.Player.InitGem(gem);
            
            return true;
        }

        return false;
    }
}
