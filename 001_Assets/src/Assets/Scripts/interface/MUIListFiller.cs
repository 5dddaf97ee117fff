using System.Collections.Generic;
using UnityEngine;

// fills the MUIList under a screen with a row per entry of a ListData (a JsonManager.JsonData key), anew each time the screen opens
public static class MUIListFiller
{
    public static void Fill(GameObject screen, string listDataPath)
    {
        MUIList list = Util.GetComponentInChildren<MUIList>(screen);
        for (int i = 0; i < list.GetDynamicLength(); ++i)
        {
            Object.Destroy(list.GetDynamicElement(i));
        }
        list.Clear();

        if (!JsonManager.JsonData.ContainsKey(listDataPath))
        {
            GeneratedPlugin.DebugLogError("no list data " + listDataPath);
            return;
        }

        // the refs of the rows made, in order: ListEntryData.RefreshEntries reads them back
        List<ManagedEntryRef> usedEntries = new List<ManagedEntryRef>();
        foreach (ManagedEntryRef entryRef in ((ListData)JsonManager.JsonData[listDataPath]).entries)
        {
            Transform row = ((ListEntryData)JsonManager.ManagedEntriesDictionary[typeof(ManagedEntry)][entryRef.id]).Setup();
            if (row != null)
            {
                list.AddListElement(row.gameObject);
                usedEntries.Add(entryRef);
            }
        }
        list.customData = usedEntries.ToArray();
    }
}
