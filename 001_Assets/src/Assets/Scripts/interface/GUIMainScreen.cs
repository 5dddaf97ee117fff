/*
 * Main menu that moves between screens. Play opens level select, Options opens options, and Store
 * opens the in-game store with this menu saved as the screen to return to. Menu music restarts on
 * the first Update after each enable where MusicManager.instance exists.
 */
using UnityEngine;
using System.Collections;

public class GUIMainScreen : MonoBehaviour
{
    public static GUIMainScreen instance
    {
        get { return DisabledSingleton<GUIMainScreen>.instance; }
    }

    /// <summary>
    /// Static flag that GUIHudScreen.Update reads to decide whether to manage the first-place
    /// marker.
    /// </summary>
    public static bool isTwoPlayer;

	public AudioClip menuMusic;

    // Use this for initialization
    protected void Start()
    {
        ButtonPlay.SetClickCallback(this.OnBtnPlayClicked);
        ButtonOption.SetClickCallback(this.OnBtnOptionsClicked);
        ButtonStore.SetClickCallback(this.OnBtnStoreClicked);
        ButtonGojiLogin.SetClickCallback(this.OnBtnGojiClicked);
        ButtonGojiLoggedIn.SetClickCallback(this.OnBtnGojiClicked);
    }

    bool bMenuAdvance = false;

    public MUIButton ButtonPlay;
    public MUIButton ButtonOption;
    public MUIButton ButtonStore;
    public MUIButton ButtonGojiLogin;
    public MUIButton ButtonGojiLoggedIn;

    private bool wasLoggedIn = false;
    private bool playingMusic = true;

    public void OnEnable()
    {
        // Cleared on every enable so Update starts the menu music again each time the menu
        // returns; the start waits until MusicManager.instance is not null.
        playingMusic = false;

        Util.SetActive(ButtonGojiLogin.gameObject, false);
        Util.SetActive(ButtonGojiLoggedIn.gameObject, false);
        StartCoroutine(delayedEnable());
        Analytics.Screen("Main Menu");
    }

    IEnumerator delayedEnable()
    {
        yield return 0;
    }

	public void Update(){
		if(!playingMusic && MusicManager.instance != null){
			playingMusic = true;
			MusicManager.Pause(false);
			MusicManager.Play("Menu");
		}
        // While bMenuAdvance is true, Update acts as if Play were pressed. The flag is cleared
        // every frame, so each time it is set causes at most one advance.
        if (bMenuAdvance)
        {
            OnBtnPlayClicked(null);
        }
        bMenuAdvance = false;
    }

    private void OnBtnPlayClicked(MUIElement elem)
    {
        PlayGame();
    }

    private void PlayGame()
    {
        Util.SetActive(gameObject, false);
        Util.SetActive(GUILevelSelectScreen.instance.gameObject, true, false);    
    }

    private void OnBtnOptionsClicked(MUIElement elem)
    {
        Util.SetActive(this.gameObject, false);
        Util.SetActive(GUIOptionsScreen.instance.gameObject, true);
    }

    private void OnBtnLeaderboardClicked(MUIElement elem)
    {
    }

    private void OnBtnStoreClicked(MUIElement elem)
    {
        Util.SetActive(gameObject, false);
        // lastScreen is set before the store turns on, so the store's Back button returns here.
        GUIInGameCurrencyStoreScreen.instance.lastScreen = this.gameObject;
        Util.SetActive(GUIInGameCurrencyStoreScreen.instance.gameObject, true);
    }

    private void OnBtnGojiClicked(MUIElement elem)
    {
    }
}
