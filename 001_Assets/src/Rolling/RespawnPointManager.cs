using UnityEngine;
using System.Collections.Generic;

/*
The enabled RespawnPoints (they register themselves) and the level's start: a ball that fell comes back at the
nearest point at or behind the ground it last touched (the ball runs along +x).
*/
public static class RespawnPointManager
{
	public static List<RespawnPoint> respawnPoints = new List<RespawnPoint>();
	public static Vector3 startPoint;

	public static Vector3 GetBestRespawnPoint(Vector3 lastGround)
	{
		Vector3 best = startPoint;
		float bestDistance = float.MaxValue;
		foreach (RespawnPoint point in respawnPoints)
		{
			Vector3 pos = point.transform.position;
			float distance = (pos - lastGround).sqrMagnitude;
			if (pos.x <= lastGround.x && distance < bestDistance)
			{
				best = pos;
				bestDistance = distance;
			}
		}
		return best;
	}
}
