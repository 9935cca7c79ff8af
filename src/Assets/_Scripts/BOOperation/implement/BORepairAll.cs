/*
 * Shows the cost the build scene manager gives for repairing everything, with an icon picked by
 * this building's upgrade resource and a colour showing whether the player can afford it; a click
 * asks the active build scene manager to repair all.
 */
using UnityEngine;

public class BORepairAll : BuildingOperate
{
	public  UILabel lblRepireNum;
	public	UISprite goldIcon;
	public	UISprite foodIcon;
	public	UISprite gemIcon;

	private bool mEnoughResource;

	protected override void OnClick()
	{
		XCBuildSceneManager sceneManager = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
		if (sceneManager != null)
			sceneManager.RepairAll();
	}

	public override void Init(EFBuilding building)
	{
		base.Init(building);

		int repairCost = EFCamera.instance.buildSceneManager.RepairAllCost();
		lblRepireNum.text = repairCost.ToString();
		mEnoughResource = false;

		// Only the icon for the matching resource is switched on here; the others keep whatever
		// state they already had.
		switch(building.upgradeResource)
		{
		case Resource.RESOURCE_Gold:
			goldIcon.gameObject.SetActive(true);
			mEnoughResource = XCPlayerManager.instance.Player.GetGold() >= repairCost;
			break;
		case Resource.RESOURCE_Food:
			foodIcon.gameObject.SetActive(true);
			mEnoughResource = XCPlayerManager.instance.Player.GetFood() >= repairCost;
			break;
		case Resource.RESOURCE_Diamond:
			gemIcon.gameObject.SetActive(true);
			mEnoughResource = XCPlayerManager.instance.Player.GetGem() >= repairCost;
			break;
		}

		Color color = mEnoughResource ? ShopItemCard.sNormalResourceColor : ShopItemCard.sUnavailableResourceColor;
		color.a = lblRepireNum.color.a;
		lblRepireNum.color = color;
	}

	public override string type { get { return "OPERATE_RepairAll"; } }
}
