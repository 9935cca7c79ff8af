/*
 * Asks for the challenge battle log and rebuilds XCPlayerManager.challengeLog from the reply.
 * setData sends type 1 when isSingle is true and -1 otherwise. getData only touches the log when
 * the code is 0; any other code leaves the previous entries in place.
 */
using System.Collections;
using System;

public class EvtLBGetChallengeLog : WWWMessage
{
    #region local variables
    // private
    private string api_name = "api.getChallengeLog";
    #endregion

    #region public methods

    //---------------------------------------------------------------------------
    public EvtLBGetChallengeLog()
    {
    }

    //---------------------------------------------------------------------------
	public void setData(bool isSingle)
    {
        AddData("api_name", api_name);
		if (isSingle) {
			AddData ("type", 1);
		}
		else{
			AddData ("type", -1);
		}
    }

    //---------------------------------------------------------------------------
    public void getData()
    {
		int retCode = Convert.ToInt32(RecvData["code"]);
		if (retCode == 0) 
		{
			XCPlayerManager.instance.challengeLog.Clear();

			ArrayList recvArray = RecvData["logs"] as ArrayList;
			for (int i=0; i<recvArray.Count; i++) 
			{
				ChallengeLogData data = new ChallengeLogData ();
				// Each log entry is a positional array of at least 12 items. Items 0 to 4 describe
				// the attacker, 5 to 9 the defender, 10 is the star count and 11 the time.
				ArrayList logArray = recvArray [i] as ArrayList;

				data.attackID = logArray[0] as string;
				data.attackName = logArray[1] as string;
				data.attackServerID = Convert.ToInt32(logArray[2]);
				data.attackUnionName = logArray[3] as string;
				data.attackUnionFlag = Convert.ToInt32(logArray[4]);

				data.defenceID = logArray[5] as string;
				data.defenceName = logArray[6] as string;
				data.defenceServerID = Convert.ToInt32(logArray[7]);
				data.defenceUnionName = logArray[8] as string;
				data.defenceUnionFlag = Convert.ToInt32(logArray[9]);

				data.star = Convert.ToInt32(logArray[10]);
				data.time = Convert.ToInt32(logArray[11]);

				// Inserting at index 0 reverses the server order, so logs received as A, B, C are
				// stored as C, B, A.
				XCPlayerManager.instance.challengeLog.Insert(0, data);
			}
		}
    }

    #endregion
}
