using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class LevelFlowTests : GameTest
{
	readonly ITestOutputHelper output;
	public LevelFlowTests(ITestOutputHelper o) { output = o; }

	[Fact]
	public void Probe()
	{
		Boot();
		GameObject.Find("LoginMasterObject").SetActive(false);
		output.WriteLine("init " + FramesUntil(() => MasterObject.initialized && GUIMainScreen.instance.gameObject.activeSelf, 600));
		while (Click("ok_button")) Host.Frame();
		output.WriteLine("play " + Click("ButtonPlay"));
		Host.Frame();
		output.WriteLine(Program.Screen());
		output.WriteLine("lvl " + Click("Level1"));
		output.WriteLine("loaded " + FramesUntil(() => Application.loadedLevelName == "Level1", 600));
		FramesUntil(() => GameData.instance.curLevelData.state == LevelState.Running, 600);
		output.WriteLine(GameData.instance.curLevelData.state + "");
		for (int i = 0; i < 5; i++) Host.Frame();
		output.WriteLine(Program.Screen());
		output.WriteLine(log.ToString());
	}
}
