/*
 * ScriptableObject pairing a source path with its deserialized ChallengeData payload.
 */
using System;
using UnityEngine;

[Serializable]
public class ChallengeDataWrapper : ScriptableObject
{
	public string path;
    public ChallengeData data;
}
