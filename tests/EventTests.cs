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

	// the player's shrine and a stack of prayer gifts
	static void Pray(Dictionary<string, object> p, int gifts)
	{
		((Dictionary<string, object>)p["builds"])["7"] = new Dictionary<string, object> { { "build_id", 7 }, { "build_type", 11 }, { "position", 26 * 44 + 28 }, { "level", 1 }, { "status", 1 }, { "update_end_time", 0 } };
		((List<object>)p["items"]).Add(new Dictionary<string, object> { { "item_guid", "pray" + p["uid"] }, { "item_code", "4010001" }, { "level", 0 }, { "exp", 0 }, { "place", 0 }, { "position", 0 }, { "stack", gifts } });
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
		Dictionary<string, object> rival = Game.Server.PlayerOf("ev-league-rival");
		rival["league"] = 2;
		rival["achieve_point"] = 850;
		Enter("ev-league", q => { q["league"] = 2; q["achieve_point"] = 900; });
		Click("UIRoot/BuildUI/Stretch", "UIRoot/BuildUI/Extend/Tournament");
		Assert.True(Game.RunUntil(() => GameObject.Find(T + "Players")?.transform.childCount == 2));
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
}
