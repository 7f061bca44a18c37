/*
 * Drives a hinge joint from number keys once the craft is released. CraftSerializer's
 * OnCraftHasBecomeNonKinematic event reaches CheckForNoSelectedKey, subscribed while the component
 * is enabled. If any of the ten key slots is nonzero, a coroutine runs every frame, turning held
 * digit keys into a rotation about x that is written to the joint's target rotation. Awake must
 * cache the joint before that coroutine runs. Serialize and Deserialize store the key slots as
 * comma-separated text.
 */
using UnityEngine;
using System.Text;
using System.Collections;

public class HingedPart : SerializableComponent {

	// Fields
	private Vector3 currentRotation;
	/// <summary>
	/// Slot i is the weight added while digit i (top row or keypad) is held; 0 leaves that digit
	/// unbound.
	/// </summary>
	public int[] keys = new int[10];
	private ConfigurableJoint joint;
	
	// Private Methods
	void Awake () {
		currentRotation = Vector3.zero;
		joint = GetComponent<ConfigurableJoint>();
	}
	
	void OnEnable () {
		CraftSerializer.OnCraftHasBecomeNonKinematic += CheckForNoSelectedKey;
	}
	
	void OnDisable () {
		CraftSerializer.OnCraftHasBecomeNonKinematic -= CheckForNoSelectedKey;
	}
	
	/// <summary>
	/// Nothing starts when every slot is 0, so a hinge with no keys bound stays still.
	/// </summary>
	void CheckForNoSelectedKey () {
		bool anyKeySelected = false;
		foreach (int key in keys) {
			if (key != 0) {
				anyKeySelected = true;
				break;
			}
		}
		if (anyKeySelected) {
			StartCoroutine(PowerHinge());
		}
	}
	
	IEnumerator PowerHinge () {
		while (true) {
			// Turns at 100 degrees per second times the clamped input; holding a key weighted 1
			// for 0.5 s adds 50 degrees, until the clamp stops it at 90.
			currentRotation.x += Time.deltaTime * 100f * GetInput();
			currentRotation.x = Mathf.Clamp(currentRotation.x, -90, 90);
			// Once the joint is gone, the component disables itself and the loop ends.
			if (joint == null) {
				enabled = false;
				break;
			}
			joint.targetRotation = Quaternion.Euler(currentRotation);
			yield return null;
		}
	} 
	
	public int GetInput () {
		int input = 0;
		if (Input.GetKey (KeyCode.Alpha0) || Input.GetKey (KeyCode.Keypad0)) {
			input += keys[0];
		}
		if ( Input.GetKey (KeyCode.Alpha1) || Input.GetKey (KeyCode.Keypad1)) {
			input += keys[1];
		}
		if ( Input.GetKey (KeyCode.Alpha2) || Input.GetKey (KeyCode.Keypad2)) {
			input += keys[2];
		}
		if ( Input.GetKey (KeyCode.Alpha3) || Input.GetKey (KeyCode.Keypad3)) {
			input += keys[3];
		}
		if ( Input.GetKey (KeyCode.Alpha4) || Input.GetKey (KeyCode.Keypad4)) {
			input += keys[4];
		}
		if ( Input.GetKey (KeyCode.Alpha5) || Input.GetKey (KeyCode.Keypad5)) {
			input += keys[5];
		}
		if ( Input.GetKey (KeyCode.Alpha6) || Input.GetKey (KeyCode.Keypad6)) {
			input += keys[6];
		}
		if ( Input.GetKey (KeyCode.Alpha7) || Input.GetKey (KeyCode.Keypad7)) {
			input += keys[7];
		}
		if ( Input.GetKey (KeyCode.Alpha8) || Input.GetKey (KeyCode.Keypad8)) {
			input += keys[8];
		}
		if ( Input.GetKey (KeyCode.Alpha9) || Input.GetKey (KeyCode.Keypad9)) {
			input += keys[9];
		}
		// The sum is clamped, so keys 3 and 4 both weighted 1 and held together still give 1, and
		// a key weighted 1 plus one weighted -1 give 0.
		input = Mathf.Clamp(input, -1,1);
		
		
		return input;
	}
	
	// Serializeable Methods
	public override string Serialize () {
		var sb = new StringBuilder();
		// Writes exactly ten values, each followed by a comma, e.g. "1,0,0,-1,0,0,0,0,0,0,";
		// Deserialize's RemoveEmptyEntries drops the empty piece after the last comma.
		for ( int i = 0; i < 10; i++) {
			sb.Append(keys[i].ToString());
			sb.Append(",");
		}
		
		return sb.ToString ();
	}
	
	public override bool Deserialize(string s, CraftSerializer rootSerializer) {
		char[] delimiters = {','};
		var substrings = s.Split(delimiters, System.StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < substrings.Length; ++i) 
		{
			// An entry that fails to parse sets that slot to 0, and the method still returns true.
			int.TryParse(substrings[i], out keys[i]);
		}
		
		return true;
	}
}
