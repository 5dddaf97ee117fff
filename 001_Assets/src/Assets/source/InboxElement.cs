/*
 * Base inbox item whose virtual hooks do nothing, log a click or return empty body text, for
 * subclasses to override.
 */
using System.Collections;
using UnityEngine;

/// A basic class for the inbox item
public class InboxElement
{
    internal byte[] messageData;

    public virtual void Initialize(Hashtable messageHash) { }
    public virtual void ClickCallback(int message_index)
    {
        GeneratedPlugin.DebugLog("You dun clicked me!");
    }
    public virtual string GetBodyText()
    {
        return string.Empty;
    }
}
