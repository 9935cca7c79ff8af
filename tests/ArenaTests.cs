using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using J = System.Collections.Generic.Dictionary<string, object>;

public class ArenaTests
{
	const string Panel = "UIRoot/Pop/FALeaderboard/", Arrange = "UIRoot/Pop/PvPArrangeUI/";

	// a new player with a shrine, the heroes (the first ones in the arena's given positions) and skills (of exp 0, one item each in the bag);
	// the game starts with it and enters the base
	static J NewPlayer(string device, int[] heroes, int[] pvpPos, params string[] skills)
	{
		J p = Game.Server.PlayerOf(device);
		((J)p["builds"])["7"] = new J { { "build_id", 7 }, { "build_type", 11 }, { "position", 26 * 44 + 28 }, { "level", 1 }, { "status", 1 }, { "update_end_time", 0 } };
		for (int i = 0; i < heroes.Length; i++)
			((List<object>)p["hero_list"]).Add(new J { { "hero_id", heroes[i] }, { "level", 1 }, { "slot_index", 0 }, { "slot_attack_index", 0 }, { "star", 0 }, { "hp", 0 }, { "exp", 0 },
				{ "recover_start_time", 0 }, { "position", -1 }, { "pvp_pos", i < pvpPos.Length ? pvpPos[i] : -1 }, { "pvp_id", 0 } });
		J skill = (J)p["skill"];
		skill["skills"] = skills.Select(s => (object)new List<object> { s, 0 }).ToList();
		skill["use"] = pvpPos.Length > 0 ? skills.Take(1).Cast<object>().ToList() : new List<object>();
		List<object> bag = (List<object>)p["items"];
		for (int i = 0; i < skills.Length; i++)
			bag.Add(new J { { "item_guid", device + i }, { "item_code", skills[i] }, { "level", 0 }, { "exp", 0 }, { "place", 0 }, { "position", i }, { "stack", 1 } });
		typeof(ValvaTix.FAData).GetMethod("Clear", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null); // [AutoRecycle] on a new game
		ValvaTix.FAData.sOpponentsData = null;
		Game.Start(device);
		Assert.True(Game.RunUntil(() => Game.InBase));
		return p;
	}

	static GameObject Find(string path)
	{
		GameObject go = null;
		Assert.True(Game.RunUntil(() => (go = GameObject.Find(path)) != null), path);
		return go;
	}

	static void Click(string path)
	{
		Find(path);
		Game.Click(path);
	}

	// the opponent card of that name attacks
	static void Attack(string name)
	{
		FAOpponentCard card = null;
		Assert.True(Game.RunUntil(() => (card = Find(Panel + "Ready/Opponents").GetComponentsInChildren<FAOpponentCard>().FirstOrDefault(c => c.m_LblPlayerName.text == name)) != null));
		UICamera.Notify(card.transform.Find("Attack").gameObject, "OnClick", null);
	}

	static void Drop(string from, string to)
	{
		UICamera.Notify(Find(to), "OnDrop", Find(from));
	}

	static int Hero(J p, int hero, string key)
	{
		return System.Convert.ToInt32(((List<object>)p["hero_list"]).Cast<J>().First(h => System.Convert.ToInt32(h["hero_id"]) == hero)[key]);
	}

	[Fact]
	public void TheArrangePanelSendsTheHeroesAndSkillsToTheArena()
	{
		J p = NewPlayer("arena-arrange", new[] { 601, 602 }, new int[0], "6010001", "6010002");
		Game.Click("UIRoot/BuildUI/Arena");
		Click(Panel + "EditLayout");
		Drop(Arrange + "Heroes/List/HeroPvPSlot(Clone)", Arrange + "Heroes/Arrange/1HeroPvPArrange(Clone)");
		Assert.Equal(string.Format(COCLocalization.L.IBT_PVPNum, 1, 3), Find(Arrange + "Heroes/Number").GetComponent<UILabelEx>().text);
		Click(Arrange + "Heroes/Arrange/1HeroPvPArrange(Clone)"); // the next form
		Assert.Equal(COCLocalization.L.GetString("IBT_Vector"), Find(Arrange + "Heroes/Arrange/1HeroPvPArrange(Clone)/Hero/Form").GetComponent<UILabelEx>().text);
		Drop(Arrange + "Skills/List/SkillPvPSlot(Clone)", Arrange + "Skills/Arrange/0SkillPvPArrange(Clone)");
		Assert.Equal(string.Format(COCLocalization.L.IBT_PVPSkillNum, 1), Find(Arrange + "Skills/Number").GetComponent<UILabelEx>().text);
		Game.Click(Arrange + "Go");
		Assert.True(Game.RunUntil(() => ((List<object>)((J)p["skill"])["use"]).Count == 1));
		Assert.Equal("6010001", ((List<object>)((J)p["skill"])["use"])[0]);
		EFGameManager.ForceSync();
		Assert.True(Game.RunUntil(() => Hero(p, 601, "pvp_pos") == 1));
		Assert.Equal(1, Hero(p, 601, "pvp_id"));
		Assert.Equal(-1, Hero(p, 602, "pvp_pos"));
		Find(Panel + "RecentBattle");
	}

	[Fact]
	public void ANewPlayerDropsTheShrinesHeroAndAMarketSkillIntoTheArenaAndFightsToAResult()
	{
		HeroTests.BuildShrine("arena-drop-rival");
		HeroTests.BuildShrine("arena-drop");
		J p = Game.Server.PlayerOf("arena-drop");
		Game.Click("UIRoot/BuildUI/Shop");
		Game.Click("UIRoot/Pop/ShopUIRoot/Menu1/Market");
		UILabel meteor = null;
		Assert.True(Game.RunUntil(() => (meteor = Find("UIRoot/Pop/ShopUIRoot/Items/Grid").GetComponentsInChildren<UILabel>().FirstOrDefault(l => l.text == "Ten skills \"Meteor\"")) != null));
		UICamera.Notify(meteor.transform.parent.parent.parent.gameObject, "OnClick", null);
		Click("UIRoot/Pop/GemPromptBox/UseDiamond/OK");
		Click("UIRoot/BuildUI/Arena");
		Click(Panel + "EditLayout");
		Drop(Arrange + "Heroes/List/HeroPvPSlot(Clone)", Arrange + "Heroes/Arrange/0HeroPvPArrange(Clone)");
		SkillPvPSlot skill = Find(Arrange + "Skills/List").GetComponentsInChildren<SkillPvPSlot>().First(s => s.icon.spriteName == "ITEM_Skill_Metro");
		UICamera.Notify(Find(Arrange + "Skills/Arrange/0SkillPvPArrange(Clone)"), "OnDrop", skill.gameObject);
		Click(Arrange + "Go");
		Assert.True(Game.RunUntil(() => ((List<object>)((J)p["skill"])["use"]).Count == 1));
		Assert.Equal(skill.mSkillConfigData.item_code, ((List<object>)((J)p["skill"])["use"])[0]);
		Find(Panel + "Grid/FALeaderboardCard");
		Click(Panel + "ReadyOrRefresh");
		Click(Panel + "Ready/Opponents/FAOpponentCard/Attack");
		Assert.True(Game.RunUntil(() => EFCamera.instance.activeSceneManager is XCPVPSceneManager s && s.isBattleStart));
		Click("UIRoot/PvPBattleUI/Skills/HeroPvPIcon(Clone)");
		UICamera.Notify(GameObject.Find("Map/Ground"), "OnPress", true);
		UICamera.Notify(GameObject.Find("Map/Ground"), "OnPress", false);
		Find("UIRoot/Pop/PvPResultUIRoot/Result/ReturnHome");
		Assert.True(Game.RunUntil(() => p["fa"] is J fa && fa.ContainsKey("score") && Text("UIRoot/Pop/PvPResultUIRoot/Result/Got") == System.Convert.ToString(fa["score"])));
	}

	[Fact]
	public void TheVectorRaisesTheHerosAttackCureHealsTheOwnHeroAndIceFreezesTheEnemy()
	{
		J rival = Game.Server.PlayerOf("arena-skills-rival");
		rival["nickname"] = "Skills";
		((List<object>)rival["hero_list"]).Add(new J { { "hero_id", 601 }, { "level", 1 }, { "hp", 0 }, { "pvp_pos", 0 }, { "pvp_id", 0 } });
		Score(rival, 13001);
		Score(Game.Server.PlayerOf("arena-skills"), 13000);
		NewPlayer("arena-skills", new[] { 601 }, new[] { 0 }, "6010002", "6010004");
		Game.Click("UIRoot/BuildUI/Arena");
		Click(Panel + "EditLayout");
		Click(Arrange + "Heroes/Arrange/0HeroPvPArrange(Clone)");
		Assert.Equal(COCLocalization.L.IBT_AttackUp + "5%", Find(Arrange + "Heroes/Arrange/0HeroPvPArrange(Clone)/Hero/FormDesp").GetComponent<UILabel>().text);
		SkillPvPSlot ice = Find(Arrange + "Skills/List").GetComponentsInChildren<SkillPvPSlot>().First(s => s.icon.spriteName == "ITEM_Skill_Ice");
		UICamera.Notify(Find(Arrange + "Skills/Arrange/1SkillPvPArrange(Clone)"), "OnDrop", ice.gameObject);
		Click(Arrange + "Go");
		Find(Panel + "Grid/FALeaderboardCard");
		Click(Panel + "ReadyOrRefresh");
		Attack("Skills");
		XCPVPSceneManager scene = null;
		Assert.True(Game.RunUntil(() => (scene = EFCamera.instance.activeSceneManager as XCPVPSceneManager) != null && scene.isBattleStart));
		Hero me = scene.mFriendHeros[0], foe = scene.mEnemyHeros[0];
		Assert.Equal((int)((int)foe.attackComponent.damage * 1.05f), (int)me.attackComponent.damage);
		Assert.Equal((int)((float)me.totalHP * 1.05f), (int)foe.totalHP);
		Assert.True(Game.RunUntil(() => me.curHP < me.totalHP && foe.curHP < foe.totalHP));
		Click("UIRoot/PvPBattleUI/Skills/HeroPvPIcon(Clone)"); // Cure
		UICamera.Notify(me.gameObject, "OnPress", true);
		UICamera.Notify(me.gameObject, "OnPress", false);
		int mine = me.curHP, theirs = foe.curHP, myMost = mine, theirMost = theirs;
		Assert.True(Game.RunUntil(() =>
		{
			myMost = Mathf.Max(myMost, me.curHP);
			theirMost = Mathf.Max(theirMost, foe.curHP);
			return scene.avaterSkillStatus == XCPVPSceneManager.pvpAvaterSkillStatus.Idel;
		}));
		Assert.True(myMost > mine);
		Assert.Equal(theirs, theirMost);
		UICamera.Notify(Find("UIRoot/PvPBattleUI/Skills").transform.GetChild(1).gameObject, "OnClick", null); // Ice
		UICamera.Notify(foe.gameObject, "OnPress", true);
		UICamera.Notify(foe.gameObject, "OnPress", false);
		Assert.True(Game.RunUntil(() => foe.State == EFStateID.STATE_Ice));
		Assert.NotEqual(EFStateID.STATE_Ice, me.State);
	}

	// the player's colosseum: score, tickets, recent battles
	static void Score(J p, int score, int energy = 5, params object[] recent)
	{
		p["fa"] = new J { { "score", score }, { "energy", energy }, { "time", System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600 }, { "recent", recent.ToList() } };
	}

	static string Text(string path)
	{
		return Find(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void AnOpponentOfTheArenaIsAttackedAndTheBattleEndsWithTheScore()
	{
		J foe = Game.Server.PlayerOf("arena-foe");
		foe["nickname"] = "Foe";
		((List<object>)foe["hero_list"]).Add(new J { { "hero_id", 602 }, { "level", 1 }, { "slot_index", 0 }, { "slot_attack_index", 0 }, { "star", 0 }, { "hp", 0 }, { "exp", 0 },
			{ "recover_start_time", 0 }, { "position", -1 }, { "pvp_pos", 0 }, { "pvp_id", 0 } });
		Score(foe, 7010);
		J p = Game.Server.PlayerOf("arena-attacker");
		Score(p, 7000);
		NewPlayer("arena-attacker", new[] { 601 }, new[] { 0 }, "6010001");
		Game.Click("UIRoot/BuildUI/Arena");
		Find(Panel + "Grid/FALeaderboardCard");
		Click(Panel + "ReadyOrRefresh");
		Assert.True(Game.RunUntil(() => Text(Panel + "Ready/Count") == COCLocalization.L.IBT_ATTACKCHANCES + 5));
		Attack("Foe");
		Assert.True(Game.RunUntil(() => EFCamera.instance.activeSceneManager is XCPVPSceneManager s && s.mEnemyHeros.Count == 1 && s.mFriendHeros.Count == 1));
		Assert.Equal(4, System.Convert.ToInt32(((J)p["fa"])["energy"]));
		Assert.True(Game.RunUntil(() => ((XCPVPSceneManager)EFCamera.instance.activeSceneManager).isBattleStart));
		Game.RunUntil(() => false, 0.5f);
		Click("UIRoot/PvPBattleUI/Skills/HeroPvPIcon(Clone)");
		UICamera.Notify(GameObject.Find("Map/Ground"), "OnPress", true);
		UICamera.Notify(GameObject.Find("Map/Ground"), "OnPress", false);
		Assert.True(Game.RunUntil(() => XCItemDataManager.Instance.GetItemCount("6010001") == 0));
		Assert.DoesNotContain((List<object>)p["items"], i => (string)((J)i)["item_code"] == "6010001");
		Click("UIRoot/PvPBattleUI/End");
		Click("/_Global/UI/Dialog/OK");
		Assert.True(Game.RunUntil(() => Text("UIRoot/Pop/PvPResultUIRoot/Result/Got") == "-15"));
		Click("UIRoot/Pop/PvPResultUIRoot/Result/ReturnHome");
		Assert.Equal(7000 - 15, System.Convert.ToInt32(((J)p["fa"])["score"]));
		Assert.True(Game.RunUntil(() => BrareVioManager.instance.currentMode == GameMode.MODE_Build && Game.InBase));
	}

	[Fact]
	public void TheLeaderboardAndRecentBattlesShowAndTicketsAreBoughtWithGems()
	{
		J top = Game.Server.PlayerOf("arena-top");
		top["nickname"] = "Top";
		Score(top, 50000);
		J p = Game.Server.PlayerOf("arena-buyer");
		Score(p, 49000, 0, "[-1,\"" + top["uid"] + "\",\"Top\",-15," + (System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 100) + "]");
		p["gem"] = 25;
		NewPlayer("arena-buyer", new[] { 601 }, new[] { 0 }, "6010001");
		Game.Click("UIRoot/BuildUI/Arena");
		Find(Panel + "Grid/FALeaderboardCard");
		Transform grid = Find(Panel + "Grid").transform;
		Assert.Equal("Top", grid.GetChild(0).Find("Name").GetComponent<UILabel>().text);
		Assert.Equal(new Color(0.4f, 0.8f, 0.4f), grid.GetChild(1).GetComponent<UISprite>().color);
		Assert.Equal("49000", grid.GetChild(1).Find("Score").GetComponent<UILabel>().text);
		UICamera.Notify(grid.GetChild(0).gameObject, "OnClick", null); // the player's pop-up, to visit
		Assert.Equal("Top", Text(Panel + "Popup/Panel/Name"));
		Find(Panel + "Popup/Panel/Grid/Visit");
		Click(Panel + "RecentBattle");
		Assert.Equal("Top", Text(Panel + "Grid/FARecentBattleCard/Name"));
		Assert.Equal("-15", Text(Panel + "Grid/FARecentBattleCard/Score"));
		Assert.Equal("V2-Shield", Find(Panel + "Grid/FARecentBattleCard/Type").GetComponent<UISprite>().spriteName);

		Click(Panel + "ReadyOrRefresh");
		Assert.True(Game.RunUntil(() => Text(Panel + "Ready/Count") == COCLocalization.L.IBT_ATTACKCHANCES + 0));
		Click(Panel + "Ready/BuyTickets");
		Click("UIRoot/Pop/GemPromptBox/UseDiamond/OK");
		Assert.True(Game.RunUntil(() => XCPlayerManager.instance.Player.GetGem() == 15));
		Assert.Equal(5, System.Convert.ToInt32(((J)p["fa"])["energy"]));
		Assert.Equal(15, System.Convert.ToInt32(p["gem"]));
		Click(Panel + "ReadyOrRefresh"); // the gem prompt closed the panel, which the purchase opens again
		Assert.True(Game.RunUntil(() => Text(Panel + "Ready/Count") == COCLocalization.L.IBT_ATTACKCHANCES + 5));
	}

	static string Tip
	{
		get { return EFGlobal.instance.popupTips.GetComponent<UILabel>().text; }
	}

	// a rival of the given score with a hero in the arena; the game starts with the player of a close score, heroes and skills as given, and opens the opponents
	static J ReadyToAttack(string device, int score, int energy, int[] pvpPos)
	{
		J rival = Game.Server.PlayerOf(device + "-rival");
		rival["nickname"] = device;
		((List<object>)rival["hero_list"]).Add(new J { { "hero_id", 601 }, { "level", 1 }, { "hp", 0 }, { "pvp_pos", 0 }, { "pvp_id", 0 } });
		Score(rival, score + 1);
		J p = Game.Server.PlayerOf(device);
		Score(p, score, energy);
		p["gem"] = 5;
		NewPlayer(device, new[] { 601 }, pvpPos, "6010001");
		Game.Click("UIRoot/BuildUI/Arena");
		Find(Panel + "Grid/FALeaderboardCard");
		Click(Panel + "ReadyOrRefresh");
		Attack(device);
		return p;
	}

	[Fact]
	public void NoArenaBattleStartsBeforeAHeroAndAnOwnSkillAreArranged()
	{
		J p = ReadyToAttack("arena-unarranged", 11000, 5, new int[0]);
		Assert.Equal(COCLocalization.L.IBT_PVPNotInit, Text("/_Global/UI/Dialog/Message"));
		Click("/_Global/UI/Dialog/OK");
		Click(Arrange + "Go");
		Assert.Contains(COCLocalization.L.IBT_PVPHeroNotYetTips, Tip);
		Drop(Arrange + "Heroes/List/HeroPvPSlot(Clone)", Arrange + "Heroes/Arrange/0HeroPvPArrange(Clone)");
		Click(Arrange + "Go");
		Assert.Contains(COCLocalization.L.IBT_PVPSkillNotYetTips, Tip);
		UICamera.Notify(Find(Arrange + "Skills/Arrange/0SkillPvPArrange(Clone)"), "OnDrop", Find(Arrange + "Skills/List").transform.GetChild(1).gameObject);
		Click(Arrange + "Go"); // a skill the player has not got
		Find(Panel + "RecentBattle");
		Game.RunUntil(() => false, 1);
		Assert.Empty((List<object>)((J)p["skill"])["use"]);
		Assert.Equal(5, System.Convert.ToInt32(((J)p["fa"])["energy"]));
	}

	[Fact]
	public void WithoutTicketsTheServerRefusesTheAttackAndTicketsNeedGems()
	{
		J p = ReadyToAttack("arena-no-tickets", 12000, 0, new[] { 0 });
		Click("UIRoot/Pop/GemPromptBox/UseDiamond/OK");
		Find("UIRoot/Pop/GemPromptBox/EnterGemShop");
		Assert.Equal(GameMode.MODE_Build, BrareVioManager.instance.currentMode);
		Assert.Equal(0, System.Convert.ToInt32(((J)p["fa"])["energy"]));
		Assert.Equal(5, System.Convert.ToInt32(p["gem"]));
	}
}
