using UnityEngine;

/*
An obstacle the ball can smash. destroyHint is the prefab it was pooled from; hitPlayer marks the ones that hit the
player rather than being kicked away.
*/
public class CollisionDetect : MonoBehaviour
{
	public Transform destroyHint;
	public bool hitPlayer;

	// any hit smashes it: back to its pool, counted for the player who hit it
	public void TakeHit(int damage, GameObject by)
	{
		if (!gameObject.activeSelf)
		{
			return;
		}
		SplineRock rock = SplineRockSpawner.GetSplineRockMatchingGameObject(by);
		if (rock != null)
		{
			GameData.instance.curLevelData.destruction[rock.controlIndex]++;
		}
		if (destroyHint != null)
		{
			Pool.Destroy(gameObject, destroyHint);
		}
		else
		{
			Pool.Destroy(gameObject);
		}
	}
}
