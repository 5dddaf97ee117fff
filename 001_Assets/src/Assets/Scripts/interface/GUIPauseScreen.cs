/*
 * Pause menu over a running level. Opening it hides both HUDs through GUIHudScreen.instance.
 * Resume unpauses and shows them again. Retry and Main Menu first ask in a two-button dialog, and
 * on confirm they reset the level or load "Shell", unpausing and hiding the HUDs and any results
 * screens.
 */
using UnityEngine;
using System.Collections;

public class GUIPauseScreen : MonoBehaviour
{
    public static GUIPauseScreen instance
    {
        get { return DisabledSingleton<GUIPauseScreen>.instance; }
    }

    // Use this for initialization
    protected void Start()
    {
        ButtonPause.SetClickCallback(this.OnBtnPauseClicked);
        ButtonRetry.SetClickCallback(this.OnBtnRetry);
        ButtonMainMenu.SetClickCallback(this.OnBtnExit);
        ButtonGojiLogin.SetClickCallback(this.OnBtnGojiClicked);
        ButtonGojiLoggedIn.SetClickCallback(this.OnBtnGojiClicked);
    }

    public MUIButton ButtonPause;
    public MUIButton ButtonRetry;
    public MUIButton ButtonMainMenu;
    public MUIButton ButtonGojiLogin;
    public MUIButton ButtonGojiLoggedIn;

    bool wasLoggedIn = false;

    public void OnEnable()
    {
        Util.SetActive(ButtonGojiLogin.gameObject, false);
        Util.SetActive(ButtonGojiLoggedIn.gameObject, false);
        // Slot 1 is only filled once a second HUD has been enabled, so both slots are null-checked
        // before hiding.
        if (GUIHudScreen.instance[0] != null)
        {
            Util.SetActive(GUIHudScreen.instance[0].gameObject, false, false);
        }
        if (GUIHudScreen.instance[1] != null)
        {
            Util.SetActive(GUIHudScreen.instance[1].gameObject, false, false);
        }
        Analytics.Screen("Pause Menu");
    }

    IEnumerator delayedEnable()
    {
        yield return 0;
    }

    private void OnBtnPauseClicked(MUIElement elem)
    {
        AnalyticsManager.LevelAndSessionEvent("Completion", "Pause, Resume");
        LevelLogic.instance.UnpauseGame();
        Util.SetActive(gameObject, false);

        // Slot 0 is used without a check here; only slot 1 is optional.
        Util.SetActive(GUIHudScreen.instance[0].gameObject, true, false);
        if (GUIHudScreen.instance[1] != null)
        {
            Util.SetActive(GUIHudScreen.instance[1].gameObject, true, false);    
        }
        
    }

    private void OnBtnRetry(MUIElement element)
    {
        // Only the confirm choice gets a callback and the other passes null, so cancelling runs no
        // code from this screen and the pause stays in place.
        DialogManager.instance.DoTwoButtonDialog("Are you sure you want to restart? All of your current progress will be lost!", "RESTART", RetryConfirmedCallback, "RESTART", null, "CANCEL");
    }

    private void RetryConfirmedCallback(MUIElement elem){
        AnalyticsManager.LevelAndSessionEvent("Completion", "Pause, Restart");
        MusicManager.Pause(true);
        Util.SetActive(GUIHudScreen.instance[0].gameObject, false, false);
        if (GUIHudScreen.instance[1] != null)
        {
            Util.SetActive(GUIHudScreen.instance[1].gameObject, false, false);
        }
        // The level is reset while still paused, then unpaused.
        LevelLogic.instance.ResetLevel();
        LevelLogic.instance.UnpauseGame();
        Util.SetActive(gameObject, false);
        // Unity's bool test on an object is false for null or destroyed objects, so missing
        // results screens are skipped.
        if (GUIResultsScreen.instance[0])
        {
            Util.SetActive(GUIResultsScreen.instance[0].gameObject, false, false);
        }
        if (GUIResultsScreen.instance[1])
        {
            Util.SetActive(GUIResultsScreen.instance[1].gameObject, false, false);
        }
    }



    private void OnBtnExit(MUIElement element)
    {
        DialogManager.instance.DoTwoButtonDialog("Are you sure you want to quit? All of your current progress will be lost!", "QUIT GAME", QuitConfirmedCallback, "QUIT", null, "CANCEL");
    }

    private void QuitConfirmedCallback(MUIElement elem){
        AnalyticsManager.LevelAndSessionEvent("Completion", "Pause, Main Menu");
        AnalyticsManager.ReportLevel();
        
        MusicManager.Pause(true);
        
        // The level state is written into curLevelData before "Shell" loads: Tutorial if
        // playTutorial is set, otherwise Running if skipCountDown is set, otherwise PreCountdown.
        if (LevelLogic.instance.playTutorial)
        {
            GameData.instance.curLevelData.state = LevelState.Tutorial;
        }
        else if (LevelLogic.instance.skipCountDown)
        {
            GameData.instance.curLevelData.state = LevelState.Running;
        }
        else
        {
            GameData.instance.curLevelData.state = LevelState.PreCountdown;
        }
        GameData.instance.LoadLevel("Shell");

        LevelLogic.instance.UnpauseGame();
        Util.SetActive(gameObject, false);
        
        Util.SetActive(GUIHudScreen.instance[0].gameObject, false, false);
        if (GUIHudScreen.instance[1] != null)
        {
            Util.SetActive(GUIHudScreen.instance[1].gameObject, false, false);     
        }
        
        if (GUIResultsScreen.instance[0])
        {
            Util.SetActive(GUIResultsScreen.instance[0].gameObject, false, false);
        }
        if (GUIResultsScreen.instance[1])
        {
            Util.SetActive(GUIResultsScreen.instance[1].gameObject, false, false);
        }
    }

    private void OnBtnGojiClicked(MUIElement elem)
    {
    }

    public void Update()
    {
    }


}
