/*
 * Base polled state for requests: once ready is set, success and errorMessage hold the outcome.
 */
using UnityEngine;

public class ParseResponse
{
    public bool ready = false;
    public bool success = false;
    public string errorMessage = "unknown error";
    public string timeStamp = string.Empty;
}
