using UnityEngine;

/// <summary>
/// A part's extra data, saved by CraftSerializer after the part's common data and read back on load.
/// </summary>
public abstract class SerializableComponent : MonoBehaviour {

	public abstract string Serialize();

	/// <summary>
	/// rootSerializer resolves saved part IDs to the parts made by the same load.
	/// </summary>
	public abstract bool Deserialize(string s, CraftSerializer rootSerializer);
}
