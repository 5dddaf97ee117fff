using System.Collections.Generic;
using System;

public class JsonAssetDictionary
{
public static Dictionary<string, Type> SyncJsonDictionary = new Dictionary<string, Type> {
};
public static Dictionary<string, Type> NonSyncJsonDictionary = new Dictionary<string, Type> {
};
}
