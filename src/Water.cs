/*
 * Animates water by rewriting each vertex height of the shared mesh every frame from Perlin noise
 * whose sample point scrolls over time. The last enabled instance becomes the static Instance.
 * GetHeightAtPosition samples the same noise field, so other code can read the surface height at a
 * point. UpdateMesh swaps in a new mesh and re-reads its vertices.
 */
using UnityEngine;

[RequireComponent (typeof (MeshFilter))]
public class Water : MonoBehaviour {

	private float size = 10f;

	public float Size {
		get {
			return size;
		}
		set {
			// Negative sizes are stored as positive, so -5 becomes 5.
			size = Mathf.Abs(value);
		}
	}

	private int detail = 10;

	public int Detail {
		get {
			return detail;
		}
		set {
			// Values outside 4..100 are clamped, so 200 becomes 100.
			detail = Mathf.Clamp(value, 4, 100);			
		}
	}

	private float irregularity;

	public float Irregularity {
		get {
			return irregularity;
		}
		set {
			irregularity = Mathf.Clamp(value, 0f, 1f);
		}
	}

	public Color waterColor = new Color(0f, 0f, 0.5f, 0.8f);

	public Vector2 scrollVector = new Vector2(0.25f, 0.25f);

	public Vector3 waveScale = new Vector3(1f, 0.5f, 1f);

	public static Water Instance {
		get {
			return _instance;
		}
	}
	
	static Water _instance;
	private MeshFilter meshFilter;
	private Mesh mesh;

	private Vector2 sampleVector;

	private Vector3[] verts;
	private float perlin;

	private Vector3 positionOffset;

	void Awake () {
		_instance = this;
	}

	void Start () {
		meshFilter = GetComponent<MeshFilter> ();

		// Start must run before Update, because IterateWaves needs verts and mesh.
		mesh = meshFilter.sharedMesh;
		verts = mesh.vertices;

		sampleVector = Vector2.zero;

		// The position is captured once here, so later moves of the transform do not shift the
		// noise pattern.
		positionOffset = transform.position;
	}

	void Update () {
		sampleVector += scrollVector * Time.deltaTime;
		IterateWaves ();
	}

	public void UpdateMesh (Mesh newMesh) {
		// Marks the mesh for frequent vertex rewrites.
		newMesh.MarkDynamic ();
		if (meshFilter == null) {
			meshFilter = GetComponent<MeshFilter> ();
		}
		meshFilter.sharedMesh = newMesh;
		mesh = newMesh;
		verts = mesh.vertices;
	}

	void IterateWaves () {
		var count = verts.Length; 
		
		for (var i = 0; i < count; i++) {			
			perlin = Mathf.PerlinNoise((verts[i].x + positionOffset.x) / waveScale.x + sampleVector.x, (verts[i].z + positionOffset.z) / waveScale.z + sampleVector.y);
			// Noise is centred on zero and scaled by waveScale.y, so with 0.5 the heights span
			// about -0.25 to 0.25.
			verts [i].y = (perlin - 0.5f) * waveScale.y;
		}

		mesh.vertices = verts; 
		mesh.RecalculateNormals ();
	}

	public float GetHeightAtPosition (float x, float z) {
		// Takes x and z directly rather than adding positionOffset, and offsets the result by the
		// current transform height.
		var _perlin = Mathf.PerlinNoise(x / waveScale.x + sampleVector.x, z / waveScale.z + sampleVector.y);
		return transform.position.y + (_perlin - 0.5f) * waveScale.y;
	}

	public Mesh GetMesh() {
		if (meshFilter == null) {
			meshFilter = GetComponent<MeshFilter> ();
		}

		return meshFilter.sharedMesh;
	}
}
