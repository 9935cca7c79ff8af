/*
 * Sends an api.speedup request for army (type 1) or temple (type 2) training, with the processing
 * mask shown from encode until decode. Codes 0 and -3 count as success: the returned end time
 * becomes the boost end on the magic data for the temple, or on the army data otherwise, and the
 * matching trainer updates its scale and starts its boost effect. Code -2 fails but still updates
 * gems; any other code only shows the failure tip.
 */
using COCLocalization;
using System;

public class EvtSpeedup : WWWMessage
{
	public enum SpeedUpType
	{
		SU_Army = 1,
		SU_Temple = 2
	}

	private const string api_name = "api.speedup";
	private SpeedUpType mType;
	
	public EvtSpeedup(SpeedUpType type)
	{
		AddData("api_name", api_name);
		AddData("type", (int) type);

		mType = type;
	}
	
	public override void encode()
	{
        base.encode();
        ProcessingMask.Show();
	}
	
	public override void decode()
	{
        ProcessingMask.Hide();
        var code = Convert.ToInt32(RecvData["code"]);
		if (code == 0 || code == -3)
		{
			EFGlobal.instance.popupTips.PushTip(L.ITT_SpeedUpSuccess);
			var end = Convert.ToInt32(RecvData["end"]);
            Training s;
            if (mType == SpeedUpType.SU_Temple)
            {
                var armyData = XCPlayerManager.instance.mMagicData;
                armyData.boostEndTime = end;
                s = EFGameManager.instance.magicTrain;
            }
            else
            {
                var armyData = XCPlayerManager.instance.mArmyData;
                armyData.boostEndTime = end;
                s = EFGameManager.instance.armyTrain;
            }
            s.UpdateTrainScale(end);
            s.BeginBoostEffect();
            
            var gem = Convert.ToInt32(RecvData["gem"]);
            XCPlayerManager.instance.Player.InitGem(gem);
        }
        else if (code == -2)
        {
            EFGlobal.instance.popupTips.PushTip(L.ITT_SpeedUpFailure);
            var gem = Convert.ToInt32(RecvData["gem"]);
            XCPlayerManager.instance.Player.InitGem(gem);
        }
        else
        {
			EFGlobal.instance.popupTips.PushTip(L.ITT_SpeedUpFailure);
        }
	}
}
