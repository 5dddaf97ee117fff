/// <summary>
/// Serializable root holding the array of ship items.
/// </summary>
[System.Serializable]
public class ShipItemData {
	
	public ShipItem[] entries;
	
}
