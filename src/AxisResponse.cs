/*
 * Holds per-axis response factors and writes four of them as one comma-separated invariant-culture
 * string in the order throttle, roll, pitch, yaw, reading them back in the same order.
 */
using UnityEngine;
using System.Text;
using System;
using System.Globalization;

public class AxisResponse : SerializableComponent
{
	public float min;
	public float max;
	
	public float throttleResponse;
	public float rollResponse;
	public float pitchResponse;
	public float yawResponse;

	public override string Serialize()
	{
		// E.g. 1, 0.5, -1 and 0 give "1,0.5,-1,0"; min and max are not written.
		var builder = new StringBuilder();

		builder.Append(throttleResponse.ToString(CultureInfo.InvariantCulture));
		builder.Append( "," );
		builder.Append(rollResponse.ToString(CultureInfo.InvariantCulture));
		builder.Append( "," );
		builder.Append(pitchResponse.ToString(CultureInfo.InvariantCulture));
		builder.Append( "," );
		builder.Append(yawResponse.ToString(CultureInfo.InvariantCulture));

		return builder.ToString();
	}

	public override bool Deserialize(string s, CraftSerializer rootSerializer)
	{
		// Expects at least four tokens, since fewer make the indexing throw. A token that fails to
		// parse leaves its field at 0, and true is returned either way.
		string[] tokens = s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		int i = 0;
		Single.TryParse(tokens[i++], NumberStyles.Float, CultureInfo.InvariantCulture, out throttleResponse);
		Single.TryParse(tokens[i++], NumberStyles.Float, CultureInfo.InvariantCulture, out rollResponse);
		Single.TryParse(tokens[i++], NumberStyles.Float, CultureInfo.InvariantCulture, out pitchResponse);
		Single.TryParse(tokens[i++], NumberStyles.Float, CultureInfo.InvariantCulture, out yawResponse);
		return true;
	}
}
