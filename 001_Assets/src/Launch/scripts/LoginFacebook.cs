/*
 * Login steps that sign the player into Facebook and record their profile and friends. They then
 * log into a Parse user derived from the Facebook id and fetch which friends also play, along with
 * those friends' profile pictures. Each step is a LoginObject with a GetPriority value; it reports
 * success by setting loginInitialized and failure through failed or
 * LoginMasterObject.instance.Error. The steps pass results through static fields:
 * LoginFacebookMe.myFacebookEntry feeds ParseUser and LoginFacebookToParse, and
 * LoginFacebookFriends.facebookEntries feeds LoginFriendParseSaveData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class FacebookEntry
{
	public string name = string.Empty;
	public string id = string.Empty;
	
	Texture2D _icon = null;
	/// <summary>
	/// The setter pushes a new texture into the bound UI element and does nothing when the same
	/// texture is set again.
	/// </summary>
	public Texture2D icon 
	{
		get {return _icon;}
		set
		{
			if (value != _icon)
			{
				_icon = value;
				if (uiIconElement != null)
				{
					Util.DoReplacements(uiIconElement, "icon", _icon);
				}
			}
		}
	}
	public Transform uiIconElement;
}

public class LoginFacebook : LoginObject
{
	public Transform loginPrefab;
	Transform loginInstance;
	public string loginDialogName;
	public bool skipFirstTime = false;
	bool tryingToLogin = false;
	bool isFirstTime = true;
	public static LoginFacebook instance
	{
		get
		{
			return Singleton<LoginFacebook>.instance;
		}
	}
	
	public override int GetPriority()
	{
		return 10;
	}

	internal bool skipGuestChoice;
	
	/// <summary>
	/// The login dialog is created once from the prefab, parented here and hidden until DoDialog
	/// shows it.
	/// </summary>
	public void Awake()
	{
		loginInstance = (Transform)Instantiate(loginPrefab);
		loginInstance.parent = gameObject.transform;
		Util.SetActive(loginInstance.gameObject, false);
	}
	
	public void Login()
	{
		ResetLogin();
		StartCoroutine(LoginCoroutine());
	}
	
	/// <summary>
	/// If DayCounter reports firstTime and skipFirstTime is set, the step fails. With no app id it
	/// logs and reports done without Facebook, and with a valid session it is done at once.
	/// Otherwise the first attempt shows a dialog offering login or guest play, later attempts
	/// start login directly, and loginInitialized is left for LoginSuccessful to set.
	/// </summary>
	protected override IEnumerator LoginCoroutine()
	{
		if (skipFirstTime && DayCounter.instance.firstTime)
		{
			failed = true;
			yield return 0;
		}
		else
		{
			if (MasterObject.build.FacebookAppID == null)
			{
				GeneratedPlugin.DebugLogError("FacebookAppID is null");
				loginInitialized = true;
			}
			
			if (MasterObject.build.FacebookAppID != null)
			{
				FacebookBinding.init(MasterObject.build.FacebookAppID);
				if (!FacebookBinding.isSessionValid())
				{
					if (!tryingToLogin && !skipGuestChoice && isFirstTime)
					{
						// Cleared so the choice dialog appears only once; LoginFailed sets it back
						// so the next attempt offers the choice again.
						isFirstTime = false;
						
						Dictionary<string,object> dialogReplacementData  = new Dictionary<string, object>();
						dialogReplacementData.Add("ok_button",  new MUIButton.ButtonReplacementData( AttemptToLoginDialog , null));
						dialogReplacementData.Add("cancel_button",  new MUIButton.ButtonReplacementData( LoginMasterObject.instance.GuestConfirmDialog , null));
						LoginMasterObject.instance.DoDialog(loginInstance, dialogReplacementData);
						yield return 0;
					}
					else
					{
						AttemptToLoginDialog(null);
						yield break;
					}
				}
				else
				{
					loginInitialized = true;
				}
			}
		}
	}
	
	public override void ResetLogin()
	{
		tryingToLogin = false;
	}
	
	/// <summary>
	/// tryingToLogin stays set until ResetLogin or LoginFailed clears it, so a rerun of
	/// LoginCoroutine goes straight to login instead of showing the choice dialog.
	/// </summary>
	void AttemptToLoginDialog(MUIElement unused)
	{
		LoginMasterObject.instance.CloseDialogs();
		skipGuestChoice = false;
		tryingToLogin = true;
		FacebookBinding.login();
		LoginMasterObject.instance.DoStatusDialog(Util.GetLocalizedString("Facebook_Trying_To_Log_In"));
	}
	
	void LoginSuccessful()
	{
		loginInitialized = true;
	}
	
	void LoginFailed(string error)
	{
		tryingToLogin = false;
		isFirstTime = true;
		
		GeneratedPlugin.DebugLogError(error);
		LoginMasterObject.instance.Error();
	}
}

[RequireComponent(typeof(LoginFacebook))]
public class LoginFacebookFriends : LoginObject
{
	public static Dictionary<string, FacebookEntry> facebookEntries = null;
	public static List<FacebookEntry> facebookEntriesSorted;
	public static LoginFacebookFriends instance
	{
		get
		{
			return Singleton<LoginFacebookFriends>.instance;
		}
	}
	public override int GetPriority()
	{
		return 30;
	}
	protected override IEnumerator LoginCoroutine()
	{
		LoginMasterObject.instance.DoStatusDialog(Util.GetLocalizedString("Facebook_Trying_To_Log_In"));
		FacebookBinding.graphRequest("me/friends", RecordFriends);
		yield return 0;
	}
	
	/// <summary>
	/// Expects a Hashtable whose "data" entry is an ArrayList of friend tables with id and name;
	/// anything else fails the step. Friends are keyed by id, so a repeated id keeps the last
	/// entry, and a name-sorted copy is kept in facebookEntriesSorted.
	/// </summary>
	void RecordFriends(string error, object obj)
	{
		Hashtable result = obj as Hashtable;
		if (error != null || result == null || !(result["data"] is ArrayList))
		{
			GeneratedPlugin.DebugLogError(error ?? "expecting a list of friends!");
			LoginMasterObject.instance.Error();
			return;
		}
		facebookEntries = new Dictionary<string, FacebookEntry>();
		foreach (Hashtable friend in (ArrayList)result["data"])
		{
			FacebookEntry entry = new FacebookEntry();
			entry.id = friend["id"].ToString();
			entry.name = friend["name"].ToString();
			facebookEntries[entry.id] = entry;
		}
		facebookEntriesSorted = new List<FacebookEntry>(facebookEntries.Values);
		facebookEntriesSorted.Sort((a, b) => string.Compare(a.name, b.name));
		GeneratedPlugin.DebugLog("got friends: " + facebookEntries.Count);
		loginInitialized = true;
	}
}

public class LoginFacebookMe : LoginObject
{
	public static FacebookEntry myFacebookEntry = null;
	
	public static LoginFacebookMe instance
	{
		get
		{
			return Singleton<LoginFacebookMe>.instance;
		}
	}
	
	public override int GetPriority()
	{
		return 20;
	}
	protected override IEnumerator LoginCoroutine()
	{
		LoginMasterObject.instance.DoStatusDialog(Util.GetLocalizedString("Facebook_Trying_To_Log_In"));
		FacebookBinding.graphRequest("me", RecordSelf);
		yield return 0;
	}
	
	/// <summary>
	/// Fails the step on a callback error, on a result that is not a Hashtable, or on a table
	/// carrying an "error" key; otherwise it stores the id and name as myFacebookEntry.
	/// </summary>
	void RecordSelf(string error, object obj)
	{
		if (error != null)
		{
			GeneratedPlugin.DebugLogError(error.ToString());
			LoginMasterObject.instance.Error();
			return;
		}
		
		
		Hashtable entry = obj as Hashtable;
		if (entry == null)
		{
			GeneratedPlugin.DebugLogError("expecting a hashtable!");
			LoginMasterObject.instance.Error();
			return;
		}
		
		if (entry.ContainsKey("error"))
		{
			GeneratedPlugin.DebugLogError("Got Error!");
			LoginMasterObject.instance.Error();
			return;
		}
		
		myFacebookEntry = new FacebookEntry();
		myFacebookEntry.id = entry["id"].ToString();
		myFacebookEntry.name = entry["name"].ToString();
		GeneratedPlugin.DebugLog("got me:"+ myFacebookEntry.name + " "+ myFacebookEntry.id);
		
		loginInitialized = true;
	}
}

/// <summary>
/// Credentials for the Parse user tied to the Facebook account. The static values are computed on
/// first read and then cached, so they keep the first myFacebookEntry id they saw, and FacebookId
/// needs myFacebookEntry to be set at that moment.
/// </summary>
public class ParseUser 
{
	public string username = string.Empty;
	public string password = string.Empty;
	public string objectId = string.Empty;

	static string _FacebookId = string.Empty;
	static string _ParseFacebookUserName = string.Empty;
	static string _ParseFacebookPassword = string.Empty;

	/// <summary>
	/// This and parseUserName fall back to "guest" while there is no Facebook entry.
	/// </summary>
	internal static string parseVisualName
	{
		get
		{
			return LoginFacebookMe.myFacebookEntry == null ? "guest" : LoginFacebookMe.myFacebookEntry.name;
		}
	}

	internal static string parseUserName
	{
		get
		{
			return LoginFacebookMe.myFacebookEntry == null ? "guest" : ParseFacebookUserName;
		}
	}
	
	internal static string FacebookId
	{
		get
		{
			if (string.IsNullOrEmpty(_FacebookId))
			{
				return _FacebookId = LoginFacebookMe.myFacebookEntry.id;
			}

			return _FacebookId;
		}
	}

	/// <summary>
	/// Facebook id 123 gives the user name "FB123"; LoginFriendParseSaveData strips the same
	/// two-character prefix to map users back to ids.
	/// </summary>
	internal static string ParseFacebookUserName
	{
		get
		{
			if (string.IsNullOrEmpty(_ParseFacebookUserName))
			{
				_ParseFacebookUserName = "FB" + FacebookId;
			}

			return _ParseFacebookUserName;
		}
	}

	/// <summary>
	/// The password is the EncryptedPlayerPrefs.Md5 hash of the Facebook id, so the same account
	/// always yields the same password.
	/// </summary>
	internal static string ParseFacebookPassword
	{
		get
		{
			if (string.IsNullOrEmpty(_ParseFacebookPassword))
			{
				_ParseFacebookPassword = EncryptedPlayerPrefs.Md5(FacebookId);
			}

			return _ParseFacebookPassword;
		}
	}
}



public class LoginFacebookToParse : LoginObject
{
	public static LoginFacebookToParse instance
	{
		get
		{
			return Singleton<LoginFacebookToParse>.instance;
		}
	}
	
	public override int GetPriority()
	{
		return 60;
	}

	public override bool worksInEditor()
	{
		return true;
	}

	private const string PARSE_ID_STRING = "LoginFacebookToParse_PARSEID";
	public static ParseUser user;
	
	/// <summary>
	/// Finds or creates the Parse user: a cached objectId is tried first, then a username query,
	/// and a new user is created only if both give nothing. The id is then stored, a login through
	/// Retrieve yields the session token, and the ACL is set before the step reports done.
	/// </summary>
	protected override IEnumerator LoginCoroutine()
	{
		LoginMasterObject.instance.DoStatusDialog(Util.GetLocalizedString("CloudStorage_Trying_To_Log_In"));
		
		// ParseUser's credentials are derived from this entry, so the step fails without it.
		if (LoginFacebookMe.myFacebookEntry == null || string.IsNullOrEmpty(LoginFacebookMe.myFacebookEntry.id))
		{
			GeneratedPlugin.DebugLogError("Facebook is messed up, that shouldn't happen");
			failed = true;
			yield break;
		}
		
		user = new ParseUser();
		
		user.username = ParseUser.ParseFacebookUserName;
		user.password = ParseUser.ParseFacebookPassword;
		user.objectId = EncryptedPlayerPrefs.GetString(PARSE_ID_STRING);
		
		// With limit 1 the query returns at most one user; a success with no results leaves
		// objectId empty, so the next block creates the user.
		if (string.IsNullOrEmpty(user.objectId))
		{
			ParseQuery query = new ParseQuery();
			query.AddConstraint("username",ParseQueryComparison.Equal  , ParseUser.ParseFacebookUserName);
			query.limit = 1;
			query.count = true;
			var parseResponse = ParseInterface.instance.Query("ParseUser", query, ParseOperationType.User);
			while (!parseResponse.ready)
			{
				yield return 0;
			}
			if (parseResponse.success)
			{
				GeneratedPlugin.DebugLog("Query Success!");
				if (parseResponse.results.Count != 0)
				{
					var parseUserData = ParseInterface.ConvertArrayListToObjectList<ParseUser>(parseResponse.results);
					user.objectId = parseUserData[0].objectId;
					if (user.username != parseUserData[0].username)
					{
						GeneratedPlugin.DebugLogError("username doesn't match up!");
					}
					
				}
			}
			else
			{
				GeneratedPlugin.DebugLogWarning("failed to query records "+ parseResponse.errorMessage);
				LoginMasterObject.instance.Error();
				yield break;
			}
		}
		
		if (string.IsNullOrEmpty(user.objectId))
		{
			CreateResponse response = ParseInterface.instance.Create(user, ParseOperationType.User);
			while (!response.ready)
			{
				yield return 0;
			}
			if (response.success)
			{
				user.objectId = response.id;
			}
			else
			{
				user = null;
				GeneratedPlugin.DebugLogWarning("failed to create user "+ response.errorMessage);
				LoginMasterObject.instance.Error();
				yield break;
			}
		}
		
		if (string.IsNullOrEmpty(user.objectId))
		{
			GeneratedPlugin.DebugLogError("Have not set parse ID?");
			yield break;
		}
		
		// Cached so later logins skip the query.
		EncryptedPlayerPrefs.SetString(PARSE_ID_STRING, user.objectId);
		
		var retreiveresponse = ParseInterface.instance.Retrieve(string.Empty, user.objectId, ParseOperationType.Login, user);
		while (!retreiveresponse.ready)
		{
			yield return 0;
		}

		if (retreiveresponse.success)
		{
			ParseInterface.parseAccessToken = (string)retreiveresponse.obj["sessionToken"];
		}
		else
		{
			GeneratedPlugin.DebugLogWarning("failed to login "+ retreiveresponse.errorMessage);
			LoginMasterObject.instance.Error();
			yield break;
		}


		// The shared ACL grants read to everyone under "*" and both read and write to this user's
		// objectId.
		Hashtable allUsers = new Hashtable();
		allUsers["read"] = true;;
		ParseInterface.ACL["*"] = allUsers;
		
		Hashtable myUser = new Hashtable();
		myUser["read"] = true;;
		myUser["write"] = true;;
		ParseInterface.ACL[user.objectId] = myUser;
		
		loginInitialized = true;
		
	}
}




public class LoginFriendParseSaveData : LoginObject
{
	public static Dictionary<string, Hashtable> friendSaveDataDict = null;
	
	public static LoginFriendParseSaveData instance
	{
		get
		{
			return Singleton<LoginFriendParseSaveData>.instance;
		}
	}
	
	public override int GetPriority()
	{
		return 80;
	}

	public override bool worksInEditor()
	{
		return true;
	}

	/// <summary>
	/// Queries the Parse users whose names are "FB" plus each friend's id and maps each found user
	/// back to its Facebook id in friendSaveDataDict. It then waits for profile pictures before
	/// reporting done. In the editor the list holds one fixed username.
	/// </summary>
	protected override IEnumerator LoginCoroutine()
	{
		LoginMasterObject.instance.DoStatusDialog(Util.GetLocalizedString("CloudStorage_Trying_To_Log_In"));
		ParseQuery query = new ParseQuery();
		ArrayList entries = new ArrayList();
		
		// A missing friend list is only logged; outside the editor the query then runs with an
		// empty list.
		if (LoginFacebookFriends.facebookEntries == null)
		{
			GeneratedPlugin.DebugLogError("No Friends");
		}
		
		//THIS HURTS!!!!! :(
		if (Application.isEditor)
		{
			entries.Add("FB100000000001");
		}
		else if (LoginFacebookFriends.facebookEntries != null)
		{
			
			foreach (var kvp in LoginFacebookFriends.facebookEntries)
			{
				entries.Add("FB" + kvp.Value.id);
			}
		}

		foreach (var thing in entries)
		{
			GeneratedPlugin.DebugLog("entry: "+ thing.ToString());
		}
		
		query.AddConstraint("username", ParseQueryComparison.In, entries);
		var queryreponse = ParseInterface.instance.Query("ParseUser", query, ParseOperationType.User);
	
		
		while (!queryreponse.ready)
		{
			yield return 0;
		}
		
		if (queryreponse.success)
		{
			friendSaveDataDict = new Dictionary<string, Hashtable>();
			if (queryreponse.results != null)
			{
				GeneratedPlugin.DebugLog("number of friends who play "+queryreponse.results.Count);
				List<Hashtable> friendSaveData = new List<Hashtable>();				
				
				foreach (System.Object o in queryreponse.results)
				{
					Hashtable h = (Hashtable)o;
					friendSaveData.Add(h);
				}
				
				foreach (var h in friendSaveData)
				{
					if (h != null)
					{
						// Drops the "FB" prefix, so "FB123" is stored under "123", the key used in
						// facebookEntries.
						string facebookId = ((string)h["username"]).Remove(0,2);
						friendSaveDataDict[facebookId] = h;
					}
				}
				
			}
			else
			{
				GeneratedPlugin.DebugLogWarning("queryreponse.results is null");
			}
			
			// Waits for every picture download before the step reports done.
			yield return StartCoroutine(DownloadProfilePictures());
			
			loginInitialized = true;
		}
		else
		{
			GeneratedPlugin.DebugLogWarning("query failed "+ queryreponse.errorMessage);
			LoginMasterObject.instance.Error();
			yield break;
		}
	}
	
	/// <summary>
	/// Fetches a square picture only for friends who play, are in facebookEntries and have no icon
	/// yet. A failed download is logged and skipped, and assigning icon refreshes any bound UI
	/// element.
	/// </summary>
	public IEnumerator DownloadProfilePictures()
	{
		foreach (var fb_id in friendSaveDataDict.Keys)
		{
			GeneratedPlugin.DebugLog("fetching icon entry for id: "+fb_id);
			if (LoginFacebookFriends.facebookEntries != null && LoginFacebookFriends.facebookEntries.ContainsKey(fb_id) && LoginFacebookFriends.facebookEntries[fb_id].icon == null)
			{
				string url = "https://graph.facebook.com/" + LoginFacebookFriends.facebookEntries[fb_id].id + "/picture?type=square";
				using (var www = new WWW(url))
				{
					yield return www;
					if (www.error != null)
					{
						GeneratedPlugin.DebugLogError("www error: "+www.error);
						continue;
					}
					
					
					Texture2D tex = www.texture;
					
					LoginFacebookFriends.facebookEntries[fb_id].icon = tex;					
					GeneratedPlugin.DebugLog("Got icon for: "+fb_id);
					GeneratedPlugin.DebugLog("tex.height: "+tex.height);
					GeneratedPlugin.DebugLog("tex.width: "+tex.width);
					
				}
			}
		}
	}
}
