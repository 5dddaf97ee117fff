using UnityEngine;
using System.Collections;

/*
Runs a level scene: spawns the players (SplineRockSpawner), shows the HUDs, counts down with the resume screen's
"321Go", then runs while the level's time limit counts down, and shows the results when the time is up or a player
reaches the goal.
*/
public class LevelLogic : MonoBehaviour
{
	public static LevelLogic instance { get { return Singleton<LevelLogic>.instance; } }

	public bool playTutorial;
	public bool skipCountDown;
	public Trigger goal;

	private bool paused;
	private bool timeLimited;

	private int players { get { return GUIMainScreen.isTwoPlayer ? 2 : 1; } }

	void Start()
	{
		LevelData data = GameData.instance.curLevelData = new LevelData();
		data.state = playTutorial ? LevelState.Tutorial : (skipCountDown ? LevelState.Running : LevelState.PreCountdown);

		ProgressionItemEntry entry = ProgressionManager.instance.GetEntry(GameData.instance.curProgression.progressionId);
		if (entry == null)
		{
			entry = ProgressionManager.instance.GetEntry(Application.loadedLevelName);
		}
		if (entry != null)
		{
			GameData.instance.curProgression.progressionId = entry.id;
			data.timeRemaining = entry.timelimit;
		}
		timeLimited = data.timeRemaining > 0;

		SplineRockSpawner.instance.Init();
		ShowScreens(typeof(GUIHudScreen), true);
		StartCoroutine(Run());
	}

	IEnumerator Run()
	{
		LevelData data = GameData.instance.curLevelData;
		while (!SplineRockSpawner.SpawnedPlayers())
		{
			yield return null;
		}
		if (data.state != LevelState.Running)
		{
			data.state = LevelState.Countdown;
			GameObject resume = GUIResumeScreen.instance.gameObject;
			Util.SetActive(resume, true);
			MUIAnimator animator = resume.GetComponent<MUIAnimator>();
			do
			{
				yield return null;
			} while (animator != null && animator.IsPlaying("321Go"));
			Util.SetActive(resume, false);
			data.state = LevelState.Running;
		}
	}

	void Update()
	{
		LevelData data = GameData.instance.curLevelData;
		if (data.state != LevelState.Running || paused)
		{
			return;
		}
		if (timeLimited)
		{
			data.timeRemaining = Mathf.Max(0, data.timeRemaining - Time.deltaTime);
		}
		for (int i = 0; i < players; i++)
		{
			data.score[i] = data.destruction[i] * LevelData.destructionScore
				+ data.buddiesFreed[i] * LevelData.buddiesFreedScore
				+ data.diamondsCollected[i] * LevelData.diamondsScore;
			GUIHudScreen hud = GUIHudScreen.instance[i];
			if (hud != null)
			{
				hud.SetScore(data.score[i]);
				hud.SetTime(data.timeRemaining);
				hud.SetFreed(data.buddiesFreed[i], data.buddiesTotal);
			}
		}
		bool reachedGoal = goal != null && goal.triggered;
		if (reachedGoal || (timeLimited && data.timeRemaining <= 0))
		{
			// a level without a goal is won by lasting until the time is up
			data.victory = reachedGoal || goal == null;
			data.state = LevelState.Complete;
			GeneratedPlugin.DebugLog("Level complete, victory: " + data.victory);
			ShowScreens(typeof(GUIHudScreen), false);
			ShowScreens(typeof(GUIResultsScreen), true);
		}
	}

	// the HUD and results screens wait inactive under ParentOfDisabled, one per player index
	private void ShowScreens(System.Type type, bool on)
	{
		foreach (Component screen in ParentOfDisabled.instance.GetComponentsInChildren(type, true))
		{
			GUIHudScreen hud = screen as GUIHudScreen;
			int index = (hud != null) ? hud.hudIndex : ((GUIResultsScreen)screen).playerIndex;
			if (index < players)
			{
				Util.SetActive(screen.gameObject, on, false);
			}
		}
	}

	public bool GameIsPaused()
	{
		return paused;
	}

	public void PauseGame()
	{
		paused = true;
		Time.timeScale = 0;
	}

	public void UnpauseGame()
	{
		paused = false;
		Time.timeScale = 1;
	}

	// the run starts over: the level is loaded again
	public void ResetLevel()
	{
		GameData.instance.LoadLevel(Application.loadedLevelName);
	}
}
