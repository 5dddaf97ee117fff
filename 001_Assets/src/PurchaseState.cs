/// <summary>
/// Seven purchase states, from Idle through product lookup and purchasing to outcomes.
/// </summary>
public enum PurchaseState
{
	Idle,
	GettingProductInfo,
	PurchasingItem,
	Success,
	Canceled,
	Failure,
	FullGamePurchased
}
