/*
 * Tests world generation through the game's scene loop: height maps from HeightMap and from
 * HeightMapGenerator.FaultMap, chunked terrain with water, scatter and a shared collider mesh, the
 * flat grid mesh the ocean uses, the terrain that rebuilds around the pig, and part settings that
 * must survive a text round trip and the move from Build to Fly. Small helpers build maps with one
 * setting changed and reduce them to plain float arrays. Heights are compared as alpha values, and
 * roughness is a sum of neighbour differences.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests : Play {

	/// <summary>
	/// Heights are read from the alpha channel, so each map becomes its alpha values in GetPixels
	/// order.
	/// </summary>
	static float[] A(Texture2D t) { return t.GetPixels().Select(c => c.a).ToArray(); }

	/// <summary>
	/// Seed 3 and width 40 stay fixed on a fresh object, so only the three shaping settings differ
	/// between calls.
	/// </summary>
	static float[] Diamond(float smoothing, float prominence, float erosion) {
		HeightMap m = new GameObject("M").AddComponent<HeightMap>();
		m.seed = 3; m.mapWidth = 40; m.smoothing = smoothing; m.prominence = prominence; m.erosion = erosion;
		m.GenerateHeightMap();
		return A(m.heightMap);
	}

	/// <summary>
	/// Skip(1) pairs each value with the one before it, so [0, 0.5, 0.2] scores 0.5 + 0.3 = 0.8; a
	/// smoother map scores lower.
	/// </summary>
	static float Rough(float[] a) { return a.Skip(1).Select((v, i) => Mathf.Abs(v - a[i])).Sum(); }

	/// <summary>
	/// Only seed, erosion, height and smoothing vary; the other FaultMap arguments stay fixed so
	/// results compare across calls. A texture passed in keeps its own size.
	/// </summary>
	static float[] Fault(int seed, int erosion, Texture2D t = null, float height = 0.8f, int smoothing = 2) {
		t = t ?? new Texture2D(32, 32);
		HeightMapGenerator.FaultMap(t, seed, 40, 32, height, 0.2f, erosion, smoothing);
		return A(t);
	}

	/// <summary>
	/// True when every z lies within 1e-4 of a whole multiple of step: with step 2.5, z = 5 passes
	/// and z = 5.3 fails.
	/// </summary>
	static bool OnGrid(Vector3[] v, float step) { return v.All(p => Mathf.Abs(p.z / step - Mathf.Round(p.z / step)) < 1e-4f); }

	[Fact]
	public void HeightMapMakesARepeatableTextureAndTellsListeners() {
		Load("Fly");
		HeightMap h = Find<HeightMap>("HeightMap");
		float[] first = A(h.heightMap);
		Assert.Equal(65 * 65, first.Length);
		int told = 0;
		// Subscribing after the load means only the explicit regeneration below is counted.
		h.HeightMapUpdated += () => told++;
		h.GenerateHeightMap();
		Assert.Equal(1, told);
		// Regenerating with the same seed must give identical heights; only a new seed changes
		// them.
		Assert.Equal(first, A(h.heightMap));
		h.seed = 8;
		h.GenerateHeightMap();
		Assert.NotEqual(first, A(h.heightMap));
	}

	[Fact]
	public void HeightMapSettingsShapeTheMap() {
		// Each variant changes one setting against plain, so each assertion below isolates that
		// setting's effect.
		float[] plain = Diamond(0, 0.1f, 0), smooth = Diamond(1, 0.1f, 0), sharp = Diamond(0, 1, 0), eroded = Diamond(0, 0.1f, 1);
		Assert.Equal(65 * 65, plain.Length); // 40 rounds up to 2^n + 1
		// no prominence leaves the lowest cell at 0; erosion keeps the cells within the range
		Assert.All(plain.Concat(smooth).Concat(sharp).Concat(eroded).Concat(Diamond(0, 0, 0)), v => Assert.InRange(v, 0f, 0.7f));
		// The highest cell reaches 0.7 to four places, the top of the range checked above.
		Assert.Equal(0.7f, plain.Max(), 4);
		Assert.True(Rough(smooth) < Rough(plain));
		Assert.True(sharp.Average() < plain.Average());
		Assert.True(eroded.Max() < plain.Max());
		// The scene's setup makes a map that picks its own seed and generates on Awake; once the
		// scene has started the seed must differ from 7 and a map must exist without an explicit
		// GenerateHeightMap call.
		PlayerLoop.RegisterScene("Seeded", () => {
			HeightMap m = new GameObject("M").AddComponent<HeightMap>();
			m.randomizeSeedOnAwake = m.generateOnAwake = true;
			m.seed = 7;
		});
		Player.Start("Seeded");
		HeightMap r = Find<HeightMap>("M");
		Assert.NotEqual(7, r.seed);
		Assert.NotNull(r.heightMap);
	}

	[Fact]
	public void FaultMapWritesARepeatableMapIntoTheTexture() {
		float[] a = Fault(3, 0);
		Assert.Equal(a, Fault(3, 0));
		Assert.NotEqual(a, Fault(4, 0));
		// Heights stay between 0 and the height argument, and the highest cell reaches it.
		Assert.All(a, v => Assert.InRange(v, 0f, 0.8f));
		Assert.Equal(0.8f, a.Max(), 4);
		// erosion wears steep steps down, the same way each time
		Assert.Equal(Fault(3, 1, null, 10, 0), Fault(3, 1, null, 10, 0));
		// Smoothing is 0 in both maps, so erosion is the only difference being measured.
		Assert.True(Rough(Fault(3, 1, null, 10, 0)) < Rough(Fault(3, 0, null, 10, 0)));
		// a texture of another width is not written
		Assert.All(Fault(3, 0, new Texture2D(8, 8)), v => Assert.Equal(1f, v));
	}

	[Fact]
	public void TerrainIsBuiltInChunksWithWaterScatterAndCollider() {
		Load("Fly");
		LPPTerrain t = Find<LPPTerrain>("Terrain");
		Assert.Equal(-71f, t.SeaLevel, 3);
		// GetComponentsInChildren includes the root itself, so it is filtered out to leave only
		// the chunks.
		LPPTerrain[] chunks = t.GetComponentsInChildren<LPPTerrain>().Where(c => c != t).ToArray();
		Assert.Equal(4, chunks.Length);
		Assert.Equal(4, chunks.Select(c => c.transform.localPosition).Distinct().Count());
		foreach (LPPTerrain c in chunks) {
			Mesh m = c.GetComponent<MeshFilter>().sharedMesh;
			// The renderer and collider share one Mesh instance, so collisions follow the drawn
			// surface.
			Assert.Same(m, c.GetComponent<MeshCollider>().sharedMesh);
			Assert.Equal(t.SeaLevel, c.GetComponentInChildren<Water>().transform.position.y, 3);
			Assert.True(c.transform.Find("Scatter").GetComponentInChildren<MeshFilter>().sharedMesh.vertexCount > 0);
			Assert.NotEmpty(m.vertices);
		}
		t.ClearTerrain();
		Assert.Single(t.GetComponentsInChildren<LPPTerrain>());
		t.GenerateTerrain();
		// Four rebuilt chunks plus the root make five.
		Assert.Equal(5, t.GetComponentsInChildren<LPPTerrain>().Length);
		// back to one chunk: the old chunks go
		t.chunks = 1;
		t.GenerateTerrain();
		Assert.Single(t.GetComponentsInChildren<LPPTerrain>());
		// Play reset exceptionCount, so any exception thrown in this test's frames fails here.
		Assert.Equal(0, PlayerLoop.exceptionCount);
	}

	[Fact]
	public void TerrainFollowsItsAttributes() {
		GameObject g = new GameObject("Land");
		// Raising the object by 100 shows that heights and sea level come back in world space.
		g.transform.position = Vector3.up * 100;
		MeshFilter f = g.AddComponent<MeshFilter>();
		g.AddComponent<MeshRenderer>();
		MeshCollider col = g.AddComponent<MeshCollider>();
		LPPTerrain t = g.AddComponent<LPPTerrain>();
		// a map low on its left half (under the sea), high on its right
		Texture2D tex = new Texture2D(2, 1);
		// Clamp keeps samples between the two pixels from wrapping across the edges.
		tex.wrapMode = TextureWrapMode.Clamp;
		tex.SetPixel(0, 0, new Color(0, 0, 0, 0.05f));
		tex.SetPixel(1, 0, new Color(0, 0, 0, 0.6f));
		t.heightMap = new GameObject("H").AddComponent<HeightMap>();
		t.heightMap.heightMap = tex;
		t.heightMapRect = new Rect(0, 0, 1, 1);
		// Size 10 over detail 4 gives 2.5-unit cells, the step OnGrid checks below.
		t.size = 10;
		Gradient grey = new Gradient();
		grey.SetKeys(new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.white, 1) }, new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
		// Amplitude 10 turns alpha into height: 0.05 gives 0.5 and 0.6 gives 6, the only two y
		// values allowed; seaLevel 0.1 puts the water at local height 1.
		LPPTerrainAttributes at = t.attributes = new LPPTerrainAttributes { detail = 4, amplitude = 10, layers = 4, randomColorOffset = 0, colorGradient = grey,
			cliffColor = Color.red, cliffAngleCutoff = 0.5f, waterPrefab = Prefabs.Water(), generateWater = true, seaLevel = 0.1f, seaFloorCutOut = true };
		int told = 0;
		t.MeshWasUpdated += () => told++;
		t.GenerateTerrain();
		Mesh m = f.sharedMesh;
		Vector3[] v = m.vertices;
		Assert.Equal(1, told);
		Assert.Same(m, col.sharedMesh);
		Assert.All(v, p => Assert.Contains(p.y, new[] { 0.5f, 6f }));
		// Fewer than the 108 vertices a full 4 by 4 grid makes, so the cut-out removed faces.
		Assert.True(v.Length < 3 * 36);
		// the sea-floor cut-out: no land face lies wholly under the sea
		for (int i = 0; i < v.Length; i += 3) Assert.Equal(6f, Mathf.Max(v[i].y, v[i + 1].y, v[i + 2].y));
		for (int i = 0; i < v.Length; i++) {
			Color c = m.colors[i];
			// With randomColorOffset 0, flat faces take the grey gradient at height over
			// amplitude, so y 6 reads green 0.6; faces at or below the 0.5 cliff cutoff lean red.
			if (m.normals[i].y > 0.99f) Assert.Equal(v[i].y / 10, c.g, 3);
			else if (m.normals[i].y <= 0.5f) Assert.True(c.r > c.g);
		}
		Water w = g.GetComponentInChildren<Water>();
		// 100 + 0.1 * 10 = 101 in world space, while the water's own mesh stays flat at local 0.
		Assert.Equal(101f, w.transform.position.y, 3);
		Assert.Equal(101f, t.SeaLevel, 3);
		Assert.All(w.GetMesh().vertices, p => Assert.Equal(0, p.y));
		// Passing true on the low left half reads the sea's 101 instead of the land's 100.5; the
		// right half's land at 106 is above the sea and is returned either way.
		Assert.Equal(100.5f, t.GetHeightAt(-4, 0, false), 3);
		Assert.Equal(101f, t.GetHeightAt(-4, 0, true), 3);
		Assert.Equal(106f, t.GetHeightAt(4, 0, true), 3);
		Assert.True(OnGrid(v, 2.5f));
		// stratified: 0.6 snaps down to its layer at 0.5; no cut-out keeps all faces
		at.stratification = true;
		at.seaFloorCutOut = false;
		t.GenerateTerrain();
		// Without the cut-out all 3 * (2 * 4 * 4 + 4) = 108 vertices remain, the same count as the
		// flat grid.
		Assert.Equal(3 * (2 * 4 * 4 + 4), m.vertexCount);
		Assert.Equal(5f, m.vertices.Max(p => p.y), 3);
		// Irregularity moves points off the 2.5-unit grid lines.
		at.irregularity = 0.5f;
		t.GenerateTerrain();
		Assert.False(OnGrid(m.vertices, 2.5f));
		t.chunks = 0;
		t.GenerateTerrain();
		Assert.Equal(3, told);
		// Clearing drops both shared meshes and removes the water child.
		t.ClearTerrain();
		Assert.Null(f.sharedMesh);
		Assert.Null(col.sharedMesh);
		Assert.Null(g.GetComponentInChildren<Water>());
	}

	[Fact]
	public void GridMeshIsAFlatColouredGrid() {
		Load("Fly");
		Water ocean = Find<Water>("Ocean");
		// 3 * (2 * 20 * 20 + 20) vertices: each triangle has its own three vertices and its own
		// colour.
		Assert.Equal(3 * (2 * 20 * 20 + 20), ocean.GetMesh().vertexCount);
		Assert.All(ocean.GetMesh().colors, c => Assert.Equal(ocean.waterColor, c));
		foreach (float irr in new[] { 0f, 0.5f }) {
			// Ten units across in four cells gives 2.5-unit steps; with no irregularity the points
			// lie on that grid and span exactly 10 by 10.
			Mesh g = LPPTerrainUtilities.BuildGridMesh(10, 4, irr, Color.red, Vector3.zero);
			Assert.Equal(3 * 36, g.vertexCount);
			Assert.All(g.vertices, p => Assert.Equal(0, p.y));
			Assert.All(g.normals, n => Assert.Equal(Vector3.up, n));
			Assert.All(g.colors, c => Assert.Equal(Color.red, c));
			Assert.Equal(irr == 0, OnGrid(g.vertices, 2.5f));
			if (irr == 0) Assert.Equal(new Vector3(10, 0, 10), g.bounds.size);
		}
	}

	[Fact]
	public void FollowingTerrainRebuildsOncePastRedrawDistance() {
		Load("Fly");
		Mesh m = Find<MeshFilter>("DynamicTerrain").sharedMesh;
		Transform pig = GameObject.Find("Pig").transform;
		// At z 40 the mesh stays centred at 0, so that distance does not trigger a rebuild; at 60
		// it is rebuilt around the pig.
		pig.position = new Vector3(0, 0, 40);
		Player.Frames(1);
		Assert.Equal(0, m.bounds.center.z, 1);
		pig.position = new Vector3(0, 0, 60);
		Player.Frames(1);
		Assert.Equal(60, m.bounds.center.z, 1);
		// each point the next build shares with this one keeps its height
		Vector3[] before = m.vertices;
		// At 135 the new build still overlaps the last; points are matched by x and z, and
		// requiring over 100 matches keeps the height check from passing with none.
		pig.position = new Vector3(0, 0, 135);
		Player.Frames(1);
		Vector3[] after = m.vertices;
		int shared = 0;
		foreach (Vector3 v in after)
			foreach (Vector3 w in before.Where(w => Mathf.Abs(w.x - v.x) < 1e-3f && Mathf.Abs(w.z - v.z) < 1e-3f)) {
				Assert.Equal(w.y, v.y, 3);
				shared++;
			}
		Assert.True(shared > 100);
	}

	[Fact]
	public void PartFormatsReadBack() {
		// under a culture that writes decimal commas too
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		Load("Build");
		PartsDirectory d = Find<PartsDirectory>("PartsDirectory");
		// Each part is a fresh prefab instance, so a copy starts at prefab values and the first
		// assertion shows the changed settings differ from them.
		System.Func<string, SerializableComponent> make = n => ((Transform)Object.Instantiate(d.GetPrefabFromName(n))).GetComponent<SerializableComponent>();
		AxisResponse ax = (AxisResponse)make("Engine");
		ax.rollResponse = -1; ax.yawResponse = 0.25f;
		ControlSurfaceSerializer cs = (ControlSurfaceSerializer)make("Aileron");
		ControlSurface surface = cs.GetComponentInChildren<ControlSurface>();
		surface.maxControlDeflection = 12; surface.fineControlDeflection = 2.5f;
		DetachOnKeyPress dk = (DetachOnKeyPress)make("Detacher");
		dk.keyCodes[3] = dk.keyCodes[9] = true;
		HingedPart hp = (HingedPart)make("Hinge");
		hp.keys[0] = 1; hp.keys[2] = -1;
		foreach (SerializableComponent s in new SerializableComponent[] { ax, cs, dk, hp }) {
			// Instances are named with (Clone); stripping it gives the prefab name for the copy.
			SerializableComponent copy = make(s.name.Replace("(Clone)", ""));
			Assert.NotEqual(s.Serialize(), copy.Serialize());
			// Deserialize returns true on success, and the strings must match exactly after the
			// round trip.
			Assert.True(copy.Deserialize(s.Serialize(), null));
			Assert.Equal(s.Serialize(), copy.Serialize());
		}
		// error paths: empty limits give 30 and 5, unparsable values 0, short key lists leave the rest
		cs.Deserialize("", null);
		Assert.Equal(new[] { 30f, 5f }, new[] { surface.maxControlDeflection, surface.fineControlDeflection });
		ax.Deserialize("x,1,2,3", null);
		// x fails and becomes 0 while the other three values still load, so each field is parsed
		// on its own.
		Assert.Equal(new[] { 0, 1, 2, 3f }, new[] { ax.throttleResponse, ax.rollResponse, ax.pitchResponse, ax.yawResponse });
		hp.Deserialize("q", null);
		// The unparsable first key becomes 0, while index 2, set to -1 earlier, is left as it was.
		Assert.Equal(new[] { 0, 0, -1 }, hp.keys.Take(3));
		dk.Deserialize("True", null);
		// One True sets index 0 and leaves index 3, set earlier, untouched.
		Assert.True(dk.keyCodes[0] && dk.keyCodes[3]);
		// A bare Strut on a new object returns false for this input.
		Assert.False(new GameObject("S").AddComponent<Strut>().Deserialize("1,2,3", null));
	}

	[Fact]
	public void StrutLastsFromBuildToFly() {
		// Under de-DE the saved anchors must still read back exactly in Fly.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		Load("Build");
		// A wing one unit to the pig's side gives the strut a second body.
		PlacePart("Wing", new Vector3(1, 0, 0));
		Transform pig = GameObject.Find("Pig").transform;
		Transform wing = pig.GetComponentInChildren<Lift>().transform;
		Find<StrutButton>("Strut Button").ButtonPressed();
		Player.Frames(2);
		// The first click on the pig and the second at 4 units along the wing's local z set the
		// two ends.
		Player.PointAt(pig.position + Vector3.up);
		Player.Frames(1);
		Player.Click();
		Player.PointAt(wing.TransformPoint(new Vector3(0, 0, 4)));
		Player.Frames(1);
		Player.Click();
		Strut s = pig.GetComponentInChildren<Strut>();
		Assert.Same(wing.rigidbody, s.body2);
		Vector3 a1 = s.anchor1, a2 = s.anchor2;
		Assert.NotEqual(a1, a2);
		Find<LoadScene>("Fly Button").LoadSceneByName("Fly");
		Player.Frames(2);
		// The craft is loaded anew in Fly, so both anchors must match and both bodies must be
		// bound to the new pig and wing.
		Strut f = Object.FindObjectOfType<Strut>();
		Assert.Equal(a1, f.anchor1);
		Assert.Equal(a2, f.anchor2);
		Assert.Same(GameObject.Find("Pig").rigidbody, f.body1);
		Assert.Same(Object.FindObjectOfType<Lift>().rigidbody, f.body2);
	}
}
