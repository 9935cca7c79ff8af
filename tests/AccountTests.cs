using System;
using System.Collections.Generic;
using System.Linq;
using COCLocalization;
using UnityEngine;
using Xunit;

public class AccountTests
{
	const string Dialog = "/_Global/UI/Dialog/", Names = "/UIRoot/Pop/InputNameRoot";

	static T Find<T>(string path) where T : Component
	{
		return GameObject.Find(path).GetComponent<T>();
	}

	static string DialogText
	{
		get { return EFGlobal.instance.dialogUI.m_Message.text; }
	}

	static void EnterBase(string device)
	{
		Game.Server.PlayerOf(device)["nickname"] = "Ann";
		Game.Start(device);
		Assert.True(Game.RunUntil(() => Game.InBase));
	}

	static void Type(string path, string text)
	{
		GameObject input = GameObject.Find(path);
		UICamera.selectedObject = input;
		UICamera.Notify(input, "OnInput", new string('\b', 20) + text);
	}

	static int Head(string device)
	{
		return Convert.ToInt32(((Dictionary<string, object>)Game.Server.PlayerOf(device)["head"])["id"]);
	}

	// the site's version check: latest##url##the oldest version that may skip the update
	static void VersionCheck(string device, string skip)
	{
		Game.Server.Configure("latest_version", "\"1.2.0\"");
		Game.Server.Configure("skip_version", skip);
		LocalData<ServerConfig>.Instance.siteId = SiteId.QH360;
		Game.Start(device);
		Assert.True(Game.RunUntil(() => GameObject.Find("/VersionCheck/Dialog") != null));
		Assert.Equal(string.Format(L.VC_MSG_NEW_VERSION, "1.2.0"), Find<UILabel>("/VersionCheck/Dialog/Message").text);
	}

	static void EndVersionCheck()
	{
		LocalData<ServerConfig>.Instance.siteId = SiteId.DEVELOP;
		Game.Server.Configure("latest_version", null);
		Game.Server.Configure("skip_version", null);
	}

	[Fact]
	public void OffTheDevelopSiteANewerVersionIsOfferedAndMayBeSkipped()
	{
		try
		{
			VersionCheck("acct-version", "\"1.0.0\"");
			Game.Click("/VersionCheck/Dialog/Continue");
			Assert.True(Game.RunUntil(() => Game.InBase));
		}
		finally
		{
			EndVersionCheck();
		}
	}

	[Fact]
	public void APlayerPicksOneOfSeveralServersAndLogsInThere()
	{
		Game.Server.Configure("servers", "[{\"server_id\":1,\"name\":\"North#1\"},{\"server_id\":2,\"name\":\"South#2\"}]");
		try
		{
			Game.Start("acct-servers");
			string current = "/UI/SelectServer/ServerAndAnnounce/Current";
			Assert.True(Game.RunUntil(() => GameObject.Find(current) != null));
			Assert.Equal("South", Find<UILabel>(current + "/Name").text);
			Game.Click(current);
			Transform cards = GameObject.Find("/UI/SelectServer/ServerList/Grid").transform;
			Assert.Equal(2, cards.childCount);
			UICamera.Notify(cards.GetChild(0).gameObject, "OnClick", null);
			Assert.Equal("North", Find<UILabel>(current + "/Name").text);
			Game.Click("/UI/SelectServer/ServerAndAnnounce/Start");
			Assert.True(Game.RunUntil(() => Game.InBase));
			Assert.Equal(1, XCPlayerManager.instance.Player.SERVER_ID);
			Assert.Equal(1, Convert.ToInt32(Game.Server.PlayerOf("acct-servers")["server_id"]));
		}
		finally
		{
			Game.Server.Configure("servers", null);
		}
	}

	[Fact]
	public void ASocialAccountIsBoundAndAnotherDeviceLoadsItsGame()
	{
		Environment.SetEnvironmentVariable("UNITY_GAME_CENTER_ACCOUNT", "gc-acct");
		try
		{
			EnterBase("acct-sns-a");
			string guid = XCPlayerManager.instance.Player.GUID;
			Game.Click("/UIRoot/BuildUI/Option");
			Game.Click("/UIRoot/Pop/OptionUI/GameCenter");
			Assert.True(Game.RunUntil(() => "gc-acct".Equals(Game.Server.PlayerOf("acct-sns-a").GetValueOrDefault("sns"))));

			EnterBase("acct-sns-b");
			Game.Click("/UIRoot/BuildUI/Option");
			Game.Click("/UIRoot/Pop/OptionUI/GameCenter");
			Assert.True(Game.RunUntil(() => DialogText == L.SBM_LOADBINDGAME));
			Game.Click(Dialog + "OK");
			Assert.Equal(L.SBM_LOSTDATA, DialogText);
			Game.Click(Dialog + "OK");
			Assert.True(Game.RunUntil(() => Game.InBase && XCPlayerManager.instance.Player.GUID == guid));
			Assert.Equal(guid, Game.Server.PlayerOf("acct-sns-b")["uid"]);
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_GAME_CENTER_ACCOUNT", null);
		}
	}

	[Fact]
	public void ANewPlayerDrawsARandomNicknameOrTypesOne()
	{
		Game.Start("acct-name");
		Assert.True(Game.RunUntil(() => Game.InBase && GameObject.Find(Names) != null));
		UIInput name = Find<UIInput>(Names + "/Name");
		Game.Click(Names + "/Random");
		RndNickname rnd = RndNickname.Instance;
		Assert.Contains(rnd.preName, pre => name.text.StartsWith(pre) && rnd.afterNameMale.Contains(name.text.Substring(pre.Length)));

		Type(Names + "/Name", "Hero Max");
		LogoDataPreDefineData face = LogoData.Instance.NormalLogo[1];
		UICamera.Notify(GameObject.Find(Names + "/Faces").transform.GetChild(1).gameObject, "OnClick", null);
		Game.Click(Names + "/ChangeName");
		Assert.Equal(string.Format(L.WM_NickNameTips, "Hero Max"), DialogText);
		Game.Click(Dialog + "OK");
		Assert.Null(GameObject.Find(Names));
		Assert.True(Game.RunUntil(() => "Hero Max".Equals(Game.Server.PlayerOf("acct-name")["nickname"])));
		Assert.True(Game.RunUntil(() => Head("acct-name") == (int)face.logoID && Find<UISprite>("/UIRoot/BuildUI/Player/Logo/Icon").spriteName == face.spriteIcon));
	}

	[Fact]
	public void APlayerUnlocksATimeLimitedAvatarAndWearsIt()
	{
		EnterBase("acct-head");
		LogoDataPreDefineData time = LogoData.Instance.TimeLogo[0];
		time.startTime = (int)EFGlobal.ServerTimeStamp - 3600;
		time.endTime = time.startTime + 7200;
		try
		{
			Game.Click("/UIRoot/BuildUI/Player/Logo");
			InputPicCard card = GameObject.Find(Names + "/Faces").GetComponentsInChildren<InputPicCard>().Single(c => c.mData == time);
			Assert.True(card.mIsLock);
			UICamera.Notify(card.gameObject, "OnClick", null);
			Assert.Equal(L.OM_LogoUnLockMsg, DialogText);
			Game.Click(Dialog + "OK");
			Assert.True(Game.RunUntil(() => !card.mIsLock));
			Game.Click(Names + "/ChangeLogo");
			Assert.True(Game.RunUntil(() => Find<UISprite>("/UIRoot/BuildUI/Player/Logo/Icon").spriteName == time.spriteIcon));
			Assert.Equal((int)EFObjectID.AVT_Time01, Head("acct-head"));
		}
		finally
		{
			time.startTime = time.endTime = 0;
		}
	}

	[Fact]
	public void TheSettingsSwitchTheLanguageAndTheScreensFollow()
	{
		EnterBase("acct-lang");
		Game.Click("/UIRoot/BuildUI/Option");
		string title = "/UIRoot/Pop/OptionUI/Title";
		Assert.Equal(L.OM_OPTIONS, Find<UILabel>(title).text);
		try
		{
			Game.Click("/UIRoot/Pop/OptionUI/Language/CN");
			Assert.Equal("设置", Find<UILabel>(title).text);
			Assert.Equal("简体", Find<UILabel>("/UIRoot/Pop/OptionUI/Language/CN/Label").text);

			Game.Start("acct-lang");
			Assert.True(Game.RunUntil(() => Game.InBase));
			Game.Click("/UIRoot/BuildUI/Option");
			Assert.Equal("设置", Find<UILabel>(title).text);
		}
		finally
		{
			Game.Click("/UIRoot/Pop/OptionUI/Language/EN");
		}
		Assert.Equal("Options", Find<UILabel>(title).text);
	}

	[Fact]
	public void AnUpdateNewerThanTheSkippableVersionMustBeDownloaded()
	{
		try
		{
			VersionCheck("acct-update", "\"1.1.0\"");
			Assert.Null(GameObject.Find("/VersionCheck/Dialog/Continue"));
			Game.Click("/VersionCheck/Dialog/Button");
			Assert.True(PlayerLoop.QuitRequested);
		}
		finally
		{
			PlayerLoop.QuitRequested = false;
			EndVersionCheck();
		}
	}

	[Fact]
	public void TheServerRefusesALoginBelowItsMinimumVersion()
	{
		Game.Server.Configure("min_version", "20000");
		try
		{
			Game.Start("acct-old");
			Assert.True(Game.RunUntil(() => Game.InScene("Login") && EFGlobal.instance.dialogUI.gameObject.activeSelf));
			Assert.Equal(L.WM_VERSIONERROR, DialogText);
			Assert.False(Game.LoggedIn);
		}
		finally
		{
			Game.Server.Configure("min_version", null);
		}
	}

	[Fact]
	public void ANicknameWithABannedWordIsAskedAboutAndSentMasked()
	{
		Game.Start("acct-banned");
		Assert.True(Game.RunUntil(() => Game.InBase && GameObject.Find(Names) != null));
		Type(Names + "/Name", "GMaster");
		Game.Click(Names + "/ChangeName");
		Game.Click(Dialog + "OK");
		Assert.Equal(string.Format(L.WM_BANUSERNAME, "GM"), DialogText);
		Assert.NotNull(GameObject.Find(Names));
		Game.Click(Dialog + "OK");
		Assert.True(Game.RunUntil(() => "**aster".Equals(Game.Server.PlayerOf("acct-banned")["nickname"])));
	}

	[Fact]
	public void ALockedAvatarCannotBeWornAndAnUnaffordableUnlockIsRefused()
	{
		Game.Server.Configure("heads", "{\"3201\":{\"gem\":100000}}");
		EnterBase("acct-head-poor");
		LogoDataPreDefineData time = LogoData.Instance.TimeLogo[0];
		time.startTime = (int)EFGlobal.ServerTimeStamp - 3600;
		time.endTime = time.startTime + 7200;
		try
		{
			Game.Click("/UIRoot/BuildUI/Player/Logo");
			InputPicCard card = GameObject.Find(Names + "/Faces").GetComponentsInChildren<InputPicCard>().Single(c => c.mData == time);
			UICamera.Notify(card.gameObject, "OnClick", null);
			Game.Click(Dialog + "OK");
			Assert.True(Game.RunUntil(() => GameObject.Find("/_Global/UI/ProcessingMask") == null));
			Assert.True(card.mIsLock);
			Game.Click(Names + "/ChangeLogo");
			Assert.NotNull(GameObject.Find(Names));
			Assert.Equal((int)EFObjectID.AVT_Normal01, Head("acct-head-poor"));
		}
		finally
		{
			time.startTime = time.endTime = 0;
			Game.Server.Configure("heads", null);
		}
	}
}
