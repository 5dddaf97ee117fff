using UnityEngine;

/*
What lasts from scene to scene (lives on MasterObject): the chosen level, its run's data, and the scene changes.
Every scene change goes through the loading scene, whose LevelLoader then loads levelToLoad.
*/
public class GameData : MonoBehaviour
{
	public const string LoadingScene = "LevelLoader";

	public static GameData instance { get { return Singleton<GameData>.instance; } }

	public class Progression
	{
		public int progressionId;
	}

	public LevelData curLevelData = new LevelData();
	public Progression curProgression = new Progression();
	public int curStars;
	public string levelToLoad;

	private bool showLevelSelect;

	public void StartLevel(int progressionId)
	{
		curProgression.progressionId = progressionId;
		LoadLevel(ProgressionManager.instance.GetScene(progressionId));
	}

	public void LoadLevel(string scene)
	{
		LoadLevel(scene, false);
	}

	// showLevelSelect: once the Shell is up, open the level select instead of the main menu
	public void LoadLevel(string scene, bool showLevelSelect)
	{
		GeneratedPlugin.DebugLog("GameData.LoadLevel(" + scene + ")");
		levelToLoad = scene;
		this.showLevelSelect = showLevelSelect;
		Application.LoadLevel(LoadingScene);
	}

	void Update()
	{
		if (showLevelSelect && Application.loadedLevelName == "Shell" && GUIMainScreen.instance.gameObject.activeSelf)
		{
			showLevelSelect = false;
			Util.SetActive(GUIMainScreen.instance.gameObject, false);
			Util.SetActive(GUILevelSelectScreen.instance.gameObject, true, false);
		}
	}

	public bool CanLoadNextLevel()
	{
		return ProgressionManager.instance.CanLoadNextLevel(curProgression.progressionId);
	}

	public void LoadNextLevel()
	{
		StartLevel(ProgressionManager.instance.GetNextLevelId(curProgression.progressionId));
	}

	// the stars the results screen shows: one for the won run, one for all buddies freed, one for the level's required score; none for a lost run
	public int GetStars(int progressionId, int score)
	{
		if (!curLevelData.victory)
		{
			return 0;
		}
		int stars = 1;
		if (curLevelData.buddiesFreed[0] + curLevelData.buddiesFreed[1] >= curLevelData.buddiesTotal)
		{
			stars++;
		}
		if (score >= ProgressionManager.instance.GetRequiredScore(progressionId))
		{
			stars++;
		}
		return stars;
	}
}
