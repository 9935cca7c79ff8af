using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
	[Fact]
	public void TheGameRunsFromSplashIntoTheBaseAndTheSameDeviceGetsItsBaseBack()
	{
		List<string> scenes = new List<string>();
		UnityEngine.Events.UnityAction<Scene, LoadSceneMode> record = (scene, mode) => scenes.Add(scene.name);
		SceneManager.sceneLoaded += record;
		Game.Start("start-device");
		Assert.True(Game.RunUntil(() => Game.InBase));
		SceneManager.sceneLoaded -= record;
		Assert.Equal(new[] { "Splash", "VersionCheck", "Start", "Login", "2dtest" }, scenes);

		XCBuildSceneManager home = EFCamera.instance.buildSceneManager;
		EFObjectID[] types = home.GetBuildingList().Select(b => b.objectID).OrderBy(id => id).ToArray();
		Assert.Contains(EFObjectID.BID_TownCenter, types);
		Assert.Contains(EFObjectID.BID_Hut, types);
		Assert.True(home.root.GetComponentsInChildren<EFNatural>().Length > 0);
		string guid = XCPlayerManager.instance.Player.GUID;

		Game.Start("start-device");
		Assert.True(Game.RunUntil(() => Game.InBase));
		Assert.Equal(guid, XCPlayerManager.instance.Player.GUID);
		Assert.Equal(types, EFCamera.instance.buildSceneManager.GetBuildingList().Select(b => b.objectID).OrderBy(id => id).ToArray());
	}
}
