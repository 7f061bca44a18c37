/*
 * Lets the player place, move and delete parts in build mode. A held part hangs under tempParent,
 * which follows the mouse ray's hit on a placable surface and faces along that surface's normal.
 * The part is offset so its selected attachment point sits at the hit point. Keys rotate the part
 * or cycle through its attachment points, and a click attaches it to the collider it hits.
 * PickPart runs for the placer's whole lifetime: whenever the shared isPlacingObject flag is
 * false, it picks up placed parts or deletes struts. Menu events go through StopPlacing and start
 * Place or PlaceStrut. In symmetry mode a cloned partner is mirrored across x.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PartPlacer : MonoBehaviour {

	public LayerMask placableSurfaceLayers;
	public LayerMask pickableSurfaceLayers;
	public PartsDirectory directory;
	public Transform rootTrans;
	public Toggle symmetryToggle;
	public Material defaultMaterial;
	public Material placingMaterial;
	public Color validColor;
	public Color invalidColor;
	public Transform attachmentPointPrefab;
	public Material unselectedAttachMaterial;
	public Material selectedAttachMaterial;

	public bool symmetryMode {
		get;set;
	}

	/// <summary>
	/// Static flag shared with PickPart, which stays idle while it is true; Place and PlaceStrut
	/// set it while a part is held.
	/// </summary>
	private static bool isPlacingObject = false;
	public static bool IsPlacingObject {
		get { return isPlacingObject; }
	}
	
	/// <summary>
	/// The part now held; it is null once a part is committed, so StopPlacing does not destroy it.
	/// </summary>
	private Transform instance;
	private Transform symmetryPartner;
	/// <summary>
	/// Pivot placed at the hit point. Because the part hangs from it at minus its attachment point,
	/// rotating this pivots the part about that point.
	/// </summary>
	private Transform tempParent;

	/// <summary>
	/// Pooled markers that are reused for every part; marker i shows attachment point i of the held
	/// part.
	/// </summary>
	private Transform[] attachmentPointIndicators;

	private int ignoreRaycasts;
	private int strutLayer;

	private void Start () {
		ignoreRaycasts = LayerMask.NameToLayer("Ignore Raycast");
		strutLayer = LayerMask.NameToLayer("Strut");

		tempParent = new GameObject("tempParent").transform;

		attachmentPointIndicators = new Transform[10];
		for (int i = 0; i < attachmentPointIndicators.Length; i++) {
			attachmentPointIndicators[i] = Instantiate(attachmentPointPrefab) as Transform;
			attachmentPointIndicators[i].gameObject.SetActive(false);
		}

		// StopPlacing starts this loop again, since StopAllCoroutines also ends it.
		StartCoroutine(PickPart());
	}

	private void OnEnable()
	{
		PartsMenuItem.OnPartSelected += StartPlacingAPart;
		StrutButton.OnStrutButtonPressed += StartPlacingStrut;
	}

	private void OnDisable()
	{
		PartsMenuItem.OnPartSelected -= StartPlacingAPart;
		StrutButton.OnStrutButtonPressed -= StartPlacingStrut;
	}
	
	private void StartPlacingAPart(PartInfo partInfo) {
		StopPlacing();
		StartCoroutine(Place(partInfo.prefab, false));
	}

	private void StartPlacingStrut() {
		StopPlacing();
		StartCoroutine(PlaceStrut());
	}

	/// <summary>
	/// Stops a placement still running, with its held part and partner; PickPart, which runs for the
	/// placer's lifetime, starts again.
	/// </summary>
	private void StopPlacing() {
		// StopAllCoroutines also ends PickPart, so it is restarted on the next line.
		StopAllCoroutines();
		StartCoroutine(PickPart());
		if (instance != null) {
			// Indicators are unparented before the part is destroyed, so the pooled markers
			// survive.
			ClearAttachmentPointIndicatorsPastIndex(0);
			Destroy(instance.gameObject);
			if (symmetryMode && symmetryPartner != null)
				Destroy(symmetryPartner.gameObject);
		}
	}

	private IEnumerator PlaceStrut () {
		// A strut needs two clicks: the first sets anchor1 and body1, and the second sets anchor2
		// and body2 and commits the strut.
		instance = Instantiate(directory.strutPrefab) as Transform;
		Strut strut = instance.GetComponent<Strut>();

		isPlacingObject = true;
		// Waiting one frame keeps the input from the frame that started the strut out of the loop.
		yield return null;

		RaycastHit hitInfo;

		while (true) {
			// This is the fallback pose, 10 units in front of the camera under the cursor; a hit
			// overrides it.
			instance.position = Camera.main.ScreenToWorldPoint(Input.mousePosition + Vector3.forward * 10);
			
			if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo, 1000, placableSurfaceLayers)) {
				instance.position = hitInfo.point;

				// Clicks over UI are ignored, while a click that hits no placable surface cancels
				// and destroys the strut.
				if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject()) {
					strut.body1 = hitInfo.collider.rigidbody;
					strut.anchor1 = hitInfo.point;
					break;
				}
			}   
			else if (Input.GetMouseButtonDown(0)) {
				Destroy(instance.gameObject);
				isPlacingObject = false;
				yield break;
			}
			yield return null;
		}

		yield return null;

		while (true) {

			if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo, 1000, placableSurfaceLayers)) {
				
				strut.anchor2 = hitInfo.point;
				// The model is refreshed every frame, so the strut stretches from anchor1 to the
				// cursor.
				strut.UpdateModel();

				if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject()) {

					strut.body2 = hitInfo.collider.rigidbody;
					
					// The committed strut moves under rootTrans and instance is cleared, so later
					// cancels leave it alone.
					instance.parent = rootTrans;
					instance = null;
					break;
				}
			} else {

				strut.anchor2 = Camera.main.ScreenToWorldPoint(Input.mousePosition + Vector3.forward * 10);
				strut.UpdateModel();

				if (Input.GetMouseButtonDown(0)) {
					Destroy(instance.gameObject);
					isPlacingObject = false;
					yield break;
				}
			}

			yield return null;
		}


		isPlacingObject = false;
	}


	private IEnumerator PickPart() {
		while (true) {
			while (isPlacingObject)
				yield return null;

			// The extra frame stops the click that finished a placement from also picking a part.
			yield return null;
			
			while (!isPlacingObject) {
				RaycastHit hitInfo;
				if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject() && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo)) {
					// Clicking a strut deletes it outright instead of picking it up.
					if (hitInfo.collider.gameObject.layer == strutLayer) {
						Destroy(hitInfo.collider.gameObject);
					} else if (((1 << hitInfo.collider.gameObject.layer) & pickableSurfaceLayers.value) > 0) {
						instance = hitInfo.collider.transform;
						// Ignore Raycast lets the cursor ray pass through the picked part to the
						// surface behind it.
						instance.gameObject.layer = ignoreRaycasts;
						ChangeLayerOfChildSerializableObjects(instance.transform, ignoreRaycasts);
						// With isInScene true, Place moves the existing part and does not
						// instantiate prefab.
						StartCoroutine(Place(transform, true));
					}
				}

				yield return null;
			}
		}
	}

	private IEnumerator Place(Transform prefab, bool isInScene) {

		// Waiting one frame keeps the click that started this placement from committing it at
		// once.
		yield return null;


		if (!isInScene) {
			instance = Instantiate(prefab) as Transform;
		}

		// The pivot's rotation is reset so the part starts from identity before the first surface
		// normal is applied.
		tempParent.rotation = Quaternion.identity;

		instance.parent = tempParent;
		instance.localRotation = Quaternion.identity;
		
		SerializablePart sPart = instance.GetComponent<SerializablePart>();

		int attachmentPointIndex = sPart.selectedAttachmentPointIndex;
		// An attachment point at (0, 0.5, 0) gives a local position of (0, -0.5, 0), which puts
		// that point on the pivot and so on the hit surface.
		instance.localPosition = -sPart.selectedAttachmentPoint;


		// New parts get a freshly cloned partner. A picked part reuses its stored partner, or
		// symmetry and its toggle are switched off when it has none.
		if (symmetryMode) {
			if (!isInScene) {
				SetupSymmetryPartner();
			} else {
				if (sPart.symmetryPartner != null) {
					symmetryPartner = sPart.symmetryPartner;
				} else {
					// No symmetry partner, disable symmetry
					symmetryMode = false;
					symmetryToggle.isOn = false;
				}
			}

			if (symmetryMode) {
				symmetryPartner.localRotation = instance.localRotation;
			}
		} else {
			if (sPart.symmetryPartner != null) {
				// Moving a mirrored part with symmetry off destroys its partner and unlinks the
				// pair.
				Destroy(sPart.symmetryPartner.gameObject);
				sPart.symmetryPartner = null;
			}
			symmetryPartner = null;
		}

		ChangeSharedMaterialOfChildRenderers(instance, placingMaterial);
		// The held part and its children go to Ignore Raycast so the ray reaches the surface
		// beneath.
		ChangeLayerOfChildSerializableObjects(instance, ignoreRaycasts);

		SetupAttachmentPointIndicators(sPart);

		Vector3 rotationDelta = Vector3.zero;
		Vector3 previousHitNormal = Vector3.zero;

		isPlacingObject = true;

		while (true) {

			// The delta is cleared every frame, so each key press rotates exactly once.
			rotationDelta = Vector3.zero;

			// Shift picks 10-degree steps and otherwise steps are 90 degrees; the else-if chain
			// applies only one rotation key per frame.
			bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

			if (Input.GetKeyDown(KeyCode.W)) {
				if (shift) {
					rotationDelta.x += 10;
				} else {
					rotationDelta.x += 90;
				}
			} else if (Input.GetKeyDown(KeyCode.S)) {
				if (shift) {
					rotationDelta.x -= 10;
				} else {
					rotationDelta.x -= 90;
				}
			} else if (Input.GetKeyDown(KeyCode.A)) {
				if (shift) {
					rotationDelta.y += 10;
				} else {
					rotationDelta.y += 90;
				}
			} else if (Input.GetKeyDown(KeyCode.D)) {
				if (shift) {
					rotationDelta.y -= 10;
				} else {
					rotationDelta.y -= 90;
				}
			} else if (Input.GetKeyDown(KeyCode.Q)) {
				if (shift) {
					rotationDelta.z += 10;
				} else {
					rotationDelta.z += 90;
				}
			} else if (Input.GetKeyDown(KeyCode.E)) {
				if (shift) {
					rotationDelta.z -= 10;
				} else {
					rotationDelta.z -= 90;
				}
			}

			if (Input.GetKeyDown(KeyCode.R)) {
				attachmentPointIndex++;
				// Cycling wraps around: with three points, index 2 goes to 3 and then back to 0.
				if (attachmentPointIndex >= sPart.attachmentPoints.Length) {
					attachmentPointIndex = 0;
				}
				instance.localPosition = -sPart.attachmentPoints[attachmentPointIndex];
				sPart.selectedAttachmentPointIndex = attachmentPointIndex;
				rotationDelta = Vector3.zero;
				SetupAttachmentPointIndicators(sPart);
			}
		
			// Symmetry turned on partway through a placement gets a partner of its own.
			if (symmetryMode && symmetryPartner == null) {
				ClearAttachmentPointIndicatorsPastIndex(0);
				SetupSymmetryPartner();
				SetupAttachmentPointIndicators(sPart);
			}

			RaycastHit hitInfo;
			if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo, 1000, placableSurfaceLayers)) {
				// placingMaterial is shared, so this tint recolours the held part and its partner
				// together.
				placingMaterial.SetColor("_ShadingColor", validColor);
				tempParent.position = hitInfo.point;

				// A new surface normal snaps the pivot to face along it and drops earlier key
				// rotations; key rotations apply only while the normal stays the same.
				if (hitInfo.normal != previousHitNormal) {
					tempParent.rotation = Quaternion.LookRotation(hitInfo.normal);
				} else {
					tempParent.Rotate(rotationDelta.x, rotationDelta.y, 0, Space.Self);
					tempParent.Rotate(0, 0, rotationDelta.z, Space.Self);
				}

				previousHitNormal = hitInfo.normal;

				SerializablePart parentPart = hitInfo.collider.gameObject.GetComponent<SerializablePart>();

				if (symmetryMode) {
					Quaternion rotation = tempParent.rotation;
					// Negating x and w gives the rotation reflected across a plane of constant x,
					// which matches how positions are mirrored on x below.
					rotation.x *= -1;
					rotation.w *= -1;
					symmetryPartner.rotation = rotation;

					// With no partnered parent, the part is mirrored about the hit collider's x. A
					// collider at x 2 and a part at x 3.5 give localX 1.5, which puts the partner
					// at x 0.5.
					if (parentPart == null || parentPart.symmetryPartner == null) {
						Vector3 worldPosition = instance.position;
						float localX = worldPosition.x - hitInfo.collider.transform.position.x;
						worldPosition.x -= localX *2;

						symmetryPartner.position = worldPosition;
					} else {
						// With a partnered parent, the offset from the hit collider is flipped on
						// x and applied from that parent's partner: an offset of (1, 0, 2) becomes
						// (-1, 0, 2).
						Vector3 relativePosition = instance.position - hitInfo.collider.transform.position;
						relativePosition.x *= -1;
						symmetryPartner.position = parentPart.symmetryPartner.position + relativePosition;
					}
				}

				if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject()) {
					instance.gameObject.layer = LayerMask.NameToLayer("PlacedPart");
					ChangeLayerOfChildSerializableObjects(instance, LayerMask.NameToLayer("PlacedPart"));
					ChangeSharedMaterialOfChildRenderers(instance, defaultMaterial);
					// Committing reparents the part onto the collider it hit, so it moves with
					// that part.
					instance.parent = hitInfo.collider.transform;

					if (symmetryMode) {
						// Both parts record each other, and the partner takes the same attachment
						// index so it is restored the same way.
						sPart.symmetryPartner = symmetryPartner;
						
						SerializablePart symmSPart = symmetryPartner.GetComponent<SerializablePart>();
						symmSPart.symmetryPartner = instance;
						symmSPart.selectedAttachmentPointIndex = attachmentPointIndex;

						ChangeLayerOfChildSerializableObjects(symmetryPartner, LayerMask.NameToLayer("PlacedPart"));

						if (parentPart == null || parentPart.symmetryPartner == null) {
							symmetryPartner.parent = hitInfo.collider.transform;
						} else {
							// Mirrored parts hang on mirrored parents, so the two sides stay
							// paired.
							symmetryPartner.parent = parentPart.symmetryPartner.transform;
						}
					}

					if (!isInScene) {
						// A part taken from the menu is placed repeatedly: after each commit a
						// fresh copy is held until a click misses every surface.
						instance = Instantiate(prefab) as Transform;
						instance.parent = tempParent;
						instance.localRotation = Quaternion.identity;

						sPart = instance.GetComponent<SerializablePart>();

						sPart.selectedAttachmentPointIndex = attachmentPointIndex;
						instance.localPosition = -sPart.selectedAttachmentPoint;
						ChangeLayerOfChildSerializableObjects(instance, ignoreRaycasts);

						if (symmetryMode) {
							SetupSymmetryPartner();
							symmetryPartner.localRotation = Quaternion.identity;
						}

						ChangeSharedMaterialOfChildRenderers(instance, placingMaterial);
						SetupAttachmentPointIndicators(sPart);
					} else {
						ClearAttachmentPointIndicatorsPastIndex(0);
						// A picked-up part ends placement after a single commit.
						instance = null;
						break;
					}
				}
			} else {
				placingMaterial.SetColor("_ShadingColor", invalidColor);
				// With no hit, the part floats 10 units in front of the camera under the cursor.
				tempParent.position =  Camera.main.ScreenToWorldPoint(Input.mousePosition + Vector3.forward * 10);
				if (symmetryMode && symmetryPartner != null) {
					// The partner is parked far away at 10000 on every axis, out of view.
					symmetryPartner.transform.position = Vector3.one * 10000;
				}

				if (Input.GetMouseButtonDown(0)) {
					ClearAttachmentPointIndicatorsPastIndex(0);
					// A click that misses every surface cancels, destroying the held part,
					// including a picked-up one, and its partner.
					Destroy(instance.gameObject);
					
					if (symmetryMode) {
						Destroy(symmetryPartner.gameObject);
					}

					break;
				}
			}
			

			yield return null;
		}

		// This is reached only after a break, either a commit of a picked part or a cancel.
		isPlacingObject = false;

	}


	private void ChangeSharedMaterialOfChildRenderers(Transform parent, Material newMaterial) {
		MeshRenderer[] renderers = parent.GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < renderers.Length; i++) {
			// Setting sharedMaterial swaps the material asset on each renderer; the partner is
			// recoloured too when symmetry is on.
			renderers[i].sharedMaterial = newMaterial;
		}

		if (symmetryMode && symmetryPartner != null) {
			renderers = symmetryPartner.GetComponentsInChildren<MeshRenderer>();
			for (int i = 0; i < renderers.Length; i++) {
				renderers[i].sharedMaterial = newMaterial;
			}
		}
	}

	private void ChangeLayerOfChildSerializableObjects(Transform parent, int newLayer) {
		SerializablePart[] serializableParts = parent.GetComponentsInChildren<SerializablePart>();
		for (int i = 0; i < serializableParts.Length; i++) {
			serializableParts[i].gameObject.layer = newLayer;
		}
	}
	
	private void SetupAttachmentPointIndicators(SerializablePart sPart) {
		for (int i  = 0 ; i < sPart.attachmentPoints.Length; i++) {
			attachmentPointIndicators[i].gameObject.SetActive(true);
			// Each marker is parented to the part so it follows the part's moves and rotations.
			attachmentPointIndicators[i].parent = sPart.transform;
			attachmentPointIndicators[i].localPosition = sPart.attachmentPoints[i];
			if (sPart.selectedAttachmentPointIndex == i) {
				attachmentPointIndicators[i].renderer.sharedMaterial = selectedAttachMaterial;
			} else {
				attachmentPointIndicators[i].renderer.sharedMaterial = unselectedAttachMaterial;
			}
		}
		// Markers past this part's attachment count are hidden and detached.
		ClearAttachmentPointIndicatorsPastIndex(sPart.attachmentPoints.Length);
	}

	private void ClearAttachmentPointIndicatorsPastIndex(int index) {
		for (int i = index; i < attachmentPointIndicators.Length; i++) {
			// Detaching the markers keeps them in the pool when the part they were on is
			// destroyed.
			attachmentPointIndicators[i].parent = null;
			attachmentPointIndicators[i].gameObject.SetActive(false);
		}
	}

	private void SetupSymmetryPartner() {
		// The clone copies the held part with all its children, which is why indicators are
		// cleared before this is called.
		symmetryPartner = Instantiate(instance) as Transform;
	}
}
