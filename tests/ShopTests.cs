using System;
using System.Collections.Generic;
using System.Linq;
using COCLocalization;
using UnityEngine;
using Xunit;
using J = System.Collections.Generic.Dictionary<string, object>;

// The shop's jobs from the base: its categories, gems bought with money (the billing stand-in answers unpaid unless the test
// accepts the payment), resources, shields and items bought with gems, red points or medals after the gem prompt's confirmation.
public class ShopTests
{
	const string Shop = "UIRoot/Pop/ShopUIRoot/", Prompt = "UIRoot/Pop/GemPromptBox/";

	static J Start(string device, Action<J> setup = null)
	{
		J p = Game.Server.PlayerOf(device);
		setup?.Invoke(p);
		Game.Start(device);
		Assert.True(Game.RunUntil(() => Game.InBase));
		Game.RunUntil(() => false, 1);
		return p;
	}

	static GameObject Card(int i)
	{
		Transform grid = GameObject.Find(Shop + "Items/Grid").transform;
		Assert.True(Game.RunUntil(() => Enumerable.Range(0, grid.childCount).Count(c => grid.GetChild(c).gameObject.activeSelf) > i)); // the cards after the sixth are made on later frames
		return Enumerable.Range(0, grid.childCount).Select(grid.GetChild).Where(c => c.gameObject.activeSelf).ElementAt(i).gameObject;
	}

	static string Text(GameObject o, string path)
	{
		return o.transform.Find(path).GetComponent<UILabel>().text;
	}

	static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	static bool Closed
	{
		get { return GameObject.Find("UIRoot/Pop/ShopUIRoot") == null; }
	}

	static void Buy(string hud, string tab, int card, string confirm)
	{
		Game.Click("UIRoot/BuildUI/" + hud);
		if (tab != null)
			Game.Click(Shop + "Menu1/" + tab);
		UICamera.Notify(Card(card), "OnClick", null);
		if (confirm != null)
			Game.Click(Prompt + confirm);
	}

	static void Close()
	{
		Game.Click(Shop + "Close");
		Assert.True(Game.RunUntil(() => Closed));
	}

	static bool Shown(string path)
	{
		GameObject o = GameObject.Find(path);
		return o != null && o.activeInHierarchy;
	}

	static string Tip
	{
		get { return EFGlobal.instance.popupTips.GetComponent<UILabel>().text; }
	}

	static MePlayerData Me
	{
		get { return XCPlayerManager.instance.Player; }
	}

	static int Bag(J p, string code)
	{
		return ((List<object>)p["items"]).Cast<J>().Where(it => (string)it["item_code"] == code).Sum(it => Convert.ToInt32(it["stack"]));
	}

	[Fact]
	public void TheShopShowsItsCategoriesWithTheirCardsAndThePlayersResources()
	{
		Start("shop-browse", p => p["event_score"] = 70);
		Game.Click("UIRoot/BuildUI/Shop");
		Assert.True(Shown(Shop + "Menu1"));
		Assert.Equal("500", Text(Shop + "Normal/Diamond"));
		Game.Click(Shop + "Menu1/Treasure");
		Assert.False(Shown(Shop + "Menu1"));
		Assert.Equal("Sack of Diamonds", Text(Card(1), "Root/Content/Name"));
		Assert.Equal("320", Text(Card(1), "Root/Content/Income"));
		Game.Click(Shop + "Menu2/Return");
		Game.Click(Shop + "Menu1/Shield");
		Assert.Equal("150", Text(Card(1), "Root/Content/Cost"));
		Game.Click(Shop + "Menu2/Return");
		Game.Click(Shop + "Menu1/Exchange");
		Assert.True(Shown(Shop + "Red/Count"));
		Assert.Equal("70", Text(Shop + "Red/Count"));
		Close();
		Game.Click("UIRoot/BuildUI/Shield");
		Assert.Equal("One day shield", Text(Card(0), "Root/Content/Name"));
	}

	[Fact]
	public void GemsBoughtWithMoneyAreCreditedOnlyWhenThePaymentIsAccepted()
	{
		J p = Start("shop-pay");
		Func<string[]> orders = () => Game.Server.Board("orders").Cast<J>().Where(o => (string)o["uid"] == (string)p["uid"]).Select(o => (string)o["status"]).ToArray();
		Buy("Gems", null, 0, null);
		Assert.True(Game.RunUntil(() => orders().Length == 1));
		Game.RunUntil(() => false, 1);
		Assert.Equal(new[] { "unpaid" }, orders());
		Assert.Equal(500, Me.GetGem());
		try
		{
			com.lanvenor.sdkproxy3.BaseProxy.PaymentAccepted = true;
			UICamera.Notify(Card(0), "OnClick", null);
			Assert.True(Game.RunUntil(() => Me.GetGem() == 560));
		}
		finally
		{
			com.lanvenor.sdkproxy3.BaseProxy.PaymentAccepted = false;
		}
		Assert.Equal(560, Convert.ToInt32(p["gem"]));
		Assert.Equal(new[] { "unpaid", "paid" }, orders());
		Assert.True(Game.RunUntil(() => Closed));
	}

	[Fact]
	public void GoldBoughtWithGemsFillsTheStoragesAfterTheGemPrompt()
	{
		J p = Start("shop-gold", p => p["gold"] = 100);
		Buy("Shop", "Market", 11, null);
		string cost = Text(Prompt + "UseDiamond/Gem");
		Game.Click(Prompt + "UseDiamond/OK");
		Assert.Equal(Me.GetGoldMax(), Me.GetGold());
		Assert.Equal(500 - int.Parse(cost), Me.GetGem());
		EFGameManager.ForceSync();
		Assert.True(Game.RunUntil(() => Convert.ToInt32(p["gem"]) == Me.GetGem() && Convert.ToInt32(p["gold"]) == Me.GetGold()));
	}

	[Fact]
	public void AShieldBoughtWithGemsProtectsTheBaseAndCoolsDown()
	{
		J p = Start("shop-shield");
		Buy("Shield", null, 0, "UseDiamond/OK");
		Assert.True(Game.RunUntil(() => Convert.ToInt32(p["gem"]) == 400 && Me.GetGem() == 400));
		Assert.InRange(Convert.ToInt64(p["shield_end_time"]) - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 86300, 86400);
		Buy("Shield", null, 0, null);
		Assert.Contains(L.IST_SHIELDCOOLDOWN.Split("{0}")[0], Tip);
	}

	[Fact]
	public void ExchangesSpendRedPointsAndMedalsOnItems()
	{
		J p = Start("shop-exchange", p => { p["event_score"] = 70; p["medal"] = new List<object> { 40, 0 }; });
		Buy("Shop", "Exchange", 0, "UseRed/OK");
		Assert.True(Game.RunUntil(() => EmpireTaskExtraData.Instance.EventScore == 20));
		Buy("Shop", "ExchangeMedal", 0, "UseMedal/OK");
		Assert.True(Game.RunUntil(() => Me.TotleMedalNum == 10));
		Assert.Equal(20, Convert.ToInt32(p["event_score"]));
		Assert.Equal(1, Bag(p, "2070001"));
		Assert.Equal(1, Bag(p, "2010001"));
	}

	[Fact]
	public void AGiftBoughtWithGemsComesFromTheServerIntoTheBag()
	{
		J p = Start("shop-gift", p => ((J)p["builds"])["7"] = new J { { "build_id", 7 }, { "build_type", 11 }, { "position", 26 * 44 + 28 }, { "level", 1 }, { "status", 1 }, { "update_end_time", 0 } });
		Buy("Shop", "Market", 0, "UseDiamond/OK");
		Assert.True(Game.RunUntil(() => Me.GetGem() == 480));
		Assert.Equal(480, Convert.ToInt32(p["gem"]));
		Assert.Equal(1, Bag(p, "4010001"));
	}

	[Fact]
	public void PurchasesNeedEnoughGemsRedPointsAndMedalsAndTheServersConsent()
	{
		J p = Start("shop-rules", p => { p["gem"] = 10; p["event_score"] = 70; });
		Game.Server.Change((string)p["uid"], p => p["event_score"] = 0);
		Buy("Shield", null, 0, null);
		Assert.True(Game.RunUntil(() => Shown(Prompt + "EnterGemShop")));
		Game.Click(Prompt + "EnterGemShop/Shop");
		Assert.Equal("Newbie Diamonds", Text(Card(0), "Root/Content/Name"));
		Close();
		Buy("Shop", "ExchangeMedal", 0, null);
		Assert.Contains(L.WM_MedalNotEnough, Tip);
		Close();
		Buy("Shop", "Exchange", 0, "UseRed/OK");
		Assert.True(Game.RunUntil(() => Tip.Contains(L.MSG_InputNotEnough)));
		Assert.Equal(70, EmpireTaskExtraData.Instance.EventScore);
		Assert.Equal(0, Bag(p, "2070001"));
	}

	[Fact]
	public void ASecondBuildersHutIsBoughtWithGems()
	{
		J p = Start("shop-hut");
		Game.Click("UIRoot/BuildUI/Workers");
		Assert.Equal("250", Text(Shop + "Items/Grid/BID_Hut/Root/Content/Cost"));
		Game.Click(Shop + "Items/Grid/BID_Hut");
		Assert.True(Game.RunUntil(() => Shown("InGameUI/BuildOrNot(Clone)/Confirm")));
		Game.Click("InGameUI/BuildOrNot(Clone)/Confirm");
		Assert.True(Game.RunUntil(() => Shown(Prompt + "UseDiamond")));
		Assert.Equal("250", Text(Prompt + "UseDiamond/Gem"));
		Game.Click(Prompt + "UseDiamond/OK");
		Assert.Equal(2, EFCamera.instance.buildSceneManager.GetBuildingCount(EFObjectID.BID_Hut));
		Assert.Equal(250, Me.GetGem());
		EFGameManager.ForceSync();
		Assert.True(Game.RunUntil(() => Convert.ToInt32(p["gem"]) == 250 && ((J)p["builds"]).Values.Cast<J>().Count(b => Convert.ToInt32(b["build_type"]) == (int)EFObjectID.BID_Hut) == 2));
	}
}
