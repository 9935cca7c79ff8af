using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class HeroTests
{
	const string Panel = "UIRoot/Pop/HeroUI/";

	static void Build(Dictionary<string, object> p, int id, int type, int position, int level, int status = 1)
	{
		((Dictionary<string, object>)p["builds"])[id.ToString()] = new Dictionary<string, object> { { "build_id", id }, { "build_type", type }, { "position", position },
			{ "level", level }, { "status", status }, { "update_end_time", 0 } };
	}

	// a new player whose shrine stands at the given level (status 9: its building ends as the base loads), with heroes, healthy and in no slot
	// (the first of them at the given hp since now), and items in the bag; the game starts with it and enters the base
	static Dictionary<string, object> NewPlayer(string device, int shrineLevel, int status, int[] heroes, params (string code, int stack)[] items)
	{
		return NewPlayer(device, shrineLevel, status, heroes, 0, items);
	}

	static Dictionary<string, object> NewPlayer(string device, int shrineLevel, int status, int[] heroes, int hp, params (string code, int stack)[] items)
	{
		Dictionary<string, object> p = Game.Server.PlayerOf(device);
		Build(p, 7, 11, 26 * 44 + 28, shrineLevel, status);
		foreach (int id in heroes)
			((List<object>)p["hero_list"]).Add(new Dictionary<string, object> { { "hero_id", id }, { "level", 1 }, { "slot_index", 0 }, { "slot_attack_index", 0 }, { "star", 0 },
				{ "hp", id == heroes[0] ? hp : 0 }, { "exp", 0 }, { "recover_start_time", id == heroes[0] && hp > 0 ? System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() : 0 }, { "position", -1 } });
		List<object> bag = (List<object>)p["items"];
		for (int i = 0; i < items.Length; i++)
			bag.Add(new Dictionary<string, object> { { "item_guid", device + i }, { "item_code", items[i].code }, { "level", 0 }, { "exp", 0 }, { "place", 0 }, { "position", i }, { "stack", items[i].stack } });
		Game.Start(device);
		Assert.True(Game.RunUntil(() => Game.InBase));
		return p;
	}

	static Shrine Shrine
	{
		get { return EFCamera.instance.buildSceneManager.shrine; }
	}

	static HeroData Hero(EFObjectID id)
	{
		return XCPlayerManager.instance.Player.heroDict.TryGetValue(id, out HeroData h) ? h : null;
	}

	static GameObject Icon(EFObjectID id)
	{
		return GameObject.Find(Panel + "Main/Content/Heroes").transform.GetChild(id - EFObjectID.HID_Centurion).gameObject;
	}

	static void ClickIcon(EFObjectID id, string button)
	{
		UICamera.Notify(Icon(id).transform.Find(button).gameObject, "OnClick", null);
	}

	static void OpenShrinePanel()
	{
		GameObject shrine = Shrine.transform.Find("BuildingRoot").gameObject;
		Game.RunUntil(() => false, 0.2f); // the operate buttons take the selection once CommomUI has started, a frame after the base
		UICamera.Notify(shrine, "OnPress", true);
		UICamera.Notify(shrine, "OnPress", false);
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/CommomUI/Operates/Grid/BOCall") != null));
		Game.Click("UIRoot/CommomUI/Operates/Grid/BOCall");
		Assert.True(Game.RunUntil(() => GameObject.Find(Panel + "Main/Content") != null));
	}

	static void ConfirmRallyPoint()
	{
		RallyPoint rp = null;
		Assert.True(Game.RunUntil(() => (rp = EFCamera.instance.buildSceneManager.Selected?.GetComponent<RallyPoint>()) != null && rp.BuildOrNotUI != null));
		UICamera.Notify(rp.BuildOrNotUI.objectUI.ui.transform.Find("Confirm").gameObject, "OnClick", null);
	}

	[Fact]
	public void AFinishedShrineHiresTheCenturionAndItsPanelUnlocksAHeroWithItsSouls()
	{
		Dictionary<string, object> p = NewPlayer("hero-hire", 0, 9, new int[0], ("3020002", 12));
		Assert.Equal(1, Shrine.level);
		ConfirmRallyPoint();
		Assert.True(Game.RunUntil(() => Shrine.heroDict.ContainsKey(EFObjectID.HID_Centurion)));
		Assert.Equal(1, Hero(EFObjectID.HID_Centurion).slotIndex);
		Assert.Equal(1, Hero(EFObjectID.HID_Centurion).slotAttackIndex);
		Assert.NotEqual(-1, Hero(EFObjectID.HID_Centurion).defencePos);

		OpenShrinePanel();
		Assert.True(Icon(EFObjectID.HID_Athena).transform.Find("Context/RequireOk").gameObject.activeSelf);
		ClickIcon(EFObjectID.HID_Athena, "Context/IconPart/Icon");
		Game.Click("/_Global/UI/Dialog/OK");
		Assert.True(Game.RunUntil(() => Hero(EFObjectID.HID_Athena) != null));
		Assert.Equal(2, XCItemDataManager.Instance.GetItemCount("3020002"));
		Assert.True(Icon(EFObjectID.HID_Athena).transform.Find("Context/Fight").gameObject.activeSelf);
		Assert.Contains(((List<object>)p["hero_list"]).Cast<Dictionary<string, object>>(), h => System.Convert.ToInt32(h["hero_id"]) == 602);
	}

	// waits until the button is shown and takes clicks (operation buttons fly in with their colliders off), then clicks it
	static void Press(string path)
	{
		Assert.True(Game.RunUntil(() => GameObject.Find(path) is GameObject go && (go.GetComponent<Collider>() == null || go.GetComponent<Collider>().enabled)), path);
		Game.Click(path);
		Game.RunUntil(() => false, 0.2f);
	}

	// the building's upgrade (null: the building of the shop tab's card) is started, the missing resources bought and its time finished with gems
	static void Upgrade(EFBuilding building, string tab = null, string card = null)
	{
		if (building == null)
		{
			Press("UIRoot/BuildUI/Shop");
			Press("UIRoot/Pop/ShopUIRoot/Menu1/" + tab);
			Press("UIRoot/Pop/ShopUIRoot/Items/Grid/" + card);
			Press("InGameUI/BuildOrNot(Clone)/Confirm");
		}
		else
		{
			if (EFCamera.instance.buildSceneManager.Selected != building.gameObject)
			{
				UICamera.Notify(building.transform.Find("BuildingRoot").gameObject, "OnPress", true);
				UICamera.Notify(building.transform.Find("BuildingRoot").gameObject, "OnPress", false);
			}
			Press("UIRoot/CommomUI/Operates/Grid/BOUpgrade");
			Press("UIRoot/Pop/BuildingInfoUI/Upgrade");
		}
		if (GameObject.Find("UIRoot/Pop/GemPromptBox/NeedMoreRes/Buy") != null)
			Press("UIRoot/Pop/GemPromptBox/NeedMoreRes/Buy");
		Press("UIRoot/CommomUI/Operates/Grid/BOFinishNow");
		Press("UIRoot/Pop/GemPromptBox/UseDiamond/OK");
	}

	[Fact]
	public void ANewPlayerBuildsAShrineBoughtInTheShopAndHiresItsHero()
	{
		BuildShrine("hero-shop-shrine");
	}

	// the device's new player starts the game, reaches the shrine's town center and barn, builds the shrine bought in the shop and
	// hires its hero, whom the server then holds
	internal static void BuildShrine(string device)
	{
		Game.Start(device);
		Assert.True(Game.RunUntil(() => Game.InBase));
		Game.RunUntil(() => false, 1);
		XCBuildSceneManager scene = EFCamera.instance.buildSceneManager;
		Upgrade(scene.townCenter);
		Assert.Equal(2, scene.townCenter.level);
		Upgrade(null, "Resources", "BID_Barn");
		Upgrade(scene.GetBuildingList().First(b => b.objectID == EFObjectID.BID_Barn));
		Upgrade(null, "Army", "BID_Shrine");
		Assert.Equal(1, Shrine.level);
		ConfirmRallyPoint();
		Assert.True(Game.RunUntil(() => Shrine.heroDict.ContainsKey(EFObjectID.HID_Centurion)));
		EFGameManager.ForceSync();
		List<object> heroes = (List<object>)Game.Server.PlayerOf(device)["hero_list"];
		Assert.True(Game.RunUntil(() => heroes.Cast<Dictionary<string, object>>().Any(h => System.Convert.ToInt32(h["hero_id"]) == 601)));
	}

	[Fact]
	public void WithoutAShrineTheHeroPanelSendsThePlayerToTheShopsArmyForOne()
	{
		Game.Start("hero-none");
		Assert.True(Game.RunUntil(() => Game.InBase));
		Game.Click("UIRoot/BuildUI/Heroes");
		Assert.True(Game.RunUntil(() => GameObject.Find(Panel + "Main/Message") != null));
		Assert.Equal(COCLocalization.L.HM_TITLE, GameObject.Find(Panel + "Title").GetComponent<UILabel>().text);
		Assert.Equal(COCLocalization.L.MSG_NeedShrine, GameObject.Find(Panel + "Main/Message/Label").GetComponent<UILabel>().text);
		Game.Click(Panel + "Main/Message");
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/Pop/ShopUIRoot/Items/Grid/BID_Barracks") != null));
	}

	[Fact]
	public void AHeroGoesToAttackFromItsCardAndToDefenceAtARallyPointThePlayerPlaces()
	{
		NewPlayer("hero-assign", 1, 1, new[] { 601, 602 });
		OpenShrinePanel();
		ClickIcon(EFObjectID.HID_Centurion, "Context/Fight");
		Assert.Equal(1, Hero(EFObjectID.HID_Centurion).slotAttackIndex);
		Assert.True(Icon(EFObjectID.HID_Centurion).transform.Find("Context/UnFight").gameObject.activeSelf);
		Assert.True(GameObject.Find(Panel + "Main/Content/Attack").transform.GetChild(0).Find("Hero").gameObject.activeSelf);

		ClickIcon(EFObjectID.HID_Athena, "Context/Defence");
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/Pop/HeroUI") == null));
		ConfirmRallyPoint();
		Assert.True(Game.RunUntil(() => Shrine.heroDict.ContainsKey(EFObjectID.HID_Athena)));
		Assert.Equal(1, Hero(EFObjectID.HID_Athena).slotIndex);
		Assert.NotEqual(-1, Hero(EFObjectID.HID_Athena).defencePos);
		Assert.Equal(EFObjectID.HID_Athena, Shrine.slotHeroDefenceList[0]);
	}

	[Fact]
	public void TheStarUpPanelSpendsSoulsAndFoodOnTheNextStar()
	{
		Dictionary<string, object> p = Game.Server.PlayerOf("hero-star");
		p["oil"] = 30000;
		Build(p, 1, 0, 20 * 44 + 20, 4);
		Build(p, 8, 5, 14 * 44 + 26, 4);
		NewPlayer("hero-star", 1, 1, new[] { 601 }, ("3020001", 12));
		Game.Click("UIRoot/BuildUI/Heroes");
		Assert.True(Game.RunUntil(() => GameObject.Find(Panel + "HeroAndBag/Bag/UIHerosAndBags(Clone)/Hero/StarUp") != null));
		Game.Click(Panel + "HeroAndBag/Bag/UIHerosAndBags(Clone)/Hero/StarUp");
		Assert.Equal("x5", GameObject.Find(Panel + "UpStar/Display/Context/NeedSoul").GetComponent<UILabelEx>().text);
		Game.Click(Panel + "UpStar/Display/Context/Upstar");
		Game.Click("/_Global/UI/Dialog/OK");
		Assert.True(Game.RunUntil(() => Hero(EFObjectID.HID_Centurion).starValue == 1));
		Assert.Equal(7, XCItemDataManager.Instance.GetItemCount("3020001"));
		Assert.Equal(10000, XCPlayerManager.instance.Player.GetFood());
		Assert.Equal(1, System.Convert.ToInt32(((Dictionary<string, object>)((List<object>)p["hero_list"])[0])["star"]));
		Assert.True(GameObject.Find(Panel + "UpStar/Display/Steps/Step1/Icon") != null);
		Assert.Null(GameObject.Find(Panel + "UpStar/Display/Steps/Step2/Icon"));
	}

	[Fact]
	public void AWoundedHeroHealsWithARecoveryItemFromItsCard()
	{
		NewPlayer("hero-heal", 1, 1, new[] { 601 }, 100, ("2080003", 2));
		Assert.False(Shrine.heroStateDict[EFObjectID.HID_Centurion].isHealth);
		OpenShrinePanel();
		ClickIcon(EFObjectID.HID_Centurion, "Context/IconPart/Icon");
		Assert.True(GameObject.Find(Panel + "Recover/Grid/Blood1") != null);
		Game.Click(Panel + "Recover/Grid/Blood1");
		Game.Click("/_Global/UI/Dialog/OK");
		Assert.True(Game.RunUntil(() => Shrine.heroStateDict[EFObjectID.HID_Centurion].isHealth));
		Assert.Equal(1, XCItemDataManager.Instance.GetItemCount("2080003"));
		Assert.Null(GameObject.Find(Panel + "Recover"));
	}

	[Fact]
	public void TheSkillButtonExplainsTheHerosSkill()
	{
		NewPlayer("hero-skill", 1, 1, new[] { 601 });
		Game.Click("UIRoot/BuildUI/Heroes");
		Assert.True(Game.RunUntil(() => GameObject.Find(Panel + "HeroAndBag/Skill") != null));
		Game.Click(Panel + "HeroAndBag/Skill");
		Assert.Equal(COCLocalization.L.GetString("HM_EarthShattering"), GameObject.Find(Panel + "SkillExplain/Name").GetComponent<UILabelEx>().text);
		Assert.Equal(0.21, double.Parse(GameObject.Find(Panel + "SkillExplain/Value").GetComponent<UILabelEx>().text, System.Globalization.CultureInfo.InvariantCulture), 4);
		Game.Click(Panel + "SkillExplain/Close");
		Assert.Null(GameObject.Find(Panel + "SkillExplain"));
	}

	[Fact]
	public void AVisitorSeesTheOtherPlayersHeroes()
	{
		Dictionary<string, object> host = NewPlayer("hero-host", 1, 1, new[] { 601, 602 });
		NewPlayer("hero-visitor", 1, 1, new int[0]);
		BrareVioManager.instance.BuildToFriend((string)host["uid"]); // the visit of the friend list, the chat or the empire panels
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/FriendUI/ViewHero") != null));
		Game.Click("UIRoot/FriendUI/ViewHero");
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/FriendUI/ViewHeroUI/Name") != null));
		Assert.Equal(COCLocalization.L.GetString("HM_Centurion") + "  LV1", GameObject.Find("UIRoot/FriendUI/ViewHeroUI/Name").GetComponent<UILabelEx>().text);
		Assert.NotNull(GameObject.Find("UIRoot/FriendUI/ViewHeroUI/Hero3d").GetComponentInChildren<Centurion>(true));
		Game.Click("UIRoot/FriendUI/ViewHeroUI/Next");
		Assert.Equal(COCLocalization.L.GetString("HM_Athena") + "  LV1", GameObject.Find("UIRoot/FriendUI/ViewHeroUI/Name").GetComponent<UILabelEx>().text);
	}

	static string Tip
	{
		get { return EFGlobal.instance.popupTips.GetComponent<UILabel>().text; }
	}

	[Fact]
	public void AHeroStaysLockedWithoutItsSouls()
	{
		NewPlayer("hero-few-souls", 1, 1, new int[0], ("3020002", 9));
		OpenShrinePanel();
		Assert.True(Icon(EFObjectID.HID_Athena).transform.Find("Context/Require").gameObject.activeSelf);
		ClickIcon(EFObjectID.HID_Athena, "Context/IconPart/Icon");
		Assert.Contains(string.Format(COCLocalization.L.HM_SoulLimit, 10), Tip);
		Assert.Null(GameObject.Find("/_Global/UI/Dialog/OK"));
	}

	[Fact]
	public void AnUnlockTheServerRefusesLeavesTheHeroLocked()
	{
		Dictionary<string, object> p = NewPlayer("hero-refused", 1, 1, new int[0], ("3020002", 10));
		((Dictionary<string, object>)((List<object>)p["items"])[0])["stack"] = 4;
		OpenShrinePanel();
		ClickIcon(EFObjectID.HID_Athena, "Context/IconPart/Icon");
		Game.Click("/_Global/UI/Dialog/OK");
		Assert.True(Game.RunUntil(() => Tip.Contains(COCLocalization.L.HM_UnlockFail)));
		Assert.Null(Hero(EFObjectID.HID_Athena));
		Assert.Empty((List<object>)p["hero_list"]);
	}

	[Fact]
	public void NoMoreHeroesGoToAttackThanTheShrineHasSlots()
	{
		NewPlayer("hero-full", 1, 1, new[] { 601, 602 });
		OpenShrinePanel();
		ClickIcon(EFObjectID.HID_Centurion, "Context/Fight");
		ClickIcon(EFObjectID.HID_Athena, "Context/Fight");
		Assert.Contains(COCLocalization.L.HM_MaxHeros, Tip);
		Assert.Equal(0, Hero(EFObjectID.HID_Athena).slotAttackIndex);
		Assert.Equal(new[] { EFObjectID.HID_Centurion }, Shrine.slotHeroAttackList);
	}

	[Fact]
	public void AWoundedHeroCannotGoToAttack()
	{
		NewPlayer("hero-wounded", 1, 1, new[] { 601 }, 100);
		OpenShrinePanel();
		ClickIcon(EFObjectID.HID_Centurion, "Context/Fight");
		Assert.Equal(0, Hero(EFObjectID.HID_Centurion).slotAttackIndex);
	}

	[Fact]
	public void AStarNeedsFoodBesidesSouls()
	{
		NewPlayer("hero-no-food", 1, 1, new[] { 601 }, ("3020001", 12));
		Game.Click("UIRoot/BuildUI/Heroes");
		Assert.True(Game.RunUntil(() => GameObject.Find(Panel + "HeroAndBag/Bag/UIHerosAndBags(Clone)/Hero/StarUp") != null));
		Game.Click(Panel + "HeroAndBag/Bag/UIHerosAndBags(Clone)/Hero/StarUp");
		Game.Click(Panel + "UpStar/Display/Context/Upstar");
		Assert.Contains(COCLocalization.L.HM_FoodNotEnough, Tip);
		Assert.Null(GameObject.Find("/_Global/UI/Dialog/OK"));
		Assert.Equal(0, (int)Hero(EFObjectID.HID_Centurion).starValue);
	}
}
