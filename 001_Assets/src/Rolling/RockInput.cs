/*
 * Reads touch or keyboard input each frame and forwards it to the Rock as impulse, turn and jump
 * calls; touch input replaces keyboard input whenever multitouch is enabled.
 */
using UnityEngine;

[RequireComponent( typeof( Rock ) )]
public class RockInput : MonoBehaviour {
	
	internal Rock rock;
	bool lastStairLeft = false;
	bool threeFingerModal = false;
	int lastTouchCount = 0;
	
	void Start( ) {
		rock = GetComponent<Rock>( );
		lastTouchCount = 0;
		threeFingerModal = false;
	}

	void Update( ) {
		UpdateStairsInput( );
		UpdatePadInput( );
	}

	void UpdateStairsInput( ) {
		// Three fingers toggle mode
		if (Input.multiTouchEnabled) {
			// Toggles only when the count rises past two, so holding three fingers does not flip
			// the mode every frame.
			if (Input.touchCount > 2 && lastTouchCount <= 2) {
				threeFingerModal = !threeFingerModal;
			}
			lastTouchCount = Input.touchCount;

			// Using modes to avoid ergonomic cramp
			if (threeFingerModal) {
				rock.ReceiveImpulse ();
			}
		// Stair input
		} else if (lastStairLeft && InputEx.GetKeyDown( KeyCode.RightArrow )) {
			rock.ReceiveImpulse( );
			lastStairLeft = false;
		} else if (!lastStairLeft && InputEx.GetKeyDown( KeyCode.LeftArrow )) {
			rock.ReceiveImpulse( );
			lastStairLeft = true;
		}
	}

	void UpdatePadInput( ) {
		if (Input.multiTouchEnabled) {
			bool left = false;
			bool right = false;
			for (int i = 0; i < Input.touches.Length; i++) {
				// A touch exactly at the middle column counts as neither side.
				if (Input.touches[i].position.x < Screen.width / 2) {
					left = true;
				} else if (Input.touches[i].position.x > Screen.width / 2) {
					right = true;
				}
			}
			// Touching both halves, like holding A and D, cancels turning and requests a jump.
			if (left && right) {
				rock.NoTurn( );
				rock.Jump();
			} else if (left) {
				rock.TurnLeft();
			} else if (right) {
				rock.TurnRight();
			} else {
				rock.NoTurn();
			}
		// Pad input
		} else if (InputEx.GetKey( KeyCode.A ) && InputEx.GetKey( KeyCode.D )) {
			rock.NoTurn( );
			rock.Jump( );
		} else if (InputEx.GetKey( KeyCode.A )) {
			rock.TurnLeft( );
		} else if (InputEx.GetKey( KeyCode.D )) {
			rock.TurnRight( );
		} else {
			rock.NoTurn( );
		}
	}

}
