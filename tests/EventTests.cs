using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EventTests
{
	static Dictionary<string, object> Enter(string device, System.Action<Dictionary<string, object>> setup = null)
	{
		Dictionary<string, object> p = Game.Server.PlayerOf(device);
		setup?.Invoke(p);
		Game.Start(device);
		Assert.True(Game.RunUntil(() => Game.InBase));
		return p;
	}

	const string Fortune = "UIRoot/Pop/UIFortune/";
	static readonly string[] sLoot = { "1010011", "1020011", "2010001" };

	// the player's shrine and a stack of prayer gifts (or other items), if any
	static void Pray(Dictionary<string, object> p, int gifts, string code = "4010001")
	{
		((Dictionary<string, object>)p["builds"])["7"] = new Dictionary<string, object> { { "build_id", 7 }, { "build_type", 11 }, { "position", 26 * 44 + 28 }, { "level", 1 }, { "status", 1 }, { "update_end_time", 0 } };
		if (gifts > 0)
			((List<object>)p["items"]).Add(new Dictionary<string, object> { { "item_guid", "pray" + p["uid"] }, { "item_code", code }, { "level", 0 }, { "exp", 0 }, { "place", 0 }, { "position", 0 }, { "stack", gifts } });
	}

	const string Lantern = "UIRoot/BuildUI/Lantern/";

	// the player lights a lantern from the bag; answered: the riddles solved before
	static Dictionary<string, object> LightLantern(string device, params object[] answered)
	{
		Dictionary<string, object> p = Enter(device, q =>
		{
			Pray(q, 1, "2040005");
			q["answered"] = answered.ToList();
			((List<object>)q["hero_list"]).Add(new Dictionary<string, object> { { "hero_id", 601 }, { "level", 1 }, { "slot_index", 0 }, { "slot_attack_index", 0 }, { "star", 0 }, { "hp", 0 }, { "exp", 0 }, { "recover_start_time", 0 }, { "position", -1 } });
		});
		Click("UIRoot/BuildUI/Heroes");
		UIItemRef item = null;
		Assert.True(Game.RunUntil(() => (item = Object.FindObjectsOfType<UIItemRef>().FirstOrDefault(i => i.itRef?.item_code == "2040005")) != null));
		UICamera.Notify(item.gameObject, "OnClick", null);
		Click("UIRoot/Pop/UIItemDialogBox/Root/Buttons/Confirm", "_Global/UI/Dialog/OK");
		return p;
	}

	static void Answer(string text)
	{
		Assert.True(Game.RunUntil(() => GameObject.Find(Lantern + "Select") != null));
		UICamera.Notify(GameObject.Find(Lantern + "Select/Grid").GetComponentsInChildren<UILabel>().First(l => l.text == text).transform.parent.gameObject, "OnClick", null);
	}

	static int Count(Dictionary<string, object> p, params string[] codes)
	{
		return ((List<object>)p["items"]).Cast<Dictionary<string, object>>().Where(it => codes.Contains((string)it["item_code"])).Sum(it => System.Convert.ToInt32(it["stack"]));
	}

	// clicks each object once it is shown
	static void Click(params string[] paths)
	{
		foreach (string path in paths)
		{
			Assert.True(Game.RunUntil(() => GameObject.Find(path) != null), path);
			Game.Click(path);
		}
	}

	static void Type(string path, string text)
	{
		UICamera.selectedObject = GameObject.Find(path);
		UICamera.Notify(UICamera.selectedObject, "OnInput", text);
	}

	static string Tip
	{
		get { return EFGlobal.instance.popupTips.GetComponent<UILabel>().text; }
	}

	static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void TheOnlineBonusPaysItsGemsOnceThePlayerHasBeenOnlineLongEnough()
	{
		Dictionary<string, object> p = Enter("ev-online", q => ((List<object>)q["online"])[1] = 400L);
		int gem = XCPlayerManager.instance.Player.GetGem();
		Click("UIRoot/BuildUI/Stretch", "UIRoot/BuildUI/Extend/OnlineBonus");
		Assert.Equal("2", Text("UIRoot/BuildUI/OnlineBonusPanel/Gems"));
		Click("UIRoot/BuildUI/OnlineBonusPanel/Claim");
		Assert.True(Game.RunUntil(() => (int)XCPlayerManager.instance.OnlineRewardStep == 1));
		Assert.Equal(gem + 2, XCPlayerManager.instance.Player.GetGem());
		Assert.Equal(gem + 2, (int)p["gem"]);
		Assert.Equal("5", Text("UIRoot/BuildUI/OnlineBonusPanel/Gems"));
		Assert.False(GameObject.Find("UIRoot/BuildUI/OnlineBonusPanel/Claim").GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void PrayingOpensAGiftOnceOrSeveralAtATimeAndTheirLootGoesToTheBag()
	{
		Dictionary<string, object> p = Enter("ev-pray", q => Pray(q, 4));
		Click("UIRoot/BuildUI/Stretch", "UIRoot/BuildUI/Extend/Fortune", Fortune + "Main/Grid/PrayIcon(Clone)", Fortune + "Lottery/Buttons/Open");
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/Pop/UIItemDialogBox/Root") != null));
		Assert.Equal(3, Count(p, "4010001"));
		Assert.Equal(1, Count(p, sLoot));
		Assert.Equal("LeftGiftBox 3", Text(Fortune + "Lottery/Left"));
		Assert.Equal("Pray 3 times", Text(Fortune + "Lottery/Buttons/Ten/Label"));
		Click(Fortune + "Lottery/Buttons/Ten");
		Assert.True(Game.RunUntil(() => Text(Fortune + "Lottery/Left") == "LeftEmpty"));
		Assert.Equal(4, Count(p, sLoot));
		Assert.Equal(4, sLoot.Sum(XCItemDataManager.Instance.GetItemCount));
	}

	[Fact]
	public void GiftsBoughtOneByOneArePrayedForAllAtOnce()
	{
		Dictionary<string, object> p = Enter("ev-pray-bought", q => Pray(q, 0));
		for (int i = 1; i <= 4; i++)
		{
			Assert.True(Game.RunUntil(() => XCPlayerManager.instance.GetItemData(EFObjectID.PRAY_PrayCopper)?.lastBuyTime < (int)EFGlobal.ServerTimeStamp)); // a gift a second
			Click("UIRoot/BuildUI/Shop", "UIRoot/Pop/ShopUIRoot/Menu1/Market");
			UICamera.Notify(GameObject.Find("UIRoot/Pop/ShopUIRoot/Items/Grid").transform.Cast<Transform>().First(t => t.gameObject.activeSelf).gameObject, "OnClick", null);
			Click("UIRoot/Pop/GemPromptBox/UseDiamond/OK");
			Assert.True(Game.RunUntil(() => XCItemDataManager.Instance.GetItemCount("4010001") == i));
		}
		Click("UIRoot/BuildUI/Stretch", "UIRoot/BuildUI/Extend/Fortune", Fortune + "Main/Grid/PrayIcon(Clone)", Fortune + "Lottery/Buttons/Ten");
		Assert.True(Game.RunUntil(() => Text(Fortune + "Lottery/Left") == "LeftEmpty"));
		Assert.Equal(0, Count(p, "4010001"));
		Assert.Equal(4, Count(p, sLoot));
	}

	[Fact]
	public void AGoldBagAPrayerGivesIsUsedForItsGold()
	{
		Game.Server.Configure("gifts", "{\"4010001\": {\"loot\": [{\"item_code\": \"1020011\", \"rate\": 1}]}}");
		try
		{
			Dictionary<string, object> p = Enter("ev-pray-gold", q => { Pray(q, 1); ((List<object>)q["hero_list"]).Add(new Dictionary<string, object> { { "hero_id", 601 }, { "level", 1 }, { "slot_index", 0 },
				{ "slot_attack_index", 0 }, { "star", 0 }, { "hp", 0 }, { "exp", 0 }, { "recover_start_time", 0 }, { "position", -1 } }); });
			Click("UIRoot/BuildUI/Stretch", "UIRoot/BuildUI/Extend/Fortune", Fortune + "Main/Grid/PrayIcon(Clone)", Fortune + "Lottery/Buttons/Open", "UIRoot/Pop/UIItemDialogBox/Root/GetButtons/ViewBag");
			UIItemRef bag = null;
			Assert.True(Game.RunUntil(() => (bag = GameObject.Find("UIRoot/Pop/HeroUI")?.GetComponentsInChildren<UIItemRef>().FirstOrDefault(i => i.itRef?.item_code == "1020011")) != null));
			UICamera.Notify(bag.gameObject, "OnClick", null);
			Click("UIRoot/Pop/UIItemDialogBox/Root/Buttons/Confirm");
			Assert.True(Game.RunUntil(() =>
			{
				if (GameObject.Find("/_Global/UI/Dialog/OK") != null)
					Game.Click("/_Global/UI/Dialog/OK");
				return XCPlayerManager.instance.Player.GetGold() == 6000;
			}));
			Assert.Equal(6000, System.Convert.ToInt32(p["gold"]));
			Assert.Equal(0, Count(p, "1020011"));
		}
		finally
		{
			Game.Server.Configure("gifts", null);
		}
	}

	[Fact]
	public void AGiftCodeFromTheOptionsGivesItsRewardOnce()
	{
		Game.Server.Configure("gift_codes", "{\"IRON777\": {\"gem\": 50}}");
		Dictionary<string, object> p = Enter("ev-code");
		Click("UIRoot/BuildUI/Option", "UIRoot/Pop/OptionUI/GiftCode/Button");
		Type("_Global/UI/Dialog/Input", "IRON777");
		Click("_Global/UI/Dialog/OK");
		Assert.True(Game.RunUntil(() => Tip.Contains(COCLocalization.L.OM_SuccessGiftCode)));
		Dictionary<string, object> mail = (Dictionary<string, object>)((List<object>)p["mails"]).Single();
		Assert.Equal(50, ((Dictionary<string, object>)((List<object>)mail["attach"])[0])["num"]);
		Assert.False(GameObject.Find("UIRoot/Pop/OptionUI/GiftCode/Button").GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void TheTournamentShowsThePlayersLeagueItsRewardsAndItsPlayers()
	{
		const string T = "UIRoot/Pop/TournamentUI/Content/";
		Game.Server.PlayerOf("ev-league-rival")["achieve_point"] = 850;
		Enter("ev-league", q => q["achieve_point"] = 900);
		Click("UIRoot/BuildUI/Stretch", "UIRoot/BuildUI/Extend/Tournament");
		// the league of 800 to 1199 achieve points lists its players
		Assert.True(Game.RunUntil(() => GameObject.Find(T + "Players")?.GetComponentsInChildren<TournamentCard>().Count(c => c.playerReput.text == "850" || c.playerReput.text == "900") == 2));
		Assert.All(GameObject.Find(T + "Players").GetComponentsInChildren<TournamentCard>(), c => Assert.InRange(int.Parse(c.playerReput.text), 800, 1199));
		Assert.Equal(COCLocalization.L.DAILY_TourCur + TournamentAssets.Instance.GetRankText(2), Text(T + "Name"));
		Assert.Equal("50000", Text(T + "Gold"));
		Assert.Equal("800-1200", Text(T + "Repute"));
		Assert.Equal(2, GameObject.Find(T + "Levels").transform.childCount);
	}

	[Fact]
	public void NoMoreGiftsThanTheDailyLimitArePrayedFor()
	{
		Dictionary<string, object> p = Enter("ev-pray-limit", q => { Pray(q, 2); q["gifts_opened"] = new Dictionary<string, object> { { (System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400).ToString(), 5 } }; });
		Click("UIRoot/BuildUI/Stretch", "UIRoot/BuildUI/Extend/Fortune", Fortune + "Main/Grid/PrayIcon(Clone)", Fortune + "Lottery/Buttons/Open");
		Assert.True(Game.RunUntil(() => Tip.Contains(COCLocalization.L.ITEM_PrayLimitTips)));
		Assert.Equal(2, Count(p, "4010001"));
		Assert.Equal(0, Count(p, sLoot));
	}

	[Fact]
	public void AGiftCodeIsTakenOnlyOnce()
	{
		Game.Server.Configure("gift_codes", "{\"IRON888\": {\"gem\": 50}}");
		Dictionary<string, object> p = Enter("ev-code-twice", q => q["gift_codes"] = new List<object> { "IRON888" });
		Click("UIRoot/BuildUI/Option", "UIRoot/Pop/OptionUI/GiftCode/Button");
		Type("_Global/UI/Dialog/Input", "IRON888");
		Click("_Global/UI/Dialog/OK");
		Assert.True(Game.RunUntil(() => Tip.Contains(COCLocalization.L.OM_UsedGiftCode)));
		Assert.Empty((List<object>)p.GetValueOrDefault("mails", new List<object>()));
	}

	[Fact]
	public void ThePlayerJoinsTheTournamentFromAHundredHonour()
	{
		Enter("ev-league-low", q => q["achieve_point"] = 90);
		Click("UIRoot/BuildUI/Stretch", "UIRoot/BuildUI/Extend/Tournament");
		Assert.Equal(COCLocalization.L.DAILY_TournamentJoinTips, Text("UIRoot/Pop/TournamentUI/Detail/Tips"));
		Assert.False(GameObject.Find("UIRoot/Pop/TournamentUI/Content"));
	}

	[Fact]
	public void TheGrowthFundIsJoinedForGemsAndPaysItsRewardOnceItsScoreIsReached()
	{
		const string W = "UIRoot/Pop/WelfareUI/Content/";
		Game.Server.Configure("welfares", "[{\"id\": 4108, \"pay\": 100, \"tiers\": [{\"score\": 5, \"gem\": 200}, {\"score\": 10, \"gem\": 400}]}]");
		Dictionary<string, object> p = Enter("ev-fund", q => q["welfares"] = new Dictionary<string, object> { { "4108", new Dictionary<string, object> { { "score", 6 } } } });
		int gem = (int)p["gem"];
		Click("UIRoot/BuildUI/Stretch", "UIRoot/BuildUI/Extend/Welfare", W + "Join/Join", "_Global/UI/Dialog/OK");
		Assert.True(Game.RunUntil(() => (int)p["gem"] == gem - 100));
		Click(W + "Detail/Grid/a00/Get");
		Assert.True(Game.RunUntil(() => GameObject.Find(W + "Detail/Grid/c00") != null));
		Assert.Equal(gem + 100, (int)p["gem"]);
		Assert.Equal(gem + 100, XCPlayerManager.instance.Player.GetGem());
		Assert.Equal("6/10", Text(W + "Detail/Grid/b01/Step"));
	}

	[Fact]
	public void AFundIsJoinedOnlyWithItsGemsAndPaysNothingBeforeItIsJoined()
	{
		const string W = "UIRoot/Pop/WelfareUI/Content/";
		Game.Server.Configure("welfares", "[{\"id\": 4108, \"pay\": 100, \"tiers\": [{\"score\": 5, \"gem\": 200}]}]");
		Dictionary<string, object> p = Enter("ev-fund-poor", q => { q["gem"] = 60; q["welfares"] = new Dictionary<string, object> { { "4108", new Dictionary<string, object> { { "score", 6 } } } }; });
		Click("UIRoot/BuildUI/Stretch", "UIRoot/BuildUI/Extend/Welfare", W + "Join/Join");
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/Pop/GemPromptBox/EnterGemShop") != null));
		Assert.NotNull(GameObject.Find(W + "Detail/Grid/a00/NotReady"));
		Assert.Null(GameObject.Find(W + "Detail/Grid/a00/Get"));
		Assert.Equal(60, (int)p["gem"]);
		Assert.Equal(-1, ((Dictionary<string, object>)((Dictionary<string, object>)p["welfares"])["4108"])["status"]);
	}

	[Fact]
	public void ALanternFromTheBagAsksARiddleWhoseRightAnswerIsRewarded()
	{
		Dictionary<string, object> p = LightLantern("ev-lantern");
		Answer("A piano");
		Assert.Equal("What has keys but opens no locks?", Text(Lantern + "Question"));
		Assert.True(Game.RunUntil(() => Tip.Contains(string.Format(COCLocalization.L.ITEM_Lantern_AnswerOKScore, 10))));
		Assert.Equal(0, Count(p, "2040005"));
		Assert.Equal(1, Count(p, "1010001"));
		Assert.Equal(1, XCItemDataManager.Instance.GetItemCount("1010001"));
		Assert.Equal(10, System.Convert.ToInt32(p["event_score"]));
		Assert.True(Game.RunUntil(() => GameObject.Find(Lantern + "Question") == null));
	}

	[Fact]
	public void AWrongAnswerSpendsTheLanternForNothing()
	{
		Dictionary<string, object> p = LightLantern("ev-lantern-wrong");
		Answer("A door");
		Assert.True(Game.RunUntil(() => Tip.Contains(COCLocalization.L.ITEM_Lantern_AnswerWrong)));
		Assert.Equal(0, Count(p, "2040005", "1010001"));
		Assert.False(p.ContainsKey("riddle"));
	}

	[Fact]
	public void AnEmptyFillInAnswerIsNotSent()
	{
		Dictionary<string, object> p = LightLantern("ev-lantern-fill", "1");
		Assert.True(Game.RunUntil(() => GameObject.Find(Lantern + "Fill/Submit") != null));
		Assert.Equal("What gets wetter the more it dries?", Text(Lantern + "Question"));
		Click(Lantern + "Fill/Submit");
		Game.RunUntil(() => false, 0.3f);
		Assert.NotNull(GameObject.Find(Lantern + "Fill/Submit"));
		Assert.Equal("2", p["riddle"]);
		Type(Lantern + "Fill/Input", "Towel");
		Click(Lantern + "Fill/Submit");
		Assert.True(Game.RunUntil(() => System.Convert.ToInt32(p.GetValueOrDefault("event_score", 0)) == 10));
	}

	[Fact]
	public void ALanternIsKeptWhileThereIsNoRiddleLeft()
	{
		Dictionary<string, object> p = LightLantern("ev-lantern-none", "1", "2");
		Assert.True(Game.RunUntil(() => Tip.Contains(COCLocalization.L.IET_LanternOpenFail)));
		Assert.Equal(1, Count(p, "2040005"));
		Assert.Null(GameObject.Find(Lantern + "Question"));
	}

	[Fact]
	public void TheLotteryMachineOfTheFriendListSendsOnlyWithinItsLimits()
	{
		const string M = "UIRoot/Pop/Friend/LotteryMachine/";
		Enter("ev-lottery");
		Click("UIRoot/BuildUI/Friends", "UIRoot/Pop/Friend/Lottery");
		Assert.True(Game.RunUntil(() => GameObject.Find(M + "Content/Grid")?.transform.childCount == 30));
		Click(M + "Content/Grid/LotteryCard(Clone)");
		Assert.Equal(30, GameObject.Find(M + "Detail/Grid").transform.childCount);
		Assert.Null(GameObject.Find(M + "Content"));
		COCLocalization.L.SetLanguage("CN"); // the lottery's texts are only in the Chinese table
		try { Click(M + "Back", M + "Content/Send"); }
		finally { COCLocalization.L.SetLanguage("EN"); }
		Assert.Equal("红包个数(1-20)", Text(M + "Send/NumTips"));
		Assert.Equal("总钻石数(10-1000)", Text(M + "Send/GemsTips"));
		BoxCollider sendNow = GameObject.Find(M + "Send/SendNow").GetComponent<BoxCollider>();
		Type(M + "Send/Num", "5\n");
		Assert.False(sendNow.enabled);
		Type(M + "Send/Gems", "5\n");
		Assert.False(sendNow.enabled);
		Type(M + "Send/Gems", "0\n");
		Assert.True(sendNow.enabled);
	}
}
