/*
 * At Start, passes each entry of allAssets to AssetManager.instance.AddAsset, in array order.
 */
using UnityEngine;


public class ResourceReferencer : MonoBehaviour {
	public Object[] allAssets;

	void Start() {
		AssetManager am = AssetManager.instance;

		//add list assets
		for(int i = 0; i < allAssets.Length; i++) {
			am.AddAsset(allAssets[i]);
		}
	}
}
