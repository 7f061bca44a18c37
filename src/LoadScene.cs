/*
 * Scene-loading helpers that raise the static OnWillLoadScene event before each load, so listeners
 * can act while the current scene is still present.
 */
using UnityEngine;

public class LoadScene : MonoBehaviour {

	public delegate void WillLoadScene();
	public static event WillLoadScene OnWillLoadScene;

	public void LoadSceneByName(string sceneToLoad) {
		if (OnWillLoadScene != null)
			OnWillLoadScene();
		Application.LoadLevel(sceneToLoad);
	}

	public void LoadSceneByIndex(int sceneIndex) {
		if (OnWillLoadScene != null)
			OnWillLoadScene();
		Application.LoadLevel(sceneIndex);
	}

	public void ReloadCurrentScene() {
		if (OnWillLoadScene != null)
			OnWillLoadScene();
		// Reloading uses the index of the scene now loaded.
		Application.LoadLevel(Application.loadedLevel);
	}

}
