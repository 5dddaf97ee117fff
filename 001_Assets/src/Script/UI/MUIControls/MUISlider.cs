/*
 * Horizontal slider: a BoxCollider track of width by height and an optional Indicator moved along
 * it, with the position held as scrollValue from 0 to 1. Mouse down or drag begin sets dragging;
 * Update then maps the mouse x into the track, stores the ratio, moves the indicator and calls the
 * sliding callback every frame while dragging. SetScrollValue works the other way, clamping a
 * ratio and placing the indicator, and ScrollScrollValue steps it by frame time. The callback runs
 * on each such change.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(BoxCollider))]
public class MUISlider : MUIElement {
    public float width = 5;
    public float height = 1.5f;
    /// <summary>
    /// 0 is the left end of the track, 1 the right end.
    /// </summary>
    private float scrollValue = 0.5f; //[0.0, 1.0]

    public GameObject Indicator;
    public BoxCollider boxCollider;

    MUICallback slidingCallback = null;

    public float sliderOffset = 0;

	public override void Start() {
        base.Start();
		
		if(boxCollider == null) {
	        boxCollider = (BoxCollider)GetComponent(typeof(BoxCollider));
	        if (boxCollider == null) {
	            gameObject.AddComponent(typeof(BoxCollider));
	            boxCollider = (BoxCollider)GetComponent(typeof(BoxCollider));
	        }
		}
        boxCollider.hideFlags = HideFlags.HideInInspector;
        UpdateColliderSize();

        // Clickable and draggable so DoEvent receives the press and drag events.
        inputFlags =
            MUIInputFlags.Clickable |
            MUIInputFlags.Draggable;

        UpdateIndicatorPosition();
    }
        
    bool dragging = false;
    public override bool DoEvent(MUIEvent ev) {
        switch (ev) {
            case MUIEvent.MouseDown: {
                dragging = true;
            } break;
            case MUIEvent.DragBegin: {
                dragging = true;
            } break;

            case MUIEvent.MouseUp:
            case MUIEvent.DragEnd: {
                dragging = false;
            } break;
        }
        // Only records drag state; handling and the return value come from the base.
        return base.DoEvent(ev);
    }

	private void Update() {
		if (dragging) {
            // Track range from the collider's world bounds.
            float minx = this.collider.bounds.center.x - this.collider.bounds.extents.x;
            float maxx = this.collider.bounds.center.x + this.collider.bounds.extents.x;
            float y = this.collider.bounds.center.y + sliderOffset;

            if (Indicator != null) {
                // Narrows the range by the indicator's half-width and its pivot-to-center offset:
                // track -2..2 with a centered indicator of extent 0.5 gives -1.5..1.5.
                minx += Indicator.transform.position.x - Indicator.collider.bounds.center.x + Indicator.collider.bounds.extents.x;
                maxx += Indicator.transform.position.x - Indicator.collider.bounds.center.x - Indicator.collider.bounds.extents.x;
            }

            Vector3 newpos = MUISystem.instance.camera.ScreenToWorldPoint(InputEx.mousePosition);
            float newPosX = Mathf.Clamp(newpos.x, minx, maxx);

            // Mouse at 0 on that track gives (0 + 1.5) / 3 = 0.5.
            scrollValue = (newPosX - minx) / (maxx - minx);

            if (Indicator != null) {
                // Indicator sits 0.01 lower in z than the slider.
                Indicator.transform.position = new Vector3(newPosX, y, this.transform.position.z - 0.01f);
            }

            if (slidingCallback != null) {
                slidingCallback(this);
            }
        }
    }

    public void UpdateIndicatorPosition() {
        SetScrollValue(scrollValue);
    }

    public  void ScrollScrollValue(bool right) {
        // A near-zero frame time becomes 0.033 so the step is never zero.
        float t = Time.deltaTime; if (t < 0.001f) t = 0.033f;
        
        float value = GetScrollValue();
        // Full range per second; at 0.033 s a step moves about 3.3 percent.
        float deltaV = t * 1;
        if (right) {
            value += deltaV;
        } else {
            value -= deltaV;
        }
        SetScrollValue(value);
    }

    public void SetScrollValue(float ratio) {
        scrollValue = Mathf.Clamp(ratio, 0.0f, 1.0f);

        if (Indicator != null) {
            float minx = this.collider.bounds.center.x - this.collider.bounds.extents.x;
            float maxx = this.collider.bounds.center.x + this.collider.bounds.extents.x;
            
			// A zero-width indicator collider leaves the indicator where it is.
			if(Indicator.collider.bounds.extents.x != 0){
	            minx += Indicator.transform.position.x - Indicator.collider.bounds.center.x + Indicator.collider.bounds.extents.x;
	            maxx += Indicator.transform.position.x - Indicator.collider.bounds.center.x - Indicator.collider.bounds.extents.x;

	            float y = this.collider.bounds.center.y + sliderOffset;

	            // Inverse of the ratio in Update: 0.5 on -1.5..1.5 gives x 0.
	            float newPosX = scrollValue * (maxx - minx) + minx;

	            Indicator.transform.position = new Vector3(newPosX, y, this.transform.position.z - 0.01f);
            }
        }

        if (slidingCallback != null) {
            slidingCallback(this);
        }
    }

    public  float GetScrollValue() {
        return scrollValue;
    }

    public  void UpdateColliderSize() {
        if (boxCollider != null) {
            boxCollider.size = new Vector3(width, height, 0);
        }
    }

    /// <summary>
    /// Holds one callback; a new one replaces the old.
    /// </summary>
    public void SetSlidingCallback(MUICallback callback) {
        slidingCallback = callback;
    }
}
