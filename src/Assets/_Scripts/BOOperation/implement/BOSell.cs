/*
 * A click opens a confirmation dialog, and only a positive answer reaches the build scene
 * manager's Sell in SellCallback; outside the build scene nothing is sold.
 */
using UnityEngine;

public class BOSell : BuildingOperate
{
	protected override void OnClick()
	{
		EFGlobal.instance.dialogUI.InitComplex(new DialogUI.deResult(SellCallback), COCLocalization.L.MSG_ZeroSell);
	}

	private void SellCallback(bool sell)
	{
		if (sell)
		{
			XCBuildSceneManager sceneManager = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
			if(sceneManager != null)
				sceneManager.Sell();
		}
    }

    public override string type { get { return "OPERATE_Sell"; } }
}
