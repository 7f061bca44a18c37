using UnityEngine;

public class AirPressure : MonoBehaviour
{
	public AnimationCurve pressureCurve;
	public float topOfAtmosphere = 20000;
	
	private static AirPressure instance;
	
	void Awake()
	{
		instance = this;
	}
	
	/// <summary>
	/// The altitude is normalized by topOfAtmosphere before sampling the curve, so 10000 samples
	/// at 0.5.
	/// </summary>
	public static float AirPressureAtAltitude(float altitude)
	{
		return instance.pressureCurve.Evaluate(altitude / instance.topOfAtmosphere);
	}
}
