using System;
using System.Collections.Generic;
using System.Linq;
using COCLocalization;
using UnityEngine;
using Xunit;
using J = System.Collections.Generic.Dictionary<string, object>;

public class ChatTests
{
	const string Chat = "UIRoot/ChatUI/Window/", Dialog = "/_Global/UI/Dialog/";

	// the player (named as the device) enters the base and opens the chat once its socket has logged in
	static J Enter(string device, Action<J> change = null)
	{
		J p = Game.Server.PlayerOf(device);
		p["nickname"] = device;
		change?.Invoke(p);
		Game.Start(device);
		Assert.True(Game.RunUntil(() => Game.InBase && XCSocketMessageCenter.instance.mStatus == XCSocketMessageCenter.SK_STATUS.normal && GameObject.Find("UIRoot/ChatUI/Show") != null));
		Game.Click("UIRoot/ChatUI/Show");
		return p;
	}

	static void Type(string path, string text)
	{
		GameObject input = GameObject.Find(path);
		UICamera.selectedObject = input;
		UICamera.Notify(input, "OnInput", text + "\n");
	}

	static void Say(string tab, string text)
	{
		Game.Click(Chat + "Tabs/" + tab);
		Type(Chat + "Input", text);
	}

	// the cards of a channel's list, waiting for count of them
	static MsgBase[] Cards(string list, int count)
	{
		Transform t = GameObject.Find(Chat + "Lists/" + list).transform;
		Assert.True(Game.RunUntil(() => t.childCount >= count));
		return t.GetComponentsInChildren<MsgBase>();
	}

	static string Tip
	{
		get { return EFGlobal.instance.popupTips.GetComponent<UILabel>().text; }
	}

	static MsgBase Tap(string list, string name)
	{
		MsgBase card = null;
		Assert.True(Game.RunUntil(() => (card = Cards(list, 1).LastOrDefault(c => c.Message.c1_player_name == name)) != null));
		UICamera.Notify(card.gameObject, "OnPress", true);
		UICamera.Notify(card.gameObject, "OnPress", false);
		return card;
	}

	// the player founds an empire of its name (the empire panel's call) and so enters the empire's channel
	static string Found()
	{
		XCGuildManager.instance.CreateGuild(XCPlayerManager.Me.GetNickName(), "", 1, 0);
		Assert.True(Game.RunUntil(() => XCPlayerManager.Me.GuildInfo.HasGuild && GameObject.Find(Chat + "Tabs/Union") != null));
		return XCPlayerManager.Me.GuildInfo.GuildID;
	}

	// a player whose castle (level 1) houses 10 founds an empire and asks it for troops from the army panel; returns the empire
	static string Request(string device)
	{
		Enter(device, p => { J castle = (J)((J)p["builds"])["3"]; castle["level"] = 1; castle["total_vol"] = 10; });
		string union = Found();
		Game.Click("UIRoot/BuildUI/Army");
		Game.Click("UIRoot/Pop/ArmyUIRoot/Parts/ViewPart/RequestArmy");
		Game.Click("UIRoot/Pop/ArmyUIRoot/Close");
		Assert.True(Game.RunUntil(() => Cards("Union", 1).Any(c => c is MsgSendSoldier)));
		return union;
	}

	// a player with 3 footmen joins the empire (the join call) and taps Donate on the request's card
	static MsgSendSoldier Donate(string device, string union)
	{
		Enter(device, p => ((J)p["tr"])["c"] = new List<object> { 2L, 3L });
		XCGuildManager.instance.JoinGuild(union);
		Assert.True(Game.RunUntil(() => XCPlayerManager.Me.GuildInfo.HasGuild && GameObject.Find(Chat + "Tabs/Union") != null));
		Game.Click(Chat + "Tabs/Union");
		MsgSendSoldier card = null;
		Assert.True(Game.RunUntil(() => (card = Cards("Union", 1).OfType<MsgSendSoldier>().LastOrDefault()) != null));
		UICamera.Notify(card.m_BtnDonate, "OnClick", null);
		return card;
	}

	static void Give()
	{
		UICamera.Notify(GameObject.Find(Chat + "SoldierRequest/Grid").transform.GetChild(0).gameObject, "OnClick", null);
	}

	static int CastleHolds(string device)
	{
		return Convert.ToInt32(((J)((J)Game.Server.PlayerOf(device)["builds"])["3"])["cur_vol"]);
	}

	// a battle shared in the empire's channel (ShareLogUI's message), its card
	static MsgBattleLog Share(string battle, string target, int version)
	{
		XCSocketMessageCenter.instance.SendBattleLogUnion(new EZProtocol.CSBattleLogUnion { battleId = battle, targetName = target, battleType = 1,
			name = XCPlayerManager.Me.GetNickName(), version = version, unionID = XCPlayerManager.Me.GuildInfo.GuildID });
		Game.Click(Chat + "Tabs/Union");
		MsgBattleLog card = null;
		Assert.True(Game.RunUntil(() => (card = Cards("Union", 1).OfType<MsgBattleLog>().LastOrDefault()) != null));
		UICamera.Notify(card.transform.Find("Replay").gameObject, "OnClick", null);
		return card;
	}

	[Fact]
	public void TheChatLogsInAndAWorldTextReachesTheNextPlayer()
	{
		Enter("chat-world-a");
		Say("Global", "hello world");
		Assert.Equal("hello world", Tap("Global", "chat-world-a").m_Message.text);

		Enter("chat-world-b");
		MsgBase card = Tap("Global", "chat-world-a");
		Assert.Equal("hello world", card.m_Message.text);
		Assert.IsType<MsgGlobal>(card);
	}

	[Fact]
	public void APlayerNamedInTheSessionSpeaksUnderTheNameAndFace()
	{
		Game.Start("chat-named");
		Assert.True(Game.RunUntil(() => Game.InBase && GameObject.Find("UIRoot/Pop/InputNameRoot") != null && XCSocketMessageCenter.instance.mStatus == XCSocketMessageCenter.SK_STATUS.normal));
		GameObject.Find("UIRoot/Pop/InputNameRoot/Name").GetComponent<UIInput>().text = "Lion";
		Game.Click("UIRoot/Pop/InputNameRoot/ChangeName");
		Game.Click(Dialog + "OK");
		Assert.True(Game.RunUntil(() => "Lion".Equals(Game.Server.PlayerOf("chat-named")["nickname"]) && GameObject.Find("UIRoot/ChatUI/Show") != null));
		Game.Click("UIRoot/ChatUI/Show");
		Say("Global", "named");
		Tap("Global", "Lion");
		Found();
		Say("Union", "my empire");
		MsgBase card = null;
		Assert.True(Game.RunUntil(() => (card = Cards("Union", 1).Last()).m_Message.text == "my empire"));
		Assert.Equal("Lion", card.m_PlayerName.text);
		Assert.Equal("HeadPic001", card.m_Avatar.spriteName);
	}

	[Fact]
	public void TextsOfTheForceAndTheEmpireReachTheirChannels()
	{
		Enter("chat-force", p => p["power"] = 3L);
		Found();
		Say("Force", "for the force");
		Assert.Equal("for the force", Tap("Force", "chat-force").m_Message.text);
		Say("Union", "for the empire");
		Assert.True(Game.RunUntil(() => Cards("Union", 1).Last().m_Message.text == "for the empire"));
	}

	[Fact]
	public void AWorldVoiceMessagePlaysItsRecordWhenTapped()
	{
		Enter("chat-voice");
		XCSocketMessageCenter.instance.SendGVoiceChatMessage(2, new byte[32000]);
		UIAudioPlayer voice = ((MsgGVoice)Tap("Global", "chat-voice")).m_AudioPlayer;
		Assert.Equal("2\"", voice.m_Time.text);
		Assert.False(voice.HasData);
		UICamera.Notify(voice.gameObject, "OnClick", null);
		AudioSource source = XCChatManager.instance.m_AudioSource;
		Assert.True(Game.RunUntil(() => source.isPlaying));
		Assert.Equal(2f, source.clip.length);
		Assert.Equal("V2-ChatStop", voice.m_Control.spriteName);
		UICamera.Notify(voice.gameObject, "OnClick", null);
		Assert.False(source.isPlaying);
		Assert.Equal("V2-ChatPlay", voice.m_Control.spriteName);
	}

	[Fact]
	public void APrivateTextIsAnsweredFromItsCardWhichAlsoSendsAGiftAndVisitsTheSender()
	{
		J b = Game.Server.PlayerOf("chat-pm-b");
		string a = (string)Enter("chat-pm-a")["uid"];
		CocUIUtility.FilterAndSendPrivateMessage((string)b["uid"], "chat-pm-b", "hi b");
		Cards("Private", 1);

		Enter("chat-pm-b", p => { p["achieve_point"] = 1000L; ((J)((J)p["builds"])["1"])["level"] = 5; });
		Game.Click(Chat + "Tabs/Private");
		Assert.Equal("hi b", Tap("Private", "chat-pm-a").m_Message.text);
		Assert.Equal("chat-pm-a", GameObject.Find(Chat + "Popup/Name").GetComponent<UILabel>().text);
		Game.Click(Chat + "Popup/Buttons/Private");
		Type(Dialog + "Input", "hi a");
		Game.Click(Dialog + "OK");
		MsgBase mine = null;
		Assert.True(Game.RunUntil(() => (mine = Cards("Private", 2).Last()).m_Message.text == "hi a"));
		Assert.Equal(string.Format(L.CT_SendPrivateMessage, "chat-pm-a"), mine.m_PlayerName.text);
		Assert.Equal(a, ((EZProtocol.PrivateChatMessage)mine.Message).g_autor_id);
		Type(Chat + "Input", "again");
		Assert.True(Game.RunUntil(() => Cards("Private", 3).Last().m_Message.text == "again"));

		Tap("Private", "chat-pm-a");
		Game.Click(Chat + "Popup/Buttons/SendGift");
		Assert.Equal("chat-pm-a", GameObject.Find("UIRoot/Pop/SendGiftUI/Target").GetComponent<UILabel>().text);
		Tap("Private", "chat-pm-a");
		Game.Click(Chat + "Popup/Buttons/Visit");
		Assert.True(Game.RunUntil(() => BrareVioManager.instance.currentMode == GameMode.MODE_Friend && !EFGameManager.instance.isLock));
	}

	[Fact]
	public void APrivateTextLeftInItsDialogIsNotSentByTheOkOfTheNextMessage()
	{
		string a = (string)Game.Server.PlayerOf("chat-draft-a")["uid"];
		Enter("chat-draft-b");
		CocUIUtility.FilterAndSendPrivateMessage(a, "chat-draft-a", "hi a");
		Cards("Private", 1);

		Enter("chat-draft-a");
		Game.Click(Chat + "Tabs/Private");
		Tap("Private", "chat-draft-b");
		Game.Click(Chat + "Popup/Buttons/Private");
		GameObject.Find(Dialog + "Input").GetComponent<UIInput>().text = "not yet";
		Game.Click("UIRoot/BuildUI/Option");
		Game.Click("UIRoot/Pop/OptionUI/FeedBack");
		Assert.True(Game.RunUntil(() => GameObject.Find("/_Global/UI/FeedBack/Commit/Submit") != null));
		Game.Click("/_Global/UI/FeedBack/Commit/Submit");
		Assert.Equal(L.MSG_INPUTFEEDBACK, EFGlobal.instance.dialogUI.m_Message.text);
		Game.Click(Dialog + "OK");
		Game.RunUntil(() => false, 1f);

		Enter("chat-draft-b");
		Game.Click(Chat + "Tabs/Private");
		Assert.DoesNotContain(Cards("Private", 1), c => c.Message.c1_player_name == "chat-draft-a");
	}

	[Fact]
	public void ABattleSharedInTheEmpireIsReplayedFromItsCard()
	{
		Game.Server.PlayerOf("chat-replay-d")["achieve_point"] = 9000L;
		Enter("chat-replay", p => { p["achieve_point"] = 9000L; p["gold"] = 100L; ((J)p["tr"])["c"] = new List<object> { 2L, 1L }; });
		Found();
		Game.Click("UIRoot/BuildUI/Battle");
		Game.Click("UIRoot/Pop/BattleChooseUI/Multi/Grid/Find");
		Assert.True(Game.RunUntil(() => GameObject.Find("UIRoot/BattleUI/Troops/Grid") != null && !EFGameManager.instance.isLock));
		string battle = XCPlayerManager.instance.battleData.BattleID, target = XCPlayerManager.instance.Opponent.GetNickName();
		UICamera.Notify(GameObject.Find("UIRoot/BattleUI/Troops/Grid").transform.GetChild(0).gameObject, "OnClick", null);
		UICamera.Notify(GameObject.Find("Map/Ground"), "OnPress", true);
		UICamera.Notify(GameObject.Find("Map/Ground"), "OnPress", false);
		Game.Click("UIRoot/BattleUI/NormalAndSingle/End");
		Game.Click(Dialog + "OK");
		Assert.True(Game.RunUntil(() =>
		{
			if (CloudFadeUI.instance.animEndDelegate == null && GameObject.Find("UIRoot/Pop/ResultUIRoot/ReturnHome") != null)
				Game.Click("UIRoot/Pop/ResultUIRoot/ReturnHome");
			return Game.InBase && BrareVioManager.instance.currentMode == GameMode.MODE_Build && !EFGameManager.instance.isLock;
		}));

		MsgBattleLog card = Share(battle, target, ValvaTix.Replay.Record.ToIntVersion(Config.Version));
		Assert.Equal(target, card.lbNameTarget.text);
		Assert.Equal(L.MSG_Attack, card.lblBattleType.text);
		Assert.True(Game.RunUntil(() => BrareVioManager.instance.currentMode == GameMode.MODE_Replay));
		Assert.Equal(battle, XCPlayerManager.instance.battleData.BattleID);
		Assert.Equal(target, XCPlayerManager.instance.Opponent.GetNickName());
	}

	[Fact]
	public void ATroopRequestIsAnsweredFromItsCard()
	{
		MsgSendSoldier card = Donate("chat-give-b", Request("chat-give-a"));
		Assert.Equal("0/10", GameObject.Find(Chat + "SoldierRequest/Space").GetComponent<UILabel>().text);
		Assert.Equal(1, GameObject.Find(Chat + "SoldierRequest/Grid").transform.childCount);
		Give();
		Assert.True(Game.RunUntil(() => card.LocalSentCount == 1));
		Assert.Equal("1/10", GameObject.Find(Chat + "SoldierRequest/Space").GetComponent<UILabel>().text);
		Assert.Equal(2, XCPlayerManager.instance.mArmyData.storageList.Single().num);
		Assert.Equal(1, CastleHolds("chat-give-a"));
	}

	[Fact]
	public void EmptyTextsAreNotSentAndBannedWordsAreMasked()
	{
		Enter("chat-ban");
		Say("Global", "   ");
		Assert.Contains(L.CT_IsEmptyMessage, Tip);
		Say("Global", "you shit");
		Assert.Equal("you ****", Tap("Global", "chat-ban").m_Message.text);
		Assert.Single(Cards("Global", 1), c => c.Message.c1_player_name == "chat-ban");
	}

	[Fact]
	public void ABattleOfAnotherVersionAsksBeforeItsReplay()
	{
		Enter("chat-oldlog");
		Found();
		Share("0123456789abcdef", "old", 1);
		Assert.Equal(L.MSG_CannotReplayTips, EFGlobal.instance.dialogUI.m_Message.text);
		Game.Click(Dialog + "Cancel");
		Game.RunUntil(() => false, 1f);
		Assert.Equal(GameMode.MODE_Build, BrareVioManager.instance.currentMode);
	}

	[Fact]
	public void ADonationBeyondTheRoomLeftInTheCastleIsRefused()
	{
		string union = Request("chat-full-a");
		((J)((J)Game.Server.PlayerOf("chat-full-a")["builds"])["3"])["total_vol"] = 1;
		MsgSendSoldier card = Donate("chat-full-b", union);
		Give();
		Assert.True(Game.RunUntil(() => card.LocalSentCount == 1));
		Give();
		Assert.True(Game.RunUntil(() => Tip.Contains(L.SCM_NOTENOUGHVOLUME)));
		Assert.Equal(1, card.LocalSentCount);
		Assert.Equal(2, XCPlayerManager.instance.mArmyData.storageList.Single().num);
		Assert.Equal(1, CastleHolds("chat-full-a"));
	}
}
