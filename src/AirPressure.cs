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
	/// Input is an altitude; it is normalized by topOfAtmosphere before sampling the curve, so
	/// 10000 samples at 0.5.
	/// </summary>
	public static float AirPressureAtAltitude(float pressure)
	{
		return instance.pressureCurve.Evaluate(pressure / instance.topOfAtmosphere);
	}
}
