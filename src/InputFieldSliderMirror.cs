/*
 * Mirrors a slider and the InputField on this object. Slider changes show the value with up to two
 * decimals, and typed numbers are clamped to the slider's range before moving it.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputFieldSliderMirror : MonoBehaviour {
	// Inspector Fields
	public Slider slider;
	
	// Private Fields
	private InputField iField;
	
	// Private Methods
	void Awake () {
		iField = GetComponent<InputField>();
	}
	
	// Public Methods
	public void SliderValueChanged (float value) {
		iField.text = value.ToString("0.##");
	}
	
	public void FieldValueChanged (string value) {
		float v = 0;
		// Non-numeric text stays as typed, and the slider is left unchanged.
		if (!float.TryParse(value, out v)) {
			iField.text = value;
			return;
		}
		if (v > slider.maxValue) {
			v = slider.maxValue;
			iField.text = v.ToString ();
		} else if (v < slider.minValue) {
			v = slider.minValue;
			iField.text = v.ToString();
		}
		slider.value = v;
	}
}
