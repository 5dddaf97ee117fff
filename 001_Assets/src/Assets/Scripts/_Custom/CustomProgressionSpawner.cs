/*
 * Subclass whose spawn coroutine simply runs the base implementation and waits for it.
 */
using UnityEngine;
using System.Collections;

public class CustomProgressionSpawner : ProgressionSpawner
{
	public Transform world;

    protected override IEnumerator SpawnProgression()
    {
        yield return StartCoroutine(base.SpawnProgression());
    }
}
