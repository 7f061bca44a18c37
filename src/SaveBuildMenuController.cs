using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The save menu: a name field and a save button. While it is open it takes the keyboard.
/// </summary>
public class SaveBuildMenuController : MonoBehaviour {

	/// <summary>
	/// True while the menu is open, so keys typed into the name do not act as shortcuts.
	/// </summary>
	public static bool captureKeyboardInput;

	public CanvasGroup canvasGroup;
	public InputField nameField;

	public void ShowMenu() {
		nameField.text = string.Empty;
		canvasGroup.alpha = 1;
		canvasGroup.interactable = true;
		canvasGroup.blocksRaycasts = true;
		captureKeyboardInput = true;
	}

	public void HideMenu() {
		canvasGroup.alpha = 0;
		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;
		captureKeyboardInput = false;
	}

	/// <summary>
	/// Saves under the typed name and closes; an empty name saves nothing and leaves the menu open.
	/// </summary>
	public void SaveButtonPressed() {
		if (string.IsNullOrEmpty(nameField.text)) {
			return;
		}
		BuildsDirectory.Instance.SaveBuild(nameField.text);
		HideMenu();
	}

	private void OnDisable() {
		captureKeyboardInput = false;
	}
}
