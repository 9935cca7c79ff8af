/*
 * Shows the building's upgrade cost with a gold or food icon, colours the figure by whether the
 * player can afford it, and on click hands the cached cost to the gem prompt for confirmation.
 */
using UnityEngine;

public class BOMulUpgrade : BuildingOperate
{
	public  UILabel lblUpgradeNum;
	public	UISprite goldIcon;
	public	UISprite foodIcon;
	private int mUpgradeCost;

	private bool mEnoughResource;

	protected override void OnClick()
	{
		BrareVioManager.instance.gemPrompUI.ConfirmMultiUpgrade(mUpgradeCost);
	}

	public override void Init(EFBuilding building)
	{
		base.Init(building);

		mUpgradeCost = building.upgradeCost;
		lblUpgradeNum.text = mUpgradeCost.ToString();
		// Any resource other than gold, diamond included, shows the food icon.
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

		// Starts false so a resource type not handled below counts as unaffordable.
		mEnoughResource = false;
		switch(building.upgradeResource)
		{
		case Resource.RESOURCE_Food:
			mEnoughResource = XCPlayerManager.instance.Player.GetFood() >= mUpgradeCost;
			break;
		case Resource.RESOURCE_Gold:
			mEnoughResource = XCPlayerManager.instance.Player.GetGold() >= mUpgradeCost;
			break;
		case Resource.RESOURCE_Diamond:
			mEnoughResource = XCPlayerManager.instance.Player.GetGem() >= mUpgradeCost;
			break;
		}

		Color color = mEnoughResource ? ShopItemCard.sNormalResourceColor : ShopItemCard.sUnavailableResourceColor;
		// Keeps the label's own alpha so only the hue changes.
		color.a = lblUpgradeNum.color.a;
		lblUpgradeNum.color = color;
	}

	public override string type { get { return "OPERATE_MulUpgrade"; } }
}
