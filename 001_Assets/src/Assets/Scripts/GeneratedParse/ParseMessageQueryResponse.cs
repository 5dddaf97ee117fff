/*
 * Polled result of an inbox query, holding the converted messages once it is ready and successful.
 */
using UnityEngine;
using System.Collections.Generic;


public class ParseMessageQueryResponse : ParseResponse
{
    public List<ParseInboxMessage> retreivedParseMessages;
}
