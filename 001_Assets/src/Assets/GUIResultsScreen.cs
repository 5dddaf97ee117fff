/*
 * Shows one player's end-of-level results. Each enable registers the screen in a two-slot static
 * array under playerIndex. Activate then computes the score parts from GameData's current level
 * data, raises the stored best score and stars on the progression entry, and saves. Update plays a
 * timed reveal: endOfLevelTimer accumulates frame time, and the first stage whose window contains
 * it runs and returns. The stages show labels, stars and count-up totals with a rising-pitch loop
 * sound, until the win/lose banner and buttons appear. The buttons hide both registered screens
 * before loading a scene.
 */
using UnityEngine;

public class GUIResultsScreen : MonoBehaviour 
{
	/// <summary>
	/// StartTime is the blank wait before the first stage. Every later stage lasts DisplayTime, so
	/// the 15 half-second stages after it end at 1.0 + 15 × 0.5 = 8.5 seconds.
	/// </summary>
	public const float StartTime = 1.0f;
	public const float DisplayTime = 0.5f;
	public const float starTime = 0.3f;

	/// <summary>
	/// Indexed by playerIndex (0 or 1); the button handlers deactivate slot 0 and, when it is set,
	/// slot 1.
	/// </summary>
	public static GUIResultsScreen[] instance = new GUIResultsScreen[2];
	
	/// <summary>
	/// Count-up loops restart at this pitch and rise by pitchIncrease every frame, so the rise
	/// depends on frame rate: 30 frames at 0.01 take the pitch from 0.9 to 1.2.
	/// </summary>
	private float initialPitch = 0.9f;
	private float pitchIncrease = 0.01f;
	
	/// <summary>
	/// Holds the previous frame's tempScore in the TOTAL stage, so the loop sound stops once the
	/// value repeats.
	/// </summary>
	private int scoreLastFrame;
	
	/// <summary>
	/// A latch shared by the stages. Stages that test !soundClamp play their one-shot only while it
	/// is false and then set it; later stages that test soundClamp play only while it is true and
	/// then clear it.
	/// </summary>
	private bool soundClamp;
	
	public MUIButton ButtonRetry;
	public MUIButton ButtonMainMenu;
	public MUIButton ButtonNext;
	
	public GameObject YouWin;
	public GameObject YouLose;
	
	bool bMenuAdvance = false;
	// Use this for initialization
	protected void Start () 
	{
		// Each button is optional; only assigned ones get a click handler.
		if(ButtonRetry != null)
		{
			ButtonRetry.SetClickCallback(OnBtnRetryClicked);
		}
		if(ButtonMainMenu != null)
		{
			ButtonMainMenu.SetClickCallback(OnBtnExitClicked);
		}
		if(ButtonNext != null)
		{
			ButtonNext.SetClickCallback(OnBtnNextClicked);
		}
		
	}
	
	/// <summary>
	/// Selects this screen's slot and this player's entries in the level data arrays; the other
	/// player is (playerIndex + 1) % 2.
	/// </summary>
	public int playerIndex;
	
	public GameObject freedParent;
	public GameObject star1;
	public GameObject star2;
	public GameObject star3;
	public GameObject buttonParent;
	public BitmapTextRenderer levelCompleted;
	public BitmapTextRenderer freedCountText;
	public BitmapTextRenderer buddiesFreedText;
	public BitmapTextRenderer textName;
	public BitmapTextRenderer totalScoreText;
	
	public BitmapTextRenderer levelCompletedShadow;
	public BitmapTextRenderer freedCountTextShadow;
	public BitmapTextRenderer buddiesFreedTextShadow;
	public BitmapTextRenderer textNameShadow;
	public BitmapTextRenderer totalScoreTextShadow;

    /// <summary>
    /// Activate runs before the analytics calls because they report new_stars; for example,
    /// new_stars of 2 gives "Next level at 2s". The banners are hidden here so they appear only at
    /// the end of Update's sequence.
    /// </summary>
    public void OnEnable ()
	{
		instance[playerIndex] = this;
		Analytics.Screen ("Results");
		Activate();
		string option = "Next level at " + new_stars.ToString() + ((new_stars > 1) ? "s" : string.Empty);
		AnalyticsManager.SessionEvent ("Completion", option);
		AnalyticsManager.LevelEvent ("Completion", option);
		AnalyticsManager.ReportSession ();
		AnalyticsManager.ReportLevel ();
		
		if(YouWin != null)
		{
			Util.SetActive(YouWin, false);	
		}
		if(YouLose != null)
		{
			Util.SetActive(YouLose, false);	
		}
	}
				
	private void OnBtnRetryClicked(MUIElement elem)
	{
		RetryLevel();
	}
	
	/// <summary>
	/// Hides both result screens, then reloads the scene that is currently loaded.
	/// </summary>
	private void RetryLevel()
	{
		Util.SetActive(instance[0].gameObject,false,false);
		if(instance[1] != null)
		{
			Util.SetActive(instance[1].gameObject,false,false);
		}
		GameData.instance.LoadLevel(Application.loadedLevelName);
	}
	
	private void OnBtnExitClicked(MUIElement elem)
	{
		Util.SetActive(instance[0].gameObject,false,false);
		if(instance[1] != null)
		{
			Util.SetActive(instance[1].gameObject,false,false);
		}
		GameData.instance.LoadLevel("Shell");
	}
	
	/// <summary>
	/// When a next level is available, the current scene name is passed to LoadLevel and then
	/// LoadNextLevel is called; otherwise "Shell" is loaded with the extra true argument.
	/// </summary>
	private void OnBtnNextClicked(MUIElement elem)
	{
		Util.SetActive(instance[0].gameObject,false,false);
		if(instance[1] != null)
		{
			Util.SetActive(instance[1].gameObject,false,false);
		}
		if( GameData.instance.CanLoadNextLevel() )
		{
			GameData.instance.LoadLevel(Application.loadedLevelName);
			GameData.instance.LoadNextLevel();
		}
		else
		{
			GameData.instance.LoadLevel("Shell", true);
		}
	}
	
	/// <summary>
	/// Clears the timer, the level data reference, and all computed scores and star counts.
	/// </summary>
	private void Deactivate()
	{
		endOfLevelTimer = 0.0f;
		levelData = null;
	    destructionNumber=0;
	    destructionScore=0;
	    jailorsScore=0;
	    diamondsScore=0;
	    timeScore=0;
	    totalBonusScore=0;
	    powerUpBonusScore=0;
	    countScore=0;
	    old_stars=0;
	    new_stars=0;
	}
	
	/// <summary>
	/// Set once the buddies count-up starts; Update then restores the loop clip if the AudioSource
	/// has lost it.
	/// </summary>
	private bool playCountdownSound;
	private float endOfLevelTimer = 0.0f;
	private LevelData levelData;
	
	int destructionNumber;
	int destructionScore;
	int jailorsScore;
	int diamondsScore;
	int timeScore;
	int totalBonusScore;
	int powerUpBonusScore;
	int countScore;
	int old_stars;
	int new_stars;
	private SplineRock mySplineRock;
	
	/// <summary>
	/// Each score part is a count times a per-item value from LevelData; for example, 5 destroyed
	/// at 100 each gives 500. The time part is cast to int, which truncates, so 12.7 seconds at 10
	/// gives 127. The diamond count is added to base currency on every call.
	/// </summary>
	private void Activate()
	{
		playCountdownSound = false;
		endOfLevelTimer = 0.0f;
		
		levelData = GameData.instance.curLevelData;
		
		Util.SetActive(buttonParent.gameObject,false);
		
		destructionNumber = levelData.destruction[playerIndex];
		destructionScore = destructionNumber * LevelData.destructionScore;
		
		jailorsScore = levelData.buddiesFreed[playerIndex] * LevelData.buddiesFreedScore;
		
		diamondsScore = levelData.diamondsCollected[playerIndex] * LevelData.diamondsScore;
		
		timeScore = (int)(levelData.timeRemaining * LevelData.extraTimeScore);
		powerUpBonusScore = levelData.powerUpPoints;
		InventoryManager.instance.AddBaseCurrency(levelData.diamondsCollected[playerIndex]);
		
		totalBonusScore = timeScore + powerUpBonusScore;
		
		countScore = 0;
		// The score is zeroed before summing, so a repeated Activate does not add onto an earlier
		// total.
		levelData.score[playerIndex] = 0;
		levelData.score[playerIndex]+=destructionScore;
		levelData.score[playerIndex]+=jailorsScore;
		levelData.score[playerIndex]+=diamondsScore;
		levelData.score[playerIndex]+=timeScore;
		levelData.score[playerIndex]+=powerUpBonusScore;
		
		ProgressionItemEntry pEntry = ProgressionManager.instance.GetEntry(GameData.instance.curProgression.progressionId);
		// Without an entry the method stops here, skipping stars, saving and the mySplineRock
		// lookup; old_stars and new_stars keep their earlier values.
		if (pEntry == null) 
		{
			// progression entry doesn't exists, so return
			return;
		}
		old_stars = pEntry.stars;
		
		// Stars come from both players' scores combined, while the best score saved below uses
		// only this player's score.
		int combinedScore = levelData.score[playerIndex] + levelData.score[(playerIndex + 1) % 2];
		new_stars = GameData.instance.GetStars(GameData.instance.curProgression.progressionId, combinedScore);
		GameData.instance.curStars = new_stars;

		GeneratedPlugin.DebugLog("Current Level " + GameData.instance.curProgression.progressionId);
		
		// Update reads gameObject.audio directly, so an AudioSource is added here when none
		// exists.
		if(gameObject.audio == null)
		{
			gameObject.AddComponent(typeof(AudioSource));
		}
		if(SoundManager.instance != null && MUISounds.instance != null)
		{
			gameObject.audio.clip = MUISounds.instance.resultsCounterLoop;
    		gameObject.audio.loop = true;
			gameObject.audio.pitch = initialPitch;	
		}
		
		int old_score = pEntry.score;
		// Score and stars on the entry are only ever raised, never lowered, before saving.
		if(levelData.score[playerIndex] > pEntry.score)
		{
			pEntry.score = levelData.score[playerIndex];
		}
		GeneratedPlugin.DebugLog("score => is: " + this.levelData.score[playerIndex]
			+ ", was: " + old_score + ", saving: " + pEntry.score);

		if(new_stars > pEntry.stars)
		{
			pEntry.stars = new_stars;
		}
		GeneratedPlugin.DebugLog("stars => was: " + old_stars + ", is: "
			+ new_stars + ", saving: " + pEntry.stars);
		
		// If the spawner has no entry for playerIndex, an error is logged and mySplineRock keeps
		// its previous value; the first two timed stages need it.
		var players = SplineRockSpawner.GetSpawnedPlayers();
		if(players != null && playerIndex < players.Count)
		{
			mySplineRock = players[playerIndex];
		}
		else
		{
			GeneratedPlugin.DebugLogError("mySplineRock is null for playerIndex: " + playerIndex);
		}
		
		if(GUIMainScreen.isTwoPlayer && mySplineRock != null)
		{
			// Ties count as a win for both players: 300 against 300 sets won on each.
			if(levelData.score[playerIndex] >= levelData.score[(playerIndex+1)%2])
			{
				mySplineRock.won = true;
			}
		}
		
		SaveDataInterface.Save();
		
	}
	
    private bool newStarAwarded;
	
    /// <summary>
    /// Lets each star effect play once per stage. The buddies stage and the TOTAL stage clear it so
    /// that the second and third effects can play.
    /// </summary>
    private bool effectPlayed;

	/// <summary>
	/// Guards the level-completed one-shot. Both the level-completed stage and the first-star stage
	/// try to play it, so it sounds only once.
	/// </summary>
	private bool playedSound1;
	
	public Transform StarPrefab;
	
	/// <summary>
	/// Windows are found by subtracting each stage's length from the elapsed time in turn. For
	/// example, at 2.3 s: 2.3 − 1.0 = 1.3, minus 0.5 = 0.8, minus 0.5 = 0.3, which falls inside the
	/// first-star window.
	/// </summary>
	public void  Update ()
	{
		if(!Application.isPlaying)
			return;

		if(SoundManager.instance != null && MUISounds.instance != null && gameObject.audio.clip == null && playCountdownSound)
		{
			gameObject.audio.clip = MUISounds.instance.resultsCounterLoop;
    		gameObject.audio.loop = true;
		}
		
		endOfLevelTimer += Time.deltaTime;
		
		float tempTime = endOfLevelTimer;
		
		// During the first second, every frame hides the stars and clears all texts. Shadow texts
		// are cleared only in single-player, the only mode that writes them.
		if(tempTime < StartTime)
		{	// wait a moment before starting
			Util.SetActive(star1.gameObject,false);
			Util.SetActive(star2.gameObject,false);
			Util.SetActive(star3.gameObject,false);
			Util.SetActive(freedParent.gameObject,false);
			textName.text = string.Empty;
			totalScoreText.text = string.Empty;
			levelCompleted.text = string.Empty;
			buddiesFreedText.text = string.Empty;
			freedCountText.text = string.Empty;
			if(!GUIMainScreen.isTwoPlayer)
			{
				if(textNameShadow != null)
				{
					textNameShadow.text = string.Empty;
				}
				if(totalScoreTextShadow != null)
				{
					totalScoreTextShadow.text = string.Empty;
				}
				if(levelCompletedShadow != null)
				{
					levelCompletedShadow.text = string.Empty;
				}
				if(buddiesFreedTextShadow != null)
				{
					buddiesFreedTextShadow.text = string.Empty;
				}
				if(freedCountTextShadow != null)
				{
					freedCountTextShadow.text = string.Empty;
				}
			}
			return;
		}
		
		tempTime -= StartTime;
		
		if(tempTime < DisplayTime)
		{ // do nothing
			return;
		}
		
		tempTime -= DisplayTime;
		
		// Without mySplineRock, this stage and the next fall through with tempTime going negative,
		// so the buddies stage shows from 1.5 s instead of 2.5 s.
		if(tempTime < DisplayTime && mySplineRock != null)
		{	
			levelCompleted.text = "LEVEL COMPLETED!";
			if(!GUIMainScreen.isTwoPlayer)
			{
				levelCompletedShadow.text = "LEVEL COMPLETED!";
			}
			
			
			if(!playedSound1)
			{
				MUISounds.instance.PlayUISound(MUISounds.instance.resultsItemAppear,1.0f,1.0f);
				playedSound1 = true;
			}
			// Sets the latch without playing, so the following stages that test !soundClamp stay
			// silent.
			if(SoundManager.instance != null && MUISounds.instance != null && !soundClamp)
			{
				soundClamp = true; 
			}	
			return;
		}
		
		tempTime -= DisplayTime;
		
		if(tempTime < DisplayTime && mySplineRock != null)
		{	
			if(!effectPlayed)
			{
				PlayStarEffect(1);
				effectPlayed = true;
			}

				
			// The first star needs no condition besides reaching this stage.
			Util.SetActive(star1.gameObject,true);
			if(!playedSound1)
			{
				MUISounds.instance.PlayUISound(MUISounds.instance.resultsItemAppear,1.0f,1.0f);
				playedSound1 = true;
			}
			
			return;
		}
		
		tempTime -= DisplayTime;
		
		if(tempTime < DisplayTime)
		{	
			effectPlayed = false;
			Util.SetActive(freedParent.gameObject,true);
			// Shows this player's freed count against the level total, e.g. "3 / 5". effectPlayed
			// is cleared just above so that the second star's effect can play.
			freedCountText.text = levelData.buddiesFreed[playerIndex].ToString() + " / " + levelData.buddiesTotal.ToString();
			buddiesFreedText.text = "BUDDIES";
			
			if(!GUIMainScreen.isTwoPlayer)
			{
				buddiesFreedTextShadow.text = "BUDDIES";
				freedCountTextShadow.text = levelData.buddiesFreed[playerIndex].ToString() + " / " + levelData.buddiesTotal.ToString();
			}
			if(SoundManager.instance != null && MUISounds.instance != null && !soundClamp)
			{
				MUISounds.instance.PlayUISound(MUISounds.instance.resultsItemAppear,1.0f,1.0f);
				soundClamp = true; 
			}	
			return;
		}
		
		tempTime -= DisplayTime;
		
		if(tempTime < DisplayTime)
		{	
			// The second star needs both players' freed counts together to reach the total, e.g. 2
			// + 3 against 5.
			int combinedJailed = GameData.instance.curLevelData.buddiesFreed[0] + GameData.instance.curLevelData.buddiesFreed[1];
			if(combinedJailed >= GameData.instance.curLevelData.buddiesTotal)
			{
				if(!effectPlayed)
				{
					PlayStarEffect(2);
					effectPlayed = true;
				}
				Util.SetActive(star2.gameObject,true);
			}
			
			if(SoundManager.instance != null && MUISounds.instance != null && !soundClamp)
			{
				MUISounds.instance.PlayUISound(MUISounds.instance.resultsItemAppear,1.0f,1.0f);
				soundClamp = true; 
			}	
			
			return;
		}
		
		tempTime -= DisplayTime;
		
		if(tempTime < DisplayTime)
		{
			textName.text = "Buddies";
			if(!GUIMainScreen.isTwoPlayer)
			{
				textNameShadow.text = "Buddies";
			}
			if(SoundManager.instance != null && MUISounds.instance != null && !soundClamp)
			{
				MUISounds.instance.PlayUISound(MUISounds.instance.resultsItemAppear,1.0f,1.05f);
				soundClamp = true; 
			}	
			
			return;
		}
		
		tempTime -= DisplayTime;
		
		
		// score falls linearly from jailorsScore to 0 across the window, so the shown total rises
		// from countScore towards countScore + jailorsScore. With 400 at tempTime 0.25, score is
		// 200 and 200 more is shown. The full value appears in later stages, which add the whole
		// part.
		if(tempTime < DisplayTime)
		{	
			int score = (int) ((float) jailorsScore * (DisplayTime-tempTime) / DisplayTime);
			
			totalScoreText.text = " = " + (countScore + (jailorsScore - score)).ToString();
			if(!GUIMainScreen.isTwoPlayer)
			{
				totalScoreTextShadow.text = " = " + (countScore + (jailorsScore - score)).ToString();
			}
			
			// The loop restarts at initialPitch when it is not playing, and its pitch climbs every
			// frame of the stage.
			if(!gameObject.audio.isPlaying)
			{
				audio.clip = MUISounds.instance.resultsCounterLoop;
				audio.loop = true;
				audio.pitch = initialPitch;
				audio.Play();
			}
			
			playCountdownSound = true;
			audio.pitch += pitchIncrease;
			return;
		}
		
		tempTime -= DisplayTime;
		
		
		if(tempTime < DisplayTime)
		{	
			textName.text = "Blox Busted";
			if(!GUIMainScreen.isTwoPlayer)
			{
				textNameShadow.text = "Blox Busted";
			}
			if(SoundManager.instance != null && MUISounds.instance != null && !soundClamp)
			{
				MUISounds.instance.PlayUISound(MUISounds.instance.uiSelect,1.0f,1.1f);
				soundClamp = true; 
			}	
			return;
		}
		
		tempTime -= DisplayTime;
		
		
		if(tempTime < DisplayTime)
		{	
			// count up number of destroyed enemies!
			int score = (int) ((float) destructionScore * (DisplayTime-tempTime) / DisplayTime);
			
			totalScoreText.text = " = " + (countScore + jailorsScore + destructionScore-score).ToString();
			if(!GUIMainScreen.isTwoPlayer)
			{
				totalScoreTextShadow.text = " = " + (countScore + jailorsScore + destructionScore - score).ToString();
			}
			
			// The loop starts only when there is something to count, and stops at once when this
			// part is zero.
			if(!gameObject.audio.isPlaying && destructionScore > 0)
			{
				audio.clip = MUISounds.instance.resultsCounterLoop;
				audio.loop = true;
				audio.pitch = initialPitch;
				audio.Play();
			}
			if(destructionScore <= 0)
			{
				audio.Stop();
			}
			else
			{
				audio.pitch += pitchIncrease;
			}
			return;
		}


		tempTime -= DisplayTime;
		
		if(tempTime < DisplayTime)
		{	
			textName.text = "Diamonds";
			if(!GUIMainScreen.isTwoPlayer)
			{
				textNameShadow.text = "Diamonds";
			}
			if(SoundManager.instance != null && MUISounds.instance != null && soundClamp)
			{
				MUISounds.instance.PlayUISound(MUISounds.instance.resultsItemAppear,1.0f,1.05f);
				soundClamp = false; 
			}	
			return;
		}
		
		tempTime -= DisplayTime;
		
		
		if(tempTime < DisplayTime)
		{	
			int score = (int) ((float) diamondsScore * (DisplayTime-tempTime) / DisplayTime);
			
			// The name text shows the diamond points still to add, counting down while the total
			// counts up.
			textName.text = " + " + score.ToString();
			totalScoreText.text = " = " + (countScore + (destructionScore) + jailorsScore + (diamondsScore-score)).ToString();
			if(!GUIMainScreen.isTwoPlayer)
			{
				textNameShadow.text = " + " + score.ToString();
				totalScoreTextShadow.text = " = " + (countScore + (destructionScore) + jailorsScore + (diamondsScore-score)).ToString();
			}
			
		if(!gameObject.audio.isPlaying && diamondsScore > 0)
		{
			audio.clip = MUISounds.instance.resultsCounterLoop;
			audio.loop = true;
			audio.pitch = initialPitch;
			audio.Play();
		}
		if(diamondsScore <= 0)
		{
			audio.Stop();
		}
		else
		{
			audio.pitch += pitchIncrease;
		}
		return;
		}
		
		tempTime -= DisplayTime;
		
		if(tempTime < DisplayTime)
		{	
			textName.text = "Time Bonus";
			if(!GUIMainScreen.isTwoPlayer)
			{
				textNameShadow.text = "Time Bonus";
			}
			if(SoundManager.instance != null && MUISounds.instance != null && soundClamp)
			{
				MUISounds.instance.PlayUISound(MUISounds.instance.uiSelect,1.0f,1.1f);
				soundClamp = false; 
			}	
			
			return;
		}
		
		tempTime -= DisplayTime;
		
		
		if(tempTime < DisplayTime)
		{	
			// Counts up the time and power-up bonus together, yet the loop is gated on timeScore
			// alone and its pitch rises by 0.05 per frame. It stops when the remaining amount
			// reaches 0 or there is no time bonus.
			int score = (int) ((float) totalBonusScore * (DisplayTime-tempTime) / DisplayTime);
			
			totalScoreText.text = " = " + (countScore + destructionScore + jailorsScore + diamondsScore + (totalBonusScore-score)).ToString();
			if(!GUIMainScreen.isTwoPlayer)
			{
				totalScoreTextShadow.text = " = " + (countScore + destructionScore + jailorsScore + diamondsScore + (totalBonusScore-score)).ToString();
			}

			if(!gameObject.audio.isPlaying && timeScore > 0)
			{
				audio.Play();
			}	
			audio.pitch += 0.05f;
			if(score <= 0 || timeScore <= 0)
			{
				audio.Stop();
			}
			return;
		}

		
		tempTime -= DisplayTime;
		
		
		if(tempTime < DisplayTime)
		{	
			effectPlayed = false;
			textName.text = "TOTAL";
			// The total here equals the sum reached by the count-ups, since powerUpBonusScore was
			// copied from powerUpPoints.
			totalScoreText.text = " = " + (countScore + destructionScore + jailorsScore + diamondsScore + timeScore + levelData.powerUpPoints).ToString();
			if(!GUIMainScreen.isTwoPlayer)
			{
				textNameShadow.text = "TOTAL";
				totalScoreTextShadow.text = " = " + (countScore + destructionScore + jailorsScore + diamondsScore + timeScore + levelData.powerUpPoints).ToString();
			}
			
			int tempScore = countScore + destructionScore + jailorsScore + diamondsScore + totalBonusScore;
			if(!gameObject.audio.isPlaying && timeScore > 0)
			{
				audio.Play();
			}	
			
			audio.pitch += pitchIncrease;
			
			// tempScore does not change within this stage, so from the stage's second frame it
			// matches scoreLastFrame and the loop stops with its pitch reset.
			if(scoreLastFrame == tempScore || (gameObject.audio.isPlaying && timeScore <= 0))
			{
				audio.Stop();
				audio.pitch = initialPitch;
			}

			scoreLastFrame = tempScore;
			return;
		}
		
		tempTime -= DisplayTime;
		
		
		if(tempTime < DisplayTime)
		{	
			// award new stars if obtained
			if(levelData.score[playerIndex] >= ProgressionManager.instance.GetRequiredScore(GameData.instance.curProgression.progressionId))
			{
				// The third star is shown when this player's own score reaches the progression's
				// required score, not the combined score used for new_stars.
				Util.SetActive(star3.gameObject,true);
				if(!effectPlayed)
				{
					PlayStarEffect(3);
					effectPlayed = true;
				}
			}	
			
			
			if(SoundManager.instance != null && MUISounds.instance != null && soundClamp)
			{
				MUISounds.instance.PlayUISound(MUISounds.instance.resultsItemAppear,1.0f,1.0f);
				soundClamp = false; 
			}
			
			return;
		}
		
		// Once every window has passed, this runs each frame. In two-player mode the banner
		// follows the same ties-win comparison as Activate, and the buttons become active.
		if(GUIMainScreen.isTwoPlayer)
		{
			if(levelData.score[playerIndex] >= levelData.score[(playerIndex+1)%2])
			{
				Util.SetActive(YouWin.gameObject,true);	
			}
			else
			{
				Util.SetActive(YouLose.gameObject,true);	
			}
		}
		Util.SetActive(buttonParent.gameObject,true);
	}


	/// <summary>
	/// A location of 2 or 3 picks the second or third star's clip and position; any other value
	/// uses the first. Without StarPrefab, nothing plays or spawns.
	/// </summary>
	private void PlayStarEffect(int location)
	{		
		if(StarPrefab != null)
		{
			if(MUISounds.instance != null)
			{
				AudioClip c = MUISounds.instance.oneStar;
				if(location == 2)
				{
					c = MUISounds.instance.twoStars;
				}
				else if(location == 3)
				{
					c = MUISounds.instance.threeStars;
				}
				
				if(c != null)
				{
					MUISounds.instance.PlayUISound(c);
				}
			}
				
			Vector3 pos = star1.transform.position;
			if(location == 2)
			{
				pos = star2.transform.position;
			}
			else if(location == 3)
			{
				pos = star3.transform.position;
			}
			Pool.Instantiate(StarPrefab, pos, Quaternion.identity);
		}
	}
	
}
