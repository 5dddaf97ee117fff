/*
 * Plain record whose public field names become the JSON keys when it is sent and read back by
 * reflection.
 */
using UnityEngine;
using System.Collections;

public class ParseInboxMessage
{
    public string objectId;
    public string targetId;
    public string fromPlayer;
    public string fromPlayerId;
    public string messageType;
    public string message;
    public Hashtable messageData;

}
