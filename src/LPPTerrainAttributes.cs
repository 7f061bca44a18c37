using UnityEngine;

/// <summary>
/// Settings for the generated terrain's shape, cliff layering, colouring and water.
/// </summary>
[System.Serializable] //Allows inspector gui to show this class and its properties be editable
public class LPPTerrainAttributes {
	/// <summary>
	/// Range attribute only limits the inspector slider; code may still set other values.
	/// </summary>
	[Range(10, 100)]
	public int detail = 50;					// Size of terrain
	public float amplitude = 3;				// Determines how high layers extend, multiplicitive with y
	public int layers = 10;					// Determines how many discrete layers of rock there are on a cliff face
	[Range(0, 1)]
	public float irregularity = 0.0f;		// How even the layers are distributed over the cliff face
	public bool stratification = false;		// Determines if level cuts through the cliff will be visible (less artistic - more realistic)
	[Range (0, 1)]
	public float layerRoughness = 0f;		// How "rough"/detailed the layer walls are
	public Gradient colorGradient = null;	// Contains information about the layer color based on layer number
	[Range (0, 1)]
	public float randomColorOffset = 0.01f;	// Distorts the coloring in the cliff face very slightly to make it look more realistic
	public Color cliffColor;				// Color of the terrain above the cliff angle cutoff
	[Range (0, 1)]
	public float cliffAngleCutoff;			// Determines a cliff angle, everything above this angle will be colored with the cliff color
	
	// Water Attributes
	public Transform waterPrefab;			// Water to instantiate IF generateWater is enabled.
	public bool generateWater = false;		// Generates prefab placed in waterPrefab field into the scene based on the ground level.
	[Range (0, 1)]
	public float seaLevel = 0.1f;			// When generating water, the height to generate at
	public Color waterColor;				// Makes Water this color
	public bool seaFloorCutOut = false;		// When generating water, should the generator cut a hole in the map to show the sea floor?
}

/// <summary>
/// Settings for one kind of prefab scattered across the terrain.
/// </summary>
[System.Serializable]
public class ScatterObject { 				
	public Transform scatterObjectPrefab = null;// The prefab that will be instantiated to create actual trees/whatnot
	[Range(0,1)]
	public float angleCutoff;					// Surface normal cutoff, i.e. object will not spawn on surface steeper then this
	[Range(0,1)]
	public float density;						// Density of trees
	[Range(0,1)]
	public float minAltitudeCutoff = 0f; 		// Below this height, this object will not instantiate.
	[Range(0,1)]
	public float maxAltitudeCutoff;				// Above this height, this object will not instantiate. 
	public Vector3 minScale;					// Lower bound of the random scale factor applied to the object
	public Vector3 maxScale;					// Upper bound of the random scale factor applied to the object
	public bool scaleUniformlyXZ = false;		// Determines random scaling, if true, XZ will be generated, else they will be separate.
	public bool scaleUniformlyY;				// Determines if Y should be generated separately or equal to X/Z
	public bool randomYRotation;				// Sets random per object instantiation (does not change)
	public bool randomXZRotation = false;		// Sets random per object instantiation (does not change)
	public bool drawInInspector = false;
}
