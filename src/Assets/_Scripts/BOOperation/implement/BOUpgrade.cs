/*
 * Upgrade button: Init shows the cost with the icon for the upgrade resource and records two
 * checks, whether the player holds enough of that resource and whether the town center level is
 * high enough. A click passes both flags and this button to the building info UI's upgrade view,
 * and OnUpgrade starts the upgrade through the build scene manager only when the town center check
 * passed.
 */
using UnityEngine;

public class BOUpgrade : BuildingOperate
{
	public  UILabel lblUpgradeNum;
	public	UISprite goldIcon;
	public	UISprite foodIcon;
    public UISprite gemIcon;
	public UISprite redIcon;
    private bool mEnoughResource;
    private bool mEnoughTownCenterLevel;

	protected override void OnClick()
	{
		BrareVioManager.instance.buildingInfoUI.InitUpgradeUI(mBuilding, mEnoughResource, mEnoughTownCenterLevel, this);
	}

    public void OnUpgrade()
    {
        XCBuildSceneManager sceneManager = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
        if (mEnoughTownCenterLevel && sceneManager != null)
        {
            sceneManager.Upgrade();
            // Clearing the flag makes later calls do nothing until Init runs again.
            mEnoughTownCenterLevel = false;
        }
    }

	public override void Init(EFBuilding building)
	{
		base.Init(building);

		lblUpgradeNum.text = building.upgradeCost.ToString();
		// A resource type matching none of these branches leaves every icon in its earlier state.
		if(building.upgradeResource == Resource.RESOURCE_Gold)
		{
			goldIcon.gameObject.SetActive(true);
			foodIcon.gameObject.SetActive(false);
			gemIcon.gameObject.SetActive(false);
			redIcon.gameObject.SetActive(false);
		}
		else if(building.upgradeResource== Resource.RESOURCE_Food)
		{
			goldIcon.gameObject.SetActive(false);
			foodIcon.gameObject.SetActive(true);
			gemIcon.gameObject.SetActive(false);
		    redIcon.gameObject.SetActive(false);
		}
		else if (building.upgradeResource == Resource.RESOURCE_Diamond)
		{
			goldIcon.gameObject.SetActive(false);
			foodIcon.gameObject.SetActive(false);
			gemIcon.gameObject.SetActive(true);
		    redIcon.gameObject.SetActive(false);
		}
		else if (building.upgradeResource == Resource.RESOUECE_Red)
		{
			goldIcon.gameObject.SetActive(false);
			foodIcon.gameObject.SetActive(false);
			gemIcon.gameObject.SetActive(false);
			redIcon.gameObject.SetActive(true);
		}


        mEnoughResource = false;
        switch (building.upgradeResource)
        {
            case Resource.RESOURCE_Food:
                mEnoughResource = XCPlayerManager.instance.Player.GetFood() >= building.upgradeCost;
                break;
            case Resource.RESOURCE_Gold:
                mEnoughResource = XCPlayerManager.instance.Player.GetGold() >= building.upgradeCost;
                break;
            case Resource.RESOURCE_Diamond:
                mEnoughResource = XCPlayerManager.instance.Player.GetGem() >= building.upgradeCost;
                break;
			case Resource.RESOUECE_Red:
			{
				// The red resource is checked against the empire task event score rather than a
				// player resource count.
				mEnoughResource = EmpireTaskExtraData.Instance.EventScore >= building.upgradeCost;
				break;
			}
        }

        Color color = mEnoughResource ? ShopItemCard.sNormalResourceColor : ShopItemCard.sUnavailableResourceColor;
        color.a = lblUpgradeNum.color.a;
        lblUpgradeNum.color = color;

        // Decorations skip the town center check; other buildings need townCenter.level at least
        // the townCenterLevel in the upgrade data for their current level, so level 4 against a
        // requirement of 5 fails.
        if (building as EFDecoration == null)
        {
            mEnoughTownCenterLevel = EFCamera.instance.activeSceneManager.townCenter.level 
                >= (int)EFUtility.GetBuildingPredefinedData().GetUpgradeData(building.objectID, building.level).townCenterLevel;
        }
        else
        {
            mEnoughTownCenterLevel = true;
        }
    }

	public override string type { get { return "OPERATE_Upgrade"; } }
}
