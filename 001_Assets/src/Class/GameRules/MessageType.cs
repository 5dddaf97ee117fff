/// <summary>
/// Three message kinds: a system message, and friend help requests and rewards.
/// </summary>
public enum MessageType
{
	SystemMessage,
	HelpFriendRequest,
	HelpFriendReward
}
