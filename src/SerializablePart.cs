using UnityEngine;

/// <summary>
/// A buildable part: the name it is saved under, where it can attach, and its mirrored partner.
/// </summary>
public class SerializablePart : MonoBehaviour {

	/// <summary>
	/// The name CraftSerializer saves and PartsDirectory resolves to this part's prefab.
	/// </summary>
	public string nameString;
	/// <summary>
	/// Points in the part's local space that can sit on the surface it is placed on.
	/// </summary>
	public Vector3[] attachmentPoints = new Vector3[] { Vector3.zero };
	public int selectedAttachmentPointIndex;
	public Transform symmetryPartner;

	public Vector3 selectedAttachmentPoint {
		get { return attachmentPoints[selectedAttachmentPointIndex]; }
	}
}
