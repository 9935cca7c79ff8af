using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using Xunit;

public class ArmyTests
{
	const string Parts = "UIRoot/Pop/ArmyUIRoot/Parts/", Operates = "UIRoot/CommomUI/Operates/Grid/";

	static MePlayerData Me
	{
		get { return XCPlayerManager.instance.Player; }
	}

	/// <summary>A new player whose base also has a barracks, an army camp, a laboratory and a temple (and what change gives it on the server), in the base.</summary>
	static void Enter(string device, Action<Dictionary<string, object>> change = null)
	{
		Game.Start(device);
		Assert.True(Game.RunUntil(() => Game.InBase));
		Game.Server.Change(Me.GUID, p =>
		{
			var builds = (Dictionary<string, object>)p["builds"];
			foreach (int[] b in new[] { new[] { 6, 14 * 44 + 14 }, new[] { 7, 26 * 44 + 26 }, new[] { 10, 14 * 44 + 26 }, new[] { 25, 14 * 44 + 20 } })
				builds[(b[0] + 100).ToString()] = new Dictionary<string, object> { { "build_id", b[0] + 100 }, { "build_type", b[0] }, { "position", b[1] }, { "level", 1 },
					{ "status", 1 }, { "update_end_time", 0 }, { "is_research", false }, { "research_id", 0 }, { "research_end_time", 0 } };
			if (change != null)
				change(p);
		});
		Game.Start(device);
		Assert.True(Game.RunUntil(() => Game.InBase));
	}

	static T OnServer<T>(Func<Dictionary<string, object>, T> read)
	{
		T v = default(T);
		Game.Server.Change(Me.GUID, p => v = read(p));
		return v;
	}

	/// <summary>A list of the server's training state: "a" queue, "b" spell queue, "c" trained (server id, count pairs).</summary>
	static string Tr(string list)
	{
		return OnServer(p => JsonSerializer.Serialize(((Dictionary<string, object>)p["tr"])[list]));
	}

	static void Select(EFObjectID building, string operate)
	{
		int frames = 0;
		Game.RunUntil(() => ++frames > 2);
		GameObject root = EFCamera.instance.buildSceneManager.GetBuilding(building)[0].transform.Find("BuildingRoot").gameObject;
		UICamera.Notify(root, "OnPress", true);
		UICamera.Notify(root, "OnPress", false);
		Assert.True(Game.RunUntil(() => GameObject.Find(Operates + operate) != null));
		Game.Click(Operates + operate);
	}

	static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void AFootmanTrainedAtTheBarracksGoesToTheCampAndTheServersStorage()
	{
		Enter("army-train");
		Select(EFObjectID.BID_Barracks, "BOTrain");
		Game.Click(Parts + "TrainPart/Cards/AID_Footman");
		Assert.Equal(975, Me.GetFood());
		Assert.True(Game.RunUntil(() => GameObject.Find(Parts + "TrainPart/Queue/B00") != null));
		Assert.Equal("X1", Text(Parts + "TrainPart/Queue/B00/Count"));
		Game.Click("UIRoot/Pop/ArmyUIRoot/Close");
		Assert.True(Game.RunUntil(() => Tr("a") == "[2,1]"));

		MilitaryCamp camp = EFCamera.instance.buildSceneManager.militaryCampList[0];
		Assert.True(Game.RunUntil(() => camp.curHoused == 1));
		Assert.Contains(EFCamera.instance.buildSceneManager.GetArmyList(), a => a is Footman);
		Assert.True(Game.RunUntil(() => Tr("c") == "[2,1]" && Tr("a") == "[]"));
	}

	[Fact]
	public void CancellingAQueuedFootmanGivesItsFoodBack()
	{
		Enter("army-cancel");
		Select(EFObjectID.BID_Barracks, "BOTrain");
		Game.Click(Parts + "TrainPart/Cards/AID_Footman");
		Assert.True(Game.RunUntil(() => GameObject.Find(Parts + "TrainPart/Queue/B00") != null));
		Game.Click(Parts + "TrainPart/Queue/B00");
		Assert.Equal(1000, Me.GetFood());
		Assert.True(Game.RunUntil(() => GameObject.Find(Parts + "TrainPart/Queue/B00") == null));
		Game.Click("UIRoot/Pop/ArmyUIRoot/Close");
		Assert.True(Game.RunUntil(() => OnServer(p => Convert.ToInt32(p["oil"])) == 1000 && Tr("a") == "[]"));
	}

	[Fact]
	public void FinishingTheTrainingNowWithGemsFillsTheCamp()
	{
		Enter("army-finish");
		Select(EFObjectID.BID_Barracks, "BOTrain");
		Game.Click(Parts + "TrainPart/Cards/AID_Footman");
		Game.Click(Parts + "TrainPart/Cards/AID_Footman");
		Assert.True(Game.RunUntil(() => GameObject.Find(Parts + "TrainPart/FinishNow/Button") != null));
		Assert.Equal("1", Text(Parts + "TrainPart/FinishNow/Button/Gem"));
		Game.Click(Parts + "TrainPart/FinishNow/Button");
		Game.Click("UIRoot/Pop/GemPromptBox/UseDiamond/OK");
		Assert.Equal(2, EFCamera.instance.buildSceneManager.militaryCampList[0].curHoused);
		Assert.Equal(499, Me.GetGem());
		Game.Click("UIRoot/Pop/ArmyUIRoot/Close");
		Assert.True(Game.RunUntil(() => Tr("c") == "[2,2]" && Tr("a") == "[]" && OnServer(p => Convert.ToInt32(p["gem"])) == 499));
	}

	static void BoostBarracks(string device)
	{
		Enter(device);
		Select(EFObjectID.BID_Barracks, "BOTrain");
		Game.Click(Parts + "TrainPart/SpeedUp");
		Game.Click("/_Global/UI/Dialog/OK");
		Assert.True(Game.RunUntil(() => GameObject.Find(Parts + "TrainPart/SpeedInfo") != null));
	}

	[Fact]
	public void SpeedingUpTheBarracksBoostsItsTrainingForGems()
	{
		BoostBarracks("army-speedup");
		Assert.Equal(488, Me.GetGem());
		Assert.True(OnServer(p => Convert.ToInt64(((Dictionary<string, object>)p["tr"])["as"])) > DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 7000);
	}

	[Fact]
	public void FootmenABoostedBarracksTrainedWhileThePlayerWasAwayAreInTheCamp()
	{
		BoostBarracks("army-away");
		for (int i = 0; i < 5; i++)
			Game.Click(Parts + "TrainPart/Cards/AID_Footman");
		Game.Click("UIRoot/Pop/ArmyUIRoot/Close");
		Assert.True(Game.RunUntil(() => Tr("a") == "[2,5]"));
		Game.Server.Change(Me.GUID, p => ((Dictionary<string, object>)p["tr"])["at"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 30);
		Game.Start("army-away");
		Assert.True(Game.RunUntil(() => Game.InBase));
		Assert.Equal(5, EFCamera.instance.buildSceneManager.militaryCampList[0].curHoused);
	}

	[Fact]
	public void ASpellBrewedAtTheTempleIsQueuedOnTheServer()
	{
		Enter("army-spell", p =>
		{
			((Dictionary<string, object>)((Dictionary<string, object>)p["builds"])["1"])["level"] = 3;
			p["oil"] = 5000;
		});
		Select(EFObjectID.BID_Temple, "BOTrainM");
		Game.Click(Parts + "TrainMPart/Cards/TMID_Meteor");
		Assert.Equal(3500, Me.GetFood());
		Assert.True(Game.RunUntil(() => GameObject.Find(Parts + "TrainMPart/Queue/B00") != null));
		Game.Click("UIRoot/Pop/ArmyUIRoot/Close");
		Assert.True(Game.RunUntil(() => Tr("b") == "[129,1]" && OnServer(p => Convert.ToInt32(p["oil"])) == 3500));
	}

	[Fact]
	public void AQuickTrainTeamIsSavedAndTrainedInOneClick()
	{
		Enter("army-quick");
		Game.Click("UIRoot/BuildUI/Army");
		Game.Click("UIRoot/Pop/ArmyUIRoot/Tabs/TopQTrain");
		const string qt = Parts + "QTrainPart/";
		Game.Click(qt + "Summary/QTTUI/Edit");
		GameObject footman = GameObject.Find(qt + "Editor/TrainSelectorUI/Cards/GroupCardLTC/CB");
		for (int i = 0; i < 2; i++)
		{
			UICamera.Notify(footman, "OnPress", true);
			UICamera.Notify(footman, "OnPress", false);
		}
		Assert.Equal("2/20", Text(qt + "Editor/QTTStatUI/ArmyPop"));
		Game.Click(qt + "Editor/QTEButtons/BtnSave");
		Assert.Equal("2/20", Text(qt + "Summary/QTTUI/QTTStatUI/ArmyPop"));
		Assert.NotEqual("", XCSaveDataManager.QTTeams);
		Game.Click(qt + "Summary/QTTUI/Train");
		Assert.Equal(950, Me.GetFood());
		Assert.Equal(2, EFGameManager.instance.armyTrain.GetTrainingCount(EFObjectID.AID_Footman));
	}

	[Fact]
	public void TheArmyViewShowsTheTroopsAndARequestForReinforcementsReachesTheEmpire()
	{
		Enter("army-view", p =>
		{
			((Dictionary<string, object>)p["tr"])["c"] = new List<object> { 2, 3 };
			var castle = (Dictionary<string, object>)((Dictionary<string, object>)p["builds"])["3"];
			castle["level"] = 1;
			castle["is_complete"] = 1;
		});
		EvtCreateUnion create = new EvtCreateUnion();
		create.setData("ArmyView", "", 1, 0);
		WorseAgent.PushMessage(create);
		Assert.True(Game.RunUntil(() => OnServer(p => p.ContainsKey("union_id"))));
		Game.Start("army-view");
		Assert.True(Game.RunUntil(() => Game.InBase && Me.GuildInfo.HasGuild));

		Transform union = GameObject.Find("UIRoot/ChatUI").transform.Find("Window/Lists/Union");
		Assert.True(Game.RunUntil(() => union.childCount == 1));
		Game.Click("UIRoot/BuildUI/Army");
		Assert.Equal("x3", Text(Parts + "ViewPart/Troops/SoldierCard_View/Count"));
		Assert.Equal(string.Format(COCLocalization.L.IET_ArmyViewTroops, 3, 20), Text(Parts + "ViewPart/TroopsTitle"));
		Assert.Equal(3, EFCamera.instance.buildSceneManager.militaryCampList[0].curHoused);
		Game.Click(Parts + "ViewPart/RequestArmy");
		Assert.True(GameObject.Find(Parts + "ViewPart/RequestArmy/Time") != null);
		Assert.True(Game.RunUntil(() => union.Find("MsgSendSoldier") != null));
		Game.Click("UIRoot/Pop/ArmyUIRoot/Close");
		Assert.True(Game.RunUntil(() => OnServer(p => Convert.ToInt64(((Dictionary<string, object>)((Dictionary<string, object>)p["builds"])["3"])["last_request_time"])) > 0));
	}

	[Fact]
	public void AResearchedFootmanIsFinishedWithGemsAndGainsALevel()
	{
		Enter("army-research", p =>
		{
			((Dictionary<string, object>)((Dictionary<string, object>)p["builds"])["1"])["level"] = 3;
			p["oil"] = 5000;
		});
		Select(EFObjectID.BID_Laboratory, "BOResearch");
		const string ui = "UIRoot/Pop/ResearchUI/";
		Game.Click(ui + "Content/Grid/AID_Footman");
		Assert.Equal("5000", Text(ui + "Info/ResearchCost"));
		Game.Click(ui + "Info/Research");
		Assert.Equal(0, Me.GetFood());
		Assert.Null(GameObject.Find("UIRoot/Pop/ResearchUI"));

		Game.Click(Operates + "BOResearch");
		Game.Click(ui + "Content/IsResearch/FinishNow");
		Game.Click("UIRoot/Pop/GemPromptBox/UseDiamond/OK");
		Assert.Equal(2, Me.GetSoldierLevel(EFObjectID.AID_Footman));
		Assert.True(Game.RunUntil(() => OnServer(p => (string)p["solider_levels"]).StartsWith("2;") && OnServer(p => Convert.ToInt32(p["gem"])) < 500));
	}

	static string Tip
	{
		get { return EFGlobal.instance.popupTips.GetComponent<UILabel>().text; }
	}

	[Fact]
	public void MissingFoodIsOfferedForGemsBeforeAnythingIsTrained()
	{
		Enter("army-nofood", p => p["oil"] = 10);
		Select(EFObjectID.BID_Barracks, "BOTrain");
		Game.Click(Parts + "TrainPart/Cards/AID_Footman");
		Assert.Equal(0, EFGameManager.instance.armyTrain.GetTrainingCount(EFObjectID.AID_Footman));
		Assert.Equal("1", Text("UIRoot/Pop/GemPromptBox/NeedMoreRes/Gem"));
		Game.Click("UIRoot/Pop/GemPromptBox/NeedMoreRes/Buy");
		Assert.Equal(1, EFGameManager.instance.armyTrain.GetTrainingCount(EFObjectID.AID_Footman));
		Assert.Equal(0, Me.GetFood());
		Assert.Equal(499, Me.GetGem());
	}

	[Fact]
	public void TheQueueTakesNoMoreThanTheCampsCanHoldTwice()
	{
		Enter("army-full", p => ((Dictionary<string, object>)p["tr"])["c"] = new List<object> { 2, 20 });
		Select(EFObjectID.BID_Barracks, "BOTrain");
		for (int i = 0; i < 21; i++)
			Game.Click(Parts + "TrainPart/Cards/AID_Footman");
		Assert.Equal(20, EFGameManager.instance.armyTrain.GetTrainingCount(EFObjectID.AID_Footman));
		Assert.Equal(500, Me.GetFood());
		Assert.Contains(COCLocalization.L.ITT_NOMORESPACE, Tip);
	}

	[Fact]
	public void ASpeedUpTheServerRefusesForWantOfGemsChangesNothing()
	{
		Enter("army-nogem", p => p["gem"] = 5);
		Select(EFObjectID.BID_Barracks, "BOTrain");
		Game.Click(Parts + "TrainPart/SpeedUp");
		Game.Click("/_Global/UI/Dialog/OK");
		Assert.True(Game.RunUntil(() => Tip.Contains(COCLocalization.L.ITT_SpeedUpFailure)));
		Assert.Equal(0, (int)XCPlayerManager.instance.mArmyData.boostEndTime);
		Assert.Equal(5, Me.GetGem());
	}

	[Fact]
	public void ATrainingStepTheServersStateCannotTakeResetsTheGame()
	{
		Enter("army-refused");
		Select(EFObjectID.BID_Barracks, "BOTrain");
		Game.Click(Parts + "TrainPart/Cards/AID_Footman");
		Game.Click("UIRoot/Pop/ArmyUIRoot/Close");
		Assert.True(Game.RunUntil(() => Tr("a") == "[2,1]"));
		Game.Server.Change(Me.GUID, p => ((Dictionary<string, object>)p["tr"])["a"] = new List<object>());
		Game.Click(Operates + "BOTrain");
		Assert.True(Game.RunUntil(() => GameObject.Find(Parts + "TrainPart/Queue/B00") != null));
		Game.Click(Parts + "TrainPart/Queue/B00");
		Game.Click("UIRoot/Pop/ArmyUIRoot/Close");
		Assert.True(Game.RunUntil(() => EFGlobal.isInResetMode));
		Assert.EndsWith(COCLocalization.L.MSG_TrainingCheckError, EFGlobal.instance.dialogUI.m_Message.text);
		Game.Click("/_Global/UI/Dialog/OK");
		Assert.True(Game.RunUntil(() => Game.InScene("Login") && Game.LoggedIn));
	}
}
