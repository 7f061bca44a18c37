using UnityEngine;

public class WheelColliderOrientator : MonoBehaviour {


	void Awake () { // This fixes WheelColliders on Transform children
		// A negative dot means the wheel is upside down, so it is flipped half a turn.
		if (Vector3.Dot (transform.up, Vector3.up) < 0) {
			transform.Rotate (Vector3.forward, 180);
		}		
	}

}
