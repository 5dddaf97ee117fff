/*
 * Runs one player's in-game HUD: score, time and freed-count text (each drawn twice, as text and
 * shadow), four consumable item buttons, a timed pinball celebration and, in two-player mode, a
 * first-place marker. Each enabled HUD stores itself in the static instance array at hudIndex,
 * which is how GUIPauseScreen finds and hides the HUDs. The Activate methods show an item button
 * only when the inventory holds at least one of that item. A click raises a static event, takes
 * one from the inventory and hides the button. SetEnable(false) clears the static events unless
 * the game is paused, so handlers survive a pause.
 */
using UnityEngine;

public class GUIHudScreen : MonoBehaviour
{
    /// <summary>
    /// Inventory IDs for the four consumables, each used with InventoryManager; every ID pairs with
    /// one button screen and one static event below.
    /// </summary>
    private const int JAIL_KEY_ID = 1360054354;
    private const int PRISM_GLASSES_ID = 2102093352;
    private const int SECOND_CHANCE_ID = 94307361;
    private const int QUICK_RECOVERY_ID = 888789564;

    /// <summary>
    /// Two slots, one per player HUD; OnEnable writes this object at hudIndex, so hudIndex must be
    /// 0 or 1. GUIPauseScreen reads both slots and null-checks slot 1.
    /// </summary>
    public static GUIHudScreen[] instance = new GUIHudScreen[2];
    public GameObject jailKeyScreen;
    /// <summary>
    /// These events are static, so both HUDs raise the same events and a subscriber hears clicks
    /// from either player's button.
    /// </summary>
    public static event System.Action PrismGlassesClicked = null;
    public static event System.Action SecondChanceClicked = null;
    public static event System.Action JailKeyClicked = null;
    public static event System.Action QuickRecoveryClicked = null;

    public GameObject prismGlassesScreen;
    public GameObject secondChanceScreen;
    public GameObject quickRecoveryScreen;
    public GameObject pinball;
    public BitmapTextRenderer scoreText;
    public BitmapTextRenderer freedText;
    public BitmapTextRenderer timeText;
    public BitmapTextRenderer scoreTextShadow;
    public BitmapTextRenderer freedTextShadow;
    public BitmapTextRenderer timeTextShadow;

    public Animation pinballAnimation;
    
	public GameObject firstPlaceIndicator;
	
    /// <summary>
    /// Clip names on pinballAnimation; ShowFreed picks one of them at random.
    /// </summary>
    private string[] loops = { "victory_loop", "victory_loop2" };

    /// <summary>
    /// Seconds left before the freed display hides; Update counts it down only while isShowingFreed
    /// is true.
    /// </summary>
    private float freedTimer = 0.0f;
    private bool isShowingFreed = false;
    public MUIButton ButtonPause;
    /// <summary>
    /// Player slot of this HUD (0 or 1); it indexes instance and picks which score in Update counts
    /// as this player's.
    /// </summary>
    public int hudIndex;

    // Use this for initialization
    protected void Start()
    {
        ButtonPause.SetClickCallback(this.OnBtnPauseClicked);

        // The click callback is set on the MUIButton found among each item screen's children, not
        // on the screen object itself.
        Util.GetComponentInChildren<MUIButton>(jailKeyScreen).SetClickCallback(JailKeyClickedCallback);
        Util.GetComponentInChildren<MUIButton>(prismGlassesScreen).SetClickCallback(this.PrismGlassesClickedCallback);
        Util.GetComponentInChildren<MUIButton>(secondChanceScreen).SetClickCallback(this.SecondChanceClickedCallback);
        Util.GetComponentInChildren<MUIButton>(quickRecoveryScreen).SetClickCallback(QuickRecoveryClickedCallback);
        DeactivateSecondChanceButton();
    }

    /// <summary>
    /// The event fires before the inventory changes, so a handler that reads the count still sees
    /// the value from before the click. The count is then lowered by one. For example, 2 becomes 1
    /// and the button hides until ActivateSecondChanceButton shows it again with "(1)".
    /// </summary>
    private void SecondChanceClickedCallback(MUIElement elem)
    {
        //fire off event
        if (SecondChanceClicked != null)
        {
            SecondChanceClicked();
        }

        //remove 1 from inventory 
        int curItemCount = InventoryManager.instance.GetItemCount(SECOND_CHANCE_ID);
        InventoryManager.instance.SetItemCount(SECOND_CHANCE_ID, curItemCount - 1);

        //disable this button
        Util.SetActive(secondChanceScreen.gameObject, false);
    }

    /// <summary>
    /// Same order as the second-chance callback: raise the event, take one quick recovery from the
    /// inventory, hide the button.
    /// </summary>
    private void QuickRecoveryClickedCallback(MUIElement elem)
    {
        //fire off event
        if (QuickRecoveryClicked != null)
        {
            QuickRecoveryClicked();
        }

        //remove 1 from inventory 
        int curItemCount = InventoryManager.instance.GetItemCount(QUICK_RECOVERY_ID);
        InventoryManager.instance.SetItemCount(QUICK_RECOVERY_ID, curItemCount - 1);

        //disable this button
        Util.SetActive(quickRecoveryScreen.gameObject, false);
    }

    /// <summary>
    /// Same order as the other item callbacks: raise the event, log, take one prism glasses from
    /// the inventory, hide the button.
    /// </summary>
    private void PrismGlassesClickedCallback(MUIElement elem)
    {
        //fire off event
        if (PrismGlassesClicked != null)
        {
            PrismGlassesClicked();
        }

        //remove 1 from inventory 
        int curItemCount = InventoryManager.instance.GetItemCount(PRISM_GLASSES_ID);
        GeneratedPlugin.DebugLog("Prism Glasses button Clicked");
         InventoryManager.instance.SetItemCount(PRISM_GLASSES_ID, curItemCount - 1);

        //disable this button
        Util.SetActive(prismGlassesScreen.gameObject, false);
    }

    /// <summary>
    /// Same order as the other item callbacks: raise the event, log, take one jail key from the
    /// inventory, hide the button.
    /// </summary>
    private void JailKeyClickedCallback(MUIElement elem)
    {
        //fire off event
        if (JailKeyClicked != null)
        {
            JailKeyClicked();
        }

        //remove 1 from inventory 
        int curItemCount = InventoryManager.instance.GetItemCount(JAIL_KEY_ID);
        GeneratedPlugin.DebugLog("Jail Key button Clicked");
         InventoryManager.instance.SetItemCount(JAIL_KEY_ID, curItemCount - 1);

        //disable this button
        Util.SetActive(jailKeyScreen.gameObject, false);
    }

    public void SetScore(int val)
    {
        // "N0" adds group separators and drops decimals using the current culture; for example,
        // 1234567 becomes "1,234,567" under en-US. The shadow gets the same string so the two
        // layers match.
        scoreText.text = val.ToString("N0");
        scoreTextShadow.text = val.ToString("N0");
    }

    public void SetTime(float secs)
    {
        // TimeSpan.Minutes is only the minutes part (0–59), so hours are dropped, and Seconds is
        // cut off rather than rounded. For example, 75.4 s shows "1:15", 59.9 s shows "0:59" and
        // 3725 s (1 h 2 m 5 s) shows "2:05".
        System.TimeSpan time = System.TimeSpan.FromSeconds(secs);

        timeText.text = time.Minutes.ToString("0") + ":" + time.Seconds.ToString("00");
        timeTextShadow.text = time.Minutes.ToString("0") + ":" + time.Seconds.ToString("00");
    }

    public void SetFreed(int score, int total)
    {
        // For example, (3, 10) shows "3 / 10".
        freedText.text = score + " / " + total;
        freedTextShadow.text = score + " / " + total;
    }

    /// <summary>
    /// Calling this again while the display is up resets the timer to 3 s. The animation only
    /// restarts when nothing was showing, so repeated calls stretch the display without restarting
    /// the loop.
    /// </summary>
    public void ShowFreed()
    {
        Util.SetActive(pinball, true);
        Util.SetActive(freedText.gameObject, true);
        Util.SetActive(freedTextShadow.gameObject, true);

        freedTimer = 3.0f;
        GeneratedPlugin.DebugLog("INSIDE OF SHOW FREED!!!!");

        if (!isShowingFreed)
        {
            // Random.Range with int arguments leaves out the upper bound, so the index is 0 or 1.
            string animationname = loops[Random.Range(0, loops.Length)];
            pinballAnimation.Stop();
            pinballAnimation.Play(animationname);
            pinballAnimation.gameObject.SetActiveRecursively(true);
        }

        isShowingFreed = true;
    }

    public void Update()
    {
        if (isShowingFreed)
        {
            // The timer drops by each frame's deltaTime, so everything hides on the first frame
            // after 3 s of frames have added up.
            freedTimer -= Time.deltaTime;

            if (freedTimer <= 0.0f)
            {
                Util.SetActive(pinball, false);
                Util.SetActive(freedText.gameObject, false);
                Util.SetActive(freedTextShadow.gameObject, false);

                isShowingFreed = false;
                GeneratedPlugin.DebugLog("Should be hiding pinball guy");
                pinballAnimation.gameObject.SetActiveRecursively(false);
            }
        }
        

        // In two-player mode the marker is set every frame and stays on only while this HUD's
        // player strictly leads, so a tie turns it off on both HUDs. In one-player mode it stays
        // as SetEnable left it, which is hidden.
        if (GUIMainScreen.isTwoPlayer)
        {
            if ((GameData.instance.curLevelData.score[0] > GameData.instance.curLevelData.score[1] && hudIndex == 0) 
                || (GameData.instance.curLevelData.score[1] > GameData.instance.curLevelData.score[0] && hudIndex == 1) )
            {
                Util.SetActive(firstPlaceIndicator, true);
            }
            else
            {
                Util.SetActive(firstPlaceIndicator, false);
            }
        }
    }

    public void ActivateJailKeyButton()
    {
        // The button appears only when the count is at least 1, and the count goes in brackets to
        // Util.DoReplacements under the key "text", for example "(3)". With a count of zero the
        // button keeps whatever state it already had.
        int curItemCount = InventoryManager.instance.GetItemCount(JAIL_KEY_ID);

        if (curItemCount >= 1)
        {
            Util.DoReplacements(jailKeyScreen.transform, "text", "(" + curItemCount + ")");
            Util.SetActive(jailKeyScreen.gameObject, true);
        }
    }

    public void ActivatePrismGlassesButton()
    {
        int curItemCount = InventoryManager.instance.GetItemCount(PRISM_GLASSES_ID);
        
        if (curItemCount >= 1)
        {
            Util.DoReplacements(prismGlassesScreen.transform, "text", "(" + curItemCount + ")");
			GeneratedPlugin.DebugLog("Prism Glasses activated");
            Util.SetActive(prismGlassesScreen.gameObject, true);
        }
    }

     public void ActivateSecondChanceButton()
    {
        int curItemCount = InventoryManager.instance.GetItemCount(SECOND_CHANCE_ID);
        
        if (curItemCount >= 1)
        {
            Util.DoReplacements(secondChanceScreen.transform, "text", "(" + curItemCount + ")");
            Util.SetActive(secondChanceScreen.gameObject, true);
        } 
    }

    public void ActivateQuickRecoveryButton() 
    {
        int curItemCount = InventoryManager.instance.GetItemCount(QUICK_RECOVERY_ID);

        if (curItemCount >= 1)
        {
            Util.DoReplacements(quickRecoveryScreen.transform, "text", "(" + curItemCount + ")");
            Util.SetActive(quickRecoveryScreen.gameObject, true);
        }
    }

    /// <summary>
    /// Hides all four item buttons; the inventory and the static events stay as they are.
    /// </summary>
    public void DeactivateButtons()
    {
        DeactivatePrismGlassesButton();
        DeactivateJailKeyButton();
        DeactivateSecondChanceButton();
        DeactivateQuickRecoveryButton();
    }

    public void DeactivateJailKeyButton()
    {
       Util.SetActive(jailKeyScreen.gameObject, false);
    }

    public void DeactivatePrismGlassesButton()
    {
        Util.SetActive(prismGlassesScreen.gameObject, false);
    }

    public void DeactivateSecondChanceButton()
    {
        Util.SetActive(secondChanceScreen.gameObject, false);
    }

    public void DeactivateQuickRecoveryButton()
    {
        Util.SetActive(quickRecoveryScreen.gameObject, false);
    }

    /// <summary>
    /// Hides only the pinball; isShowingFreed stays set, so Update still counts down and hides the
    /// freed text when the timer runs out.
    /// </summary>
    public void DeactivateLittleGuy()
    {
        Util.SetActive(pinball.gameObject, false);
    }


    public void OnEnable()
    {
        // Registers before SetEnable runs, so the slot is filled even if a later step fails.
        instance[hudIndex] = this;
        SetEnable(true);
    }

    /// <summary>
    /// Reached when GUIPauseScreen hides the HUD as well as when the level ends. OnBtnPauseClicked
    /// pauses first, so here the paused check keeps the events.
    /// </summary>
    public void OnDisable()
    {
        SetEnable(false);
    }

    private void SetEnable(bool on)
    {
        if (on)
        {
            scoreText.text = string.Empty;
            freedText.text = string.Empty;
            freedTextShadow.text = string.Empty;
            timeText.text = string.Empty;
            scoreTextShadow.text = string.Empty;
            timeTextShadow.text = string.Empty;

            // Looks up the current progression's entry and, if one is found, asks AssetManager for
            // its music clip.
            ProgressionItemEntry entry = ProgressionManager.instance.GetEntry(GameData.instance.curProgression.progressionId);
            if (entry != null)
            {
                AudioClip clip = AssetManager.instance.GetAsset<AudioClip>(entry.music);
            }        
        }
        else if (LevelLogic.instance == null || !LevelLogic.instance.GameIsPaused())
        {
            PrismGlassesClicked = null;
            JailKeyClicked = null;
            SecondChanceClicked = null;
            QuickRecoveryClicked = null;
        }

        // Runs for both enable and disable: every item button, the freed text, the marker and the
        // pinball are hidden. isShowingFreed is reset so an old countdown cannot carry over into
        // the next enable.
        Util.SetActive(prismGlassesScreen.gameObject, false);
        Util.SetActive(jailKeyScreen.gameObject, false);
        Util.SetActive(secondChanceScreen.gameObject, false);
        Util.SetActive(quickRecoveryScreen.gameObject, false);

        Util.SetActive(freedText.gameObject, false);
        Util.SetActive(freedTextShadow.gameObject, false);
        
        // Only the marker is null-checked here; every other referenced object must be assigned.
        if (firstPlaceIndicator != null) 
		{
			Util.SetActive(firstPlaceIndicator, false);
		}
        
        isShowingFreed = false;
        pinballAnimation.gameObject.SetActiveRecursively(false);
        Util.SetActive(pinball, false);
    }

    private void OnBtnPauseClicked(MUIElement elem)
    {
        // The pause button does nothing unless the level is running and not already paused.
        if (GameData.instance.curLevelData.state != LevelState.Running)
            return;

        if (!LevelLogic.instance.GameIsPaused())
        {
            // Pausing happens before the pause screen turns on, because its OnEnable hides this
            // HUD and SetEnable(false) must see the game as paused to keep the events.
            LevelLogic.instance.PauseGame();
            Util.SetActive(GUIPauseScreen.instance.gameObject, true, false);
        }
    }

}
