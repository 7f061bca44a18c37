using UnityEngine;

/// <summary>
/// Pushes its body along its forward axis by force times localThrottle, which the control axes
/// give through this part's AxisResponse.
/// </summary>
[RequireComponent(typeof(AxisResponse))]
public class Thrust : MonoBehaviour {

	public float force;
	public float localThrottle;

	private AxisResponse response;
	private Rigidbody rBody;

	private void Awake() {
		response = GetComponent<AxisResponse>();
		rBody = rigidbody;
	}

	private void FixedUpdate() {
		if (rBody.isKinematic) {
			return;
		}

		// Each axis is weighted by the part's response to it; the sum is held within -1..1.
		localThrottle = Mathf.Clamp(
			Input.GetAxis("Throttle") * response.throttleResponse +
			Input.GetAxis("Roll") * response.rollResponse +
			Input.GetAxis("Pitch") * response.pitchResponse +
			Input.GetAxis("Yaw") * response.yawResponse, -1f, 1f);

		rBody.AddForce(transform.forward * force * localThrottle);
	}
}
