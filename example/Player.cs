using UnityEngine;

/// <summary>
/// The player's hands on the stand-in engine: pointing, clicks, keys and frames.
/// </summary>
public static class Player {

	/// <summary>Starts as a new run would: the scenes registered, nothing held, and the scene loaded.</summary>
	public static void Start(string scene) {
		Input.ResetAll();
		PlayerLoop.quitRequested = false;
		Scenes.Register();
		PlayerLoop.LoadScene(scene);
	}

	public static void Frames(int count) { PlayerLoop.Run(count); }

	public static void Seconds(float seconds) { Frames(Mathf.CeilToInt(seconds / Time.deltaTime)); }

	/// <summary>Moves the pointer over a point of the world, as the main camera sees it.</summary>
	public static void PointAt(Vector3 world) {
		Input.mousePosition = Camera.main.WorldToScreenPoint(world);
	}

	/// <summary>Moves the pointer to a corner of the screen where nothing is.</summary>
	public static void PointAtNothing() {
		Input.mousePosition = new Vector3(2, 2, 0);
	}

	public static void Click() { Hold(0, 1); }

	public static void RightClick() { Hold(1, 1); }

	/// <summary>Holds a mouse button for some frames, then lets go and runs one more.</summary>
	public static void Hold(int button, int frames) {
		Input.SetMouseButton(button, true);
		Frames(frames);
		Input.SetMouseButton(button, false);
		Frames(1);
	}

	public static void Press(KeyCode key) {
		Input.SetKey(key, true);
		Frames(1);
		Input.SetKey(key, false);
		Frames(1);
	}
}
