/*
 * On a collision faster than relativeVelocityLimit, plays an explosion at this object's position,
 * pushes nearby rigidbodies away and destroys this object.
 */
using UnityEngine;

public class CombustiblePart : MonoBehaviour {
	
	public float relativeVelocityLimit;
	public float explosionForce;
	public float explosionRadius;
	
	private void OnCollisionEnter( Collision collision ) {
		
		if ( collision.relativeVelocity.magnitude > relativeVelocityLimit ) {
			
			
			ExplosionController.ExplodeAt( transform.position );
			
			Collider[] cols = Physics.OverlapSphere( transform.position, explosionRadius );
			Rigidbody rb;
			for ( int i = 0 ; i < cols.Length ; i++ ) {
				// Only colliders whose own GameObject carries a Rigidbody are pushed; others in
				// range are skipped.
				rb = cols[i].GetComponent<Rigidbody>();
				if ( rb != null ) {
					rb.AddExplosionForce( explosionForce, transform.position, explosionRadius );
				}
			}
			
			Destroy( gameObject );
		}
	}
}
