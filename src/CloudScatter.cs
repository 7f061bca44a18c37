using UnityEngine;

public class CloudScatter : MonoBehaviour {

	/// <summary>
	/// Prefabs of cloud groupings to scatter
	/// </summary>
	public Transform[] cloudPrefabs;
	/// <summary>
	/// Horizontal extent to scatter cloud prefabs
	/// </summary>
	public float areaWidth;
	/// <summary>
	/// Minimum height to scatter cloud prefabs from
	/// </summary>
	public float minHeight;
	/// <summary>
	/// Maximum height to scatter cloud prefabs up to
	/// </summary>
	public float maxHeight;
	/// <summary>
	/// Number of cloud prefabs to scatter on area
	/// </summary>
	public float numToSpawn;
	
	private void Awake () {
		
		float halfWidth = 0.5f * areaWidth;
		float min = -halfWidth;
		float max = halfWidth;
		Vector3 offset;
		Transform trans = transform;
		Transform cloud;
		int numPrefabs = cloudPrefabs.Length;
		// Spawns numToSpawn prefabs at random; each lies within a square of side areaWidth centred
		// on this object and between minHeight and maxHeight. A fractional count rounds up, so 2.5
		// gives 3.
		for ( int i = 0 ; i < numToSpawn ; i++ ) {
			offset.x = Random.Range( min, max );
			offset.z = Random.Range( min, max );
			offset.y = Mathf.Lerp( minHeight, maxHeight, Random.value );
			// Random.Range with int bounds excludes the max, so the index stays in range; an empty
			// cloudPrefabs array makes this throw.
			cloud = Instantiate( cloudPrefabs[Random.Range(0, numPrefabs)] ) as Transform;
			// Parenting before setting localPosition makes the offset relative to this object
			// rather than to world origin.
			cloud.parent = trans;
			cloud.localPosition = offset;
			cloud.Rotate( Vector3.up, Random.Range(0f, 360f) ) ;
			cloud.parent = transform;
		}
	}
}
