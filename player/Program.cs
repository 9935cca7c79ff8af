// The host's console program: starts the player against the game server stand-in and takes what a person does
// with the mouse as typed commands: click/press/drag <object path>, type <object path> <text>, frames N, quit.
using System;
using System.Collections.Concurrent;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Threading;
using UnityEngine;

static class Program
{
	const float FrameTime = 1f / 30f;
	static readonly Stopwatch sClock = Stopwatch.StartNew();

	static int Main(string[] args)
	{
		string server = args.Length > 0 ? args[0] : null;
		BlockingCollection<string> commands = new BlockingCollection<string>();
		Thread reader = new Thread(delegate()
		{
			string line;
			while ((line = Console.ReadLine()) != null)
				commands.Add(line);
			commands.Add("quit");
		});
		reader.IsBackground = true;
		reader.Start();

		UnityPlayer.Boot(server);
		while (!PlayerLoop.QuitRequested)
		{
			string command;
			while (commands.TryTake(out command))
			{
				if (!Run(command.Trim()))
					return 0;
			}
			Frame();
		}
		return 0;
	}

	static void Frame()
	{
		UnityPlayer.Frames(1, FrameTime);
		int wait = (int)(FrameTime * 1000 - sClock.ElapsedMilliseconds);
		if (wait > 0)
			Thread.Sleep(wait);
		sClock.Restart();
	}

	static bool Run(string command)
	{
		string[] parts = command.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0)
			return true;
		if (parts[0] == "quit")
			return false;
		if (parts[0] == "frames")
		{
			for (int i = parts.Length > 1 ? int.Parse(parts[1]) : 1; i > 0 && !PlayerLoop.QuitRequested; i--)
				Frame();
			return true;
		}
		GameObject go = parts.Length > 1 ? GameObject.Find(parts[1]) : null;
		if (go == null)
		{
			Debug.Log("No active object " + (parts.Length > 1 ? parts[1] : ""));
			return true;
		}
		switch (parts[0])
		{
		case "click":
			UICamera.Notify(go, "OnPress", true);
			UICamera.Notify(go, "OnPress", false);
			UICamera.Notify(go, "OnClick", null);
			break;
		case "press":
			UICamera.Notify(go, "OnPress", true);
			break;
		case "release":
			UICamera.Notify(go, "OnPress", false);
			break;
		case "drag":
			string[] d = parts.Length > 2 ? parts[2].Split(' ') : new string[] { "0", "0" };
			UICamera.Notify(go, "OnDrag", new Vector2(float.Parse(d[0]), float.Parse(d[1])));
			break;
		case "type":
			UICamera.selectedObject = go;
			UICamera.Notify(go, "OnInput", parts.Length > 2 ? parts[2] : "");
			UICamera.Notify(go, "OnInput", "\n");
			break;
		default:
			Debug.Log("Commands: click|press|release|drag <path> [dx dy]|type <path> <text>|frames N|quit");
			break;
		}
		return true;
	}
}
