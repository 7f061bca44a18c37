/*
 * Runs the build menu panel: shows or hides it through its CanvasGroup, mirrors the saved mouse
 * and zoom sensitivity on two sliders and writes both back when either changes, and offers reset
 * and quit actions.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildMenuController : MonoBehaviour
{
	public Slider mouseSlider;
	public Slider zoomSlider;
	public CanvasGroup quitGroup;
	
	private CanvasGroup group;

	void Awake()
	{
		group = GetComponent<CanvasGroup>();
		
		// Both saved values are read before either slider moves, since a slider's change event
		// saves both sliders.
		float mouse = MouseSensitivity.MouseValue;
		float zoom = MouseSensitivity.ZoomValue;
		
		mouseSlider.minValue = MouseSensitivity.minMouse;
		mouseSlider.maxValue = MouseSensitivity.maxMouse;
		mouseSlider.value = mouse;
		
		zoomSlider.minValue = MouseSensitivity.minZoom;
		zoomSlider.maxValue = MouseSensitivity.maxZoom;
		zoomSlider.value = zoom;
		
		// Application.Quit is ignored in the web player and editor, so the quit group is hidden
		// and made non-interactive there.
		if (Application.isWebPlayer || Application.isEditor)
		{
			quitGroup.alpha = 0;
			quitGroup.interactable = false;
			quitGroup.blocksRaycasts = false;
		}
	}
	
	public void ShowMenu()
	{
		group.alpha = 1;
		group.blocksRaycasts = true;
		group.interactable = true;
	}
	
	public void CloseMenu()
	{
		group.alpha = 0;
		group.blocksRaycasts = false;
		group.interactable = false;
	}

	public void ResetGame()
	{
		// The stored craft string is cleared and saved before scene 0 reloads, so the reload finds
		// an empty currentCraft entry.
		PlayerPrefs.SetString("currentCraft", string.Empty);
		PlayerPrefs.Save();
		Application.LoadLevel(0);
	}
	
	public void ChangeSensitivity()
	{
		MouseSensitivity.MouseValue = mouseSlider.value;
		MouseSensitivity.ZoomValue = zoomSlider.value;
	}
	
	public void Quit()
	{
		PlayerPrefs.Save();
		Application.Quit();
	}
}
