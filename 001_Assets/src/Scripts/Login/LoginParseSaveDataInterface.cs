/*
 * Login step with priority 70 that loads the player's save data from a Parse class and also
 * uploads it. QueryCoroutine finds and caches the stored object's id for the current user.
 * LoginCoroutine retrieves that object, checks an MD5 key built from selected fields, and hands
 * the data to SaveDataInterfaceParse before loading. SaveToParse writes the current save back with
 * up to three attempts. The saving and saveAgain flags turn overlapping saves into one follow-up
 * save, and login waits for any save in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoginParseSaveDataInterface : LoginObject {
	
	public static LoginParseSaveDataInterface instance {
		get {
			return Singleton<LoginParseSaveDataInterface>.instance;
		}
	}
	
	public Hashtable data;
	int tries;
	
	/// <summary>
	/// Empty means the object id is not yet known, so QueryCoroutine looks it up; a validation
	/// mismatch clears it again.
	/// </summary>
	string parseId = string.Empty;
	
	bool saving = false;
	bool saveAgain = false;
	
	bool failedQuery;
	
	/// <summary>
	/// Fields fed, in this order, into the validation hash; changing the list or its order changes
	/// every key, so stored data would fail validation.
	/// </summary>
	public static List<string> Validation_Keys = new List<string>(new string[] {
		"username",
		"SimpleInventoryManager_baseCurrency",
		"SimpleInventoryManager_premiumCurrency",
		"SimpleInventoryManager_inventory",
		"GameData_me_IngamePlayer_xp",
		"GameData_me_IngamePlayer_highScore",
		"GameData_me_IngamePlayer_level"
	});
	
	public override int GetPriority() {
		return 70;
	}
	
	public override bool worksInEditor() {
		return true;
	}
	
	/// <summary>
	/// Skips the query when parseId is already known. Zero results leave parseId empty without
	/// failing; a failed request reports Error to LoginMasterObject, even during a save.
	/// </summary>
	IEnumerator QueryCoroutine() {
		failedQuery = false;
		
		if(string.IsNullOrEmpty(parseId)) {
			ParseQuery query = new ParseQuery();
			query.AddConstraint("username", ParseQueryComparison.Equal, ParseUser.ParseFacebookUserName);
			query.limit = 1;
			query.count = true;
			
			QueryResponse parseResponse = ParseInterface.instance.Query("ParseSaveInterfaceData", query);
			while(!parseResponse.ready) { 
				yield return null;
			}
		
			if(parseResponse.success) {
				GeneratedPlugin.DebugLog("Query Success!");
				if(parseResponse.results.Count != 0) {
					parseId = (string) ((Hashtable) parseResponse.results[0])["objectId"];
				} else {
					GeneratedPlugin.DebugLogWarning("queries zero results?");
				}
			} else {
				GeneratedPlugin.DebugLogWarning("failed to query save game data " + parseResponse.errorMessage);
				LoginMasterObject.instance.Error();
				failedQuery = true;
				yield break;
			}
		}
	}
	
	protected override IEnumerator LoginCoroutine() {
		LoginMasterObject.instance.DoStatusDialog(Util.GetLocalizedString(SmallAssets.login_retreiving_your_data));
		
		while(saving) {
			yield return null;
		}
		
		yield return StartCoroutine(QueryCoroutine());
		
		// Error has already been reported to LoginMasterObject, which decides whether to rerun
		// this step.
		if(failedQuery) {
			failedQuery = false;
			yield break;
		}
		
		// With no stored object found, the step succeeds with no network data loaded.
		if(!string.IsNullOrEmpty(parseId)) {
			RetreiveResponse retreiveresponse = ParseInterface.instance.Retrieve("ParseSaveInterfaceData", parseId);
			
			while(!retreiveresponse.ready) { 
				yield return null;
			}
			
			if(retreiveresponse.success) {
				Hashtable responsedata = retreiveresponse.obj;
				
				if(responsedata == null) {
					GeneratedPlugin.DebugLogError("failed to deserialize data!");
					LoginMasterObject.instance.Error();
					yield break;
				}
				
				string validationKey = CreateValidationKey(responsedata);
				
				// A mismatch discards the network copy: parseId is cleared, and the step finishes
				// only when the player acknowledges the dialog.
				if(validationKey != (string) responsedata["validation"]) {
					GeneratedPlugin.DebugLog("not equals\n" + validationKey + "\n" + responsedata["validation"]);
					GeneratedPlugin.DebugLogError("Validation key didn't match! = tampered data?");

					parseId = string.Empty;
					DialogManager.instance.DoOneButtonDialog(
						"You will lose your network save data",
						"Network Save Data Corrupted",
						SaveDataCorruptedAcknowledged
					);
					yield break;
				}
				
				// parsedNetworkTimestamp records whether the server timestamp string could be
				// parsed into networkTimestamp.
				SaveDataInterfaceParse.instance.loadedData = responsedata;
				SaveDataInterfaceParse.instance.parsedNetworkTimestamp = DateTime.TryParse(
					retreiveresponse.timeStamp, 
					out SaveDataInterfaceParse.instance.networkTimestamp);
				SaveDataInterface.Load();
				
			} else {
				GeneratedPlugin.DebugLogError("failed to retreive data " + retreiveresponse.errorMessage);
				GeneratedPlugin.DebugLogError("parse ID " + parseId);
				LoginMasterObject.instance.Error();
				yield break;
			}
		}
		
		loginInitialized = true;
	}
	
	void SaveDataCorruptedAcknowledged(MUIElement unused) {
		loginInitialized = true;
	}
	
	/// <summary>
	/// A call while a save is running only sets saveAgain, so several calls during one upload lead
	/// to a single follow-up save. In guest mode the snapshot is built but not uploaded.
	/// </summary>
	public void SaveToParse() {
		if(!saving) {
			saving = true;
			data = SaveDataInterface.DictionaryToHashtable(SaveGameDefaults.dictionary);
			
			data["validation"] = CreateValidationKey(data);
			data.Remove("objectId"); data.Remove("createdAt"); data.Remove("updatedAt"); // set by the server
			
			tries = 0;
			
			if(!LoginMasterObject.instance.guest) {
				StartCoroutine(instance.SaveRoutine());
			} else {
				saving = false;
			}
		} else {
			saveAgain = true;
			GeneratedPlugin.DebugLogWarning("trying to save when already saving");
		}
	}
	
	/// <summary>
	/// Each attempt repeats the query and then creates or modifies the object. On failure it
	/// restarts itself while tries is below 3: attempts 1 and 2 retry, and attempt 3 gives up and
	/// clears saving. A queued saveAgain runs only after a success.
	/// </summary>
	IEnumerator SaveRoutine() {
		tries++;
		
		yield return StartCoroutine(QueryCoroutine());
		
		CreateResponse createresponse = null;
		
		if(!failedQuery) {
			createresponse = ParseInterface.instance.CreateOrModify("ParseSaveInterfaceData", data, parseId);
			while(!createresponse.ready) {
				yield return null;
			}
		}
			
		if(!failedQuery && createresponse != null && createresponse.success) {
			parseId = createresponse.id;
			
			data = null;
			
			saving = false;
			if(saveAgain) {
				GeneratedPlugin.DebugLog("Save again!");
				saveAgain = false;
				SaveToParse();
			} else {
				GeneratedPlugin.DebugLog("Done Saving");
			}
		} else {
			GeneratedPlugin.DebugLogWarning("creation failed " + (createresponse != null ? createresponse.errorMessage : string.Empty));
			if(tries < 3) {
				StartCoroutine(SaveRoutine());
			} else {
				GeneratedPlugin.DebugLogWarning("failed to save 3 times in a row!");
				saving = false;
			}
		}		
	}
	
	public override void AddDefaults() {
		SaveDataInterface.Add("validation", string.Empty);
		SaveDataInterface.Add("username", ParseUser.parseUserName);
		SaveDataInterface.Add("visualname", ParseUser.parseVisualName);
		SaveDataInterface.Add("objectId", string.Empty);
		SaveDataInterface.Add("updatedAt", DateTime.Now.ToString());
		SaveDataInterface.Add("createdAt", DateTime.Now.ToString());
		SaveDataInterface.Add("uniqueIdentifier", SystemInfo.deviceUniqueIdentifier);
	}
	
	public override void Save() {
		SaveDataInterface.Set("username", ParseUser.parseUserName);
		SaveDataInterface.Set("visualname", ParseUser.parseVisualName);
		SaveDataInterface.Set("uniqueIdentifier", SystemInfo.deviceUniqueIdentifier); 
	}
	
	/// <summary>
	/// Concatenates the values of the Validation_Keys present in h, in list order, and returns
	/// their MD5; a missing key is logged and contributes nothing.
	/// </summary>
	public static string CreateValidationKey(Hashtable h) {
		string str = string.Empty;
		
		for(int i = 0; i < Validation_Keys.Count; i++) {
			if(h.ContainsKey(Validation_Keys[i])) {
				str += h[Validation_Keys[i]];
			} else {
				GeneratedPlugin.DebugLogWarning("dictionary doesn't contain key " + Validation_Keys[i]);
			}
		}
		
		return EncryptedPlayerPrefs.Md5(str);
	}
}
