/*
 * Sets triggered when any spawned player enters this trigger; nothing here resets it to false.
 */
using UnityEngine;

public class Trigger : MonoBehaviour {
    internal bool triggered;
	
	private void Start () 
    {
	}

    private void Update()
    {
	}

    private void OnTriggerEnter(Collider collision)
    {
        foreach (SplineRock player in SplineRockSpawner.GetSpawnedPlayers())
            if (collision.gameObject == player.gameObject)
            {
                triggered = true;
            }
    }
}
