/*
 * Saveable singleton that loads level entries once from JSON, orders them by the progression list,
 * and answers per-level queries, including the star-based unlock rule. Its state is static, so all
 * callers share one set of entries and one save table. Init must run before the getters and the
 * save methods. Load, Save and AddDefaults move each level's score and stars as text to and from a
 * Hashtable stored under one save key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProgressionManager : Saveable
{
	
	#region Variables
	private const string SAVE_DATA_KEY = "ProgressionData";
	/// <summary>
	/// Separator inside each saved value; changing it stops existing saved values from parsing.
	/// </summary>
	private const string delimeter = "|||";
	
	/// <summary>
	/// Maps each level id to its encoded score and stars; AddDefaults rebuilds it and Load replaces
	/// it.
	/// </summary>
	public static Hashtable progressionSaveData = null;
	
	
	private string[] delimeterSplitter = new string[] { delimeter };
	
	
	static bool isInitialized = false;
	/// <summary>
	/// All entries by id, including ids that are missing from progressionList.
	/// </summary>
	static Dictionary<int, ProgressionItemEntry> progression = new Dictionary<int, ProgressionItemEntry>();
	/// <summary>
	/// Level ids in play order, taken from the list file and limited to known entries; most getters
	/// check membership here.
	/// </summary>
	static List<int> progressionList = new List<int>();
	
	#endregion
	
	public static ProgressionManager instance
	{
		get
		{
			return Singleton<ProgressionManager>.instance;
		}
	}
	
	#region Initialization
	public override void Init()
	{		
		if (isInitialized) 
		{
			return;
		}
		ProgressionItemData entriesData = (ProgressionItemData)JsonManager.GetJsonData(typeof(ProgressionItemData));		
		
		// The list is fetched by path because several files share the ListData type.
		ListData listData = (ListData)JsonManager.JsonData["assets/json/remotesync/progression_list.json.txt.asset"];
		
		
		if (entriesData == null) 
		{
			GeneratedPlugin.DebugLogError("unable to get ProgressionListData");
			return;	
		}
		
		progressionList.Clear();
		progression.Clear();
		
		//build progression list
		for (int iter = 0; iter < entriesData.entries.Length; ++iter)
		{
			// A duplicate id aborts Init with the maps half filled and isInitialized still false,
			// so the next Init starts again from scratch.
			if (progression.ContainsKey(entriesData.entries[iter].id) )
			{
				GeneratedPlugin.DebugLogError("duplicate id found for progression entry with id " + entriesData.entries[iter].id + ", .... aborting.");
				return;
			}
			
			progression.Add(entriesData.entries[iter].id, entriesData.entries[iter]);
		}
		
		// List ids that have no entry are skipped.
		for (int iter = 0; iter < listData.entries.Length; ++iter)
		{
			if (progression.ContainsKey(listData.entries[iter].id))
			{
				progressionList.Add(listData.entries[iter].id);
			}			
		}
		
		isInitialized = true;
	}
	#endregion
	
	#region Getters
	public int GetRequiredScore(int id)
	{
		// Ids outside the ordered list return 0, even when an entry exists.
		if (progressionList.Contains(id))
		{
			return progression[id].requiredScore;
		}
		return 0;
	}
	
	public int GetRequiredStars(int id)
	{
		if (progressionList.Contains(id))
		{
			return progression[id].starsRequired;
		}		
		return 0;
	}
	
	public string GetScene(int id)
	{
		if (progressionList.Contains(id))
		{
			return progression[id].scene;
		}		
		return string.Empty;
	}
	
	/// <summary>
	/// True when a next level exists and the total stars meet its requirement; the last level maps
	/// to itself, so it returns false.
	/// </summary>
	public bool CanLoadNextLevel(int id)
	{
		int curStars = GetTotalStars();
		int nextLevelId = GetNextLevelId(id);
		
		GeneratedPlugin.DebugLog("canLoadNextLevel( " + id + ") => nextLevelId: " + nextLevelId);
		
		if (nextLevelId == id)
		{
			return false;
		}
		else
		{
			return curStars >= GetRequiredStars(nextLevelId);	
			
		}
		
	}
	
	public int GetTimeLimit(int id)
	{
		if (progressionList.Contains(id))
		{
			return progression[id].timelimit;
		}		
		return 0;		
	}

	public bool UsesLowEndSettings(int id)
	{
		if (progressionList.Contains(id)) 
		{
			return progression[id].useLowEndSettings;
		}		
		return false;		
	}
	
	public bool IsUnlocked(int id)
	{
		// Compares stars summed over all levels with this level's requirement: 7 total against 5
		// required unlocks it.
		int curStars = GetTotalStars();
		if (progressionList.Contains(id))
		{
			return curStars >= progression[id].starsRequired;
		}		
		return false;
	}
	
	/// <summary>
	/// Matches the scene name without regard to case over all entries, so unlisted entries can be
	/// returned here, unlike GetEntry(int).
	/// </summary>
	public ProgressionItemEntry GetEntry(string scene)
	{
		foreach (KeyValuePair<int, ProgressionItemEntry> entry in progression)
		{
			if ((entry.Value != null) && (string.Compare(entry.Value.scene, scene, true) == 0))
			{
				return entry.Value;
			}
		}
		
		return null;
		
	}
	
	public ProgressionItemEntry GetEntry(int id)
	{
		if (progressionList.Contains(id))
		{
			return progression[id];
		}
		return null;
	}
	
	/// <summary>
	/// Returns the id itself for the first level or for an unknown id.
	/// </summary>
	public int GetPreviousLevelId(int id)
	{
		if (progressionList.Contains(id))
		{
			int index = progressionList.IndexOf(id);
			int previousIndex = index - 1;
			if (previousIndex >= 0)
			{
				return progressionList[previousIndex];
			}
		}
		
		return id;
		
	}
	
	/// <summary>
	/// First locked level in play order, or 0 when every listed level is unlocked.
	/// </summary>
	public int GetNextLockedId()
	{
		for (int iter =0; iter < progressionList.Count; ++iter)
		{
			if (!IsUnlocked(progressionList[iter]))
			{
				return progressionList[iter];
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Returns the id itself for the last level or for an unknown id, which CanLoadNextLevel uses
	/// as its end test.
	/// </summary>
	public int GetNextLevelId(int id)
	{
		if (progressionList.Contains(id))
		{
			int index = progressionList.IndexOf(id);
			int nextIndex = index + 1;
			if (nextIndex < progressionList.Count)
			{
				return progressionList[nextIndex];
			}
		}

		return id;
				
	}
	
	/// <summary>
	/// Sums stars over every entry in the dictionary, not only the listed ones.
	/// </summary>
	public int GetTotalStars()
	{
		int total = 0;
		foreach (KeyValuePair<int, ProgressionItemEntry> entry in progression)
		{
			total += entry.Value.stars;
		}
		
		return total;
	}
	
	public int GetStars(int id)
	{
		if (progressionList.Contains(id))
		{
			return progression[id].stars;
		}
		return 0;
	}
	
	public int GetScore(int id)
	{
		if (progressionList.Contains(id))
		{
			return progression[id].score;
		}
		return 0;
	}
	
	
	public string GetName(int id)
	{
		if (progressionList.Contains(id))
		{
			return progression[id].name;
		}
		// Unknown ids fall back to the id as text.
		return id.ToString();
	}
	
	
	#endregion
	
	
	#region Saveable Methods
	
	/// <summary>
	/// Writes each listed level's current score and stars into the save table; the add branch and
	/// the assign branch store the same value.
	/// </summary>
	private void populateProgression()
	{
		for (int i = 0; i < progressionList.Count; ++i)
		{
			if (progression.ContainsKey(progressionList[i]))
			{
				if (!progressionSaveData.ContainsKey(progressionList[i]))
				{
					progressionSaveData.Add(progressionList[i], SerializeEntry(progression[progressionList[i]]));
				}
				else
				{
					progressionSaveData[progressionList[i]] = SerializeEntry(progression[progressionList[i]]);
				}
			}
		}
	}
	
	public override void AddDefaults()
	{
		// Also zeroes every entry's progress before seeding the table.
		progressionSaveData = new Hashtable();
		foreach (ProgressionItemEntry entry in progression.Values) { entry.score = 0; entry.stars = 0; }
		populateProgression();
		
		AddDictionaryValue(SAVE_DATA_KEY, progressionSaveData);
	}
	
	public override void Save()
	{
		populateProgression();
		SetDictionaryValue(SAVE_DATA_KEY, progressionSaveData);
	}
	
	public override void Load()
	{
		progressionSaveData = (Hashtable)GetDictionaryValue(SAVE_DATA_KEY);
		// Keys go through Convert.ToInt32, so stored keys that are not int still compare with the
		// int ids.
		foreach(object i in progressionSaveData.Keys)
		{
			int intKey = System.Convert.ToInt32(i);
			if (progressionList.Contains(intKey))
			{
				DeserializeEntry(progressionSaveData[i] as string, GetEntry(intKey));	
			}
		}
		
	}
	
	/// <summary>
	/// A score of 1200 with 3 stars encodes as 1200|||3.
	/// </summary>
	private string SerializeEntry(ProgressionItemEntry entry)
	{
		return entry.score.ToString() + delimeter + entry.stars.ToString();
	}
	
	private void DeserializeEntry(string serialized, ProgressionItemEntry entry)
	{
		
		if (!string.IsNullOrEmpty(serialized))
		{
			string[] data = serialized.Split(delimeterSplitter, System.StringSplitOptions.None);
		
			
			// A wrong part count is only logged; the first two parts are still parsed.
			if (data.Length != 2)
			{
				GeneratedPlugin.DebugLogError("Failed to deserialize save data, got split length of " + data.Length.ToString());
			}
			entry.score = int.Parse(data[0]);
			entry.stars = int.Parse(data[1]);
		}
		
		
	}
	#endregion
	

}
