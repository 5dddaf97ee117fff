using System.Linq;
using UnityEngine;

// The game's scenes, built in code as the Unity scenes would hold them.
public static class Scenes
{
	public static void Register()
	{
		Host.SetLayerName(Build.HudLayer, "Hud");
		Host.SetLayerName(9, "Sky1");
		Host.SetLayerName(10, "Sky2");
		Host.RegisterScene("Boot", Boot);
		Host.RegisterScene("Shell", Shell);
		Host.RegisterScene(GameData.LoadingScene, Loading);
		Levels.Register();
	}

	// the boot scene: MasterObject with the managers and everything kept across scenes, then the level loader
	public static void Boot()
	{
		Build.buttonSlot = 0;
		GameObject master = Build.Obj("MasterObject", null);
		Transform m = master.transform;
		// the assets are registered (ResourceReferencer.Start) before MasterObject starts and spawns its prefabs
		ResourceReferencer refs = Build.Obj("ResourceReferencer", m, typeof(ResourceReferencer)).GetComponent<ResourceReferencer>();
		foreach (System.Type manager in new[] { typeof(MasterObject), typeof(GameData), typeof(SimpleInventoryManager),
			typeof(EquipmentManager), typeof(ProgressionManager), typeof(DayCounter), typeof(InterstitialManager),
			typeof(SocialManager), typeof(ReviewManager), typeof(AndroidBackButtonManager), typeof(SystemIdentifier), typeof(QualityMonitor),
			typeof(ParseInterface), typeof(ParseInboxMessageInterface) })
			master.AddComponent(manager);

		Transform templates = Build.Obj("Templates", m).transform;
		templates.gameObject.SetActive(false);
		Transform debugInfo = Build.Element("InfoDebugMenuEntry", templates, 0, 0, 0, 300, 80).transform;
		Build.Text(debugInfo, "info", "info");
		Transform debugButton = Build.Element("OneButtonDebugMenuEntry", templates, 0, 0, 0, 300, 50).transform;
		Build.Add<MUIButton>(debugButton.gameObject).replacementKey = "buttonCallback";
		Build.Text(debugButton, "buttonName", "buttonName");
		Transform oneShot = Build.Obj("OneShot", templates, typeof(AudioSource), typeof(PooledAudioOneShot)).transform;
		Transform purchaseManager = Build.Obj("PurchaseManager", templates, typeof(PurchaseManager)).transform;
		Transform playerSelect = Build.Dialog("PlayerSelectDialog", templates, true, true);

		DialogManager dialogs = Build.Obj("DialogManager", m, typeof(DialogManager)).GetComponent<DialogManager>();
		dialogs.StatusDialogPrefab = Build.Dialog("StatusDialog", templates, false, false);
		dialogs.OneButtonDialogPrefab = Build.Dialog("OneButtonDialog", templates, true, false);
		dialogs.TwoButtonDialogPrefab = Build.Dialog("TwoButtonDialog", templates, true, true);
		dialogs.LoadingDialogPrefab = Build.Dialog("LoadingDialog", templates, false, false, true);

		GameObject login = Build.Obj("LoginMasterObject", m);
		LoginMasterObject lmo = Build.Add<LoginMasterObject>(login);
		lmo.guestDialogPrefab = Build.Dialog("GuestDialog", templates, true, true);
		lmo.statusDialogPrefab = Build.Dialog("LoginStatusDialog", templates, false, false);
		lmo.loadingDialogPrefab = Build.Dialog("LoginLoadingDialog", templates, false, false, true);
		GameObject steps = Build.Obj("LoginSteps", login.transform);
		Build.Add<LoginFacebook>(steps).loginPrefab = Build.Dialog("FacebookLoginDialog", templates, true, true);
		foreach (System.Type step in new[] { typeof(LoginFacebookMe), typeof(LoginFacebookFriends),
			typeof(InboxManager), typeof(LoginFacebookToParse), typeof(LoginParseSaveDataInterface), typeof(LoginFriendParseSaveData),
			typeof(LoginParseSystemMessages), typeof(LoginParseMessages), typeof(LoginParseFriendsMessages) })
			steps.AddComponent(step);

		PrefabSpawner spawner = Build.Obj("PrefabSpawner", m, typeof(PrefabSpawner)).GetComponent<PrefabSpawner>();
		spawner.prefabs = new AssetManagerRef[] { "PurchaseManager" };

		MUISystemOptions.instance.uiSelect = Build.Clip("ui_select", 0.2f);
		MUISystemOptions.instance.uiMouseOver = Build.Clip("ui_mouse_over", 0.1f);
		GameObject ui = Build.Obj("MUISystem", m, typeof(Camera), typeof(MUISystem), typeof(InputEx));
		ui.layer = Build.HudLayer;
		ui.transform.position = new Vector3(0, 0, -5);

		GameObject debug = Build.Obj("DebugMenu", m, typeof(CustomizableDebugMenu));
		debug.layer = Build.HudLayer;
		CustomizableDebugMenu debugMenu = debug.GetComponent<CustomizableDebugMenu>();
		debugMenu.infoPrefab = debugInfo;
		debugMenu.oneButtonPrefab = debugButton;
		Build.Button(debug.transform, "DebugMenuButton", null, -30);
		MUIList debugList = Build.Element("DebugList", debug.transform, 0, 0, -30, 400, 500, typeof(MUIList)).GetComponent<MUIList>();
		debugList.width = 400 * MUISystem.UI_WORLD_SCALE;
		debugList.height = 500 * MUISystem.UI_WORLD_SCALE;
		if (System.Environment.GetEnvironmentVariable("DIALOG_TESTER") == "1") Build.Obj("DialogTester", m, typeof(DialogTester));
		Build.Add<BundleManagerDebug>(master).enabled = false;
		GameObject fps = Build.Obj("FPSCounter", m, typeof(SimpleFPSCounter));
		fps.layer = Build.HudLayer;
		fps.GetComponent<SimpleFPSCounter>().fpsText = Build.Text(fps.transform, "fps");

		Build.Obj("SoundManager", m, typeof(SoundManager)).GetComponent<SoundManager>().OneShotPrefab = oneShot;
		Build.Obj("MusicManager", m, typeof(AudioSource), typeof(MusicManager));

		GameObject screens = Build.Obj("ParentOfDisabled", m, typeof(ParentOfDisabled));
		Screens(screens.transform, playerSelect);

		refs.allAssets = new Object[] { purchaseManager }.Concat(MusicClips()).Concat(Levels.Assets(templates)).Concat(Gameplay.Skins(templates)).Concat(StoreScene.Assets(templates)).ToArray();

		MainCamera();
		Loading();
	}

	// the music playlists' clips (Assets/Json/NonSync/music_playlists.json.txt), blank and of set lengths
	public static AudioClip[] MusicClips()
	{
		return new[] { Build.Clip("music_default", 90f), Build.Clip("music_menu_1", 60f), Build.Clip("music_menu_2", 45f),
			Build.Clip("music_menu_3", 30f) };
	}

	// the GUI screens, off until the game turns them on
	static void Screens(Transform parent, Transform playerSelect)
	{
		Build.Screen<GUIMainScreen>(parent);
		Build.Screen<GUILevelSelectScreen>(parent).playerSelectDialogPrefab = playerSelect;
		Build.Screen<GUIOptionsScreen>(parent);
		Build.Screen<GUIInGameCurrencyStoreScreen>(parent);
		Build.Screen<GUIRealCurrencyStoreScreen>(parent);
		Build.Screen<GUIPauseScreen>(parent);
		Build.Screen<GUIResumeScreen>(parent);
		Levels.Screens(parent, playerSelect);
		StoreScene.Screens(parent);
		foreach (Transform screen in parent) screen.gameObject.SetActive(false);
	}

	static void MainCamera()
	{
		GameObject cam = Build.Obj("Main Camera", null, typeof(Camera), typeof(AudioListener));
		cam.tag = "MainCamera";
	}

	// the loading scene: the level loader and its loading screen with a tip
	public static void Loading()
	{
		GameObject loader = Build.Obj("LevelLoader", null);
		Transform screen = Build.Obj("LoadingScreen", loader.transform).transform;
		Build.Text(screen, "hint", "hint_text");
		Build.Add<LevelLoader>(loader).loadingScreenParent = screen;
	}

	public static void Shell()
	{
		MainCamera();
	}
}
