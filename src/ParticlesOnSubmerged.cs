/*
 * Emits a burst of particles each time the parent Bouyancy reports that it has become submerged,
 * with size and count growing with the speed squared.
 */
using UnityEngine;

public class ParticlesOnSubmerged : MonoBehaviour {
	
	private Bouyancy bouyancy;
	private ParticleSystem pSys;
	
	private void Awake() {
		pSys = particleSystem;
		// The lookup searches this object and its parents; with no Bouyancy found, no handler is
		// attached.
		bouyancy = GetComponentInParent<Bouyancy>();
	}
	
	private void OnEnable() {
		if (bouyancy != null) {
			bouyancy.OnSubmergedChanged += OnSubmerged;
		}
	}
	
	private void OnDisable() {
		if (bouyancy != null) {
			bouyancy.OnSubmergedChanged -= OnSubmerged;
		}
	}
	
	private void OnSubmerged(bool submerged, float velocitySqrMagnitude) {
		// Surfacing (false) emits nothing.
		if (submerged) {
			// Dividing by 900 reaches full scale at speed 30. At speed 15 the squared speed is 225
			// and t is 0.25, giving a size of 1.75 and an emit count of (int)5.75 = 5. Lerp clamps
			// t, so faster entries cap at size 4 and 20 particles.
			pSys.startSize = Mathf.Lerp(1, 4, velocitySqrMagnitude / 900);
			pSys.Emit((int)Mathf.Lerp(1, 20, velocitySqrMagnitude / 900));
		}
	}
}
