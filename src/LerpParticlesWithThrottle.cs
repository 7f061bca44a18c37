/*
 * Each frame, sets particle start lifetime from the parent Thrust's localThrottle, between
 * minLifetime and maxLifetime; outside the "Fly" level it stops, clears and disables itself.
 */
using UnityEngine;

public class LerpParticlesWithThrottle : MonoBehaviour {
	public float minLifetime,maxLifetime;
	
	private Thrust thrust;
	private ParticleSystem pSys;
	void Start () {
		pSys = particleSystem;
		if(Application.loadedLevelName != "Fly"){
			pSys.Stop();
			pSys.Clear();
			this.enabled = false;
		}
		
		thrust = GetComponentInParent<Thrust>();
	}
	
	void Update () {
		pSys.startLifetime = Mathf.Lerp(minLifetime, maxLifetime, thrust.localThrottle);
	}
}
