/*
 * Holds a BundleManager reference, a window rectangle and a scroll position, with no methods.
 */
using UnityEngine;

public class BundleManagerDebug : MonoBehaviour {

	public BundleManager bm;
	public Rect windowRect = new Rect(20, 20, 300, 400);
	public Vector2 scrollPos = new Vector2(0, 0);

}
