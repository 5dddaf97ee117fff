/*
 * Instantiates each configured prefab at the origin as a child of this object when MasterObject
 * calls Spawn after login; a prefab that fails to load is logged and skipped.
 */
using UnityEngine;

public class PrefabSpawner : MonoBehaviour {
	
	internal static PrefabSpawner instance {
		get {
			return Singleton<PrefabSpawner>.instance;
		}
	}
	
	[RequireType(typeof(Transform))]
	public AssetManagerRef[] prefabs;
	
	public void Spawn() {
		foreach(AssetManagerRef p in prefabs) {
			Transform loaded = AssetManager.instance.GetAsset<Transform>((string) p, false);
			if(loaded == null) {
				GeneratedPlugin.DebugLogError("Unable to spawn " + (string) p);
				continue;
			}
			
			Transform spawn = (Transform) Transform.Instantiate(loaded, Vector3.zero, UnityEngine.Quaternion.identity);
			spawn.parent = transform;
		}
	}
}
