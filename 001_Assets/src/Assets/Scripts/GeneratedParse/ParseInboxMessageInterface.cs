/*
 * Inbox-message wrapper over ParseInterface. It sends a message as a new server row, and it runs
 * queries whose result rows are converted to ParseInboxMessage objects. QueryData hands back a
 * response at once and fills it from a coroutine, so callers poll its ready flag. The hashtable
 * helpers build and read the base64 bytes wrapper in which message data travels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParseInboxMessageInterface : MonoBehaviour
{
    public static ParseInboxMessageInterface instance
    {
        get { return Singleton<ParseInboxMessageInterface>.instance; }
    }

    /// <summary>
    /// Binary data is wrapped with CreateBinaryHash. The row goes to the server class named after
    /// the ParseInboxMessage type, which is the same class the query coroutine reads. data must not
    /// be null, because Convert.ToBase64String throws on null.
    /// </summary>
    public CreateResponse SendParseMessage(string objectId, string fromName, string fromId, string targetId, string message, byte[] data, string message_type)
    {
        ParseInboxMessage parseInboxMessage = new ParseInboxMessage();
        parseInboxMessage.fromPlayer = fromName;
        parseInboxMessage.fromPlayerId = fromId;
        parseInboxMessage.targetId = targetId;
        parseInboxMessage.message = message;
        parseInboxMessage.messageType = message_type;
        parseInboxMessage.messageData = CreateBinaryHash(data);
        return ParseInterface.instance.Create(parseInboxMessage);
    }

    public ParseMessageQueryResponse QueryData(ParseQuery query)
    {
        ParseMessageQueryResponse response = new ParseMessageQueryResponse();
        StartCoroutine(ParseInboxMessageQueryDataCoroutine(response, query));
        return response;
    }

    /// <summary>
    /// Sets ready on every path once the inner query is ready. success becomes true only when
    /// results were present and were converted, so a successful reply with no results leaves
    /// success false and the default error message in place.
    /// </summary>
    public IEnumerator ParseInboxMessageQueryDataCoroutine(ParseMessageQueryResponse response, ParseQuery query)
    {
        QueryResponse queryResponse = ParseInterface.instance.Query("ParseInboxMessage", query);
        while (!queryResponse.ready)
        {
            yield return 0;
        }
        if (queryResponse.success)
        {
            if (queryResponse.results != null)
            {
                List<ParseInboxMessage> pimList = ParseInterface.ConvertArrayListToObjectList<ParseInboxMessage>(queryResponse.results);
                if (pimList != null)
                {
                    response.success = true;
                    response.retreivedParseMessages = pimList;
                }
                else
                    GeneratedPlugin.DebugLog("pimList is null, no messages found");
            }
            else
            {
                GeneratedPlugin.DebugLogError("query succeeded but there is no results");
            }
        }
        else
        {
            GeneratedPlugin.DebugLogWarning("query failed");
            response.success = false;
        }
        response.ready = true;
    }


    /// <summary>
    /// Inverse of CreateBinaryHash: decodes the base64 entry, and throws if that entry is missing
    /// or is not valid base64.
    /// </summary>
    public byte[] FromHash(Hashtable h)
    {
        return System.Convert.FromBase64String((string)h["base64"]);
    }

    public Hashtable CreateBinaryHash(byte[] data)
    {
        Hashtable h = new Hashtable();
        h["__type"] = "Bytes";
        h["base64"] = System.Convert.ToBase64String(data);

        return h;
    }

    /// <summary>
    /// Returns the base64 text as stored, without decoding it; StringToHash rebuilds the wrapper
    /// from such text.
    /// </summary>
    public string HashToString(Hashtable h)
    {
        return (string)h["base64"];
    }

    public Hashtable StringToHash(string s)
    {
        Hashtable h = new Hashtable();
        h["__type"] = "Bytes";
        h["base64"] = s;

        return h;
    }
}
