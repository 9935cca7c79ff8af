/*
 * A click asks the active build scene manager to rotate the building, and does nothing under any
 * other scene manager.
 */
using UnityEngine;

public class BORotate : BuildingOperate
{
	protected override void OnClick()
	{
		XCBuildSceneManager sceneManager = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
		if (sceneManager != null)
			sceneManager.RotateVolBuilding();
	}

	public override string type { get { return "OPERATE_Rotate"; } }
}
