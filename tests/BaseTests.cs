using UnityEngine;
using Xunit;

public class BaseTests
{
	static XCBuildSceneManager Base
	{
		get { return EFCamera.instance.buildSceneManager; }
	}

	static bool ConfirmEnabled(EFBuilding building)
	{
		return building.BuildOrNotUI.objectUI.ui.transform.Find("Confirm").GetComponent<BoxCollider>().enabled;
	}

	[Fact]
	public void TheBaseIsBuiltFromTheServersDataAndNoBuildingGoesOnATakenTile()
	{
		Game.Start("core-base");
		Assert.True(Game.RunUntil(() => Game.InBase));

		EFBuilding center = Base.townCenter;
		Assert.True(center.BuildingRect.leftTop.Equals(20, 20));
		Assert.Equal(EFUtility.LeftTopToBuildingPos(center.BuildingRect).x, center.transform.position.x, 3);
		Assert.True(XCMapManager.instance.IsOccupancy(center.BuildingRect));

		EFBuilding mine = (EFBuilding)Base.OnCreate(EFObjectID.BID_GoldMine, center.BuildingRect.leftTop);
		Assert.False(XCMapManager.instance.IsOccupancy(mine.BuildingRect));
		Assert.False(center.BuildingRect.Contain(mine.BuildingRect.leftTop));
		Assert.True(ConfirmEnabled(mine));

		Base.UpdateButtonDownPos(EFUtility.LeftTopToBuildingPos(mine.BuildingRect));
		Base.OnDrag(mine.gameObject, EFUtility.LeftTopToBuildingPos(center.BuildingRect));
		Assert.True(XCMapManager.instance.IsOccupancy(mine.BuildingRect));
		Assert.False(ConfirmEnabled(mine));
	}
}
