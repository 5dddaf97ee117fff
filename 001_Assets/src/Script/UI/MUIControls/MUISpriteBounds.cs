/*
 * Keeps the BoxCollider sized to the MUIImage's width and height times the scale factors, in edit
 * mode too. Start fetches both components, hides the collider in the inspector and enables it;
 * OnDestroy unhides it.
 */
using UnityEngine;
[RequireComponent(typeof(BoxCollider))]
[ExecuteInEditMode]
[RequireComponent(typeof(MUIImage))]
public class MUISpriteBounds : MonoBehaviour {
    [HideInInspector]
    public MUIImage muiimage;
    [HideInInspector]
    public BoxCollider boxCollider;

    public float colliderScaleX = 1;
    public float colliderScaleY = 1;

    Vector3 oldSize = Vector3.zero;

	public void Start () {
		if (muiimage == null) {
			muiimage = (MUIImage)GetComponent(typeof(MUIImage));
			if (muiimage == null) {
				GeneratedPlugin.DebugLogError("There should be a MUIImage!");
			}
		}
		
		if (boxCollider == null) {
		    boxCollider = (BoxCollider)GetComponent(typeof(BoxCollider));
		    if (boxCollider == null) {
				GeneratedPlugin.DebugLogError("There should be a BoxCollider!");
		    }
		}
        boxCollider.hideFlags = HideFlags.HideInInspector;
        boxCollider.enabled = true;
	}

	public void Update () {
        // Width 4, height 2, colliderScaleX 1.5 gives a collider of 6 by 2 with zero depth.
        Vector3 size = new Vector3(muiimage.width * colliderScaleX, muiimage.height * colliderScaleY, 0);
        // Writes only on change; oldSize starts at zero, so the first nonzero size is applied.
        if (size != oldSize) {
            boxCollider.size = size;
            oldSize = size;
        }
	}
    public void OnDestroy() {
        if (boxCollider != null) {
            boxCollider.hideFlags = 0;
        }
    }
}
