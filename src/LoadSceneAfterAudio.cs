/*
 * Waits for this object's AudioSource to stop and then loads the "Build" scene.
 */
using UnityEngine;

public class LoadSceneAfterAudio : MonoBehaviour {
	private AudioSource source;

	private void Awake() {
		source = GetComponent<AudioSource>();
	}

	private void Update () {
		// A source that never started playing counts as stopped, so the load happens on the first
		// Update.
		if (!source.isPlaying) {
			Application.LoadLevel("Build");
		}
	}
}
