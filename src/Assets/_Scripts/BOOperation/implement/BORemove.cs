/*
 * Shows the building's upgrade cost with a gold icon, or a food icon for any other resource; a
 * click calls the build scene manager's Upgrade and does nothing outside the build scene.
 */
using UnityEngine;

public class BORemove : BuildingOperate
{
	public  UILabel lblRemoveNum;
	public	UISprite goldIcon;
	public	UISprite foodIcon;

	protected override void OnClick()
	{
		XCBuildSceneManager sceneManager = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
		if (sceneManager != null)
			sceneManager.Upgrade();
	}

	public override void Init(EFBuilding building)
	{
		base.Init(building);

		lblRemoveNum.text = building.upgradeCost.ToString();
		if(building.upgradeResource == Resource.RESOURCE_Gold)
		{
			goldIcon.gameObject.SetActive(true);
			foodIcon.gameObject.SetActive(false);
		}
		else
		{
			goldIcon.gameObject.SetActive(false);
			foodIcon.gameObject.SetActive(true);
		}
	}

	public override string type { get { return "OPERATE_Remove"; } }
}
