/*
 * Drives the collect button for a resource collector: Init caches the building as a
 * ResourceCollector and shows the gold or food icon, Update greys the icon and background every
 * frame while the collector holds nothing, and a click asks the build scene manager to collect.
 */
using UnityEngine;

public class BOCollect : BuildingOperate
{
	public UISprite bg;
	public UISprite goldIcon;
	public UISprite foodIcon;

	protected ResourceCollector mCollector;

	protected override void OnClick()
	{
		// An empty collector ignores the click, which matches the grey look Update gives it.
		if (mCollector.curCapacity == 0) return;

		XCBuildSceneManager sceneManager = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
		if (sceneManager != null)
			sceneManager.Collect();
	}

	public override void Init(EFBuilding building)
	{
		base.Init(building);

		mCollector = building as ResourceCollector;

        float val = mCollector.curCapacity == 0 ? 1 : 0;
		if (mCollector.collectResource == Resource.RESOURCE_Gold)
		{
			goldIcon.gameObject.SetActive(true);
			foodIcon.gameObject.SetActive(false);
			goldIcon.grayScale = val;
		}
		else
		{
			goldIcon.gameObject.SetActive(false);
			foodIcon.gameObject.SetActive(true);
			foodIcon.grayScale = val;
		}
		bg.grayScale = val;
	}

	void Update()
	{
        float val = mCollector.curCapacity == 0 ? 1 : 0;
		if (mCollector.collectResource == Resource.RESOURCE_Gold)
		{
			goldIcon.grayScale = val;
		}
		else
		{
			foodIcon.grayScale = val;
		}
		bg.grayScale = val;
	}

	public override string type { get { return "OPERATE_Collect"; } }
}
