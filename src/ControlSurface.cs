/*
 * Swings a control surface about its local x axis each frame from a named input axis, capped by a
 * full or fine limit toggled with Z; Awake picks a ±1 direction from the part's placement.
 */
using UnityEngine;

public class ControlSurface : MonoBehaviour {
	
	public string axis;
	public bool aileron, elevator;
	public float maxControlDeflection = 30f;
	/// <summary>
	/// At input 0.5 and direction 1, these defaults give 15 degrees normally and 2.5 in fine mode.
	/// </summary>
	public float fineControlDeflection = 5f;

	private Transform trans; 
	private Rigidbody parentBody;
	private bool fineControls = false;
	
	private float direction = 1f;

	private void Awake () {
		
		trans = transform;
		parentBody = trans.parent.rigidbody;
		
		if (aileron) {
			// With w = 0 the matrix rotates and scales localPosition as a direction, adding no
			// translation; its x is compared against the root's world x.
			bool sign = transform.root.position.x > (transform.localToWorldMatrix * new Vector4(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z, 0f)).x;
			
			// A surface facing down gets the opposite sign to an upright one.
			if (Vector3.Dot( transform.up, Vector3.up ) >= 0f) {
				direction = sign ? -1f : 1f;
				
			} else {
				direction = sign ? 1f : -1f;
			}
			
		} else if (elevator) {
			
			bool sign = transform.root.position.z > (transform.localToWorldMatrix * new Vector4(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z, 0f)).z;
			
			if (Vector3.Dot( transform.up, Vector3.up ) >= 0f) {
				direction = sign ? -1f : 1f;
				
			} else {
				direction = sign ? 1f : -1f;
			}
			
		} else if ( Vector3.Dot( transform.up, Vector3.right ) >= 0f ) {
			direction = 1f;
		} else {
			direction = -1f;
		}
	}
	
	private void Update () {
		
		// Don't do anything if this part is going to fall off
		if ( parentBody.isKinematic ) {
			return;
		}
		
		// Fine Control
		if ( Input.GetKeyDown( KeyCode.Z ) ) {
			
			fineControls = !fineControls;
		}
		
		// Get maximum control deflection
		float maxDeflection = fineControls ? fineControlDeflection : maxControlDeflection;
					
		// Finally do control movement
		trans.localEulerAngles = new Vector3( Input.GetAxis( axis ) * direction * maxDeflection, 0f, 0f );
	}
}
