using UnityEngine;

/// <summary>
/// The parts menu's strut button; pressing it starts placing a strut.
/// </summary>
public class StrutButton : MonoBehaviour {

	public delegate void StrutButtonPressed();
	public static event StrutButtonPressed OnStrutButtonPressed;

	public void ButtonPressed() {
		if (OnStrutButtonPressed != null) {
			OnStrutButtonPressed();
		}
	}
}
