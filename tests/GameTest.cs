using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of the tests: a fresh engine, a save folder of its own, and the log captured (the engine is static).
public abstract class GameTest : IDisposable
{
	protected readonly StringWriter log = new StringWriter();
	readonly TextWriter console = Console.Out;
	protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "rollingball-tests", Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Host.Reset();
		Host.persistentDataPath = saveFolder;
		Console.SetOut(log);
		MasterObject.initialized = false;
		// shared materials counted by images of earlier tests that were never woken (so never destroyed) go too
		((System.Collections.IDictionary)typeof(MUIMaterialManager).GetField("materials", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
	}

	public virtual void Dispose()
	{
		Host.Reset();
		Console.SetOut(console);
		try { Directory.Delete(saveFolder, true); } catch (IOException) { }
	}

	// runs frames until the condition holds (at most max frames); false when it never did
	protected static bool FramesUntil(Func<bool> condition, int max = 2000)
	{
		for (int i = 0; i < max; i++) {
			if (condition()) return true;
			Host.Frame();
		}
		return condition();
	}

	// frames at real pace (network waits are in real time) until the condition holds or the seconds pass
	protected static bool RealFramesUntil(Func<bool> condition, float seconds)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (!condition() && DateTime.Now < end) Program.Frame();
		return condition();
	}

	// the example's start up to MasterObject.initialized, answering the login dialogs with Cancel (guest mode)
	protected static void StartAsGuest()
	{
		Boot();
		Assert.True(RealFramesUntil(() => {
			if (!MasterObject.initialized) Click("cancel_button");
			return MasterObject.initialized;
		}, 60), "the start did not finish");
	}

	// the example's boot scene, loaded as the example does it
	protected static void Boot()
	{
		Scenes.Register();
		Host.LoadScene("Boot");
	}

	protected static bool Click(string name)
	{
		return Program.Click(name, () => Host.Frame());
	}
}
