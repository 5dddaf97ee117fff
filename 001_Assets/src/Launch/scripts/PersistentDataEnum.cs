// Keys of saved values (InboxManager).
public enum PersistentDataEnum
{
	numsavegames
}
