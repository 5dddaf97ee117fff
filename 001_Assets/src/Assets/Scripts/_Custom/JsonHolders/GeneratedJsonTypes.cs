/*
 * Single static list of the wrapper ScriptableObject types that hold JSON data, for code that
 * needs to enumerate them.
 */
using System;
using System.Collections.Generic;

public class GeneratedJsonTypes
{
    /// <summary>
    /// The wrappers shown in this folder each pair a path string with a data field. A new wrapper
    /// class needs its own entry here to be enumerated. The order is not sorted or grouped, so code
    /// should look types up by identity rather than by position.
    /// </summary>
    public static List<Type> types = new List<Type>
    {
        typeof(ChallengeDataWrapper),
        typeof(EquippableEntryDataWrapper),
        typeof(FreeCurrencyPurchaseDataWrapper),
        typeof(ProgressionDataWrapper),
        typeof(ProgressionItemDataWrapper),
        typeof(PurchasableCountEntryDataWrapper),
        typeof(RealCurrencyPurchaseDataWrapper),
        typeof(ShipItemDataWrapper),
        typeof(UpgradableItemEntryDataWrapper),
        typeof(AnalyticsSettingsDataWrapper),
        typeof(AssetStorageDataWrapper),
        typeof(AssetStorageDataUnlinkedWrapper),
        typeof(AutobuildDataWrapper),
        typeof(BuildDataSettingsWrapper),
        typeof(ChallengesListDataWrapper),
        typeof(EquipmentDataWrapper),
        typeof(EquippableItemDataWrapper),
        typeof(EquippableSkinDataWrapper),
        typeof(GenericItemDataWrapper),
        typeof(InboxMessageDataWrapper),
        typeof(InventoryDataWrapper),
        typeof(ListDataWrapper),
        typeof(ListHeadingDataWrapper),
        typeof(LocalizedStringDataWrapper),
        typeof(MusicPlaylistDataWrapper),
        typeof(ParseDataWrapper),
        typeof(PurchaseStringDataWrapper),
        typeof(ReviewSettingsDataWrapper),
        typeof(SceneToBuildDataWrapper),
        typeof(SynchedBuildSettingsDataWrapper)
    };
}
