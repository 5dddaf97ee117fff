using UnityEngine;

// The level scenes (one per level of Assets/Json/RemoteSync/progression.json.txt) and the level flow's part of the boot
// scene: the HUD, results and countdown screens, the level select's list and the level row template.
public static class Levels
{
	public static void Register()
	{
		Host.SetLayerName(11, "Player1");
		Host.SetLayerName(12, "Player2");
		// the gamepads the host has connected (GAMEPADS=2 offers two-player games)
		string pads = System.Environment.GetEnvironmentVariable("GAMEPADS");
		if (pads != null) GreenThrottle.controllersConnected = int.Parse(pads);
		foreach (ProgressionItemEntry level in ((ProgressionItemData)JsonManager.GetJsonData(typeof(ProgressionItemData))).entries)
			Host.RegisterScene(level.scene, Level);
	}

	// a level: its logic, the spawner and its spawn point, the camera that follows the ball, respawn points, the ground
	public static void Level()
	{
		Transform level = Build.Obj("Level", null).transform;
		Build.Obj("LevelLogic", level, typeof(LevelLogic));
		Transform spawn = Build.Obj("SpawnPoint", level).transform;
		spawn.position = new Vector3(0, 1, 0);
		Build.Obj("SplineRockSpawner", level, typeof(SplineRockSpawner)).GetComponent<SplineRockSpawner>().spawnPoint = spawn;
		Build.Obj("Main Camera", null, typeof(Camera), typeof(AudioListener), typeof(SplineRockCam)).tag = "MainCamera";
		for (int i = 1; i <= 3; i++)
			Build.Obj("RespawnPoint" + i, level, typeof(RespawnPoint)).transform.position = new Vector3(100 * i, 1, 0);
		BoxCollider ground = Build.Obj("Ground", level, typeof(BoxCollider)).GetComponent<BoxCollider>();
		ground.transform.position = new Vector3(250, -0.5f, 0);
		ground.size = new Vector3(600, 1, 20);
		BoxCollider goal = Build.Obj("Goal", level, typeof(BoxCollider), typeof(Trigger)).GetComponent<BoxCollider>();
		goal.transform.position = new Vector3(440, 2, 0);
		goal.size = new Vector3(2, 4, 20);
		goal.isTrigger = true;
		level.GetComponentInChildren<LevelLogic>().goal = goal.GetComponent<Trigger>();
		Gameplay.Level(spawn.position);
	}

	// a text showing a localized string of Assets/Json/RemoteSync/strings_levels.json.txt
	static void Label(Transform parent, string name, int id)
	{
		BitmapTextRenderer t = Build.Text(parent, name, null, Util.GetLocalizedString(new ManagedEntryRef(id)));
		t.LocalizedStringRef = id;
	}

	// the screens' parts the level flow looks up, added to the boot scene's screens before they are turned off
	public static void Screens(Transform parent, Transform playerSelect)
	{
		// the results' tally sounds, on the UI system's MUISounds (its button sounds come from MUISystemOptions)
		MUISounds sounds = parent.parent.Find("MUISystem").GetComponent<MUISounds>();
		sounds.resultsCounterLoop = Build.Clip("results_counter_loop", 0.5f);
		sounds.resultsItemAppear = Build.Clip("results_item_appear", 0.3f);
		sounds.oneStar = Build.Clip("one_star", 0.5f);
		sounds.twoStars = Build.Clip("two_stars", 0.5f);
		sounds.threeStars = Build.Clip("three_stars", 0.5f);

		Build.Button(playerSelect, "one_button", "one_button", -20);
		Build.Button(playerSelect, "two_button", "two_button", -20);

		Transform select = parent.Find("GUILevelSelectScreen");
		Label(select, "title", 50001);
		Label(select, "starsLabel", 50002);
		MUIList list = Build.Element("LevelList", select, 0, -50, 0, 600, 400, typeof(MUIList)).GetComponent<MUIList>();
		list.width = 600 * MUISystem.UI_WORLD_SCALE;
		list.height = 400 * MUISystem.UI_WORLD_SCALE;
		Transform options = parent.Find("GUIOptionsScreen");
		Label(options, "title", 50005);
		Label(options, "musicLabel", 50006);
		Label(options, "effectsLabel", 50007);
		Label(parent.Find("GUIPauseScreen"), "title", 50008);

		// the countdown: "321Go", three seconds, played by the resume screen's MUIAnimator
		GameObject resume = parent.Find("GUIResumeScreen").gameObject;
		Label(resume.transform, "countdown", 50009);
		Animation anim = Build.Add<Animation>(resume);
		AnimationClip clip = new AnimationClip { name = "321Go" };
		clip.SetCurve("countdown", typeof(Transform), "localScale.x", new AnimationCurve(new Keyframe(0, 2), new Keyframe(3, 1)));
		anim.AddClip(clip, "321Go");
		Build.Add<MUIAnimator>(resume).animationData.Add(new MUIAnimationData { name = "321Go", animation = anim, animationClip = clip });

		for (int i = 0; i < 2; i++) {
			GUIHudScreen hud = Build.Screen<GUIHudScreen>(parent);
			hud.hudIndex = i;
			hud.pinballAnimation = Build.Add<Animation>(hud.pinball);
			foreach (GameObject item in new[] { hud.jailKeyScreen, hud.prismGlassesScreen, hud.secondChanceScreen, hud.quickRecoveryScreen }) {
				Build.Button(item.transform, char.ToUpper(item.name[0]) + item.name.Substring(1).Replace("Screen", ""));
				Build.Text(item.transform, "count", "text");
			}

			GUIResultsScreen results = Build.Screen<GUIResultsScreen>(parent);
			results.playerIndex = i;
			foreach (MUIButton b in new[] { results.ButtonRetry, results.ButtonMainMenu, results.ButtonNext })
				b.transform.parent = results.buttonParent.transform;
			foreach (GameObject star in new[] { results.star1, results.star2, results.star3 }) Build.Text(star.transform, "star", null, "*");
			Label(results.YouWin.transform, "text", 50010);
			Label(results.YouLose.transform, "text", 50011);
		}
	}

	// the level select's row template (replacements "header", "button", "stars_required"; children "Star1".."Star3",
	// "Locked"), registered with AssetManager through the ResourceReferencer, and the levels' music
	public static Object[] Assets(Transform templates)
	{
		GameObject row = Build.Element("ProgressionEntry", templates, 0, 0, 0, 500, 80, typeof(MUIButton), typeof(RowName));
		row.GetComponent<MUIButton>().replacementKey = "button";
		Build.Text(row.transform, "header", "header");
		Label(row.transform, "starsNeeded", 50003);
		Build.Text(row.transform, "stars_required", "stars_required");
		foreach (string child in new[] { "Star1", "Star2", "Star3" }) Build.Text(Build.Obj(child, row.transform).transform, "star", null, "*");
		Label(Build.Obj("Locked", row.transform).transform, "text", 50004);
		return new Object[] { row.transform, Build.Clip("music_level_1", 60f), Build.Clip("music_level_2", 60f), Build.Clip("music_level_3", 60f) };
	}
}

// names a level row after its level's scene once it is filled, so the example can `click Level2`
public class RowName : MonoBehaviour
{
	void Start()
	{
		ProgressionItemEntry level = GetComponent<MUIButton>().customData as ProgressionItemEntry;
		if (level != null) name = level.scene;
	}
}
