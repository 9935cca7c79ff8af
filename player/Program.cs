// The host's console program: starts the player against the game server stand-in and takes what a person does
// with the mouse as typed commands: click/press/drag <object path> [dx dy], release <object path> [onto path], type <object path> <text>,
// show [path], frames N, quit. A path names active objects from a root; "Name[N]" is the Nth active child of that name (from 1),
// and a path with spaces is written in double quotes. Quitting (or the end of the input) quits as Unity does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Threading;
using UnityEngine;

static class Program
{
	const float FrameTime = 1f / 30f;
	static readonly Stopwatch sClock = Stopwatch.StartNew();
	// verb, then the path (in double quotes if it holds spaces), then the rest
	static readonly Regex sCommand = new Regex("^(\\S+)\\s*(?:\"([^\"]*)\"|(\\S*))\\s*(.*)$");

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
			while (!PlayerLoop.QuitRequested && commands.TryTake(out command))
				Run(command.Trim());
			if (!PlayerLoop.QuitRequested)
				Frame();
		}
		PlayerLoop.Quit();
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

	static void Run(string command)
	{
		Match m = sCommand.Match(command);
		if (!m.Success)
			return;
		string verb = m.Groups[1].Value, path = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value, rest = m.Groups[4].Value;
		if (verb == "quit")
		{
			Application.Quit();
			return;
		}
		if (verb == "frames")
		{
			for (int i = path != "" ? int.Parse(path) : 1; i > 0 && !PlayerLoop.QuitRequested; i--)
				Frame();
			return;
		}
		if (verb == "show" && path == "")
		{
			foreach (Transform root in Roots())
				Show(root, 0);
			return;
		}
		if (Array.IndexOf(new[] { "click", "press", "release", "drag", "type", "show" }, verb) < 0)
		{
			Debug.Log("Commands: click|press|drag <path> [dx dy]|release <path> [onto]|type <path> <text>|show [path]|frames N|quit");
			return;
		}
		GameObject go = Find(path);
		if (go == null)
		{
			Debug.Log("No active object " + path);
			return;
		}
		switch (verb)
		{
		case "show":
			Show(go.transform, 0);
			break;
		case "click":
			Input.Press(true);
			Input.Press(false);
			Touch(go, rest);
			UICamera.Notify(go, "OnPress", true);
			UICamera.Notify(go, "OnPress", false);
			UICamera.Notify(go, "OnClick", null);
			break;
		case "press":
			Input.Press(true);
			Touch(go, rest);
			UICamera.Notify(go, "OnPress", true);
			break;
		case "release":
			Input.Press(false);
			UICamera.Notify(go, "OnPress", false);
			GameObject onto = rest != "" ? Find(rest.Trim('"')) : null;
			if (onto != null)
				UICamera.Notify(onto, "OnDrop", go);
			else if (rest != "")
				Debug.Log("No active object " + rest);
			break;
		case "drag":
			string[] d = rest != "" ? rest.Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[] { "0", "0" };
			d = d.Concat(new string[] { "0", "0" }).ToArray();
			UICamera.Notify(go, "OnDrag", new Vector2(float.Parse(d[0]), float.Parse(d[1])));
			break;
		case "type":
			UICamera.selectedObject = go;
			UICamera.Notify(go, "OnInput", rest.Replace("\\b", "\b"));
			UICamera.Notify(go, "OnInput", "\n");
			break;
		}
		UICamera.currentTouch = null;
	}

	// a touch dx dy pixels right of and above the object's centre on the screen: NGUI's hit is where the ray of the camera
	// that draws it meets the object's ground (the level plane through it), or the plane facing that camera
	static void Touch(GameObject go, string at)
	{
		string[] d = at.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (d.Length < 2)
			return;
		Camera cam = go.transform.root.GetComponentInChildren<Camera>() ?? Camera.main;
		Vector3 o = go.transform.position, f = cam.transform.forward;
		Vector3 p = cam.ScreenToWorldPoint(cam.WorldToScreenPoint(o) + new Vector3(float.Parse(d[0]), float.Parse(d[1]), 0f));
		UICamera.currentTouch = new UICamera.MouseOrTouch { current = go, pressed = go };
		UICamera.lastHit.point = Mathf.Abs(f.y) > 0.0001f ? p - f * ((p.y - o.y) / f.y) : p;
		UICamera.lastHit.collider = go.GetComponent<Collider>();
	}

	static IEnumerable<Transform> Roots()
	{
		return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null);
	}

	static GameObject Find(string path)
	{
		Transform found = null;
		IEnumerable<Transform> level = Roots();
		foreach (string part in path.Trim('/').Split('/'))
		{
			Match m = Regex.Match(part, "^(.*)\\[(\\d+)\\]$");
			string name = m.Success ? m.Groups[1].Value : part;
			found = level.Where(t => t.name == name && t.gameObject.activeInHierarchy).Skip(m.Success ? int.Parse(m.Groups[2].Value) - 1 : 0).FirstOrDefault();
			if (found == null)
				return null;
			level = found.Cast<Transform>();
		}
		return found.gameObject;
	}

	// an active object and those under it, one a line, indented, with what a person sees of each: a label's or an
	// input's text, a sprite's name, a slider's value; a name shared by active siblings gets its [N]
	static void Show(Transform t, int depth)
	{
		if (!t.gameObject.activeInHierarchy)
			return;
		Transform[] same = (t.parent != null ? t.parent.Cast<Transform>() : Roots()).Where(s => s.name == t.name && s.gameObject.activeInHierarchy).ToArray();
		string line = new string(' ', 2 * depth) + t.name + (same.Length > 1 ? "[" + (Array.IndexOf(same, t) + 1) + "]" : "");
		UILabel label = t.GetComponent<UILabel>();
		UISprite sprite = t.GetComponent<UISprite>();
		UIInput input = t.GetComponent<UIInput>();
		UISlider slider = t.GetComponent<UISlider>();
		if (label != null && label.enabled && label.alpha > 0f)
			line += " \"" + label.text.Replace("\n", "\\n") + "\"";
		if (sprite != null && sprite.enabled && sprite.alpha > 0f && !string.IsNullOrEmpty(sprite.spriteName))
			line += " sprite " + sprite.spriteName;
		if (input != null)
			line += " input \"" + input.text + "\"";
		if (slider != null)
			line += " slider " + slider.sliderValue;
		Console.WriteLine(line);
		foreach (Transform c in t.Cast<Transform>().ToArray())
			Show(c, depth + 1);
	}
}
