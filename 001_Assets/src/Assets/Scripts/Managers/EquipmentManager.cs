/*
 * Keeps track of which item is equipped in each equipment slot and persists this through the
 * Saveable dictionary. Slot definitions are read once from JSON on first use. AddDefaults
 * registers every defined slot with its default item, Load copies stored values into
 * equipmentSlots, and Save writes them back. SetSlot changes one slot and raises EquipmentUpdated
 * for listeners.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipmentManager : Saveable {

    public static event System.Action EquipmentUpdated;

    internal static EquipmentManager instance
    {
        get { return Singleton<EquipmentManager>.instance; }
    }

    /// <summary>
    /// Loaded on first access and kept for the object's lifetime.
    /// </summary>
    private EquippableSlot[] _equipmentSlotsData;
    private EquippableSlot[] equipmentSlotsData
    {
        get
        {
            if(_equipmentSlotsData == null)
            {
                EquipmentData data = (EquipmentData) JsonManager.GetJsonData(typeof(EquipmentData));
                _equipmentSlotsData = data.entries;
            }
            return _equipmentSlotsData;
        }
    }

    /// <summary>
    /// Maps slot id to equipped item id; 0 is stored for slots that have no default item.
    /// </summary>
    public Dictionary<int, int> equipmentSlots = new Dictionary<int, int>();

    /// <summary>
    /// Accepts any slot id, but Save writes only the ids that appear in the slot definitions.
    /// </summary>
    public void SetSlot(int slot, int item)
    {
        equipmentSlots[slot] = item;
        if(EquipmentUpdated != null)
        {
            EquipmentUpdated();
        }
    }

    public override void AddDefaults()
    {
        base.AddDefaults();
        for(int i = 0; i < equipmentSlotsData.Length; i++)
        {
            EquippableSlot slot = equipmentSlotsData[i];
            if(slot.defaultItem != 0)
            {
                AddDictionaryValue(slot.id.ToString(), slot.defaultItem.id);
            }
            else
            {
                AddDictionaryValue(slot.id.ToString(), 0);
            }
            // Reads the stored value back, so equipmentSlots matches whatever the dictionary holds
            // for that key.
            equipmentSlots[slot.id] = (int)GetDictionaryValue(slot.id.ToString());
        }
    }

    public override void Load()
    {
        base.Load();

        for(int i = 0; i < equipmentSlotsData.Length; i++)
        {
            EquippableSlot slot = equipmentSlotsData[i];
            equipmentSlots[slot.id] = (int)GetDictionaryValue(slot.id.ToString());
        }
    }

    public override void Save()
    {
        base.Save();

        for(int i = 0; i < equipmentSlotsData.Length; i++)
        {
            EquippableSlot slot = equipmentSlotsData[i];
            // Throws KeyNotFoundException for a defined slot missing from equipmentSlots, so
            // AddDefaults or Load must have filled it first.
            SetDictionaryValue(slot.id.ToString(), equipmentSlots[slot.id]);
        }
    }

    /// <summary>
    /// Counts each default item once, so two slots sharing a default still give a count of 1.
    /// </summary>
    public Dictionary<int, int> GetDefaultInventory()
    {
        Dictionary<int, int> defaultInventory = new Dictionary<int, int>();

        for(int i = 0; i < equipmentSlotsData.Length; i++)
        {
            EquippableSlot slot = equipmentSlotsData[i];
            if(slot.defaultItem != 0)
            {
                defaultInventory[slot.defaultItem] = 1;
            }
        }
        
        return defaultInventory;
    }
}
