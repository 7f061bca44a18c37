/*
 * Orbit camera rig. Right-drag turns it about world up and its own right axis. Left-click follows
 * the rigidbody hit on targetLayers, or falls back to the default target. The scroll wheel slides
 * the child camera along its local z.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlyCameraController : MonoBehaviour {

	public float rotationSpeed;
	public float zoomSpeed;
	
	public Transform followTransform;
	public LayerMask targetLayers;

	private Transform cameraTransform;
	private Transform defaultFollowTransform;
	
	private void Awake () {
		cameraTransform = GetComponentInChildren<Camera>().transform;
		defaultFollowTransform = followTransform;
		// The speeds are read from MouseSensitivity, so values set on the component are replaced
		// at start.
		rotationSpeed = MouseSensitivity.MouseValue;
		zoomSpeed = MouseSensitivity.ZoomValue;
	}

	private void Update () {
		if(Input.GetMouseButton(1)) {
			transform.Rotate(Vector3.up, rotationSpeed * Input.GetAxis("Mouse X") * Time.deltaTime, Space.World);
			transform.Rotate(Vector3.right, rotationSpeed * Input.GetAxis("Mouse Y") * Time.deltaTime, Space.Self);
		}
		if(Input.GetMouseButtonDown(0)) {
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if(Physics.Raycast(ray, out hit, Mathf.Infinity, targetLayers.value)) {
				if(hit.collider.attachedRigidbody != null) {
					followTransform = hit.collider.attachedRigidbody.transform;
				}
				else {
					followTransform = defaultFollowTransform;
				}
			}
			else {
				followTransform = defaultFollowTransform;
			}
		}
		Vector3 pos = cameraTransform.localPosition;
		// Local z stays between -150 and -5, keeping the camera 5 to 150 units behind the pivot.
		pos.z = Mathf.Clamp(pos.z + Input.GetAxis("Mouse ScrollWheel") * zoomSpeed * Time.deltaTime, -150, -5);
		cameraTransform.localPosition = pos;
		
		if(followTransform != null) {
			transform.position = followTransform.position;
		}
	}
}
