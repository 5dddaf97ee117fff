using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The menus and the level flow (main menu, options, level select, a level's run, pause, results, progression).
public class LevelFlowTests : GameTest
{
	const int QuickRecoveryId = 888789564;

	public override void Dispose()
	{
		GreenThrottle.controllersConnected = 0;
		GUIMainScreen.isTwoPlayer = false;
		base.Dispose();
	}

	// the example's start without the online login (OnlineTests covers it), up to the main menu, start-up notices closed
	void Start()
	{
		Boot();
		GameObject.Find("LoginMasterObject").SetActive(false);
		Assert.True(FramesUntil(() => MasterObject.initialized && GUIMainScreen.instance.gameObject.activeSelf, 600));
		while (Click("ok_button")) Host.Frame();
	}

	void Restart()
	{
		Host.Reset();
		Host.persistentDataPath = saveFolder;
		MasterObject.initialized = false;
		Start();
	}

	// the stars a level has earned
	static void SetStars(int level, int stars)
	{
		ProgressionManager.instance.GetEntry(level).stars = stars;
	}

	// reads the loading screen's tip in the frame the loading scene lives (the stand-in loads the next scene at its end)
	class HintProbe : MonoBehaviour
	{
		public LevelLoader loader;
		public string hint;
		void LateUpdate()
		{
			LevelLoader l = (LevelLoader)FindObjectOfType(typeof(LevelLoader));
			if (l != null) { loader = l; hint = Text(l, "hint"); }
		}
	}

	static LevelData Data { get { return GameData.instance.curLevelData; } }

	static bool On(Component screen) { return screen != null && screen.gameObject.activeInHierarchy; }

	static string Text(Component parent, string name)
	{
		foreach (BitmapTextRenderer t in parent.GetComponentsInChildren<BitmapTextRenderer>(true))
			if (t.name == name) return t.text;
		return null;
	}

	// from the main menu: Play, then the level's row
	void PlayLevel(string scene)
	{
		Assert.True(Click("ButtonPlay"));
		Host.Frame();
		Assert.True(Click(scene));
		Assert.True(FramesUntil(() => Application.loadedLevelName == scene && Data.state == LevelState.Running, 600));
	}

	// the ball reaches the goal as the time runs out (or only the time runs out): the run ends and the results open; the tally runs to its end
	void FinishRun(bool reachGoal = true)
	{
		Data.timeRemaining = reachGoal ? 0 : 0.5f;
		if (reachGoal) LevelLogic.instance.goal.SendMessage("OnTriggerEnter", SplineRock.instance.collider);
		Assert.True(FramesUntil(() => Data.state == LevelState.Complete, 120));
		Assert.True(FramesUntil(() => GUIResultsScreen.instance[0].buttonParent.activeInHierarchy, 900));
	}

	[Fact]
	public void MainMenuPlaysMenuMusicAndEachScreenOpensAndReturns()
	{
		Start();
		Assert.True(FramesUntil(() => MusicManager.instance.audio.isPlaying && MusicManager.instance.audio.clip.name.StartsWith("music_menu_")
			&& MusicManager.instance.GetState() == MusicManagerState.Playing, 300));
		Assert.Equal(MusicManager.MaxVolume, MusicManager.instance.audio.volume);
		Assert.DoesNotContain("from playlists", log.ToString());
		foreach (var (button, screen) in new (string, Component)[] { ("ButtonPlay", DisabledSingleton<GUILevelSelectScreen>.instance),
			("ButtonOption", GUIOptionsScreen.instance), ("ButtonStore", DisabledSingleton<GUIInGameCurrencyStoreScreen>.instance) }) {
			float musicTime = MusicManager.instance.audio.time;
			Assert.True(Click(button));
			Assert.True(On(screen) && !On(GUIMainScreen.instance), button);
			Assert.True(Click("ButtonBack"));
			Assert.True(On(GUIMainScreen.instance) && !On(screen), button);
			// the menu clip that is playing goes on: it does not start over
			Host.Frame();
			Assert.True(MusicManager.instance.audio.time > musicTime, button);
		}

		// the loading scene shows one of LevelLoader's tips before the Shell comes back
		HintProbe probe = new GameObject("probe").AddComponent<HintProbe>();
		Object.DontDestroyOnLoad(probe.gameObject);
		GameData.instance.LoadLevel("Shell");
		Host.Frame();
		string[] tips = (string[])typeof(LevelLoader).GetField("tips", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(probe.loader);
		Assert.Contains(probe.hint, tips);
		Assert.True(FramesUntil(() => Application.loadedLevelName == "Shell" && On(GUIMainScreen.instance), 10));
	}

	[Fact]
	public void OptionsChangeTheVolumesReportTheChangeOnBackAndKeepThemAcrossARestart()
	{
		Start();
		Assert.True(FramesUntil(() => MusicManager.instance.GetState() == MusicManagerState.Playing, 300));
		MusicManager.MaxVolume = 0.25f;
		SoundManager.SetSFXVolume(0.5f);
		Assert.True(Click("ButtonOption"));
		GUIOptionsScreen options = GUIOptionsScreen.instance;
		// the sliders show the volumes; the music's (at most 1) is applied at once, the effects' to the listener
		Assert.Equal(0.25f, options.sliderMusic.GetComponent<MUISlider>().GetScrollValue(), 3);
		Assert.Equal(0.5f, options.sliderSFX.GetComponent<MUISlider>().GetScrollValue(), 3);
		MusicManager.MaxVolume = 1.5f;
		Assert.Equal(1f, MusicManager.instance.audio.volume);
		options.sliderMusic.OnSliderUpdated(0.3f);
		options.sliderSFX.OnSliderUpdated(0.6f);
		Assert.Equal(0.3f, MusicManager.instance.audio.volume, 3);
		Assert.Equal(0.6f, AudioListener.volume, 3);
		Assert.True(Click("ButtonBack"));
		Assert.True(On(GUIMainScreen.instance));
		AnalyticsManager.ReportSession();
		Assert.Contains("Music Volume=30", log.ToString());
		Assert.Contains("SFX Volume=60", log.ToString());

		Restart();
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("Music Volume"), 3);
		Assert.Equal(0.6f, SoundManager.GetSFXVolume(), 3);
		Assert.Equal(0.6f, AudioListener.volume, 3);
	}

	[Fact]
	public void LevelSelectRowsFollowTheDataAndOnlyAnUnlockedLevelStarts()
	{
		Start();
		SetStars(5001, 2);
		Assert.True(Click("ButtonPlay"));
		Host.Frame();
		GUILevelSelectScreen select = DisabledSingleton<GUILevelSelectScreen>.instance;
		Assert.Equal("2", select.starCountText.text);
		MUIList list = select.GetComponentInChildren<MUIList>();
		Assert.Equal(3, list.GetDynamicLength());
		var rows = new Dictionary<string, Transform>();
		for (int i = 0; i < 3; i++) rows[list.GetDynamicElement(i).name] = list.GetDynamicElement(i).transform;
		Assert.Equal("Boulder Beach", Text(rows["Level1"], "header"));
		Assert.Equal("5", Text(rows["Level3"], "stars_required"));
		// each row its own stars and lock
		Assert.True(rows["Level1"].Find("Star2").gameObject.activeSelf && !rows["Level1"].Find("Star3").gameObject.activeSelf);
		Assert.False(rows["Level2"].Find("Star1").gameObject.activeSelf);
		Assert.False(rows["Level2"].Find("Locked").gameObject.activeSelf);
		Assert.True(rows["Level3"].Find("Locked").gameObject.activeSelf);

		Assert.True(Click("Level3"));
		Host.Frame();
		Assert.Equal("Shell", Application.loadedLevelName);
		Assert.True(On(select));

		// two Green Throttle controllers: "How many players?" first
		GreenThrottle.controllersConnected = 2;
		Assert.True(Click("Level2"));
		Assert.True(On(GameObject.Find("PlayerSelectDialog(Clone)").transform));
		Assert.Equal("How many players?", Text(GameObject.Find("PlayerSelectDialog(Clone)").transform, "title"));
		Assert.True(Click("one_button"));
		Assert.False(GUIMainScreen.isTwoPlayer);
		Assert.True(FramesUntil(() => Application.loadedLevelName == "Level2", 10));
		Assert.Equal(5002, GameData.instance.curProgression.progressionId);

		// back at the menu, a level that its data marks unlocked starts whatever the stars
		GreenThrottle.controllersConnected = 0;
		ProgressionItemEntry level3 = ProgressionManager.instance.GetEntry(5003);
		level3.isUnlocked = true;
		try {
			Assert.True(FramesUntil(() => Data.state == LevelState.Running, 600));
			Assert.True(Click("ButtonPause"));
			Assert.True(Click("ButtonMainMenu"));
			Assert.True(Click("ok_button"));
			Assert.True(FramesUntil(() => On(GUIMainScreen.instance), 10));
			Assert.True(Click("ButtonPlay"));
			Host.Frame();
			Assert.True(Click("Level3"));
			Assert.True(FramesUntil(() => Application.loadedLevelName == "Level3", 600));
			Assert.Equal(5003, GameData.instance.curProgression.progressionId);
		} finally {
			level3.isUnlocked = false;
		}
	}

	[Fact]
	public void ALevelRunLoadsThroughTheLoadingSceneCountsDownRunsWithTheHudAndCompletes()
	{
		Start();
		Assert.True(Click("ButtonPlay"));
		Host.Frame();
		Assert.True(Click("Level1"));
		Assert.True(FramesUntil(() => Application.loadedLevelName == GameData.LoadingScene, 5));
		Assert.True(FramesUntil(() => Application.loadedLevelName == "Level1", 10));

		// the countdown: the resume screen plays "321Go" for its three seconds, then the run starts
		Assert.True(FramesUntil(() => Data.state == LevelState.Countdown, 60));
		Assert.True(On(DisabledSingleton<GUIResumeScreen>.instance));
		Assert.True(DisabledSingleton<GUIResumeScreen>.instance.GetComponent<MUIAnimator>().IsPlaying("321Go"));
		float start = Time.time;
		Assert.True(FramesUntil(() => Data.state == LevelState.Running, 300));
		Assert.InRange(Time.time - start, 2.9f, 3.2f);
		Assert.False(On(DisabledSingleton<GUIResumeScreen>.instance));

		// running: the HUD shows the score, the time counting down and freed x/y
		GUIHudScreen hud = GUIHudScreen.instance[0];
		Data.destruction[0] = 3;
		Data.buddiesTotal = 4;
		Data.buddiesFreed[0] = 1;
		Host.Frame();
		Assert.Equal("1,300", hud.scoreText.text);
		Assert.Equal("1 / 4", hud.freedText.text);
		Assert.False(hud.freedText.gameObject.activeSelf || hud.freedTextShadow.gameObject.activeSelf);	// shown only when a buddy is freed
		Assert.Equal("0:59", hud.timeText.text);
		for (int i = 0; i < 60; i++) Host.Frame();
		Assert.Equal("0:58", hud.timeText.text);

		// an item button shows the inventory's count; using it takes one and reaches the ball
		InventoryManager.instance.SetItemCount(QuickRecoveryId, 2);
		hud.ActivateQuickRecoveryButton();
		Assert.Equal("(2)", Text(hud.quickRecoveryScreen.transform, "count"));
		int used = 0;
		GUIHudScreen.QuickRecoveryClicked += () => used++;
		Assert.True(Click("QuickRecovery"));
		Assert.Equal(1, used);
		Assert.Equal(1, InventoryManager.instance.GetItemCount(QuickRecoveryId));
		Assert.False(hud.quickRecoveryScreen.activeSelf);

		Data.timeRemaining = 0.5f;
		Assert.True(FramesUntil(() => Data.state == LevelState.Complete, 60));
		Host.Frame();
		Assert.True(On(GUIResultsScreen.instance[0]));
		Assert.False(On(hud));
	}

	[Fact]
	public void PauseStopsGameTimeResumeContinuesRestartAndMainMenuAskFirst()
	{
		Start();
		PlayLevel("Level1");
		GUIHudScreen hud = GUIHudScreen.instance[0];
		int used = 0;
		GUIHudScreen.QuickRecoveryClicked += () => used++;

		Assert.True(Click("ButtonPause"));
		Assert.True(LevelLogic.instance.GameIsPaused() && On(GUIPauseScreen.instance) && !On(hud));
		float time = Time.time, left = Data.timeRemaining;
		for (int i = 0; i < 30; i++) Host.Frame();
		Assert.Equal(time, Time.time);
		Assert.Equal(left, Data.timeRemaining);

		Assert.True(Click("ButtonPause"));	// the pause screen's resume button
		Assert.True(!LevelLogic.instance.GameIsPaused() && On(hud));
		Host.Frame();
		Assert.True(Time.time > time && Data.timeRemaining < left);
		// the item events outlive the pause
		InventoryManager.instance.SetItemCount(QuickRecoveryId, 1);
		hud.ActivateQuickRecoveryButton();
		Assert.True(Click("QuickRecovery"));
		Assert.Equal(1, used);

		// Restart asks, then loads the level again
		Assert.True(Click("ButtonPause"));
		Assert.True(Click("ButtonRetry"));
		Assert.Equal("Level1", Application.loadedLevelName);
		LevelData run = Data;
		Assert.True(Click("ok_button"));
		Assert.True(FramesUntil(() => Data != run && Data.state == LevelState.Running, 600));
		Assert.Equal("Level1", Application.loadedLevelName);
		Assert.Equal(1f, Time.timeScale);

		// Main Menu asks, then goes back to the menu, reporting the level once
		Assert.True(Click("ButtonPause"));
		Assert.True(Click("ButtonMainMenu"));
		Assert.True(Click("ok_button"));
		Assert.True(FramesUntil(() => Application.loadedLevelName == "Shell" && On(GUIMainScreen.instance), 10));
		Assert.False(LevelLogic.instance != null);
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(log.ToString(), "tagEventWithAttributes Level .*Pause, Main Menu"));
	}

	[Fact]
	public void ResultsTallyAddsDiamondsKeepsBestScoreAndStarsAndNextLoadsTheUnlockedLevel()
	{
		Start();
		int balance = Singleton<InventoryManager>.instance.GetBaseCurrency();
		PlayLevel("Level1");
		Data.destruction[0] = 10;
		Data.diamondsCollected[0] = 6;
		FinishRun();
		// the tally counts up to the total: 10 blox (1000) + 6 diamonds (300), no time left
		GUIResultsScreen results = GUIResultsScreen.instance[0];
		Assert.Equal(" = 1300", results.totalScoreText.text);
		Assert.Equal("results_counter_loop", results.audio.clip.name);
		Assert.Equal("TOTAL", results.textName.text);
		Assert.Equal(balance + 6, Singleton<InventoryManager>.instance.GetBaseCurrency());
		// one star for the run, one for all (none) buddies freed; 1300 is short of the required 3000
		Assert.True(results.star2.activeSelf && !results.star3.activeSelf);
		Assert.Equal(1300, ProgressionManager.instance.GetScore(5001));
		Assert.Equal(2, ProgressionManager.instance.GetStars(5001));
		Assert.Contains("Completion=Next level at 2s", log.ToString());

		// Retry plays the level again; a lower score keeps the best
		Assert.True(Click("ButtonRetry"));
		Assert.True(FramesUntil(() => Application.loadedLevelName == "Level1" && Data.state == LevelState.Running, 600));
		FinishRun();
		Assert.Equal(1300, ProgressionManager.instance.GetScore(5001));

		// kept across a restart; Next then loads Level 2, unlocked by the two stars
		Restart();
		Assert.Equal(1300, ProgressionManager.instance.GetScore(5001));
		Assert.Equal(2, ProgressionManager.instance.GetTotalStars());
		Assert.Equal(balance + 6, Singleton<InventoryManager>.instance.GetBaseCurrency());
		PlayLevel("Level1");
		FinishRun();
		Assert.Equal(new object[] { 5001, 5002, 5003 }, ProgressionManager.progressionSaveData.Keys.Cast<object>().OrderBy(k => k.ToString()));
		Assert.True(Click("ButtonNext"));
		Assert.True(FramesUntil(() => Application.loadedLevelName == "Level2", 10));

		// Main Menu from the results: the level paused the menu music; the main menu plays it again
		Assert.True(FramesUntil(() => Data.state == LevelState.Running, 600));
		Assert.False(MusicManager.instance.audio.isPlaying);
		FinishRun();
		Assert.True(Click("ButtonMainMenu"));
		Assert.True(FramesUntil(() => Application.loadedLevelName == "Shell" && On(GUIMainScreen.instance), 10));
		Assert.True(FramesUntil(() => MusicManager.instance.audio.isPlaying && MusicManager.instance.audio.clip.name.StartsWith("music_menu_"), 300));
	}

	[Fact]
	public void ReachingTheGoalWinsAndTheResultsTotalOnlyCountsUpStepByStep()
	{
		Start();
		PlayLevel("Level1");
		Data.buddiesTotal = 2;
		Data.buddiesFreed[0] = 1;
		Data.destruction[0] = 4;
		Data.diamondsCollected[0] = 2;
		Data.timeRemaining = 30;
		LevelLogic.instance.goal.SendMessage("OnTriggerEnter", SplineRock.instance.collider);
		Host.Frame();
		Assert.True(Data.state == LevelState.Complete && Data.victory);
		GUIResultsScreen results = GUIResultsScreen.instance[0];
		int last = 0;
		var frames = new Dictionary<string, int>();
		var labels = new List<string>();
		Assert.True(FramesUntil(() => {
			string total = results.totalScoreText.text, label = results.textName.text;
			if (total.StartsWith(" = ")) {
				int value = int.Parse(total.Substring(3));
				Assert.True(value >= last, label + ": " + value + " after " + last);
				last = value;
			}
			if (label.StartsWith(" + ")) label = " + N";
			frames[label] = frames.GetValueOrDefault(label) + 1;
			if (labels.Count == 0 || labels[labels.Count - 1] != label) labels.Add(label);
			return results.buttonParent.activeSelf;
		}, 900));
		// 1 buddy (1000) + 4 blox (400) + 2 diamonds (100) + the time left (a frame short of 30 s: 2998)
		Assert.Equal(1500 + (int)(Data.timeRemaining * LevelData.extraTimeScore), last);
		Assert.Equal(4498, last);
		Assert.Equal(new[] { "", "Buddies", "Blox Busted", "Diamonds", " + N", "Time Bonus", "TOTAL" }, labels);
		// each count-up keeps its own label (half a second each) instead of showing the next step's
		Assert.InRange(frames["Blox Busted"], 55, 65);
		Assert.InRange(frames[" + N"], 25, 35);
		// two stars (a buddy missing; the score beats 3000): Next opens Level 2, unlocked by them
		Assert.True(results.star3.activeSelf && !results.star2.activeSelf);
		Assert.Equal(2, ProgressionManager.instance.GetStars(5001));
		Assert.True(Click("ButtonNext"));
		Assert.True(FramesUntil(() => Application.loadedLevelName == "Level2", 10));
	}

	[Fact]
	public void ALostRunEarnsNoStarsAndNextOpensTheLevelSelect()
	{
		Start();
		PlayLevel("Level1");
		Data.destruction[0] = 40;
		FinishRun(false);
		Assert.False(Data.victory);
		Assert.Equal(0, ProgressionManager.instance.GetStars(5001));
		Assert.True(Click("ButtonNext"));
		Assert.True(FramesUntil(() => Application.loadedLevelName == "Shell" && On(DisabledSingleton<GUILevelSelectScreen>.instance), 10));
		Assert.False(On(GUIMainScreen.instance));
	}

	[Fact]
	public void TwoPlayersEachHaveAHudAndAResultsScreenWithTheWinner()
	{
		Start();
		GreenThrottle.controllersConnected = 2;
		Assert.True(Click("ButtonPlay"));
		Host.Frame();
		Assert.True(Click("Level1"));
		Assert.True(Click("two_button"));
		Assert.True(GUIMainScreen.isTwoPlayer);
		Assert.True(FramesUntil(() => Application.loadedLevelName == "Level1" && Data.state == LevelState.Running, 600));
		Assert.True(On(GUIHudScreen.instance[0]) && On(GUIHudScreen.instance[1]));
		Data.destruction[1] = 5;
		// the second ball gone from the spawned players: its results still set up, and the run is saved
		SplineRockSpawner.GetSpawnedPlayers().RemoveAt(1);
		FinishRun();
		Assert.True(FramesUntil(() => GUIResultsScreen.instance[1].buttonParent.activeInHierarchy, 10));
		Assert.Contains("mySplineRock is null for playerIndex: 1", log.ToString());
		Assert.DoesNotContain("NullReferenceException", log.ToString());
		Assert.True(GUIResultsScreen.instance[0].YouLose.activeSelf && !GUIResultsScreen.instance[0].YouWin.activeSelf);
		Assert.True(GUIResultsScreen.instance[1].YouWin.activeSelf);
	}

	[Fact]
	public void LevelsUnlockByTotalStarsAndTheRulesFollowTheData()
	{
		Start();
		ProgressionManager p = ProgressionManager.instance;
		Assert.Equal(new[] { 3000, 5000, 8000 }, new[] { p.GetRequiredScore(5001), p.GetRequiredScore(5002), p.GetRequiredScore(5003) });
		Assert.Equal(new[] { 60, 90, 120 }, new[] { p.GetTimeLimit(5001), p.GetTimeLimit(5002), p.GetTimeLimit(5003) });
		Assert.True(p.IsUnlocked(5001) && !p.IsUnlocked(5002));
		Assert.False(p.CanLoadNextLevel(5001));
		SetStars(5001, 2);
		Assert.True(p.IsUnlocked(5002) && p.CanLoadNextLevel(5001) && !p.CanLoadNextLevel(5002));
		SetStars(5002, 3);
		Assert.True(p.IsUnlocked(5003) && p.CanLoadNextLevel(5002));
		Assert.False(p.CanLoadNextLevel(5003));	// the last level has no next
		Assert.Equal(5002, p.GetNextLevelId(5001));

		// stars: one for the won run, one for all buddies freed (both players), one for the required score
		GameData g = GameData.instance;
		g.curLevelData.victory = true;
		g.curLevelData.buddiesTotal = 3;
		g.curLevelData.buddiesFreed[0] = 2;
		Assert.Equal(1, g.GetStars(5002, 4999));
		Assert.Equal(2, g.GetStars(5002, 5000));
		g.curLevelData.buddiesFreed[1] = 1;
		Assert.Equal(3, g.GetStars(5002, 5000));

		// the debug menu's "Delete Save Data" clears the progression
		SaveDataInterface.Initialize(GameData.instance.gameObject, true);
		Assert.Equal(0, p.GetTotalStars());
	}
}
