// The login texts: rows of the strings data (Assets/Json/RemoteSync/strings.json.txt).
public static class SmallAssets
{
	public static readonly ManagedEntryRef login_twitter = new ManagedEntryRef(9001);
	public static readonly ManagedEntryRef login_notconnected_question = new ManagedEntryRef(9002);
	public static readonly ManagedEntryRef login_notconnected_message = new ManagedEntryRef(9003);
	public static readonly ManagedEntryRef login_notconnected_continue = new ManagedEntryRef(9004);
	public static readonly ManagedEntryRef login_notconnected_cancel = new ManagedEntryRef(9005);
	public static readonly ManagedEntryRef login_retreiving_your_data = new ManagedEntryRef(9006);
}
