/*
 * Builds a flat, upward-facing Unity mesh on a staggered triangle grid that lies in the XZ plane
 * and is centered on the origin. Every triangle gets its own copies of its vertices, so no vertex
 * is shared. BuildGridMesh walks detail rows by detail columns and emits two triangles per cell.
 * It adds one corner-filling triangle at the left end of even rows and at the right end of odd
 * rows. When irregularity is positive, GridIrregularity nudges each vertex, sampling noise at its
 * world position so equal world points get equal offsets.
 */
using UnityEngine;
using System.Collections.Generic;

public static class LPPTerrainUtilities
{
	public static Mesh BuildGridMesh( float size, int detail, float irregularity, Color color, Vector3 worldPosition )
	{
		//get data
		List<Vector3> 	verts	= new List<Vector3>();
		List<Vector2> 	uvs		= new List<Vector2>();
		List<int> 		tris	= new List<int>();
		List<Vector3> 	normals = new List<Vector3>();
		List<Color> 	colors 	= new List<Color>();
		
		// Example: size 10 and detail 4 give spacing 2.5 and offset -5, so the grid spans x and z
		// from -5 to 5.
		float spacing = size/detail;
		
		//this grid is centered on the object so move back
		float offset = -spacing * detail * 0.5f;
		
		Vector3 v1,v2,v3,v4,v5;
		
		Vector2 uv1,uv2,uv3,uv4,uv5;
		
		float irr;
		
		int tc = 0;
		int z,x,index;
		for( z = 0; z < detail; z++ )
		{
			//this makes equilateral triangles
			float evenRowOffset = spacing * 0.5f * (z%2);
			
			//though the rows are offset every other row
			//the verts at beginning of the rows align since there is no offset below that row
			int startXOffset = (z%2==0) ? 0 : -1;
			
			for( x = 0; x < detail; x++ )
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
				// v1 and v2 lie on row z; v3 and v4 lie on row z+1, shifted half a spacing,
				// forming the downward and upward triangles of one cell.
				v2 = new Vector3( (x+startXOffset+1) * spacing + evenRowOffset + offset,		0, z * spacing + offset );
				v3 = new Vector3( (x+startXOffset) * spacing + spacing * 0.5f + evenRowOffset + offset,		0, (z+1) * spacing + offset );
				v4 = new Vector3( (x+startXOffset+1) * spacing  + spacing * 0.5f + evenRowOffset + offset,	0, (z+1) * spacing + offset );
				
				//Clamp veritces to size to avoid ends clipping out.
				v1.x = Mathf.Clamp( v1.x, -size * 0.5f, size * 0.5f);
				// With size 10 and detail 4, odd row x=0 gives v1.x = -2.5 + 1.25 - 5 = -6.25,
				// which clamps to -5.
				v2.x = Mathf.Clamp( v2.x, -size * 0.5f, size * 0.5f);
				v3.x = Mathf.Clamp( v3.x, -size * 0.5f, size * 0.5f);
				v4.x = Mathf.Clamp( v4.x, -size * 0.5f, size * 0.5f);
				
				if( irregularity > 0 )
				{
					// The same amount goes to x and z, so each vertex moves along the diagonal by
					// up to about one spacing times irregularity.
					irr = GridIrregularity(v1 + worldPosition, size) * spacing * irregularity;
					v1.x += irr;
					v1.z += irr;
					
					irr = GridIrregularity(v2 + worldPosition, size) * spacing * irregularity;
					v2.x += irr;
					v2.z += irr;
					
					irr = GridIrregularity(v3 + worldPosition, size) * spacing * irregularity;
					v3.x += irr;
					v3.z += irr;
						
					irr = GridIrregularity(v4 + worldPosition, size) * spacing * irregularity;
					v4.x += irr;
					v4.z += irr;
				}
				
				//UV
				uv1 = new Vector2( (v1.x - offset)/size, (v1.z - offset)/size );
				uv2 = new Vector2( (v2.x - offset)/size, (v2.z - offset)/size );
				uv3 = new Vector2( (v3.x - offset)/size, (v3.z - offset)/size );
				uv4 = new Vector2( (v4.x - offset)/size, (v4.z - offset)/size );
				
				//build faces
				verts.Add( v1 );											uvs.Add( uv1 );
				verts.Add( v3 );											uvs.Add( uv3 );
				verts.Add( v2 );											uvs.Add( uv2 );
				verts.Add( v3 );											uvs.Add( uv3 );
				verts.Add( v4 );											uvs.Add( uv4 );
				verts.Add( v2 );											uvs.Add( uv2 );
				
				// Each vertex gets its own index tc, so tc must keep equal to verts.Count and
				// colors and normals stay parallel to verts.
				for( index = 0; index < 6; index++ )
				{
					//Tris
					tris.Add( tc++ );
							
					//Color
					colors.Add( color );
					normals.Add( Vector3.up );
				}
				
				if( z % 2 == 0 )
				{
					if( x == 0 )
					{
						// Even rows start unshifted, leaving a gap between the left edge and v3;
						// v5 at the next row's left edge closes it.
						v5 = new Vector3( -size * 0.5f,				0, (z+1) * spacing + offset );
						
						if( irregularity > 0 )
						{
							irr = GridIrregularity(v5 + worldPosition, size) * spacing * irregularity;
							v5.x += irr;
							v5.z += irr;
						}
						
						uv5 = new Vector2( (v5.x - offset)/size, (v5.z - offset)/size );
						
						verts.Add( v1 );	uvs.Add( uv1 );
						verts.Add( v5 );	uvs.Add( uv5 );
						verts.Add( v3 );	uvs.Add( uv3 );
						
						for( index = 0; index < 3; index++ )
						{
							//Tris
							tris.Add( tc++ );
									
							//Color
							colors.Add( color );
							normals.Add( Vector3.up );
						}
					}
				}
				else
				{
					if( x == detail - 1 )
					{
						// In an odd row's last cell v2 stops half a spacing short of the right
						// edge; v5 on row z fills that corner.
						v5 = new Vector3( size * 0.5f ,		0, z * spacing + offset );
						
						if( irregularity > 0 )
						{
							irr = GridIrregularity(v5 + worldPosition, size) * spacing * irregularity;
							v5.x += irr;
							v5.z += irr;
						}
						
						uv5 = new Vector2( (v5.x - offset)/size, (v5.z - offset)/size );
						
						verts.Add( v4 );	uvs.Add( uv4 );
						verts.Add( v5 );	uvs.Add( uv5 );
						verts.Add( v2 );	uvs.Add( uv2 );
						
						for( index = 0; index < 3; index++ )
						{
							//Tris
							tris.Add( tc++ );
									
							//Color
							colors.Add( color );
							normals.Add( Vector3.up );
						}
					}
				}
			}
		}
		
		// The vertex count is 6*detail*detail + 3*detail; detail 4 gives 108.
		Mesh theMesh = new Mesh();
		theMesh.name = "Terrain";
		
		theMesh.vertices = verts.ToArray();
		// Vertices are assigned before triangles because Unity checks triangle indices against the
		// current vertex array.
		theMesh.triangles = tris.ToArray();
		theMesh.uv = uvs.ToArray();
		theMesh.normals = normals.ToArray();
		theMesh.colors = colors.ToArray();
		theMesh.RecalculateBounds();
		return theMesh;
	}
	
	static float GridIrregularity( Vector3 point, float size )
	{
		point.x += size * 0.5f;
		point.z += size * 0.5f;
		
		// Scaling by 100 and 10 over size gives a fine and a coarse noise layer.
		float primary = Mathf.PerlinNoise(point.x/size * 100, point.z/size * 100);
		float secondary = Mathf.PerlinNoise(point.x/size * 10, point.z/size * 10);
		
		// Each PerlinNoise sample is roughly 0..1, so subtracting 1 centers the sum near zero in
		// roughly -1..1.
		float combined = primary + secondary - 1.0f;
		
		return combined;
	}
}
