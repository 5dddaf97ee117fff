using UnityEngine;

public class RespawnPoint : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Registers only while enabled, so RespawnPointManager.respawnPoints holds active points only.
	/// </summary>
	void OnEnable( )
	{
		RespawnPointManager.respawnPoints.Add(this);
	}
	void OnDisable()
	{
		RespawnPointManager.respawnPoints.Remove(this);
	}
}
