/*
 * Shows the gem price of finishing the building's upgrade, recomputed each frame from the time
 * left, and a click asks the build scene manager to finish it now.
 */
using UnityEngine;

public class BOFinishNow : BuildingOperate
{
	public UILabel lblGemNum;

	void Update()
	{
		if (mBuilding.upgradeLeftTime > 0)
		{
			lblGemNum.text = EFUtility.ConvertTimeToGem(mBuilding.upgradeLeftTime).ToString();
		}
	}

	protected override void OnClick()
	{
		XCBuildSceneManager sceneManager = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
		if (sceneManager != null)
			sceneManager.FinishNow_Upgrade();
	}

	public override string type { get { return "OPERATE_FinishNow"; } }
}
