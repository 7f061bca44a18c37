using UnityEngine;
using System.Text;
using System.Globalization;

/// <summary>
/// A bar between two points on the craft. It is stretched between its anchors, and in flight it
/// holds its two bodies rigidly together.
/// </summary>
public class Strut : SerializableComponent {

	public Rigidbody body1;
	public Rigidbody body2;
	public Vector3 anchor1;
	public Vector3 anchor2;

	/// <summary>
	/// Puts the strut midway between the anchors, facing from anchor1 to anchor2, as long along its
	/// z as they are apart.
	/// </summary>
	public void UpdateModel() {
		Vector3 span = anchor2 - anchor1;
		transform.position = (anchor1 + anchor2) * 0.5f;
		if (span != Vector3.zero) {
			transform.rotation = Quaternion.LookRotation(span);
		}
		transform.localScale = new Vector3(1f, 1f, span.magnitude);
	}

	/// <summary>
	/// Joins body1 and body2 rigidly, and lets the strut itself ride with body1.
	/// </summary>
	public void Rigify() {
		if (body1 != null && body2 != null && body1 != body2) {
			body1.gameObject.AddComponent<FixedJoint>().connectedBody = body2;
		}

		Joint joint = GetComponent<Joint>();
		if (joint != null && body1 != null) {
			joint.connectedBody = body1;
			rigidbody.isKinematic = false;
		}
	}

	/// <summary>
	/// "anchor1.x,y,z,anchor2.x,y,z,body1 ID,body2 ID"; an ID of 0 stands for the craft root, as
	/// the parent ID does in CraftSerializer.
	/// </summary>
	public override string Serialize() {
		var builder = new StringBuilder();
		builder.Append(anchor1.x.ToString(CultureInfo.InvariantCulture)); builder.Append(",");
		builder.Append(anchor1.y.ToString(CultureInfo.InvariantCulture)); builder.Append(",");
		builder.Append(anchor1.z.ToString(CultureInfo.InvariantCulture)); builder.Append(",");
		builder.Append(anchor2.x.ToString(CultureInfo.InvariantCulture)); builder.Append(",");
		builder.Append(anchor2.y.ToString(CultureInfo.InvariantCulture)); builder.Append(",");
		builder.Append(anchor2.z.ToString(CultureInfo.InvariantCulture)); builder.Append(",");
		builder.Append(BodyID(body1)); builder.Append(",");
		builder.Append(BodyID(body2));
		return builder.ToString();
	}

	public override bool Deserialize(string s, CraftSerializer rootSerializer) {
		string[] tokens = s.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
		if (tokens.Length < 8) {
			return false;
		}

		int i = 0;
		float.TryParse(tokens[i++], NumberStyles.Float, CultureInfo.InvariantCulture, out anchor1.x);
		float.TryParse(tokens[i++], NumberStyles.Float, CultureInfo.InvariantCulture, out anchor1.y);
		float.TryParse(tokens[i++], NumberStyles.Float, CultureInfo.InvariantCulture, out anchor1.z);
		float.TryParse(tokens[i++], NumberStyles.Float, CultureInfo.InvariantCulture, out anchor2.x);
		float.TryParse(tokens[i++], NumberStyles.Float, CultureInfo.InvariantCulture, out anchor2.y);
		float.TryParse(tokens[i++], NumberStyles.Float, CultureInfo.InvariantCulture, out anchor2.z);

		int id;
		int.TryParse(tokens[i++], out id);
		body1 = BodyFromID(id, rootSerializer);
		int.TryParse(tokens[i++], out id);
		body2 = BodyFromID(id, rootSerializer);

		UpdateModel();
		return true;
	}

	private static int BodyID(Rigidbody body) {
		// A click on the pig's model has no body of its own, so it stands for the root as well.
		if (body == null || body.gameObject.layer == LayerMask.NameToLayer("Root")) {
			return 0;
		}
		return body.gameObject.GetInstanceID();
	}

	private static Rigidbody BodyFromID(int id, CraftSerializer rootSerializer) {
		if (id == 0) {
			return rootSerializer.rigidbody;
		}
		Transform part = rootSerializer.GetTransformFromID(id);
		return part != null ? part.rigidbody : null;
	}
}
