/*
 * Keeps the player's inbox as one list, allmessages, built from two sources: timed system messages
 * from the JSON data and messages from other players stored as GameMessage lines in save data.
 * Init lists system messages that are already due and parks later ones in futuremessages. Load,
 * which needs Init to have created allmessages, appends unexpired game messages and applies the
 * saved read and deleted id lists. Update moves parked messages in as their time arrives, the
 * Read, Delete and Add methods change the lists and raise messagesChanged, and Save writes the
 * state back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class InboxManager : LoginObject
{
	/// <summary>
	/// Set once by Init; it stops a second Init from rebuilding the lists and keeps Update idle
	/// until the lists exist.
	/// </summary>
	bool initialized;
	public bool useUrbanAirship = true;
	/// <summary>
	/// Age limit for JSON messages at Init: 24 hours becomes 86400 seconds, and anything stamped
	/// earlier than now minus that is never listed.
	/// </summary>
	public float numberOfHoursToKeepMessages = 24.0f;
	public event Action messagesChanged;
	public int numgameshares;
	/// <summary>
	/// Ids of messages the player has read; id 0 is never stored, and Load prunes ids that match no
	/// current message.
	/// </summary>
	public List<int> readmessages;
	public List<int> deletedmessages;
	public List<string> deletedfriendmessages;
	public List<GameMessage> gamemessages;
	
	public List<InboxMessage> allmessages;
	public IList<InboxMessage> jsonmessages;
	/// <summary>
	/// Earliest timestamp among futuremessages, or DateTime.MaxValue when none are waiting, so
	/// Update can skip the scan until that time is reached.
	/// </summary>
	internal DateTime nextMessageTime;
	internal List<InboxMessage> futuremessages;
	
	const int MESSAGE_CHECK_COUNT = 50;
	/// <summary>
	/// Counts down once per Update; the clock is checked when it drops below zero, which takes 51
	/// calls starting from 50.
	/// </summary>
	int count = MESSAGE_CHECK_COUNT;
	bool pushRegistered;
	internal bool hasNewNotification;
	
	public static InboxManager instance { get { return Singleton<InboxManager>.instance; } }
	
	public override int GetPriority() { return 50; }


	
	protected override IEnumerator LoginCoroutine()
	{
		
		LoginMasterObject.instance.DoStatusDialog(Util.GetLocalizedString("New_Inbox_Message_Download"));
		RegisterPush();
		
		yield return 0;
		
		loginInitialized = true;
	}

	public override void Init()
	{
		if (initialized) return;
		initialized = true;
		
		InboxMessageData jsonData = (InboxMessageData)JsonManager.GetJsonData(typeof(InboxMessageData));
		jsonmessages = jsonData.entries;
		allmessages = new List<InboxMessage>();
		futuremessages = new List<InboxMessage>();
		DayCounter.instance.Init();
		var timenow = DayCounter.instance.GetCurrentTime();
		var mintime = timenow - new TimeSpan(0,0,(int)(numberOfHoursToKeepMessages*3600));
		nextMessageTime = DateTime.MaxValue;
		
		for (int i = 0; i < jsonmessages.Count; i++)
		{
			// A message with an empty timestamp is treated as arriving right now.
			DateTime time = timenow;
			if (jsonmessages[i].timestamp != string.Empty)
			{
				time = DateTime.Parse(jsonmessages[i].timestamp);
			}
			
			jsonmessages[i].parsedtime = time;

			// Each message lands in one of three places: older than mintime it is dropped, up to
			// now it is listed, and later it waits in futuremessages while nextMessageTime keeps
			// the earliest such time.
			if (time > mintime)
			{
				if (time <= timenow)
				{
					allmessages.Add(jsonmessages[i]);
				}
				else
				{
					if (time <  nextMessageTime)
					{
						nextMessageTime = time;
					}
					
					futuremessages.Add(jsonmessages[i]); 
				}
			}
		}
		
	}

	public void RegisterPush()
	{
		if (pushRegistered)
		{
			GeneratedPlugin.DebugLog("registering push twice!");
			return;
		}
		
		pushRegistered = true;
	}
	
	public List<InboxMessage> GetMessages()
	{
		return allmessages;
	}
	public int GetMessageCount()
	{
		return allmessages.Count;
	}
	
	/// <summary>
	/// The message and its source GameMessage are marked read, and its id is recorded unless it is
	/// 0. messagesChanged fires only if something changed, but the analytics event for the message
	/// type is sent on every call.
	/// </summary>
	public void ReadMessage(int index)
	{
		bool changed = false;
		
		var message = allmessages[index];
		int id = message.id;
		if (allmessages[index].unread)
		{
			allmessages[index].unread = false;
			if (message.srcGameMessage != null) message.srcGameMessage.unread = false;
			changed = true;
		}
		
		if (id != 0 && !readmessages.Contains(id))
		{
			readmessages.Add(id);
			changed = true;
		}
		
		if (changed && messagesChanged != null)
			messagesChanged();
		
		AnalyticsManager.GlobalEvent(message.type);
	}
				 
	public bool hasNewMessages
	{ 
		get 
		{ 
			for (int i = 0; i < allmessages.Count; i++)
			{
				if (allmessages[i].unread && !allmessages[i].deleted)
					return true;
			}
			return false; 
		} 
	}
	
	public int unreadMessageCount
	{
		get
		{
			int unread = 0;
			for (int i = 0; i < allmessages.Count; i++)
			{
				if (allmessages[i].unread && !allmessages[i].deleted)
					unread++;
			}
			return unread;
			
		}
	}

	public void Update()
	{
		if (!initialized)
		{
			return;
		}
		
		count--;
		if (count < 0)
		{
		
			count = MESSAGE_CHECK_COUNT;
		
			var now = DayCounter.instance.GetCurrentTime();
			
			// now is read once, so the loop that adds due messages and the RemoveAll that drops
			// them test the same instant and move exactly the same messages; nextMessageTime is
			// rebuilt from the messages still waiting.
			if (now >= nextMessageTime)
			{
				bool changedMessages = false;
				nextMessageTime = DateTime.MaxValue;
				for (int i = 0; i < futuremessages.Count; i++)
				{
					var futureTime = futuremessages[i].parsedtime;
					if (futureTime <= now)
					{
						allmessages.Add(futuremessages[i]);
						changedMessages = true;
					}
					else if (futureTime < nextMessageTime)
					{
						nextMessageTime = futureTime;
					}
	
				}
				
				futuremessages.RemoveAll(m => (m.parsedtime <= now));	

				if (changedMessages && messagesChanged != null)
				{
					messagesChanged();
				}
			}
		}
	}

	/// <summary>
	/// Any type other than JsonSystemMessage is a player message and needs a srcGameMessage, whose
	/// objectId is remembered and which also leaves gamemessages. A system message is removed and
	/// its nonzero id is saved in deletedmessages. Any change fires messagesChanged and saves at
	/// once.
	/// </summary>
	public void DeleteMessage(int index)
	{
		bool changed = false;
		var message = allmessages[index];
		
		if (message.type != "JsonSystemMessage")
		{
			if (!deletedfriendmessages.Contains(message.srcGameMessage.objectId))
			{
				deletedfriendmessages.Add(message.srcGameMessage.objectId);
			}
			
			allmessages.RemoveAt(index);
			gamemessages.Remove(message.srcGameMessage);
			changed = true;
		}
		else
		{
			int id = allmessages[index].id;

			if (!allmessages[index].deleted)
			{
				allmessages[index].deleted = true;
				allmessages.RemoveAt(index);
				changed = true;
			}
			
			if (id != 0 && !deletedmessages.Contains(id))
			{
				deletedmessages.Add(id);
				changed = true;
			}
		}
		
		if (changed)
		{
			if (messagesChanged != null)
				messagesChanged();
			SaveDataInterface.Save();
		}
	}
	
	/// <summary>
	/// Empty strings stand for empty lists, which StringToIntList and StringToStringList turn into
	/// lists with no items.
	/// </summary>
	public override void AddDefaults()
	{
		AddDictionaryValue(PersistentDataEnum.numsavegames.ToString(), 0);

		AddDictionaryValue("readmessages", string.Empty);
		AddDictionaryValue("deletedmessages", string.Empty);
		AddDictionaryValue("deletedfriendmessages", string.Empty);
		AddDictionaryValue("gamemessages", new Hashtable());
	}
	
	/// <summary>
	/// Splits on ':' and drops empty pieces, so "3:7::9" gives [3, 7, 9] and an empty string gives
	/// an empty list; a non-numeric piece makes int.Parse throw.
	/// </summary>
	public static List<int> StringToIntList(string text)
	{
		string[] split = text.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
		List<int> list = new List<int>();
		foreach (var s in split)
		{
			list.Add(int.Parse(s));
		}
		return list;
	}
	
	/// <summary>
	/// Inverse of StringToIntList: [3, 7, 9] becomes "3:7:9" with no trailing colon, and an empty
	/// list becomes an empty string.
	/// </summary>
	public static string IntListToString(List<int> list)
	{
		string output = string.Empty;
		if (list.Count > 0)
		{
			for (int i =0; i < list.Count-1; i++)
			{
				output += list[i] + ":";
			}
			output += list[list.Count-1].ToString();	
		}
		return output;
	}
	
	public static List<string> StringToStringList(string text)
	{
		string[] split = text.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
		List<string> list = new List<string>();
		foreach (var s in split)
		{
			list.Add(s);
		}
		return list;
	}
	
	public static string StringListToString(List<string> list)
	{
		string output = string.Empty;
		if (list.Count > 0)
		{
			for (int i =0; i < list.Count-1; i++)
			{
				output += list[i] + ":";
			}
			output += list[list.Count-1].ToString();	
		}
		return output;
	}
	
	/// <summary>
	/// Stores the message twice: as a GameMessage that expires 30 minutes from now and is appended
	/// to gamemessages for saving, and as an InboxMessage built from that last element. If
	/// Util.GetType finds no type, the GameMessage is still kept but nothing is added to
	/// allmessages; messagesChanged fires either way.
	/// </summary>
	public void AddParseInboxMessage(ParseInboxMessage pmi_message, int msg_id)
	{
		GameMessage message = new GameMessage();
		message.fromPlayer 		= pmi_message.fromPlayer;
		message.fromPlayerId 	= pmi_message.fromPlayerId;
		message.type			= pmi_message.messageType;
		message.objectId		= pmi_message.objectId;
		message.created 		= DateTime.Now;
		message.expires 		= DateTime.Now + new TimeSpan(0, 30, 0); // auto expire in 30 minutes. 
		message.unread 			= true;
		message.refreshed 		= true; // don't care that this is not refreshed coming from chartboost
		message.message 		= pmi_message.message;
		message.messageData 	= pmi_message.messageData;
		
		gamemessages.Add(message);

		
		InboxMessage imessage = new InboxMessage();
		imessage.author			= pmi_message.fromPlayer;
		imessage.fromId 		= pmi_message.fromPlayerId;
		imessage.deleted 		= false;
		imessage.parsedtime 	= gamemessages[gamemessages.Count-1].created;
		imessage.type			= gamemessages[gamemessages.Count-1].type;
		imessage.unread 		= true;
		imessage.srcGameMessage = gamemessages[gamemessages.Count-1];
		imessage.message 		= pmi_message.message;
		imessage.id 			= msg_id;

		Type t = Util.GetType(pmi_message.messageType);
		if (t != null)
		{
			GeneratedPlugin.DebugLog("type is: "+t.ToString());
			var element  = (InboxElement)Activator.CreateInstance(t);
			element.Initialize(pmi_message.messageData);
			imessage.element = element;
			allmessages.Add(imessage);
		}
		else
		{
			GeneratedPlugin.DebugLogError("Unable to find message type: "+pmi_message.messageType+", not adding it to inbox.");
		}
		
		if (messagesChanged != null)
			messagesChanged();
	}
	
	/// <summary>
	/// Follows the same pattern as AddParseInboxMessage with a fixed type and no messageData, but
	/// the InboxMessage comes from ToInboxMessage and is added to allmessages whatever the element
	/// lookup gives.
	/// </summary>
	public void AddHelpFriendMessage(string fromPlayer, string fromId, string gameId, int msg_id)
	{
		GameMessage message = new GameMessage();
		message.fromPlayer 		= fromPlayer;
		message.fromPlayerId 	= fromId;
		message.type			= "HelpFriendRequest";
		message.objectId		= gameId;
		message.created 		= DateTime.Now;
		message.expires 		= DateTime.Now + new TimeSpan(0, 30, 0); // auto expire in 30 minutes. 
		message.unread 			= true;
		message.refreshed 		= true; // don't care that this is not refreshed coming from chartboost
		gamemessages.Add(message);	
		var imessage = message.ToInboxMessage();
		imessage.id = msg_id;
		allmessages.Add(imessage);
		
		
		if (messagesChanged != null)
			messagesChanged();
	}

	public void AddFriendHelpedMessage(string fromPlayer, string fromId, string objectId, int msg_id)
	{
		GameMessage message = new GameMessage();
		message.fromPlayer 		= fromPlayer;
		message.fromPlayerId 	= fromId;
		message.type			= "HelpFriendReward";
		message.objectId		= objectId;
		message.created 		= DateTime.Now;
		message.expires 		= DateTime.Now + new TimeSpan(0, 30, 0); // auto expire in 30 minutes. 
		message.unread 			= true;
		message.refreshed 		= true; // don't care that this is not refreshed coming from chartboost
		gamemessages.Add(message);	
		var imessage = message.ToInboxMessage();
		imessage.id = msg_id;
		allmessages.Add(imessage);
		
		
		if (messagesChanged != null)
			messagesChanged();
	}
	
	public void NotifyChanged()
	{
		if (messagesChanged != null)
			messagesChanged();
	}
	
	public override void Load()
	{
		numgameshares = (int)GetDictionaryValue(PersistentDataEnum.numsavegames.ToString());
		
		string readmessagetext = (string)GetDictionaryValue("readmessages");
		readmessages = StringToIntList(readmessagetext);
		
		string deletedmessagetext = (string)GetDictionaryValue("deletedmessages");		
		deletedmessages = StringToIntList(deletedmessagetext);
		
		string deletedfriendtext = (string)GetDictionaryValue("deletedfriendmessages");		
		deletedfriendmessages = StringToStringList(deletedfriendtext);
		
		//LOAD GAMEMESSAGES
		int nextkey = 0;
		gamemessages = new List<GameMessage>();
		Hashtable messages = (Hashtable)GetDictionaryValue("gamemessages");
		// Keys are read as "0", "1" and so on until the first missing one, so keys "0", "1" and
		// "3" load only two messages. Expired messages stay in gamemessages, and are saved again,
		// but are not shown.
		while(messages.ContainsKey(nextkey.ToString()))
		{
			string text = (string)messages[nextkey.ToString()];
			var message = GameMessage.Parse(text);
			gamemessages.Add(message);
			nextkey++;
			
			if (message.expires >= System.DateTime.Now)
			{
				allmessages.Add(message.ToInboxMessage());
			}
		}
		//END GAMEMESSAGES

		
		for (int i = 0; i < deletedmessages.Count; i++)
		{
			bool found = false;
			for (int j = 0; j < allmessages.Count; j++)
			{
				if (allmessages[j].id == deletedmessages[i])
				{
					allmessages[j].deleted = true;
					found = true;
				}
			}
			
			if (!found)
			{
				// RemoveAt shifts the next id into slot i, so i steps back to check it; ids with
				// no listed message are pruned here so the saved list does not grow.
				deletedmessages.RemoveAt(i);
				i--;
			}
		}
		
		allmessages.RemoveAll(m => m.deleted);
		
		for (int i = 0; i < readmessages.Count; i++)
		{
			// Read ids are applied after deleted messages are removed, so an id whose message was
			// deleted is pruned from readmessages too.
			bool found = false;
			for (int j = 0; j < allmessages.Count; j++)
			{
				if (allmessages[j].id == readmessages[i])
				{
					allmessages[j].unread = false;
					found = true;
				}
			}
			
			if (!found)
			{
				readmessages.RemoveAt(i);
				i--;
			}
		}
		
	}
	
	/// <summary>
	/// Writes gamemessages under keys "0" up to Count-1 with no gaps, which is the layout Load
	/// reads back.
	/// </summary>
	public override void Save()
	{
		SetDictionaryValue(PersistentDataEnum.numsavegames.ToString(), numgameshares);
		
		SetDictionaryValue("readmessages", IntListToString(readmessages));
		
		SetDictionaryValue("deletedmessages", IntListToString(deletedmessages));
		
		SetDictionaryValue("deletedfriendmessages", StringListToString(deletedfriendmessages));
		
		Hashtable table = new Hashtable();
		for (int i = 0; i < gamemessages.Count; i++)
		{
			table[i.ToString()] = gamemessages[i].ToString();
		}
		
		SetDictionaryValue("gamemessages",table);
	}
	
	/// <summary>
	/// Posts one notification. The app key and secret, joined by ':', are Base64-encoded for Basic
	/// authorization, and the JSON body is put together from the badge, the alert and the targets
	/// fragment that the caller builds.
	/// </summary>
	IEnumerator SendPushNotify(string targets, string alert, string badge)
	{
		string url = "https://go.urbanairship.com/api/push/";
		Hashtable headers = new Hashtable();
		
		string key = MasterObject.build.urbanAirShipAppKey + ":" + MasterObject.build.urbanAirShipAppSecret;
		
		var auth = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(key));
		headers["Authorization"] = "Basic " + auth;
		headers["Content-Type"] = "application/json";
		
		string message;
		
		// A relative badge such as +1 is sent as a quoted JSON string, while a plain 3 is sent as
		// a bare number.
		if (badge.StartsWith("+") || badge.StartsWith("-"))
		{
			badge = "\"" + badge + "\"";
		} 
		
		message = "\"aps\": { \"badge\": " + badge + ", \"alert\": \"" + alert + "\"}";
		string json = "{" + message + ", " + targets + " }";
	
		byte[] postdata = System.Text.Encoding.UTF8.GetBytes(json);
		// The request is polled once per frame; an error seen while waiting or after completion is
		// logged and ends the coroutine.
		WWW load = new WWW(url, postdata, headers);
		
		// Start the WWW fetching.
		while (!load.isDone)
		{
			if (load.error != null)
			{
				GeneratedPlugin.DebugLogError("WWW error: "+load.error);				
				yield break;
			}
			yield return 0;
		}
		if (load.error != null)
		{
			GeneratedPlugin.DebugLogError("WWW error: "+load.error);
			yield break;
		}
		
		GeneratedPlugin.DebugLog("message successfully sent: "+json);
	}
	
	public void PushNotifyDevice(string token, string alert, string badge)
	{
		string targets = "\"device_tokens\": [ \"" + token + "\" ]";
			
		StartCoroutine(SendPushNotify(targets, alert, badge));
	}
	
	public void PushNotifyPlayer(string id, string alert, string badge)
	{
		string targets = "\"aliases\": [ \"" + id + "\" ]";
			
		StartCoroutine(SendPushNotify(targets, alert, badge));
	}
	
	/// <summary>
	/// Targets every friend id in LoginFacebookFriends.facebookEntries by alias, e.g. ids a and b
	/// give "aliases": [ "a", "b" ]; it expects that dictionary to have been filled.
	/// </summary>
	public void PushNotifyAllFriends(string alert, string badge)
	{	
		string targets = string.Empty;
		bool first = true;
		foreach (var key in LoginFacebookFriends.facebookEntries.Keys)
		{
			if (!first)
			{
				targets += ", ";
			}
			first = false;
			
			targets += "\"" + key + "\"";
		}
		
		targets = "\"aliases\": [ " + targets + " ]";
		
		StartCoroutine(SendPushNotify(targets, alert, badge));		
	}
	
	void ReceiveNotification(Hashtable data)
	{
		GeneratedPlugin.DebugLog("Got push notification!");
					
		hasNewNotification = true;
		
		AnalyticsManager.GlobalEvent("PushNotifications");
	}
}
