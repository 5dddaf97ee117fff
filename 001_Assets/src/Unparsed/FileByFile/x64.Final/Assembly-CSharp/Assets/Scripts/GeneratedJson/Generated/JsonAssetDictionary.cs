using System.Collections.Generic;
using System;

public class JsonAssetDictionary
{
public static Dictionary<string, Type> SyncJsonDictionary = new Dictionary<string, Type> {
{"Assets/Json/RemoteSync/synched_build_settings.json.txt", typeof(SynchedBuildSettingsData)},
{"Assets/Json/RemoteSync/strings.json.txt", typeof(LocalizedStringData)},
};
public static Dictionary<string, Type> NonSyncJsonDictionary = new Dictionary<string, Type> {
{"Assets/Json/NonSync/build_settings.json.txt", typeof(BuildDataSettings)},
{"Assets/Json/NonSync/parse_data.json.txt", typeof(ParseData)},
};
}
