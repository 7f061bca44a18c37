using UnityEngine;

public class AudioController : MonoBehaviour
{
	public AudioSource idle;
	public AudioSource fullThrottle;
	
	private Thrust thrust;
	
	void Start () 
	{
		// No engine sound in the Build scene, so the object removes itself before it can touch
		// Thrust; Destroy waits for the frame's end, so Update is stopped at once.
		if (Application.loadedLevelName == "Build")
		{
			Destroy(this.gameObject);
			enabled = false;
			return;
		}
			
		idle.PlayDelayed(0.5f);
		fullThrottle.volume = 0;
		fullThrottle.PlayDelayed(0.5f);
		
		thrust = GetComponentInParent<Thrust>();
	}
	
	void Update ()
	{
		// Crossfade: idle fades out as the full-throttle source fades in. Idle pitch reaches 1.5
		// at half throttle, since Lerp clamps beyond that.
		idle.volume = Mathf.Lerp(1, 0, Mathf.Abs(thrust.localThrottle) / 1f);
		idle.pitch = Mathf.Lerp(1.0f, 1.5f, Mathf.Abs(thrust.localThrottle) / 0.5f);
		
		fullThrottle.volume = Mathf.Lerp(0, 1, Mathf.Abs(thrust.localThrottle) / 1f);
		fullThrottle.pitch = Mathf.Lerp(0.8f, 1.0f, Mathf.Abs(thrust.localThrottle));
	}
}
