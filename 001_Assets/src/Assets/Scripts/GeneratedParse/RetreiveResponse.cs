/*
 * Retrieve result, holding the whole decoded server object as a hashtable.
 */
using UnityEngine;
using System.Collections;

public class RetreiveResponse : ParseResponse
{
    public Hashtable obj;
}
