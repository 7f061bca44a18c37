/*
 * Toggles global audio with the M key, and the mute state survives scene loads.
 */
using UnityEngine;

public class MuteController : MonoBehaviour {

	/// <summary>
	/// This flag is static, so it outlives each scene's controller; Start applies it again to the
	/// new scene's AudioListener.
	/// </summary>
	private static bool muted = false;

	private void Start ()
	{
		AudioListener.volume = muted ? 0 : 1;
	}
	
	private void Update () {
		// M is ignored while the save-build menu is capturing typed text.
		if (Input.GetKeyDown(KeyCode.M) && !SaveBuildMenuController.captureKeyboardInput) {
			ToggleMute();
		}
	}

	public void ToggleMute() {
		muted = !muted;
		AudioListener.volume = muted ? 0 : 1;
	}
}
