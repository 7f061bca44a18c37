/*
 * Registers the three scene builders with PlayerLoop under their names. Each builder creates its
 * scene's objects in code and wires their fields and listeners. Build and Fly both put the pig at
 * (0, 2, 0) with a CraftSerializer and a PartsDirectory filled from Prefabs' cached prefabs.
 * Build's serializer saves the craft when a scene is about to load, and Fly's loads it on Start.
 * Splash plays a 3 s jingle and hands over through LoadSceneAfterAudio. Small helpers make the
 * canvas groups, sliders, toggle rows and labels the menus share.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// The host's scenes, Splash (index 0), Build and Fly, built in code as Unity would load them:
/// fields first, then the scene is loaded and its objects get their messages.
/// </summary>
public static class Scenes {

	public static void Register() {
		// These names are the keys PlayerLoop.LoadScene and the LoadScene buttons use.
		// Player.Start calls this before loading its first scene.
		PlayerLoop.RegisterScene("Splash", Splash);
		PlayerLoop.RegisterScene("Build", Build);
		PlayerLoop.RegisterScene("Fly", Fly);
	}

	static void Splash() {
		GameObject splash = new GameObject("Splash");
		AudioSource jingle = Prefabs.Sound(splash, 3f, false);
		// Sound() leaves playOnAwake off, so it is turned on here to start the jingle as soon as
		// the scene loads.
		jingle.playOnAwake = true;
		splash.AddComponent<LoadSceneAfterAudio>();
	}

	static GameObject Pig(Vector3 position) {
		GameObject pig = new GameObject("Pig");
		// "Root" is one of the layers the placer can place on and the context menu can click. The
		// model below shares it, because it carries the collider that rays hit.
		pig.layer = LayerMask.NameToLayer("Root");
		pig.transform.position = position;
		// The body starts kinematic, so the pig hangs still at its position. Fly's serializer is
		// told to make the craft non-kinematic on Start.
		pig.AddComponent<Rigidbody>().isKinematic = true;
		GameObject model = Prefabs.Model("PigModel", new Vector3(2f, 2f, 3f), pig.transform, Vector3.zero);
		model.tag = "Pig";
		model.layer = pig.layer;
		// The collider matches the 2 by 2 by 3 model. It sits on the tagged child, not on the
		// root.
		model.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 3f);
		return pig;
	}

	/// <summary>The camera tagged MainCamera, distance behind its rig, looking along the rig's forward.</summary>
	static GameObject MainCamera(Transform rig, float distance) {
		GameObject cam = new GameObject("Main Camera");
		// The tag is what makes this camera Camera.main. Player.PointAt relies on it.
		cam.tag = "MainCamera";
		cam.transform.parent = rig;
		// With an identity local rotation and a negative local z, the camera sits on the rig's
		// back axis and faces the rig's origin.
		cam.transform.localPosition = new Vector3(0, 0, -distance);
		cam.transform.localRotation = Quaternion.identity;
		cam.AddComponent<Camera>();
		return cam;
	}

	static PartsDirectory Directory() {
		// Each scene gets its own directory object, but the parts and the strut are the same
		// cached prefabs every time.
		PartsDirectory directory = new GameObject("PartsDirectory").AddComponent<PartsDirectory>();
		directory.parts = Prefabs.Parts();
		directory.strutPrefab = Prefabs.Strut();
		return directory;
	}

	static CanvasGroup Group(string name, float alpha) {
		CanvasGroup group = new GameObject(name, typeof(RectTransform)).AddComponent<CanvasGroup>();
		group.alpha = alpha;
		// A hidden group (alpha 0) neither takes input nor blocks raycasts, and a visible one does
		// both. Program checks alpha == 1 to tell that a menu is open.
		group.interactable = group.blocksRaycasts = alpha > 0;
		return group;
	}

	static Slider Slider(string name, float min, float max, float value, Transform parent) {
		GameObject g = new GameObject(name, typeof(RectTransform));
		g.transform.parent = parent;
		Slider s = g.AddComponent<Slider>();
		s.maxValue = max;
		s.minValue = min;
		// The value is set after the range, so it is clamped to the new range and not to the
		// default 0 to 1. For example, 30 on Max Deflection would otherwise become 1.
		s.value = value;
		return s;
	}

	static Toggle[] Toggles(string name, Transform parent, System.Action changed) {
		// Each call makes ten toggles, named with the indices 0 to 9, such as "Detach Key 0".
		Toggle[] toggles = new Toggle[10];
		for (int i = 0; i < toggles.Length; i++) {
			GameObject g = new GameObject(name + " " + i, typeof(RectTransform));
			g.transform.parent = parent;
			toggles[i] = g.AddComponent<Toggle>();
			// The toggle's bool is discarded. Every change, on or off, calls the same handler.
			toggles[i].onValueChanged.AddListener(v => changed());
		}
		return toggles;
	}

	static Text Label(string name) {
		return new GameObject(name, typeof(RectTransform)).AddComponent<Text>();
	}

	static void Build() {
		GameObject pig = Pig(new Vector3(0, 2f, 0));
		CraftSerializer craft = pig.AddComponent<CraftSerializer>();
		// The serializer loads the saved craft on Start and saves it before the next scene loads,
		// so the craft reaches Fly.
		craft.deserializeOnStart = true;
		craft.serializeOnWillLoadScene = true;
		PartsDirectory directory = Directory();
		craft.directory = directory;

		// The rig looks at the pig's right side, front and top from above and behind its right.
		GameObject rig = new GameObject("BuildCameraRig");
		rig.transform.position = pig.transform.position;
		rig.transform.rotation = Quaternion.Euler(25f, 215f, 0);
		rig.AddComponent<BuildCameraController>().translationSpeed = 10f;
		// With the rig pitched down 25 degrees and turned 215 degrees, a camera 15 back ends up at
		// about (7.8, 6.3, 11.1) from the pig.
		MainCamera(rig.transform, 15f);

		// UI selection and input events go through this EventSystem.
		new GameObject("EventSystem").AddComponent<EventSystem>();

		// The parts menu: a button per part, and the strut button.
		foreach (PartInfo info in directory.parts) {
			// Buttons are named from the part names, such as "Wing Button" and "Engine Button".
			// Program finds them by these names.
			new GameObject(info.name + " Button", typeof(RectTransform)).AddComponent<PartsMenuItem>().partInfo = info;
		}
		new GameObject("Strut Button", typeof(RectTransform)).AddComponent<StrutButton>();

		PartPlacer placer = new GameObject("PartPlacer").AddComponent<PartPlacer>();
		// Parts can attach to the pig or to placed parts. Only placed parts can be picked up
		// again, so the pig itself can never be picked.
		placer.placableSurfaceLayers = LayerMask.GetMask("Root", "PlacedPart");
		placer.pickableSurfaceLayers = LayerMask.GetMask("PlacedPart");
		placer.directory = directory;
		placer.rootTrans = pig.transform;
		placer.symmetryToggle = new GameObject("Symmetry Toggle", typeof(RectTransform)).AddComponent<Toggle>();
		// The toggle only reaches the placer through this listener. Program sets isOn, and the
		// placer's symmetryMode follows.
		placer.symmetryToggle.onValueChanged.AddListener(on => placer.symmetryMode = on);
		placer.defaultMaterial = Prefabs.defaultMaterial;
		placer.placingMaterial = new Material(Shader.Find("Placing"));
		placer.validColor = Color.green;
		placer.invalidColor = Color.red;
		placer.attachmentPointPrefab = Prefabs.AttachmentPoint();
		placer.unselectedAttachMaterial = new Material(Shader.Find("Unselected"));
		placer.selectedAttachMaterial = new Material(Shader.Find("Selected"));

		ContextMenus();
		SettingsMenu();

		// The load menu starts hidden. Its own CanvasGroup is handed to it, and its item list sits
		// under a child RectTransform.
		LoadBuildMenuController load = Group("LoadBuildMenu", 0).gameObject.AddComponent<LoadBuildMenuController>();
		load.canvasGroup = load.GetComponent<CanvasGroup>();
		load.itemParent = (RectTransform)new GameObject("LoadBuildItems", typeof(RectTransform)).transform;
		load.itemParent.parent = load.transform;
		// The cast works because the LoadBuildMenuItem prefab is made with a RectTransform.
		load.menuItemPrefab = (RectTransform)Prefabs.LoadBuildMenuItem();

		SaveBuildMenuController save = Group("SaveBuildMenu", 0).gameObject.AddComponent<SaveBuildMenuController>();
		save.canvasGroup = save.GetComponent<CanvasGroup>();
		save.nameField = new GameObject("BuildName", typeof(RectTransform)).AddComponent<InputField>();

		// SaveBuild and LoadBuild work on this craft, the pig's serializer.
		new GameObject("BuildsDirectory").AddComponent<BuildsDirectory>().craft = craft;
		new GameObject("MuteController").AddComponent<MuteController>();
		// Program loads Fly by calling LoadSceneByName on this button.
		new GameObject("Fly Button").AddComponent<LoadScene>();
	}

	static void ContextMenus() {
		GameObject menu = new GameObject("ContextMenu", typeof(RectTransform));
		ContextMenuController context = menu.AddComponent<ContextMenuController>();
		// Program's right click holds the button for one frame, which is well inside this 0.3 s
		// window.
		context.maxClickInterval = 0.3f;
		context.clickableLayers = LayerMask.GetMask("Root", "PlacedPart");

		context.axisGroup = Group("AxisMenu", 0);
		Transform axis = context.axisGroup.transform;
		context.throttleSlider = Slider("Throttle", -1, 1, 0, axis);
		context.rollSlider = Slider("Roll", -1, 1, 0, axis);
		context.pitchSlider = Slider("Pitch", -1, 1, 0, axis);
		context.yawSlider = Slider("Yaw", -1, 1, 0, axis);
		// Each of the four axis sliders, running from -1 to 1 and starting at 0, calls the same
		// handler. Program sets the throttle slider to 1 and then reads the engine's response.
		foreach (Slider s in new Slider[] { context.throttleSlider, context.rollSlider, context.pitchSlider, context.yawSlider })
			s.onValueChanged.AddListener(v => context.AxisResponseValuesChanged());

		context.detachGroup = Group("DetachMenu", 0);
		context.detachKeyToggles = Toggles("Detach Key", context.detachGroup.transform, context.DetachInputValueChanged);

		context.controlDeflectionGroup = Group("DeflectionMenu", 0);
		// The maximum runs from 0 to 45 and starts at 30. The fine value runs from 0 to 15 and
		// starts at 5.
		context.maxDeflectionSlider = Slider("Max Deflection", 0, 45, 30, context.controlDeflectionGroup.transform);
		context.minDeflectionSlider = Slider("Fine Deflection", 0, 15, 5, context.controlDeflectionGroup.transform);
		context.maxDeflectionSlider.onValueChanged.AddListener(v => context.ControlDeflectionValuesChanged());
		context.minDeflectionSlider.onValueChanged.AddListener(v => context.ControlDeflectionValuesChanged());

		context.hingeKeyGroup = Group("HingeMenu", 0);
		context.positiveKeyToggles = Toggles("Hinge Plus", context.hingeKeyGroup.transform, context.HingeKeyValuesChanged);
		// This makes two rows of ten toggles, one for the plus keys and one for the minus keys,
		// with both rows reporting to one handler.
		context.negativeKeyToggles = Toggles("Hinge Minus", context.hingeKeyGroup.transform, context.HingeKeyValuesChanged);
	}

	static void SettingsMenu() {
		// The fields are made first, outside the menu, so their mirrors wake before the menu's
		// Awake moves the sliders to the saved values.
		GameObject[] fields = { new GameObject("Mouse Sensitivity Field", typeof(RectTransform)), new GameObject("Zoom Sensitivity Field", typeof(RectTransform)) };
		CanvasGroup group = Group("BuildMenu", 0);
		BuildMenuController menu = group.gameObject.AddComponent<BuildMenuController>();
		// The quit button's group is the only one made visible.
		menu.quitGroup = Group("QuitButton", 1);
		// The sliders start at 200 and 100. Their ranges come from MouseSensitivity's limits.
		menu.mouseSlider = Slider("Mouse Sensitivity", MouseSensitivity.minMouse, MouseSensitivity.maxMouse, 200, group.transform);
		menu.zoomSlider = Slider("Zoom Sensitivity", MouseSensitivity.minZoom, MouseSensitivity.maxZoom, 100, group.transform);
		for (int i = 0; i < fields.Length; i++) {
			Slider slider = i == 0 ? menu.mouseSlider : menu.zoomSlider;
			InputField input = fields[i].AddComponent<InputField>();
			// A scene holds each field's starting text, its slider's value in the mirror's form.
			input.text = slider.value.ToString("0.##");
			InputFieldSliderMirror mirror = fields[i].AddComponent<InputFieldSliderMirror>();
			mirror.slider = slider;
			// The listeners are added after the slider's value is set, so that first value fires
			// neither of them. Later slider moves update the field and the sensitivity, and ending
			// an edit in the field goes back to the slider.
			slider.onValueChanged.AddListener(mirror.SliderValueChanged);
			slider.onValueChanged.AddListener(v => menu.ChangeSensitivity());
			input.onEndEdit.AddListener(mirror.FieldValueChanged);
		}
	}

	static Gradient Colors(Color low, Color high) {
		Gradient g = new Gradient();
		// The gradient has two fully opaque colour keys, running from low at 0 to high at 1.
		g.SetKeys(new GradientColorKey[] { new GradientColorKey(low, 0), new GradientColorKey(high, 1) },
			new GradientAlphaKey[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
		return g;
	}

	static void Fly() {
		// Where the Build scene has its pig, so the saved world positions keep the craft's shape; the spawn point moves it in Start.
		GameObject pig = Pig(new Vector3(0, 2f, 0));
		CraftSerializer craft = pig.AddComponent<CraftSerializer>();
		craft.deserializeOnStart = true;
		craft.adjustHeight = true;
		// Pig() leaves the body kinematic. These flags load the craft, adjust its height and let
		// physics move it from Start.
		craft.makeNonKinematicOnStart = true;
		// Both spawn points sit on the runway made below. The runway spans z -50 to 350, so z 0
		// and z 300 are on it.
		craft.spawnPoints = new SpawnPoint[] { new SpawnPoint { point = Vector3.zero, name = "Runway" }, new SpawnPoint { point = new Vector3(0, 0, 300f), name = "Runway End" } };
		craft.directory = Directory();
		pig.AddComponent<AchievementSystem>();

		// A runway whose top is at y 0 along +z, and a barn whose roof has a trigger on it.
		Prefabs.Model("Runway", new Vector3(40f, 1f, 400f), null, Vector3.zero).transform.position = new Vector3(0, -0.5f, 150f);
		// The runway is found by the name Model() gave it, and its collider matches its size.
		GameObject.Find("Runway").AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 400f);
		GameObject roof = Prefabs.Model("BarnRoof", new Vector3(10f, 1f, 10f), null, Vector3.zero);
		roof.transform.position = new Vector3(60f, 7.5f, 0);
		roof.AddComponent<BoxCollider>().size = new Vector3(10f, 1f, 10f);
		GameObject roofTrigger = new GameObject("BarnRoofTrigger");
		roofTrigger.transform.position = new Vector3(60f, 9f, 0);
		BoxCollider trigger = roofTrigger.AddComponent<BoxCollider>();
		// The roof's top is at 7.5 + 0.5 = 8. The 2-high trigger centred at 9 spans y 8 to 10,
		// just above the roof.
		trigger.size = new Vector3(10f, 2f, 10f);
		trigger.isTrigger = true;

		GameObject rig = new GameObject("FlyCameraRig");
		rig.transform.rotation = Quaternion.Euler(15f, 0, 0);
		FlyCameraController follow = rig.AddComponent<FlyCameraController>();
		follow.followTransform = pig.transform;
		follow.targetLayers = Physics.DefaultRaycastLayers;
		GameObject cam = MainCamera(rig.transform, 20f);
		// Trigger events need a rigidbody on one side, so the camera gets a kinematic body and a
		// collider for the cloud triggers.
		cam.AddComponent<Rigidbody>().isKinematic = true;
		cam.AddComponent<BoxCollider>();
		// The cloud cover group starts hidden.
		cam.AddComponent<ObscureCameraInsideCloud>().group = Group("CloudCover", 0);

		// The world: height map, terrain with its water, the ocean, terrain that follows the pig.
		HeightMap heightMap = new GameObject("HeightMap").AddComponent<HeightMap>();
		heightMap.generateOnAwake = true;
		heightMap.seed = 7;
		heightMap.mapWidth = 65;
		heightMap.smoothing = 0.2f;
		heightMap.prominence = 0.2f;

		GameObject land = new GameObject("Terrain");
		land.transform.position = new Vector3(0, -74f, 700f);
		land.AddComponent<MeshFilter>();
		land.AddComponent<MeshRenderer>().sharedMaterial = Prefabs.defaultMaterial;
		land.AddComponent<MeshCollider>();
		LPPTerrain terrain = land.AddComponent<LPPTerrain>();
		terrain.generateOnStart = true;
		terrain.heightMap = heightMap;
		terrain.heightMapRect = new Rect(0, 0, 1, 1);
		terrain.size = 400f;
		terrain.chunks = 2;
		terrain.attributes = new LPPTerrainAttributes {
			detail = 16, amplitude = 30f, colorGradient = Colors(new Color(0.3f, 0.6f, 0.2f), Color.white),
			cliffColor = Color.gray, cliffAngleCutoff = 0.5f, waterPrefab = Prefabs.Water(), generateWater = true,
			seaLevel = 0.1f, waterColor = new Color(0, 0, 0.5f, 0.8f), seaFloorCutOut = true
		};
		terrain.groundScatter = true;
		terrain.scatterObjects = new ScatterObject[] { new ScatterObject { scatterObjectPrefab = Prefabs.Tree(), angleCutoff = 0.8f, density = 0.1f, maxAltitudeCutoff = 1f, minScale = Vector3.one, maxScale = Vector3.one * 2 } };

		GameObject ocean = new GameObject("Ocean");
		ocean.transform.position = new Vector3(0, -71f, 0);
		Water water = ocean.AddComponent<Water>();
		// Setting Size before Detail and Irregularity matters because the mesh below is built from
		// all three, at the ocean's position.
		water.Size = 2000f;
		water.Detail = 20;
		water.Irregularity = 0.2f;
		ocean.GetComponent<MeshFilter>().sharedMesh = LPPTerrainUtilities.BuildGridMesh(water.Size, water.Detail, water.Irregularity, water.waterColor, ocean.transform.position);
		ocean.AddComponent<MeshRenderer>().sharedMaterial = Prefabs.defaultMaterial;

		GameObject hills = new GameObject("DynamicTerrain");
		hills.transform.position = new Vector3(0, -100f, 0);
		hills.AddComponent<MeshFilter>();
		hills.AddComponent<MeshRenderer>().sharedMaterial = Prefabs.defaultMaterial;
		DynamicProcTerrain dynamic = hills.AddComponent<DynamicProcTerrain>();
		// The hills follow the pig and redraw once it moves 50 from where they were last drawn.
		dynamic.followTrans = pig.transform;
		dynamic.redrawDistance = 50f;
		dynamic.size = 300f;
		dynamic.attributes = new LPPTerrainAttributes { detail = 16, amplitude = 20f, colorGradient = Colors(Color.green, Color.white), cliffColor = Color.gray, cliffAngleCutoff = 0.5f };

		CloudScatter clouds = new GameObject("Clouds").AddComponent<CloudScatter>();
		clouds.cloudPrefabs = new Transform[] { Prefabs.Cloud() };
		// The cloud area's width matches the ocean's 2000 size. Twenty clouds go between heights
		// 150 and 400.
		clouds.areaWidth = 2000f;
		clouds.minHeight = 150f;
		clouds.maxHeight = 400f;
		clouds.numToSpawn = 20;

		InstrumentPanel panel = Label("InstrumentPanel").gameObject.AddComponent<InstrumentPanel>();
		// This is the pig's own body from Pig(). Program prints the panel's text every second.
		panel.target = pig.GetComponent<Rigidbody>();
		panel.terrain = terrain;

		CanvasGroup messageGroup = Group("AchievementMessage", 0);
		// The message group gets a 1 s mono clip that does not play on wake.
		Prefabs.Sound(messageGroup.gameObject, 1f, false);
		AchievementMessage message = messageGroup.gameObject.AddComponent<AchievementMessage>();
		message.group = messageGroup;
		message.title = Label("AchievementTitle");
		message.description = Label("AchievementDescription");

		ExplosionController explosions = new GameObject("ExplosionController").AddComponent<ExplosionController>();
		explosions.particleSystemPrefab = Prefabs.Explosion().gameObject;
		// The pool holds four explosion instances made from the Explosion prefab.
		explosions.poolSize = 4;

		AirPressure air = new GameObject("AirPressure").AddComponent<AirPressure>();
		// Pressure falls from 1 at key 0 to 0 at key 1.
		air.pressureCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));

		new GameObject("MuteController").AddComponent<MuteController>();
		// Like Build's Fly Button, this button loads a scene by name.
		new GameObject("Build Button").AddComponent<LoadScene>();
	}
}
