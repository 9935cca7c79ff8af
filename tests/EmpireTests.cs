using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EmpireTests
{
	const string Ui = "UIRoot/Pop/EmpireAndRankUIRoot/", Dialog = "/_Global/UI/Dialog/";

	static MePlayerData Me
	{
		get { return XCPlayerManager.instance.Player; }
	}

	/// <summary>A new player named device with a built empire castle, 52000 gold and what change gives it on the server, in the base.</summary>
	static void Enter(string device, Action<Dictionary<string, object>> change = null)
	{
		Game.Start(device);
		Assert.True(Game.RunUntil(() => Game.InBase));
		Game.Server.Change(Me.GUID, p =>
		{
			var castle = (Dictionary<string, object>)((Dictionary<string, object>)p["builds"])["3"];
			castle["level"] = 1;
			castle["is_complete"] = 1;
			p["gold"] = 52000;
			p["nickname"] = device;
			if (change != null)
				change(p);
		});
		Game.Start(device);
		Assert.True(Game.RunUntil(() => Game.InBase));
	}

	/// <summary>A town center and gold storages that hold 52000 gold.</summary>
	static void Storages(Dictionary<string, object> p)
	{
		var builds = (Dictionary<string, object>)p["builds"];
		((Dictionary<string, object>)builds["1"])["level"] = 5;
		for (int i = 0; i < 9; i++)
			builds[(200 + i).ToString()] = new Dictionary<string, object> { { "build_id", 200 + i }, { "build_type", 4 }, { "position", 38 * 44 + 2 + 4 * i }, { "level", 2 }, { "status", 1 }, { "update_end_time", 0 } };
	}

	/// <summary>Opens the empire panel from the castle's View Empire button, once the last request is answered and a closing panel is gone.</summary>
	static void OpenEmpire()
	{
		Wait();
		int frames = 0;
		Game.RunUntil(() => ++frames > 2 && GameObject.Find("UIRoot/Pop/EmpireAndRankUIRoot") == null, 3f);
		GameObject root = EFCamera.instance.buildSceneManager.empireCastle.transform.Find("BuildingRoot").gameObject;
		UICamera.Notify(root, "OnPress", true);
		UICamera.Notify(root, "OnPress", false);
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/CommomUI/Operates/Grid/BOViewEmpire") != null));
		Game.Click("UIRoot/CommomUI/Operates/Grid/BOViewEmpire");
		Wait();
	}

	/// <summary>Lets the panel's request come back (the guild manager takes one request at a time).</summary>
	static void Wait()
	{
		System.Reflection.FieldInfo locked = typeof(XCGuildManager).GetField("isLocked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		int frames = 0;
		Game.RunUntil(() => ++frames > 15 && !(bool)locked.GetValue(XCGuildManager.instance), 10f);
	}

	static void Type(string path, string text)
	{
		GameObject input = GameObject.Find(Ui + path);
		UICamera.selectedObject = input;
		UICamera.Notify(input, "OnInput", new string('\b', 20) + text);
	}

	static string Text(string path)
	{
		return GameObject.Find(Ui + path).GetComponent<UILabel>().text;
	}

	static T OnServer<T>(Func<Dictionary<string, object>, T> read)
	{
		T v = default(T);
		Game.Server.Change(Me.GUID, p => v = read(p));
		return v;
	}

	[Fact]
	public void APlayerCreatesAnEmpireAtTheCastle()
	{
		Enter("empire-create", Storages);
		OpenEmpire();
		Game.Click(Ui + "Tabs/NoEmpire/CreateEmpire3");
		Type("Create/Name", "Sparta");
		Type("Create/Description", "This is Sparta");
		Game.Click(Ui + "Create/OK");
		Assert.True(Game.RunUntil(() => Me.GuildInfo.HasGuild));
		Assert.Equal("Sparta", Me.GuildInfo.GuildName);
		Assert.Equal(4, Me.GuildInfo.Job);
		Assert.Equal(2000, Me.GetGold());
		Game.Server.ChangeUnion(Me.GUID, u => Assert.Equal("This is Sparta", u["slogan"]));
	}

	/// <summary>Enter(device) as a player who then founds the empire name (the request the create page sends).</summary>
	static void Found(string device, string name, Action<Dictionary<string, object>> change = null)
	{
		Enter(device, change);
		EvtCreateUnion create = new EvtCreateUnion();
		create.setData(name, "", 2, -1);
		WorseAgent.PushMessage(create);
		Assert.True(Game.RunUntil(() => Me.GuildInfo.HasGuild));
	}

	[Fact]
	public void APlayerFindsAnEmpireJoinsItAndLeavesIt()
	{
		Found("empire-join-a", "Athens");
		string a = Me.GUID;
		Enter("empire-join-b");
		OpenEmpire();
		Game.Click(Ui + "Tabs/NoEmpire/SearchEmpire3");
		Type("Search/Name", "Athens");
		Game.Click(Ui + "Search/OK");
		Assert.True(Game.RunUntil(() => Card("SearchClip/Grid", "Athens") != null));
		UICamera.Notify(Card("SearchClip/Grid", "Athens"), "OnClick", null);
		Assert.True(Game.RunUntil(() => Text("Details/Empire/Name") == "Athens" && GameObject.Find(Ui + "Details/Grid/MemberCard") != null));
		Game.Click(Ui + "Details/Empire/Join");
		Assert.True(Game.RunUntil(() => Me.GuildInfo.HasGuild));
		Assert.Equal(1, Me.GuildInfo.Job);
		Game.Server.ChangeUnion(a, u => Assert.Equal(2, ((Dictionary<string, object>)u["members"]).Count));

		OpenEmpire();
		Assert.True(Game.RunUntil(() => GameObject.Find(Ui + "Details/Grid/MemberCard") != null));
		Assert.Equal(COCLocalization.L.IET_LEAVE, Text("Details/Empire/Join/Label"));
		Game.Click(Ui + "Details/Empire/Join");
		Game.Click(Dialog + "OK");
		Assert.True(Game.RunUntil(() => !Me.GuildInfo.HasGuild));
		Game.Server.ChangeUnion(a, u => Assert.Single((Dictionary<string, object>)u["members"]));
	}

	/// <summary>The card in the grid whose name label shows name.</summary>
	static GameObject Card(string grid, string name)
	{
		foreach (Transform t in GameObject.Find(Ui + grid).transform)
			if (t.Find("Name").GetComponent<UILabel>().text == name)
				return t.gameObject;
		return null;
	}

	/// <summary>Founds the empire name as device, lets the new player member join it, then back in device's base; the member's id.</summary>
	static string FoundWithMember(string device, string name, string member)
	{
		Found(device, name);
		string union = Me.GuildInfo.GuildID;
		Enter(member);
		string id = Me.GUID;
		Wait();
		XCGuildManager.instance.JoinGuild(union);
		Assert.True(Game.RunUntil(() => Me.GuildInfo.HasGuild));
		Game.Start(device);
		Assert.True(Game.RunUntil(() => Game.InBase));
		return id;
	}

	[Fact]
	public void TheLeaderEditsTheEmpireAndLevelsItUp()
	{
		Found("empire-edit", "Thebes");
		Game.Server.ChangeUnion(Me.GUID, u => u["star"] = 1200);
		OpenEmpire();
		Assert.True(Game.RunUntil(() => Text("Details/Empire/Stars") == "1200"));
		Assert.Equal(COCLocalization.L.IET_EDIT, Text("Details/Empire/Join/Label"));
		Game.Click(Ui + "Details/Empire/Join");
		Type("Edit/Description", "Seven gates");
		Game.Click(Ui + "Edit/NextReq");
		Game.Click(Ui + "Edit/Save");
		Assert.True(Game.RunUntil(() => Me.GuildInfo.RequirementId == -2));
		Game.Server.ChangeUnion(Me.GUID, u =>
		{
			Assert.Equal("Seven gates", u["slogan"]);
			Assert.Equal(-2, Convert.ToInt32(u["restriction"]));
		});

		OpenEmpire();
		Assert.True(Game.RunUntil(() => Text("Details/Empire/Description") == "Seven gates"));
		Game.Click(Ui + "Details/Empire/Join");
		Game.Click(Ui + "Edit/Levelup");
		Game.Click("UIRoot/Pop/GemPromptBox/UseStar/OK");
		Assert.True(Game.RunUntil(() => Me.GuildInfo.Level == 2));
		Game.Server.ChangeUnion(Me.GUID, u => Assert.Equal(200, u["star"]));
	}

	[Fact]
	public void AnEditRefusedToAnOfficerDemotedMeanwhileLeavesTheEmpiresRequirement()
	{
		string member = FoundWithMember("empire-demoted", "Larissa", "empire-demoted-m"), leader = Me.GUID;
		Action<int> grade = g => Game.Server.ChangeUnion(leader, u => ((Dictionary<string, object>)((Dictionary<string, object>)u["members"])[member])["role_grade"] = g);
		grade(3);
		Game.Start("empire-demoted-m");
		Assert.True(Game.RunUntil(() => Game.InBase));
		int requirement = Me.GuildInfo.RequirementId;
		OpenEmpire();
		Assert.True(Game.RunUntil(() => Text("Details/Empire/Join/Label") == COCLocalization.L.IET_EDIT));
		Game.Click(Ui + "Details/Empire/Join");
		grade(1);
		Game.Click(Ui + "Edit/NextReq");
		Game.Click(Ui + "Edit/Save");
		Wait();
		Assert.Equal(requirement, Me.GuildInfo.RequirementId);
	}

	[Fact]
	public void TheEditPageShowsTheEmpiresBannerAfterReturningFromTheInvitations()
	{
		Found("empire-banner", "Chalcis");
		OpenEmpire();
		Assert.True(Game.RunUntil(() => GameObject.Find(Ui + "Details/Grid/MemberCard") != null));
		Game.Click(Ui + "Details/Empire/Join");
		Game.Click(Ui + "Edit/Invite");
		Wait();
		Game.Click(Ui + "Return");
		Assert.Equal("ES2", GameObject.Find(Ui + "Edit/Banner/Sprite").GetComponent<UISprite>().spriteName);
		Game.Click(Ui + "Edit/Save");
		Wait();
		Game.Server.ChangeUnion(Me.GUID, u => Assert.Equal(2, Convert.ToInt32(u["flag"])));
	}

	[Fact]
	public void TheLeaderPromotesAndKicksAMember()
	{
		string member = FoundWithMember("empire-roles", "Corinth", "empire-roles-m");
		Func<int> grade = () => { int g = 0; Game.Server.ChangeUnion(Me.GUID, u => g = ((Dictionary<string, object>)u["members"]).TryGetValue(member, out object m) ? Convert.ToInt32(((Dictionary<string, object>)m)["role_grade"]) : 0); return g; };
		Game.Server.Change(member, p => p["status"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 2 * 86400 - 60);
		OpenEmpire();
		Assert.True(Game.RunUntil(() => GameObject.Find(Ui + "Details/Grid").transform.childCount == 2));
		const string name = "empire-roles-m";
		Assert.Equal(string.Format(COCLocalization.L.IET_LeftTimeDay, 2), Card("Details/Grid", name).transform.Find("LeftTime").GetComponent<UILabel>().text);
		UICamera.Notify(Card("Details/Grid", name), "OnClick", null);
		Game.Click(Ui + "Popup/Panel/Grid/Promote");
		Assert.True(Game.RunUntil(() => grade() == 2));

		OpenEmpire();
		Assert.True(Game.RunUntil(() => Card("Details/Grid", name) != null));
		Assert.Equal(CocUIUtility.ConvertJob(2), Card("Details/Grid", name).transform.Find("Job").GetComponent<UILabel>().text);
		UICamera.Notify(Card("Details/Grid", name), "OnClick", null);
		Game.Click(Ui + "Popup/Panel/Grid/Kick");
		Game.Click(Dialog + "OK");
		Assert.True(Game.RunUntil(() => grade() == 0));
	}

	[Fact]
	public void AnOfficerImpeachesALeaderAwayForAWeek()
	{
		string member = FoundWithMember("empire-impeach", "Mycenae", "empire-impeach-m"), leader = Me.GUID;
		Game.Server.ChangeUnion(leader, u => ((Dictionary<string, object>)((Dictionary<string, object>)u["members"])[member])["role_grade"] = 3);
		Game.Start("empire-impeach-m");
		Assert.True(Game.RunUntil(() => Game.InBase));
		Game.Server.Change(leader, p => p["status"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 8 * 86400);
		OpenEmpire();
		Assert.True(Game.RunUntil(() => Card("Details/Grid", "empire-impeach") != null));
		UICamera.Notify(Card("Details/Grid", "empire-impeach"), "OnClick", null);
		Game.Click(Ui + "Popup/Panel/Grid/Impeach");
		Assert.True(Game.RunUntil(() => Me.GuildInfo.Job == 4));
		Game.Server.ChangeUnion(leader, u => Assert.Equal(3, Convert.ToInt32(((Dictionary<string, object>)((Dictionary<string, object>)u["members"])[leader])["role_grade"])));
	}

	[Fact]
	public void TheRankingsListTheTopEmpiresAndPlayers()
	{
		Found("empire-rank", "Sparta Rank", p => p["achieve_point"] = 90000);
		Game.Server.ChangeUnion(Me.GUID, u => u["star"] = 90000);
		Game.Click("UIRoot/BuildUI/Rank");
		Assert.True(Game.RunUntil(() => Card("Details/Grid", "Sparta Rank") != null));
		Game.Click(Ui + "Tabs/Rank/TopPlayer2");
		Assert.True(Game.RunUntil(() => Card("Details/Grid", "empire-rank") != null));
		Assert.Equal("Sparta Rank", Card("Details/Grid", "empire-rank").transform.Find("Empire").GetComponent<UILabel>().text);
		Wait();
		Game.Click(Ui + "Tabs/Rank/TopEmpireAvtiev2");
		Assert.True(Game.RunUntil(() => Card("Details/Grid", "Sparta Rank") != null));
		Assert.Equal(1, XCPlayerManager.instance.actieveRank.Find(r => r.GuildName == "Sparta Rank").Rank);
	}

	[Fact]
	public void TheChallengeTabListsTheRankedPlayersWhoAreChallengedFromTheirCardAndLogged()
	{
		Dictionary<string, object> rival = Game.Server.PlayerOf("empire-challenge-d");
		rival["achieve_point"] = 99990;
		rival["nickname"] = "empire-challenge-d";
		Enter("empire-challenge", p => p["achieve_point"] = 99991);
		Game.Click("UIRoot/BuildUI/Rank");
		Wait();
		Game.Click(Ui + "Tabs/Rank/TopChallenge2");
		Assert.Equal(COCLocalization.L.IET_TAB_EMPIRECHALLENGE, Text("Tabs/Rank/TopChallenge2/Label"));
		Assert.True(Game.RunUntil(() => Card("Details/Grid", "empire-challenge-d") != null));
		Assert.False(Card("Details/Grid", "empire-challenge").transform.Find("Challenge").gameObject.activeSelf);
		UICamera.Notify(Card("Details/Grid", "empire-challenge-d").transform.Find("Challenge").gameObject, "OnClick", null);
		Game.Click(Dialog + "OK");
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/BattleUI/NormalAndSingle/End") != null && !EFGameManager.instance.isLock));
		Assert.Equal(rival["uid"], XCPlayerManager.instance.Opponent.GUID);
		Game.Click("UIRoot/BattleUI/NormalAndSingle/End");
		Game.Click(Dialog + "OK");
		Assert.True(Game.RunUntil(() =>
		{
			if (GameObject.Find("UIRoot/Pop/ResultUIRoot/ReturnHome") != null && CloudFadeUI.instance.animEndDelegate == null)
				Game.Click("UIRoot/Pop/ResultUIRoot/ReturnHome");
			return Game.InBase && BrareVioManager.instance.currentMode == GameMode.MODE_Build && !EFGameManager.instance.isLock;
		}));

		Game.Click("UIRoot/BuildUI/Rank");
		Wait();
		Game.Click(Ui + "Tabs/Rank/TopChallenge2");
		Wait();
		Game.Click(Ui + "Details/TopList/TopChallenge/Log");
		Assert.True(Game.RunUntil(() => GameObject.Find(Ui + "Details/Grid/ChallengeLogCard") != null));
		Assert.Equal("empire-challenge", Text("Details/Grid/ChallengeLogCard/Attack/Name"));
		Assert.Equal("empire-challenge-d", Text("Details/Grid/ChallengeLogCard/Defence/Name"));
	}

	[Fact]
	public void EmpireTasksAreClaimedChangedAndBought()
	{
		Found("empire-task", "Argos");
		Assert.True(Game.RunUntil(() => OnServer(p => p.ContainsKey("union_tasks") && ((Dictionary<string, object>)p["union_tasks"]).ContainsKey("list"))));
		Game.Server.Change(Me.GUID, p =>
		{
			var list = (List<object>)((Dictionary<string, object>)p["union_tasks"])["list"];
			((Dictionary<string, object>)list[0])["id"] = 0x110100;
			((Dictionary<string, object>)list[0])["value"] = 3;
			((Dictionary<string, object>)list[1])["id"] = 0x120200;
		});
		Game.Server.ChangeUnion(Me.GUID, u => u["star"] = 150);
		Game.Start("empire-task");
		Assert.True(Game.RunUntil(() => Game.InBase));
		OpenEmpire();
		Game.Click(Ui + "Tabs/Joined/EmpireTask3");
		Func<Transform> grid = () => GameObject.Find(Ui + "Task/Grid").transform;
		Assert.True(Game.RunUntil(() => grid().childCount == 4));
		Assert.Equal("3/3", grid().GetChild(0).Find("Progress/Num").GetComponent<UILabel>().text);
		Assert.Equal("5", grid().GetChild(0).Find("Reward/Score").GetComponent<UILabel>().text);
		Wait();
		Game.Click(Ui + "Task/Grid/TaskCard/Claim");
		Func<int, int> state = i => OnServer(p => Convert.ToInt32(((Dictionary<string, object>)((List<object>)((Dictionary<string, object>)p["union_tasks"])["list"])[i])["state"]));
		Assert.True(Game.RunUntil(() => state(0) == 2));
		Assert.Equal(5, OnServer(p => Convert.ToInt32(p["star"])));
		Assert.Equal(5, OnServer(p => Convert.ToInt32(p["event_score"])));

		UICamera.Notify(grid().GetChild(1).Find("Change").gameObject, "OnClick", null);
		Game.Click("UIRoot/Pop/GemPromptBox/UseDiamond/OK");
		Assert.True(Game.RunUntil(() => Me.GetGem() == 490 && OnServer(p => Convert.ToInt32(p["gem"])) == 490));
		Assert.True(Game.RunUntil(() => grid().childCount == 4 && grid().GetChild(1).Find("Change/Gem").GetComponent<UILabel>().text == "20"));
		UICamera.Notify(grid().GetChild(2).Find("BuyByPep").gameObject, "OnClick", null);
		Game.Click("UIRoot/Pop/GemPromptBox/UseStar/OK");
		Assert.True(Game.RunUntil(() => state(2) == 0));
		Game.Server.ChangeUnion(Me.GUID, u => Assert.Equal(115, u["star"]));
	}

	[Fact]
	public void ATaskBoughtWithGoldCostsTheGoldItShowsOnce()
	{
		Found("empire-taskgold", "Naxos", Storages);
		OpenEmpire();
		Game.Click(Ui + "Tabs/Joined/EmpireTask3");
		Assert.True(Game.RunUntil(() => GameObject.Find(Ui + "Task/Grid").transform.childCount == 4));
		Transform card = GameObject.Find(Ui + "Task/Grid").transform.GetChild(2);
		Assert.Equal("20000", card.Find("BuyByGold/Num").GetComponent<UILabel>().text);
		UICamera.Notify(card.Find("BuyByGold").gameObject, "OnClick", null);
		Game.Click(Dialog + "OK");
		Assert.True(Game.RunUntil(() => OnServer(p => Convert.ToInt32(((Dictionary<string, object>)((List<object>)((Dictionary<string, object>)p["union_tasks"])["list"])[2])["state"])) == 0));
		Assert.Equal(32000, Me.GetGold());
		Assert.Equal(32000, OnServer(p => Convert.ToInt32(p["gold"])));
	}

	[Fact]
	public void TheLeaderRaisesAnEmpireTechnology()
	{
		Found("empire-tech", "Delphi");
		Game.Server.ChangeUnion(Me.GUID, u =>
		{
			u["level"] = 2;
			u["power_score"] = 1000;
			u["contributes"] = 600;
		});
		Game.Start("empire-tech");
		Assert.True(Game.RunUntil(() => Game.InBase));
		OpenEmpire();
		Assert.True(Game.RunUntil(() => Text("Details/Empire/Level") == "2"));
		Game.Click(Ui + "Tabs/Joined/EmpireTeck");
		Assert.Equal("500", Text("TeckPanel/Info/NeedPep"));
		Game.Click(Ui + "TeckPanel/Info/LevelUp");
		Game.Click(Dialog + "OK");
		Assert.True(Game.RunUntil(() => Text("TeckPanel/Info/Level") == "Lv.1"));
		Game.Server.ChangeUnion(Me.GUID, u =>
		{
			Assert.Equal(1, Convert.ToInt32(((Dictionary<string, object>)u["skill"])[((int)EmpireTeckType.TeckFood).ToString()]));
			Assert.Equal(100, u["contributes"]);
		});
	}

	[Fact]
	public void AMemberDonatesGoldToTheEmpire()
	{
		Found("empire-donate", "Megara", Storages);
		OpenEmpire();
		Game.Click(Ui + "Tabs/Joined/EmpireShop");
		Game.Click(Ui + "Shop/DonateGold");
		Type("Shop/Donate/Input", "5\n");
		Game.Click(Ui + "Shop/Donate/Donate4");
		Game.Click(Dialog + "OK");
		Assert.True(Game.RunUntil(() => Text("Shop/MyDonate") == "50000"));
		Assert.Equal(2000, Me.GetGold());
		Game.Server.ChangeUnion(Me.GUID, u => Assert.Equal(50000, u["contributes"]));
		Assert.Equal(2000, OnServer(p => Convert.ToInt32(p["gold"])));
	}

	[Fact]
	public void TheLeaderStocksTheEmpireShopAndBuysFromIt()
	{
		Found("empire-shop", "Eretria");
		Game.Server.ChangeUnion(Me.GUID, u =>
		{
			u["contributes"] = 150;
			((Dictionary<string, object>)((Dictionary<string, object>)u["members"])[Me.GUID])["contribute"] = 60;
		});
		Game.Start("empire-shop");
		Assert.True(Game.RunUntil(() => Game.InBase));
		OpenEmpire();
		Game.Click(Ui + "Tabs/Joined/EmpireShop");
		Assert.True(Game.RunUntil(() => GameObject.Find(Ui + "Shop/Grid/10") != null));
		Game.Click(Ui + "Shop/Grid/10/Unlock");
		Game.Click(Dialog + "OK");
		Assert.True(Game.RunUntil(() => Text("Shop/EmpireDonate") == "50"));
		Game.Click(Ui + "Shop/Grid/10/Buy");
		Game.Click(Dialog + "OK");
		Assert.True(Game.RunUntil(() => Text("Shop/MyDonate") == "10"));
		Assert.Equal(string.Format(COCLocalization.L.IET_LeftEmpireShopNumber, 4), Text("Shop/Grid/10/Left"));
		Game.Server.ChangeUnion(Me.GUID, u => Assert.Equal(4, Convert.ToInt32(((Dictionary<string, object>)u["shop"])["6054"])));
		Assert.True(OnServer(p => ((List<object>)p["items"]).Exists(i => (string)((Dictionary<string, object>)i)["item_code"] == "3020001")));
	}

	[Fact]
	public void AMemberTakesAGiftOfTheEmpire()
	{
		Found("empire-gift", "Olympia");
		Game.Server.ChangeUnion(Me.GUID, u => u["gifts"] = new List<object> { new Dictionary<string, object> { { "id", 7 }, { "sender", Me.GUID },
			{ "rewards", new Dictionary<string, object> { { "gem", 5 } } }, { "count", 3 }, { "expiry", DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600 }, { "takers", new List<object>() } } });
		OpenEmpire();
		Game.Click(Ui + "Tabs/Joined/EmpireShop");
		Assert.True(Game.RunUntil(() => GameObject.Find(Ui + "Shop/Grid/00") != null));
		Game.Click(Ui + "Shop/Grid/00/Get");
		Assert.True(Game.RunUntil(() => GameObject.Find(Ui + "Shop/GiftDetail") != null));
		Assert.Equal("x5", Text("Shop/GiftDetail/Normal/Gem/Num"));
		Assert.Equal(505, OnServer(p => Convert.ToInt32(p["gem"])));
		Assert.True(Game.RunUntil(() => Me.GetGem() == 505));
	}

	[Fact]
	public void TheLeaderInvitesARankedPlayer()
	{
		Enter("empire-invite-t", p => p["achieve_point"] = 99999);
		Found("empire-invite", "Tiryns", p => p["achieve_point"] = 99998);
		Game.Click("UIRoot/BuildUI/Rank");
		Assert.True(Game.RunUntil(() => Card("Details/Grid", "Tiryns") != null));
		Game.Click(Ui + "Tabs/Rank/TopPlayer2");
		Assert.True(Game.RunUntil(() => Card("Details/Grid", "empire-invite-t") != null));
		UICamera.Notify(Card("Details/Grid", "empire-invite-t"), "OnClick", null);
		Game.Click(Ui + "Popup/Panel/Grid/Invite");
		Assert.True(Game.RunUntil(() => Game.Server.PlayerOf("empire-invite-t").TryGetValue("mails", out object mails)
			&& ((List<object>)mails).Exists(m => ((Dictionary<string, object>)m)["name"] as string == "Tiryns")));
	}

	static string Tip
	{
		get { return EFGlobal.instance.popupTips.GetComponent<UILabel>().text; }
	}

	[Fact]
	public void AnEmpireWithoutEnoughStarsDoesNotLevelUp()
	{
		Found("empire-nostar", "Pylos");
		OpenEmpire();
		Assert.True(Game.RunUntil(() => Text("Details/Empire/Stars") == "0"));
		Game.Click(Ui + "Details/Empire/Join");
		Game.Click(Ui + "Edit/Levelup");
		Assert.Equal(string.Format(COCLocalization.L.IET_DLG_LEVELUP_NEEDSTAR, 1000), EFGlobal.instance.dialogUI.m_Message.text);
		Game.Server.ChangeUnion(Me.GUID, u => Assert.Equal(1, u["level"]));
	}

	[Fact]
	public void ALeaderWhoDismissedTheEmpireWaitsBeforeFoundingAnother()
	{
		Found("empire-wait", "Elis", Storages);
		OpenEmpire();
		Assert.True(Game.RunUntil(() => GameObject.Find(Ui + "Details/Grid/MemberCard") != null));
		Game.Click(Ui + "Details/Empire/Join");
		Game.Click(Ui + "Edit/Dismiss");
		Game.Click(Dialog + "OK");
		Assert.True(Game.RunUntil(() => !Me.GuildInfo.HasGuild && OnServer(p => p.ContainsKey("union_left_ts"))));
		OpenEmpire();
		Game.Click(Ui + "Tabs/NoEmpire/CreateEmpire3");
		Type("Create/Name", "Elis");
		Game.Click(Ui + "Create/OK");
		Assert.Contains(COCLocalization.L.MSG_JOINEMPIREWAIT.Substring(COCLocalization.L.MSG_JOINEMPIREWAIT.IndexOf('}') + 1), Tip);
		Assert.Equal(52000, Me.GetGold());
	}

	[Fact]
	public void AnInvitationAcceptedWithinADayOfLeavingWaits()
	{
		Enter("empire-rejoin", p => p["union_left_ts"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 7200);
		string me = Me.GUID;
		Found("empire-rejoin-a", "Samos");
		string leader = Me.GUID;
		EvtSendUnionMail invite = new EvtSendUnionMail();
		invite.setData(me);
		WorseAgent.PushMessage(invite);
		Assert.True(Game.RunUntil(() => Game.Server.PlayerOf("empire-rejoin").ContainsKey("mails")));
		Game.Start("empire-rejoin");
		Assert.True(Game.RunUntil(() => Game.InBase && XCPlayerManager.instance.mails.Count == 1));
		Game.Click("UIRoot/BuildUI/Empire");
		Assert.True(Game.RunUntil(() => GameObject.Find(Ui + "Tabs/Mail/2-Inbox2") != null));
		Game.Click(Ui + "Tabs/Mail/2-Inbox2");
		Assert.True(Game.RunUntil(() => GameObject.Find(Ui + "BattleLogClip/Grid/card 00") != null));
		Wait();
		Game.Click(Ui + "BattleLogClip/Grid/card 00/Accept");
		Assert.True(Game.RunUntil(() => Tip.Contains(COCLocalization.L.MSG_JOINEMPIREWAIT.Substring(COCLocalization.L.MSG_JOINEMPIREWAIT.IndexOf('}') + 1))));
		Assert.False(Me.GuildInfo.HasGuild);
		Game.Server.ChangeUnion(leader, u => Assert.Single((Dictionary<string, object>)u["members"]));
	}

	[Fact]
	public void AMemberCannotRaiseATechnology()
	{
		string member = FoundWithMember("empire-notech", "Sicyon", "empire-notech-m");
		Game.Start("empire-notech-m");
		Assert.True(Game.RunUntil(() => Game.InBase));
		OpenEmpire();
		Game.Click(Ui + "Tabs/Joined/EmpireTeck");
		Game.Click(Ui + "TeckPanel/Info/LevelUp");
		Assert.Contains(COCLocalization.L.IET_NoAuthority, Tip);
		Game.Server.ChangeUnion(member, u => Assert.Empty((Dictionary<string, object>)u["skill"]));
	}
}
