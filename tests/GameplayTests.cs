using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class GameplayTests : GameTest
{
	readonly ITestOutputHelper output;
	public GameplayTests(ITestOutputHelper o) { output = o; }

	[Fact]
	public void Probe()
	{
		var sw = System.Diagnostics.Stopwatch.StartNew();
		Boot();
		output.WriteLine("shell " + FramesUntil(() => Application.loadedLevelName == "Shell", 3000) + " " + Time.frameCount + " " + sw.ElapsedMilliseconds);
		GameData.instance.LoadLevel("Level1");
		output.WriteLine("level " + FramesUntil(() => Application.loadedLevelName == "Level1" && GameData.instance.curLevelData.state == LevelState.Running, 3000) + " " + Time.frameCount + " " + sw.ElapsedMilliseconds);
		SplineRock rock = SplineRock.instance;
		for (int i = 0; i < 40; i++) {
			Host.Frames(15);
			output.WriteLine(Time.time.ToString("F2") + " pos " + rock.transform.position + " vel " + rock.velocity + " ground " + rock.groundContact + " cam " + Camera.main.transform.position + " anim " + rock.GetComponent<RockCharacter>().curAnim);
		}
		output.WriteLine(log.ToString());
	}
}
