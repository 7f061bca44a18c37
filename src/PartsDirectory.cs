using UnityEngine;

/// <summary>
/// The catalogue of buildable parts, and the strut.
/// </summary>
public class PartsDirectory : MonoBehaviour {

	public PartInfo[] parts;
	public Transform strutPrefab;

	/// <summary>
	/// The prefab whose SerializablePart is saved under this name, the strut's included; null if none.
	/// </summary>
	public Transform GetPrefabFromName(string name) {
		for (int i = 0; i < parts.Length; i++) {
			if (parts[i].prefab != null && parts[i].prefab.GetComponent<SerializablePart>().nameString == name) {
				return parts[i].prefab;
			}
		}
		if (strutPrefab != null && strutPrefab.GetComponent<SerializablePart>().nameString == name) {
			return strutPrefab;
		}
		return null;
	}
}
