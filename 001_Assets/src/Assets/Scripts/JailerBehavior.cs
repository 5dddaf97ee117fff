using UnityEngine;

public class JailerBehavior : MonoBehaviour {
	public Vector3 offset;
	public Vector3 offset2;
	private Vector3 startingpos;
	private float time;
	private float newScale;

	private float firstLerp = .5f;
	private float secondLerp = .3f;
	private float waitTime = 5.0f;

	// Use this for initialization
	void Start () {
		// The start position is stored relative to the camera, so every later placement adds it
		// back to the camera's current position and the jailer stays fixed on screen while the
		// camera moves.
		startingpos = transform.position - Camera.main.transform.position;
		
		time = 0.0f;
	}

	void FixedUpdate() {
		time += Time.fixedDeltaTime;

		float lerpTime = time;
		// For the first half second it slides from its start offset to offset and shrinks from 1
		// to 0.01. For example, at time 0.25 lerp is 0.5, giving a scale of 0.505.
		if (lerpTime < firstLerp) {
			float lerp = lerpTime / firstLerp;
			transform.position = Camera.main.transform.position + Vector3.Lerp (startingpos, offset, lerp);

			newScale = Mathf.Lerp(1.0f, .01f, lerp);
			transform.localScale = new Vector3(newScale, newScale, newScale);
			return;
		}

		lerpTime -= firstLerp;
		// From time 0.5 to 5.5 it holds at offset, still tracking the camera.
		if (lerpTime < waitTime) {
			transform.position = Camera.main.transform.position + offset;
			return;
		}
		
		lerpTime -= waitTime;
		// It then slides to offset2 over 0.3 seconds. After time 5.8 no branch matches, so the
		// position stops being updated.
		if (lerpTime < secondLerp) {
			float lerp = lerpTime / (secondLerp);
			transform.position = Camera.main.transform.position + Vector3.Lerp (offset, offset2, lerp);
		}
		
		lerpTime -= waitTime;
	}
}
