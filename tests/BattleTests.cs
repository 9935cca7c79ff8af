using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using J = System.Collections.Generic.Dictionary<string, object>;

public class BattleTests
{
	const string Choose = "UIRoot/Pop/BattleChooseUI/", UI = "UIRoot/BattleUI/", Result = "UIRoot/Pop/ResultUIRoot/Result", Reward = "UIRoot/Pop/ResultUIRoot/Reward/Content/";
	// server troop ids: footman, meteor, rage and tornado spells
	const long Footman = 2, Meteor = 129, Rage = 131, Tornado = 132;

	static XCBattleSceneManager Scene
	{
		get { return EFCamera.instance.activeSceneManager as XCBattleSceneManager; }
	}

	static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	static string Tip
	{
		get { return EFGlobal.instance.popupTips.GetComponent<UILabel>().text; }
	}

	static long N(J p, string key)
	{
		return System.Convert.ToInt64(p[key]);
	}

	static long Now
	{
		get { return System.DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
	}

	// a player on the server with its achieve points (the search matches players of close points), changed as given
	static J Player(string device, int points, System.Action<J> change = null)
	{
		J p = Game.Server.PlayerOf(device);
		p["achieve_point"] = (long)points;
		change?.Invoke(p);
		return p;
	}

	// the game starts with that player and enters its base
	static J Play(string device, int points, System.Action<J> change = null)
	{
		J p = Player(device, points, change);
		Game.Start(device);
		Assert.True(Game.RunUntil(() => Home));
		return p;
	}

	// an attacker's army camps hold the troops (id, number pairs); it has 100 gold
	static System.Action<J> Army(params long[] troops)
	{
		return p =>
		{
			((J)p["tr"])["c"] = troops.Cast<object>().ToList();
			p["gold"] = 100L;
		};
	}

	static void Build(J p, int id, int type, int position)
	{
		((J)p["builds"])[id.ToString()] = new J { { "build_id", id }, { "build_type", type }, { "position", position }, { "level", 1 }, { "status", 1 }, { "update_end_time", 0 } };
	}

	static void NoEnergy(J p)
	{
		p["sp"] = new J { { "ecu", 0L }, { "lrt", Now }, { "nml", "" }, { "hrd", "" } };
	}

	static bool Home
	{
		get { return Game.InBase && BrareVioManager.instance.currentMode == GameMode.MODE_Build && !EFGameManager.instance.isLock; }
	}

	static bool InBattle
	{
		get { return Scene != null && GameObject.Find(UI + "Troops/Grid") != null && Scene.townCenter != null && !EFGameManager.instance.isLock; }
	}

	static void Find()
	{
		Game.Click("UIRoot/BuildUI/Battle");
		Game.Click(Choose + "Multi/Grid/Find");
		Assert.True(Game.RunUntil(() => InBattle));
	}

	static SoldierCard_Camp Card(int index)
	{
		return GameObject.Find(UI + "Troops/Grid").transform.GetChild(index).GetComponent<SoldierCard_Camp>();
	}

	// selects a card and taps the ground (or a map object) times
	static void Deploy(int card, int times, GameObject on = null)
	{
		UICamera.Notify(Card(card).gameObject, "OnClick", null);
		on = on ?? GameObject.Find("Map/Ground");
		for (int i = 0; i < times; i++)
		{
			UICamera.Notify(on, "OnPress", true);
			UICamera.Notify(on, "OnPress", false);
			Game.RunUntil(() => false, 0.1f);
		}
	}

	static void EndBattle()
	{
		Game.Click(UI + "NormalAndSingle/End");
		Game.Click("/_Global/UI/Dialog/OK");
		Assert.True(Game.RunUntil(() => GameObject.Find(Result) != null));
	}

	// the result's button answers once the server has the battle's end: the player taps until it does
	static void ReturnHome()
	{
		Assert.True(Game.RunUntil(() =>
		{
			if (CloudFadeUI.instance.animEndDelegate == null)
				Game.Click("UIRoot/Pop/ResultUIRoot/ReturnHome");
			return Home;
		}));
	}

	static string Storage(J p)
	{
		return string.Join(",", (List<object>)((J)p["tr"])["c"]);
	}

	[Fact]
	public void TheBattleButtonOpensTheMenuWithTheSearchCostTheEnergyAndTheStages()
	{
		Play("battle-menu", 0);
		Game.Click("UIRoot/BuildUI/Battle");
		Assert.Equal(EFUtility.GetMatchCost(1).ToString(), Text(Choose + "Multi/Grid/Find/Cost"));
		Assert.Equal("10/10", Text(Choose + "Multi/Single/Energy"));
		Assert.Equal("0/18", Text(Choose + "Multi/Single/Star"));
		SinglePlayStageCard[] stages = GameObject.Find(Choose + "Multi/Single/Map/Stages").GetComponentsInChildren<SinglePlayStageCard>();
		Assert.Equal(new[] { true, false, false }, stages.Select(s => s.m_UnlockObject.activeSelf));

		Game.Click(Choose + "Close");
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/Pop/BattleChooseUI") == null));
	}

	[Fact]
	public void FindingAnOpponentPaysTheSearchAndShowsTheirBaseAndNextFindsAnother()
	{
		J opponent = Player("battle-find-d", 3000);
		Play("battle-find", 3000, Army(Footman, 5));
		int cost = EFUtility.GetMatchCost(1);
		Find();
		Assert.Equal(opponent["uid"], XCPlayerManager.instance.Opponent.GUID);
		Assert.Equal(100 - cost, XCPlayerManager.Me.GetGold());
		Assert.Contains(Scene.GetBattleBuildingList(), b => b.objectID == EFObjectID.BID_Hut);
		Assert.Equal("X5", Card(0).m_Count.text);

		string battle = XCPlayerManager.instance.battleData.BattleID;
		Game.Click(UI + "Normal/Next");
		Assert.True(Game.RunUntil(() => InBattle && XCPlayerManager.instance.battleData.BattleID != battle));
		Assert.Equal(100 - 2 * cost, XCPlayerManager.Me.GetGold());
	}

	[Fact]
	public void DeployedTroopsSpellsAndHeroesAttackTheBaseWhileItsTowerShootsBack()
	{
		J opponent = Player("battle-deploy-d", 4000, p => Build(p, 9, 14, 15 * 44 + 20));
		Play("battle-deploy", 4000, p =>
		{
			Army(Footman, 3, Tornado, 1)(p);
			Build(p, 7, 11, 26 * 44 + 28);
			((List<object>)p["hero_list"]).Add(new J { { "hero_id", 601 }, { "level", 1 }, { "slot_index", 0 }, { "slot_attack_index", 1 }, { "star", 0 }, { "hp", 0 },
				{ "exp", 0 }, { "recover_start_time", 0 }, { "position", -1 } });
		});
		Assert.True(Game.RunUntil(() => EFCamera.instance.buildSceneManager.shrine.heroStateDict[EFObjectID.HID_Centurion].isHealth));
		Find();
		Deploy(0, 2);
		Assert.Equal("X1", Card(0).m_Count.text);
		Assert.Equal(2, Scene.aliveArmyCount);
		Assert.True(Game.RunUntil(() => N(opponent, "attacked_until") > 0));
		// the attack lasts as long as the server holds the defender
		Assert.InRange(N(opponent, "attacked_until") - Now - EFGameManager.instance.GetBattleCountDownTime(), -2, 2);

		EFBuilding center = Scene.townCenter;
		Deploy(2, 1, center.gameObject);
		Assert.True(Game.RunUntil(() => center.curHP < center.totalHP));
		Assert.True(Game.RunUntil(() => Scene.aliveArmyCount < 2 && Text(UI + "Damage/Percent") != "0%", 60));

		int damage = Scene.overallDamageRatio;
		Deploy(1, 1);
		Assert.Single(Object.FindObjectsOfType<Hero>());
		Assert.True(Game.RunUntil(() => Scene.overallDamageRatio > damage, 60));
		EndBattle();
	}

	[Fact]
	public void AMeteorCastOnABuildingDamagesItAndIsUsedButOnOpenGroundIsRefused()
	{
		Player("battle-meteor-d", 5000);
		J me = Play("battle-meteor", 5000, Army(Footman, 1, Meteor, 2));
		Find();
		Deploy(1, 1);
		Assert.Contains(COCLocalization.L.SCM_INVALIDCAST, Tip);
		Assert.Equal("X2", Card(1).m_Count.text);

		EFBuilding hut = Scene.GetBattleBuildingList().First(b => b.objectID == EFObjectID.BID_Hut);
		Deploy(1, 1, hut.gameObject);
		Assert.Equal("X1", Card(1).m_Count.text);
		Assert.True(Game.RunUntil(() => hut.curHP < hut.totalHP));
		Deploy(1, 1, hut.gameObject);
		Assert.True(Game.RunUntil(() => Text(UI + "Damage/Percent") != "0%"));
		EndBattle();
		ReturnHome();
		Assert.Equal("2,1", Storage(me));
	}

	[Fact]
	public void RageCastOnOnesTroopsSpeedsThemUpButWhereNoneStandIsRefusedAndTheBattleEndsOnceTheyFall()
	{
		Player("battle-rage-d", 8500, p =>
		{
			Build(p, 9, 24, 29 * 44 + 17);
			((J)((J)p["builds"])["9"])["resource_type"] = (int)Resource.RESOURCE_Food;
			((J)((J)p["builds"])["9"])["resource_num"] = 500;
		});
		J me = Play("battle-rage", 8500, Army(Footman, 1, Rage, 1));
		Find();
		Deploy(1, 1);
		Assert.Contains(COCLocalization.L.SCM_INVALIDCAST, Tip);
		Assert.Equal("X1", Card(1).m_Count.text);

		Deploy(0, 1);
		Footman footman = Object.FindObjectsOfType<Footman>().Single();
		Deploy(1, 1);
		Assert.False(Card(1).m_Count.gameObject.activeSelf);
		Assert.True(Game.RunUntil(() => footman.GetComponent<ValvaTix.RageState>() != null));
		Assert.Equal(1.3f, footman.moveSpeed, 3);
		Assert.True(Game.RunUntil(() => GameObject.Find(Result) != null, 60)); // the bomb tower's shots
		ReturnHome();
		Assert.Equal("", Storage(me));
	}

	[Fact]
	public void AFilledBombTowerShootsTheTroopsAndSpendsItsAmmunition()
	{
		J opponent = Player("battle-tower-d", 7500, p =>
		{
			Build(p, 9, 24, 29 * 44 + 17);
			((J)((J)p["builds"])["9"])["resource_type"] = (int)Resource.RESOURCE_Food;
			((J)((J)p["builds"])["9"])["resource_num"] = 500;
		});
		Play("battle-tower", 7500, Army(Footman, 3));
		Find();
		BombTower tower = Scene.GetBuildingList().OfType<BombTower>().Single();
		Deploy(0, 3);
		Assert.True(Game.RunUntil(() => tower.mBTData.resourceNum < 500));
		Assert.True(Game.RunUntil(() => Scene.GetArmyList().Any(a => a.curHP < a.totalHP)));
		EndBattle();
		Assert.True(Game.RunUntil(() => N((J)((J)opponent["builds"])["9"], "resource_num") < 500));
	}

	[Fact]
	public void TroopsPassingABombSetItOffAndTheDefenderIsLeftToRepairIt()
	{
		// the bomb lies between where the ground is tapped and the defender's copper mine
		J opponent = Player("battle-bomb-d", 7000, p =>
		{
			Build(p, 9, 702, 29 * 44 + 17);
			((J)((J)p["builds"])["9"])["effect_end_time"] = 1;
		});
		Play("battle-bomb", 7000, Army(Footman, 3));
		Find();
		TrapBase bomb = Scene.GetBuildingList().OfType<TrapBase>().Single();
		Assert.Equal(EFStateID.STATE_Seek, bomb.State);
		Deploy(0, 3);
		Assert.True(Game.RunUntil(() => bomb.State == EFStateID.STATE_Failure));
		EndBattle();
		Assert.True(Game.RunUntil(() => N((J)((J)opponent["builds"])["9"], "effect_end_time") == 0));
	}

	[Fact]
	public void EndingTheAttackShowsItsStarsAndLootAndTheDefenderLosesThem()
	{
		J opponent = Player("battle-end-d", 600);
		J me = Play("battle-end", 600, Army(Footman, 20));
		Find();
		Deploy(0, 20);
		Assert.True(Game.RunUntil(() => Scene.star >= 2, 60));
		int stars = Scene.star, loot = Scene.goldPlundered;
		EndBattle();
		Assert.Equal(COCLocalization.L.IRT_VICTORY, Text(Result + "/Text"));
		Assert.True(Game.RunUntil(() => Text(Result + "/Normal/Gold") == loot.ToString()));
		Assert.Equal(stars, GameObject.Find(Result).GetComponentsInChildren<UISprite>().Count(s => s.name.StartsWith("Star")));
		// the reward of the league of 600 achieve points: 20000 gold and half as much food, in full for three stars, half for two
		Assert.True(Game.RunUntil(() => GameObject.Find(Reward + "Gold") != null));
		Assert.Equal(stars == 3 ? "+20000" : "+10000", Text(Reward + "Gold"));
		Assert.Equal(stars == 3 ? "+10000" : "+5000", Text(Reward + "Food"));
		Assert.Equal(TournamentAssets.Instance.GetRankText(1), Text(Reward + "Rank"));

		ReturnHome();
		Assert.True(loot > 0);
		Assert.Equal(Mathf.Min(XCPlayerManager.Me.GetGoldMax(), 100 - EFUtility.GetMatchCost(1) + loot), XCPlayerManager.Me.GetGold());
		Assert.Equal(1000 - loot, N(opponent, "gold"));
		Assert.True(N(opponent, "shield_end_time") > Now && N(opponent, "attacked_until") == 0);
		Assert.Equal("", Storage(me));
	}

	[Fact]
	public void AnAttackedPlayerTakesRevengeOnTheAttacker()
	{
		J attacker = Player("battle-revenge-a", 0);
		Play("battle-revenge", 0, Army(Footman, 1));
		EFGameManager.instance.AttackPlayerWithID((string)attacker["uid"], null);
		Assert.True(Game.RunUntil(() => InBattle));
		Assert.Equal(EFGameManager.BattleType.AppointBattle, EFGameManager.instance.battleType);
		Assert.Equal(attacker["uid"], XCPlayerManager.instance.Opponent.GUID);
		Deploy(0, 1);
		Assert.True(Game.RunUntil(() => N(attacker, "attacked_until") > 0));
		EndBattle();
		Assert.True(Game.RunUntil(() => N(attacker, "attacked_until") == 0));
	}

	[Fact]
	public void AChallengeOfARankedPlayerUsesOneOfTheDaysChallenges()
	{
		J ranked = Player("battle-challenge-d", 0);
		J me = Play("battle-challenge", 0, Army(Footman, 2));
		EFGameManager.instance.StartChallengeBattle((string)ranked["uid"], false);
		Assert.True(Game.RunUntil(() => InBattle));
		Assert.Equal(ranked["uid"], XCPlayerManager.instance.Opponent.GUID);
		Deploy(0, 1);
		EndBattle();
		Assert.True(Game.RunUntil(() => N((J)me["challenge"], "left") == 4));
	}

	[Fact]
	public void AFriendlyBattleWithAFriendCostsNoTroops()
	{
		J friend = Player("battle-friend-d", 0);
		J me = Play("battle-friend", 0, p => { Army(Footman, 2)(p); p["friends"] = new List<object> { friend["uid"] }; });
		int code = 1;
		EFGameManager.instance.TryBattleAttackPlayerWithID((string)friend["uid"], (c, t) => code = c);
		Assert.True(Game.RunUntil(() => InBattle));
		Assert.Equal(0, code);
		Deploy(0, 2);
		EndBattle();
		ReturnHome();
		Assert.Equal("2,2", Storage(me));
		Assert.Equal(1000, N(friend, "gold"));
	}

	[Fact]
	public void AStageAttackedFromTheMapReportsItsStarsAndLoot()
	{
		J me = Play("battle-stage", 0, Army(Footman, 10));
		Game.Click("UIRoot/BuildUI/Battle");
		Game.Click(Choose + "Multi/Single/Map/Stages/1/SinglePlayStageCard");
		Assert.Equal("500", Text(Choose + "SinglePlayDetail/Gold"));
		Game.Click(Choose + "SinglePlayDetail/Attack");
		Assert.True(Game.RunUntil(() => InBattle));
		Assert.Equal(EFGameManager.BattleType.LocalBattle, EFGameManager.instance.battleType);
		Deploy(0, 10);
		Assert.True(Game.RunUntil(() => GameObject.Find(Result) != null, 60));
		Assert.Equal(COCLocalization.L.IRT_VICTORY, Text(Result + "/Text"));
		Assert.True(Game.RunUntil(() => N(me, "gold") == 600));
		Assert.Equal("3", ((J)me["sp"])["nml"]);
		Assert.True(Game.RunUntil(() => Text(Result + "/Single/Gold") == "500"));

		ReturnHome();
		Game.Click("UIRoot/BuildUI/Battle");
		Assert.Equal("9/10", Text(Choose + "Multi/Single/Energy"));
		Assert.Equal("3/18", Text(Choose + "Multi/Single/Star"));
		Assert.True(GameObject.Find(Choose + "Multi/Single/Map/Stages/2/SinglePlayStageCard").GetComponent<SinglePlayStageCard>().m_UnlockObject.activeSelf);
	}

	[Fact]
	public void EnergyIsBoughtWithGems()
	{
		J me = Play("battle-energy", 0, NoEnergy);
		Game.Click("UIRoot/BuildUI/Battle");
		Assert.Equal("0/10", Text(Choose + "Multi/Single/Energy"));
		Game.Click(Choose + "Multi/Single/BuyEnergy");
		Game.Click("UIRoot/Pop/GemPromptBox/UseDiamond/OK");
		Assert.True(Game.RunUntil(() => Text(Choose + "Multi/Single/Energy") == "10/10"));
		Assert.Equal(490, XCPlayerManager.Me.GetGem());
		Assert.Equal(490, N(me, "gem"));
	}

	[Fact]
	public void ASearchNeedsAnArmyAndGoldOrGemsForTheGap()
	{
		Play("battle-poor", 0);
		Game.Click("UIRoot/BuildUI/Battle");
		Game.Click(Choose + "Multi/Grid/Find");
		Assert.Contains(COCLocalization.L.SCM_NOARMY, Tip);
		Assert.Equal(1000, XCPlayerManager.Me.GetGold());

		Play("battle-poor", 0, p => { Army(Footman, 1)(p); p["gold"] = 4L; });
		Game.Click("UIRoot/BuildUI/Battle");
		Game.Click(Choose + "Multi/Grid/Find");
		Assert.True(GameObject.Find("UIRoot/Pop/GemPromptBox/NeedMoreRes").activeSelf);
		Assert.True(Home);
		Game.Click("UIRoot/Pop/GemPromptBox/NeedMoreRes/Buy");
		Assert.True(Game.RunUntil(() => InBattle));
		Assert.True(XCPlayerManager.Me.GetGem() < 500);
	}

	[Fact]
	public void TroopsLandOnlyBesideTheBuildingsAndOnlyWhileTheyLast()
	{
		Player("battle-land-d", 6000);
		Play("battle-land", 6000, Army(Footman, 1));
		Find();
		Deploy(0, 1, Scene.townCenter.gameObject);
		Assert.Contains(COCLocalization.L.SCM_INVALIDLOCTION, Tip);
		Assert.Equal("X1", Card(0).m_Count.text);
		Deploy(0, 2);
		Assert.Contains(COCLocalization.L.SCM_NOREADYARMY, Tip);
		Assert.Equal(1, Scene.aliveArmyCount);
		EndBattle();
	}

	[Fact]
	public void RevengeChallengeAndFriendlyBattlesAreRefusedWithTheReason()
	{
		string other = (string)Player("battle-refused-d", 0, p => p["shield_end_time"] = Now + 3600)["uid"];
		Play("battle-refused", 0, p => p["challenge"] = new J { { "day", Now / 86400 }, { "left", 0L } });
		EFGameManager game = EFGameManager.instance;
		game.AttackPlayerWithID(other, null);
		Assert.True(Game.RunUntil(() => Tip.Contains(COCLocalization.L.GetString("SCM_NOATTACKFORSHIELD").Split('{')[0])));
		game.StartChallengeBattle(other, false);
		Assert.True(Game.RunUntil(() => Tip.Contains(COCLocalization.L.IBT_ChallengeTips1)));
		int code = 0;
		game.TryBattleAttackPlayerWithID(other, (c, t) => code = c);
		Assert.True(Game.RunUntil(() => code == -1));
		Assert.Contains(COCLocalization.L.MSG_TryBattleErrorCode01, Tip);
		Assert.True(Home);
	}

	[Fact]
	public void StagesOpenInOrderAndWithoutEnergyTheAttackAsksForGems()
	{
		J me = Play("battle-stages", 0, p => { Army(Footman, 1)(p); NoEnergy(p); p["gem"] = 5L; });
		Game.Click("UIRoot/BuildUI/Battle");
		Game.Click(Choose + "Multi/Single/Map/Stages/2/SinglePlayStageCard");
		Assert.True(Game.RunUntil(() => GameObject.Find(Choose + "SinglePlayDetail") == null));
		Game.Click(Choose + "Multi/Single/Map/Stages/1/SinglePlayStageCard");
		Game.Click(Choose + "SinglePlayDetail/Attack");
		Assert.True(GameObject.Find("UIRoot/Pop/GemPromptBox/UseDiamond").activeSelf);
		Game.Click("UIRoot/Pop/GemPromptBox/UseDiamond/OK");
		Game.RunUntil(() => false, 1);
		Assert.Equal("0/10", Text(Choose + "Multi/Single/Energy"));
		Assert.Equal(0, N((J)me["sp"], "ecu"));
		Assert.True(Home);
	}
}
