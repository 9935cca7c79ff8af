using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class FriendTests
{
	const string Panel = "UIRoot/Pop/Friend/";

	static Dictionary<string, object> Player(string device, string name, int ap = 0)
	{
		Dictionary<string, object> p = Game.Server.PlayerOf(device);
		p["nickname"] = name;
		p["achieve_point"] = ap;
		return p;
	}

	static List<object> Friends(Dictionary<string, object> p)
	{
		return p.TryGetValue("friends", out object f) ? (List<object>)f : (List<object>)(p["friends"] = new List<object>());
	}

	static void Befriend(Dictionary<string, object> a, Dictionary<string, object> b)
	{
		Friends(a).Add(b["uid"]);
		Friends(b).Add(a["uid"]);
	}

	static void Enter(string device)
	{
		Game.Start(device);
		Assert.True(Game.RunUntil(() => Game.InBase));
	}

	static string Tip
	{
		get { return EFGlobal.instance.popupTips.GetComponent<UILabel>().text; }
	}

	static string Text(string path)
	{
		return GameObject.Find(path)?.GetComponent<UILabel>().text;
	}

	static void Type(string path, string text)
	{
		UICamera.selectedObject = GameObject.Find(path);
		UICamera.Notify(UICamera.selectedObject, "OnInput", text);
	}

	static void OpenFriends(string card)
	{
		Game.Click("UIRoot/BuildUI/Friends");
		Assert.True(Game.RunUntil(() => GameObject.Find(Panel + "Cards/" + card) != null));
	}

	static string[] Cards(string card)
	{
		return GameObject.Find(Panel + "Cards").transform.Cast<Transform>().Where(t => t.name == card).Select(t => t.Find("Name").GetComponent<UILabel>().text).ToArray();
	}

	[Fact]
	public void TheFriendListShowsTheFriendsAndARequestAcceptedJoinsThem()
	{
		Dictionary<string, object> me = Player("fr-accept", "Me"), bob = Player("fr-accept-bob", "Bob", 50), ann = Player("fr-accept-ann", "Ann", 80);
		Befriend(me, bob);
		bob["status"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 2 * 86400 - 60; // offline since
		me["requests"] = new Dictionary<string, object> { { (string)ann["uid"], 1L } };
		Enter("fr-accept");
		OpenFriends("FriendCard");
		Assert.Equal(new[] { "Bob" }, Cards("FriendCard"));
		Assert.Equal(string.Format(COCLocalization.L.IET_LeftTimeDay, 2), Text(Panel + "Cards/FriendCard/LeftTime"));
		Assert.Equal("1", Text(Panel + "Add/Count"));
		Game.Click(Panel + "Add");
		Assert.True(Game.RunUntil(() => GameObject.Find(Panel + "Cards/FriendRequestCard") != null));
		Assert.Equal(new[] { "Ann" }, Cards("FriendRequestCard"));
		Game.Click(Panel + "Cards/FriendRequestCard/Accept");
		Assert.True(Game.RunUntil(() => GameObject.Find(Panel + "Cards/FriendRequestCard") == null));
		Assert.Contains(ann["uid"], Friends(me));
		Assert.Contains(me["uid"], Friends(ann));
		Game.Click(Panel + "Return");
		Assert.Equal(new[] { "Ann", "Bob" }, Cards("FriendCard"));
	}

	static void SendCode(string code)
	{
		Game.Click("UIRoot/BuildUI/Friends");
		Assert.True(Game.RunUntil(() => Text(Panel + "MyCode")?.Contains("[609900]") == true));
		Game.Click(Panel + "Add");
		GameObject input = GameObject.Find(Panel + "Cards/InvitationCard/Input");
		Assert.True(Game.RunUntil(() => input.GetComponent<UIInput>().enabled)); // a request waits 10 s after the last one (and the game's start)
		Type(Panel + "Cards/InvitationCard/Input", code);
		Game.Click(Panel + "Cards/InvitationCard/Submit");
	}

	[Fact]
	public void AnInviteCodeSendsThatPlayerARequest()
	{
		Dictionary<string, object> me = Player("fr-add", "Me"), bob = Player("fr-add-bob", "Bob");
		Enter("fr-add");
		SendCode((string)bob["invite_code"]);
		Assert.True(Game.RunUntil(() => Tip.Contains(COCLocalization.L.OM_INVREQ_SENT)));
		Assert.True(((Dictionary<string, object>)bob["requests"]).ContainsKey((string)me["uid"]));
		Assert.Empty(GameObject.Find(Panel + "Cards/InvitationCard/Input").GetComponent<UIInput>().text);
	}

	[Fact]
	public void ADeletedFriendLeavesBothLists()
	{
		Dictionary<string, object> me = Player("fr-del", "Me"), bob = Player("fr-del-bob", "Bob");
		Befriend(me, bob);
		Enter("fr-del");
		OpenFriends("FriendCard");
		Game.Click(Panel + "Cards/FriendCard/Delete");
		Game.Click("/_Global/UI/Dialog/OK");
		Assert.True(Game.RunUntil(() => GameObject.Find(Panel + "Cards/FriendCard") == null));
		Assert.Empty(Friends(me));
		Assert.Empty(Friends(bob));
	}

	[Fact]
	public void AFriendsBaseIsVisitedFromTheirCardAndLeftWithReturn()
	{
		Dictionary<string, object> me = Player("fr-visit", "Me"), bob = Player("fr-visit-bob", "Bob", 70);
		Befriend(me, bob);
		Enter("fr-visit");
		OpenFriends("FriendCard");
		Game.Click(Panel + "Cards/FriendCard");
		Assert.Equal("Bob", Text(Panel + "Menu/Grid/Name/lbl"));
		Game.Click(Panel + "Menu/Grid/Visit");
		Assert.True(Game.RunUntil(() => EFCamera.instance.activeSceneManager is XCFriendSceneManager && Text("UIRoot/FriendUI/Name") == "Bob"));
		Assert.Equal("70", Text("UIRoot/FriendUI/Repute"));
		Game.Click("UIRoot/FriendUI/Return");
		Assert.True(Game.RunUntil(() => Game.InBase && !(EFCamera.instance.activeSceneManager is XCFriendSceneManager)));
	}

	// a friend's gift menu, from a town center of level 5
	static void OpenGift(string device, Dictionary<string, object> me, Dictionary<string, object> friend)
	{
		Befriend(me, friend);
		((Dictionary<string, object>)((Dictionary<string, object>)me["builds"])["1"])["level"] = 5;
		Enter(device);
		OpenFriends("FriendCard");
		Game.Click(Panel + "Cards/FriendCard");
		Game.Click(Panel + "Menu/Grid/Gift");
	}

	[Fact]
	public void AGiftToAFriendCostsGemsAndReachesTheirMail()
	{
		Dictionary<string, object> me = Player("fr-gift", "Me", 1000), bob = Player("fr-gift-bob", "Bob");
		OpenGift("fr-gift", me, bob);
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/Pop/SendGiftUI/Gift1") != null));
		Assert.Equal("Bob", Text("UIRoot/Pop/SendGiftUI/Target"));
		Game.Click("UIRoot/Pop/SendGiftUI/Gift1");
		Assert.True(Game.RunUntil(() => Tip.Contains(COCLocalization.L.CT_SendGiftComplete)));
		Assert.Equal(350, XCPlayerManager.instance.Player.GetGem());
		Assert.Equal("350", Text("UIRoot/Pop/SendGiftUI/Gem"));
		Assert.Equal(me["uid"], ((Dictionary<string, object>)((List<object>)bob["mails"]).Single())["send_id"]);

		OpenInbox("fr-gift-bob", true, null);
		Assert.Equal("x1", Text(Card + "/Items/SystemGiftBlock/Count"));
		Game.Click(Card + "/Accept");
		Assert.True(Game.RunUntil(() => ((List<object>)bob["mails"]).Count == 0));
		Assert.InRange(System.Convert.ToInt64(bob["shield_end_time"]) - System.DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 172700, 172800);
	}

	[Fact]
	public void TheServersNewsOpenAtTheBaseAndShowTheOneClicked()
	{
		List<object> news = Game.Server.Board("news");
		long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		foreach ((string title, string content, int weight, long expire) n in new[] { ("Update", "New heroes", 1, now + 3600), ("Sale", "Half price", 2, now + 3600), ("Old", "Gone", 3, now - 1) })
			news.Add(new Dictionary<string, object> { { "msg_guid", n.title }, { "title", n.title }, { "content", n.content }, { "msg_type", 0 }, { "sent_ts", now }, { "display_weight", n.weight }, { "expire_ts", n.expire } });
		try
		{
			Enter("fr-news");
			Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/Pop/Announce/List") != null));
			Game.Click("UIRoot/Pop/Announce/Close");
			Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/Pop/Announce") == null));
			Game.Click("UIRoot/BuildUI/Stretch");
			Game.Click("UIRoot/BuildUI/Extend/News");
			Transform list = GameObject.Find("UIRoot/Pop/Announce/List").transform;
			Assert.Equal(new[] { "Sale", "Update" }, list.Cast<Transform>().Select(t => t.Find("Title").GetComponent<UILabel>().text));
			Assert.Equal("Half price", Text("UIRoot/Pop/Announce/Board/Text"));
			UICamera.Notify(list.GetChild(1).gameObject, "OnClick", null);
			Assert.Equal("New heroes", Text("UIRoot/Pop/Announce/Board/Text"));
		}
		finally
		{
			news.Clear();
		}
	}

	[Fact]
	public void FeedbackIsSentFromTheOptionsAndItsAnswerReadInTheHistory()
	{
		Enter("fr-feedback");
		Game.Click("UIRoot/BuildUI/Option");
		Game.Click("UIRoot/Pop/OptionUI/FeedBack");
		const string Panel = "/_Global/UI/FeedBack/";
		Assert.True(Game.RunUntil(() => GameObject.Find(Panel + "Commit/Input") != null));
		Type(Panel + "Commit/Input", "The wall is gone");
		Game.Click(Panel + "Commit/Submit");
		Assert.True(Game.RunUntil(() => Text("/_Global/UI/Dialog/Message") == COCLocalization.L.MSG_FINISHFEEDBACK));
		Game.Click("/_Global/UI/Dialog/OK");
		Dictionary<string, object> report = Game.Server.Board("reports").Cast<Dictionary<string, object>>().Single(r => (string)r["device_id"] == XCPlayerManager.instance.Player.DT_ID);
		Assert.Equal("The wall is gone", report["reason"]);
		report["deal_result"] = "Rebuilt";
		Game.Click(Panel + "Commit/History");
		Assert.True(Game.RunUntil(() => Text(Panel + "History/Result") == "[00FF00]Rebuilt[-]"));
		Assert.Equal("The wall is gone", Text(Panel + "History/Context"));
		Assert.Single(GameObject.Find(Panel + "History/List").transform.Cast<Transform>());
	}

	[Fact]
	public void TheShareButtonSharesAScreenshotOfTheBase()
	{
		Dictionary<string, object> me = Player("fr-share", "Me");
		((Dictionary<string, object>)((Dictionary<string, object>)me["builds"])["1"])["level"] = 4;
		Enter("fr-share");
		string shot = System.IO.Path.Combine(Application.temporaryCachePath, "share-screenshot.png");
		System.IO.File.Delete(shot);
		Game.Click("UIRoot/BuildUI/Share");
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/ShareUIRoot/Other/Share") != null));
		string text = GameObject.Find("UIRoot/ShareUIRoot/Other/Text").GetComponent<UIInput>().text;
		Assert.EndsWith(string.Format(COCLocalization.L.SHARE_DOWNLOADLINK, "www.share-game.example"), text);
		Game.Click("UIRoot/ShareUIRoot/Other/Share");
		Assert.True(System.IO.File.Exists(shot));
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/ShareUIRoot") == null));
	}

	const string Card = "UIRoot/Pop/EmpireAndRankUIRoot/BattleLogClip/Grid/card 00";

	static Dictionary<string, object> Gold500
	{
		get { return new Dictionary<string, object> { { "msg_guid", "m1" }, { "msg_type", 2 }, { "sent_ts", 1L }, { "reward_reason", "" }, { "content", "Welcome" },
			{ "attach", new List<object> { new Dictionary<string, object> { { "id", 401 }, { "num", 500 } } } }, { "items", new List<object>() } }; }
	}

	// the player, with 200 gold and a hero or not (the bag comes with the first hero), opens the mail (or the mail sent them) in the inbox
	static Dictionary<string, object> OpenInbox(string device, bool hero, Dictionary<string, object> mail)
	{
		Dictionary<string, object> me = Player(device, "Me");
		me["gold"] = 200;
		if (hero)
			((List<object>)me["hero_list"]).Add(new Dictionary<string, object> { { "hero_id", 601 }, { "level", 1 }, { "slot_index", 0 }, { "slot_attack_index", 0 }, { "star", 0 },
				{ "hp", 0 }, { "exp", 0 }, { "recover_start_time", 0 }, { "position", -1 } });
		if (mail != null)
			me["mails"] = new List<object> { mail };
		Enter(device);
		Assert.True(Game.RunUntil(() => XCPlayerManager.instance.mails.Count == 1));
		Game.Click("UIRoot/BuildUI/Empire");
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/Pop/EmpireAndRankUIRoot/Tabs/Mail/2-Inbox2") != null));
		Game.Click("UIRoot/Pop/EmpireAndRankUIRoot/Tabs/Mail/2-Inbox2");
		Assert.True(Game.RunUntil(() => GameObject.Find(Card) != null));
		return me;
	}

	[Fact]
	public void AMailsAttachmentIsAcceptedFromTheInbox()
	{
		Dictionary<string, object> me = OpenInbox("fr-mail", true, Gold500);
		Assert.Equal("Welcome", Text(Card + "/Message"));
		Assert.Equal("x500", Text(Card + "/Items/SystemGiftBlock/Count"));
		Game.Click(Card + "/Accept");
		Assert.True(Game.RunUntil(() => GameObject.Find(Card) == null));
		Assert.Equal(700, XCPlayerManager.instance.Player.GetGold());
		Assert.Equal(700, System.Convert.ToInt32(me["gold"]));
		Assert.Empty((List<object>)me["mails"]);
	}

	[Fact]
	public void AttachmentsWaitForTheFirstHero()
	{
		Dictionary<string, object> me = OpenInbox("fr-mail-nohero", false, Gold500);
		Game.Click(Card + "/Accept");
		Assert.Equal(COCLocalization.L.ITEM_NoHeroHint, Text("/_Global/UI/Dialog/Message"));
		Game.RunUntil(() => false, 0.5f);
		Assert.NotNull(GameObject.Find(Card));
		Assert.Single((List<object>)me["mails"]);
	}

	[Fact]
	public void AnEmpiresInvitationIsReadAndDeclinedInTheInbox()
	{
		Dictionary<string, object> me = OpenInbox("fr-invite", false, new Dictionary<string, object> { { "msg_guid", "i1" }, { "msg_type", 4 }, { "sent_ts", 1L }, { "reward_reason", "" },
			{ "send_id", "x" }, { "send_name", "Bob" }, { "union_id", "u1" }, { "name", "Knights" }, { "exp", 0 }, { "flag", 2 } });
		Assert.Equal("Bob", Text(Card + "/Name"));
		Assert.Equal("Knights", Text(Card + "/Empire"));
		Game.Click(Card + "/Accept");
		Assert.Contains(COCLocalization.L.SCM_REPIRECASTLE, Tip); // the empire castle is still a ruin
		Game.Click(Card + "/Reject");
		Assert.True(Game.RunUntil(() => GameObject.Find(Card) == null && ((List<object>)me["mails"]).Count == 0));
	}

	[Fact]
	public void ARejectedRequestOrOneOverTheLimitMakesNoFriend()
	{
		Dictionary<string, object> me = Player("fr-refuse", "Me"), bob = Player("fr-refuse-bob", "Bob", 9), ann = Player("fr-refuse-ann", "Ann", 8), cat = Player("fr-refuse-cat", "Cat", 7);
		Befriend(me, bob);
		me["requests"] = new Dictionary<string, object> { { (string)ann["uid"], 1L }, { (string)cat["uid"], 1L } };
		Game.Server.Configure("friend_max", "1");
		try
		{
			Enter("fr-refuse");
			OpenFriends("FriendCard");
			Game.Click(Panel + "Add");
			Assert.True(Game.RunUntil(() => Cards("FriendRequestCard").Length == 2));
			Game.Click(Panel + "Cards/FriendRequestCard/Reject");
			Assert.True(Game.RunUntil(() => Cards("FriendRequestCard").SequenceEqual(new[] { "Cat" })));
			Game.Click(Panel + "Cards/FriendRequestCard/Accept");
			Assert.True(Game.RunUntil(() => Tip.Contains(COCLocalization.L.OM_INVI_MAXF)));
			Game.Click(Panel + "Return");
			Assert.Equal(new[] { "Bob" }, Cards("FriendCard"));
			Assert.Equal(new object[] { bob["uid"] }, Friends(me));
			Assert.Empty(Friends(ann));
		}
		finally
		{
			Game.Server.Configure("friend_max", null);
		}
	}

	[Fact]
	public void AnUnknownInviteCodeIsRefused()
	{
		Player("fr-badcode", "Me");
		Enter("fr-badcode");
		SendCode("999999");
		Assert.True(Game.RunUntil(() => Tip.Contains(string.Format(COCLocalization.L.OM_INVI_REQF, 1))));
	}

	[Fact]
	public void AGiftNeedsAchievementPoints()
	{
		Dictionary<string, object> me = Player("fr-gift-ap", "Me", 999), bob = Player("fr-gift-ap-bob", "Bob");
		OpenGift("fr-gift-ap", me, bob);
		Assert.Contains(COCLocalization.L.CT_SendGiftAPWarn, Tip);
		Assert.Null(GameObject.Find("UIRoot/Pop/SendGiftUI"));
	}

	[Fact]
	public void AGiftToAPlayerAboveTheServersHonourLimitIsRefused()
	{
		Dictionary<string, object> me = Player("fr-gift-limit", "Me", 1000), bob = Player("fr-gift-limit-bob", "Bob", 500);
		Game.Server.Configure("gift_ap", "400");
		try
		{
			OpenGift("fr-gift-limit", me, bob);
			Game.Click("UIRoot/Pop/SendGiftUI/Gift1");
			Assert.True(Game.RunUntil(() => Tip.Contains(string.Format(COCLocalization.L.CT_SendGiftFailAP, 400))));
			Assert.Equal(500, XCPlayerManager.instance.Player.GetGem());
			Assert.False(bob.ContainsKey("mails"));
		}
		finally
		{
			Game.Server.Configure("gift_ap", null);
		}
	}

	[Fact]
	public void AGiftTheGemsDoNotCoverIsRefused()
	{
		Dictionary<string, object> me = Player("fr-gift-gem", "Me", 1000), bob = Player("fr-gift-gem-bob", "Bob");
		me["gem"] = 100;
		OpenGift("fr-gift-gem", me, bob);
		Game.Click("UIRoot/Pop/SendGiftUI/Gift1");
		Assert.True(Game.RunUntil(() => Tip.Contains(COCLocalization.L.CT_SendGiftFail)));
		Assert.Equal(100, XCPlayerManager.instance.Player.GetGem());
		Assert.False(bob.ContainsKey("mails"));
	}

	[Fact]
	public void EmptyFeedbackIsNotSent()
	{
		Enter("fr-feedback-empty");
		Game.Click("UIRoot/BuildUI/Option");
		Game.Click("UIRoot/Pop/OptionUI/FeedBack");
		Type("/_Global/UI/FeedBack/Commit/Input", "   ");
		Game.Click("/_Global/UI/FeedBack/Commit/Submit");
		Assert.Equal(COCLocalization.L.MSG_INPUTFEEDBACK, Text("/_Global/UI/Dialog/Message"));
		Game.RunUntil(() => false, 0.5f);
		Assert.DoesNotContain(Game.Server.Board("reports").Cast<Dictionary<string, object>>(), r => (string)r["device_id"] == XCPlayerManager.instance.Player.DT_ID);
	}
}
