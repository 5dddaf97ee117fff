using UnityEngine;
using System.Collections.Generic;

/*
The ball's active powerup and what it spawned (the blaster's bullets, from powerupEffectPrefabs[2]).
*/
public class PowerupHolder : MonoBehaviour
{
	public Transform[] powerupEffectPrefabs;
	public Powerup activePowerup = Powerup.None;
	public List<Transform> bullets = new List<Transform>();

	public void DeactivatePowerup()
	{
		activePowerup = Powerup.None;
		foreach (Transform bullet in bullets)
		{
			Pool.Destroy(bullet.gameObject);
		}
		bullets.Clear();
	}
}
