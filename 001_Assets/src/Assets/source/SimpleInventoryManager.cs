using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps inventory and currencies in memory and stores them through the Saveable dictionary, with
/// item maps written as colon-separated strings.
/// </summary>
public class SimpleInventoryManager : InventoryManager
{
    /** event for knowing the currency has been updated*/
    public static event System.Action CurrencyUpdated;

    /** base currency local storage for the most recent account balance*/
    int _baseCurrency = 0;

    /** base currency - wraps the variable for the currency called _baseCurrency to wrap the currency system */
    internal override int baseCurrency
    {
        get
        {
            return _baseCurrency;
        }
        // Every assignment raises CurrencyUpdated, even when the value is unchanged.
        set
        {
            _baseCurrency = value;
            if (SimpleInventoryManager.CurrencyUpdated != null)
                SimpleInventoryManager.CurrencyUpdated();
        }
    }

    /** premium currency local storage for the most recent account balance*/
    int _premiumCurrency = 0;

    /** premium currency - wraps the variable for the currency called _premiumCurrency to hide the currency system*/
    internal override int premiumCurrency
    {
        get
        {
            return _premiumCurrency;
        }
        set
        {
            _premiumCurrency = value;
            if (SimpleInventoryManager.CurrencyUpdated != null)
                SimpleInventoryManager.CurrencyUpdated();
        }
    }
    /// <summary>
    /// inventory maps item id to count owned. purchases maps item id to the total count added
    /// through AttemptPurchase.
    /// </summary>
    Dictionary<int, int> inventory = new Dictionary<int, int>();
    Dictionary<int, int> purchases = new Dictionary<int, int>();

    /// <summary>
    /// Adds each listing to both maps. A missing id starts at the listed count.
    /// </summary>
    private void AddItemListing(ItemListing[] items)
    {
        foreach (ItemListing item in items)
        {
            if (inventory.ContainsKey((int)item.id))
            {
                inventory[(int)item.id] += item.numberOfItems;
            }
            else
            {
                inventory[(int)item.id] = item.numberOfItems;
            }

            if (purchases.ContainsKey((int)item.id))
            {
                purchases[(int)item.id] += item.numberOfItems;
            }
            else
            {
                purchases[(int)item.id] = item.numberOfItems;
            }
        }
    }

    /** attempt to buy something. either you get it back or the transaction is refused.  
     * 
     * 
     * @param baseCurrencyCost how much to spend in base currency. If you have enough the game will take it
     * @param premiumCurrencyCost how much to spend in premium currency.  If you have enough the game will take it
     * @param items the list of items that will be returned to the user
     */
    internal override bool AttemptPurchase(int baseCurrencyCost, int premiumCurrencyCost, ItemListing[] items)
    {
        bool rv = false;
        // Each currency is checked on its own. A nonzero cost is charged only when the current
        // balance covers it.
        if (baseCurrencyCost != 0 && baseCurrencyCost <= baseCurrency)
        {
            AnalyticsManager.IncrementKey("InGameCurrencyPurchase");
            baseCurrency -= baseCurrencyCost;
            AddItemListing(items);
            rv = true;
        }
        if (premiumCurrencyCost != 0 && premiumCurrencyCost <= premiumCurrency)
        {
            premiumCurrency -= premiumCurrencyCost;
            AddItemListing(items);
            rv = true;
        }

        // Free listings, where both costs are zero, always succeed.
        if (baseCurrencyCost == 0 && premiumCurrencyCost == 0)
        {
            AddItemListing(items);
            rv = true;
        }

        // CurrencyUpdated fires and the save is written only when something was granted.
        if (rv)
        {
            if (SimpleInventoryManager.CurrencyUpdated != null)
                SimpleInventoryManager.CurrencyUpdated();

            SaveDataInterface.Save();
        }
        return rv;
    }

    /** internal function for getting the dictionary of all your items 
     * 
     * @return the dictionary of the player inventory
     */
    internal override Dictionary<int, int> GetItems()
    {
        // Returns the live dictionary, not a copy. Changes made by callers alter the inventory.
        return inventory;
    }

    /** return the count of a specific item
     * 
     * @param item the item id 
     * @return the number of items you have, 0 if none
     */
    internal override int GetItemCount(int item)
    {
        if (inventory.ContainsKey(item))
        {
            return inventory[item];
        }
        return 0;
    }

    /** return the cost for a count item
     * 
     * @param item the item key
     * @return 0 on item not found otherwise item cost
     */
    internal override int GetCountItemCost(int item)
    {
        if (JsonManager.ManagedEntriesDictionary[typeof(PurchasableCountEntry)].ContainsKey(item))
        {
            PurchasableCountEntry i = JsonManager.ManagedEntriesDictionary[typeof(PurchasableCountEntry)][item] as PurchasableCountEntry;
            if (i != null)
            {
                return i.baseCurrencyCost;
            }
        }
        return 0;
    }

    /** Get Item level for upgradable item by inventory id
    * 
    * @param item item inventory id
    */
    internal override int GetUpgradableItemLevel(int item)
    {
        if (JsonManager.ManagedEntriesDictionary[typeof(UpgradableItemEntry)].ContainsKey(item))
        {
            UpgradableItemEntry i = JsonManager.ManagedEntriesDictionary[typeof(UpgradableItemEntry)][item] as UpgradableItemEntry;
            if (i != null)
            {
                return i.GetLevelIndex();
            }
        }
        return 0;
    }

    /** Get item entry for upgradable item by inventory id
    * 
    * @param item item inventory id
    */
    internal override UpgradableItemEntry GetUpgradableItemEntry(int item)
    {
        if (JsonManager.ManagedEntriesDictionary[typeof(UpgradableItemEntry)].ContainsKey(item))
        {
            UpgradableItemEntry i = JsonManager.ManagedEntriesDictionary[typeof(UpgradableItemEntry)][item] as UpgradableItemEntry;
            if (i != null)
            {
                return i;
            }
        }
        return null;
    }

    /** @return the lowest level of any upgradable item*/
    internal override int GetMinimumItemLevel()
    {
        // 100 serves as a starting ceiling. Example: levels 3 and 5 return 3, and no upgradable
        // entries at all returns 0.
        int level = 100;
        foreach (ManagedEntry e in JsonManager.ManagedEntriesDictionary[typeof(UpgradableItemEntry)].Values)
        {
            UpgradableItemEntry u = e as UpgradableItemEntry;
            if (u != null && u.GetLevelIndex() < level)
            {
                level = u.GetLevelIndex();
            }
        }
        return level == 100 ? 0 : level;
    }

    /** Get cost for getting next upgrade
    * 
    * @param item item inventory id
    */
    internal override int GetNextUpgradeCost(int item)
    {
        if (JsonManager.ManagedEntriesDictionary[typeof(UpgradableItemEntry)].ContainsKey(item))
        {
            UpgradableItemEntry i = JsonManager.ManagedEntriesDictionary[typeof(UpgradableItemEntry)][item] as UpgradableItemEntry;
            if (i != null)
            {
                return i.GetNextUpgradeCost();
            }
        }
        return 0;
    }

    /** Get Item definition for item by inventory id for display purposes
     * 
     * @param item item inventory id
     */
    internal override ManagedEntry GetItem(int item)
    {
        // Only ids present in the inventory get a definition, even when their count is 0.
        if (!inventory.ContainsKey(item))
        {
            return null;
        }

        if (JsonManager.ManagedEntriesDictionary[typeof(ManagedEntry)].ContainsKey(item))
        {
            return JsonManager.ManagedEntriesDictionary[typeof(ManagedEntry)][item];
        }
        return null;
    }

    /**Set the number of items of id to count
     * 
     *@param id the item ID
     *@param count the number of items
     */
    internal override void SetItemCount(int item, int count)
    {
        // Overwrites the count directly. purchases is left alone, and no event or save follows.
        inventory[item] = count;
    }

    /** Add items to the currently owned inventory
     * param item the item id
     * param the number of items to add to the current count
     */
    internal void AddItems(int item, int count)
    {
        // An item not yet owned counts from 0.
        SetItemCount(item, GetItemCount(item) + count);
    }

    /** Convert dictionary of inventiory and purchases into a string to save*/
    string DictionaryToString(Dictionary<int, int> d)
    {
        // Each entry is written as "key:value:". Example: {5:2, 7:1} becomes "5:2:7:1:", and an
        // empty map becomes "".
        string s = string.Empty;
        foreach (KeyValuePair<int, int> kvp in d)
        {
            s = s + kvp.Key;
            s = s + ":";
            s = s + kvp.Value;
            s = s + ":";
        }
        return s;
    }

    /** Convert string of inventory into a dictionary back into in memory dictonary for game to use*/
    Dictionary<int, int> StringToDictionary(string s)
    {
        char[] split = { ':' };
        // RemoveEmptyEntries drops the empty piece after the final colon. Tokens are then read in
        // pairs, and an empty string gives an empty map.
        string[] splits = s.Split(split, System.StringSplitOptions.RemoveEmptyEntries);
        Dictionary<int, int> rv = new Dictionary<int, int>();
        for (int i = 0; i < splits.Length; i += 2)
        {
            // An odd token count, a non-numeric token or a repeated key makes this throw.
            rv.Add(int.Parse(splits[i]), int.Parse(splits[i + 1]));
        }
        return rv;
    }

    /** set up the initial default values for currencies and inventory*/
    override public void AddDefaults()
    {
        base.AddDefaults();

        //add in the inventoryData into the inventory hash
        inventory = GetDefaultInventory(out int baseCurrency, out int iap_currency);
        purchases = new Dictionary<int, int>();
        this.baseCurrency = baseCurrency;
        this.premiumCurrency = iap_currency;

        // baseCurrency here is the local default value, while premiumCurrency is the property just
        // assigned. Both hold the same default.
        AddDictionaryValue("baseCurrency", baseCurrency);
        AddDictionaryValue("premiumCurrency", premiumCurrency);
        AddDictionaryValue("inventory", DictionaryToString(inventory));
        AddDictionaryValue("purchased", DictionaryToString(purchases));
    }

    /** read the values from the dictionary*/
    override public void Load()
    {
        base.Load();
        // Going through the setters raises CurrencyUpdated during loading.
        baseCurrency = (int)GetDictionaryValue("baseCurrency");
        premiumCurrency = (int)GetDictionaryValue("premiumCurrency");
        inventory = StringToDictionary((string)GetDictionaryValue("inventory"));
        purchases = StringToDictionary((string)GetDictionaryValue("purchased"));
    }

    /** save the values from the current values*/
    override public void Save()
    {
        base.Save();
        SetDictionaryValue("baseCurrency", this.baseCurrency);
        SetDictionaryValue("premiumCurrency", this.premiumCurrency);
        SetDictionaryValue("inventory", DictionaryToString(inventory));
        SetDictionaryValue("purchased", DictionaryToString(purchases));
    }

    //
    // Deprecated Functions
    //

    /** convert currency from points into base currency */
    [System.Obsolete("Please use baseCurrency instead")]
    public override void AddBaseCurrency(int amount)
    {
        // Goes through the property so CurrencyUpdated fires.
        baseCurrency += amount;
    }

    /**convert currency from coins to premium currency*/
    [System.Obsolete("Please use premiumCurrency instead")]
    public override void AddPremiumCurrency(int amount)
    {
        premiumCurrency += amount;
    }

    /** accounting wrapper*/
    [System.Obsolete("Please use baseCurrency instead")]
    public override int GetBaseCurrency()
    {
        return baseCurrency;
    }

    /** accounting wrapper */
    [System.Obsolete("Please use premiumCurrency instead")]
    public override int GetPremiumCurrency()
    {
        return premiumCurrency;
    }

}
