/*
 * Exercises the Build scene's menus, camera, saved builds, quick keys, mute and scene changes, and
 * asserts on objects found by name and on PlayerPrefs. Each test loads a scene, drives sliders,
 * fields, keys and the pointer, and steps frames through Player before it checks anything. NextRun
 * rereads PlayerPrefs from its store before loading Build, so what a test sees after it is only
 * what was written out. MouseSensitivity keeps static values and a static event across tests, so
 * tests that depend on them first set the defaults or unhook their handler.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BuildMenuTests : Play {

	/// <summary>
	/// Offsets from the pig for PlacePart: Nose is ahead on z for the engine, and Side is to the
	/// right and a little up for the wing.
	/// </summary>
	static readonly Vector3 Nose = new Vector3(0, 0, 1.5f), Side = new Vector3(1f, 0.3f, 0);

	/// <summary>The names of the parts on the pig, sorted.</summary>
	static string Craft() {
		// Sorting makes the result independent of child order, so an engine and a wing always read
		// "Engine,Wing", and a pig with no parts gives an empty string.
		return string.Join(",", Find<Transform>("Pig").GetComponentsInChildren<SerializablePart>().Select(p => p.nameString).OrderBy(n => n));
	}

	/// <summary>Types text into a field and ends the edit.</summary>
	static InputField Type(string field, string text) {
		InputField f = Find<InputField>(field);
		f.text = text;
		// Setting text raises only onValueChanged, and only when the text differs, so onEndEdit is
		// raised by hand here as the host does when typing ends. The field is returned so the
		// caller can read the text the handlers left, such as 5000 rewritten to 1000.
		f.onEndEdit.Invoke(text);
		return f;
	}

	static void NextRun() {
		// Rereading the stored prefs before Build loads means asserts after a NextRun see only
		// saved values.
		PlayerPrefs.Reload();
		Load("Build");
	}

	static void Near(Vector3 expected, Vector3 actual) {
		Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual);
	}

	[Fact]
	public void BuildCameraOrbitsZoomsPansAndReturnsAtTheSetSpeeds() {
		Load("Build");
		Find<Slider>("Mouse Sensitivity").value = 500;
		Find<Slider>("Zoom Sensitivity").value = 250;
		Transform rig = GameObject.Find("BuildCameraRig").transform, cam = GameObject.Find("Main Camera").transform;
		Quaternion r0 = rig.rotation;
		Vector3 p0 = rig.position;

		Input.SetAxis("Mouse X", 1);
		Player.Hold(1, 2);
		Input.SetAxis("Mouse X", 0);
		// At speed 500, holding button 1 for two 0.02 s frames gives 500 × 0.04 = 20 degrees of
		// orbit.
		Assert.Equal(20f, Quaternion.Angle(r0, rig.rotation), 1);

		Input.SetAxis("Mouse ScrollWheel", 1);
		Player.Frames(1);
		Assert.Equal(-10f, cam.localPosition.z, 3);
		Player.Frames(2);
		// Two more frames of scrolling in stop at -5, and forty frames out stop at -150: these are
		// the zoom's near and far limits.
		Assert.Equal(-5f, cam.localPosition.z, 3);
		Input.SetAxis("Mouse ScrollWheel", -1);
		Player.Frames(40);
		Assert.Equal(-150f, cam.localPosition.z, 3);
		Input.SetAxis("Mouse ScrollWheel", 0);

		Input.SetKey(KeyCode.UpArrow, true);
		Input.SetKey(KeyCode.RightArrow, true);
		Player.Frames(10);
		Input.ResetAll();
		// Ten frames with Up and Right held pan the rig 2 along x and 2 along z, and Space returns
		// it to where the scene started it.
		Near(p0 + new Vector3(2, 0, 2), rig.position);
		Player.Press(KeyCode.Space);
		Near(p0, rig.position);
	}

	[Fact]
	public void SettingsMenuShowsClosesClampsAndSavesResetsAndQuits() {
		// The sensitivities are static across tests: start at the defaults, as a first run does.
		MouseSensitivity.MouseValue = 200;
		MouseSensitivity.ZoomValue = 100;
		Load("Build");
		// The fields open showing the current sensitivities as text.
		Assert.Equal(new[] { "200", "100" }, new[] { Find<InputField>("Mouse Sensitivity Field").text, Find<InputField>("Zoom Sensitivity Field").text });
		BuildMenuController menu = Find<BuildMenuController>("BuildMenu");
		CanvasGroup g = menu.GetComponent<CanvasGroup>();
		menu.ShowMenu();
		Assert.True(g.alpha == 1 && g.interactable && g.blocksRaycasts);
		// 5000 is above the mouse maximum, so the field shows 1000 once the edit ends.
		Assert.Equal("1000", Type("Mouse Sensitivity Field", "5000").text);
		Type("Zoom Sensitivity Field", "400");
		BuildCameraController cam = Find<BuildCameraController>("BuildCameraRig");
		// The edited values reach the camera rig's speeds with no save step.
		Assert.Equal(new[] { 1000f, 400f }, new[] { cam.rotationSpeed, cam.zoomSpeed });
		menu.CloseMenu();
		Assert.True(g.alpha == 0 && !g.interactable && !g.blocksRaycasts);

		menu.Quit();
		Assert.True(PlayerLoop.quitRequested);
		// Reload rereads the store, so the floats below prove that Quit wrote the values out and
		// did not merely hold them in memory.
		PlayerPrefs.Reload();
		Assert.Equal(new[] { 1000f, 400f }, new[] { PlayerPrefs.GetFloat("mouseSensitivity"), PlayerPrefs.GetFloat("zoomSensitivity") });

		// The next run shows the saved values.
		NextRun();
		Assert.Equal(0, PlayerLoop.exceptionCount);
		Assert.Equal(new[] { 1000f, 400f }, new[] { Find<Slider>("Mouse Sensitivity").value, Find<Slider>("Zoom Sensitivity").value });
		Assert.Equal(new[] { "1000", "400" }, new[] { Find<InputField>("Mouse Sensitivity Field").text, Find<InputField>("Zoom Sensitivity Field").text });
		// A craft string is stored first so that the reset has something to clear.
		PlayerPrefs.SetString("currentCraft", "Engine");
		Find<BuildMenuController>("BuildMenu").ResetGame();
		Player.Frames(1);
		Assert.Equal(0, Application.loadedLevel);
		PlayerPrefs.Reload();
		// The "unset" default is not returned, so the reset leaves currentCraft stored as an empty
		// string rather than removing the key.
		Assert.Equal("", PlayerPrefs.GetString("currentCraft", "unset"));
	}

	[Fact]
	public void SensitivityFieldMirrorsItsSliderClampsLowValuesAndKeepsUnparsableText() {
		Load("Build");
		Slider zoom = Find<Slider>("Zoom Sensitivity");
		zoom.value = 123.456f;
		// 123.456 shows as "123.46": the field rounds the slider value to two decimals.
		Assert.Equal("123.46", Find<InputField>("Zoom Sensitivity Field").text);
		Type("Zoom Sensitivity Field", "300");
		Assert.Equal(300f, zoom.value);
		// 10 is under the zoom minimum of 25, so the field, the slider and the static ZoomValue
		// all read 25.
		Assert.Equal("25", Type("Zoom Sensitivity Field", "10").text);
		Assert.Equal(25f, MouseSensitivity.ZoomValue);
		// Text that is not a number stays in the field and leaves the slider at its last value of
		// 25.
		Assert.Equal("fast", Type("Zoom Sensitivity Field", "fast").text);
		Assert.Equal(25f, zoom.value);
	}

	[Fact]
	public void SensitivitiesAreClampedSavedAndAnnounced() {
		float mouse = 0, zoom = 0;
		// Each event carries both values, so after several sets the locals hold the pair from the
		// last one.
		MouseSensitivity.SensitivityChangedHandler heard = (m, z) => { mouse = m; zoom = z; };
		MouseSensitivity.OnSensitivityChanged += heard;
		try {
			MouseSensitivity.ZoomValue = 1;
			MouseSensitivity.MouseValue = 1;
			// Setting both to 1 clamps zoom to its minimum of 25 and mouse to its minimum of 50.
			Assert.Equal(new[] { 50f, 25f }, new[] { mouse, zoom });
			MouseSensitivity.ZoomValue = 900;
			MouseSensitivity.MouseValue = 5000;
			// At the top end, 5000 clamps to 1000 and 900 clamps to 500, and the clamped values
			// are also what PlayerPrefs holds.
			Assert.Equal(new[] { 1000f, 500f }, new[] { mouse, zoom });
			Assert.Equal(new[] { 1000f, 500f }, new[] { MouseSensitivity.MouseValue, MouseSensitivity.ZoomValue });
			Assert.Equal(new[] { 1000f, 500f }, new[] { PlayerPrefs.GetFloat("mouseSensitivity"), PlayerPrefs.GetFloat("zoomSensitivity") });
		} finally {
			// The event is static, so the handler is removed even after a failed assert; otherwise
			// later tests would keep writing into these locals.
			MouseSensitivity.OnSensitivityChanged -= heard;
		}
	}

	[Fact]
	public void SavedBuildIsListedLoadedOverTheCraftAndDeleted() {
		Load("Build");
		PlacePart("Engine", Nose);
		SaveBuildMenuController save = Find<SaveBuildMenuController>("SaveBuildMenu");
		save.ShowMenu();
		// With the name field empty, Save stores nothing and leaves the menu open with keyboard
		// capture on.
		save.SaveButtonPressed();
		Assert.Empty(BuildsDirectory.Instance.builds);
		Assert.True(save.canvasGroup.alpha == 1 && SaveBuildMenuController.captureKeyboardInput);
		save.nameField.text = "Jet";
		save.SaveButtonPressed();
		Assert.Equal(0f, save.canvasGroup.alpha);

		// The wing is added after the save, so a load that brings back only the engine shows that
		// the saved build replaced the craft rather than adding to it.
		PlacePart("Wing", Side);
		Assert.Equal("Engine,Wing", Craft());
		LoadBuildMenuController load = Find<LoadBuildMenuController>("LoadBuildMenu");
		load.ShowMenu();
		LoadBuildMenuItem row = Assert.Single(load.itemParent.GetComponentsInChildren<LoadBuildMenuItem>());
		Assert.Equal("Jet", row.buttonText.text);
		row.LoadButtonPressed();
		// The load takes effect after a frame, and it also hides the menu and removes the list
		// rows.
		Player.Frames(1);
		Assert.Equal("Engine", Craft());
		Assert.Equal(0f, load.canvasGroup.alpha);
		Assert.Empty(load.itemParent.GetComponentsInChildren<LoadBuildMenuItem>());

		load.ShowMenu();
		// Deleting from a row removes the build from the directory and from the list after a
		// frame, and the menu stays open.
		Assert.Single(load.itemParent.GetComponentsInChildren<LoadBuildMenuItem>()).DeleteButtonPressed();
		Player.Frames(1);
		Assert.Empty(BuildsDirectory.Instance.builds);
		Assert.Empty(load.itemParent.GetComponentsInChildren<LoadBuildMenuItem>());
		Assert.Equal(1f, load.canvasGroup.alpha);
	}

	[Fact]
	public void BuildsAreListedOnceKeepTheirLatestDataAndLastToTheNextRun() {
		Load("Build");
		BuildsDirectory dir = BuildsDirectory.Instance;
		PlacePart("Engine", Nose);
		dir.SaveBuild("A");
		dir.SaveBuild("B");
		PlacePart("Wing", Side);
		// Saving under A again keeps a single entry but stores the later craft, which includes the
		// wing.
		dir.SaveBuild("A");

		NextRun();
		dir = BuildsDirectory.Instance;
		Assert.Equal(new[] { "A", "B" }, dir.builds);
		dir.LoadBuild("A");
		Player.Frames(1);
		Assert.Equal("Engine,Wing", Craft());
		dir.LoadBuild("B");
		Player.Frames(1);
		Assert.Equal("Engine", Craft());

		dir.DeleteBuild("A");
		NextRun();
		Assert.Equal(new[] { "B" }, BuildsDirectory.Instance.builds);
		// A deleted build stays gone after a new run, and loading its name leaves the pig with no
		// parts.
		BuildsDirectory.Instance.LoadBuild("A");
		Player.Frames(1);
		Assert.Equal("", Craft());
	}

	[Fact]
	public void QuickKeysSaveLoadAndLogTheCraft() {
		Load("Build");
		PlacePart("Engine", Nose);
		// K saves the craft; reloading Build clears the pig, and L brings the engine back.
		Player.Press(KeyCode.K);
		Load("Build");
		Assert.Equal("", Craft());
		Player.Press(KeyCode.L);
		Assert.Equal("Engine", Craft());
		// A second L replaces the craft rather than loading on top of it.
		Player.Press(KeyCode.L);
		Assert.Equal("Engine", Craft());
		Assert.Equal(0, PlayerLoop.exceptionCount);

		PlayerPrefs.SetString("currentCraft", "craft text");
		var log = new System.IO.StringWriter();
		var console = Console.Out;
		Console.SetOut(log);
		// Y writes the stored craft text to standard output. The output is captured by swapping
		// Console.Out, and finally restores it for later tests.
		try { Player.Press(KeyCode.Y); } finally { Console.SetOut(console); }
		Assert.Contains("craft text", log.ToString());
	}

	[Fact]
	public void MTogglesSoundAcrossScenesButNotWhileABuildNameIsTyped() {
		Load("Build");
		// Mute carries over between loads, so the test first makes sure sound is on.
		if (AudioListener.volume == 0) Find<MuteController>("MuteController").ToggleMute();
		SaveBuildMenuController save = Find<SaveBuildMenuController>("SaveBuildMenu");
		save.ShowMenu();
		// While the save menu takes typing, M is not acted on.
		Player.Press(KeyCode.M);
		Assert.Equal(1f, AudioListener.volume);
		save.HideMenu();
		Player.Press(KeyCode.M);
		Assert.Equal(0f, AudioListener.volume);

		// Mute outlasts the change to Fly, and M still toggles it there.
		Find<LoadScene>("Fly Button").LoadSceneByName("Fly");
		Player.Frames(2);
		Assert.Equal(0f, AudioListener.volume);
		Player.Press(KeyCode.M);
		Assert.Equal(1f, AudioListener.volume);
	}

	[Fact]
	public void ScenesGoBuildFlyBuildByNameIndexAndReloadCarryingTheCraft() {
		Load("Build");
		PlacePart("Engine", Nose);
		Find<LoadScene>("Fly Button").LoadSceneByName("Fly");
		Player.Frames(2);
		Assert.Equal("Fly", Application.loadedLevelName);
		// Thrust exists in Fly only because the engine placed in Build was carried over.
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<Thrust>());

		Find<LoadScene>("Build Button").LoadSceneByIndex(1);
		Player.Frames(2);
		// Index 1 is Build, as the name check shows.
		Assert.Equal("Build", Application.loadedLevelName);
		Assert.Equal("Engine", Craft());

		GameObject pig = GameObject.Find("Pig");
		Find<LoadScene>("Fly Button").ReloadCurrentScene();
		Player.Frames(2);
		// The reload destroys the old pig object, so Unity's overloaded null comparison is true,
		// while the new pig carries the same craft.
		Assert.True(pig == null);
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal("Engine", Craft());
		Assert.Equal(0, PlayerLoop.exceptionCount);
	}
}
