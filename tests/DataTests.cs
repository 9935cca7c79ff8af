using System.Collections;
using Xunit;

public class DataTests
{
	[Fact]
	public void TheTownCentersNextLevelCostsAndTakesWhatTheGameDataSays()
	{
		Game.Start("data-tables");
		Assert.True(Game.RunUntil(() => Game.LoggedIn));

		BuildingUpgradePredefinedData next = EFUtility.GetBuildingPredefinedData().GetWholeUpgradeData(EFObjectID.BID_TownCenter)[2];
		Assert.Equal(4000, (int)next.buildCost);
		Assert.Equal(3 * 3600, EFUtility.ConvertToSec(next.buildTimeDay, next.buildTimeHour, next.buildTimeMinute, next.buildTimeSecond));
		Assert.Equal(4, EFUtility.GetBuildingPredefinedData().GetData(EFObjectID.BID_TownCenter).buildingWidth);
	}

	[Fact]
	public void AnItemFromTheServerGetsItsConfig()
	{
		Game.Start("data-items");
		Assert.True(Game.RunUntil(() => Game.LoggedIn));

		Hashtable fromServer = new Hashtable { { "item_code", "2010001" }, { "item_guid", "g-1" }, { "level", 3L }, { "stack", 1L }, { "place", 0L } };
		ValvaTix.Item item = XCItemDataManager.Instance.deserializeCustomItem(fromServer);
		Assert.IsType<ValvaTix.Equipment>(item);
		Assert.Equal("g-1", item.item_guid);
		Assert.Equal(3, (int)item.level);
		Assert.Equal("ITEM_ArmySword", ((EquipmentConfig)item.ItCf).equipName);
	}
}
