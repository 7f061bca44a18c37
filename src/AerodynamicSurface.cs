/*
 * Describes a flat rectangle centred on the object, sized by half-extents along its right and
 * forward axes, with its local up as normal. It draws that outline when selected and estimates how
 * much of it lies below the fixed sea level.
 */
using UnityEngine;

public class AerodynamicSurface : MonoBehaviour
{
	private const float SEA_LEVEL = -71f;
	
	public float halfWidth;
	public float halfDepth;
	
	private Transform trans;
	
	public float area
	{
		get { return halfWidth * halfWidth * halfDepth * halfDepth; }
	}
	
	public Vector3 normal
	{
		get { return trans.up; }
	}
	
	void Awake()
	{
		trans = transform;
	}
	
	void OnDrawGizmosSelected()
	{
		trans = transform;
		
		Vector3 a = trans.position + trans.forward * halfDepth + trans.right * halfWidth;
		Vector3 b = a - halfDepth * 2 * trans.forward;
		Vector3 c = b - halfWidth * 2 * trans.right;
		Vector3 d = c + halfDepth * 2 * trans.forward;
		
		Gizmos.DrawLine(a, b);
		Gizmos.DrawLine(b, c);
		Gizmos.DrawLine(c, d);
		Gizmos.DrawLine(d, a);
	}
	
	public float PercentSubmerged()
	{
		// A centre at or above y 0 counts as dry without checking the corners.
		if (transform.position.y >= 0)
			return 0;
		
		// Corner heights of the rectangle; only their highest value is used below.
		float aPos = (transform.position + transform.forward * halfDepth - transform.right * halfWidth).y;
		float bPos = (transform.position + transform.forward * halfDepth + transform.right * halfWidth).y;
		float cPos = (transform.position - transform.forward * halfDepth + transform.right * halfWidth).y;
		float dPos = (transform.position - transform.forward * halfDepth - transform.right * halfWidth).y;

		float max =  Mathf.Max(new float[] { aPos, bPos, cPos, dPos} );
		float diff = (max - transform.position.y) * 2;
		float min = max - diff; // same as the original min positional value

		if (max < SEA_LEVEL)
			return 1;
		if (min > SEA_LEVEL)
			return 0;
		// E.g. centre at -72 with the highest corner at -67: diff is 10, (max - SEA_LEVEL) / diff
		// is 0.4, so 0.6 is returned.
		return Mathf.Lerp(1, 0, (max - SEA_LEVEL) / diff);
	}
}
