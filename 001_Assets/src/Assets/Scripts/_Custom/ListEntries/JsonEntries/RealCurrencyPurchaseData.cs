/// <summary>
/// Serializable container holding one array of real-currency entries.
/// </summary>
[System.Serializable]
public class RealCurrencyPurchaseData {
	
	public RealCurrencyPurchaseEntry[] entries;
}
