using UnityEngine;
using System.Text;
using System;

public class AxisResponse : SerializableComponent
{
	public float min;
	public float max;
	
	public float throttleResponse;
	public float rollResponse;
	public float pitchResponse;
	public float yawResponse;

	/// <summary>
	/// Four comma-separated values in this order; Deserialize reads them back in the same order.
	/// </summary>
	public override string Serialize()
	{
		var builder = new StringBuilder();

		builder.Append(throttleResponse);
		builder.Append( "," );
		builder.Append(rollResponse);
		builder.Append( "," );
		builder.Append(pitchResponse);
		builder.Append( "," );
		builder.Append(yawResponse);

		return builder.ToString();
	}

	/// <summary>
	/// Needs at least four tokens, or indexing throws. Unparseable values become 0, and the method
	/// still returns true.
	/// </summary>
	public override bool Deserialize(string s, CraftSerializer rootSerializer)
	{
		string[] tokens = s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		int i = 0;
		Single.TryParse(tokens[i++], out throttleResponse);
		Single.TryParse(tokens[i++], out rollResponse);
		Single.TryParse(tokens[i++], out pitchResponse);
		Single.TryParse(tokens[i++], out yawResponse);
		return true;
	}
}
