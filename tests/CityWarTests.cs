using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using J = System.Collections.Generic.Dictionary<string, object>;

public class CityWarTests : System.IDisposable
{
	// the battle menu reopens the city war the player left open: the next test's player starts from the menu
	public void Dispose()
	{
		CityWarData.CityWarUIOpenState = 0;
		CityWar2Data.CityWarUIOpenState = 0;
	}

	const string Map = "UIRoot/Pop/BattleChooseUI/CityWar/", UI = "UIRoot/CityBattleUI/", Dialog = "/_Global/UI/Dialog/";

	static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	static string Tip
	{
		get { return EFGlobal.instance.popupTips.GetComponent<UILabel>().text; }
	}

	static long Now
	{
		get { return System.DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
	}

	// the player (founding an empire when named, changed as given) opens the battle menu and enters the city-war world; war: the war runs now
	static J Enter(string device, bool war, string empire = null, System.Action<J> change = null)
	{
		J p = Game.Server.PlayerOf(device);
		if (empire != null)
			Game.Server.Found((string)p["uid"], empire);
		change?.Invoke(p);
		Game.Server.Configure("cw_war", war ? "[0, 86400]" : "[0, 0]");
		CityWarData.Clear();
		CWCityOperationManager.Clear();
		Game.Start(device);
		Assert.True(Game.RunUntil(() => Game.InBase && !EFGameManager.instance.isLock));
		Game.Click("UIRoot/BuildUI/Battle");
		Game.Click("UIRoot/Pop/BattleChooseUI/Multi/Grid/CityWarWorldEnteranceButton");
		Assert.True(Game.RunUntil(() => GameObject.Find(Map + "Panel/Cities") != null && CityWarData.Instance.mStatus != CityWarData.Status.Require));
		return p;
	}

	// p holds city n (in its empire if any) at that defense since two hours
	static System.Action<J> Hold(int n, int defense)
	{
		return p =>
		{
			J c = Game.Server.City(n);
			c["hold_uid"] = p["uid"];
			c["hold_name"] = "Holder";
			c["is_npc"] = 0L;
			c["curr_life"] = (long)defense;
			c["hold_ts"] = Now - 7200;
			c["union_info"] = p.ContainsKey("union_id") ? new List<object> { p["union_id"], "E", 1L } : new List<object>();
			p["cw"] = new J { { "city", (long)n }, { "tax_ts", Now - 7200 }, { "attack_ts", 0L } };
		};
	}

	static CWCity City(int n)
	{
		return GameObject.Find(Map + "Panel/Cities").GetComponentsInChildren<CWCity>().First(c => (c.m_Data.mCityId & 0xffff) == n);
	}

	// the player taps a city and one of the buttons around it
	static void Act(int city, string button)
	{
		UICamera.Notify(City(city).gameObject, "OnClick", null);
		Game.Click(Map + "Panel/Operations/CWCityOperation/" + button);
	}

	static int Life(int n)
	{
		return System.Convert.ToInt32(Game.Server.City(n)["curr_life"]);
	}

	[Fact]
	public void TheWorldButtonOpensTheCityMapFromTheServer()
	{
		Enter("cw-enter", true, null, Hold(5, 70));
		Assert.Equal(5, GameObject.Find(Map + "Panel/Cities").transform.childCount);
		Assert.Equal(CityWarData.Status.War, CityWarData.Instance.mStatus);
		Assert.Equal("Holder", City(5).m_OccupyName.text);
		Assert.True(City(5).m_Data.IsMine);
		UICamera.Notify(City(5).gameObject, "OnClick", null);
		Assert.Equal(COCLocalization.L.CW_TXT_DEFENSE + " 70", Text(Map + "Prop/Defense"));
	}

	[Fact]
	public void AttackingACityFightsItsGarrisonAndTheResultTakesItsDefense()
	{
		Enter("cw-attack", true, "CwAttackers", p => ((J)p["tr"])["c"] = new List<object> { 2L, 10L });
		Act(2, "Attack");
		Assert.True(Game.RunUntil(() => GameObject.Find(UI + "Troops/Grid") != null && !EFGameManager.instance.isLock));
		Assert.Equal("100.00%", Text(UI + "City/Percent"));
		UICamera.Notify(GameObject.Find(UI + "Troops/Grid").transform.GetChild(0).gameObject, "OnClick", null);
		for (int i = 0; i < 10; i++)
		{
			UICamera.Notify(GameObject.Find("Map/Ground"), "OnPress", true);
			UICamera.Notify(GameObject.Find("Map/Ground"), "OnPress", false);
		}
		XCBattleSceneManager scene = (XCBattleSceneManager)EFCamera.instance.activeSceneManager;
		Assert.True(Game.RunUntil(() => scene.overallDamageRatio > 0, 60));
		Game.Click(UI + "NormalAndSingle/End");
		Game.Click(Dialog + "OK");
		Assert.True(Game.RunUntil(() => Game.Server.City(2).TryGetValue("logs", out object l) && ((List<object>)l).Count == 1));
		Assert.Equal(100 - scene.overallDamageRatio, Life(2));
		Assert.True(Game.RunUntil(() => Text("UIRoot/Pop/CityResultUIRoot/Result/Normal/Score") == (scene.star * 10).ToString()));
		Game.Click("UIRoot/Pop/CityResultUIRoot/ReturnHome");
		Assert.True(Game.RunUntil(() => BrareVioManager.instance.currentMode == GameMode.MODE_Build && !EFGameManager.instance.isLock));
	}

	[Fact]
	public void BuildingTheEmpiresCityPaysGoldForDefense()
	{
		Enter("cw-build", true, "CwBuilders", Hold(1, 50));
		Act(1, "Build");
		Game.Click(Dialog + "OK");
		Assert.True(Game.RunUntil(() => City(1).m_Data.mDefense == 60));
		Assert.Equal(60, Life(1));
		Assert.Equal(900, XCPlayerManager.Me.GetGold());
	}

	[Fact]
	public void ScoutingACityVisitsItsHoldersBase()
	{
		J holder = Game.Server.PlayerOf("cw-scout-h");
		Hold(4, 100)(holder);
		Enter("cw-scout", true);
		Act(4, "Scout");
		Assert.True(Game.RunUntil(() => BrareVioManager.instance.currentMode == GameMode.MODE_Friend));
		Assert.Equal(holder["uid"], XCPlayerManager.instance.Opponent.GUID);
	}

	[Fact]
	public void TheWarLogListsTheCitysBattles()
	{
		Enter("cw-log", true);
		Game.Server.City(3)["logs"] = new List<object> { "[2,\"u1\",\"Bob\",\"Bobs\",\"3\",80,1000]", "[1,\"u2\",\"Ann\",\"\",\"\",40,2000]" };
		Act(3, "ViewLog");
		Assert.True(Game.RunUntil(() => BattleChooseUI.instance.m_CityWarRoot.m_PopupWarLog.gameObject.activeSelf));
		CWWarLog[] logs = GameObject.Find(Map + "WarLog/Grid").GetComponentsInChildren<CWWarLog>();
		Assert.Equal(new[] { "Ann", "Bob" }, logs.Select(l => l.m_PlayerName.text));
		Assert.Equal(new[] { "40", "80" }, logs.Select(l => l.m_Defense.text));
		Assert.Equal("Bobs", logs[1].m_EmpireName.text);
	}

	[Fact]
	public void TheRanksListTheEmpiresByCitiesAndByBattleScore()
	{
		Enter("cw-rank", true, "CwRankers", Hold(3, 100));
		Game.Click(Map + "Ranks");
		Assert.True(Game.RunUntil(() => Text(Map + "Rank/Title") == COCLocalization.L.CW_OCCUPYRANK));
		CWEmpireRankCard card = GameObject.Find(Map + "Rank/Cards").GetComponentsInChildren<CWEmpireRankCard>().First(c => c.m_EName.text == "CwRankers");
		Assert.StartsWith("2h", card.m_Score.text);
		Assert.Equal(COCLocalization.L.GetString("CW_NAME_SouthItaly_3"), card.m_Extra.text);
		Game.Click(Map + "Rank/Right");
		Assert.True(Game.RunUntil(() => Text(Map + "Rank/Title") == COCLocalization.L.CW_BATTLERANK));
	}

	[Fact]
	public void TaxesOfTheHeldCityAreCollectedAfterTheWar()
	{
		J me = Enter("cw-tax", false, null, Hold(3, 100));
		Assert.True(GameObject.Find(Map + "Tax").activeSelf);
		Assert.Equal("460", Text(Map + "Tax/Gold"));
		Assert.Equal("460", Text(Map + "Tax/Food"));
		int gold = XCPlayerManager.Me.GetGold(), food = XCPlayerManager.Me.GetFood();
		Game.Click(Map + "Tax/TaxAll");
		Assert.True(Game.RunUntil(() => EmpireTaskExtraData.Instance.EventScore == 20));
		Assert.Equal(20L, System.Convert.ToInt64(me["event_score"]));
		Assert.Equal(gold + 460, XCPlayerManager.Me.GetGold());
		Assert.Equal(food + 460, XCPlayerManager.Me.GetFood());
		Assert.Equal(gold + 460, System.Convert.ToInt32(me["gold"]));
		Assert.Equal(food + 460, System.Convert.ToInt32(me["oil"]));
		Assert.True(GameObject.Find(Map + "Tax/TaxAll/Cooldown").activeSelf);
	}

	[Fact]
	public void AttacksNeedAnEmpireAndTheWarBuildsNeedGoldAndTaxesATime()
	{
		Enter("cw-rules", true, null, p => ((J)p["tr"])["c"] = new List<object> { 2L, 1L });
		Act(1, "Attack");
		Assert.True(Game.RunUntil(() => Tip.Contains(COCLocalization.L.MSG_CB_Error04)));
		Assert.Equal(GameMode.MODE_Build, BrareVioManager.instance.currentMode);

		Enter("cw-rules-poor", true, "CwPoor", p => { Hold(1, 10)(p); p["gold"] = 50L; });
		Act(1, "Build");
		Game.Click(Dialog + "OK");
		Assert.True(GameObject.Find("UIRoot/Pop/GemPromptBox/NeedMoreRes").activeSelf);
		Assert.Equal(10, Life(1));

		Enter("cw-rules-peace", false, "CwPeace");
		UICamera.Notify(City(2).gameObject, "OnClick", null);
		Assert.False(GameObject.Find(Map + "Panel/Operations/CWCityOperation").transform.Find("Attack").gameObject.activeSelf);
		Game.Click(Map + "Tax/TaxAll");
		Assert.True(Game.RunUntil(() => GameObject.Find(Dialog + "Message") is GameObject m && m.GetComponent<UILabel>().text == COCLocalization.L.CW_ERR_TAXNOTHING));
	}

	const string War = "UIRoot/Pop/BattleChooseUI/CityWar2/", Tasks = "UIRoot/Pop/Cw2RankAndTaskUI/Task/Context/";

	// the empire's leader opens the world war and, when the player has no force yet, picks one (the first unless named)
	static J EnterWorld(string device, bool war, System.Action<J> change = null, int force = 1)
	{
		J p = Game.Server.PlayerOf(device);
		Game.Server.Configure("cw2_war", war ? "[0, 86400]" : "[0, 0]");
		Game.Server.Found((string)p["uid"], device);
		change?.Invoke(p);
		CityWar2Data.Clear();
		CW2CityOperationManager.Clear();
		Game.Start(device);
		Assert.True(Game.RunUntil(() => Game.InBase && !EFGameManager.instance.isLock));
		Game.Click("UIRoot/BuildUI/Battle");
		Game.Click("UIRoot/Pop/BattleChooseUI/Multi/Grid/CityWar2WorldEnteranceButton");
		Assert.True(Game.RunUntil(() => GameObject.Find(War + "Select/Force1") != null || GameObject.Find(War + "Panel/Cities") != null));
		if (XCPlayerManager.Me.FORCE_ID == EFObjectID.FCID_NONE)
		{
			Game.Click(War + "Select/Force" + force);
			Game.Click(Dialog + "OK");
		}
		Assert.True(Game.RunUntil(() => GameObject.Find(War + "Panel/Cities") is GameObject c && c.transform.childCount == 96 && !ProcessingMask.IsActive));
		return p;
	}

	static CW2City City2(int n)
	{
		return GameObject.Find(War + "Panel/Cities").GetComponentsInChildren<CW2City>().First(c => c.m_Data.mCityId == n);
	}

	[Fact]
	public void TheWorldWarMapOpensAfterPickingAForce()
	{
		J me = EnterWorld("cw2-enter", true);
		Assert.Equal(1L, System.Convert.ToInt64(me["power"]));
		Assert.Equal(EFObjectID.FCID_ONE, XCPlayerManager.Me.FORCE_ID);
		Assert.Equal(EFObjectID.FCID_ONE, City2(1).m_Data.mForceID);
		Assert.Equal(EFUtility.GetForceName(EFObjectID.FCID_ONE), GameObject.Find(War + "PlayerInfo/ForceName").GetComponent<UILabel>().text);
	}

	[Fact]
	public void TheThirdForceStartsAtItsCapitalOnTheMap()
	{
		J me = EnterWorld("cw2-force3", true, null, 3);
		Assert.Equal(3L, System.Convert.ToInt64(me["power"]));
		Assert.Equal(96, (int)CityWar2Data.Instance.mPlayerData.mCurPosCityID);
		Assert.True(CityWar2Data.Instance.CheckIsMyHome());
		Assert.Equal(EFObjectID.FCID_THREE, City2(96).m_Data.mForceID);
		Assert.Equal(City2(96).transform.localPosition.x, BattleChooseUI.instance.m_CityWar2Root.AvaterObject.transform.localPosition.x);
	}

	static void Act2(int city, string button)
	{
		UICamera.Notify(City2(city).gameObject, "OnClick", null);
		Game.Click(War + "Panel/Operations/CW2CityOperation/" + button);
	}

	static J Warrior(J p)
	{
		return (J)p["cw2"];
	}

	// the player, at full life, walks to a city next to those of its force
	static void Walk(int city)
	{
		Assert.True(Game.RunUntil(() => CityWar2Data.Instance.mPlayerData.GetHPPercent() == 1f));
		Act2(city, "Walk");
		Assert.True(Game.RunUntil(() => CityWar2Data.Instance.mPlayerData.mCurPosCityID == city && BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus == CW2CityManager.LocalAvaterStatus.Idle));
	}

	[Fact]
	public void TheWarriorWalksToAFreeCityTakesItJoinsItsDefendersAndLeaves()
	{
		J me = EnterWorld("cw2-walk", true);
		Walk(2);
		Assert.True(Game.RunUntil(() => System.Convert.ToInt32(Warrior(me)["pos"]) == 2));
		Assert.Equal(EFObjectID.FCID_ONE, City2(2).m_Data.mForceID);
		Act2(2, "Defence");
		Assert.True(Game.RunUntil(() => GameObject.Find(War + "BattleSelect/D1") is GameObject a && a.GetComponentInChildren<CW2WaitCard>() != null));
		Assert.Contains(me["uid"], (List<object>)Game.Server.PowerCity(2)["ph"]);
		Assert.True(Game.RunUntil(() => GameObject.Find(War + "BattleSelect/Left").GetComponent<BoxCollider>().enabled));
		Game.Click(War + "BattleSelect/Left");
		Game.Click(Dialog + "OK");
		Assert.True(Game.RunUntil(() => !((List<object>)Game.Server.PowerCity(2)["ph"]).Contains(me["uid"])));
		Assert.True(Game.RunUntil(() => BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus == CW2CityManager.LocalAvaterStatus.Idle, 8));
		Game.RunUntil(() => false, 6);
		Assert.Equal(CW2CityManager.LocalAvaterStatus.Idle, BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus);
	}

	[Fact]
	public void GemsRecoverTheWarriorsHp()
	{
		J me = EnterWorld("cw2-hp", true, p => p["cw2"] = new J { { "hp", 5000L }, { "rc_ts", Now }, { "pos", 1L } });
		Assert.True(Game.RunUntil(() => GameObject.Find(War + "PlayerInfo/Buy") != null));
		Game.Click(War + "PlayerInfo/Buy");
		Game.Click(Dialog + "OK");
		Assert.True(Game.RunUntil(() => CityWar2Data.Instance.mPlayerData.mLastRecoverHP == 10000));
		Assert.Equal(10000, System.Convert.ToInt32(Warrior(me)["hp"]));
		Assert.InRange(System.Convert.ToInt32(me["gem"]), 450, 460);
		Assert.Equal(System.Convert.ToInt32(me["gem"]), XCPlayerManager.Me.GetGem());
	}

	[Fact]
	public void TheForceTasksRewardTheHeldCitiesAndTheRanksListTheEmpires()
	{
		J me = EnterWorld("cw2-task", false, p => p["medal"] = new List<object> { 40L, 40L });
		Game.Server.PowerCity(2)["power_id"] = 1L;
		Game.Click(War + "Rank");
		Assert.True(Game.RunUntil(() => GameObject.Find(Tasks + "Tasks") is GameObject t && t.transform.childCount == 2));
		Game.Click(Tasks + "Tasks/CW2ForceTaskCard(Clone)/Get");
		Assert.True(Game.RunUntil(() => EmpireTaskExtraData.Instance.EventScore == 20));
		Assert.Equal(20L, System.Convert.ToInt64(me["event_score"]));
		Game.Click(Tasks + "Forces/ForceRankCard(Clone)");
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/Pop/Cw2RankAndTaskUI/Rank/Grid") is GameObject g
			&& g.GetComponentsInChildren<CW2RankCardUI>().Any(c => c.lblUnionName.text == "cw2-task")));
	}

	[Fact]
	public void TheMiniMapShowsTheCitiesInTheirForcesColours()
	{
		EnterWorld("cw2-mini", true);
		Game.Click(War + "MiniMapButton");
		CW2MiniMapIcon[] icons = GameObject.Find(War + "MiniMap/Root/Icons").GetComponentsInChildren<CW2MiniMapIcon>();
		Assert.Equal(96, icons.Length);
		Assert.Equal(Color.red, icons.First(i => i.mCityID == 1).iconSprite.color);
		Assert.Equal(Color.gray, icons.First(i => i.mCityID == 5).iconSprite.color);
	}

	[Fact]
	public void WalksNeedAPathThroughTheForcesCitiesAndHpNeedsGems()
	{
		EnterWorld("cw2-rules", true, p => { p["cw2"] = new J { { "hp", 100L }, { "rc_ts", Now }, { "pos", 1L } }; p["gem"] = 5L; });
		Assert.True(Game.RunUntil(() => GameObject.Find(War + "PlayerInfo/Buy") != null));
		UICamera.Notify(City2(5).gameObject, "OnClick", null);
		Assert.False(GameObject.Find(War + "Panel/Operations/CW2CityOperation").transform.Find("Walk").gameObject.activeSelf);
		Game.Click(War + "PlayerInfo/Buy");
		Assert.Contains(COCLocalization.L.CW_NotEnoughGemTips, Tip);
	}

	static void Hero(J p, int hero)
	{
		((J)p["builds"])["7"] = new J { { "build_id", 7 }, { "build_type", 11 }, { "position", 26 * 44 + 28 }, { "level", 1 }, { "status", 1 }, { "update_end_time", 0 } };
		((List<object>)p["hero_list"]).Add(new J { { "hero_id", hero }, { "level", 1 }, { "slot_index", 0 }, { "slot_attack_index", 0 }, { "star", 0 }, { "hp", 0 }, { "exp", 0 },
			{ "recover_start_time", 0 }, { "position", -1 }, { "pvp_pos", 0 }, { "pvp_id", 0 } });
	}

	[Fact]
	public void AnAttackerFightsADefenderOfTheCityInAHeroBattle()
	{
		J foe = Game.Server.PlayerOf("cw2-fight-d");
		foe["nickname"] = "Foe";
		foe["power"] = 2L;
		Hero(foe, 602);
		foe["cw2"] = new J { { "status", 1L }, { "pos", 2L }, { "hp", 10000L }, { "rc_ts", Now } };
		J city = Game.Server.PowerCity(2);
		city["power_id"] = 2L;
		city["ph"] = new List<object> { foe["uid"] };
		J me = EnterWorld("cw2-fight", true, p =>
		{
			Hero(p, 601);
			p["cw2"] = new J { { "status", 1L }, { "pos", 2L }, { "hp", 10000L }, { "rc_ts", Now } };
			city["pa"] = new List<object> { p["uid"] };
		});
		CW2WaitCard card = null;
		Assert.True(Game.RunUntil(() => (card = GameObject.Find(War + "BattleSelect/D1")?.GetComponentInChildren<CW2WaitCard>()) != null));
		UICamera.Notify(card.gameObject, "OnClick", null);
		Game.Click(War + "Prop/Wait/Attack");
		Assert.True(Game.RunUntil(() => EFCamera.instance.activeSceneManager is XCPVPSceneManager s && s.mEnemyHeros.Count == 1 && s.mFriendHeros.Count == 1 && s.isBattleStart));
		Assert.Single((List<object>)city["vs"]);
		// the battle ends 170 s after the attack: past the client's 150 s wait, within the battle's 180 s, so it still scores
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/PvPBattleUI").GetComponent<PvPBattleUI>().enemyHP.sliderValue < 0.9f));
		Game.Server.Change((string)me["uid"], p => ((J)p["cw2"])["ah_ts"] = Now - 170);
		Game.Click("UIRoot/PvPBattleUI/End");
		Game.Click(Dialog + "OK");
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/Pop/CW2ResultUIRoot/Result/ReturnHome") != null));
		Assert.Empty((List<object>)city["vs"]);
		int left = System.Convert.ToInt32(Warrior(foe)["hp"]);
		Assert.InRange(left, 1, 9000);
		Assert.Equal(10000 - left, System.Convert.ToInt32(((List<object>)me["medal"])[1]));
		Assert.Equal((int)CityWar2Data.Instance.mPlayerData.mGetMedal, System.Convert.ToInt32(((List<object>)me["medal"])[1]));
		Assert.Contains(foe["uid"], (List<object>)city["ph"]);
		Assert.Equal(2L, System.Convert.ToInt64(city["power_id"]));
		Game.Click("UIRoot/Pop/CW2ResultUIRoot/Result/ReturnHome");
		Assert.True(Game.RunUntil(() => BrareVioManager.instance.currentMode == GameMode.MODE_Build && Game.InBase));
	}

	[Fact]
	public void AFightCutOffByAQuitEndsWithoutScoreOnceItsBattleIsOverAndTheAttackerFightsAgain()
	{
		J foe = Game.Server.PlayerOf("cw2-cut-d");
		foe["power"] = 2L;
		Hero(foe, 602);
		foe["cw2"] = new J { { "status", 2L }, { "pos", 60L }, { "hp", 10000L }, { "rc_ts", Now } };
		J city = Game.Server.PowerCity(60);
		city["power_id"] = 2L;
		city["ph"] = new List<object> { foe["uid"] };
		J me = EnterWorld("cw2-cut", true, p =>
		{
			Hero(p, 601);
			p["cw2"] = new J { { "status", 2L }, { "pos", 60L }, { "hp", 10000L }, { "rc_ts", Now }, { "ah_ts", Now - 210 } };
			city["pa"] = new List<object> { p["uid"] };
			city["vs"] = new List<object> { new List<object> { p["uid"], foe["uid"] } };
		});
		Assert.Equal(1L, System.Convert.ToInt64(Warrior(foe)["status"]));
		Assert.Equal(10000L, System.Convert.ToInt64(Warrior(foe)["hp"]));
		CW2WaitCard card = null;
		Assert.True(Game.RunUntil(() => (card = GameObject.Find(War + "BattleSelect/D1")?.GetComponentInChildren<CW2WaitCard>()) != null
			&& BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus == CW2CityManager.LocalAvaterStatus.Choice));
		UICamera.Notify(card.gameObject, "OnClick", null);
		Game.Click(War + "Prop/Wait/Attack");
		Assert.True(Game.RunUntil(() => EFCamera.instance.activeSceneManager is XCPVPSceneManager s && s.isBattleStart));
		Assert.Single((List<object>)city["vs"]);
	}

	[Fact]
	public void AForceTakesTheFreeCitiesOnItsWayAndFightsTheDefenderOfAnothersCity()
	{
		J foe = EnterWorld("cw2-meet-d", true, p => Hero(p, 602), 2);
		Walk(54);
		Act2(54, "Defence");
		Assert.True(Game.RunUntil(() => ((List<object>)Game.Server.PowerCity(54)["ph"]).Contains(foe["uid"])));
		J me = EnterWorld("cw2-meet", true, p => Hero(p, 601));
		foreach (int n in new[] { 2, 3, 4, 5, 6, 18, 30, 42, 54 })
			Walk(n);
		Assert.Equal(EFObjectID.FCID_ONE, City2(42).m_Data.mForceID);
		Assert.Equal(EFObjectID.FCID_TWO, City2(54).m_Data.mForceID);
		Act2(54, "Attack");
		CW2WaitCard card = null;
		Assert.True(Game.RunUntil(() => (card = GameObject.Find(War + "BattleSelect/D1")?.GetComponentInChildren<CW2WaitCard>()) != null));
		UICamera.Notify(card.gameObject, "OnClick", null);
		Game.Click(War + "Prop/Wait/Attack");
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/Pop/CW2ResultUIRoot/Result/ReturnHome") != null, 60));
		int left = System.Convert.ToInt32(Warrior(foe)["hp"]);
		Assert.True(Game.RunUntil(() => Text("UIRoot/Pop/CW2ResultUIRoot/Result/Got") == (10000 - left).ToString()));
		Assert.Equal(10000 - left, System.Convert.ToInt32(((List<object>)me["medal"])[1]));
		Assert.Equal(left == 0 ? 1L : 2L, System.Convert.ToInt64(Game.Server.PowerCity(54)["power_id"]));
	}
}
