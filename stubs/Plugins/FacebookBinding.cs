// Stand-in for the Facebook sign-in binding: one test user and their friends, answers on the next frame.
// The session is kept on the device (in PlayerPrefs) as the SDK keeps its token, so a later start signs in directly.
using System;
using System.Collections;
using UnityEngine;

public static class FacebookBinding
{
	// Settings: the signed-in user, their friends, and (for tests) an error login answers with instead of succeeding.
	public static string userId = "100000000000", userName = "Test User";
	public static string[][] friends = { new[] { "100000000001", "Test Friend" }, new[] { "100000000002", "Other Friend" } };
	public static string loginError;
	const string SessionKey = "FacebookBinding_session";
	static bool sessionValid
	{
		get { return PlayerPrefs.GetInt(SessionKey) == 1; }
		set { PlayerPrefs.SetInt(SessionKey, value ? 1 : 0); }
	}
	public static string appId;

	public static void init(string facebookAppId)
	{
		appId = facebookAppId;
		Debug.Log("Facebook stand-in: init " + facebookAppId);
	}

	public static bool isSessionValid()
	{
		return sessionValid;
	}

	// Answers LoginSuccessful() or LoginFailed(error) on the LoginFacebook object.
	public static void login()
	{
		PluginCallbacks.Later(() =>
		{
			sessionValid = loginError == null;
			foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
			{
				if (b.GetType().Name != "LoginFacebook") continue;
				if (sessionValid) b.SendMessage("LoginSuccessful");
				else b.SendMessage("LoginFailed", loginError);
				return;
			}
			Debug.LogWarning("Facebook stand-in: no LoginFacebook to answer");
		});
	}

	// Graph requests "me" (a Hashtable with id and name) and "me/friends" (a Hashtable whose "data" is an ArrayList of those),
	// answered as (error, result) on the next frame, in the shape LoginFacebookMe.RecordSelf takes.
	public static void graphRequest(string path, Action<string, object> completionHandler)
	{
		PluginCallbacks.Later(() =>
		{
			if (!sessionValid) { completionHandler("no valid session", null); return; }
			if (path == "me") { completionHandler(null, Person(userId, userName)); return; }
			if (path != "me/friends") { completionHandler("unsupported request " + path, null); return; }
			var data = new ArrayList();
			foreach (var f in friends) data.Add(Person(f[0], f[1]));
			completionHandler(null, new Hashtable { { "data", data } });
		});
	}

	static Hashtable Person(string id, string name)
	{
		return new Hashtable { { "id", id }, { "name", name } };
	}
}
