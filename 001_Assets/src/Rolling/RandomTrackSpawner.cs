/*
 * Spawns rows of randomly chosen obstacles at fixed spacing along the x axis ahead of the player,
 * and despawns them once they fall behind the camera. Start fills the first rows, Update spawns a
 * new row each time the player passes a row index, and Spawn fills a shared lane array, shuffles
 * it and instantiates one pooled prefab per non-empty lane. spawnedObstacles and
 * spawnedObstacleHints stay index-aligned, pairing each instance with the prefab it came from.
 */
using UnityEngine;

[RequireComponent (typeof(AudioSource))]
public class RandomTrackSpawner : MonoBehaviour {
	public Transform[] obstacles;
	public Transform[] blockingObstacles;
	public float startDistance;
	public float spacing;
	
	public int numLanes;
	public float laneSpacing;
	public int randomObstacleCount;
	
	enum ObstacleType {Empty, Obstacle, Blocking}
	
	public int minObstacles;
	public int maxObstacles;
	public int minBlocking;
	public int maxBlocking;
	
	public int numberOfObstaclesAheadToSpawn = 3;
	
	int currentObstacle;
	
	ObstacleType[] lanes;
	
	System.Collections.Generic.List<Transform> spawnedObstacles = new System.Collections.Generic.List<Transform>();
	System.Collections.Generic.List<Transform> spawnedObstacleHints = new System.Collections.Generic.List<Transform>();
	
	// Use this for initialization
	void Start () {
		for (int i = 0; i < numberOfObstaclesAheadToSpawn; i++)
			Spawn(i);
	}
	
	// Update is called once per frame
	public void Update () {
		float playerLoc = SplineRock.instance.transform.position.x;
		// Row index the player has reached: with startDistance 10, spacing 5 and player x 27, (27
		// - 10) / 5 = 3.4 truncates to 3; spawning stays numberOfObstaclesAheadToSpawn rows ahead
		// of it.
		int obstacleLoc = (int) ((playerLoc - startDistance) / spacing);
		if (obstacleLoc < 0) obstacleLoc = 0;
		while (obstacleLoc > currentObstacle) {
			Spawn (currentObstacle + numberOfObstaclesAheadToSpawn);
			currentObstacle++;
		}	
		
		float currentLeftBlind = Camera.main.transform.position.x - 5;
		
		for (int i = 0; i < spawnedObstacles.Count; i++)
		{
			// The while re-checks the same index after RemoveAt, so consecutive off-screen
			// obstacles are all removed without skipping; both lists lose the same entry to stay
			// aligned.
			while (i < spawnedObstacles.Count && spawnedObstacles[i].position.x < currentLeftBlind)
			{
				Pool.Destroy(spawnedObstacles[i].gameObject, spawnedObstacleHints[i]);
				spawnedObstacles.RemoveAt(i);
				spawnedObstacleHints.RemoveAt(i);
			}
		}
	}
	
	void Spawn(int obstacleno) {
		float dist = spacing * obstacleno + startDistance;
		
		// Random.Range with ints excludes the upper bound, so a row gets from minObstacles to
		// maxObstacles - 1 obstacles.
		int numObstaclesInRow = Random.Range (minObstacles, maxObstacles);
		int numBlockingInRow = Random.Range (minBlocking, maxBlocking);
		if (blockingObstacles.Length == 0)
			numBlockingInRow = 0;
		if (numBlockingInRow > numObstaclesInRow)
			numBlockingInRow = numObstaclesInRow;
		
		if (lanes == null)
			lanes = new ObstacleType[numLanes];
		// Blocking types fill the lowest lanes first, then ordinary obstacles, then empty lanes;
		// counts beyond numLanes are dropped.
		for (int i = 0; i < numLanes; i++) {
			if (i < numBlockingInRow)
				lanes[i] = ObstacleType.Blocking;
			else if (i < numObstaclesInRow)
				lanes[i] = ObstacleType.Obstacle;
			else lanes[i] = ObstacleType.Empty;
		}
		for (int i = 0; i < numLanes; i++) {
			int randomLane = (int)(Random.value * numLanes);
			ObstacleType temp = lanes[randomLane];
			lanes[randomLane] = lanes[i];
			lanes[i] = temp;
		}
		
		for (int i = 0; i < numLanes; i++) {
			if (lanes[i] == ObstacleType.Empty)
				continue;
			Transform[] currentArray;
			if (lanes[i] == ObstacleType.Obstacle)
				currentArray = obstacles;
			else
				currentArray = blockingObstacles;
			Transform item = currentArray[(int)(Random.value * currentArray.Length)];
			Vector3 position = new Vector3(dist, 0, i * laneSpacing);
			Quaternion rotation = Quaternion.identity;
			Transform newObstacle = Pool.Instantiate(item, position, rotation);
			
			CollisionDetect script = newObstacle.GetComponent<CollisionDetect>();
			if (script != null)
			{
				script.destroyHint = item;
			}
			
			spawnedObstacles.Add(newObstacle);
			spawnedObstacleHints.Add(item);
		}
	}
	
}
