/// <summary>
/// Serializable container holding one array of count entries.
/// </summary>
[System.Serializable]
public class PurchasableCountEntryData {
	
	public PurchasableCountEntry[] entries;
	
}
