/*
 * One level in the progression list, deserialized from JSON and drawn as a list row. Refresh fills
 * the row and shows the lock and up to three stars using ProgressionManager. The row's button
 * calls LoadLevelCallback, which either starts the level for one player or, when more than one
 * controller is connected, opens a player-count dialog whose buttons lead to PlayOne or PlayTwo.
 * The fields playentry and dialogHandle carry state between those steps.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ProgressionItemEntry : ListEntryData
{	
	[DefaultNameField] public string name;
	public string scene;
	public string description;
	public int requiredScore; 
	public int starsRequired;
	public int timelimit;	
	[RequireType(typeof(MUITextureAsset))] public AssetManagerRef icon;	    		
	[RequireType(typeof(AudioClip))]public AssetManagerRef music;
	
	public bool useLowEndSettings = false;	
	/// <summary>
	/// Forces the level open regardless of stars; otherwise ProgressionManager decides from the
	/// total star count.
	/// </summary>
	public bool isUnlocked = false;
	public bool isIntroLevel = false;
	public bool isOutroLevel = false;

	/// <summary>
	/// Runtime score and stars, loaded and saved by ProgressionManager.
	/// </summary>
	internal int stars = 0;
	internal int score = 0;
	
	/// <summary>
	/// Set in LoadLevelCallback; PlayOne and PlayTwo read its id, so they must run after that
	/// callback.
	/// </summary>
	private ProgressionItemEntry playentry;
	private int dialogHandle;
	
	protected override Transform CreateIfValid()
	{		
		return (Transform)(Object.Instantiate(AssetManager.instance.GetAsset<Transform>("ProgressionEntry")));
	}
	
	public override void Refresh(Transform t)
	{
		Dictionary<string, object> replacementTable = new Dictionary<string, object>();
		replacementTable["header"] = name;
	    replacementTable["button"] = new MUIButton.ButtonReplacementData(LoadLevelCallback, this);
	    replacementTable["icon"] = icon;
	    replacementTable["stars_required"] = starsRequired.ToString();	
		Util.DoReplacements(t, replacementTable);
		
		GameObject star1 = t.Find("Star1").gameObject;
		GameObject star2 = t.Find("Star2").gameObject;
		GameObject star3 = t.Find("Star3").gameObject;
		GameObject locked = t.Find("Locked").gameObject;		
		
		// This local copy shadows the field and combines the forced flag with the star check.
		bool isUnlocked = this.isUnlocked || ProgressionManager.instance.IsUnlocked(this.id);
		
		if (!isUnlocked) 
		{
			locked.SetActiveRecursively(true);
		} 
		else 
		{
			locked.SetActiveRecursively(false);
		}
		
		// Each star shows once the rating passes its index: a rating of 2 shows Star1 and Star2
		// and hides Star3.
		int numRating = ProgressionManager.instance.GetStars(this.id);
		star1.SetActiveRecursively(numRating > 0);
		star2.SetActiveRecursively(numRating > 1);
		star3.SetActiveRecursively(numRating > 2);
	}
	
	public void LoadLevelCallback(MUIElement element)
	{
		// Clicks on locked levels are ignored.
		if (!isUnlocked && !ProgressionManager.instance.IsUnlocked(id)) 
		{
			return;
		}

		playentry = (ProgressionItemEntry)element.customData;
		
		DialogManager.instance.CloseDialog(dialogHandle);
		DialogManager.instance.CloseDialog(dialogHandle);
		// More than one connected controller brings up the player-count prompt; its cancel button
		// has no handler.
		if (GreenThrottle.ControllersConnected() > 1)
		{
			Dictionary<string, object> replacementTable = new Dictionary<string, object>();
			replacementTable["title"] = "How many players?";
	    	replacementTable["two_button"] = new MUIButton.ButtonReplacementData(PlayTwo, null);
	    	replacementTable["one_button"] = new MUIButton.ButtonReplacementData(PlayOne, null);
			replacementTable["cancel_button"] = new MUIButton.ButtonReplacementData(null, null);		
			dialogHandle = DialogManager.instance.DoDialog(GUILevelSelectScreen.instance.playerSelectDialogInstance, replacementTable );
		}
		else
		{
			PlayOne(null); 
		}
	}
	
	public void PlayOne(MUIElement element)
	{
			DialogManager.instance.CloseDialog(dialogHandle);
			
			GUIMainScreen.isTwoPlayer = false;
			// A single-player run uses multiplier 1; PlayTwo sets 2 and also sets the two-player
			// flag.
			PreseedManager.PreseedMultiplier = 1; 
			
			MusicManager.Pause(true);
			GameData.instance.StartLevel(playentry.id);
			Util.SetActive(GUILevelSelectScreen.instance.gameObject, false, false);
	}
	
	
	public void PlayTwo(MUIElement element)
	{
			DialogManager.instance.CloseDialog(dialogHandle);
			
			GUIMainScreen.isTwoPlayer = true;
			PreseedManager.PreseedMultiplier = 2; 

			MusicManager.Pause(true);
			GameData.instance.StartLevel(playentry.id);
			Util.SetActive(GUILevelSelectScreen.instance.gameObject, false, false);
	}
}
