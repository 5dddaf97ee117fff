/*
 * Abstract inventory contract for item counts and two currencies, saved through Saveable.
 * Subclasses supply purchases, counts and upgrade lookups. The base class adds a single-item
 * purchase overload and builds the default inventory by merging equipment defaults with a JSON
 * item list.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class InventoryManager : Saveable
{
    /// <summary>
    /// Key into JsonManager.JsonData for the default items and the starting currencies.
    /// </summary>
    public const string INVENTORY_DATA = "assets/json/remotesync/items/item_defaults.json.txt.asset";

    internal abstract bool AttemptPurchase(int baseCurrencyCost, int premiumCurrencyCost, ItemListing[] items);
    internal abstract Dictionary<int, int> GetItems();
    internal abstract int GetCountItemCost(int item);
    internal abstract int GetItemCount(int item);
    internal abstract void SetItemCount(int item, int count);
    internal abstract int baseCurrency { get; set; }
    internal abstract int premiumCurrency { get; set; }

    [System.Obsolete("Please use baseCurrency instead")]
    public abstract void AddBaseCurrency(int amount);
    [System.Obsolete("Please use premiumCurrency instead")]
    public abstract void AddPremiumCurrency(int amount);

    [System.Obsolete("Please use baseCurrency instead")]
    public abstract int GetBaseCurrency();
    [System.Obsolete("Please use premiumCurrency instead")]
    public abstract int GetPremiumCurrency();

    internal abstract UpgradableItemEntry GetUpgradableItemEntry(int item);
    internal abstract int GetUpgradableItemLevel(int item);
    internal abstract int GetNextUpgradeCost(int id);
    internal abstract int GetMinimumItemLevel();

    internal abstract ManagedEntry GetItem(int item);

    /// <summary>
    /// One listing reused by every single-item purchase, and each call rewrites only its id before
    /// passing the array on.
    /// </summary>
    ItemListing[] singleListing = new ItemListing[] { new ItemListing(0, 1) };
    internal bool AttemptPurchase(int baseCurrencyCost, int premiumCurrencyCost, int item)
    {
        singleListing[0].id = (ManagedEntryRef)item;
        return AttemptPurchase(baseCurrencyCost, premiumCurrencyCost, singleListing);
    }


    static internal InventoryManager instance
    {
        get
        {
            return Singleton<InventoryManager>.instance;
        }
    }

    protected static Dictionary<int, int> GetDefaultInventory(out int outBaseCurrency, out int outPremiumCurrency)
    {
        Dictionary<int, int> inv = new Dictionary<int, int>();

        // Equipment defaults are copied first, so they win over JSON entries that have the same
        // id.
        if (EquipmentManager.instance != null)
        {
            Dictionary<int, int> e = EquipmentManager.instance.GetDefaultInventory();
            foreach (KeyValuePair<int, int> kvp in e)
            {
                inv.Add(kvp.Key, kvp.Value);
            }
        }

        // Starting currencies come only from this JSON entry; without it both are zero and a
        // warning is logged.
        if (JsonManager.JsonData.ContainsKey(INVENTORY_DATA))
        {
            InventoryData invData = (InventoryData)JsonManager.JsonData[INVENTORY_DATA];

            foreach (ItemListing id in invData.defaultItems)
            {
                // Ids already present are skipped. For example, if equipment gives item 5 a count
                // of 1 and the JSON lists item 5 with 3, the count stays 1.
                if (!inv.ContainsKey((int)id.id))
                {
                    inv.Add((int)id.id, id.numberOfItems);
                }
            }


            outBaseCurrency = invData.defaultBaseCurrency;
            outPremiumCurrency = invData.defaultPremiumCurrency;
        }
        else
        {
            outBaseCurrency = 0;
            outPremiumCurrency = 0;
            GeneratedPlugin.DebugLogWarning("default inventory data isn't defined in - you should create " + INVENTORY_DATA);
        }
        return inv;
    }
}
