using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a new run: its own empty PlayerPrefs file, nothing held, no scene.
/// </summary>
public abstract class Play : IDisposable {

	readonly CultureInfo culture = CultureInfo.CurrentCulture;

	protected Play() {
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid() + ".json");
		PlayerPrefs.Reload();
		PlayerLoop.exceptionCount = 0;
		Input.ResetAll();
		Scenes.Register();
	}

	public void Dispose() {
		CultureInfo.CurrentCulture = culture;
		if (File.Exists(PlayerPrefs.path)) File.Delete(PlayerPrefs.path);
	}

	/// <summary>Loads a scene and runs its first frame.</summary>
	protected static void Load(string scene) {
		Player.Start(scene);
		Player.Frames(1);
	}

	protected static T Find<T>(string name) where T : Component {
		return GameObject.Find(name).GetComponent<T>();
	}

	/// <summary>Saves a one-part craft as "currentCraft" from the Build scene, then loads Fly.</summary>
	protected static void FlyWith(string partName, Vector3 offsetFromPig) {
		Load("Build");
		PlacePart(partName, offsetFromPig);
		Find<LoadScene>("Fly Button").LoadSceneByName("Fly");
		Player.Frames(2);
	}

	/// <summary>Picks a part from the menu, clicks it onto the point of the pig, and stops placing.</summary>
	protected static void PlacePart(string partName, Vector3 offsetFromPig) {
		Find<PartsMenuItem>(partName + " Button").ButtonPressed();
		Player.Frames(2);
		Player.PointAt(GameObject.Find("Pig").transform.position + offsetFromPig);
		Player.Frames(2);
		Player.Click();
		Player.PointAtNothing();
		Player.Click();
		Player.Frames(1);
	}
}
