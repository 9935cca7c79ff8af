using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

// Runs the game as the player host does, against the game server stand-in started in-process.
static class Game
{
	public static GameServer.Server Server;

	static Game()
	{
		string data = Path.Combine(Path.GetTempPath(), "iron-empire-tests-" + Environment.ProcessId);
		Directory.CreateDirectory(data);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", data);
		Server = new GameServer.Server();
		Server.Start(0);
	}

	public static void Start(string device)
	{
		if (WorseAgent.IsCreated)
			WorseAgent.ClearAllMessages();
		foreach (UnityEngine.Object o in Resources.FindObjectsOfTypeAll(typeof(Transform)))
		{
			Transform t = (Transform)o;
			if (t && t.parent == null && (t.gameObject.hideFlags & HideFlags.DontSave) == 0)
				UnityEngine.Object.DestroyImmediate(t.gameObject);
		}
		EFGlobal.isInResetMode = EFGlobal.isLockReset = false;
		Environment.SetEnvironmentVariable("UNITY_DEVICE_ID", device);
		UnityPlayer.Boot("127.0.0.1:" + Server.Port);
	}

	/// <summary>Logs the device in from another client, which closes the game's session on the server.</summary>
	public static void LoginElsewhere(string device)
	{
		Thread.Sleep(1100);
		int version = ValvaTix.Replay.Record.ToIntVersion(Config.Version);
		string digest = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(device + ":" + Config.IntSite + ":" + version))).ToLowerInvariant();
		string body = "{\"api_name\":\"api.loginDevice\",\"device_id\":\"" + device + "\",\"site_id\":" + Config.IntSite
			+ ",\"server_id\":1,\"version\":" + version + ",\"digest\":\"" + digest + "\",\"_uid\":\"\",\"_ts\":0,\"_seq\":0}";
		using (HttpClient http = new HttpClient())
			http.PostAsync(Config.MainUrl, new StringContent(body)).Result.EnsureSuccessStatusCode();
	}

	public static bool RunUntil(Func<bool> done, float seconds = 30f)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (DateTime.Now < end)
		{
			PlayerLoop.Step(1f / 30f);
			if (done())
				return true;
			Thread.Sleep(1);
		}
		return false;
	}

	public static bool LoggedIn
	{
		get { return XCPlayerManager.instance != null && XCPlayerManager.instance.Player.GUID != null; }
	}

	public static bool InBase
	{
		get { return InScene("2dtest") && EFCamera.instance != null && EFCamera.instance.buildSceneManager.townCenter != null; }
	}

	public static bool InScene(string name)
	{
		return SceneManager.GetActiveScene().name == name;
	}

	public static void Click(string path)
	{
		UICamera.Notify(GameObject.Find(path), "OnClick", null);
	}
}
