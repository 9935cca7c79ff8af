/*
 * On click, selects this building through the active build scene manager. It passes whether at
 * least one second passed between the recorded press and the click.
 */
using UnityEngine;

public class BOSelectVol : BuildingOperate
{
	private int _pressTime;

	private void Select(bool sameLevel)
	{
		// Resetting to int.MaxValue makes the next click count as short unless OnPress records a
		// new press time first.
		_pressTime = int.MaxValue;
		XCBuildSceneManager sceneManager = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
		if (sceneManager != null)
			sceneManager.SelectVolBuilding(mBuilding, sameLevel);
	}

	protected override void OnClick()
	{
		Select(Time.time * 1000f - _pressTime >= 1000f);
	}

	private void OnPress(bool isPress)
	{
		if( isPress )
		{
			_pressTime = (int)(Time.time * 1000f);
		}
	}


	public override string type { get { return "OPERATE_SelectVol"; } }
}
