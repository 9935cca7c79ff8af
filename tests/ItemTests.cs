using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

public class ItemTests : System.IDisposable
{
	const string Bag = "UIRoot/Pop/HeroUI/HeroAndBag/Bag/UIHerosAndBags(Clone)/";
	const string Dialog = "UIRoot/Pop/UIItemDialogBox/Root/";
	const string Smithy = "UIRoot/Pop/UIBlacksmithshop(Clone)/";

	// the player closes the smithy: its panels stop listening to the server before the next test resets the game
	public void Dispose()
	{
		if (GameObject.Find(Smithy + "Close") != null)
			Game.Click(Smithy + "Close");
		Game.RunUntil(() => false, 0.05f);
	}

	static void Give(Dictionary<string, object> p, string guid, string code, int stack = 1, int level = 0, int place = 0, int position = 0)
	{
		((List<object>)p["items"]).Add(new Dictionary<string, object> { { "item_guid", guid }, { "item_code", code }, { "level", level }, { "exp", 0 }, { "place", place }, { "position", position }, { "stack", stack } });
	}

	// a new player with a finished shrine, the centurion and these items in the bag (position i); the game starts and opens the bag
	static Dictionary<string, object> OpenBag(string device, params (string code, int stack)[] items)
	{
		Dictionary<string, object> p = Game.Server.PlayerOf(device);
		((Dictionary<string, object>)p["builds"])["7"] = new Dictionary<string, object> { { "build_id", 7 }, { "build_type", 11 }, { "position", 26 * 44 + 28 }, { "level", 1 }, { "status", 1 }, { "update_end_time", 0 } };
		((List<object>)p["hero_list"]).Add(new Dictionary<string, object> { { "hero_id", 601 }, { "level", 1 }, { "slot_index", 0 }, { "slot_attack_index", 0 }, { "star", 0 }, { "hp", 0 }, { "exp", 0 }, { "recover_start_time", 0 }, { "position", -1 } });
		for (int i = 0; i < items.Length; i++)
			Give(p, device + i, items[i].code, items[i].stack, 0, 0, i);
		Game.Start(device);
		Assert.True(Game.RunUntil(() => Game.InBase));
		Game.Click("UIRoot/BuildUI/Heroes");
		Assert.True(Game.RunUntil(() => GameObject.Find(Bag + "Bag/Items") != null));
		Game.RunUntil(() => false, 0.1f); // the bag lays its items out a frame after it starts
		return p;
	}

	static Dictionary<string, object> ServerItem(Dictionary<string, object> p, string guid)
	{
		Dictionary<string, object> item = null; // read under the server's lock, as its thread changes the bag
		Game.Server.Change((string)p["uid"], x => item = ((List<object>)x["items"]).Cast<Dictionary<string, object>>().FirstOrDefault(it => (string)it["item_guid"] == guid));
		return item;
	}

	static UIItemRef Ref(string guid, string root = Bag)
	{
		GameObject r = GameObject.Find(root.TrimEnd('/'));
		return r == null ? null : r.GetComponentsInChildren<UIItemRef>().FirstOrDefault(i => i.itRef != null && i.itRef.item_guid == guid);
	}

	static void ClickItem(string guid, string root = Bag)
	{
		UIItemRef r = null;
		Assert.True(Game.RunUntil(() => (r = Ref(guid, root)) != null));
		UICamera.Notify(r.gameObject, "OnClick", null);
	}

	static void OpenSmithy(string tab)
	{
		Game.Click(Bag + "Bag/Smithy");
		Assert.True(Game.RunUntil(() => GameObject.Find(Smithy + "Tabs") != null));
		Game.Click(Smithy + "Tabs/" + tab);
	}

	// the player closes the bag, buys the market's card of this name with gems and opens the bag again; answers the bought item's guid
	static string Buy(string card, string code)
	{
		Game.Click("UIRoot/Pop/HeroUI/Close");
		Assert.True(Game.RunUntil(() => EFGameManager.instance.IsLoadDataComplete));
		Game.Click("UIRoot/BuildUI/Shop");
		Game.Click("UIRoot/Pop/ShopUIRoot/Menu1/Market");
		Transform grid = GameObject.Find("UIRoot/Pop/ShopUIRoot/Items/Grid").transform, c = null;
		Assert.True(Game.RunUntil(() => (c = grid.Cast<Transform>().FirstOrDefault(t => t.gameObject.activeSelf && t.Find("Root/Content/Name").GetComponent<UILabel>().text == card)) != null));
		UICamera.Notify(c.gameObject, "OnClick", null);
		Game.Click("UIRoot/Pop/GemPromptBox/UseDiamond/OK");
		Assert.True(Game.RunUntil(() => XCItemDataManager.Instance.GetItemByCode(code) != null));
		Game.Click("UIRoot/BuildUI/Heroes");
		return XCItemDataManager.Instance.GetItemByCode(code).item_guid;
	}

	static string Tip
	{
		get { return EFGlobal.instance.popupTips.GetComponent<UILabel>().text; }
	}

	static HeroData Centurion
	{
		get { return XCPlayerManager.instance.Player.heroDict[EFObjectID.HID_Centurion]; }
	}

	[Fact]
	public void TheBagShowsTheItemsAndEquipsAndUnequipsGear()
	{
		Dictionary<string, object> p = OpenBag("item-equip", ("1010001", 3), ("2010001", 1));
		Assert.Equal(GameObject.Find(Bag + "Bag/Items").transform, Ref("item-equip1").transform.parent);
		Assert.Equal("x3", Ref("item-equip0").txtQty.text);
		Assert.Equal(0, (int)Ref("item-equip1").itRef.position); // gear sorts before consumables

		ClickItem("item-equip1");
		Assert.Equal(COCLocalization.L.ITEM_Arm, GameObject.Find(Dialog + "Buttons/Confirm/Label").GetComponent<UILabelEx>().text);
		Game.Click(Dialog + "Buttons/Confirm");
		Assert.Contains(Centurion.equipment_list, it => it.item_guid == "item-equip1");
		Assert.Equal("+30", GameObject.Find("UIRoot/Pop/HeroUI/HeroAndBag/Info/damageAppend").GetComponent<UILabel>().text);
		Assert.True(Game.RunUntil(() => System.Convert.ToInt32(ServerItem(p, "item-equip1")["position"]) == 601));
		Assert.Equal(1, System.Convert.ToInt32(ServerItem(p, "item-equip1")["place"]));
		Assert.Equal(1, System.Convert.ToInt32(ServerItem(p, "item-equip0")["position"]));

		ClickItem("item-equip1");
		Assert.Equal(COCLocalization.L.ITEM_UnArm, GameObject.Find(Dialog + "Buttons/Confirm/Label").GetComponent<UILabelEx>().text);
		Game.Click(Dialog + "Buttons/Confirm");
		Assert.Empty(Centurion.equipment_list);
		Assert.True(Game.RunUntil(() => System.Convert.ToInt32(ServerItem(p, "item-equip1")["place"]) == 0));
	}

	[Fact]
	public void UsingAGoldBagFromTheBagGivesItsGold()
	{
		Dictionary<string, object> p = OpenBag("item-use", ("1020001", 2));
		ClickItem("item-use0");
		Game.Click(Dialog + "Buttons/Confirm");
		if (GameObject.Find("/_Global/UI/Dialog/OK") != null)
			Game.Click("/_Global/UI/Dialog/OK");
		Assert.True(Game.RunUntil(() => XCPlayerManager.instance.Player.GetGold() == 6000));
		Assert.Equal(1, XCItemDataManager.Instance.GetItemCount("1020001"));
		Assert.Equal(1, System.Convert.ToInt32(ServerItem(p, "item-use0")["stack"]));
		Assert.Equal(6000, System.Convert.ToInt32(p["gold"]));
	}

	[Fact]
	public void MeatFromTheBagGivesTheHeroExperience()
	{
		Dictionary<string, object> p = OpenBag("item-exp", ("1010001", 1));
		ClickItem("item-exp0");
		Game.Click(Dialog + "Buttons/Confirm");
		Assert.True(Game.RunUntil(() => Centurion.level == 3));
		Assert.Equal(100, (int)Centurion.exp);
		Assert.Equal("3", GameObject.Find("UIRoot/Pop/HeroUI/HeroAndBag/Level").GetComponent<UILabel>().text);
		Assert.Equal(0, XCItemDataManager.Instance.GetItemCount("1010001"));
		Assert.True(Game.RunUntil(() => System.Convert.ToInt32(((Dictionary<string, object>)((List<object>)p["hero_list"])[0])["level"]) == 3, 10f));
	}

	[Fact]
	public void ADroppedItemLeavesTheBag()
	{
		Dictionary<string, object> p = OpenBag("item-drop", ("1010001", 3));
		ClickItem("item-drop0");
		Game.Click(Dialog + "Buttons/Destroy");
		Game.Click("/_Global/UI/Dialog/OK");
		Assert.Equal(0, XCItemDataManager.Instance.GetItemCount("1010001"));
		Assert.True(Game.RunUntil(() => ServerItem(p, "item-drop0") == null));
		Assert.Null(Ref("item-drop0"));
	}

	[Fact]
	public void ALockedItemCannotBeDropped()
	{
		Dictionary<string, object> p = OpenBag("item-lock", ("2010001", 1));
		ClickItem("item-lock0");
		Assert.True(GameObject.Find(Dialog + "Buttons/Destroy") != null);
		Game.Click(Dialog + "Items/Will/Lock");
		Assert.True(Game.RunUntil(() => Ref("item-lock0").itRef.place == 8));
		Assert.Equal(8, System.Convert.ToInt32(ServerItem(p, "item-lock0")["place"]));
		Game.Click(Dialog + "Close");
		ClickItem("item-lock0");
		Assert.Null(GameObject.Find(Dialog + "Buttons/Destroy"));
	}

	[Fact]
	public void LockedCellsAreBoughtWithGems()
	{
		Dictionary<string, object> p = Game.Server.PlayerOf("item-cells");
		p["capacity"] = 5;
		OpenBag("item-cells");
		Assert.True(GameObject.Find(Bag + "Bag/Cells/C06/Lock") != null);
		Game.Click(Bag + "Bag/Cells/C06");
		Assert.Equal("10", GameObject.Find("UIRoot/Pop/UIItemPromptBox/Root/Gem").GetComponent<UILabel>().text);
		Game.Click("UIRoot/Pop/UIItemPromptBox/Root/OK");
		Assert.True(Game.RunUntil(() => GameObject.Find(Bag + "Bag/Cells/C06/Lock") == null));
		Assert.Equal(490, XCPlayerManager.instance.Player.GetGem());
		Assert.Equal(15, System.Convert.ToInt32(p["capacity"]));
		Assert.Equal(490, System.Convert.ToInt32(p["gem"]));
	}

	[Fact]
	public void CellsNeedTheGemsTheyCost()
	{
		Dictionary<string, object> p = Game.Server.PlayerOf("item-no-gems");
		p["capacity"] = 5;
		p["gem"] = 5;
		OpenBag("item-no-gems");
		Game.Click(Bag + "Bag/Cells/C06");
		Game.Click("UIRoot/Pop/UIItemPromptBox/Root/OK");
		Assert.True(GameObject.Find("UIRoot/Pop/GemPromptBox/EnterGemShop") != null);
		Game.RunUntil(() => false, 0.3f);
		Assert.Equal(5, System.Convert.ToInt32(p["capacity"]));
	}

	[Fact]
	public void GearNeedsThePlayersLevel()
	{
		Dictionary<string, object> p = OpenBag("item-level", ("2020001", 1));
		ClickItem("item-level0");
		Game.Click(Dialog + "Buttons/Confirm");
		Assert.Contains(COCLocalization.L.ITEM_WarningRequiredLv, Tip);
		Assert.Empty(Centurion.equipment_list);
		Game.RunUntil(() => false, 0.3f);
		Assert.Equal(0, System.Convert.ToInt32(ServerItem(p, "item-level0")["place"]));
	}

	[Fact]
	public void AnEquippedItemIsEnhancedWithIronFromItsDialog()
	{
		Dictionary<string, object> p = Game.Server.PlayerOf("item-enhance");
		Give(p, "sword", "2010001", 1, 0, 1, 601);
		OpenBag("item-enhance", ("3010001", 5));
		Assert.Contains(Centurion.equipment_list, it => it.item_guid == "sword");
		ClickItem("sword");
		Game.Click(Dialog + "Buttons/Enhance");
		Assert.True(Game.RunUntil(() => GameObject.Find(Smithy + "Tabs") != null));
		Game.Click(Smithy + "Tabs/Enhance");
		ClickItem("sword", Smithy + "Enhance/Items");
		Assert.Equal("1/5", GameObject.Find(Smithy + "Enhance/Iron/Num").GetComponent<UILabel>().text);
		Game.Click(Smithy + "Enhance/Enhance");
		Game.Click("/_Global/UI/Dialog/OK");
		Assert.True(Game.RunUntil(() => EFUtility.CheckInEnhancement(XCItemDataManager.Instance.getItemByGuid("sword"))));
		Assert.Equal(4, XCItemDataManager.Instance.GetItemCount("3010001"));
		Assert.True(System.Convert.ToInt64(ServerItem(p, "sword")["rif"]) > EFGlobal.ServerTimeStamp);
		Assert.Equal(4, System.Convert.ToInt32(ServerItem(p, "item-enhance0")["stack"]));
	}

	[Fact]
	public void DecomposedGearTurnsIntoIron()
	{
		Dictionary<string, object> p = Game.Server.PlayerOf("item-decompose");
		Give(p, "helmet", "2020001", 1, 2);
		OpenBag("item-decompose");
		OpenSmithy("Decompose");
		ClickItem("helmet", Smithy + "Decompose/Items");
		Assert.Equal("6", GameObject.Find(Smithy + "Decompose/Iron/Num").GetComponent<UILabel>().text);
		Game.Click(Smithy + "Decompose/Decompose");
		Assert.True(Game.RunUntil(() => XCItemDataManager.Instance.GetItemCount("3010001") == 6));
		Assert.Null(XCItemDataManager.Instance.getItemByGuid("helmet"));
		Assert.Null(ServerItem(p, "helmet"));
		Assert.Equal(6, ((List<object>)p["items"]).Cast<Dictionary<string, object>>().Where(it => (string)it["item_code"] == "3010001").Sum(it => System.Convert.ToInt32(it["stack"])));
	}

	[Fact]
	public void MeltingGearIntoAnItemRaisesItsLevel()
	{
		Dictionary<string, object> p = Game.Server.PlayerOf("item-melt");
		Give(p, "target", "2010001", 1, 0, 0, 0);
		Give(p, "stuff", "2010001", 1, 5, 0, 1);
		OpenBag("item-melt");
		OpenSmithy("Integrate");
		ClickItem("target", Smithy + "Integrate/Plans");
		ClickItem("stuff", Smithy + "Integrate/Plans");
		Game.Click(Dialog + "Buttons/IntegFrom");
		Assert.EndsWith("LV0 -> LV4", GameObject.Find(Smithy + "Integrate/LevelInfo").GetComponent<UILabelEx>().text);
		Game.Click(Smithy + "Integrate/Melt");
		Assert.True(Game.RunUntil(() => XCItemDataManager.Instance.getItemByGuid("target").level == 4));
		Assert.Null(XCItemDataManager.Instance.getItemByGuid("stuff"));
		Assert.Equal(4, System.Convert.ToInt32(ServerItem(p, "target")["level"]));
		Assert.Equal(2, System.Convert.ToInt32(ServerItem(p, "target")["exp"]));
		Assert.Null(ServerItem(p, "stuff"));
	}

	[Fact]
	public void EnhancingNeedsIron()
	{
		Give(Game.Server.PlayerOf("item-no-iron"), "sword", "2010001");
		OpenBag("item-no-iron");
		OpenSmithy("Enhance");
		ClickItem("sword", Smithy + "Enhance/Items");
		Assert.Equal("1/0", GameObject.Find(Smithy + "Enhance/Iron/Num").GetComponent<UILabel>().text);
		Assert.False(GameObject.Find(Smithy + "Enhance/Enhance").GetComponent<UIButton>().isEnabled);
	}

	[Fact]
	public void OnlyGearOfLevelFiveCanBeMelted()
	{
		Dictionary<string, object> p = Game.Server.PlayerOf("item-low-stuff");
		Give(p, "target", "2010001", 1, 0, 0, 0);
		Give(p, "stuff", "2010001", 1, 4, 0, 1);
		OpenBag("item-low-stuff");
		OpenSmithy("Integrate");
		ClickItem("target", Smithy + "Integrate/Plans");
		ClickItem("stuff", Smithy + "Integrate/Plans");
		Game.Click(Dialog + "Buttons/IntegFrom");
		Assert.Contains(string.Format(COCLocalization.L.MSG_IntegrateLevel, 5), Tip);
		Assert.False(GameObject.Find(Smithy + "Integrate/Melt").GetComponent<UIButton>().isEnabled);
	}

	[Fact]
	public void TheRenameCardFromTheMarketRenamesThePlayer()
	{
		Game.Server.PlayerOf("item-rename")["nickname"] = "Old";
		Dictionary<string, object> p = OpenBag("item-rename");
		ClickItem(Buy(COCLocalization.L.IN_PRAY_ChangeName, "2060001"));
		Game.Click(Dialog + "Buttons/Confirm");
		Game.Click("/_Global/UI/Dialog/OK");
		GameObject.Find("UIRoot/Pop/InputNameRoot/Name").GetComponent<UIInput>().text = "Anna";
		Game.Click("UIRoot/Pop/InputNameRoot/ChangeName");
		Game.Click("/_Global/UI/Dialog/OK");
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/BuildUI/Player/Name").GetComponent<UILabel>().text == "Anna"));
		Assert.Equal("Anna", p["nickname"]);
		Assert.Equal(0, XCItemDataManager.Instance.GetItemCount("2060001"));
	}

	[Fact]
	public void ASkillFromTheMarketIsKeptInTheBagForTheArena()
	{
		Dictionary<string, object> p = OpenBag("item-skill");
		ClickItem(Buy(COCLocalization.L.IN_PRAY_Metro, "6010001"));
		Game.Click(Dialog + "Buttons/Confirm");
		Assert.Contains(COCLocalization.L.ITEM_UseSkillTips, Tip);
		Game.RunUntil(() => false, 0.3f);
		Assert.Equal(10, XCItemDataManager.Instance.GetItemCount("6010001"));
		Assert.Equal(10, ((List<object>)p["items"]).Cast<Dictionary<string, object>>().Where(it => (string)it["item_code"] == "6010001").Sum(it => System.Convert.ToInt32(it["stack"])));
	}

	// another player's chat session: the events the chat server pushes to it
	class Session : IPhotonPeerListener
	{
		public readonly List<EventData> Events = new List<EventData>();
		public bool LoggedIn;
		public void DebugReturn(DebugLevel level, string message) { }
		public void OnEvent(EventData e) { Events.Add(e); }
		public void OnOperationResponse(OperationResponse r) { LoggedIn |= r.OperationCode == (byte)EZProtocol.OperationCode.OP_LOGIN; }
		public void OnStatusChanged(StatusCode s) { }
	}

	[Fact]
	public void TheFreeNoticeFromTheMarketReachesAnotherPlayer()
	{
		byte[] uid = System.Text.Encoding.UTF8.GetBytes((string)Game.Server.PlayerOf("item-notice-b")["uid"]);
		Session b = new Session();
		PhotonPeer peer = new PhotonPeer(b, ConnectionProtocol.Tcp);
		peer.Connect("127.0.0.1:" + (Game.Server.Port + 1), "chat");
		Assert.True(Game.RunUntil(() => { peer.Service(); return peer.PeerState == PeerStateValue.Connected; }));
		peer.OpCustom((byte)EZProtocol.OperationCode.OP_LOGIN, new Dictionary<byte, object> { { 1, new byte[] { (byte)uid.Length, 0, 0, 0, 2, 0 }.Concat(uid).ToArray() } }, true);
		Assert.True(Game.RunUntil(() => { peer.Service(); return b.LoggedIn; }));

		Game.Server.PlayerOf("item-notice")["nickname"] = "Anna";
		OpenBag("item-notice");
		ClickItem(Buy(COCLocalization.L.IN_PRAY_Binbo, "2040004"));
		Game.Click(Dialog + "Buttons/Confirm");
		Game.Click("/_Global/UI/Dialog/OK");
		GameObject.Find("/_Global/UI/Dialog/Input").GetComponent<UIInput>().text = "Sale at noon";
		Game.Click("/_Global/UI/Dialog/OK");
		Assert.True(Game.RunUntil(() => { peer.Service(); return b.Events.Any(e => e.Code == (byte)EZProtocol.EventCode.SC_SECRETLOG); }));
		peer.Disconnect();
		EZProtocol.ScrollMessagFreeEvent notice = (EZProtocol.ScrollMessagFreeEvent)EZProtocol.Serialize.FromString((string)b.Events.First(e => e.Code == (byte)EZProtocol.EventCode.SC_SECRETLOG).Parameters[1]);
		Assert.Equal("Anna", notice.senderName);
		Assert.Equal("Sale at noon", notice.freeMessage);
		Assert.True(Game.RunUntil(() => XCItemDataManager.Instance.GetItemCount("2040004") == 0));
	}
}
