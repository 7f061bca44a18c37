/*
 * Deploys a parachute when DetachOnKeyPress raises OnDetached, but only in the "Fly" scene. After
 * deploymentDelay it grows the model and raises rigidbody drag to their full values over
 * deploymentTime. It then keeps the chute facing away from the motion until speed falls to 0.5 or
 * less, hides the chute and disables the component.
 */
using UnityEngine;
using System.Collections;

public class Parachute : MonoBehaviour {

	public Transform parachuteModel;
	public Vector3 maxParachuteScale;
	public float deploymentDelay;
	public float deploymentTime;
	public float parachuteDrag;
	private DetachOnKeyPress detach;

	private void Awake() {
		// In any other scene the component turns itself off, and so never deploys.
		if (Application.loadedLevelName != "Fly") {
			enabled = false;
			return;
		}
	}

	private void OnEnable()
	{
		detach = GetComponent<DetachOnKeyPress>();
		if (detach != null) {
			detach.OnDetached += DeployParachute;
		}
	}
	
	private void OnDisable()
	{
		// Unsubscribing here also runs when UpdateChute disables the component at its end.
		if (detach != null) {
			detach.OnDetached -= DeployParachute;
		}
	}

	public void DeployParachute() {
		StartCoroutine(UpdateChute());
	}

	private IEnumerator UpdateChute() {

		float t = 0;
		while (t < deploymentDelay) {
			t += Time.deltaTime;
			yield return null;
		}

		parachuteModel.gameObject.SetActive(true);

		t = 0;
		while (t < deploymentTime) {

			// With deploymentTime 2, at t = 1 the chute is at half scale and drag is half of
			// parachuteDrag.
			parachuteModel.localScale = Vector3.Lerp(Vector3.zero, maxParachuteScale, t / deploymentTime);
			rigidbody.drag = Mathf.Lerp(0, parachuteDrag, t / deploymentTime);
			
			// Aiming at the position minus the velocity points the canopy back along the path of
			// travel.
			parachuteModel.LookAt(transform.position - rigidbody.velocity);

			t += Time.deltaTime;
			yield return null;
		}

		parachuteModel.localScale = maxParachuteScale;
		rigidbody.drag = parachuteDrag;
		Vector3 lookDirection = (transform.position - rigidbody.velocity);
		Vector3 prevDirection = lookDirection;

		// The chute stays open until speed drops to 0.5 or less.
		while (rigidbody.velocity.magnitude > 0.5f) {
			lookDirection = (transform.position - rigidbody.velocity);
			// Blends the last blended look target toward the new one by deltaTime to damp jitter in
			// the chute's facing.
			prevDirection = Vector3.Lerp(prevDirection, lookDirection, Time.deltaTime);
			// Vector3.right serves as the up hint for LookAt.
			parachuteModel.LookAt(prevDirection, Vector3.right);
			yield return null;
		}
		parachuteModel.gameObject.SetActive(false);

		// Disabling the component runs OnDisable, which unsubscribes from the detach event.
		enabled = false;
	}

}
