/*
 * Builds the game's prefabs in code and caches them in static fields, so the Build and Fly scenes
 * get the same objects every time they ask. Parts() builds each part on top of Part(), which adds
 * a mesh, a matching box collider, SerializablePart, a kinematic body and a joint. It then adds
 * the part's own behaviours and registers the result through Info(). The strut is cached in its
 * own field. The other single prefabs go through Asset(), which makes each one on first request
 * and stores it by name. Model() and Cube() supply every visible shape, and Sound() supplies the
 * audio sources.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's prefabs as blank placeholders: a cube mesh and a box collider where a model would be.
/// Made once, inside a scene's build, and kept as assets across scene loads.
/// </summary>
public static class Prefabs {

	/// <summary>
	/// Shared by every model and part made here, and handed to Scenes' part placer and terrain as
	/// their default material.
	/// </summary>
	public static Material defaultMaterial = new Material(Shader.Find("Diffuse"));
	/// <summary>
	/// Null until the first Parts() call; after that, every call returns this same array.
	/// </summary>
	static PartInfo[] parts;
	static Transform strut;
	/// <summary>
	/// Holds prefabs made through Asset(), keyed by the name passed in. A name is made only once,
	/// so later calls return the first transform even across scene loads.
	/// </summary>
	static readonly Dictionary<string, Transform> others = new Dictionary<string, Transform>();

	public static Mesh Cube(Vector3 size, Vector3 center) {
		Mesh mesh = new Mesh();
		// h holds the half-extents, so each corner is center plus or minus h on each axis.
		Vector3 h = size * 0.5f;
		Vector3[] v = new Vector3[8];
		// Bits 0, 1 and 2 of i choose +x, +y and +z. For example, i = 5 (binary 101) gives center
		// + (h.x, -h.y, h.z).
		for (int i = 0; i < 8; i++)
			v[i] = center + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z);
		mesh.vertices = v;
		// There are 36 indices: two triangles for each of the six faces, all drawing on the eight
		// shared corners.
		mesh.triangles = new int[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
		// The faces share their eight vertices, so the normals are averaged over the three faces
		// that meet at each corner.
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		return mesh;
	}

	/// <summary>A blank model: a cube mesh with a renderer, under parent at localPosition.</summary>
	public static GameObject Model(string name, Vector3 size, Transform parent, Vector3 localPosition) {
		GameObject g = new GameObject(name);
		// The mesh is centred on the object's origin, so localPosition places the middle of the
		// cube.
		g.AddComponent<MeshFilter>().sharedMesh = Cube(size, Vector3.zero);
		g.AddComponent<MeshRenderer>().sharedMaterial = defaultMaterial;
		// With no parent, the object stays wherever new objects start, and the caller moves it.
		// Fly does this for the runway and the barn roof.
		if (parent != null) {
			g.transform.parent = parent;
			g.transform.localPosition = localPosition;
			g.transform.localRotation = Quaternion.identity;
		}
		return g;
	}

	public static AudioSource Sound(GameObject g, float seconds, bool loop) {
		AudioSource s = g.AddComponent<AudioSource>();
		// The sample count is seconds times the 44100 Hz rate, cut to an int. For example, 2 s
		// gives 88200 mono samples.
		s.clip = AudioClip.Create(g.name, (int)(seconds * 44100), 1, 44100, false);
		s.loop = loop;
		// The source only plays when told to. Splash turns playOnAwake back on for its jingle.
		s.playOnAwake = false;
		return s;
	}

	/// <summary>A part's root: SerializablePart, a kinematic body, a joint, a box collider and its model.
	/// It stays on Default, off the placing ray's layers, so a held copy is never hit by the ray that
	/// places it; PartPlacer puts it on PlacedPart once placed.</summary>
	static GameObject Part(string name, Vector3 size, Vector3 center, float mass, params Vector3[] attachmentPoints) {
		GameObject g = new GameObject(name);
		// The mesh and the box get the same size and center, so the collider covers exactly the
		// cube that is drawn.
		g.AddComponent<MeshFilter>().sharedMesh = Cube(size, center);
		g.AddComponent<MeshRenderer>().sharedMaterial = defaultMaterial;
		BoxCollider box = g.AddComponent<BoxCollider>();
		box.size = size;
		box.center = center;
		SerializablePart sPart = g.AddComponent<SerializablePart>();
		sPart.nameString = name;
		// A part given no attachment points still gets one, at its origin.
		sPart.attachmentPoints = attachmentPoints.Length > 0 ? attachmentPoints : new Vector3[] { Vector3.zero };
		Rigidbody body = g.AddComponent<Rigidbody>();
		// A kinematic body is not moved by gravity or collisions, so the part stays where it is
		// put.
		body.isKinematic = true;
		body.mass = mass;
		g.AddComponent<ConfigurableJoint>();
		return g;
	}

	static PartInfo Info(GameObject prefab, PartCategory category, string toolTip) {
		// The prefab becomes an asset before it is wrapped. The PartInfo takes the prefab's name,
		// which Scenes turns into buttons such as "Wing Button".
		PlayerLoop.MakeAsset(prefab);
		return new PartInfo { name = prefab.name, toolTip = toolTip, prefab = prefab.transform, category = category };
	}

	static Transform Asset(string name, System.Func<GameObject> make) {
		// make() runs only when the name is missing. A second call with the same name does not
		// build anything and returns the stored transform.
		if (!others.ContainsKey(name)) others[name] = PlayerLoop.MakeAsset(make()).transform;
		return others[name];
	}

	/// <summary>One prefab per kind of part.</summary>
	public static PartInfo[] Parts() {
		// The first call builds and caches the prefabs, so the Build and Fly scenes share one set.
		if (parts != null) return parts;
		List<PartInfo> list = new List<PartInfo>();

		// The wing's surface faces down, so a wing tipped up along its span (Shift+E while placing)
		// meets the air from below and lifts.
		GameObject wing = Part("Wing", new Vector3(2f, 0.1f, 6f), new Vector3(0, 0, 3f), 0.2f, Vector3.zero, new Vector3(0, 0, 6f));
		GameObject surface = new GameObject("Surface");
		surface.transform.parent = wing.transform;
		surface.transform.localPosition = new Vector3(0, 0, 3f);
		surface.transform.localRotation = Quaternion.Euler(180f, 0, 0);
		AerodynamicSurface aero = surface.AddComponent<AerodynamicSurface>();
		// Half-extents of 3 and 1 give 6 by 2, the same as the box's length and width. The surface
		// sits at mid-span, z 3.
		aero.halfWidth = 3f;
		aero.halfDepth = 1f;
		wing.AddComponent<Lift>();
		list.Add(Info(wing, PartCategory.Structural, "Lifts the craft"));

		list.Add(Info(ControlSurfacePart("Aileron", "Roll", true, false), PartCategory.ControlSurface, "Rolls the craft"));
		list.Add(Info(ControlSurfacePart("Elevator", "Pitch", false, true), PartCategory.ControlSurface, "Pitches the craft"));

		// The box runs from z 0 to 1, with its only attachment point at the back face.
		GameObject engine = Part("Engine", new Vector3(0.6f, 0.6f, 1f), new Vector3(0, 0, 0.5f), 0.3f, Vector3.zero);
		AxisResponse response = engine.AddComponent<AxisResponse>();
		// The response starts at 0.5. Program later raises it to 1 through the engine's context
		// menu.
		response.min = -1;
		response.max = 1;
		response.throttleResponse = 0.5f;
		engine.AddComponent<Thrust>().force = 60f;
		GameObject sound = new GameObject("Sound");
		sound.transform.parent = engine.transform;
		AudioController audio = sound.AddComponent<AudioController>();
		// Both clips are 2 s long and loop. The controller is given one for idle and one for full
		// throttle.
		audio.idle = Sound(sound, 2f, true);
		audio.fullThrottle = Sound(sound, 2f, true);
		// The exhaust sits just behind the box's back face, at z -0.2.
		GameObject exhaust = Model("Exhaust", Vector3.one * 0.3f, engine.transform, new Vector3(0, 0, -0.2f));
		exhaust.AddComponent<ParticleSystem>();
		LerpParticlesWithThrottle lerp = exhaust.AddComponent<LerpParticlesWithThrottle>();
		lerp.minLifetime = 0.1f;
		lerp.maxLifetime = 1f;
		GameObject blocker = new GameObject("Blocker");
		blocker.tag = "AttachmentBlocker";
		blocker.transform.parent = engine.transform;
		// The blocker sits on the front face, z 1. This is the far end from the part's attachment
		// point.
		blocker.transform.localPosition = new Vector3(0, 0, 1f);
		list.Add(Info(engine, PartCategory.Engine, "Pushes the craft along its nose"));

		GameObject wheel = Part("Wheel", new Vector3(0.3f, 0.3f, 0.3f), Vector3.zero, 0.2f, Vector3.zero);
		GameObject wheelCollider = new GameObject("WheelCollider");
		wheelCollider.transform.parent = wheel.transform;
		// The collider and the tyre share the point 0.6 ahead of the root. The tyre's height and
		// depth of 1 equal the collider's diameter, twice the 0.5 radius.
		wheelCollider.transform.localPosition = new Vector3(0, 0, 0.6f);
		WheelCollider col = wheelCollider.AddComponent<WheelCollider>();
		col.radius = 0.5f;
		wheelCollider.AddComponent<WheelColliderOrientator>();
		GameObject tyre = Model("Tyre", new Vector3(0.3f, 1f, 1f), wheel.transform, new Vector3(0, 0, 0.6f));
		tyre.AddComponent<WheelAnimator>().col = col;
		list.Add(Info(wheel, PartCategory.Wheels, "Rolls and brakes with B"));

		GameObject detacher = Part("Detacher", new Vector3(0.5f, 0.5f, 0.5f), new Vector3(0, 0, 0.25f), 0.2f, Vector3.zero);
		detacher.AddComponent<DetachOnKeyPress>();
		list.Add(Info(detacher, PartCategory.Misc, "Lets go on its number key"));

		GameObject parachute = Part("Parachute", new Vector3(0.6f, 0.6f, 0.6f), new Vector3(0, 0, 0.3f), 0.2f, Vector3.zero);
		// The parachute takes a number key like the detacher, but detach is off.
		parachute.AddComponent<DetachOnKeyPress>().detach = false;
		Parachute chute = parachute.AddComponent<Parachute>();
		chute.parachuteModel = Model("Canopy", new Vector3(1f, 0.2f, 1f), parachute.transform, new Vector3(0, 0, 2f)).transform;
		// The canopy starts inactive, so it stays hidden until Parachute shows it.
		chute.parachuteModel.gameObject.SetActive(false);
		chute.maxParachuteScale = new Vector3(4f, 4f, 4f);
		chute.deploymentDelay = 0.5f;
		chute.deploymentTime = 1f;
		chute.parachuteDrag = 3f;
		list.Add(Info(parachute, PartCategory.Misc, "Opens on its number key"));

		GameObject hinge = Part("Hinge", new Vector3(0.4f, 0.4f, 0.8f), new Vector3(0, 0, 0.4f), 0.2f, Vector3.zero);
		hinge.AddComponent<HingedPart>();
		list.Add(Info(hinge, PartCategory.Misc, "Turns on its number keys"));

		GameObject floater = Part("Float", new Vector3(1f, 0.6f, 1f), new Vector3(0, 0, 0.5f), 0.2f, Vector3.zero);
		Bouyancy bouyancy = floater.AddComponent<Bouyancy>();
		GameObject floatPoint = new GameObject("FloatPoint");
		floatPoint.transform.parent = floater.transform;
		// The single float point is at z 0.5, the middle of the box.
		floatPoint.transform.localPosition = new Vector3(0, 0, 0.5f);
		bouyancy.floats = new Transform[] { floatPoint.transform };
		bouyancy.volume = 2f;
		GameObject splash = new GameObject("Splash");
		splash.transform.parent = floater.transform;
		// The splash particles do not start when the part wakes.
		splash.AddComponent<ParticleSystem>().playOnAwake = false;
		splash.AddComponent<ParticlesOnSubmerged>();
		list.Add(Info(floater, PartCategory.Misc, "Floats on water"));

		GameObject bomb = Part("Bomb", new Vector3(0.5f, 0.5f, 0.8f), new Vector3(0, 0, 0.4f), 0.3f, Vector3.zero);
		CombustiblePart combustible = bomb.AddComponent<CombustiblePart>();
		combustible.relativeVelocityLimit = 5f;
		combustible.explosionForce = 300f;
		combustible.explosionRadius = 6f;
		list.Add(Info(bomb, PartCategory.Misc, "Explodes when hit hard"));

		GameObject grabber = Part("Grabber", new Vector3(0.5f, 0.5f, 0.5f), new Vector3(0, 0, 0.25f), 0.2f, Vector3.zero);
		grabber.AddComponent<AttachJointOnCollision>();
		list.Add(Info(grabber, PartCategory.Misc, "Sticks to what it hits"));

		// The array is cached here, so the list is never built twice.
		parts = list.ToArray();
		return parts;
	}

	static GameObject ControlSurfacePart(string name, string axis, bool aileron, bool elevator) {
		// The root box runs from z 0 to 0.5. The flap is placed at its far edge and carries the
		// ControlSurface, while the serializer stays on the root.
		GameObject part = Part(name, new Vector3(1f, 0.1f, 0.5f), new Vector3(0, 0, 0.25f), 0.1f, Vector3.zero);
		part.AddComponent<ControlSurfaceSerializer>();
		GameObject flap = Model("Flap", new Vector3(1f, 0.05f, 0.5f), part.transform, new Vector3(0, 0, 0.5f));
		ControlSurface surface = flap.AddComponent<ControlSurface>();
		surface.axis = axis;
		surface.aileron = aileron;
		surface.elevator = elevator;
		return part;
	}

	/// <summary>
	/// The strut is kept out of the parts list and gets its own cache field. Unlike the parts, it
	/// is moved onto the "Strut" layer.
	/// </summary>
	public static Transform Strut() {
		if (strut != null) return strut;
		GameObject g = Part("Strut", new Vector3(0.15f, 0.15f, 1f), Vector3.zero, 0.1f, Vector3.zero);
		g.layer = LayerMask.NameToLayer("Strut");
		g.AddComponent<Strut>();
		strut = PlayerLoop.MakeAsset(g).transform;
		return strut;
	}

	public static Transform AttachmentPoint() {
		return Asset("AttachmentPoint", () => {
			GameObject g = Model("AttachmentPoint", Vector3.one * 0.2f, null, Vector3.zero);
			// Ignore Raycast keeps these markers out of raycasts that use the default layers.
			g.layer = LayerMask.NameToLayer("Ignore Raycast");
			return g;
		});
	}

	public static Transform LoadBuildMenuItem() {
		return Asset("LoadBuildMenuItem", () => {
			GameObject row = new GameObject("LoadBuildMenuItem", typeof(RectTransform));
			GameObject label = new GameObject("Text", typeof(RectTransform));
			label.transform.parent = row.transform;
			// The row's component gets the Text of its child label as its button text.
			row.AddComponent<LoadBuildMenuItem>().buttonText = label.AddComponent<UnityEngine.UI.Text>();
			return row;
		});
	}

	public static Transform Water() {
		return Asset("Water", () => {
			GameObject g = new GameObject("Water");
			g.AddComponent<MeshFilter>();
			g.AddComponent<MeshRenderer>().sharedMaterial = defaultMaterial;
			g.AddComponent<Water>();
			return g;
		});
	}

	public static Transform Tree() {
		return Asset("Tree", () => Model("Tree", new Vector3(0.5f, 2f, 0.5f), null, Vector3.zero));
	}

	public static Transform Cloud() {
		return Asset("Cloud", () => {
			GameObject g = Model("Cloud", new Vector3(30f, 10f, 30f), null, Vector3.zero);
			BoxCollider box = g.AddComponent<BoxCollider>();
			box.size = new Vector3(30f, 10f, 30f);
			// As a trigger, the cloud reports overlaps but stops nothing. The box matches the
			// model's 30 by 10 by 30 size.
			box.isTrigger = true;
			return g;
		});
	}

	public static Transform Explosion() {
		return Asset("Explosion", () => {
			GameObject g = new GameObject("Explosion");
			// The particle system does not play on wake, so each instance waits until it is told
			// to play.
			g.AddComponent<ParticleSystem>().playOnAwake = false;
			return g;
		});
	}
}
