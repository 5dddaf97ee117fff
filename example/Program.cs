using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

// The start: plays the Unity host's part. It builds the boot scene, runs frames at real pace and reads commands
// from standard input, one a line: frames N, click NAME, key KEY, hold KEY N, screen, quit.
public static class Program
{
	static readonly Stopwatch clock = Stopwatch.StartNew();
	static double nextFrame;

	public static void Main(string[] args)
	{
		string save = Environment.GetEnvironmentVariable("SAVE_DIR");
		if (!string.IsNullOrEmpty(save)) Host.persistentDataPath = save;
		Console.WriteLine("persistentDataPath: " + Application.persistentDataPath);
		Scenes.Register();
		Host.LoadScene("Boot");

		BlockingCollection<string> commands = new BlockingCollection<string>();
		Thread reader = new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) commands.Add(line);
			commands.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		while (!commands.IsCompleted) {
			if (commands.TryTake(out string line)) {
				if (!Run(line.Trim())) break;
			} else {
				Frame();
			}
		}
	}

	// one frame at real pace (1/60 s)
	public static void Frame()
	{
		double wait = nextFrame - clock.Elapsed.TotalSeconds;
		if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
		nextFrame = Math.Max(nextFrame, clock.Elapsed.TotalSeconds) + 1.0 / 60.0;
		Host.Frame();
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++) Frame();
	}

	public static bool Run(string line)
	{
		string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		Console.WriteLine("> " + line);
		string arg = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0]) {
			case "quit": return false;
			case "frames":
				if (!int.TryParse(arg, out int n)) goto default;
				Frames(n);
				break;
			case "screen": Console.Write(Screen()); break;
			case "click":
				if (!Click(arg, Frame)) Console.WriteLine("no active UI element named " + arg);
				break;
			case "key":
			case "hold":
				string[] parts = arg.Split(' ');
				int count = 1;
				if (!Enum.TryParse(parts[0], true, out KeyCode key) || words[0] == "hold" && parts.Length > 1 && !int.TryParse(parts[1], out count)) goto default;
				Host.SetKey(key, true);
				Frames(count);
				Host.SetKey(key, false);
				Frame();
				break;
			default: Console.WriteLine("commands: frames N, click NAME, key KEY, hold KEY N, screen, quit"); break;
		}
		return true;
	}

	// a tap over the active UI element named name (or labelled so), through the UI camera and MUISystem's raycast: a touch (what
	// InputEx reads where Input.multiTouchEnabled, as on a phone) with the mouse down and up that Unity simulates from it
	public static bool Click(string name, Action frame)
	{
		foreach (MUIElement e in UnityEngine.Object.FindObjectsOfType(typeof(MUIElement))) {
			if (e.name != name && !Labelled(e, name) || e.collider == null || !e.collider.enabled) continue;
			Vector3 at = MUISystem.instance.camera.WorldToScreenPoint(e.collider.bounds.center);
			Host.mousePosition = at;
			frame();
			Host.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
			Host.SetMouseButton(0, true);
			frame();
			Host.SetTouches(new Touch { position = at, phase = TouchPhase.Ended });
			Host.SetMouseButton(0, false);
			frame();
			Host.SetTouches();
			return true;
		}
		return false;
	}

	// a button that shows the text label (a debug menu entry, a list row)
	static bool Labelled(MUIElement e, string label)
	{
		if (!(e is MUIButton)) return false;
		foreach (BitmapTextRenderer t in e.GetComponentsInChildren<BitmapTextRenderer>())
			if (t.text == label) return true;
		return false;
	}

	// what the player would see: each active screen or dialog with its texts and buttons
	public static string Screen()
	{
		var groups = new SortedDictionary<string, List<string>>();
		foreach (Component c in UnityEngine.Object.FindObjectsOfType(typeof(Component))) {
			string item = null;
			if (c is BitmapTextRenderer t && !string.IsNullOrEmpty(t.text)) item = t.name + ": " + t.text;
			else if (c is MUIButton) item = "[" + c.name + "]";
			if (item == null) continue;
			string group = Group(c.transform);
			if (!groups.ContainsKey(group)) groups[group] = new List<string>();
			groups[group].Add(item);
		}
		var s = new System.Text.StringBuilder();
		foreach (var g in groups) s.Append(g.Key + "\n  " + string.Join("\n  ", g.Value) + "\n");
		return s.ToString();
	}

	// the screen or dialog an element is on: the child of a holder of screens or dialogs, else its root
	static string Group(Transform t)
	{
		while (t.parent != null) {
			Transform p = t.parent;
			if (p.GetComponent<ParentOfDisabled>() || p.GetComponent<DialogManager>() || p.GetComponent<LoginMasterObject>() || p.parent == null) return t.name;
			t = p;
		}
		return t.name;
	}
}
