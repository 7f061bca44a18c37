/*
 * Drives the build-scene orbit camera: the object turns under right-mouse drag, the child camera
 * zooms along its local z, and arrow keys pan in world space. Speeds start from the saved
 * sensitivity settings and follow them through the change event.
 */
using UnityEngine;

public class BuildCameraController : MonoBehaviour
{
	public float rotationSpeed;
	public float zoomSpeed;
	public float translationSpeed;

	public Vector3 startPosition;
	private Transform cameraTransform;
	
	void Awake()
	{
		cameraTransform = GetComponentInChildren<Camera>().transform;
		
		startPosition = transform.position;
		
		rotationSpeed = MouseSensitivity.MouseValue;
		zoomSpeed = MouseSensitivity.ZoomValue;
	}
	
	void OnEnable()
	{
		MouseSensitivity.OnSensitivityChanged += OnSensitivityChanged;
	}
	
	void OnDisable()
	{
		MouseSensitivity.OnSensitivityChanged -= OnSensitivityChanged;
	}
	
	void Update ()
	{
		if (Input.GetMouseButton(1))
		{
			transform.Rotate(Vector3.up, rotationSpeed * Input.GetAxis("Mouse X") * Time.deltaTime, Space.World);
			// Yaw turns about world up and pitch about the object's own right, so the view does
			// not roll.
			transform.Rotate(Vector3.right, rotationSpeed * Input.GetAxis("Mouse Y") * Time.deltaTime, Space.Self);
		}
		
		Vector3 p = cameraTransform.localPosition;
		// Zoom is clamped so the camera stays between 5 and 150 units back from the pivot along
		// local z.
		p.z = Mathf.Clamp(p.z + (Input.GetAxis("Mouse ScrollWheel") * zoomSpeed * Time.deltaTime), -150, -5);
		cameraTransform.localPosition = p;
		
		// Space returns the pivot to where it was at Awake and skips panning for that frame.
		if (Input.GetKeyDown(KeyCode.Space))
		{
			transform.position = startPosition;
		}
		else
		{
			Vector3 translation = Vector3.zero;
	
			if (Input.GetKey(KeyCode.UpArrow))
				translation.z++;
			if (Input.GetKey(KeyCode.DownArrow))
				translation.z--;
			if (Input.GetKey(KeyCode.LeftArrow))
				translation.x--;
			if (Input.GetKey(KeyCode.RightArrow))
				translation.x++;
			
		
			// The key vector is not normalized, so a diagonal pans about 1.41 times faster.
			transform.Translate(translation * translationSpeed * Time.deltaTime, Space.World);
		}
	}

	void OnSensitivityChanged(float mouse, float zoom)
	{
		rotationSpeed= mouse;
		zoomSpeed = zoom;
	}
}
