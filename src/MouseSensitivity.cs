/*
 * Keeps mouse and zoom sensitivity in PlayerPrefs, loads both lazily on the first read of either,
 * clamps new values to their ranges and announces each change with both values.
 */
using UnityEngine;

public static class MouseSensitivity {

	private const float defaultMouse = 200;
	public const float minMouse = 50;
	public const float maxMouse = 1000;

	private const float defaultZoom = 100;
	public const float minZoom = 25;
	public const float maxZoom = 500;

	private static bool initialized;
	private static float mouseSensitivity;
	private static float zoomSensitivity;

	public static float MouseValue {
		get {
			// The first read of either property loads both values, using the defaults of 200 and
			// 100 when nothing is stored.
			if (!initialized) {
				mouseSensitivity = PlayerPrefs.GetFloat("mouseSensitivity", defaultMouse);
				zoomSensitivity = PlayerPrefs.GetFloat("zoomSensitivity", defaultZoom);
				initialized = true;
			}

			return mouseSensitivity;
		} 
		set {
			// Reading the other value first loads both, so the event never passes an unloaded 0.
			zoomSensitivity = ZoomValue;
			// Setting 2000 stores 1000 and setting 10 stores 50; values read from PlayerPrefs are
			// not clamped.
			mouseSensitivity = Mathf.Clamp(value, minMouse, maxMouse);
			PlayerPrefs.SetFloat("mouseSensitivity", mouseSensitivity);

			// The event passes both values.
			if (OnSensitivityChanged != null) {
				OnSensitivityChanged(mouseSensitivity, zoomSensitivity);
			}
		}

	}

	public static float ZoomValue {
		get {
			if (!initialized) {
				mouseSensitivity = PlayerPrefs.GetFloat("mouseSensitivity", defaultMouse);
				zoomSensitivity = PlayerPrefs.GetFloat("zoomSensitivity", defaultZoom);
				initialized = true;
			}
			return zoomSensitivity;
		}
		set {
			// Like the mouse setter, this reads the other value first so both are loaded before
			// the event fires.
			mouseSensitivity = MouseValue;
			zoomSensitivity = Mathf.Clamp(value, minZoom, maxZoom);
			PlayerPrefs.SetFloat("zoomSensitivity", zoomSensitivity);

			if (OnSensitivityChanged != null) {
				OnSensitivityChanged(mouseSensitivity, zoomSensitivity);
			}
		}
	}

	public delegate void SensitivityChangedHandler(float mouse, float zoom);
	public static event SensitivityChangedHandler OnSensitivityChanged;
}
