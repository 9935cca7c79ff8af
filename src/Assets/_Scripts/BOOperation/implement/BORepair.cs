/*
 * Repair button for traps: Init reads the trap's rearm cost, shows the icon matching the
 * building's upgrade resource and colours the cost by affordability; a click asks the build scene
 * manager to repair.
 */
using UnityEngine;

public class BORepair : BuildingOperate
{
	public UILabel lblRepireNum;
	public UISprite goldIcon;
	public UISprite foodIcon;
	public UISprite gemIcon;

	private bool mEnoughResource;
	private int mRepairCost;

	protected override void OnClick()
	{
		XCBuildSceneManager sceneManager = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
		if (sceneManager != null)
			sceneManager.Repair();
	}

	public override void Init(EFBuilding building)
	{
		base.Init(building);

		var tp = building as TrapBase;
		// A building that is not a TrapBase leaves the label, icons and colour as they were.
		if (tp == null) return;
		mRepairCost = tp.rearmCost;
		lblRepireNum.text = mRepairCost.ToString();
		// All three icons are hidden first so only the one chosen below shows; a resource type
		// outside the switch leaves none shown and the cost marked unaffordable.
		goldIcon.gameObject.SetActive(false);
		foodIcon.gameObject.SetActive(false);
		gemIcon.gameObject.SetActive(false);
		mEnoughResource = false;
		
		switch (building.upgradeResource)
		{
			case Resource.RESOURCE_Gold:
				goldIcon.gameObject.SetActive(true);
				mEnoughResource = XCPlayerManager.instance.Player.GetGold() >= mRepairCost;
				break;
			case Resource.RESOURCE_Food:
				foodIcon.gameObject.SetActive(true);
				mEnoughResource = XCPlayerManager.instance.Player.GetFood() >= mRepairCost;
				break;
			case Resource.RESOURCE_Diamond:
				gemIcon.gameObject.SetActive(true);
				mEnoughResource = XCPlayerManager.instance.Player.GetGem() >= mRepairCost;
				break;
		}

		Color color = mEnoughResource ? ShopItemCard.sNormalResourceColor : ShopItemCard.sUnavailableResourceColor;
		color.a = lblRepireNum.color.a;
		lblRepireNum.color = color;
	}

	public override string type { get { return "OPERATE_Repair"; } }
}
