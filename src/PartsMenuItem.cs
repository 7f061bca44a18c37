using UnityEngine;

/// <summary>
/// One button of the parts menu; pressing it asks for its part to be placed.
/// </summary>
public class PartsMenuItem : MonoBehaviour {

	public delegate void PartSelected(PartInfo partInfo);
	public static event PartSelected OnPartSelected;

	public PartInfo partInfo;

	public void ButtonPressed() {
		if (OnPartSelected != null) {
			OnPartSelected(partInfo);
		}
	}
}
