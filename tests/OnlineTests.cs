using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using Xunit;

// The local Parse server (parse/server.sh), started once for the tests that need it when it does not answer yet.
public class ParseServer
{
	public static readonly string Url = "http://127.0.0.1:1337/1";

	public ParseServer()
	{
		var start = new ProcessStartInfo("bash", Path.Combine(Root(), "parse", "server.sh") + " start") { RedirectStandardOutput = true, RedirectStandardError = true };
		using (Process p = Process.Start(start)) {
			string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
			p.WaitForExit();
			if (p.ExitCode != 0) throw new InvalidOperationException("parse/server.sh start failed:\n" + output);
		}
	}

	static string Root([CallerFilePath] string file = "")
	{
		return Path.GetDirectoryName(Path.GetDirectoryName(file));
	}
}

[CollectionDefinition("Online")]
public class OnlineCollection : ICollectionFixture<ParseServer> { }

// Login, cloud save, inbox, friends, push and analytics against the local Parse server.
[Collection("Online")]
public class OnlineTests : GameTest
{
	static readonly HttpClient http = new HttpClient();
	readonly string me = NewId();

	public OnlineTests()
	{
		ForgetProcess();
		FacebookBinding.userId = me;
		FacebookBinding.friends = new[] { new[] { NewId(), "Test Friend" }, new[] { NewId(), "Other Friend" } };
	}

	public override void Dispose()
	{
		ParseData parse = (ParseData)JsonManager.GetJsonData(typeof(ParseData));
		parse.serverURL = ParseServer.Url;
		base.Dispose();
		ForgetProcess();
	}

	static string NewId()
	{
		return "1" + Guid.NewGuid().GetHashCode().ToString("D10").TrimStart('-');
	}

	// what a new process of the game starts from: nothing signed in
	static void ForgetProcess()
	{
		foreach (string f in new[] { "_FacebookId", "_ParseFacebookUserName", "_ParseFacebookPassword" })
			typeof(ParseUser).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, string.Empty);
		LoginFacebookMe.myFacebookEntry = null;
		LoginFacebookFriends.facebookEntries = null;
		ParseInterface.parseAccessToken = string.Empty;
		ParseInterface.ACL = new Hashtable();
		SaveDataInterfaceParse.instance.loadedData = null;
		foreach (InboxMessage m in ((InboxMessageData)JsonManager.GetJsonData(typeof(InboxMessageData))).entries) {
			m.unread = true;
			m.deleted = false;
		}
	}

	// the game stopped and started again on a device whose data is in folder
	void Restart(string folder)
	{
		Host.Reset();
		Host.persistentDataPath = folder;
		MasterObject.initialized = false;
		ForgetProcess();
	}

	string NewDevice()
	{
		string folder = saveFolder + "-" + NewId();
		Restart(folder);
		return folder;
	}

	// a text on an active object (a dialog's title, message or button text)
	static bool Showing(string text)
	{
		foreach (BitmapTextRenderer t in UnityEngine.Object.FindObjectsOfType(typeof(BitmapTextRenderer)))
			if (t.text == text) return true;
		return false;
	}

	static bool Up(string name)
	{
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
			if (t.name.StartsWith(name)) return true;
		return false;
	}

	// the start through the login chain; OK on the Facebook prompt when it comes (it must come only when prompt)
	void LogIn(bool prompt, Func<bool> answer = null)
	{
		Boot();
		bool prompted = false;
		Assert.True(RealFramesUntil(() => {
			if (answer != null && answer()) return false;
			if (Up("FacebookLoginDialog")) { prompted = true; Click("ok_button"); }
			return MasterObject.initialized;
		}, 60), "the start did not finish:\n" + Tail());
		Assert.Equal(prompt, prompted);
		Assert.False(LoginMasterObject.instance.guest);
	}

	static Hashtable Rest(string method, string path, Hashtable body = null, string session = null)
	{
		var request = new HttpRequestMessage(new HttpMethod(method), ParseServer.Url + "/" + path);
		request.Headers.Add("X-Parse-Application-Id", "rollingball");
		request.Headers.Add("X-Parse-REST-API-Key", "rollingball-rest-key");
		if (session != null) request.Headers.Add("X-Parse-Session-Token", session);
		if (body != null) request.Content = new StringContent(MiniJSON.jsonEncode(body), Encoding.UTF8, "application/json");
		return (Hashtable)MiniJSON.jsonDecode(http.Send(request).Content.ReadAsStringAsync().Result);
	}

	static string SaveRowOf(string facebookId)
	{
		string where = Uri.EscapeDataString(MiniJSON.jsonEncode(new Hashtable { { "username", "FB" + facebookId } }));
		ArrayList rows = (ArrayList)Rest("GET", "classes/ParseSaveInterfaceData?where=" + where)["results"];
		return rows.Count == 0 ? null : (string)((Hashtable)rows[0])["objectId"];
	}

	string Tail()
	{
		string s = log.ToString();
		return s.Substring(Math.Max(0, s.Length - 3000));
	}

	int Count(string text)
	{
		string s = log.ToString();
		int n = 0;
		for (int i = s.IndexOf(text); i >= 0; i = s.IndexOf(text, i + 1)) n++;
		return n;
	}

	// a save started now is done on the server (a second one asked for during it runs after it)
	void SaveToServer()
	{
		int done = Count("Done Saving");
		SaveDataInterface.Save();
		Assert.True(RealFramesUntil(() => Count("Done Saving") > done, 15), "the cloud save did not finish");
	}

	[Fact]
	public void LoginCreatesTheUserAndLaterStartsAndNewDevicesLogInToIt()
	{
		LogIn(prompt: true);
		string user = LoginFacebookToParse.user.objectId;
		Assert.Equal("FB" + me, Rest("GET", "users/" + user)["username"]);
		Assert.NotEmpty(ParseInterface.parseAccessToken);
		Assert.Equal(true, ((Hashtable)ParseInterface.ACL[user])["write"]);
		Assert.Equal("Test User", LoginFacebookMe.myFacebookEntry.name);
		Assert.Equal(new[] { "Other Friend", "Test Friend" }, LoginFacebookFriends.facebookEntriesSorted.ConvertAll(f => f.name));
		Assert.Contains("starting game logged in", log.ToString());

		Restart(saveFolder);
		LogIn(prompt: false);
		Assert.Equal(user, LoginFacebookToParse.user.objectId);

		NewDevice();
		LogIn(prompt: true);
		Assert.Equal(user, LoginFacebookToParse.user.objectId);
	}

	[Fact]
	public void FacebookCancelAsksToConfirmGuestModeAndContinueSignsIn()
	{
		Boot();
		Assert.True(RealFramesUntil(() => Up("FacebookLoginDialog"), 20));
		Click("cancel_button");
		Assert.True(Up("GuestDialog"));
		Click("ok_button");
		Assert.True(RealFramesUntil(() => MasterObject.initialized, 30));
		Assert.False(LoginMasterObject.instance.guest);
	}

	[Fact]
	public void CloudSaveIsWrittenAndComesBackOnANewDevice()
	{
		LogIn(prompt: true);
		int balance = InventoryManager.instance.GetBaseCurrency() + 1000;
		InventoryManager.instance.AddBaseCurrency(1000);
		ProgressionManager.instance.GetEntry(5001).score = 4321;
		ProgressionManager.instance.GetEntry(5001).stars = 2;
		SaveDataInterface.Save();
		SaveToServer();
		Assert.Contains("trying to save when already saving", log.ToString());
		Assert.Contains("Save again!", log.ToString());
		Assert.NotNull(SaveRowOf(me));

		string device = NewDevice();
		LogIn(prompt: true);
		Assert.Equal(balance, InventoryManager.instance.GetBaseCurrency());
		Assert.Equal(4321, ProgressionManager.instance.GetScore(5001));
		Assert.Equal(2, ProgressionManager.instance.GetStars(5001));

		// played there as a guest: the older cloud save is not laid over the newer local one at the next start
		LoginMasterObject.instance.guest = true;
		InventoryManager.instance.AddBaseCurrency(500);
		SaveDataInterface.Save();
		Restart(device);
		LogIn(prompt: false);
		Assert.Equal(balance + 500, InventoryManager.instance.GetBaseCurrency());
	}

	[Fact]
	public void TamperedCloudSaveIsRefused()
	{
		LogIn(prompt: true);
		int balance = InventoryManager.instance.GetBaseCurrency();
		SaveToServer();
		Rest("PUT", "classes/ParseSaveInterfaceData/" + SaveRowOf(me),
			new Hashtable { { "SimpleInventoryManager_baseCurrency", 999999 } }, ParseInterface.parseAccessToken);

		NewDevice();
		bool warned = false;
		LogIn(prompt: true, () => {
			if (!Showing("Network Save Data Corrupted")) return false;
			warned = true;
			return Click("ok_button");
		});
		Assert.True(warned);
		Assert.Equal(balance, InventoryManager.instance.GetBaseCurrency());
	}

	static List<string> Inbox()
	{
		return InboxManager.instance.GetMessages().ConvertAll(m => m.message);
	}

	[Fact]
	public void ServerMessagesAndAFriendsMessageReachTheInboxAndReadStateIsKept()
	{
		string friend = FacebookBinding.friends[0][0];
		string stamp = NewId();
		Hashtable bytes = new Hashtable { { "__type", "Bytes" }, { "base64", "AQI=" } };
		Hashtable official = Rest("POST", "classes/ParseInboxMessage", new Hashtable { { "fromPlayer", "Brightfield" },
			{ "fromPlayerId", "OFFICIAL_SENDER_ID_PLACEHOLDER" }, { "targetId", me }, { "message", "news " + stamp },
			{ "messageType", "InboxElement" }, { "messageData", bytes } });
		Hashtable everyone = Rest("POST", "classes/ParseInboxMessage", new Hashtable { { "fromPlayer", "Brightfield" }, { "fromPlayerId", "OFFICIAL_SENDER_ID_PLACEHOLDER" },
			{ "targetId", "FRG" }, { "message", "for everyone " + stamp }, { "messageType", "InboxElement" }, { "messageData", bytes } });

		// the friend plays on their device and sends me a message
		NewDevice();
		FacebookBinding.userId = friend;
		FacebookBinding.friends = new[] { new[] { me, "Test User" } };
		LogIn(prompt: true);
		CreateResponse sent = ParseInboxMessageInterface.instance.SendParseMessage(null, "Test Friend", friend, me, "hello " + stamp, new byte[] { 1 }, "InboxElement");
		Assert.True(RealFramesUntil(() => sent.ready, 5) && sent.success, sent.errorMessage);
		string friendSession = ParseInterface.parseAccessToken;

		FacebookBinding.userId = me;
		FacebookBinding.friends = new[] { new[] { friend, "Test Friend" } };
		Restart(saveFolder);
		LogIn(prompt: true);
		Assert.Contains("news " + stamp, Inbox());
		Assert.Contains("for everyone " + stamp, Inbox());
		int hello = Inbox().IndexOf("hello " + stamp);
		Assert.True(hello >= 0);
		int unread = InboxManager.instance.unreadMessageCount;
		InboxManager.instance.ReadMessage(hello);
		InboxManager.instance.ReadMessage(Inbox().IndexOf("for everyone " + stamp));
		Assert.Equal(unread - 2, InboxManager.instance.unreadMessageCount);
		SaveToServer();

		// the next start loads the (newer) cloud save after the message steps: each message once, what the steps fetched
		// stands (the messages deleted on the server go) and the read state lasts
		Rest("DELETE", "classes/ParseInboxMessage/" + official["objectId"]);
		Rest("DELETE", "classes/ParseInboxMessage/" + sent.id, null, friendSession);
		Restart(saveFolder);
		LogIn(prompt: false);
		Assert.Equal(new[] { "for everyone " + stamp }, Inbox().FindAll(m => m.EndsWith(stamp)));
		Assert.False(InboxManager.instance.GetMessages().Find(m => m.message == "for everyone " + stamp).unread);
		Rest("DELETE", "classes/ParseInboxMessage/" + everyone["objectId"]);
	}

	[Fact]
	public void FriendsWhoPlayAreFoundAndTheirRefusedAvatarIsLeftEmpty()
	{
		string friend = FacebookBinding.friends[1][0];
		Rest("POST", "users", new Hashtable { { "username", "FB" + friend }, { "password", "x" } });
		LogIn(prompt: true);
		Assert.Equal(new[] { friend }, new List<string>(LoginFriendParseSaveData.friendSaveDataDict.Keys));
		Assert.Contains("fetching icon entry for id: " + friend, log.ToString());
		Assert.Contains("www error", log.ToString());
		Assert.DoesNotContain("Got icon", log.ToString());
		Assert.Null(LoginFacebookFriends.facebookEntries[friend].icon);
	}

	[Fact]
	public void PushRequestsAreSentAndRefusalsLoggedAndANotificationIsMarked()
	{
		LogIn(prompt: true);
		InboxManager.instance.PushNotifyPlayer("FB1", "hi", "+1");
		InboxManager.instance.PushNotifyAllFriends("hi all", "1");
		Assert.True(RealFramesUntil(() => Count("WWW error") >= 2, 10));
		Assert.DoesNotContain("successfully sent", log.ToString());

		InboxManager.instance.SendMessage("ReceiveNotification", new Hashtable());
		Assert.True(InboxManager.instance.hasNewNotification);
		Assert.Contains("tagEvent PushNotifications", LocalyticsAndroid.events);
	}

	// the Parse server down: each Parse step is tried three times, then Retry tries again and Play Offline leads to guest mode
	[Fact]
	public void WithTheServerDownTheStepsRetryThenGuestMode()
	{
		((ParseData)JsonManager.GetJsonData(typeof(ParseData))).serverURL = "http://127.0.0.1:9/1";
		Boot();
		Assert.True(RealFramesUntil(() => Showing("Not Connected"), 20));
		Assert.Equal(3, Count("failed to query records"));
		Click("ok_button");
		Assert.True(RealFramesUntil(() => Count("failed to query records") == 6 && Showing("Not Connected"), 20));
		Click("cancel_button");
		Assert.True(Up("GuestDialog"));
		Click("cancel_button");
		Assert.True(RealFramesUntil(() => MasterObject.initialized, 10));
		Assert.True(LoginMasterObject.instance.guest);
		Assert.Contains("starting game in guest mode", log.ToString());
	}

	// a server that takes the request and never answers: the status dialog turns into Cancel once, Cancel leads to Not Connected
	[Fact]
	public void AStepWithoutProgressOffersCancel()
	{
		var silent = new TcpListener(System.Net.IPAddress.Loopback, 0);
		silent.Start();
		try {
			((ParseData)JsonManager.GetJsonData(typeof(ParseData))).serverURL = "http://127.0.0.1:" + ((System.Net.IPEndPoint)silent.LocalEndpoint).Port + "/1";
			Boot();
			LoginMasterObject.instance.timeOut = 1f;
			Assert.True(RealFramesUntil(() => Showing("Cancel") && Up("OneButtonDialog"), 10));
			FieldInfo handle = typeof(LoginMasterObject).GetField("statusDialogHandle", BindingFlags.NonPublic | BindingFlags.Instance);
			object made = handle.GetValue(LoginMasterObject.instance);
			FramesUntil(() => false, 10);
			Assert.Equal(made, handle.GetValue(LoginMasterObject.instance)); // made once, not again every frame
			Click("ok_button");
			Assert.True(Showing("Not Connected"));
			RealFramesUntil(() => false, 0.5f);
			Assert.True(Showing("Not Connected"));
		} finally {
			silent.Stop();
		}
	}

	[Fact]
	public void ScreensEventsAndLoggedErrorsReachAnalytics()
	{
		FieldInfo squelch = typeof(Analytics).GetField("Squelch", BindingFlags.NonPublic | BindingFlags.Static);
		try {
			LogIn(prompt: true);
			Assert.Contains("tagScreen Main Menu", LocalyticsAndroid.events);
			Assert.Contains("startSession local-localytics-debug-key", LocalyticsAndroid.events);

			UnityEngine.Debug.LogError("test error " + me);
			Assert.Contains(LocalyticsAndroid.events, e => e.StartsWith("tagEventWithAttributes ERROR {logString=test error " + me));
			Assert.True(Showing("Error:test error " + me));
			Click("cancel_button");
			UnityEngine.Debug.LogError("second error " + me);
			Assert.Contains(LocalyticsAndroid.events, e => e.StartsWith("tagEventWithAttributes ERROR {logString=second error " + me));
			Assert.False(Showing("Error:second error " + me));
		} finally {
			squelch.SetValue(null, false);
		}
	}

	// the pieces underneath, each on its own

	[Fact]
	public void ValidationKeyCoversTheValidationKeysInOrder()
	{
		Hashtable save = new Hashtable { { "username", "FB1" }, { "SimpleInventoryManager_baseCurrency", 100 }, { "other", 5 } };
		string key = LoginParseSaveDataInterface.CreateValidationKey(save);
		Assert.Equal(EncryptedPlayerPrefs.Md5("FB1100"), key);
		save["other"] = 6;
		Assert.Equal(key, LoginParseSaveDataInterface.CreateValidationKey(save));
		save["SimpleInventoryManager_baseCurrency"] = 100.0; // as Parse gives numbers back
		Assert.Equal(key, LoginParseSaveDataInterface.CreateValidationKey(save));
		save["SimpleInventoryManager_baseCurrency"] = 101;
		Assert.NotEqual(key, LoginParseSaveDataInterface.CreateValidationKey(save));
	}

	[Fact]
	public void ParseQueryWritesTheWhereClauseAndOptions()
	{
		ParseQuery query = new ParseQuery();
		Assert.Empty(query.GenerateHash());
		query.AddConstraint("username", ParseQueryComparison.Equal, "FB1");
		query.AddConstraint("targetId", ParseQueryComparison.In, new ArrayList { "a", "b" });
		query.AddConstraint("level", ParseQueryComparison.GreaterThanOrEqual, 3);
		query.AddConstraint("level", ParseQueryComparison.LessThan, 7);
		query.limit = 0;
		query.order = "-createdAt";
		query.count = true;
		Hashtable h = (Hashtable)MiniJSON.jsonDecode(MiniJSON.jsonEncode(query.GenerateHash()));
		Hashtable where = (Hashtable)h["where"];
		Assert.Equal("FB1", where["username"]);
		Assert.Equal(new ArrayList { "a", "b" }, ((Hashtable)where["targetId"])["$in"]);
		Assert.Equal(3.0, ((Hashtable)where["level"])["$gte"]);
		Assert.Equal(7.0, ((Hashtable)where["level"])["$lt"]);
		Assert.Equal(0.0, h["limit"]);
		Assert.Equal("-createdAt", h["order"]);
		Assert.Equal(1.0, h["count"]);
	}

	[Fact]
	public void ParseRecordsWithANullFieldConvertLeavingItsDefault()
	{
		Hashtable record = new Hashtable { { "username", "FB1" }, { "objectId", null } };
		ParseUser user = ParseInterface.ConvertHashtableToObject<ParseUser>(record);
		Assert.Equal("FB1", user.username);
		Assert.Equal(string.Empty, user.objectId);
		user = (ParseUser)ParseInterface.ConvertHashtableToObject(record, typeof(ParseUser));
		Assert.Equal("FB1", user.username);
		Assert.Equal(string.Empty, user.objectId);
	}

	[Fact]
	public void TimestampsAndJsonNumbersDoNotDependOnTheLocale()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		try {
			CultureInfo.CurrentCulture = new CultureInfo("th-TH");
			Assert.InRange(GoogleBinding.GetEpochTime() - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -2, 2);
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Assert.Equal("[1.5,0.25]", BGJson.toJSON(new object[] { 1.5f, 0.25 }));
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void InboxShowsLocalMessagesWithinTheirTimeWindowAndLaterOnesWhenTheirTimeComes()
	{
		Boot();
		DayCounter.instance.debugOverrideNow = "2030-06-01 11:00:00";
		Assert.True(RealFramesUntil(() => InboxManager.instance.futuremessages != null, 5));
		Assert.DoesNotContain("The summer event has begun!", Inbox());
		Assert.Contains("Welcome! Smash the Blue Blox and free your buddies.", Inbox());
		DayCounter.instance.debugOverrideNow = "2030-06-01 12:30:00";
		Assert.True(FramesUntil(() => Inbox().Contains("The summer event has begun!"), 60));
		// a friend's message with the separator in its texts, and a help request (it has no data), are kept by the save
		InboxManager.instance.gamemessages.Add(new GameMessage { fromPlayer = "Ann | Bo", fromPlayerId = "2", type = "InboxElement", objectId = "m1",
			created = DateTime.Now, expires = DateTime.Now.AddHours(1), unread = true, message = "a|b", messageData = ParseInboxMessageInterface.instance.StringToHash("AQI=") });
		InboxManager.instance.AddHelpFriendMessage("Ann", "2", "g1", 8);
		SaveDataInterface.Save();
		Restart(saveFolder);
		Boot();
		Assert.True(RealFramesUntil(() => InboxManager.instance.futuremessages != null, 5));
		Assert.Contains(InboxManager.instance.gamemessages, m => m.fromPlayer == "Ann | Bo" && m.message == "a|b" && m.objectId == "m1");
		Assert.Contains(InboxManager.instance.gamemessages, m => m.type == "HelpFriendRequest" && m.objectId == "g1");

		Restart(saveFolder);
		Boot();
		DayCounter.instance.debugOverrideNow = "2030-06-02 12:30:00";
		Assert.True(RealFramesUntil(() => InboxManager.instance.futuremessages != null, 5));
		Assert.DoesNotContain("The summer event has begun!", Inbox());
		int welcome = Inbox().IndexOf("Welcome! Smash the Blue Blox and free your buddies.");
		InboxManager.instance.DeleteMessage(welcome);
		Restart(saveFolder);
		Boot();
		Assert.True(RealFramesUntil(() => InboxManager.instance.futuremessages != null, 5));
		Assert.DoesNotContain("Welcome! Smash the Blue Blox and free your buddies.", Inbox());
	}

	[Fact]
	public void GoogleAnalyticsHitsCarryTheSessionsParameters()
	{
		Boot();
		GoogleBinding google = new GoogleBinding();
		google.StartSession("UA-1-2", "rollingball.local");
		google.NumPlays = 3;
		var hit = new Dictionary<string, string>();
		foreach (string pair in google.GetUrlParamString("5(a*b*c)").Split('&')) hit[pair.Split('=')[0]] = pair.Substring(pair.IndexOf('=') + 1);
		Assert.Equal("UA-1-2", hit["utmac"]);
		Assert.Equal("rollingball.local", hit["utmhn"]);
		Assert.Equal("5(a*b*c)", hit["utme"]);
		Assert.Equal("event", hit["utmt"]);
		Assert.Equal("960x640", hit["utmsr"]);
		Assert.Equal("44607", hit["utmdt"]);
		Assert.Equal("android", hit["utmp"]);
		Assert.StartsWith("__utma%3d" + GoogleBinding.Hash("rollingball.local") + "." + GoogleBinding.PlayerID() + ".", hit["utmcc"]);
		Assert.Contains(".3%3b%2b__utmz%3d", hit["utmcc"]);
	}

	[Fact]
	public void BucketizeNamesTheRangeAValueFallsIn()
	{
		int[] buckets = { 1, 5, 10 };
		Assert.Equal("< 1", Analytics.Bucketize(0, buckets));
		Assert.Equal("1", Analytics.Bucketize(1, buckets));
		Assert.Equal("2-5", Analytics.Bucketize(3, buckets));
		Assert.Equal("6-10", Analytics.Bucketize(7, buckets));
		Assert.Equal("10+", Analytics.Bucketize(11, buckets));
	}
}
