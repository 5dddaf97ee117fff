/*
 * Fetches the inbox messages addressed to the player's Facebook id and reconciles them with the
 * local inbox. LoginCoroutine shows a status dialog and starts a query for up to 50 records. After
 * the query it runs four steps in a fixed order. UnrefreshGameMessages clears the refreshed flag
 * on game messages. PopulateInboxWithParseMessages sets the flag again for messages the server
 * still has and adds new ones. RemoveUnrefreshedMessages drops messages whose flag is still clear.
 * RemoveMissingIdsFromDeletedList prunes the deleted-id list and saves. JustDoLogin waits for
 * loginInitialized before it notifies the inbox and closes dialogs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoginParseFriendsMessages : LoginObject
{
	public static LoginParseFriendsMessages instance
	{
		get
		{
			return Singleton<LoginParseFriendsMessages>.instance;
		}
	}
	
	public override int GetPriority()
	{
		return 100;
	}

    public override bool worksInEditor()
    {
        return true;
    }

    /// <summary>
    /// Results of the latest query. Each run replaces this with a fresh list, which stays empty if
    /// the query fails. PopulateInboxWithParseMessages and RemoveMissingIdsFromDeletedList read it.
    /// </summary>
    private List<ParseInboxMessage> QueriedParseMessages;

    public void RunLoginCoroutine()
    {
        StartCoroutine(JustDoLogin());
    }

    IEnumerator JustDoLogin()
    {
        // The flag is reset before the coroutine starts, so the loop below waits for this run to
        // finish rather than seeing a true value left by an earlier run.
        loginInitialized = false;
        StartCoroutine(LoginCoroutine());
        while (!loginInitialized)
        {
            yield return 0;
        }

		InboxManager.instance.NotifyChanged();
		LoginMasterObject.instance.CloseDialogs();
    }

    protected override IEnumerator LoginCoroutine()
	{
		LoginMasterObject.instance.DoStatusDialog(Util.GetLocalizedString("Checking messages..."));


        ParseQuery query = new ParseQuery();

        string facebookId = LoginFacebookMe.myFacebookEntry.id;

        query.AddConstraint("targetId", ParseQueryComparison.Equal, facebookId);
        // Only the 50 newest messages come back. Older messages on the server are never marked
        // refreshed, so RemoveUnrefreshedMessages removes them from the local inbox.
        query.limit = 50; //max number of records you are going to retreive

        // The leading minus sorts by creation time in descending order, newest first.
        query.order = "-createdAt";

        query.count = true; //we want to know how many total records we have in the system

        // QueryData returns at once. The response is filled in later, and the loop below checks
        // ready once per frame.
        ParseMessageQueryResponse response = ParseInboxMessageInterface.instance.QueryData(query);

        while (!response.ready)
        {
            yield return 0;
        }

        QueriedParseMessages = new List<ParseInboxMessage>();
        if (response.success)
        {
            int count = response.retreivedParseMessages.Count;
            GeneratedPlugin.DebugLog("retreived " + count + " records");
            for (int i = 0; i < count; i++)
            {
                ParseInboxMessage message = response.retreivedParseMessages[i];
                QueriedParseMessages.Add(message);
                GeneratedPlugin.DebugLog("Got a record from " + message.fromPlayer + " with message" + message.message);
            }
        }
        else
        {
            GeneratedPlugin.DebugLogWarning("failed to query records " + response.errorMessage);
            // On failure the coroutine ends here without setting loginInitialized, and none of the
            // reconciliation steps run.
            LoginMasterObject.instance.Error();
            yield break;
        }

        // These steps form a mark-and-sweep, so their order matters. Clear the flags, re-mark the
        // messages still on the server, remove the rest, then prune the deleted list.
        UnrefreshGameMessages();

        PopulateInboxWithParseMessages();

        RemoveUnrefreshedMessages();

        RemoveMissingIdsFromDeletedList();
        List<InboxMessage> messages = InboxManager.instance.GetMessages();
        for (int i = 0; i < messages.Count; i++)
        {
            GeneratedPlugin.DebugLog("message from : " + messages[i].author);
        }
        yield return 0;
        loginInitialized = true;
    }

    /// <summary>
    /// Only messages whose fromPlayerId differs from the official sender constant lose their flag.
    /// Official messages keep their flag, so the sweep never removes them.
    /// </summary>
    public void UnrefreshGameMessages()
    {
        for (int inboxindex = 0; inboxindex < InboxManager.instance.gamemessages.Count; inboxindex++)
        {
            if (InboxManager.instance.gamemessages[inboxindex].fromPlayerId != "OFFICIAL_SENDER_ID_PLACEHOLDER")
            {
                InboxManager.instance.gamemessages[inboxindex].refreshed = false;
            }
        }
    }

    public void RemoveUnrefreshedMessages()
    {
        bool notify = false;

        // Removes allmessages entries backed by an unrefreshed game message. Entries with no
        // srcGameMessage are kept.
        InboxManager.instance.allmessages.RemoveAll(obj => obj.srcGameMessage != null && !obj.srcGameMessage.refreshed);

        for (int inboxindex = 0; inboxindex < InboxManager.instance.gamemessages.Count; inboxindex++)
        {
            GameMessage msg = InboxManager.instance.gamemessages[inboxindex];
            if (!msg.refreshed)
            {
                InboxManager.instance.gamemessages.RemoveAt(inboxindex);
                // RemoveAt shifts the next element into this slot. Stepping the index back makes
                // sure that element is checked too.
                inboxindex--;
                notify = true;
                GeneratedPlugin.DebugLog("removing msg with id " + msg.objectId);
            }
        }
        // NotifyChanged is called only when game messages were removed. Removals from allmessages
        // alone do not trigger it.
        if (notify)
        {
            InboxManager.instance.NotifyChanged();
        }
    }

    public void PopulateInboxWithParseMessages()
    {
        if (QueriedParseMessages != null)
        {
            GeneratedPlugin.DebugLog("deletedfriendmessages.count: " + InboxManager.instance.deletedfriendmessages.Count);
            for (int i = 0; i < QueriedParseMessages.Count; i++)
            {
                string msgid = QueriedParseMessages[i].objectId;
                // Ids in the deleted list belong to messages the player removed locally. Such
                // messages are neither re-marked nor added again.
                string remsgid = InboxManager.instance.deletedfriendmessages.Find(obj => obj == msgid);
                if (remsgid == null)
                {
                    GameMessage message = InboxManager.instance.gamemessages.Find(obj => obj.objectId == msgid);
                    if (message != null)
                    {
                        GeneratedPlugin.DebugLog("found. found.id: " + message.objectId + ", objectiD: " + msgid);
                        // Marking the existing message refreshed lets it survive
                        // RemoveUnrefreshedMessages.
                        message.refreshed = true;
                    }
                    else
                    {
                        GeneratedPlugin.DebugLogWarning("not found. gameid: " + msgid);
                        foreach (GameMessage gm in InboxManager.instance.gamemessages)
                        {
                            GeneratedPlugin.DebugLog("   id: " + gm.objectId);
                        }
                        // A random integer is drawn from int.MinValue up to, but not including,
                        // int.MaxValue. It is passed along with the new message.
                        int unique = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
                        InboxManager.instance.AddParseInboxMessage(QueriedParseMessages[i], unique);

                    }
                }
                else
                {
                    GeneratedPlugin.DebugLog("not adding deleted message: " + msgid);
                }
	    }
        }
    }
    /// <summary>
    /// Keeps only the deleted ids that still appear in the latest friend results or system results,
    /// then saves. Example: deleted = [a, b] and queried = [b, c]; a is removed and b is kept. The
    /// save runs even when nothing is removed.
    /// </summary>
    public void RemoveMissingIdsFromDeletedList()
    {
        List<string> queriedIDs = new List<string>();
        List<string> missingIds = new List<string>();

        foreach (ParseInboxMessage queriedParseMessage in QueriedParseMessages)
        {
            queriedIDs.Add(queriedParseMessage.objectId);
        }
        // Also reads the system-message query from LoginParseSystemMessages, so a deleted system
        // message id is kept while that query still returns it.
        foreach (ParseInboxMessage queriedParseMessage in LoginParseSystemMessages.instance.QueriedParseMessages)
        {
            queriedIDs.Add(queriedParseMessage.objectId);
        }
        for (int i = 0; i < InboxManager.instance.deletedfriendmessages.Count; i++)
        {
            bool found = false;
            for (int iq = 0; iq < queriedIDs.Count && !found; iq++)
            {
                string queryMsgId = queriedIDs[iq];
                if (queryMsgId == InboxManager.instance.deletedfriendmessages[i])
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                missingIds.Add(InboxManager.instance.deletedfriendmessages[i]);
            }
        }
        // Removal happens after the scan so the deleted list is not changed while it is being
        // indexed.
        foreach (string missingid in missingIds)
        {
            InboxManager.instance.deletedfriendmessages.Remove(missingid);
            GeneratedPlugin.DebugLog("taking out " + missingid + " from deletedfriendmessages");
        }
        SaveDataInterface.Save();
    }
}
