/// <summary>
/// Kinds of free-currency action, with None as the zero default.
/// </summary>
public enum FreeCurrencyType
{
	None,
	Facebook_Like,
	Facebook_Share,
	Twitter_Tweet,
	AppStore_Review,
}
