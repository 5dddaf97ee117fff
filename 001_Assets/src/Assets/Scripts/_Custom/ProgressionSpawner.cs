using UnityEngine;
using System.Collections;

/*
Base of the level's progression spawners: starts SpawnProgression, which subclasses extend.
*/
public class ProgressionSpawner : MonoBehaviour
{
	void Start()
	{
		StartCoroutine(SpawnProgression());
	}

	protected virtual IEnumerator SpawnProgression()
	{
		yield break;
	}
}
