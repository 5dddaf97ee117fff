/*
 * Holds the default save values and a working copy that saveable classes extend through Add; the
 * static constructor builds both once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SaveGameDefaults 
{
	/// <summary>
	/// Built-in defaults, untouched by Add.
	/// </summary>
	public static Dictionary<string, object> defaultDictionary;
	
	/// <summary>
	/// Working copy seeded from the defaults; Add writes here, so the defaults stay as built.
	/// </summary>
	public static Dictionary<string, object> dictionary;

	
	static SaveGameDefaults()
	{
		Dictionary<string, object> rawDictionary = new Dictionary<string, object>();
		
		rawDictionary.Add("PausedDateTime", string.Empty);
		// Values keep their types (bool, int or float), so readers must cast to the same type;
		// Multiplier and TotalTime are floats.
		rawDictionary.Add("IsTutorialActive", true);
		rawDictionary.Add("TutorialCheckPoint", 0);
		rawDictionary.Add("Multiplier", 1.0f);
		
		rawDictionary.Add("HighScore", 0);
		rawDictionary.Add("HighDistance", 0);
		rawDictionary.Add("HighCoins", 0);
		
		rawDictionary.Add("TotalScore", 0);
		rawDictionary.Add("TotalGames", 0);
		rawDictionary.Add("TotalDistance", 0);
		rawDictionary.Add("TotalCoins", 0);
		
		rawDictionary.Add("TotalShotsFired", 0);
		rawDictionary.Add("TotalShotsHit", 0);
		rawDictionary.Add("TotalTime", 0.0f);
		
		
		rawDictionary.Add("TotalAutoPilots", 0);
		rawDictionary.Add("TotalObstaclesDestroyed", 0);
		rawDictionary.Add("TotalCoinCollectors", 0);
		rawDictionary.Add("TotalCloakingDevices", 0);
		rawDictionary.Add("TotalMultipliers", 0);
		
		rawDictionary.Add("TotalTargetsHit", 0);
		rawDictionary.Add("TotalSuperCoins", 0);
		rawDictionary.Add("TotalPowerups", 0);
		
		rawDictionary.Add("TotalAutoRepairs", 0);
		rawDictionary.Add("TotalLightSpeeds", 0);
		rawDictionary.Add("TotalWarpSpeeds", 0);
		
		// free currency claimed.
		rawDictionary.Add("HasLikedApp", false);
		rawDictionary.Add("HasSharedApp", false);
		rawDictionary.Add("HasReviewedApp", false);
		rawDictionary.Add("HasTweetedApp", false);
		
		defaultDictionary = rawDictionary;
		dictionary = new Dictionary<string, object>(defaultDictionary);
		
	}
	
	/// <summary>
	/// Builds a Hashtable holding one key and value, usable as a default value for Add.
	/// </summary>
	public static Hashtable HashtableInitializer(object key, object value)
	{
		Hashtable table = new Hashtable();
		table.Add(key, value);
		return table;
	}
	
	public static void Add(string key, object value)
	{
		// Duplicate keys are logged and ignored, so the first value is kept.
		if (dictionary.ContainsKey(key))
		{
			GeneratedPlugin.DebugLogError("You must have unique keys.  Check saveable classes and SaveGameDefaults dictionary for existing values");
			return;
		}
		dictionary[key] = value;
	}
	
	
	
}
