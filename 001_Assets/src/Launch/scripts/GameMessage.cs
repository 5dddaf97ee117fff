/*
 * Holds one message from another player and converts it two ways: to and from a single
 * pipe-delimited line used for saving, and into an InboxMessage for display. ToString and Parse
 * are inverses over nine fields in a fixed order, so a field added to one must be added at the
 * same position in the other.
 */
using UnityEngine;
using System.Collections;
using System;

public class GameMessage
{
	public string fromPlayer;
	public string fromPlayerId;
	public string type;
	public string objectId;
	public string message;
	public DateTime created;
	public DateTime expires;
	public bool unread;
	public Hashtable messageData;
	
	//don't serialize this, used on info lost facebook data
	internal bool refreshed;
		
	public GameMessage()
	{
	}
	
	public override string ToString()
	{
		string hashstring = messageData == null ? string.Empty : ParseInboxMessageInterface.instance.HashToString(messageData);
		
		// Only fromPlayer and message are escaped, so a '|' inside either of them survives the
		// split in Parse.
		return Uri.EscapeDataString(fromPlayer) + "|" + fromPlayerId + "|" + type + "|" + objectId + "|" + created.ToString() + "|" + expires.ToString() + "|" + unread + "|" + Uri.EscapeDataString(message ?? string.Empty) + "|" + hashstring;
	}
	
	public InboxMessage ToInboxMessage()
	{
		InboxMessage message = new InboxMessage();
		message.author		= fromPlayer;
		message.deleted 	= false;
		message.parsedtime 	= created;
		message.type		= type;
		message.unread 		= unread;
		message.srcGameMessage = this;
		message.message = this.message;
		// displayName is the first space-separated word of fromPlayer, e.g. "Ann Lee" gives "Ann".
		var split = fromPlayer.Split(' ');
		message.displayName = split[0];
		message.fromId = fromPlayerId;
		// The type string names an InboxElement subclass, which is created with its parameterless
		// constructor and filled from messageData; when the type or the data is missing, the
		// message is returned with no element.
		Type t = Type.GetType(type);
		if (t != null && messageData != null)
		{
			GeneratedPlugin.DebugLog("type is: "+t.ToString());
			var element  = (InboxElement)Activator.CreateInstance(t);
			element.Initialize(messageData);
			message.element = element;
		}
		else
		{
			GeneratedPlugin.DebugLogError("Unable to find message type: "+type+", not adding it to inbox.");
		}
		
		return message;
	}

	public static GameMessage Parse(string s)
	{
		string[] split = s.Split('|');

		
		GameMessage gameMessage = new GameMessage() 
		{ 
			fromPlayer = Uri.UnescapeDataString(split[0]), 
			fromPlayerId = split[1],
			type = split[2],
			objectId = split[3], 
			created = DateTime.Parse(split[4]), 
			expires = DateTime.Parse(split[5]), 
			unread = bool.Parse(split[6]),
			message = Uri.UnescapeDataString(split[7]),
			messageData = ParseInboxMessageInterface.instance.StringToHash(split[8]),
			refreshed = true // kept until the refresh of its sender's messages finds it gone from the server
		};
		
		return gameMessage;
	}
	
}
