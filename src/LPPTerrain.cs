/*
 * Builds a low-poly terrain mesh from the alpha channel of a height map texture. GenerateTerrain
 * either meshes this object directly or splits the area into chunks×chunks child LPPTerrain
 * objects, each sampling its own sub-rectangle of the texture. GenerateMesh lays rows of
 * triangles, with every other row shifted half a cell, and reads heights through GetHeight. It
 * colours each face by height and slope, optionally adds a flat water mesh under low faces, and
 * optionally scatters combined prop meshes. The width and spacing fields are set by GenerateMesh
 * and read by GetHeight and GridIrregularity, so those give correct results only during or after
 * mesh generation.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable] [RequireComponent(typeof(MeshFilter))]
public class LPPTerrain : MonoBehaviour
{
	public bool generateOnStart;
	/// <summary>
	/// Normalized part of the height map texture that this terrain samples; GenerateTerrain sets it
	/// on each child chunk.
	/// </summary>
	public Rect heightMapRect;
	public LPPTerrainAttributes attributes;
	
	public bool groundScatter = false;
	public ScatterObject[] scatterObjects = null;
	public int scatterSeed = 0;

	public HeightMap heightMap;

	[SerializeField] List<Transform> scatter;
	[SerializeField] Transform scatterParent;
	
	public float size = 100;
	/// <summary>
	/// Cells per row, copied from attributes.detail; spacing is size divided by it.
	/// </summary>
	int width;
	float spacing;

	[SerializeField] GameObject water;
	
	public int chunks = 1;
	[SerializeField] List<LPPTerrain> childChunks;
	
	public delegate void OnMeshWasUpdated();
	public event OnMeshWasUpdated MeshWasUpdated;

	/// <summary>
	/// World y of the water surface, e.g. position y 5, seaLevel 0.1 and amplitude 3 give 5.3.
	/// </summary>
	public float SeaLevel{ get{ return transform.position.y + attributes.seaLevel * attributes.amplitude; }}

	void Start()
	{
		if( generateOnStart )
			GenerateTerrain();
	}
	
	void OnApplicationQuit()
	{
		Resources.UnloadUnusedAssets();
	}
	
	float GetHeight( float x, float z )
	{	
		// Maps a local x from -size/2..size/2 to 0..1, then into the rect's pixel span; e.g. span
		// 100, x 0, texture 256 wide and rect x 0.5 width 0.5: 0.5*256*0.5 + 128 = pixel 192.
		int pixelPosX = Mathf.FloorToInt( ( x + width * spacing * 0.5f ) / ( width * spacing ) * heightMap.heightMap.width * heightMapRect.width + heightMapRect.xMin * heightMap.heightMap.width );
		int pixelPosY = Mathf.FloorToInt( ( z + width * spacing * 0.5f ) / ( width * spacing ) * heightMap.heightMap.height * heightMapRect.height + heightMapRect.yMin * heightMap.heightMap.height );
		
		float height = heightMap.heightMap.GetPixel( pixelPosX, pixelPosY ).a;
		
		if( attributes.stratification )
		{
			// Snaps height down into layer steps; with 10 layers, 0.37 gives floatPart 0.07, which
			// is above half a step (0.05), so sign is -1. Roughness 0 lowers it to 0.30; roughness
			// 0.5 lowers it by only 0.0525, to 0.3175.
			float floatPart = height % ( 1.0f / attributes.layers );
			
			int sign = floatPart > 1.0f / attributes.layers * 0.5f ? -1 : 1;
			height -= (floatPart + floatPart * ( attributes.layerRoughness * 0.5f ) * sign);
		}
		
		return height * attributes.amplitude;
	}
	
	/// <summary>
	/// Samples the whole texture, ignoring heightMapRect and stratification, and returns world y;
	/// e.g. size 100 and x 0 read column 128 of a 256-wide texture.
	/// </summary>
	public float GetHeightAt( float x, float z, bool clampToSeaLevel )
	{
		
		//change x and z to 0-1
		x += size * 0.5f;
		z += size * 0.5f;
		x = x/size * heightMap.heightMap.width;
		z = z/size * heightMap.heightMap.height;
		float y =  heightMap.heightMap.GetPixel( (int)x,  (int)z ).a * attributes.amplitude;
		
		float sl = attributes.seaLevel * attributes.amplitude;
		if( clampToSeaLevel && y < sl )
			return sl + transform.position.y;
			
		return y + transform.position.y;
	}
	
	public void ClearTerrain()
	{
		DestroyExtraChildChunks(0);
		
		MeshFilter mf = GetComponent<MeshFilter>();
		// Meshes are destroyed before the references are cleared, so the generated assets are
		// freed at once.
		DestroyImmediate( mf.sharedMesh );
		mf.sharedMesh = null;
		
		MeshCollider mc = GetComponent<MeshCollider>();
		if( mc != null )
		{	
			DestroyImmediate( mc.sharedMesh );
			mc.sharedMesh = null;
		}
		
		DestroyScatter();
		
		if( water != null )
		{
			DestroyImmediate( water.GetComponent<MeshFilter>().sharedMesh );
			DestroyImmediate( water.gameObject );
			water = null;
		}
		
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Destroys the scatter parent with the combined meshes of its scatter objects.
	/// </summary>
	void DestroyScatter()
	{
		if( scatterParent != null )
		{
			MeshFilter[] filters = scatterParent.GetComponentsInChildren<MeshFilter>();
			foreach( MeshFilter filter in filters)
			{	
				DestroyImmediate( filter.sharedMesh );
				filter.sharedMesh = null;
			}
			
			DestroyImmediate( scatterParent.gameObject );
		}
	}
	
	public void GenerateTerrain()
	{ 	
		// Seeding before any mesh is built makes both the colour jitter and the scatter placement
		// repeat for the same seed.
		if( groundScatter )
			Random.seed = scatterSeed;
		
		if( chunks <= 0 )
		{
			Debug.LogError( "Cannot create terrain. Chunks must be greater than 0." );
			return;
		}
		
		// Surplus chunks from a larger earlier count, or all of them for a single chunk, go.
		DestroyExtraChildChunks( chunks == 1 ? 0 : chunks * chunks );
		
		if( chunks == 1 )
			GenerateMesh();
		else
		{
			
			if( childChunks == null )
				childChunks = new List<LPPTerrain>();
			
			// Existing chunks are reused and only missing ones are added.
			while( childChunks.Count < chunks * chunks )
				childChunks.Add( BuildChildObject() );
			
			Rect hm = new Rect();
			
			float chunkSize = size / chunks;
			float sizeOffset = size / 2.0f;
			Vector3 offset = Vector3.zero;
			int index = 0;
			for( int x = 0; x < chunks; x++ )
			{	
				for( int y = 0; y < chunks; y++ )
				{
					
					// Places each chunk at its cell centre; size 100 with 2 chunks gives x offsets
					// -25 and 25.
					offset.x = -sizeOffset + chunkSize * 0.5f + x * chunkSize;
					offset.z = -sizeOffset + chunkSize * 0.5f + y * chunkSize;
					
					childChunks[index].transform.localPosition = offset;
					
					// With 2 chunks, cell x 1, y 0 samples rect (0.5, 0, 0.5, 0.5); index runs
					// x-major, so index = x*chunks + y.
					hm.x = (float)x/chunks;
					hm.y = (float)y/chunks;
					hm.width = 1.0f/chunks;
					hm.height = hm.width;
					childChunks[index].heightMapRect = hm;
					childChunks[index].size = size/chunks;
					
					// Calls GenerateMesh directly, so a chunk never splits further or reseeds.
					childChunks[index].GenerateMesh();
					
					index++;
				}
			}
		}
	}
	
	protected void GenerateMesh()
	{
		/////////////////////
		//LAND
		List<Vector3> 	verts	= new List<Vector3>();
		List<Vector2> 	uvs		= new List<Vector2>();
		List<int> 		tris	= new List<int>();
		List<Vector3> 	normals = new List<Vector3>();
		List<Color> 	colors 	= new List<Color>();
		////
		//WATER
		List<Vector3> 	wverts	= new List<Vector3>();
		List<Vector2> 	wuvs		= new List<Vector2>();
		List<int> 		wtris	= new List<int>();
		List<Color> 	wcolors 	= new List<Color>();
		List<Vector3> 	wnormals = new List<Vector3>();
		////
		
		width = attributes.detail;
		// E.g. size 100 and detail 50 give spacing 2.
		spacing = size/width;
		
		Vector3 v1,v2,v3,v4,v5;
		float irregularity;
		
		//this grid is centered on the object so move back
		float offset = -size * 0.5f;
		
		int z,x;
		for( z = 0; z < width; z++ )
		{
			//this makes equilateral triangles
			float evenRowOffset = spacing * 0.5f * (z%2);
			
			//though the rows are offset every other row
			//the verts at beginning of the rows align since there is no offset below that row
			int startXOffset = (z%2==0) ? 0 : -1;
			
			for( x = 0; x < width; x++ )
			{		
				//Triangles
				/*
				*  V1-----v2    v4
				*   |    /     / \
				*   |   /     /   \
				*   |  /     /     \
				*   | /     /       \
				*   v3    v1        v2
				*/
				
				v1 = new Vector3( (x+startXOffset) * spacing + evenRowOffset + offset,			0, z * spacing + offset );
				v2 = new Vector3( (x+startXOffset+1) * spacing + evenRowOffset + offset,		0, z * spacing + offset );
				v3 = new Vector3( (x+startXOffset) * spacing + spacing * 0.5f + evenRowOffset + offset,		0, (z+1) * spacing + offset );
				v4 = new Vector3( (x+startXOffset+1) * spacing  + spacing * 0.5f + evenRowOffset + offset,	0, (z+1) * spacing + offset );
				
				//Clamp veritces to size to avoid ends clipping out.
				v1.x = Mathf.Clamp( v1.x, -size * 0.5f, size * 0.5f);
				v2.x = Mathf.Clamp( v2.x, -size * 0.5f, size * 0.5f);
				v3.x = Mathf.Clamp( v3.x, -size * 0.5f, size * 0.5f);
				v4.x = Mathf.Clamp( v4.x, -size * 0.5f, size * 0.5f);
				
				// The same noise value moves x and z together, so vertices shift diagonally.
				if( attributes.irregularity > 0 )
				{
					irregularity = GridIrregularity(v1);
					v1.x += irregularity;
					v1.z += irregularity;
					
					irregularity = GridIrregularity(v2);
					v2.x += irregularity;
					v2.z += irregularity;
					
					irregularity = GridIrregularity(v3);
					v3.x += irregularity;
					v3.z += irregularity;
						
					irregularity = GridIrregularity(v4);
					v4.x += irregularity;
					v4.z += irregularity;
				}
				
				// Heights are sampled after jitter, so each vertex takes the height at its final
				// position.
				v1.y = GetHeight( v1.x, v1.z );
				v2.y = GetHeight( v2.x, v2.z );
				v3.y = GetHeight( v3.x, v3.z );
				v4.y = GetHeight( v4.x, v4.z );
				
				//build faces
				BuildFaceLand( v1, v3, v2, verts, uvs, tris, colors, normals);
				// Each cell yields two triangles, (v1,v3,v2) and (v3,v4,v2), wound the same way.
				BuildFaceLand( v3, v4, v2, verts, uvs, tris, colors, normals);
			
				if( attributes.generateWater )
				{
					// Water is added when the lowest vertex is at or below sea level, so shoreline
					// faces get water under them too.
					if( Mathf.Min(new float[]{v1.y,v3.y,v2.y}) <= attributes.seaLevel * attributes.amplitude )
						BuildFaceWater( v1, v3, v2, wverts, wuvs, wtris, wcolors, wnormals );
						
					if( Mathf.Min(new float[]{v3.y,v4.y,v2.y}) <= attributes.seaLevel * attributes.amplitude )
						BuildFaceWater( v3, v4, v2, wverts, wuvs, wtris, wcolors, wnormals );
				}
				
				// Staggering leaves a gap at the left edge on even rows and at the right edge on
				// odd rows; v5 on the edge fills it.
				if( z % 2 == 0 )
				{
					if( x == 0 )
					{
						v5 = new Vector3( -size * 0.5f,				0, (z+1) * spacing + offset );
						
						if( attributes.irregularity > 0 )
						{
							irregularity = GridIrregularity(v5);
							v5.x += irregularity;
							v5.z += irregularity;
						}
						
						v5.y = GetHeight( v5.x, v5.z );
						
						BuildFaceLand( v1, v5, v3, verts, uvs, tris, colors, normals);
						if( attributes.generateWater && Mathf.Min(new float[]{v1.y,v5.y,v3.y}) <= attributes.seaLevel * attributes.amplitude )
							BuildFaceWater( v1, v5, v3, wverts, wuvs, wtris, wcolors, wnormals );
					}
					
				}
				else
				{
					if( x == width - 1 )
					{
						v5 = new Vector3( size * 0.5f ,		0, z * spacing + offset );
						
						if( attributes.irregularity > 0 )
						{
							irregularity = GridIrregularity(v5);
							v5.x += irregularity;
							v5.z += irregularity;
						}
						
						v5.y = GetHeight( v5.x, v5.z );
						
						BuildFaceLand( v4, v5, v2, verts, uvs, tris, colors, normals);
						if( attributes.generateWater && Mathf.Min(new float[]{v4.y,v5.y,v2.y}) <= attributes.seaLevel * attributes.amplitude )
							BuildFaceWater( v4, v5, v2, wverts, wuvs, wtris, wcolors, wnormals );
					}
				}
			}
		}
		
		//
		//build land mesh
		//
		
		MeshFilter mf = GetComponent<MeshFilter>();
		// An existing mesh is cleared and reused rather than replaced.
		Mesh theMesh = mf.sharedMesh;
		
		if( theMesh == null )
		{
			theMesh = new Mesh();
			theMesh.name = "Terrain";
		}
		else
			theMesh.Clear();
		
		// Vertices go in before triangles so the indices refer to existing vertices. Every face
		// owns its three vertices, which keeps the per-face normals flat.
		theMesh.vertices = verts.ToArray();
		theMesh.triangles = tris.ToArray();
		theMesh.uv = uvs.ToArray();
		theMesh.normals = normals.ToArray();
		theMesh.colors = colors.ToArray();
		theMesh.RecalculateBounds();
		
		theMesh.uv2 = uvs.ToArray(); // LPP uv in uv2
		
		mf.mesh = theMesh;
		
		//FINALIZE WATER
		if( attributes.generateWater )
		{	
			if( water == null )
			{	
				// The water object is created once and kept as a child for later rebuilds.
				water = (Instantiate( attributes.waterPrefab ) as Transform).gameObject;
				water.transform.parent = transform;
			}
			
			// Water vertices lie at y 0, so this position puts the surface at sea level.
			water.transform.localPosition = new Vector3(0, attributes.seaLevel * attributes.amplitude, 0);
			
			Water waterScript = water.GetComponent<Water>();
			
			Mesh waterMesh = waterScript.GetMesh();
		
			if( waterMesh == null )
			{
				waterMesh = new Mesh();
			}
			
			waterMesh.name = "Water";
			waterMesh.Clear();
			waterMesh.vertices = wverts.ToArray();
			waterMesh.triangles = wtris.ToArray();
			waterMesh.uv = wuvs.ToArray();
			waterMesh.colors = wcolors.ToArray();
			waterMesh.normals = wnormals.ToArray();
			waterMesh.RecalculateBounds();
			
			waterScript.UpdateMesh( waterMesh );
		}
		
		// Scatter samples the land mesh just built, so it must follow mesh assignment.
		if( groundScatter )
			SpawnScatterMesh( theMesh );
		
		MeshCollider mc = GetComponent<MeshCollider>();
		if( mc )
		{
			mc.sharedMesh = mf.sharedMesh;
		}
		
		// Listeners run after the mesh and collider are updated.
		if( MeshWasUpdated != null )
			MeshWasUpdated();
	}
	
	void SpawnScatterMesh( Mesh mesh )
	{
		//clear the old ones, with their combined meshes
		DestroyScatter();
		
		if( scatter == null )
			scatter = new List<Transform>();
		else
			scatter.Clear();
		
		scatterParent = new GameObject( "Scatter" ).transform;
		scatterParent.parent = transform;
		scatterParent.localPosition = Vector3.zero;
		
		Vector3[] verts = new Vector3[3];
		Vector3 average;
		
		int scatterCount = scatterObjects.Length;
		Vector3[] source_verts = mesh.vertices;
		int[] source_tris = mesh.triangles;
		Vector3[] source_normals = mesh.normals;
		
		ScatterObject scatObj;
		
		for( int scIndex=0; scIndex < scatterCount; scIndex++ )
		{
			scatObj = scatterObjects[scIndex];
			
			MeshFilter mf = scatObj.scatterObjectPrefab.GetComponent<MeshFilter>();
			
			//parent
			GameObject par = new GameObject( "OBJ" );
			Transform placer = par.transform;
			
			List<CombineInstance> chunk = new List<CombineInstance>();
			int currentVerts = 0;
			
			//template
			CombineInstance combine = new CombineInstance();
			combine.mesh = mf.sharedMesh;
			
			Mesh newScatterMesh;
			
			int scatterObjectVertCount = mf.sharedMesh.vertexCount;
			
			int lastTriangle = mesh.triangles.Length;
			// One random draw per triangle, so density 0.2 keeps about one triangle in five.
			for( int i = 0; i < lastTriangle; i += 3 )
			{	
				//random cutoff
				if( Random.value > scatObj.density )
					continue;
				
				//find triangle
				verts[0] = source_verts[source_tris[i]];
				verts[1] = source_verts[source_tris[i+1]];
				verts[2] = source_verts[source_tris[i+2]];
				
				//allign with mesh
				average = (verts[0] + verts[1] + verts[2])/3;
				// Moves the centroid toward a random corner by a random fraction, so the point
				// stays inside the triangle.
				average += (verts[Random.Range(0,3)] - average) * Random.value;
				
				//see if normal is close to straight up
				if( Vector3.Dot(source_normals[source_tris[i]], Vector3.up) >= scatObj.angleCutoff
					&& average.y <= scatObj.maxAltitudeCutoff * attributes.amplitude && average.y >= scatObj.minAltitudeCutoff * attributes.amplitude)
				{
					placer.position = average;
					
					//make size
					Vector3 ns = Vector3.zero;
					ns.x = Mathf.Lerp(scatObj.minScale.x, scatObj.maxScale.x, Random.value );
					ns.y = Mathf.Lerp(scatObj.minScale.y, scatObj.maxScale.y, Random.value );
					ns.z = Mathf.Lerp(scatObj.minScale.z, scatObj.maxScale.z, Random.value );
					
					// Uniform flags copy x into z and into y.
					if( scatObj.scaleUniformlyXZ )
						ns.z = ns.x;
					
					if( scatObj.scaleUniformlyY )
						ns.y = ns.x;
					
					placer.localScale = ns;
					
					//make rotation
					if( scatObj.randomYRotation )
						placer.Rotate(Vector3.up, Random.Range( 0.0f, 360.0f ), Space.World );
					
					if( scatObj.randomXZRotation )
						placer.rotation = Random.rotation;
					
					//freeze mesh
					combine.transform = placer.localToWorldMatrix;
					
					//keep combine instance thingy
					chunk.Add( combine );
					
					currentVerts += scatterObjectVertCount;
				}
				//build into mesh once the vert count limit is passed - and again at the end for the left over
				if( currentVerts > 60000 ) 
				{
					//make mesh
					currentVerts = 0;
					
					Transform newScatter = ( Instantiate( scatObj.scatterObjectPrefab ) as Transform );
					newScatter.parent = scatterParent;
					newScatter.localPosition = Vector3.zero;
					
					newScatterMesh = new Mesh();

					newScatterMesh.CombineMeshes( chunk.ToArray(), true, true );
					newScatter.GetComponent<MeshFilter>().sharedMesh = newScatterMesh;
					
					scatter.Add( newScatter );
					chunk.Clear();
				}
			}
			
			// The temporary placer is removed once this scatter type is done.
			DestroyImmediate( par );
			//left over chunk
			placer = ( Instantiate( scatObj.scatterObjectPrefab ) as Transform );
			placer.parent = scatterParent;
			placer.localPosition = Vector3.zero;
			
			newScatterMesh = new Mesh();

			newScatterMesh.CombineMeshes( chunk.ToArray(), true, true );
			placer.GetComponent<MeshFilter>().sharedMesh = newScatterMesh;
			
			scatter.Add( placer );
		}
	}
            
	void BuildFaceLand( Vector3 v1, Vector3 v2, Vector3 v3, List<Vector3> verts, List<Vector2> uvs, List<int> tris, List<Color> colors, List<Vector3> normals )
	{
		// With seaFloorCutOut, faces wholly below sea level add nothing.
		if( attributes.seaFloorCutOut && Mathf.Max(new float[]{v1.y,v2.y,v3.y}) < attributes.seaLevel * attributes.amplitude ) //no land UNLESS verts are above or at sea level
			return;
		
		int s = verts.Count;
		
		verts.Add( v1 );
		verts.Add( v2 );
		verts.Add( v3 );
		
		//UV
		float halfSize = size * 0.5f;
		// Local x,z map to 0..1; the clamp keeps jittered edge vertices in range.
		uvs.Add( new Vector2( Mathf.Clamp( (v1.x + halfSize)/size, 0,1), Mathf.Clamp( (v1.z + halfSize)/size, 0,1) ));
		uvs.Add( new Vector2( Mathf.Clamp( (v2.x + halfSize)/size, 0,1), Mathf.Clamp( (v2.z + halfSize)/size, 0,1) ));
		uvs.Add( new Vector2( Mathf.Clamp( (v3.x + halfSize)/size, 0,1), Mathf.Clamp( (v3.z + halfSize)/size, 0,1) ));
		
		int index;
		//Tris
		for( index = 0; index < 3; index++ )
			tris.Add( s++ );
		
		//Color
		Color color;
		
		//color is determined by average height
		float avg = (v1.y + v2.y + v3.y) / 3;
		// E.g. average height 1.5 with amplitude 3 samples the gradient at 0.5, plus or minus
		// randomColorOffset.
		color = attributes.colorGradient.Evaluate( avg / attributes.amplitude + Random.Range( -attributes.randomColorOffset, attributes.randomColorOffset ) );
		
		//cliffs
		Vector3 side1 = v2 - v1;
		Vector3 side2 = v3 - v1;
		
		Vector3 n = Vector3.Cross( side1, side2 ).normalized;
		
		float a = Vector3.Dot(Vector3.up, n);
		// a is the cosine of the slope; at or below the cutoff the colour blends toward
		// cliffColor, reaching it fully on a vertical face.
		if(  a <= attributes.cliffAngleCutoff )
		{
			color = Color.Lerp(attributes.cliffColor, color, a );
		}
		
		for( index = 0; index < 3; index++ )
		{
			colors.Add( color );
			normals.Add( n );
		}
	}
	
	void BuildFaceWater( Vector3 v1, Vector3 v2, Vector3 v3, List<Vector3> verts, List<Vector2> uvs, List<int> tris, List<Color> colors, List<Vector3> normals)
	{	
		int s = verts.Count;
		
		// Vertices are flattened to y 0; the water object's position supplies the height.
		verts.Add( new Vector3(v1.x, 0, v1.z) );
		verts.Add( new Vector3(v2.x, 0, v2.z) );
		verts.Add( new Vector3(v3.x, 0, v3.z) );
		
		//UV
		float halfSize = size * 0.5f;
		uvs.Add( new Vector2( (v1.x + halfSize)/size, (v1.z + halfSize)/size));
		uvs.Add( new Vector2((v2.x + halfSize)/size, (v2.z + halfSize)/size));
		uvs.Add( new Vector2((v3.x + halfSize)/size, (v3.z + halfSize)/size));
		
		int index;
		for( index = 0; index < 3; index++ )
		{
			tris.Add( s++ );
					
			//Color
			colors.Add( attributes.waterColor );
			normals.Add( Vector3.up );
		}
	}
	
	float GridIrregularity( Vector3 point )
	{
		// Adding the object's world position lets each chunk read the noise at its own place. Two
		// Perlin samples minus 1 give roughly -1..1, e.g. ±1 unit at spacing 2 and irregularity
		// 0.5.
		point.x += size * 0.5f;
		point.z += size * 0.5f;
		
		point += transform.position;
		
		float primary = Mathf.PerlinNoise(point.x/size * 100, point.z/size * 100);
		float secondary = Mathf.PerlinNoise(point.x/size * 10, point.z/size * 10);
		
		float combined = primary + secondary - 1.0f;
		
		return combined * spacing * attributes.irregularity;
	}
	
	void DestroyExtraChildChunks( int numToKeep ) 
	{	
		if( childChunks == null )
			return;
			
		// Removes entries from the front; each chunk is cleared before it is destroyed, and null
		// entries are simply dropped.
		while( childChunks.Count > numToKeep )
		{
			if( childChunks[0] != null )
			{
				GameObject objToDestroy = childChunks[0].gameObject;
				
				objToDestroy.GetComponent<LPPTerrain>().ClearTerrain();
				DestroyImmediate( objToDestroy );
			}
			
			childChunks.RemoveAt(0);
		}
	}
	
	LPPTerrain BuildChildObject()
	{
		GameObject childObject = new GameObject( "Terrain Chunk" );
		childObject.transform.parent = this.transform;
		
		//components
		childObject.AddComponent<MeshFilter>();
		MeshRenderer mr = childObject.AddComponent<MeshRenderer>();
		mr.castShadows = renderer.castShadows;
		mr.receiveShadows = renderer.receiveShadows;
		
		//set layer
		childObject.layer = this.gameObject.layer;
		
		if( GetComponent<MeshCollider>() != null )
			childObject.AddComponent<MeshCollider>();
		
		//Copy Material over
		childObject.renderer.sharedMaterial = renderer.sharedMaterial;
		
		// The child shares this terrain's heightMap and attributes objects and copies its scatter
		// settings, with chunks fixed at 1.
		LPPTerrain script = childObject.AddComponent<LPPTerrain>();
		script.heightMap = heightMap;
		script.attributes = attributes;
		script.groundScatter = groundScatter;
		script.scatterObjects = scatterObjects;
		script.scatterSeed = scatterSeed;
		script.chunks = 1;
		
		//return
		return script;
	}
}
