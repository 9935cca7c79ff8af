// The host's part: plays the Unity player for the game's scripts. It knows the build's scene list, builds a scene's
// root objects from Scenes/<name>.json when the game loads it, and runs the frame loop.
using System;
using System.IO;
using UnityEngine;

public static class UnityPlayer
{
	public static readonly string[] Scenes = { "Splash", "VersionCheck", "Start", "Login", "2dtest", "Reset" };

	public static void Boot(string serverDomain)
	{
		if (serverDomain != null)
		{
			ServerConfig config = LocalData<ServerConfig>.Instance;
			config.mainDomain = serverDomain;
			config.socketDomain = serverDomain.Split(':')[0];
			config.socketPort = int.Parse(serverDomain.Split(':')[1]) + 1;
		}
		PlayerLoop.Scenes = Scenes;
		PlayerLoop.SceneBuilder = delegate(string name)
		{
			Debug.Log("Scene " + name);
			AssetReader.BuildScene(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Scenes", name + ".json")));
		};
		PlayerLoop.LoadScene(Scenes[0]);
	}

	public static void Frames(int count, float deltaTime)
	{
		for (int i = 0; i < count && !PlayerLoop.QuitRequested; i++)
			PlayerLoop.Step(deltaTime);
	}
}
