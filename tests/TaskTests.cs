using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TaskTests
{
	const string Brief = "UIRoot/Pop/TaskBriefBoxUI/Dialog/";

	// a new player with a hero (item rewards need one; the guided task's test takes it away) and a finished gold mine of the given level; the game starts with it and enters the base
	static Dictionary<string, object> Enter(string device, int mine, System.Action<Dictionary<string, object>> setup = null)
	{
		Dictionary<string, object> p = Game.Server.PlayerOf(device);
		if (mine > 0)
			((Dictionary<string, object>)p["builds"])["7"] = new Dictionary<string, object> { { "build_id", 7 }, { "build_type", 2 }, { "position", 26 * 44 + 28 }, { "level", mine }, { "status", 1 }, { "update_end_time", 0 } };
		((List<object>)p["hero_list"]).Add(new Dictionary<string, object> { { "hero_id", (int)EFObjectID.HID_Centurion }, { "level", 1 }, { "slot_index", 0 }, { "slot_attack_index", 0 }, { "star", 0 },
			{ "hp", 0 }, { "exp", 0 }, { "recover_start_time", 0 }, { "position", -1 } });
		setup?.Invoke(p);
		Game.Start(device);
		Assert.True(Game.RunUntil(() => Game.InBase));
		return p;
	}

	static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	// the counts of the rewards that a task card shows
	static string Rewards(Transform card)
	{
		return string.Join(" ", card.Find("Rewards").GetComponentsInChildren<UIUniItem>().Select(i => i.transform.Find("Count").GetComponent<UILabel>().text));
	}

	[Fact]
	public void TheGuidedTaskIsClaimedFromItsBubbleAndTheNextTaskFollows()
	{
		Dictionary<string, object> p = Enter("task-guide", 1, q => { q["gold"] = q["oil"] = 200; ((List<object>)q["hero_list"]).Clear(); });
		Assert.True(Game.RunUntil(() => Text("UIRoot/BuildUI/TaskPopup/Text") == COCLocalization.L.TK_COMPLETED));
		Game.Click("UIRoot/BuildUI/TaskPopup");
		Assert.True(Game.RunUntil(() => GameObject.Find(Brief + "Claim") != null));
		Game.Click(Brief + "Claim");
		Assert.True(Game.RunUntil(() => XCPlayerManager.instance.Player.GetGold() == 700));
		Assert.Equal("1", p["finish"]);
		Assert.Equal(5 + 500, System.Convert.ToInt32(p["gem"]));
		Assert.True(Game.RunUntil(() => GameObject.Find(Brief + "Go") != null));
		Assert.Null(GameObject.Find("UIRoot/Pop/EmpireAndRankUIRoot"));
		Assert.Equal(string.Format(COCLocalization.L.TK_DescUpgrade1, CocUIUtility.ConvertToObjectName(EFObjectID.BID_TownCenter), 2), Text(Brief + "Desc"));
	}

	[Fact]
	public void AReachedAchievementStepIsClaimedFromItsCardAndTheServerKeepsIt()
	{
		Dictionary<string, object> p = Enter("task-achieve", 0, q => q["achievements"] = new Dictionary<string, object> { { "1", new Dictionary<string, object> { { "id", 1 }, { "compelete_lv", 0 }, { "value", 7 } } } });
		int exp = XCPlayerManager.instance.Player.GetExp(), gem = XCPlayerManager.instance.Player.GetGem();
		Game.Click("UIRoot/BuildUI/Stretch");
		Game.Click("UIRoot/BuildUI/Extend/Achievement");
		const string Card = "UIRoot/Pop/EmpireAndRankUIRoot/BattleLogClip/Grid/A0/";
		Assert.True(Game.RunUntil(() => GameObject.Find(Card + "Claim") != null));
		Assert.Equal("x1", Text(Card + "Reward/Gem"));
		Game.Click(Card + "Claim");
		Assert.True(Game.RunUntil(() => GameObject.Find(Card + "Progress/Label") != null));
		Assert.Equal("7/50", Text(Card + "Progress/Label"));
		Assert.Equal(exp + 10, XCPlayerManager.instance.Player.GetExp());
		Assert.True(Game.RunUntil(() => System.Convert.ToInt32(((Dictionary<string, object>)((Dictionary<string, object>)p["achievements"])["1"])["compelete_lv"]) == 1));
		Assert.Equal(gem + 1, System.Convert.ToInt32(p["gem"]));
		Assert.True(Game.RunUntil(() => XCPlayerManager.instance.Player.GetGem() == gem + 1));
	}

	[Fact]
	public void GoldCollectedUpToAnAchievementStepPopsTheAchievementUpWithItsStar()
	{
		Enter("task-popup", 1, q =>
		{
			q["gold"] = 100;
			q["achievements"] = new Dictionary<string, object> { { "7", new Dictionary<string, object> { { "id", 7 }, { "compelete_lv", 0 }, { "value", 19999 } } } };
		});
		Assert.True(Game.RunUntil(() => GameObject.Find("InGameUI/CollectResource(Clone)") != null));
		Game.Click("InGameUI/CollectResource(Clone)");
		PopupAchievementUI popup = EFGlobal.instance.popupAchievement;
		Assert.True(Game.RunUntil(() => popup.gameObject.activeSelf && !popup.m_Stars[0].gameObject.activeSelf));
		Assert.Equal(AchievementPreData.GetData(7).Name, popup.m_Title.text);
		Assert.True(Game.RunUntil(() => popup.m_Stars[0].gameObject.activeSelf && popup.m_Stars[0].alpha == 1f));
		Assert.False(popup.m_Stars[1].gameObject.activeSelf);
		Assert.True(Game.RunUntil(() => !popup.gameObject.activeSelf));
	}

	[Fact]
	public void TheTaskListPutsClaimableTasksFirstAndClaimsFromItsCard()
	{
		Dictionary<string, object> p = Enter("task-list", 0, q => { q["finish"] = "1"; q["oil"] = 200; q["missions"] = new Dictionary<string, object> { { "3", 5 } }; });
		Game.Click("UIRoot/BuildUI/Stretch");
		Game.Click("UIRoot/BuildUI/Extend/Achievement");
		Game.Click("UIRoot/Pop/EmpireAndRankUIRoot/Tabs/Achievement/DailyTask3");
		Transform grid = GameObject.Find("UIRoot/Pop/EmpireAndRankUIRoot/BattleLogClip/Grid").transform;
		Assert.True(Game.RunUntil(() => string.Join(" ", Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).name)) == "T003 T002"));
		Assert.Equal("x300 x2 x1", Rewards(grid.Find("T003")));
		Assert.Equal("x1000 x1000 x10", Rewards(grid.Find("T002")));
		Game.Click("UIRoot/Pop/EmpireAndRankUIRoot/BattleLogClip/Grid/T003/Claim");
		Assert.True(Game.RunUntil(() => XCItemDataManager.Instance.GetItemCount("1010001") == 1));
		Assert.Equal("101", p["finish"]);
		Assert.Equal(502, System.Convert.ToInt32(p["gem"]));
	}

	[Fact]
	public void APlayerWithoutAnEmpireSeesTheEmpireTasksLocked()
	{
		Enter("task-noempire", 0);
		Game.Click("UIRoot/BuildUI/Stretch");
		Game.Click("UIRoot/BuildUI/Extend/Achievement");
		Game.Click("UIRoot/Pop/EmpireAndRankUIRoot/Tabs/Achievement/EmpireTask3");
		Transform grid = GameObject.Find("UIRoot/Pop/EmpireAndRankUIRoot/Task/Grid").transform;
		Assert.True(Game.RunUntil(() => grid.childCount == 4 && !ProcessingMask.IsActive));
		Assert.Equal(COCLocalization.L.IET_ET_E_NOEMPIRE, Text("UIRoot/Pop/EmpireAndRankUIRoot/Task/Grid/TaskLock/Warning"));
	}

	[Fact]
	public void TrainingATroopMovesTheTrainingTaskOnAndTheServerKeepsItsProgress()
	{
		Dictionary<string, object> p = Enter("task-train", 0, q =>
		{
			q["finish"] = "1";
			q["missions"] = new Dictionary<string, object> { { "3", 4 } };
			foreach (int[] b in new[] { new[] { 6, 14 * 44 + 14 }, new[] { 7, 14 * 44 + 20 } })
				((Dictionary<string, object>)q["builds"])[(b[0] + 100).ToString()] = new Dictionary<string, object> { { "build_id", b[0] + 100 }, { "build_type", b[0] }, { "position", b[1] },
					{ "level", 1 }, { "status", 1 }, { "update_end_time", 0 } };
		});
		Game.RunUntil(() => false, 0.2f);
		GameObject barracks = EFCamera.instance.buildSceneManager.GetBuilding(EFObjectID.BID_Barracks)[0].transform.Find("BuildingRoot").gameObject;
		UICamera.Notify(barracks, "OnPress", true);
		UICamera.Notify(barracks, "OnPress", false);
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/CommomUI/Operates/Grid/BOTrain") != null));
		Game.Click("UIRoot/CommomUI/Operates/Grid/BOTrain");
		Game.Click("UIRoot/Pop/ArmyUIRoot/Parts/TrainPart/Cards/AID_Footman");
		Game.Click("UIRoot/Pop/ArmyUIRoot/Close");
		Assert.True(Game.RunUntil(() => Text("UIRoot/BuildUI/TaskPopup/Text") == COCLocalization.L.TK_COMPLETED));
		Assert.True(Game.RunUntil(() => System.Convert.ToInt32(((Dictionary<string, object>)p["missions"])["3"]) == 5));
	}

	[Fact]
	public void TheBubbleOpensTheFirstRequiredTaskBeforeAClaimableOptionalOne()
	{
		Enter("task-order", 0, q => { q["finish"] = "1"; q["missions"] = new Dictionary<string, object> { { "3", 5 } }; });
		string upgrade = string.Format(COCLocalization.L.TK_DescUpgrade1, CocUIUtility.ConvertToObjectName(EFObjectID.BID_TownCenter), 2);
		Assert.True(Game.RunUntil(() => Text("UIRoot/BuildUI/TaskPopup/Text") == upgrade));
		Game.Click("UIRoot/BuildUI/TaskPopup");
		Assert.True(Game.RunUntil(() => GameObject.Find(Brief + "Go") != null));
		Assert.Equal(upgrade, Text(Brief + "Desc"));
	}

	[Fact]
	public void AGoldRewardOverTheVaultAsksFirstAndCancellingKeepsTheTask()
	{
		Dictionary<string, object> p = Enter("task-full", 1);
		Assert.True(Game.RunUntil(() => Text("UIRoot/BuildUI/TaskPopup/Text") == COCLocalization.L.TK_COMPLETED));
		Game.Click("UIRoot/BuildUI/TaskPopup");
		Assert.True(Game.RunUntil(() => GameObject.Find(Brief + "Claim") != null));
		Game.Click(Brief + "Claim");
		Assert.Equal(string.Format(COCLocalization.L.MSG_GoldFullTips, 500), Text("_Global/UI/Dialog/Message"));
		Game.Click("_Global/UI/Dialog/Cancel");
		Assert.True(Game.RunUntil(() => GameObject.Find(Brief + "Claim") != null));
		Assert.False(p.ContainsKey("finish"));
	}

	[Fact]
	public void ATaskTheServerHasRewardedBeforeIsRefusedAndTheGameAsksToReset()
	{
		Dictionary<string, object> p = Enter("task-twice", 1, q => q["gold"] = q["oil"] = 200);
		Assert.True(Game.RunUntil(() => Text("UIRoot/BuildUI/TaskPopup/Text") == COCLocalization.L.TK_COMPLETED));
		Game.Server.Change(XCPlayerManager.instance.Player.GUID, q => q["finish"] = "1");
		Game.Click("UIRoot/BuildUI/TaskPopup");
		Assert.True(Game.RunUntil(() => GameObject.Find(Brief + "Claim") != null));
		Game.Click(Brief + "Claim");
		Assert.True(Game.RunUntil(() => EFGlobal.isInResetMode));
		Assert.EndsWith(COCLocalization.L.WM_SSOERROR, EFGlobal.instance.dialogUI.m_Message.text);
		Assert.Equal(200, System.Convert.ToInt32(p["gold"]));
		Game.Click("/_Global/UI/Dialog/OK");
		Assert.True(Game.RunUntil(() => Game.InScene("Login") && Game.LoggedIn));
	}

	const string Activity = "UIRoot/Pop/DailyTaskUI/Task/Grid/DailyTaskCard/";

	// the server runs activity 5001 for an hour (a gem chest at 10 points, two gold chests at 50; rank 1-10 wins 30 gems and 20 event points), the player has the given score in it and plays in its panel
	static void OpenActivities(string device, int score, System.Action<Dictionary<string, object>> play, string sales = null)
	{
		long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Game.Server.Configure("activities", "[{\"id\":5001,\"end_time\":" + (now + 3600) + ",\"chests\":[{\"score\":10,\"num\":1,\"gem\":5},{\"score\":50,\"num\":2,\"gold\":100}],"
			+ "\"rewards\":[{\"start\":1,\"end\":10,\"gem\":30,\"event_score\":20}]}]");
		Game.Server.Configure("sales", sales?.Replace("NOW", now.ToString()).Replace("END", (now + 3600).ToString()));
		try
		{
			Dictionary<string, object> p = Enter(device, 0, q => q["activities"] = new Dictionary<string, object> { { "5001", new Dictionary<string, object> { { "score", score } } } });
			Game.Click("UIRoot/BuildUI/Stretch");
			Game.Click("UIRoot/BuildUI/Extend/DailyTask");
			Assert.True(Game.RunUntil(() => GameObject.Find(Activity + "GetRank") != null));
			play(p);
		}
		finally
		{
			Game.Server.Configure("activities", null);
			Game.Server.Configure("sales", null);
		}
	}

	static Dictionary<string, object> Progress(Dictionary<string, object> p)
	{
		return (Dictionary<string, object>)((Dictionary<string, object>)p["activities"])["5001"];
	}

	[Fact]
	public void TheActivitiesShowTheServersScoreAndAReachedChestIsOpened()
	{
		OpenActivities("task-activity", 20, p =>
		{
			Assert.Equal("20", Text(Activity + "Score"));
			Assert.Equal("1", Text(Activity + "Rank"));
			Assert.Equal("50", Text(Activity + "Chests/2/Score"));
			Assert.Equal("X1", Text(Activity + "GetTask/Num"));
			Game.Click(Activity + "GetTask");
			Assert.True(Game.RunUntil(() => XCPlayerManager.instance.Player.GetGem() == 505));
			Assert.Equal("X0", Text(Activity + "GetTask/Num"));
			Assert.Equal(1, System.Convert.ToInt32(Progress(p)["get_score"]));
			Assert.Equal(505, System.Convert.ToInt32(p["gem"]));
		});
	}

	[Fact]
	public void TheRankRewardIsClaimedOnceAndMailed()
	{
		OpenActivities("task-rank", 20, p =>
		{
			Assert.Equal("30", Text(Activity + "RankReward/Gem"));
			Game.Click(Activity + "GetRank");
			Assert.True(Game.RunUntil(() => Text(Activity + "GetRank/Label") == COCLocalization.L.TK_AleadyGetReward));
			Assert.False(GameObject.Find(Activity + "GetRank").GetComponent<BoxCollider>().enabled);
			Assert.Equal(1, System.Convert.ToInt32(Progress(p)["rank_taken"]));
			Dictionary<string, object> mail = (Dictionary<string, object>)((List<object>)p["mails"]).Single();
			Assert.Equal(new[] { 30, 20 }, ((List<object>)mail["attach"]).Select(a => System.Convert.ToInt32(((Dictionary<string, object>)a)["num"])));
		});
	}

	[Fact]
	public void TheGoButtonOfACurrentSaleLeadsToTheArmy()
	{
		OpenActivities("task-sale", 0, p =>
		{
			const string Sale = "UIRoot/Pop/DailyTaskUI/Task/Grid/DailyEventCard/Context/DailyEventSubCard(Clone)/";
			Assert.Equal(COCLocalization.L.DAILY_ArmyUpDiscountTitle, Text(Sale + "Title"));
			Game.Click(Sale + "Go");
			Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/Pop/ArmyUIRoot") != null && GameObject.Find("UIRoot/Pop/DailyTaskUI") == null));
		}, "[{\"type\":4,\"tar\":" + (int)EFObjectID.BID_Barracks + ",\"vt\":1,\"val\":50,\"start\":NOW,\"end\":END}]");
	}

	[Fact]
	public void AChestOrRankRewardNotYetReachedIsRefused()
	{
		OpenActivities("task-early", 5, p =>
		{
			Assert.Equal(COCLocalization.L.TK_NotEnoughRank, Text(Activity + "GetRank/Label"));
			Assert.False(GameObject.Find(Activity + "GetTask").GetComponent<BoxCollider>().enabled);
			Game.Click(Activity + "GetTask");
			Assert.True(Game.RunUntil(() => EFGlobal.instance.popupTips.GetComponent<UILabel>().text.Contains(COCLocalization.L.DAILY_GetRewardFail)));
			Game.Click(Activity + "GetRank");
			Assert.True(Game.RunUntil(() => EFGlobal.instance.popupTips.GetComponent<UILabel>().text.Contains(COCLocalization.L.DAILY_GetRankRewardFailureTips)));
			Assert.Equal(0, System.Convert.ToInt32(Progress(p)["get_score"]));
			Assert.False(Progress(p).ContainsKey("rank_taken"));
			Assert.Equal(500, System.Convert.ToInt32(p["gem"]));
		});
	}

	// a new player closes the attack log that greets them in the base; the day's login reward card follows
	static Dictionary<string, object> DailyCard(string device)
	{
		Dictionary<string, object> p = Enter(device, 0);
		Assert.True(Game.RunUntil(() => BrareVioManager.instance.FastLogUI.activeSelf));
		Game.Click("UIRoot/FastLogUI/Close");
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/Pop/DailyGiftUI/Day1/Accept") != null));
		return p;
	}

	[Fact]
	public void ANewPlayerAcceptsTheFirstDaysLoginReward()
	{
		Dictionary<string, object> p = DailyCard("task-daily");
		int gold = XCPlayerManager.instance.Player.GetGold();
		Assert.Null(GameObject.Find("UIRoot/Pop/DailyGiftUI/Day2/Accept"));
		Assert.Equal(string.Format(COCLocalization.L.DAILY_Days, 1), Text("UIRoot/Pop/DailyGiftUI/Day1/Days"));
		Game.Click("UIRoot/Pop/DailyGiftUI/Day1/Accept");
		Assert.True(Game.RunUntil(() => XCPlayerManager.instance.Player.GetGold() == gold + 1000));
		Assert.Null(GameObject.Find("UIRoot/Pop/DailyGiftUI"));
		Assert.Equal(1, System.Convert.ToInt32(((Dictionary<string, object>)p["daily"])["day"]));
		Assert.Equal(gold + 1000, System.Convert.ToInt32(p["gold"]));
	}

	[Fact]
	public void TheLoginRewardIsRefusedWhenTodaysWasTakenAlready()
	{
		Dictionary<string, object> p = DailyCard("task-daily-twice");
		int gold = System.Convert.ToInt32(p["gold"]);
		Game.Server.Change(XCPlayerManager.instance.Player.GUID, q => q["daily"] = new Dictionary<string, object> { { "day", 1 }, { "time", System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() } });
		Game.Click("UIRoot/Pop/DailyGiftUI/Day1/Accept");
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/Pop/DailyGiftUI") == null));
		Assert.Contains(COCLocalization.L.DAILY_GetRewardFail, EFGlobal.instance.popupTips.GetComponent<UILabel>().text);
		Assert.Equal(gold, System.Convert.ToInt32(p["gold"]));
	}
}
