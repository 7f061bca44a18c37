/*
 * Saves and restores a child ControlSurface's two deflection limits as a comma-separated pair
 * written with the invariant culture, so decimal points read back the same in any locale.
 */
using UnityEngine;
using System.Globalization;

public class ControlSurfaceSerializer : SerializableComponent {

	private ControlSurface surface;
	
	// Use this for initialization
	private void Awake () {
		
		surface = GetComponentInChildren<ControlSurface>();
	}
	
	public override string Serialize () {
		
		System.Text.StringBuilder str = new System.Text.StringBuilder();
		
		// Limits of 30 and 5 serialize as "30,5".
		str.Append( surface.maxControlDeflection.ToString(CultureInfo.InvariantCulture) );
		
		str.Append(",");
		
		str.Append( surface.fineControlDeflection.ToString(CultureInfo.InvariantCulture) );
		
		return str.ToString();
	}
	
	public override bool Deserialize ( string s, CraftSerializer rootSerializer ) {
		
		char[] delimiters = { ',' };
			
		string[] values = s.Split( delimiters, System.StringSplitOptions.RemoveEmptyEntries );
		
		// An empty or all-comma string restores the ControlSurface field defaults of 30 and 5.
		if ( values.Length < 1 ) {
			
			surface.maxControlDeflection = 30f;
			surface.fineControlDeflection = 5f;
			
			return true;
		}
		
			
		int index = 0;
		// TryParse writes 0 into the field when a value fails to parse.
		float.TryParse( values[index++], NumberStyles.Float, CultureInfo.InvariantCulture, out surface.maxControlDeflection );
		float.TryParse( values[index++], NumberStyles.Float, CultureInfo.InvariantCulture, out surface.fineControlDeflection );
				
		return true;
	}
}
