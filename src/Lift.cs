using UnityEngine;

/// <summary>
/// Sums lift and drag from every AerodynamicSurface under this body and applies them as one force
/// each physics step.
/// </summary>
public class Lift : MonoBehaviour
{
	private const float WATER_DENSITY = 50.0f;

	private AerodynamicSurface[] surfaces;
	private Rigidbody rBody;
	private Vector3 lastForce;
	
	public bool computeDrag = true;
	
	private void Start ()
	{
		rBody = GetComponent<Rigidbody>();
		surfaces = GetComponentsInChildren<AerodynamicSurface>();
	}
	
	private void FixedUpdate ()
	{
		if (rBody.isKinematic) return;

		float airPressure = AirPressure.AirPressureAtAltitude(rBody.position.y);

		Vector3 forces = Vector3.zero;
		Vector3 force = Vector3.zero;

		// Force scales with speed squared; the extra deltaTime factor ties the force to the step
		// length.
		float forceScale = rBody.velocity.sqrMagnitude * Time.deltaTime;

		for (int i = 0; i < surfaces.Length; i++)
		{
			// flow direction = approach velocity
			Vector3 flowDirection = rBody.velocity.normalized;
			// A body at rest has no flow direction, so no surface gets lift or drag this step and
			// no force is applied.
			if (flowDirection == Vector3.zero) {
				return;
			}

			Vector3 localNormal = surfaces[i].normal;



			// dot product gives magnitude of lift relative to air speed of this surface
			float liftFactor = Vector3.Dot(flowDirection, localNormal);

			// if facing in the same direction as the direction of travel apply lift
			if (liftFactor >= 0)
			{

				// find the angle relative to the forward direction of travel
				float orientationAngle = 90 - Vector3.Angle(flowDirection, localNormal);
				
				float lift;
				// when facing into the oncoming air to receive max lift at ~ a 45 degree
				if (orientationAngle <= 45)
				{
					// Lift peaks at 45 degrees: 0 at 0 degrees, 0.5 at 22.5, 1 at 45, back to 0 at
					// 90.
					lift = Mathf.Lerp(0.0f, 1.0f, orientationAngle / 45.0f);
				}
				else
				{
					lift = Mathf.Lerp(1.0f, 0.0f, (orientationAngle - 45) / 45.0f);
				}
				
				// lift is minimum when plane is facing perpendicular to direction of travel
				float drag = Mathf.Lerp(0.0f, 2.0f, orientationAngle / 90.0f);
				

				// force due to plane lift
				force = -QuaternionUp(Quaternion.LookRotation(flowDirection, localNormal));

				// Submersion raises lift up to 12.5 times; PercentSubmerged of 0.5 gives about
				// 6.75 times.
				forces += force * lift * surfaces[i].area * (0.5f * airPressure * forceScale) * Mathf.Lerp(1, 12.5f, surfaces[i].PercentSubmerged());

				if (computeDrag)
				{
					// Drag rises up to WATER_DENSITY times when fully submerged, so water brakes
					// far harder than air.
					forces += -flowDirection * drag * surfaces[i].area * (0.5f * airPressure * forceScale) * Mathf.Lerp(1, WATER_DENSITY, surfaces[i].PercentSubmerged());
				}
			}
		}

		// Kept only so the gizmo can draw the last applied force.
		lastForce = forces;
		rBody.AddForce(forces);
	}


	private Vector3 QuaternionUp(Quaternion q)
	{
		// http://cs.stackexchange.com/questions/7498/how-to-quickly-extract-the-up-vector-from-a-quaternion
		return new Vector3 (2 * (q.x*q.y-q.w*q.z), 1-2*(q.x*q.x+q.z*q.z), 2*(q.y*q.z+q.w*q.x));
	}

	private void OnDrawGizmos() {
		if (rBody == null) return;

		Gizmos.DrawLine(rBody.position, rBody.position + lastForce);
	}
}
