/*
 * One row of the load-build menu: it keeps a build name, asks BuildsDirectory to delete or load
 * that build, and loading closes the owning menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadBuildMenuItem : MonoBehaviour {

	public Text buttonText;
	private string buildName;
	private LoadBuildMenuController controller;

	public void Initialize(string name, LoadBuildMenuController menuController) {
		controller = menuController;
		buildName = name;
		buttonText.text = buildName;
	}

	public void DeleteButtonPressed() {
		BuildsDirectory.Instance.DeleteBuild(buildName);
		// Deleting removes only this row; the menu stays open.
		Destroy(gameObject);
	}

	public void LoadButtonPressed() {
		BuildsDirectory.Instance.LoadBuild(buildName);
		// HideMenu destroys every row, this one included.
		controller.HideMenu();
	}

}
