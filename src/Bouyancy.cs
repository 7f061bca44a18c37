/*
 * Pushes each float point that lies below the fixed sea level upward, and raises an event every
 * physics step with whether any float is under and the body's squared speed.
 */
using UnityEngine;

public class Bouyancy : MonoBehaviour
{
	private const float WATER_DENSITY = 4.5f;
	private const float SEA_LEVEL = -71;

	public delegate void SubmergedChanged(bool isSubmerged, float velocitySqrMagnitude);
	public event SubmergedChanged OnSubmergedChanged;
	
	public Transform[] floats;
	public float volume;
	public float pctSubmerged;

	private float force;
	private Rigidbody rBody;
	private Water water;
	
	void Start()
	{
		rBody = rigidbody;
		// The total lift is split evenly, e.g. volume 2 with 4 floats and gravity -9.81 gives 4.5
		// * 9.81 * 2 / 4 ≈ 22.07 per float.
		force = (WATER_DENSITY * (Mathf.Abs(Physics.gravity.y)) * volume) / floats.Length;
		water = Water.Instance;
		
		if (water == null)
			this.enabled = false;
	}

	void FixedUpdate()
	{
		int submergedCount = 0;
		
		for (int i = 0; i < floats.Length; i++)
		{
			if (floats[i].position.y < SEA_LEVEL)
			{
				rBody.AddForceAtPosition(Vector3.up * force, floats[i].position);
				submergedCount++;
			}
		}
		
		pctSubmerged = (float)submergedCount / floats.Length;
		
		if(OnSubmergedChanged != null)
			OnSubmergedChanged(pctSubmerged > 0, rBody.velocity.sqrMagnitude);
	}
}
