/*
 * Builds the load-build menu from the saved build names: ShowMenu adds one LoadBuildMenuItem row
 * per name under itemParent and reveals the canvas group, and HideMenu hides the group and
 * destroys every row.
 */
using UnityEngine;

public class LoadBuildMenuController : MonoBehaviour {

	public CanvasGroup canvasGroup;
	public RectTransform itemParent;
	public RectTransform menuItemPrefab;

	public void ShowMenu() { 
		foreach (string name in BuildsDirectory.Instance.builds)
		{
			// Each row is told which controller owns it, so its load button can close this menu.
			RectTransform itemRectTransform = Instantiate(menuItemPrefab) as RectTransform;
			LoadBuildMenuItem menuItem = itemRectTransform.GetComponent<LoadBuildMenuItem>();
			menuItem.Initialize(name, this);
			itemRectTransform.SetParent(itemParent);
		}
		canvasGroup.alpha = 1;
		canvasGroup.interactable = true;
		canvasGroup.blocksRaycasts = true;
	}

	public void HideMenu() {
		// Alpha, interactable and blocksRaycasts are switched together so a hidden menu neither
		// shows nor catches clicks.
		canvasGroup.alpha = 0;
		canvasGroup.interactable = false;
		canvasGroup.blocksRaycasts = false;

		LoadBuildMenuItem[] itemsToDestroy = itemParent.GetComponentsInChildren<LoadBuildMenuItem>();
		for (int i = 0; i < itemsToDestroy.Length; i++) {
			Destroy(itemsToDestroy[i].gameObject);
		}
	}
			

}
