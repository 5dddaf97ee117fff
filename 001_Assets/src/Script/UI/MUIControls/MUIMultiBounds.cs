/// <summary>
/// Stacks added objects edge to edge, downward (vertical) or rightward (horizontal), under this
/// transform and keeps a world-space Bounds enclosing them. AddBoundsObject reparents the object,
/// measures its colliders, shifts it so its near edge meets the current bounds edge, then grows the
/// bounds. Update, which also runs in edit mode, moves the bounds with the transform and rescales
/// them when lossyScale changes, using lastPosition and lastScale as the reference. Start and
/// AddBoundsObject both call Init first; clear empties the bounds and detaches every child.
/// </summary>
[UnityEngine.ExecuteInEditMode]
public class MUIMultiBounds : UnityEngine.MonoBehaviour {
	private UnityEngine.Vector3 lastPosition;
	private UnityEngine.Vector3 lastScale = UnityEngine.Vector3.one;
	public UnityEngine.Bounds bounds;
	public System.Collections.Generic.List<UnityEngine.GameObject> boundsObjects = new System.Collections.Generic.List<UnityEngine.GameObject>();
	/// <summary>
	/// Parallel to boundsObjects: entry i holds the world extents of object i, measured before it
	/// was moved.
	/// </summary>
	public System.Collections.Generic.List<UnityEngine.Vector3> boundsObjectExtents = new System.Collections.Generic.List<UnityEngine.Vector3>();
	private bool init = false;
	
	private void Init () {
		if (init == false) {
			init = true;
			
			// Zero-size bounds at the container position, so the first object is placed against
			// that point.
			bounds = new UnityEngine.Bounds(transform.position, UnityEngine.Vector3.zero);
			lastPosition = transform.position;
			lastScale = transform.lossyScale;
        }
	}
	
    public void clear() {
		bounds = new UnityEngine.Bounds(transform.position, UnityEngine.Vector3.zero);
		lastPosition = transform.position;
		
        // Unparenting removes the child from this list, so index 0 advances each pass; all
        // children are detached, not only listed ones.
        while (transform.GetChildCount () > 0) {
            UnityEngine.Transform child = transform.GetChild(0);
            child.parent = null;
        }
			
		boundsObjects.Clear();
		boundsObjectExtents.Clear();
    }

	private void Start () {
		Init();
	}
	
	private static UnityEngine.Bounds GetBoundsFromColliderList (UnityEngine.Collider[] colliders) {
		// Needs at least one collider; GetBoundsFromObject checks this before calling.
		UnityEngine.Bounds bounds = colliders[0].bounds;
		for (int i = 1; i < colliders.Length; ++i) {
			bounds.Encapsulate( colliders[i].bounds );
		}
		return bounds;
	}
	
	public UnityEngine.Vector3 GetExtentsForObject (int idx) {
		return boundsObjectExtents[idx];
	}
		
	public static UnityEngine.Bounds GetBoundsFromObject (UnityEngine.GameObject obj) {
		UnityEngine.Collider[] colliders = obj.GetComponentsInChildren<UnityEngine.Collider>();
		// Zero-size bounds at the object's position add no size when encapsulated.
		if (colliders.Length == 0) {
			GeneratedPlugin.DebugLogError(obj.name + " needs a collider");
			return new UnityEngine.Bounds(obj.transform.position, UnityEngine.Vector3.zero);
		}
		return MUIMultiBounds.GetBoundsFromColliderList(colliders);
	}
	
	public void AddBoundsObject (UnityEngine.GameObject newObject) {
		AddBoundsObject(newObject, true);
	}
	
	public void AddBoundsObject (UnityEngine.GameObject newObject, bool isVertical) {
		Init();
		boundsObjects.Add(newObject);
		// Placeholder keeps both lists the same length; it is filled once the object is measured.
		boundsObjectExtents.Add(UnityEngine.Vector3.zero);
		newObject.transform.parent = this.transform;
		
		UnityEngine.Bounds adding = GetBoundsFromObject(newObject);
		boundsObjectExtents[boundsObjectExtents.Count-1] = adding.extents;
		UnityEngine.Vector3 c = adding.center, e = adding.extents;
        UnityEngine.Vector3 exist_e = bounds.extents, exist_c = bounds.center;
		if(isVertical){
			// Puts the new top at the existing bottom: existing center 0, extent 1, new center 0,
			// extent 0.5 gives delta -1.5, new top at -1.
			float delta = exist_c.y - c.y - e.y - exist_e.y;
			
			// Converts the world delta to local units, then zeroes the other axes so the object
			// sits on the container's local axis.
			newObject.transform.localPosition += new UnityEngine.Vector3(0, delta / transform.lossyScale.y, 0);
			newObject.transform.localPosition = new UnityEngine.Vector3(0, newObject.transform.localPosition.y, 0);
		}else{
			// Puts the new left edge at the existing right edge: same numbers give delta 1.5, new
			// left edge at 1.
			float delta = exist_c.x - c.x + e.x + exist_e.x;
			newObject.transform.localPosition += new UnityEngine.Vector3(delta / transform.lossyScale.x, 0, 0);
			newObject.transform.localPosition = new UnityEngine.Vector3(newObject.transform.localPosition.x, 0, 0);
		}
		
		// Measured again because the object has moved.
		adding = GetBoundsFromObject(newObject);
		bounds.Encapsulate( adding );
        // Brings lastPosition and lastScale up to date with the transform.
        Update();
	}
	
	void UpdateScaledBounds() {
		UnityEngine.Vector3 currentScale = transform.lossyScale;
		// Skipping a zero scale avoids dividing by zero later and leaves lastScale at the last
		// usable value.
		if (currentScale.x == 0 || currentScale.y == 0 || currentScale.z == 0) {
			return;
		}
		// Ratio of new to old scale: from 1 to 2 the extents and the center offset double.
		UnityEngine.Vector3 scaleDelta = new UnityEngine.Vector3( currentScale.x / lastScale.x, currentScale.y / lastScale.y, currentScale.z / lastScale.z );
		lastScale = currentScale;
		
		bounds.extents = UnityEngine.Vector3.Scale( bounds.extents, scaleDelta);
		
		//since bounds are in world space, relative center is the difference from the world position
		UnityEngine.Vector3 rc = bounds.center - transform.position;
		rc = UnityEngine.Vector3.Scale( rc, scaleDelta );
		bounds.center = transform.position + rc;
	}
	
	public void Update() {
		//keep the center relative to the object
		if (lastPosition != transform.position) {
			// Applied before scaling, so scaling works around the new position.
			bounds.center = bounds.center + (transform.position - lastPosition);
			lastPosition = transform.position;
		}

		//keep the bounds scaled to the object
		if(lastScale != transform.lossyScale){
			UpdateScaledBounds();
		}
    }
	
	void OnDrawGizmos() {
		UnityEngine.Vector3 c = bounds.center, e = bounds.extents;
        // Draws the bounds as a rectangle in the XY plane at the center's depth.
        UnityEngine.Gizmos.DrawLine(c + new UnityEngine.Vector3(e.x, e.y, 0), c + new UnityEngine.Vector3(-e.x, e.y, 0));
        UnityEngine.Gizmos.DrawLine(c + new UnityEngine.Vector3(e.x, -e.y, 0), c + new UnityEngine.Vector3(-e.x, -e.y, 0));
        UnityEngine.Gizmos.DrawLine(c + new UnityEngine.Vector3(e.x, -e.y, 0), c + new UnityEngine.Vector3(e.x, e.y, 0));
        UnityEngine.Gizmos.DrawLine(c + new UnityEngine.Vector3(-e.x, -e.y, 0), c + new UnityEngine.Vector3(-e.x, e.y, 0));
	}
}
