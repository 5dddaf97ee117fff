/// <summary>
/// Serializable root holding the array of upgradable item entries.
/// </summary>
[System.Serializable]
public class UpgradableItemEntryData {
	
	public UpgradableItemEntry[] entries;
	
}
