/*
 * Login step that loads the player's inbox messages from the server and reconciles them with the
 * local message lists held by InboxManager. LoginCoroutine starts an asynchronous query, polls its
 * ready flag each frame, and copies the results into QueriedParseMessages. It then runs three
 * passes in order: add or mark the returned messages, drop game messages still unmarked, and prune
 * the deleted-id list to ids the server still returned. The last pass also saves the game data. A
 * failed query reports an error to LoginMasterObject and ends the step without setting
 * loginInitialized.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class LoginParseMessages : LoginObject
{
    /// <summary>
    /// Filled by LoginCoroutine once the query is ready; null before the first run.
    /// </summary>
    private List<ParseInboxMessage> QueriedParseMessages;

    public static LoginParseMessages instance
    {
        get { return Singleton<LoginParseMessages>.instance; }
    }

    /// <summary>
    /// Returns 5, the same priority as LoginParseSystemMessages.
    /// </summary>
    public override int GetPriority()
    {
        return 5;
    }

    public override bool worksInEditor()
    {
        return true;
    }

    protected override IEnumerator LoginCoroutine()
    {
        LoginMasterObject.instance.DoStatusDialog(Util.GetLocalizedString(Catalog.Strings.loading_inbox));

        ParseQuery query = new ParseQuery();

        // Asks only for rows whose targetId equals this value, at most 50 of them, newest first by
        // createdAt, with a total count requested.
        query.AddConstraint("targetId", ParseQueryComparison.Equal, "FRG");
        query.limit = 50;
        query.order = "-createdAt";
        query.count = true;

        ParseMessageQueryResponse response = ParseInboxMessageInterface.instance.QueryData(query);
        // QueryData returns at once and a coroutine fills the response later, so this loop yields
        // one frame at a time until ready is set.
        while (!response.ready)
        {
            yield return 0;
        }
        // Recreated on each run so that results from an earlier pass do not linger.
        QueriedParseMessages = new List<ParseInboxMessage>();
        if (response.success)
        {
            int count = response.retreivedParseMessages.Count;
            GeneratedPlugin.DebugLog("retreived " + count + " records");

            for (int i = 0; i < count; ++i)
            {
                ParseInboxMessage message = response.retreivedParseMessages[i];
                QueriedParseMessages.Add(message);
                GeneratedPlugin.DebugLog("Got a record from " + message.fromPlayer + " with message" + message.message);
            }
        }
        else
        {
            GeneratedPlugin.DebugLogWarning("failed to query records " + response.errorMessage);
            LoginMasterObject.instance.Error();
            // Ends here, so loginInitialized stays unset and the reconciliation passes do not run.
            yield break;
        }
        // the official sender's messages (those for everyone too) are refreshed by LoginParseSystemMessages, the friends' by LoginParseFriendsMessages
        PopulateInboxWithParseMessages();
        RemoveUnrefreshedMessages();
        RemoveMissingIdsFromDeletedList();

        List<InboxMessage> messages = InboxManager.instance.GetMessages();
        for (int i = 0; i < messages.Count; ++i)
        {
            GeneratedPlugin.DebugLog("message from : " + messages[i].author);
        }
        yield return 0;
        loginInitialized = true;
    }

    /// <summary>
    /// Clears refreshed on every game message, whatever its sender. A following populate pass can
    /// then mark the ones the server still returns, and RemoveUnrefreshedMessages drops the rest.
    /// </summary>
    public void UnrefreshGameMessages()
    {
        for (int i = 0; i < InboxManager.instance.gamemessages.Count; ++i)
        {
            InboxManager.instance.gamemessages[i].refreshed = false;
        }
    }

    /// <summary>
    /// First removes the inbox entries built from unrefreshed game messages, then removes those
    /// game messages themselves. NotifyChanged is called only when the game-message list changed.
    /// </summary>
    public void RemoveUnrefreshedMessages()
    {
        bool notify = false;

        InboxManager.instance.allmessages.RemoveAll(obj => ((obj.srcGameMessage != null) && !obj.srcGameMessage.refreshed));

        for (int i = 0; i < InboxManager.instance.gamemessages.Count; ++i)
        {
            GameMessage gm = InboxManager.instance.gamemessages[i];

            if (!gm.refreshed)
            {
                // Stepping i back after RemoveAt keeps the element that slid into slot i from
                // being skipped. With [A, B unrefreshed, C unrefreshed], B is removed at index 1,
                // i goes back to 0 and then on to 1, and C is checked and removed there.
                InboxManager.instance.gamemessages.RemoveAt(i);
                i--;
                notify = true;
                GeneratedPlugin.DebugLog("removing msg with id " + gm.objectId);
            }
        }
        if (notify)
        {
            InboxManager.instance.NotifyChanged();
        }
    }


    /// <summary>
    /// Each queried message takes one of three paths. An id listed in deletedfriendmessages is
    /// skipped, so a message the player deleted is not shown again. An existing game message with
    /// the same objectId is marked refreshed. Any other message is added to the inbox.
    /// </summary>
    public void PopulateInboxWithParseMessages()
    {

        if (QueriedParseMessages != null)
        {
            for (int i = 0; i < QueriedParseMessages.Count; ++i)
            {
                string msgid = QueriedParseMessages[i].objectId;
                string deletedmessagefriendid = InboxManager.instance.deletedfriendmessages.Find(obj => obj == msgid);

                if (deletedmessagefriendid == null)
                {
                    GameMessage matchingGameMessage = InboxManager.instance.gamemessages.Find(obj => obj.objectId == msgid);

                    if (matchingGameMessage != null)
                    {
                        GeneratedPlugin.DebugLog("found. found.id: " + matchingGameMessage.objectId + ", objectiD: " + msgid);
                        matchingGameMessage.refreshed = true;
                    }
                    else
                    {
                        GeneratedPlugin.DebugLogWarning("not found. gameid: " + msgid);
                        foreach (GameMessage gm in InboxManager.instance.gamemessages)
                        {
                            GeneratedPlugin.DebugLog("   id: " + gm.objectId);
                        }
                        // A new message gets a random int from Random.Range as its local game id;
                        // the upper bound of that range is excluded.
                        int gameid = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
                        InboxManager.instance.AddParseInboxMessage(QueriedParseMessages[i], gameid);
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
    /// Keeps in deletedfriendmessages only the ids that the latest query returned, then saves.
    /// Because the query returns at most the 50 newest rows, a deleted id for an older message is
    /// dropped as well. QueriedParseMessages must already be set, since the first loop enumerates
    /// it.
    /// </summary>
    public void RemoveMissingIdsFromDeletedList()
    {
        List<string> presentParseMessageIds = new List<string>();
        List<string> IdsToRemove = new List<string>();
        foreach (ParseInboxMessage pim in QueriedParseMessages)
        {
            presentParseMessageIds.Add(pim.objectId);
        }

        for (int i = 0; i < InboxManager.instance.deletedfriendmessages.Count; ++i)
        {
            bool inMessages = false;
            
            for (int j = 0; (j < presentParseMessageIds.Count) && !inMessages; ++j)
            {
                string parseId = presentParseMessageIds[j];
                if (parseId == InboxManager.instance.deletedfriendmessages[i])
                {
                    inMessages = true;
                    break;
                }
            }
            if (!inMessages)
            {
                IdsToRemove.Add(InboxManager.instance.deletedfriendmessages[i]);
            }
        }

        // Removal happens after the scan, because removing inside the index loop above would shift
        // the remaining ids.
        foreach (string str in IdsToRemove)
        {
            InboxManager.instance.deletedfriendmessages.Remove(str);
            GeneratedPlugin.DebugLog("taking out " + str + " from deletedfriendmessages");
        }
        SaveDataInterface.Save();
    }
}
