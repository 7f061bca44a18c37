using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Opens one context menu per right-click, chosen by the first matching component on the clicked
/// part, and writes slider and toggle edits back to it.
/// </summary>
public class ContextMenuController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
	
	/// <summary>
	/// Maximum amount of time to wait before hide interface buttons after right click is released
	/// </summary>
	public float maxClickInterval;
	
	/// <summary>
	/// Layers to hit with spawn raycasting method
	/// </summary>
	public LayerMask clickableLayers;
	
	/// <summary>
	/// Aircraft control response menu
	/// </summary>
	public CanvasGroup axisGroup;
	public Slider throttleSlider;
	public Slider rollSlider;
	public Slider pitchSlider;
	public Slider yawSlider;
	
	/// <summary>
	/// Detach menu
	/// </summary>
	public CanvasGroup detachGroup;
	public Toggle[] detachKeyToggles;
	
	/// <summary>
	/// Control surface deflection menu
	/// </summary>
	public CanvasGroup controlDeflectionGroup;
	public Slider maxDeflectionSlider;
	public Slider minDeflectionSlider;
	
	/// <summary>
	/// Hinge key menu
	/// </summary>
	public CanvasGroup hingeKeyGroup;
	public Toggle[] positiveKeyToggles;
	public Toggle[] negativeKeyToggles;

	// Private variables
	private RectTransform rTrans;
	
	/// <summary>
	/// Left-clicks over the menu must not hide it, so pointer enter and exit track hover here.
	/// </summary>
	private bool pointerHover = false;
	
	// Interaction variables
	private AxisResponse selectedAxisResponse;
	private DetachOnKeyPress selectedDetach;
	private ControlSurface selectedControlSurface;
	private HingedPart selectedHinge;
	
	// Aids in applying saved settings to new GameObjects without causing listeners into tweaking their values
	private bool forwardEvents = true;

	private void Awake () {
	
		rTrans = GetComponent<RectTransform>();
	}

	private void Update () {
	
		if (Input.GetMouseButtonDown(1)) {
			
			// Right-clicks during placement only close menus and never open one.
			if ( PartPlacer.IsPlacingObject ) {
				HideAllMenus();
			} else {
				// The coroutine waits for the button release and only then decides whether to open
				// a menu.
				StartCoroutine( ClickIntervalTimer() );
			}
		}
		else if (Input.GetMouseButtonDown(0) && !pointerHover) {
			HideAllMenus();
		}
	}
	
	/// <summary>
	/// Check for pointer hover so we do not hide the menu on LMB if it is currently open
	/// </summary>
	public void OnPointerEnter (PointerEventData data) {
		pointerHover = true;
	}
	
	public void OnPointerExit (PointerEventData data) {
		pointerHover = false;
	}
	
	/// <summary>
	/// Checks for timeout on release of RMB. 
	/// If it has timed out, the IGS buttons will not presented and all Context Menus are hidden.
	/// If it has not, raycasts for either of Thrust, Control or Detach objects and presents their corresponding UI
	/// </summary>
	private IEnumerator ClickIntervalTimer () {
		
		float interval = 0f;
		// Holding the right button longer than maxClickInterval counts as a drag and closes menus
		// instead of opening one.
		while (Input.GetMouseButton(1)) {
			interval += Time.deltaTime;
			yield return null;
		}
		
		if (interval <= maxClickInterval) {
				
			// Order sets priority: a part with several matching components shows only the first of
			// hinge, axis, detach, control surface.
			if ( RaycastForHingedPartInstances() ) {
				
				ShowHingeKeyMenu( Input.mousePosition );
				
			} else if ( RaycastForAxisResponseInstances() ) {
				
				ShowAxisMenu( Input.mousePosition );
				
			} else if ( RaycastForDetachOnKeyInstances() ) {
				
				ShowDetachMenu( Input.mousePosition );
				
			} else if ( RaycastForControlSurface() ) {
				
				ShowControlSurfaceMenu( Input.mousePosition );
			}
			
		} else {
			HideAllMenus();
		}
	}
	
	private bool RaycastForHingedPartInstances () {
		
		RaycastHit hit;
		if ( Physics.Raycast( Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, clickableLayers.value ) ) {
			
			SerializablePart part = hit.collider.gameObject.GetComponentInParent<SerializablePart>();
			if ( part == null ) {
				return false;
			}
			
			HingedPart hinge = part.GetComponent<HingedPart>();
			if (hinge != null ) {
				
				// Each successful hit hides all menus first, which also clears the other
				// selections, so only one selection is ever set.
				HideAllMenus ();
				selectedHinge = hinge;
				return true;
			}
		}
		
		return false;
		
	}
	
	private bool RaycastForAxisResponseInstances () {
		
		RaycastHit hit;
		if ( Physics.Raycast( Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, clickableLayers.value ) ) {
			
			SerializablePart part = hit.collider.gameObject.GetComponentInParent<SerializablePart>();
			if ( part == null ) {
				return false;
			}
			
			AxisResponse response = part.GetComponent<AxisResponse>();
			if (response != null ) {
				
				HideAllMenus ();
				selectedAxisResponse = response;
				return true;
			}
		}
		
		return false;
	}
	
	private bool RaycastForDetachOnKeyInstances () {
		
		RaycastHit hit;
		if ( Physics.Raycast( Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, clickableLayers.value ) ) {
			
			SerializablePart part = hit.collider.gameObject.GetComponentInParent<SerializablePart>();
			if ( part == null ) {
				return false;
			}
			
			DetachOnKeyPress detach = part.GetComponent<DetachOnKeyPress>();
			if (detach != null ) {
				
				HideAllMenus ();
				selectedDetach = detach;
				return true;
			}
		}
		
		return false;
	}
	
	private bool RaycastForControlSurface () {
		
		RaycastHit hit;
		if ( Physics.Raycast( Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, clickableLayers.value ) ) {

			SerializablePart part = hit.collider.gameObject.GetComponentInParent<SerializablePart>();
			if ( part == null ) {
				return false;
			}
			
			// Unlike the other lookups, this searches children, because the surface sits below the
			// part object.
			ControlSurface surface = part.GetComponentInChildren<ControlSurface>();
			if (surface != null ) {
				
				HideAllMenus ();
				selectedControlSurface = surface;
				return true;
			}
		}
		
		return false;
	}
	
	private void ShowHingeKeyMenu ( Vector3 position ) {
		
		rTrans.position = position;
		
		forwardEvents = false;
		// Toggle arrays are indexed in step with selectedHinge.keys; negativeKeyToggles and keys
		// must be at least as long as positiveKeyToggles.
		for (int i = 0 ; i < positiveKeyToggles.Length ; i++) {
			
			// Each key is -1, 0 or +1; the sign picks the positive or negative toggle.
			positiveKeyToggles[i].isOn = selectedHinge.keys[i] > 0;
			
			negativeKeyToggles[i].isOn = selectedHinge.keys[i] < 0;
		}
		forwardEvents = true;
		
		hingeKeyGroup.alpha = 1f;
		hingeKeyGroup.interactable = true;
		hingeKeyGroup.blocksRaycasts = true;
	}

	private void ShowDetachMenu ( Vector3 position ) {
	
		rTrans.position = position;
		
		forwardEvents = false;
		// Assumes keyCodes has at least as many entries as there are toggles.
		for (int i = 0 ; i < detachKeyToggles.Length ; i++) {
			detachKeyToggles[i].isOn = selectedDetach.keyCodes[i];
		}
		forwardEvents = true;
		
		detachGroup.alpha = 1f;
		detachGroup.interactable = true;
		detachGroup.blocksRaycasts = true;
	}
	
	/// <summary>
	/// Invoked by DetachInputValueChanged event listeners
	/// saves all keyCode values of toggle groups
	/// </summary>
	public void DetachInputValueChanged () {
		// There is no null check for selectedDetach, unlike the other handlers.
		if (!forwardEvents) {
			return;
		}
		
		for (int i = 0 ; i < detachKeyToggles.Length ; i++) {
			selectedDetach.keyCodes[i] = detachKeyToggles[i].isOn;
		}
	}
	
	private void ShowAxisMenu ( Vector3 position ) {
		
		rTrans.position = position;
		
		forwardEvents = false;
		throttleSlider.maxValue = selectedAxisResponse.max;
		throttleSlider.minValue = selectedAxisResponse.min;
		throttleSlider.value = selectedAxisResponse.throttleResponse;
		rollSlider.value = selectedAxisResponse.rollResponse;
		pitchSlider.value = selectedAxisResponse.pitchResponse;
		yawSlider.value = selectedAxisResponse.yawResponse;
		forwardEvents = true;
		
		axisGroup.alpha = 1f;
		axisGroup.interactable = true;
		axisGroup.blocksRaycasts = true;
	}
	
	private void ShowControlSurfaceMenu ( Vector3 position ) {
		
		rTrans.position = position;
		
		forwardEvents = false;
		maxDeflectionSlider.value = selectedControlSurface.maxControlDeflection;
		minDeflectionSlider.value = selectedControlSurface.fineControlDeflection;
		forwardEvents = true;
		
		controlDeflectionGroup.alpha = 1f;
		controlDeflectionGroup.interactable = true;
		controlDeflectionGroup.blocksRaycasts = true;
		
	}
	
	/// <summary>
	/// Clearing the selections makes later value-change events return early until a new part is
	/// picked.
	/// </summary>
	private void HideAllMenus () {
		
		axisGroup.alpha = 0f;
		axisGroup.interactable = false;
		axisGroup.blocksRaycasts = false;
		selectedAxisResponse = null;
		
		detachGroup.alpha = 0f;
		detachGroup.interactable = false;
		detachGroup.blocksRaycasts = false;
		selectedDetach = null;
		
		controlDeflectionGroup.alpha = 0f;
		controlDeflectionGroup.interactable = false;
		controlDeflectionGroup.blocksRaycasts = false;
		selectedControlSurface = null;
		
		hingeKeyGroup.alpha = 0f;
		hingeKeyGroup.interactable = false;
		hingeKeyGroup.blocksRaycasts = false;
		selectedHinge = null;
	}
	
	/// <summary>
	/// Invoked by AxisResponseValuesChanged event listeners
	/// Sets selected AxisResponse script's floats
	/// </summary>
	public void AxisResponseValuesChanged () {
		if (selectedAxisResponse == null || !forwardEvents) {
			return;
		}
		
		selectedAxisResponse.throttleResponse = throttleSlider.value;
		selectedAxisResponse.rollResponse = rollSlider.value;
		selectedAxisResponse.pitchResponse = pitchSlider.value;
		selectedAxisResponse.yawResponse = yawSlider.value;
	}
	
	/// <summary>
	/// Invoked by ControlDeflectionValuesChanged event listeners
	/// Sets selected ControlSurface script's floats
	/// </summary>
	public void ControlDeflectionValuesChanged () {
		if (selectedControlSurface == null || !forwardEvents) {
			return;
		}
		
		selectedControlSurface.maxControlDeflection = maxDeflectionSlider.value;
		selectedControlSurface.fineControlDeflection = minDeflectionSlider.value;
	}
	
	/// <summary>
	/// Invoked by HingeKeyValuesChanged event listeners
	/// Sets selected HingedPart's keys
	/// </summary>
	public void HingeKeyValuesChanged () {
		if ( selectedHinge == null || !forwardEvents ) {
			return;
		}
		
		for (int i = 0 ; i < positiveKeyToggles.Length ; i++ ) {
			// Both toggles on cancel out to 0, same as neither.
			int magnitude = 0;
			
			if (positiveKeyToggles[i].isOn) {
				magnitude += 1;
			}
			
			if (negativeKeyToggles[i].isOn) {
				magnitude -= 1;
			}
			
			selectedHinge.keys[i] = magnitude;
		}
		
	}
}
