using System;
using System.Linq;
using UnityEngine;
using Xunit;
using J = System.Collections.Generic.Dictionary<string, object>;

// The base's jobs from the start: the shop's building catalogue, the operation buttons over the selected building,
// their panels and pop-ups, and the server stand-in keeping the base.
public class BaseJobTests
{
	const string Op = "UIRoot/CommomUI/Operates/Grid/BO", Pop = "UIRoot/Pop/", Ok = "_Global/UI/Dialog/OK";

	static XCBuildSceneManager Base
	{
		get { return EFCamera.instance.buildSceneManager; }
	}

	static MePlayerData Me
	{
		get { return XCPlayerManager.instance.Player; }
	}

	// a new player whose base also has the buildings {type, x, y, level} (type 0: the town center's level), logged in
	static J Start(string device, int gold, int food, params int[][] builds)
	{
		J p = Game.Server.PlayerOf(device), all = (J)p["builds"];
		foreach (int[] b in builds)
		{
			if (b[0] == 0)
				((J)all["1"])["level"] = b[3];
			else
				all[(all.Count + 1).ToString()] = new J { { "build_id", all.Count + 1 }, { "build_type", b[0] }, { "position", b[2] * 44 + b[1] }, { "level", b[3] },
					{ "status", 1 }, { "update_end_time", 0 }, { "resource_type", 0 }, { "resource_num", 0 }, { "left_resource", 0 } };
		}
		p["gold"] = gold;
		p["oil"] = food;
		Game.Start(device);
		Assert.True(Game.RunUntil(() => Game.InBase));
		Game.RunUntil(() => false, 1);
		return p;
	}

	static EFBuilding[] All(EFObjectID id)
	{
		return Base.GetBuildingList().Where(b => b.objectID == id).OrderBy(b => b.BuildingData == null ? 0 : b.BuildingData.uniqueID).ToArray();
	}

	static void Touch(EFBuilding b, string e, object arg)
	{
		UICamera.Notify(b.transform.Find("BuildingRoot").gameObject, e, arg);
	}

	static void Tap(EFBuilding b)
	{
		Touch(b, "OnPress", true);
		Touch(b, "OnPress", false);
	}

	// shown and taking clicks (operation buttons fly in with their colliders off)
	static bool Ready(string path)
	{
		GameObject go = GameObject.Find(path);
		return go != null && (go.GetComponent<Collider>() == null || go.GetComponent<Collider>().enabled);
	}

	static void Click(string path)
	{
		Assert.True(Game.RunUntil(() => Ready(path)), path);
		Game.Click(path);
		Game.RunUntil(() => false, 0.2f);
	}

	static bool Shown(string path)
	{
		return GameObject.Find(path) != null;
	}

	// the client sends its changes now; true when the server's player then fits
	static bool Synced(J p, Func<J, bool> fits)
	{
		EFGameManager.ForceSync();
		return Game.RunUntil(() =>
		{
			bool r = false;
			Game.Server.Change((string)p["uid"], x => r = fits(x));
			return r;
		});
	}

	static J Build(J p, int id)
	{
		return ((J)p["builds"]).TryGetValue(id.ToString(), out object b) ? (J)b : null;
	}

	static int Pos(EFBuilding b)
	{
		return b.BuildingRect.leftTop.y * 44 + b.BuildingRect.leftTop.x;
	}

	[Fact]
	public void ABuildingFromTheShopIsPlacedMovedAndTurnedAndTheServerKeepsTheBase()
	{
		J p = Start("base-place", 1000, 1000, new[] { 12, 8, 30, 1 }, new[] { 12, 9, 30, 1 });
		Click("UIRoot/BuildUI/Shop");
		Click(Pop + "ShopUIRoot/Menu1/Resources");
		Click(Pop + "ShopUIRoot/Items/Grid/BID_GoldMine");
		Click("InGameUI/BuildOrNot(Clone)/Confirm");
		EFBuilding mine = All(EFObjectID.BID_GoldMine)[0], town = Base.townCenter;
		Assert.Equal(EFStateID.STATE_Upgrade, mine.State);
		Assert.Equal(850, Me.GetFood());

		Touch(town, "OnPress", true);
		Touch(town, "OnDrag", new Vector2(-150, 0));
		Touch(town, "OnPress", false);
		Game.RunUntil(() => false, 1);
		Assert.Equal(EFBuilding.OperateState.SelectedAfterMoved, town.operateState);
		Assert.NotEqual(20 * 44 + 20, Pos(town));

		EFBuilding[] walls = All(EFObjectID.BID_Wall);
		Tap(walls[0]);
		Click(Op + "SelectVol");
		Click(Op + "Rotate");
		Tap(walls[0]);
		Assert.Equal(walls[0].BuildingRect.leftTop.x, walls[1].BuildingRect.leftTop.x);

		int minePos = Pos(mine), townPos = Pos(town), wallPos = Pos(walls[1]);
		Assert.True(Synced(p, x => Build(x, 9) != null && Convert.ToInt32(Build(x, 9)["position"]) == minePos
			&& Convert.ToInt32(Build(x, 1)["position"]) == townPos && Convert.ToInt32(Build(x, 8)["position"]) == wallPos));
		Game.Start("base-place");
		Assert.True(Game.RunUntil(() => Game.InBase));
		Assert.Equal(minePos, Pos(All(EFObjectID.BID_GoldMine)[0]));
		Assert.Equal(townPos, Pos(Base.townCenter));
		Assert.Equal(wallPos, Pos(All(EFObjectID.BID_Wall)[1]));
	}

	[Fact]
	public void ABuildingIsUpgradedFromItsPanelTheUpgradeCancelledAndTwoWallsUpgradedAtOnce()
	{
		J p = Start("base-upgrade", 2500, 1000, new[] { 0, 0, 0, 2 }, new[] { 3, 30, 24, 1 }, new[] { 12, 8, 30, 1 }, new[] { 12, 9, 30, 1 });
		EFBuilding farm = All(EFObjectID.BID_Farm)[0];
		Tap(farm);
		Click(Op + "Upgrade");
		Click(Pop + "BuildingInfoUI/Upgrade");
		Assert.Equal(EFStateID.STATE_Upgrade, farm.State);
		Assert.Equal(2200, Me.GetGold());
		Click(Op + "Cancel");
		Click(Pop + "GemPromptBox/CancelUpgrade/OK");
		Assert.Equal(EFStateID.STATE_Produce, farm.State);
		Assert.Equal(2350, Me.GetGold());

		EFBuilding[] walls = All(EFObjectID.BID_Wall);
		Tap(walls[0]);
		Click(Op + "SelectVol");
		Click(Op + "MulUpgrade");
		Click(Pop + "GemPromptBox/MulUpgrade/OK");
		Assert.True(Game.RunUntil(() => walls.All(w => w.level == 2)));
		Assert.Equal(350, Me.GetGold());
		Assert.True(Synced(p, x => Convert.ToInt32(Build(x, 8)["level"]) == 2 && Convert.ToInt32(Build(x, 9)["level"]) == 2
			&& Convert.ToInt32(Build(x, 7)["status"]) == (int)EFStateID.STATE_Produce && Convert.ToInt32(x["gold"]) == 350));
	}

	[Fact]
	public void GemsFinishAnUpgradeAnItemSpeedsOneUpAndTheBarracksAreBoosted()
	{
		J p = Game.Server.PlayerOf("base-speed");
		((System.Collections.Generic.List<object>)p["items"]).Add(new J { { "item_guid", "speed" }, { "item_code", "2070002" }, { "level", 0 }, { "exp", 0 }, { "isNew", false }, { "place", 0 }, { "position", 0 }, { "stack", 1 } });
		Start("base-speed", 1000, 1000, new[] { 6, 30, 10, 1 });
		EFBuilding barracks = All(EFObjectID.BID_Barracks)[0], town = Base.townCenter;
		Tap(barracks);
		Click(Op + "Speedup");
		Click(Ok);
		Assert.True(Game.RunUntil(() => XCPlayerManager.instance.mArmyData.boostEndTime > EFGlobal.ServerTimeStamp));
		Assert.Equal(488, Me.GetGem());

		Click(Op + "Upgrade");
		Click(Pop + "BuildingInfoUI/Upgrade");
		Click(Op + "BuildSpeedUp");
		Click("UIRoot/BuildUI/BuildSpeed/Grid/Speed2");
		Click(Ok);
		Assert.True(Game.RunUntil(() => barracks.level == 2));
		Assert.Equal(0, XCItemDataManager.Instance.GetSpeedUpItemAllCount());
		Assert.True(Game.RunUntil(() => Shown("_Global/UI/Levelup")));
		Assert.Equal("2", GameObject.Find("_Global/UI/Levelup/Icon/Text").GetComponent<UILabel>().text);

		Tap(town);
		Click(Op + "Upgrade");
		Click(Pop + "BuildingInfoUI/Upgrade");
		Click(Op + "FinishNow");
		Click(Pop + "GemPromptBox/UseDiamond/OK");
		Assert.Equal(2, town.level);
		Assert.Equal(486, Me.GetGem());
		Assert.True(Synced(p, x => Convert.ToInt32(Build(x, 1)["level"]) == 2 && Convert.ToInt32(Build(x, 7)["level"]) == 2 && Convert.ToInt32(x["gem"]) == 486));
	}

	[Fact]
	public void ResourcesAreCollectedTheTowerFilledTrapsRepairedADecorationSoldAndABushRemoved()
	{
		J p = Start("base-collect", 100, 1000, new[] { 2, 30, 24, 1 }, new[] { 24, 14, 14, 1 }, new[] { 702, 12, 10, 1 }, new[] { 702, 12, 12, 1 }, new[] { 505, 16, 18, 1 }, new[] { 517, 30, 30, 1 });
		Click("InGameUI/CollectResource(Clone)");
		Assert.Equal(1000, Me.GetGold());

		BombTower tower = (BombTower)All(EFObjectID.BID_BombTower)[0];
		Tap(tower);
		Click(Op + "FillFood");
		Assert.Equal(500, tower.mBTData.resourceNum);
		Assert.Equal(500, Me.GetFood());
		Tap(All(EFObjectID.DID_Build01)[0]);
		Click(Op + "FillDiamond");
		Click(Ok);
		Click(Pop + "GemPromptBox/UseDiamond/OK");
		Assert.Equal(100, ((SpcDecorationData)All(EFObjectID.DID_Build01)[0].BuildingData).leftResource);
		Assert.Equal(400, Me.GetGem());

		EFBuilding[] traps = All(EFObjectID.TID_Bomb);
		Tap(traps[0]);
		Click(Op + "Repair");
		Assert.Equal(EFStateID.STATE_Idle, traps[0].State);
		Click(Op + "RepairAll");
		Assert.Equal(EFStateID.STATE_Idle, traps[1].State);
		Assert.Equal(700, Me.GetGold());

		Tap(All(EFObjectID.DID_FLAG01)[0]);
		Click(Op + "Sell");
		Click(Ok);
		Assert.True(Game.RunUntil(() => All(EFObjectID.DID_FLAG01).Length == 0));

		EFBuilding bush = All(EFObjectID.NID_Bush1)[0];
		Tap(bush);
		Click(Op + "Remove");
		Assert.Equal(600, Me.GetGold());
		Click(Op + "FinishNow");
		Click(Pop + "GemPromptBox/UseDiamond/OK");
		Assert.Empty(All(EFObjectID.NID_Bush1));
		Assert.True(Synced(p, x => Build(x, 4) == null && Build(x, 11) == null && Convert.ToInt32(Build(x, 8)["resource_num"]) == 500
			&& Convert.ToInt32(Build(x, 9)["effect_end_time"]) == 1 && Convert.ToInt32(Build(x, 10)["effect_end_time"]) == 1 && Convert.ToInt32(Build(x, 12)["left_resource"]) == 100));
	}

	[Fact]
	public void LeavingTheGameSendsItsLastChangesAndGoesOffline()
	{
		J p = Start("base-quit", 100, 1000, new[] { 2, 30, 24, 1 });
		Assert.True(Game.RunUntil(() => Ready("InGameUI/CollectResource(Clone)")));
		Game.Click("InGameUI/CollectResource(Clone)");
		Func<string, long> server = key => { long v = 0; Game.Server.Change((string)p["uid"], x => v = Convert.ToInt64(x[key])); return v; };
		Assert.Equal(1000, Me.GetGold());
		Assert.Equal(100, server("gold"));
		try
		{
			PlayerLoop.Quit();
			Assert.Equal(1000, server("gold"));
			Assert.True(System.Threading.SpinWait.SpinUntil(() => server("status") != 1, 5000));
		}
		finally
		{
			PlayerLoop.QuitRequested = false;
		}
	}

	[Fact]
	public void TheInfoPanelAndTheHudButtonsOpenTheirPanels()
	{
		Start("base-info", 1000, 1000);
		Tap(Base.townCenter);
		Assert.True(Game.RunUntil(() => Shown("InGameUI/BriefInfo(Clone)/Level")));
		Assert.Equal("Level 1", GameObject.Find("InGameUI/BriefInfo(Clone)/Level").GetComponent<UILabelEx>().text);
		Click(Op + "Info");
		Assert.Equal("Town Hall (Level 1)", GameObject.Find(Pop + "BuildingInfoUI/Title").GetComponent<UILabel>().text);
		Assert.Equal(3, GameObject.Find(Pop + "BuildingInfoUI/Attributes").transform.childCount);
		Click(Pop + "BuildingInfoUI/Close");

		Click("UIRoot/BuildUI/Workers");
		Assert.True(Shown(Pop + "ShopUIRoot/Items/Grid/BID_Hut"));
		foreach (string[] b in new[] { new[] { "Shop", "ShopUIRoot/Menu1" }, new[] { "Battle", "BattleChooseUI" }, new[] { "Army", "ArmyUIRoot" }, new[] { "Heroes", "HeroUI" }, new[] { "Option", "OptionUI" } })
		{
			Click("UIRoot/BuildUI/" + b[0]);
			Assert.True(Game.RunUntil(() => Shown(Pop + b[1])), b[0]);
		}
		Click("UIRoot/BuildUI/Stretch");
		Assert.True(Shown("UIRoot/BuildUI/Extend/News"));
		Assert.False(Shown("UIRoot/BuildUI/Extend/EditMode"));
	}

	[Fact]
	public void ALayoutIsCopiedSavedAndAppliedAsTheMatchMap()
	{
		J p = Start("base-layout", 1000, 1000, new[] { 0, 0, 0, 4 });
		Click("UIRoot/BuildUI/Stretch");
		Click("UIRoot/BuildUI/Extend/EditMode");
		Click(Pop + "UIFormEditMode/Main/Tab0/Map1");
		Assert.True(Game.RunUntil(() => EFCamera.instance.activeSceneManager is XCEditSceneManager && Shown("UIRoot/FormEditModeUI/Cards/BID_TownCenter04")));
		Click("UIRoot/FormEditModeUI/Copy");
		Click(Ok);
		Assert.False(Shown("UIRoot/FormEditModeUI/Cards/BID_TownCenter04"));
		Click("UIRoot/FormEditModeUI/Apply");
		Click(Ok);
		Assert.True(Game.RunUntil(() => Me.mCurMatchMapNo == 1 && Shown(Ok)));
		Game.Server.Change((string)p["uid"], x =>
		{
			Assert.Equal(900L, Convert.ToInt64(((J)((J)((J)x["layouts"])["1"])["layout"])["1"]));
			Assert.Equal(1, Convert.ToInt32(x["lim"]));
		});
		Click(Ok);
		Assert.True(Game.RunUntil(() => Game.InScene("Login")));
		Assert.True(Game.RunUntil(() => Game.InBase));
	}

	static EFBuilding OpenAmbush(J p, string device, long footmen)
	{
		((J)p["tr"])["c"] = new System.Collections.Generic.List<object> { 2L, footmen };
		Start(device, 1000, 1000, new[] { 2, 30, 24, 1 });
		EFBuilding mine = All(EFObjectID.BID_GoldMine)[0];
		Tap(mine);
		Click(Op + "EditAmbush");
		Assert.True(Game.RunUntil(() => Ambsys.Instance.transform.localScale == Vector3.one));
		return mine;
	}

	[Fact]
	public void FootmenFromTheCampsAreSetInAmbushInAGoldMine()
	{
		J p = Game.Server.PlayerOf("base-ambush");
		EFBuilding mine = OpenAmbush(p, "base-ambush", 10L);
		GameObject footmen = GameObject.Find(Pop + "AmbushSystem/Soldiers/AmbSoldier");
		for (int i = 0; i < 3; i++)
		{
			UICamera.Notify(footmen, "OnPress", true);
			UICamera.Notify(footmen, "OnPress", false);
		}
		Click(Pop + "AmbushSystem/Close");
		ResourceCollectorData data = (ResourceCollectorData)mine.BuildingData;
		Assert.Equal((int)EFObjectID.AID_Footman, (int)data.ambushType);
		Assert.Equal(3, (int)data.ambushCount);
		Assert.Equal(7, XCPlayerManager.instance.mArmyData.storageList[0].num);
		Assert.NotNull(mine.transform.Find("BuildingRoot/AmbSign"));
		Assert.True(Synced(p, x => Convert.ToInt32(Build(x, 7)["ambt"]) == 202 && Convert.ToInt32(Build(x, 7)["ambc"]) == (3 | 3 << 8)
			&& Convert.ToInt32(((System.Collections.Generic.List<object>)((J)x["tr"])["c"])[1]) == 7));
	}

	[Fact]
	public void ALongPressOnTheFootmanCardSetsInAmbushNoMoreFootmenThanTheCampsHold()
	{
		J p = Game.Server.PlayerOf("base-ambush-all");
		EFBuilding mine = OpenAmbush(p, "base-ambush-all", 2L);
		GameObject footmen = GameObject.Find(Pop + "AmbushSystem/Soldiers/AmbSoldier");
		UICamera.Notify(footmen, "OnPress", true);
		Game.RunUntil(() => false, 1.5f);
		UICamera.Notify(footmen, "OnPress", false);
		Click(Pop + "AmbushSystem/Close");
		Assert.Equal(2, (int)((ResourceCollectorData)mine.BuildingData).ambushCount);
		Assert.True(Synced(p, x => Convert.ToInt32(Build(x, 7)["ambc"]) == (2 | 2 << 8) && ((System.Collections.Generic.List<object>)((J)x["tr"])["c"]).Count == 0));
	}

	[Fact]
	public void WithoutEnoughGoldGemsBuyTheRestAndABusyBuilderIsFreedWithGems()
	{
		Start("base-short", 100, 1000);
		Click("UIRoot/BuildUI/Shop");
		Click(Pop + "ShopUIRoot/Menu1/Resources");
		Click(Pop + "ShopUIRoot/Items/Grid/BID_Barn");
		Click("InGameUI/BuildOrNot(Clone)/Confirm");
		Assert.Empty(All(EFObjectID.BID_Barn).Where(b => b.State == EFStateID.STATE_Upgrade));
		Click(Pop + "GemPromptBox/NeedMoreRes/Buy");
		Assert.Equal(EFStateID.STATE_Upgrade, All(EFObjectID.BID_Barn)[0].State);
		Assert.True(Me.GetGem() < 500);
		Assert.Equal(0, Me.GetGold());

		int gems = Me.GetGem();
		Click("UIRoot/BuildUI/Shop");
		Click(Pop + "ShopUIRoot/Menu1/Army");
		Click(Pop + "ShopUIRoot/Items/Grid/BID_Barracks");
		Click("InGameUI/BuildOrNot(Clone)/Confirm");
		Click(Pop + "GemPromptBox/FreeUpBuilder/FreeUp");
		Assert.Equal(EFStateID.STATE_Idle, All(EFObjectID.BID_Barn)[0].State);
		Assert.True(Me.GetGem() < gems);
		Click("InGameUI/BuildOrNot(Clone)/Confirm");
		Assert.Equal(EFStateID.STATE_Upgrade, All(EFObjectID.BID_Barracks)[0].State);
	}

	[Fact]
	public void AnUpgradeNeedsTheTownHallsLevelAndTheServerRefusesABoostWithoutGems()
	{
		J p = Start("base-refused", 1000, 1000, new[] { 12, 8, 30, 1 }, new[] { 6, 30, 10, 1 });
		EFBuilding wall = All(EFObjectID.BID_Wall)[0];
		Tap(wall);
		Click(Op + "Upgrade");
		Click(Pop + "BuildingInfoUI/Upgrade");
		Assert.Equal(1, wall.level);
		Assert.Equal(EFStateID.STATE_Idle, wall.State);
		Assert.Equal(1000, Me.GetGold());

		Game.Server.Change((string)p["uid"], x => x["gem"] = 5);
		Tap(All(EFObjectID.BID_Barracks)[0]);
		Click(Op + "Speedup");
		Click(Ok);
		Assert.True(Game.RunUntil(() => Me.GetGem() == 5));
		Assert.True(XCPlayerManager.instance.mArmyData.boostEndTime < EFGlobal.ServerTimeStamp);
	}

	[Fact]
	public void TheMissingFoodOfTheTowerIsBoughtWithGems()
	{
		J p = Start("base-fill", 1000, 100, new[] { 24, 14, 14, 1 });
		BombTower tower = (BombTower)All(EFObjectID.BID_BombTower)[0];
		Tap(tower);
		Click(Op + "FillFood");
		Click(Pop + "GemPromptBox/NeedMoreRes/Buy");
		Assert.Equal(500, tower.mBTData.resourceNum);
		Assert.Equal(0, Me.GetFood());
		Assert.Equal(498, Me.GetGem());
		Assert.True(Synced(p, x => Convert.ToInt32(Build(x, 7)["resource_num"]) == 500 && Convert.ToInt32(x["gem"]) == 498));
	}

	[Fact]
	public void TheVaultsFifthLevelHoldsTheTownHallsFifthFromWhichAGiftIsSent()
	{
		J p = Game.Server.PlayerOf("base-tc5"), bob = Game.Server.PlayerOf("base-tc5-bob");
		p["achieve_point"] = 1000;
		p["friends"] = new System.Collections.Generic.List<object> { bob["uid"] };
		bob["friends"] = new System.Collections.Generic.List<object> { p["uid"] };
		Start("base-tc5", 0, 40000, new[] { 0, 0, 0, 4 }, new[] { 4, 30, 10, 4 }, new[] { 5, 30, 14, 4 }, new[] { 5, 30, 18, 4 });
		Click("UIRoot/BuildUI/Gems");
		com.lanvenor.sdkproxy3.BaseProxy.PaymentAccepted = true;
		try
		{
			UICamera.Notify(GameObject.Find(Pop + "ShopUIRoot/Items/Grid").transform.GetChild(2).gameObject, "OnClick", null);
			Assert.True(Game.RunUntil(() => Me.GetGem() == 1250));
		}
		finally
		{
			com.lanvenor.sdkproxy3.BaseProxy.PaymentAccepted = false;
		}

		EFBuilding vault = All(EFObjectID.BID_GoldStorage)[0];
		Tap(vault);
		Click(Op + "Upgrade");
		Click(Pop + "BuildingInfoUI/Upgrade");
		Click(Op + "FinishNow");
		Click(Pop + "GemPromptBox/UseDiamond/OK");
		Assert.Equal(5, vault.level);
		Assert.Equal(260000, Me.GetGoldMax());
		Tap(Base.townCenter);
		Click(Op + "Upgrade");
		Click(Pop + "BuildingInfoUI/Upgrade");
		Click(Pop + "GemPromptBox/NeedMoreRes/Buy");
		Click(Op + "FinishNow");
		Click(Pop + "GemPromptBox/UseDiamond/OK");
		Assert.Equal(5, Base.townCenter.level);

		Click("UIRoot/BuildUI/Friends");
		Click(Pop + "Friend/Cards/FriendCard");
		Click(Pop + "Friend/Menu/Grid/Gift");
		Click(Pop + "SendGiftUI/Gift1");
		Assert.True(Game.RunUntil(() => bob.ContainsKey("mails")));
		Assert.Equal(p["uid"], ((J)((System.Collections.Generic.List<object>)bob["mails"]).Single())["send_id"]);
		Assert.True(Synced(p, x => Convert.ToInt32(Build(x, 1)["level"]) == 5 && Convert.ToInt32(Build(x, 7)["level"]) == 5));
	}

	[Fact]
	public void TheTemplesTopLevelIsPaidFromTheBarnsOfTheTopTownCenter()
	{
		Game.Server.PlayerOf("base-temple")["gem"] = 2000;
		J p = Start("base-temple", 0, 400000, new[] { 0, 0, 0, 5 }, new[] { 5, 30, 10, 5 }, new[] { 5, 30, 14, 5 }, new[] { 25, 30, 18, 1 });
		Assert.Equal(525000, Me.GetFoodMax());
		EFBuilding temple = All(EFObjectID.BID_Temple)[0];
		Tap(temple);
		Click(Op + "Upgrade");
		Click(Pop + "BuildingInfoUI/Upgrade");
		Assert.Equal(0, Me.GetFood());
		Click(Op + "FinishNow");
		Click(Pop + "GemPromptBox/UseDiamond/OK");
		Assert.Equal(2, temple.level);
		Assert.True(Game.RunUntil(() => Ready(Op + "TrainM")));
		Assert.False(Shown(Op + "Upgrade"));
		Assert.True(Synced(p, x => Convert.ToInt32(Build(x, 9)["level"]) == 2 && Convert.ToInt32(x["oil"]) == 0));
	}
}
