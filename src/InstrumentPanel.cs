using UnityEngine;
using UnityEngine.UI;

public class InstrumentPanel : MonoBehaviour {

	//Fields
	private Text text;
	private float seaLevel;
	public Rigidbody target;
	public LPPTerrain terrain;

	//Private Methods
	void Awake () {
		text = GetComponent<Text>();
		// Sea level is read once, so a later change on the terrain is not picked up.
		seaLevel = terrain.SeaLevel;
	}
	
	void Update () {
		var airspeed = target.velocity.magnitude;
		airspeed *= 2.2356f;		//convert to mph
		// The divisor is a gameplay scale; 30 m/s shows as about 22 mph.
		airspeed /= 3;				//make airspeed more reasonable and playable
	
		var altitude = target.position.y - seaLevel;
		altitude *= 3.28f;			//convert to ft
		// E.g. 100 units above sea level shows as about 66 ft.
		altitude /= 5;				//make altitude more reasonable and playable
	
		text.text = "Airspeed: " + airspeed.ToString("0") + " mph\nAltitude: " + altitude.ToString("0") + " ft";
	}
}
