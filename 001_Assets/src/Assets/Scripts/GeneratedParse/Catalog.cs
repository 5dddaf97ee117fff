// Rows of the strings data (Assets/Json/RemoteSync/strings.json.txt) the code names.
public static class Catalog
{
    public static class Strings
    {
        public static readonly ManagedEntryRef loading_inbox = new ManagedEntryRef(9007);
    }
}
