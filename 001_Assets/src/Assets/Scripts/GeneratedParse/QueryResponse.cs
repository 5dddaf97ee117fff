/*
 * Query result: the server count when one was asked for, and the raw result rows.
 */
using System.Collections;

public class QueryResponse : ParseResponse
{
    public long count = 0;
    public ArrayList results = null;
}
