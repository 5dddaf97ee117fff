/*
 * Static tables map JSON asset paths to the types their contents deserialize into, in a synced set
 * and a local-only set. Several paths share one type: ListData and LocalizedStringData each appear
 * three times. A type alone therefore does not pick out a file, which is why ProgressionManager
 * reads the progression list by its path but reads the progression entries by type.
 */
using System.Collections.Generic;
using System;

public class JsonAssetDictionary
{
/// <summary>
/// Synced set; one entry, review_settings, sits outside the Json/RemoteSync folder yet is listed
/// here.
/// </summary>
public static Dictionary<string, Type> SyncJsonDictionary = new Dictionary<string, Type> {
{"Assets/Json/RemoteSync/synched_build_settings.json.txt", typeof(SynchedBuildSettingsData)},
{"Assets/Json/RemoteSync/strings.json.txt", typeof(LocalizedStringData)},
{"Assets/Json/RemoteSync/strings_store.json.txt", typeof(LocalizedStringData)},
{"Assets/Json/RemoteSync/items/item_defaults.json.txt", typeof(InventoryData)},
{"Assets/Json/RemoteSync/items/items.json.txt", typeof(GenericItemData)},
{"Assets/Json/RemoteSync/items/skins.json.txt", typeof(EquippableSkinData)},
{"Assets/Json/RemoteSync/items/equipment.json.txt", typeof(EquipmentData)},
{"Assets/Json/RemoteSync/store/consumables.json.txt", typeof(PurchasableCountEntryData)},
{"Assets/Json/RemoteSync/store/upgrades.json.txt", typeof(UpgradableItemEntryData)},
{"Assets/Json/RemoteSync/store/skins.json.txt", typeof(EquippableEntryData)},
{"Assets/Json/RemoteSync/store/free_currency.json.txt", typeof(FreeCurrencyPurchaseData)},
{"Assets/Json/RemoteSync/store/headings.json.txt", typeof(ListHeadingData)},
{"Assets/Json/RemoteSync/store/real_currency.json.txt", typeof(RealCurrencyPurchaseData)},
{"Assets/Json/RemoteSync/store/purchase_strings.json.txt", typeof(PurchaseStringData)},
{"Assets/Json/RemoteSync/store_list.json.txt", typeof(ListData)},
{"Assets/Json/RemoteSync/real_currency_store_list.json.txt", typeof(ListData)},
{"Assets/Json/RemoteSync/inbox_messages.json.txt", typeof(InboxMessageData)},
{"Assets/template/Resources/review_settings.json.txt", typeof(ReviewSettingsData)},
{"Assets/Json/RemoteSync/progression_list.json.txt", typeof(ListData)},
{"Assets/Json/RemoteSync/progression.json.txt", typeof(ProgressionItemData)},
{"Assets/Json/RemoteSync/strings_levels.json.txt", typeof(LocalizedStringData)},
};
/// <summary>
/// Local-only set of three files: build settings, parse data and music playlists.
/// </summary>
public static Dictionary<string, Type> NonSyncJsonDictionary = new Dictionary<string, Type> {
{"Assets/Json/NonSync/build_settings.json.txt", typeof(BuildDataSettings)},
{"Assets/Json/NonSync/parse_data.json.txt", typeof(ParseData)},
{"Assets/Json/NonSync/music_playlists.json.txt", typeof(MusicPlaylistData)},
};
}
