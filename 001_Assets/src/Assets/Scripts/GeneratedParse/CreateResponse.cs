/*
 * Result of create and modify calls, carrying the server object id.
 */
using UnityEngine;

public class CreateResponse : ParseResponse
{
    public string id = string.Empty;
}
