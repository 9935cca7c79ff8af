using System;
using COCLocalization;
using UnityEngine;
using Xunit;

public class NetworkTests
{
	[Fact]
	public void LoginSyncsTheClockWithTheServer()
	{
		Game.Start("network-clock");
		Assert.True(Game.RunUntil(() => Game.LoggedIn && EFGlobal.ServerTimeStamp > 1000000000));
		Assert.InRange(EFGlobal.ServerTimeStamp - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -5, 5);
		Assert.False(string.IsNullOrEmpty(XCPlayerManager.instance.Player.GUID));
	}

	[Fact]
	public void AServerErrorCodeResetsTheGameToLogin()
	{
		Game.Start("network-reset");
		Assert.True(Game.RunUntil(() => Game.LoggedIn));
		Game.LoginElsewhere(XCPlayerManager.instance.Player.DT_ID);
		Assert.True(Game.RunUntil(() => EFGlobal.isInResetMode));
		Assert.StartsWith(L.WM_8001, EFGlobal.instance.dialogUI.m_Message.text);

		int loads = 0;
		UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> counter = (scene, mode) => loads++;
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += counter;
		Game.Click("/_Global/UI/Dialog/OK");
		Assert.Null(XCPlayerManager.instance.Player.GUID);
		Assert.True(Game.RunUntil(() => loads > 0 && Game.InScene("Login") && Game.LoggedIn));
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= counter;
	}

	[Fact]
	public void TheMemoryKeepsObfuscatedValues()
	{
		Game.Start("network-memory");
		Assert.True(Game.RunUntil(() => WorseAgent.IsMemoryEnable));
		WorseInt w = 4321;
		CWorseInt c = 1234;
		c = c + w;
		Assert.Equal(5555, (int)c);
		Assert.Equal(4321, (int)w);
		WorseAgent.SetMemoryInt("gold", 900);
		Assert.Equal(900, WorseAgent.GetMemoryInt("gold"));
	}
}
