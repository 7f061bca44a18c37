/*
 * Builds a flat-shaded terrain mesh about size units square around the followed transform's x-z
 * position. It builds once in Awake and again whenever that transform has moved more than
 * redrawDistance since the last build. GenerateMesh lays out a staggered triangle grid, nudges
 * each vertex with GridIrregularity and lifts it with GetHeight. It then hands each triangle to
 * BuildFaceLand, which appends that triangle's own vertices, UVs, normal and colour to shared
 * lists. lastGenPosition ties them together: both the grid origin and the UV mapping read it, so
 * it is updated before each rebuild.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
public class DynamicProcTerrain : MonoBehaviour {
	
	public Transform followTrans;
	public float redrawDistance;
	public float size;
	public LPPTerrainAttributes attributes;

	private float spacing;
	private Vector2 currentPosition;
	private Vector2 lastGenPosition;
	private float sqrRedrawDistance;
	private MeshFilter filter;
	private MeshCollider col;

	private void Awake () {
		sqrRedrawDistance = redrawDistance * redrawDistance;
		filter = GetComponent<MeshFilter>();
		col = GetComponent<MeshCollider>();
		if(col)
			col.sharedMesh = filter.sharedMesh;
		lastGenPosition = new Vector2(followTrans.position.x, followTrans.position.z);
		currentPosition = Vector2.zero;
		GenerateMesh();
	}
	
	private void Update () {
		currentPosition.x = followTrans.position.x;
		currentPosition.y = followTrans.position.z;
		
		if((currentPosition - lastGenPosition).sqrMagnitude > sqrRedrawDistance) {
			lastGenPosition = currentPosition;
			GenerateMesh();
		}
	}
	
	private float GetHeight(float x, float z) {
		// Grid vertices already include the rounded build origin, so x and z are sampled as they
		// are and each point keeps its height across rebuilds.
		float y;
		// The broad layer, weighted 0.9, samples at a hundredth of the world position and the fine
		// layer, weighted 0.1, at a tenth, so their sum lies near 0..1 before amplitude scales it.
		float bigHillheight = Mathf.PerlinNoise(x*0.01f, z*0.01f)*0.9f;
		float smallHillheight = Mathf.PerlinNoise(x*0.1f, z*0.1f)*0.1f;
		y = bigHillheight + smallHillheight;
		y *= attributes.amplitude;
		
		return y;
	}
	
	protected void GenerateMesh () {
		var verts = new List<Vector3>();
		var uvs = new List<Vector2>();
		var tris = new List<int>();
		var normals = new List<Vector3>();
		var colors = new List<Color>();
		
		spacing = size/attributes.detail;
		
		Vector3 v1, v2, v3, v4;
		float irregularity, offset;
		int i, j, m;
		
		// make a grid of verts on the x z plane
		float gridStart = -size * 0.5f;
		
		Vector3 baseVector = new Vector3(Mathf.Round(lastGenPosition.x), 0,  Mathf.Round(lastGenPosition.y));
		for (i = 0; i < attributes.detail; i ++) {
			// Odd rows shift by half a cell and start one cell earlier (m = -1), so their lower
			// edge lands on the half-cell points that the even row below uses as its top edge.
			offset = spacing*0.5f * (i%2);
			m = i%2==0 ? 0 : -1;
			for (j = 0; j < attributes.detail; j ++) {
				v1 = new Vector3 ((j+m) * spacing + offset + gridStart,  0, i * spacing + gridStart) + baseVector;
				v2 = new Vector3 ((j+m+1) * spacing + offset + gridStart,  0, i * spacing + gridStart) + baseVector;
				v3 = new Vector3 ((j+m) * spacing + spacing*0.5f + offset + gridStart,  0, (i+1) * spacing + gridStart) + baseVector;
				v4 = new Vector3 ((j+m+1) * spacing + spacing*0.5f + offset + gridStart,  0, (i+1) * spacing + gridStart) + baseVector;
				
				// The offset depends only on position, so a corner computed again in a
				// neighbouring cell moves to the same place and the triangles stay joined.
				if(attributes.irregularity > 0) {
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
				
				v1.y = GetHeight(v1.x, v1.z);
				v2.y = GetHeight(v2.x, v2.z);
				v3.y = GetHeight(v3.x, v3.z);
				v4.y = GetHeight(v4.x, v4.z);
				
				// Two triangles per cell, wound so the face normal points up: on flat ground v3-v1
				// = (s/2, 0, s) and v2-v1 = (s, 0, 0), whose cross product is (0, s², 0).
				BuildFaceLand(v1, v3, v2, verts, uvs, tris, colors, normals);
				BuildFaceLand(v3, v4, v2, verts, uvs, tris, colors, normals);
				
				// The half-cell stagger leaves an open triangle at the left end of each even row
				// and at the right end of each odd row; these branches fill it with a vertex on
				// the grid's side edge.
				if(i%2==0 && j==0) {
					Vector3 vLeft = new Vector3(-size * 0.5f,  0, (i+1) * spacing + gridStart) + baseVector;
					if(attributes.irregularity > 0) {
						irregularity = GridIrregularity(vLeft);
						vLeft.x += irregularity;
						vLeft.z += irregularity;
					}
					vLeft.y = GetHeight(vLeft.x, vLeft.z);
					BuildFaceLand(v1, vLeft, v3, verts, uvs, tris, colors, normals);
				}
				else if(i%2!=0 && j == attributes.detail - 1) {
					Vector3 vRight = new Vector3(size * 0.5f,  0, i * spacing + gridStart) + baseVector;
					if(attributes.irregularity > 0) {
						irregularity = GridIrregularity(vRight);
						vRight.x += irregularity;
						vRight.z += irregularity;
					}
					vRight.y = GetHeight(vRight.x, vRight.z);
					BuildFaceLand(v4, vRight, v2, verts, uvs, tris, colors, normals);
				}
			}
		}
		
		// The existing mesh is reused and cleared. A new mesh is made only the first time.
		Mesh mesh = filter.sharedMesh;
		if( mesh == null ) {
			mesh = new Mesh();
			mesh.name = "Terrain";
			filter.sharedMesh = mesh;
		}
		else {
			mesh.Clear();
		}
		
		mesh.vertices = verts.ToArray();
		mesh.triangles = tris.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.normals = normals.ToArray();
		mesh.colors = colors.ToArray();
		mesh.RecalculateBounds();
		// The collider takes the rebuilt geometry only when its mesh is assigned again.
		if(col)
			col.sharedMesh = mesh;
		
		mesh.uv2 = uvs.ToArray();
	}
	
	private void BuildFaceLand(Vector3 v1, Vector3 v2, Vector3 v3, List<Vector3> verts, List<Vector2> uvs, List<int> tris, List<Color> colors, List<Vector3> normals) {
		// No vertex is shared, so each face keeps its own normal and colour and shades flat;
		// detail 50 gives 6 × 2500 + 3 × 50 = 15150 vertices.
		int i = verts.Count;
		verts.Add(v1);
		verts.Add(v2);
		verts.Add(v3);
		// generate uvs from vert pos
		// UVs map the -size/2..size/2 range around the rounded build origin onto 0..1, as the
		// vertices include that origin.
		float resetX = size * 0.5f - Mathf.Round(lastGenPosition.x);
		float resetZ = size * 0.5f - Mathf.Round(lastGenPosition.y);
		// Example with size 100 and origin x 30: x = -20 maps to 0 and x = 80 maps to 1. The clamp
		// holds vertices pushed past the edge by irregularity or by the odd-row overhang at 0 or
		// 1.
		uvs.Add(new Vector2(Mathf.Clamp((v1.x + resetX)/size, 0, 1), Mathf.Clamp((v1.z + resetZ)/size, 0, 1)));
		uvs.Add(new Vector2(Mathf.Clamp((v2.x + resetX)/size, 0, 1), Mathf.Clamp((v2.z + resetZ)/size, 0, 1)));
		uvs.Add(new Vector2(Mathf.Clamp((v3.x + resetX)/size, 0, 1), Mathf.Clamp((v3.z + resetZ)/size, 0, 1)));
		
		for(int j = 0; j < 3; j ++) {
			tris.Add(i++);
		}
		
		Color color;
		
		float avgHeight = (v1.y + v2.y + v3.y) / 3;
		color = attributes.colorGradient.Evaluate(avgHeight / attributes.amplitude + Random.Range(-attributes.randomColorOffset, attributes.randomColorOffset));
		
		Vector3 vect1 = v2 - v1;
		Vector3 vect2 = v3 - v1;
		Vector3 norm = Vector3.Cross(vect1, vect2).normalized;
		float angleDif = Vector3.Dot(Vector3.up,norm);
		// angleDif is the cosine of the face's tilt: 1 on flat ground, 0 on a vertical face. At or
		// below the cutoff the colour moves toward cliffColor, fully at 0 and half way at 0.5.
		if (angleDif <= attributes.cliffAngleCutoff) {
			color = Color.Lerp(attributes.cliffColor, color, angleDif);
		}
		
		for (int j = 0; j < 3; j++) {
			colors.Add(color);
			normals.Add(norm);
		}
	}
	
	private float GridIrregularity(Vector3 point) {
		point.x += size*0.5f;
		point.z += size*0.5f;
		point += transform.position;
		
		float offset;
		// The first layer samples at 100/size per unit and the second at 10/size; each Perlin
		// value is roughly 0..1, so their sum minus 1 is roughly -1..1 and the result stays within
		// about spacing × irregularity either way.
		float bigNoise = Mathf.PerlinNoise(point.x/size * 100,  point.z/size * 100);
		float detailedNoise = Mathf.PerlinNoise(point.x/size * 10,  point.z/size * 10);
		
		offset = bigNoise + detailedNoise - 1;
		
		return offset * spacing * attributes.irregularity;
	}
}
