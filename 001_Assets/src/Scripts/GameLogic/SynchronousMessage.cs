/*
 * Holds three string fields, obj, callback and message, in one struct.
 */
using UnityEngine;

internal struct SynchronousMessage 
{
	public string obj, callback, message;
}
