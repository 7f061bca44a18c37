/*
 * Spins the wheel mesh to match its WheelCollider and ramps up brake torque while B is held.
 */
using UnityEngine;

public class WheelAnimator : MonoBehaviour {

	Transform trans;
	private float currentBrakeTorque;

	public float maxBrakeTorque = 1000f;
  
	public WheelCollider col;
	
	void Awake () {
		trans = transform;
	}
	
	void Update () {
		// rpm / 60 gives revolutions per second, and times 360 gives degrees, so 120 rpm turns 720
		// degrees per second.
		trans.Rotate(col.rpm / 60f * 360f * Time.deltaTime, 0, 0);

		if (Input.GetKey(KeyCode.B)) {
			currentBrakeTorque += Time.deltaTime;
			// The factor rises by one per second and is capped at 1, reaching full maxBrakeTorque
			// after one second.
			currentBrakeTorque = currentBrakeTorque > 1 ? 1 : currentBrakeTorque;
		} else {
			currentBrakeTorque = 0;
		}

		col.brakeTorque = currentBrakeTorque * maxBrakeTorque;
	}
}
