using System.Linq;
using UnityEngine;
using Xunit;
using J = System.Collections.Generic.Dictionary<string, object>;

public class ReplayTests
{
	const string Log = "UIRoot/Pop/EmpireAndRankUIRoot/", Card = Log + "BattleLogClip/Grid/BattleLogCard/", Share = Log + "ShareLog/", UI = "UIRoot/BattleUI/";

	static XCBattleSceneManager Battle
	{
		get { return EFCamera.instance.activeSceneManager as XCBattleSceneManager; }
	}

	static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	static bool Home
	{
		get { return Game.InBase && BrareVioManager.instance.currentMode == GameMode.MODE_Build && !EFGameManager.instance.isLock; }
	}

	static J Play(string device, System.Action<J> change = null)
	{
		J p = Game.Server.PlayerOf(device);
		change?.Invoke(p);
		Game.Start(device);
		Assert.True(Game.RunUntil(() => Home));
		return p;
	}

	// 20 footmen in the camps
	static J Army(J p)
	{
		((J)p["tr"])["c"] = new System.Collections.Generic.List<object> { 2L, 20L };
		return p;
	}

	// the footmen land one by one: the battle goes on until it has stars; its stars, damage and gold looted
	static int[] Fight(int stars)
	{
		Assert.True(Game.RunUntil(() => Battle != null && GameObject.Find(UI + "Troops/Grid") != null && Battle.townCenter != null && !EFGameManager.instance.isLock));
		GameObject ground = GameObject.Find("Map/Ground");
		UICamera.Notify(GameObject.Find(UI + "Troops/Grid").transform.GetChild(0).gameObject, "OnClick", null);
		for (int i = 0; i < 20 && (i == 0 || stars > 0); i++)
		{
			UICamera.Notify(ground, "OnPress", true);
			UICamera.Notify(ground, "OnPress", false);
			Game.RunUntil(() => false, 0.1f);
		}
		Assert.True(Game.RunUntil(() => Battle.star >= stars, 60));
		int[] outcome = { Battle.star, Battle.overallDamageRatio, Battle.goldPlundered };
		Game.Click(UI + "NormalAndSingle/End");
		Game.Click("/_Global/UI/Dialog/OK");
		Assert.True(Game.RunUntil(() =>
		{
			if (GameObject.Find("UIRoot/Pop/ResultUIRoot/Result") != null && CloudFadeUI.instance.animEndDelegate == null)
				Game.Click("UIRoot/Pop/ResultUIRoot/ReturnHome");
			return Home;
		}));
		return outcome;
	}

	// the player finds the player device-d (of the same points) and takes two stars (or the stars given)
	static int[] Attack(string device, int points, int stars = 2)
	{
		Game.Server.PlayerOf(device + "-d")["achieve_point"] = (long)points;
		Play(device, p => { Army(p)["achieve_point"] = (long)points; p["gold"] = 100L; });
		Game.Click("UIRoot/BuildUI/Battle");
		Game.Click("UIRoot/Pop/BattleChooseUI/Multi/Grid/Find");
		return Fight(stars);
	}

	static void OpenLog(string tab)
	{
		Game.Click("UIRoot/BuildUI/Empire");
		Game.Click(Log + "Tabs/Mail/" + tab);
		Assert.True(Game.RunUntil(() => GameObject.Find(Card + "Destroy") != null));
	}

	// the replay runs to its end: its stars and damage
	static int[] Replay()
	{
		Game.Click(Card + "Replay");
		Assert.True(Game.RunUntil(() => BrareVioManager.instance.currentMode == GameMode.MODE_Replay && BrareVioManager.instance.ReplayUI.m_ReplayEndElements.activeSelf, 120));
		ReplayUI ui = BrareVioManager.instance.ReplayUI;
		return new[] { ui.m_OverallDamageStars.Count(s => s.grayScale == 0f), int.Parse(ui.m_OverallDamagePercent.text.TrimEnd('%')) };
	}

	[Fact]
	public void AnAttackIsRecordedInTheAttackersLogWithItsStarsDamageLootAndTroops()
	{
		int[] battle = Attack("replay-rec", 1200);
		OpenLog("1-BattleLogA");
		Assert.Equal(Game.Server.PlayerOf("replay-rec-d")["nickname"], Text(Card + "Name"));
		Assert.Equal(battle[1] + "%", Text(Card + "Destroy"));
		Assert.Equal(battle[0], GameObject.Find(Card + "Stars").GetComponentsInChildren<UISprite>().Length);
		Assert.Equal(battle[2].ToString(), Text(Card + "Gold"));
		Assert.Equal("X20", GameObject.Find(Card + "Troops").GetComponentInChildren<SoldierCard_Camp>().m_Count.text);
		Assert.Null(GameObject.Find(Card + "Revenge"));
	}

	[Fact]
	public void TheDefenderReadsTheAttackInItsLogsAndItsReplayEndsAsTheBattleDid()
	{
		int[] battle = Attack("replay-def", 1500);
		J me = Play("replay-def-d");
		Assert.True(Game.RunUntil(() => BrareVioManager.instance.FastLogUI.activeSelf));
		Assert.Equal(Game.Server.PlayerOf("replay-def")["nickname"], Text("UIRoot/FastLogUI/List/Info/Name"));
		Assert.Equal(me["achieve_point"].ToString(), (1500 + int.Parse(Text("UIRoot/FastLogUI/Total"))).ToString());
		Game.Click("UIRoot/FastLogUI/Close");
		OpenLog("0-BattleLogD");
		Assert.Equal(battle[1] + "%", Text(Card + "Destroy"));
		Assert.True(GameObject.Find(Card + "Revenge").activeSelf);
		Assert.Equal(battle.Take(2), Replay());
		Game.Click("UIRoot/ReplayUI/End/Home");
		Assert.True(Game.RunUntil(() => Home));
	}

	[Fact]
	public void DefencesAfterTheFirstReadJoinTheDefendersLog()
	{
		Attack("replay-more", 2700, 0);
		Play("replay-more-d");
		OpenLog("0-BattleLogD");
		Attack("replay-more", 2700, 0);
		Attack("replay-more", 2700, 0);
		Play("replay-more-d");
		OpenLog("0-BattleLogD");
		Transform grid = GameObject.Find(Log + "BattleLogClip/Grid").transform;
		Assert.True(Game.RunUntil(() => grid.childCount == 3));
	}

	[Fact]
	public void TheDefenderTakesRevengeFromItsLogOnce()
	{
		Attack("replay-rev", 1800);
		Play("replay-rev-d", p => Army(p));
		OpenLog("0-BattleLogD");
		Game.Click(Card + "Revenge");
		Game.Click("/_Global/UI/Dialog/OK");
		Fight(0);
		Assert.Equal(Game.Server.PlayerOf("replay-rev")["uid"], XCPlayerManager.instance.Opponent.GUID);
		OpenLog("0-BattleLogD");
		Assert.Equal(COCLocalization.L.IET_Revenged, Text(Card + "CannotRevenge"));
		Assert.Null(GameObject.Find(Card + "Revenge"));
	}

	[Fact]
	public void AnAttackIsSharedWithTheEmpireAndHalfAnHourLaterWithAHornToTheWorld()
	{
		J me = Game.Server.PlayerOf("replay-share");
		((System.Collections.Generic.List<object>)me["items"]).Add(new J { { "item_guid", "replay-horn" }, { "item_code", "2040003" }, { "stack", 1 } });
		int[] battle = Attack("replay-share", 2100);
		XCGuildManager.instance.CreateGuild("replay-share", "", 1, 0);
		Assert.True(Game.RunUntil(() => XCPlayerManager.Me.GuildInfo.HasGuild && XCSocketMessageCenter.instance.mStatus == XCSocketMessageCenter.SK_STATUS.normal));
		XCSaveDataManager.instance.SaveTimeStamp(XCSaveDataManager.SAVETIMESTAMP.SendBattleLog, 0);
		OpenLog("1-BattleLogA");
		Game.Click(Card + "Share");
		GameObject.Find(Share + "Message").GetComponent<UIInput>().text = "easy";
		Game.Click(Share + "Empire");
		Assert.Null(GameObject.Find(Log + "ShareLog"));
		Game.Click("UIRoot/ChatUI/Show");
		Game.Click("UIRoot/ChatUI/Window/Tabs/Union");
		Transform list = GameObject.Find("UIRoot/ChatUI/Window/Lists/Union").transform;
		Assert.True(Game.RunUntil(() => list.GetComponentInChildren<MsgBattleLog>() != null));
		MsgBattleLog card = list.GetComponentInChildren<MsgBattleLog>();
		Assert.Equal(new[] { "easy", (string)Game.Server.PlayerOf("replay-share-d")["nickname"], battle[1] + "%" }, new[] { card.m_Message.text, card.lbNameTarget.text, card.lblResult.text });

		XCSaveDataManager.instance.SaveTimeStamp(XCSaveDataManager.SAVETIMESTAMP.SendBattleLog, (int)(EFGlobal.ServerTimeStamp - 1509465600L) - 1801);
		Game.Click(Card + "Share");
		Assert.Equal("x1", Text(Share + "World/Num"));
		Game.Click(Share + "World");
		Game.Click("/_Global/UI/Dialog/OK");
		Game.Click("UIRoot/ChatUI/Window/Tabs/Global");
		list = GameObject.Find("UIRoot/ChatUI/Window/Lists/Global").transform;
		Assert.True(Game.RunUntil(() => list.GetComponentsInChildren<MsgBattleLogG>().Any(c => c.m_PlayerName.text == (string)me["nickname"])));
		Assert.DoesNotContain(me["items"] as System.Collections.Generic.List<object>, it => (string)((J)it)["item_guid"] == "replay-horn");
	}

	[Fact]
	public void ALogIsSharedOnceInHalfAnHourAndToTheWorldOnlyWithAChatItem()
	{
		Attack("replay-wait", 2400);
		Assert.True(Game.RunUntil(() => XCSocketMessageCenter.instance.mStatus == XCSocketMessageCenter.SK_STATUS.normal));
		XCSaveDataManager.instance.SaveTimeStamp(XCSaveDataManager.SAVETIMESTAMP.SendBattleLog, 0);
		OpenLog("1-BattleLogA");
		Game.Click(Card + "Share");
		Assert.Equal("x0", Text(Share + "World/Num"));
		Assert.False(GameObject.Find(Share + "World").GetComponent<BoxCollider>().enabled);
		Game.Click(Share + "World");
		Assert.Contains(COCLocalization.L.SHARE_NoItemTips, EFGlobal.instance.popupTips.GetComponent<UILabel>().text);
		Game.Click(Share + "Empire");
		Game.Click(Card + "Share");
		Assert.NotEqual("", Text(Share + "LeftTime"));
		Assert.False(GameObject.Find(Share + "Empire").GetComponent<BoxCollider>().enabled);
	}
}
