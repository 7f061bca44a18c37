using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Saves the craft's parts as a string under a PlayerPrefs key and rebuilds it from one, then hands
/// the parts to physics.
/// </summary>
public class CraftSerializer : MonoBehaviour {
	
	public delegate void CraftHasBecomeNonKinematic ();
	public static event CraftHasBecomeNonKinematic OnCraftHasBecomeNonKinematic;
	
	public bool deserializeOnStart;
	public bool makeNonKinematicOnStart;
	public bool serializeOnWillLoadScene;
	public bool adjustHeight = false;
	public SpawnPoint[] spawnPoints;
	
	public PartsDirectory directory;
	
	// Dictionary: Unique InstanceID of serialized object, Transform of serialized object
	private Dictionary<int, PartInfo> partDictionary;
	/// <summary>
	/// Parent and partner links are kept as saved instance IDs until all parts exist, then resolved
	/// to transforms.
	/// </summary>
	private struct PartInfo {
		public Transform transform;
		public int id;
		public int parentID;
		public int symmetryPartnerID;
		public int layer;
		public string serializedComponents;
	};
	
	public Transform GetTransformFromID ( int id ) {
		if ( partDictionary != null && partDictionary.ContainsKey( id ) ) {
			return partDictionary[id].transform;
		}
		
		return null;
	}
	
	private void Awake () {
		
		partDictionary = new Dictionary<int, PartInfo>();
		
		if ( deserializeOnStart ) {
			DeSerializeCraft("currentCraft");
		}
	}
	
	private void Start () {
		if (adjustHeight) {
			// The saved spawn index defaults to 0; an index past spawnPoints throws.
			transform.position = spawnPoints[PlayerPrefs.GetInt("spawnPoint",0)].point;
			AdjustHeight();
		}
		if ( makeNonKinematicOnStart ) {
			MakeNonKinematic();
		}
	}
	
	private void OnEnable () {
		LoadScene.OnWillLoadScene += OnWillLoadScene;
	}
	
	private void OnDisable () {
		LoadScene.OnWillLoadScene -= OnWillLoadScene;
	}
	
	private void OnWillLoadScene () {
		if ( serializeOnWillLoadScene ) {
			SerializeCraft("currentCraft");
		}
	}
	
	// Update is called once per frame
	private void Update () {
	
		if (Input.GetKeyDown(KeyCode.K)) {
			SerializeCraft("savedCraft");
		}
		else if (Input.GetKeyDown(KeyCode.L)) {
			ClearAllChildren();
			DeSerializeCraft("savedCraft");
		}
		else if (Input.GetKeyDown(KeyCode.Y)) {
			Debug.Log (PlayerPrefs.GetString("currentCraft"));
		}
		
	}
	
	/// <summary>
	/// Puts craft on ground
	/// </summary>
	private void AdjustHeight () {
		float minY = float.MaxValue;
		Transform[] transList = GetComponentsInChildren<Transform>();
		for (int i = 0 ; i < transList.Length ; i++) {
			if (transList[i].renderer != null) {
				minY = Mathf.Min ( minY, transList[i].renderer.bounds.min.y ) ;
			} else if (transList[i].collider != null) {
				minY = Mathf.Min ( minY, transList[i].collider.bounds.min.y ) ;
			}
		}
		// Shifts the lowest bound into an offset from the root, then raises the craft so its
		// lowest point sits one unit above the root's starting height.
		minY -= transform.position.y;
		transform.position += new Vector3(0f, minY*-1f+1f, 0f);
	}
	
	/// <summary>
	/// Saves key component data about every SerializablePart's transform
	/// </summary>
	public void SerializeCraft ( string craftName ) {
		
		SerializablePart[] parts = GetComponentsInChildren<SerializablePart>();
		
		System.Text.StringBuilder str = new System.Text.StringBuilder( string.Empty );
	
		Transform trans;
		Vector3 position, scale;
		Quaternion rotation;
		
		SerializableComponent serializableComponent;
		
		for (int i = 0 ; i < parts.Length ; i++) {
			
			trans = parts[i].transform;
			
			position = trans.position;
			rotation = trans.rotation;
			scale = trans.lossyScale;
			// Only the sign of each scale axis is saved, so scaled parts reload at unit size,
			// possibly mirrored.
			scale.x = scale.x > 0 ? 1 : -1;
			scale.y = scale.y > 0 ? 1 : -1;
			scale.z = scale.z > 0 ? 1 : -1;
			
			/* --- Data Format --- */
			
			// Name of Part
			str.Append( parts[i].nameString );
			str.Append( "," );
			
			// Unique ID of Part
			str.Append( parts[i].gameObject.GetInstanceID() );
			str.Append( "," );
			
			// Unique ID of Part's parent or 0 if Root Object
			if ( trans.parent.gameObject.layer == LayerMask.NameToLayer( "Root" ) ) {
				str.Append("0");
			}
			else {
				str.Append( trans.parent.gameObject.GetInstanceID() );
			}
			str.Append( "," );
			
			// The layer of the part
			str.Append( parts[i].gameObject.layer.ToString() );
			str.Append( "," );
			
			// Part's position, rotation, scale
			str.Append( position.x.ToString(CultureInfo.InvariantCulture) ); str.Append( "," );
			str.Append( position.y.ToString(CultureInfo.InvariantCulture) ); str.Append( "," );
			str.Append( position.z.ToString(CultureInfo.InvariantCulture) ); str.Append( "," );
			
			str.Append( rotation.x.ToString(CultureInfo.InvariantCulture) ); str.Append( "," );
			str.Append( rotation.y.ToString(CultureInfo.InvariantCulture) ); str.Append( "," );
			str.Append( rotation.z.ToString(CultureInfo.InvariantCulture) ); str.Append( "," );
			str.Append( rotation.w.ToString(CultureInfo.InvariantCulture) ); str.Append( "," );
			
			str.Append( scale.x.ToString(CultureInfo.InvariantCulture) ); str.Append( "," );
			str.Append( scale.y.ToString(CultureInfo.InvariantCulture) ); str.Append( "," );
			str.Append( scale.z.ToString(CultureInfo.InvariantCulture) ); str.Append( ","  );
			
			// The SerializablePart's selectedAttachmentPointIndex
			str.Append( parts[i].selectedAttachmentPointIndex );
			str.Append( "," );
			
			// Symmetry Partner ID or 0 if no partner
			if ( parts[i].symmetryPartner == null ) {
				str.Append("0");
			}
			else {
				str.Append( parts[i].symmetryPartner.gameObject.GetInstanceID() );
			}
			
			// End data common to to all SerializableParts
			str.Append( ":" );
			
			// Attempt to serialize additional data of the part's SerializableComponent
			serializableComponent = trans.GetComponent<SerializableComponent>();
			if ( serializableComponent != null ) {
				
				str.Append( "/" );
				
				str.Append( serializableComponent.Serialize() );
			}
			
			// Divider between SerializableParts
			str.Append( ";" );
		}
		
		PlayerPrefs.SetString(craftName, str.ToString() );
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Deserializes a part list
	/// </summary>
	public void DeSerializeCraft ( string craftName ) {
		
		string loadData = PlayerPrefs.GetString(craftName);
		
		// Delimiters
		char[] delimiters = { ';' };
		char[] partDataDelimiters = { ':' };
		char[] componentDelimiters = { '/' };
		char[] dataDelimiters = { ',' };
				
		string[] parts = loadData.Split( delimiters, System.StringSplitOptions.RemoveEmptyEntries );
		
		if ( parts.Length == 0 ) {
			return;
		}
		
		// One struct is reused for every part; serializedComponents is never reset, so a part
		// without component data keeps the previous part's text.
		PartInfo partInfo = new PartInfo();
		Transform prefab;
		SerializablePart sPart;
		
		// Make and initialize SerializableParts
		for (int i = 0 ; i < parts.Length ; i++) {

			// Split the parts into two strings: SerializablePart data and SerailzableComponent Data
			string[] partData = parts[i].Split( partDataDelimiters, System.StringSplitOptions.RemoveEmptyEntries );
			
			// This string will be the SerializablePart data
			string[] data = partData[0].Split( dataDelimiters, System.StringSplitOptions.RemoveEmptyEntries );
			
			int index = 0; // Aids in iterating thru string array
			
			// Name of prefab to instantiate
			string name = data[index++];
			prefab = directory.GetPrefabFromName( name );
			
			// Unique ids of the SerializablePart and its parent
			int.TryParse( data[index++], out partInfo.id );
			int.TryParse( data[index++], out partInfo.parentID );
			int.TryParse( data[index++], out partInfo.layer );

			// Trasnform's position / rotation / scale
			Vector3 position = Vector3.zero;
			float.TryParse( data[index++], NumberStyles.Float, CultureInfo.InvariantCulture, out position.x );
			float.TryParse( data[index++], NumberStyles.Float, CultureInfo.InvariantCulture, out position.y );
			float.TryParse( data[index++], NumberStyles.Float, CultureInfo.InvariantCulture, out position.z );
			Quaternion rotation = Quaternion.identity;
			float.TryParse( data[index++], NumberStyles.Float, CultureInfo.InvariantCulture, out rotation.x );
			float.TryParse( data[index++], NumberStyles.Float, CultureInfo.InvariantCulture, out rotation.y );
			float.TryParse( data[index++], NumberStyles.Float, CultureInfo.InvariantCulture, out rotation.z );
			float.TryParse( data[index++], NumberStyles.Float, CultureInfo.InvariantCulture, out rotation.w );
			Vector3 scale = Vector3.one;
			float.TryParse( data[index++], NumberStyles.Float, CultureInfo.InvariantCulture, out scale.x );
			float.TryParse( data[index++], NumberStyles.Float, CultureInfo.InvariantCulture, out scale.y );
			float.TryParse( data[index++], NumberStyles.Float, CultureInfo.InvariantCulture, out scale.z );
			
			scale.x = scale.x > 0 ? 1 : -1;
			scale.y = scale.y > 0 ? 1 : -1;
			scale.z = scale.z > 0 ? 1 : -1;
			
			if ( prefab == null ) {
				Debug.Log( name );
			}
			
			// Unknown names are skipped; children or partners pointing to them will then throw
			// during the hierarchy pass.
			if ( prefab == null ) {
				continue;
			}
			
			// Instantiate a prefab and record the transform info in a PartInfo struct to be used after all parts are instantiated
			partInfo.transform = Instantiate( prefab, position, rotation ) as Transform;
			partInfo.transform.localScale = scale;
			sPart = partInfo.transform.GetComponent<SerializablePart>();
			
			// Get selected AttachmentPoint Index
			int.TryParse( data[index++], out sPart.selectedAttachmentPointIndex );
			
			// Get unique ID of SymmetryPartner or 0 if it doesnt have a SymmetryPartner
			int.TryParse( data[index++], out partInfo.symmetryPartnerID );
			
			// Get Serialized Component Data
			if ( partData.Length > 1 ) {
				
				partInfo.serializedComponents = partData[1];
			}
			
			// Keep this in a dictionary to access during next phases of this method
			partDictionary.Add( partInfo.id, partInfo );
		}
		
		// Establish Hierarchy after all SerializableParts have been instantiated
		foreach (KeyValuePair<int, PartInfo> pair in partDictionary) {
			
			if ( pair.Value.parentID == 0 ) {
				
				pair.Value.transform.parent = transform;
				
			} else {
				
				// Needs every parent present in this load.
				pair.Value.transform.parent = partDictionary[pair.Value.parentID].transform;
			}
			
			// Assign SymmetryPartner if it is not 0
			if ( pair.Value.symmetryPartnerID != 0 ) {
				
				sPart = pair.Value.transform.GetComponent<SerializablePart>();
				sPart.symmetryPartner = partDictionary[pair.Value.symmetryPartnerID].transform;
			}
			
			
			
			pair.Value.transform.gameObject.layer = pair.Value.layer;
			
			
			
			// Deserialize additional data
			if ( pair.Value.serializedComponents != null ) {
				
				if ( pair.Value.serializedComponents != string.Empty ) {
					
					// The stored text starts with '/', so RemoveEmptyEntries leaves the component
					// data at index 0.
					string[] componentData = pair.Value.serializedComponents.Split( componentDelimiters, System.StringSplitOptions.RemoveEmptyEntries );
					
					SerializableComponent sComp = pair.Value.transform.GetComponent<SerializableComponent>();
					if ( sComp != null ) {
						
						sComp.Deserialize( componentData[0], this );
						
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Makes all SerializableParts and their ancestors non kinematic
	/// Sets their joint's connected body if necessary
	/// Invokes CraftHasBecomeNonKinematic event if there are event listeners
	/// </summary>
	private void MakeNonKinematic () {
		
		// Destroy all blockers
		GameObject[] blockers = GameObject.FindGameObjectsWithTag("AttachmentBlocker");
		
		for (int i = 0; i < blockers.Length; i++) {
			Destroy(blockers[i].gameObject);
		}
		
		// Kinematic part toggles
		SerializablePart[] parts = GetComponentsInChildren<SerializablePart>();
		Rigidbody rb;
		Rigidbody parentRb;
 		for (int i = 0 ; i < parts.Length ; i++) {
			
			Strut strut = parts[i].GetComponent<Strut>();
			if (strut != null) {
				// Struts take their own path and skip the joint setup below.
				strut.Rigify();
				continue;
			}
			
			rb = parts[i].rigidbody;
			parentRb = parts[i].transform.parent.rigidbody;
						
			// Make the rigidbody not kinematic
			if (rb != null) {
				
				// Make it not kinematic
				rb.isKinematic = false;
				
				// Set its connected body
				if (parentRb != null) {

					ConfigurableJoint joint = parts[i].GetComponent<ConfigurableJoint>();
					
					if (joint != null) {
						
						joint.anchor = parts[i].selectedAttachmentPoint;
						// Each joint connects to the parent's body while hierarchy still exists;
						// unparenting afterwards keeps the links and leaves every body simulated
						// on its own.
						joint.connectedBody = parentRb;
						joint.autoConfigureConnectedAnchor = true; 
					}
				}
			}
		}
		
		// Put all parts at the root level
		for (int i = 0 ; i < parts.Length ; i++) {
			parts[i].transform.parent = null;
		}
		
		// Needs a Rigidbody on this root.
		rigidbody.isKinematic = false;
		if ( OnCraftHasBecomeNonKinematic != null ) {
			OnCraftHasBecomeNonKinematic();
		}
	}
	
	public void ClearAllChildren () {
		List<GameObject> objList = new List<GameObject>();
		foreach ( Transform child in transform ) {
			objList.Add(child.gameObject);
			// Parts placed on the pig's model sit under it, so they are cleared as well.
			if ( child.tag == "Pig" ) {
				foreach ( Transform part in child ) {
					objList.Add(part.gameObject);
				}
			}
		}
		
		for (int i = 0; i < objList.Count; i++) {
			
			// Objects tagged "Pig" remain; the dictionary is cleared anyway.
			if ( objList[i].tag != "Pig" ) {
				Destroy(objList[i]);
			}
		}
		
		partDictionary.Clear();
	}
}
