// Stand-in for the Green Throttle gamepad SDK (GreenThrottle, GreenThrottleScreenManager): controller state set by a test or host.
using System.Collections.Generic;
using UnityEngine;

public static class GreenThrottle
{
	// Host/test state: controllers 0..controllersConnected-1 report input, the others none.
	public static int controllersConnected;
	static readonly Dictionary<(int, int, int), float> axes = new Dictionary<(int, int, int), float>();
	internal static readonly Dictionary<(int, int), Button> buttons = new Dictionary<(int, int), Button>();

	internal class Button
	{
		public bool down;
		public int frame = -1; // frame the press is first seen in; -1 until seen

		public int Frame()
		{
			if (frame == -1) frame = Time.frameCount;
			return frame;
		}
	}

	public static void SetAxis(int stick, int axis, int controller, float value)
	{
		axes[(stick, axis, controller)] = value;
	}

	public static void SetKey(int button, int controller, bool down)
	{
		if (!buttons.TryGetValue((button, controller), out var b)) buttons[(button, controller)] = b = new Button();
		if (down && !b.down) b.frame = -1;
		b.down = down;
	}

	public static int ControllersConnected()
	{
		return controllersConnected;
	}

	public static float GetAxis(int stick, int axis, int controller)
	{
		return controller < controllersConnected && axes.TryGetValue((stick, axis, controller), out var v) ? v : 0f;
	}

	public static bool GetKey(int button, int controller)
	{
		return controller < controllersConnected && buttons.TryGetValue((button, controller), out var b) && b.down;
	}

	// True in the frame a press is first seen.
	public static bool GetKeyPressed(int button, int controller)
	{
		return GetKey(button, controller) && buttons[(button, controller)].Frame() == Time.frameCount;
	}
}

public class GreenThrottleScreenManager
{
	public static readonly GreenThrottleScreenManager instance = new GreenThrottleScreenManager();

	// Called every frame by InputEx: the frame in which new presses are seen.
	public void CheckInput()
	{
		foreach (var b in GreenThrottle.buttons.Values) b.Frame();
	}
}
