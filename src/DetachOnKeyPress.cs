/*
 * Detaches a part when one of its selected number keys is pressed. Once the craft turns
 * non-kinematic, a per-frame key poll starts only if at least one of the ten keyCodes entries is
 * set. The first matching press destroys the cached joints (when detach is true), raises
 * OnDetached and stops polling. keyCodes round-trips through Serialize and Deserialize as
 * comma-separated True/False values.
 */
using UnityEngine;
using System.Collections;

public class DetachOnKeyPress : SerializableComponent {

	private Joint[] joints;
	/// <summary>
	/// Index n stands for digit key n on the top row or the keypad; the poll reads exactly ten
	/// entries.
	/// </summary>
	public bool[] keyCodes = new bool[10];
	public bool detach = true;
	
	public delegate void Detached ();
	public event Detached OnDetached;
	
	private void Awake () {
		// Joints are cached here, so joints added after Awake are not destroyed on detach.
		joints = GetComponents<Joint>();
	}
	
	private void OnEnable () {
		// Subscribed only while enabled, so a disabled part, including one that has already
		// detached, ignores the craft going non-kinematic.
		CraftSerializer.OnCraftHasBecomeNonKinematic += CheckForNoSelectedKey;
	}
	
	private void OnDisable () {
		CraftSerializer.OnCraftHasBecomeNonKinematic -= CheckForNoSelectedKey;
	}
	
	private void CheckForNoSelectedKey () {
		bool anyKeySelected = false;
		
		for (int i = 0 ; i < 10 ; i++) {
			if (keyCodes[i]) {
				anyKeySelected = true;
				break;
			}
		}
		
		if (anyKeySelected) {
			StartCoroutine( CheckForInput() );
		}
	}
	
	private IEnumerator CheckForInput () {
		
		while (true) {
			
			if (keyCodes[0]) {
				if (Input.GetKeyDown (KeyCode.Alpha0) || Input.GetKeyDown (KeyCode.Keypad0) ) {
					DestroyJoints();
				}
			}
			
			if (keyCodes[1]) {
				if (Input.GetKeyDown (KeyCode.Alpha1) || Input.GetKeyDown (KeyCode.Keypad1) ) {
					DestroyJoints();
				}
			}
			
			if (keyCodes[2]) {
				if (Input.GetKeyDown (KeyCode.Alpha2) || Input.GetKeyDown (KeyCode.Keypad2) ) {
					DestroyJoints();
				}
			}
			
			if (keyCodes[3]) {
				if (Input.GetKeyDown (KeyCode.Alpha3) || Input.GetKeyDown (KeyCode.Keypad3) ) {
					DestroyJoints();
				}
			}
			
			if (keyCodes[4]) {
				if (Input.GetKeyDown (KeyCode.Alpha4) || Input.GetKeyDown (KeyCode.Keypad4) ) {
					DestroyJoints();
				}
			}
			
			if (keyCodes[5]) {
				if (Input.GetKeyDown (KeyCode.Alpha5) || Input.GetKeyDown (KeyCode.Keypad5) ) {
					DestroyJoints();
				}
			}
			
			if (keyCodes[6]) {
				if (Input.GetKeyDown (KeyCode.Alpha6) || Input.GetKeyDown (KeyCode.Keypad6) ) {
					DestroyJoints();
				}
			}
			
			if (keyCodes[7]) {
				if (Input.GetKeyDown (KeyCode.Alpha7) || Input.GetKeyDown (KeyCode.Keypad7) ) {
					DestroyJoints();
				}
			}
			
			if (keyCodes[8]) {
				if (Input.GetKeyDown (KeyCode.Alpha8) || Input.GetKeyDown (KeyCode.Keypad8) ) {
					DestroyJoints();
				}
			}
			
			if (keyCodes[9]) {
				if (Input.GetKeyDown (KeyCode.Alpha9) || Input.GetKeyDown (KeyCode.Keypad9) ) {
					DestroyJoints();
				}
			}
			
			yield return null;
		}
	}
	
	private void DestroyJoints () {
		if (detach) {
			for (int i = 0 ; i < joints.Length ; i++) {
				Destroy (joints[i]);
			}
		}
		
		if ( OnDetached != null ) {
			OnDetached();
		}
		
		// Disabling does not stop a running coroutine, so it is stopped as well: a part detaches
		// once.
		StopAllCoroutines();
		enabled = false;
	}
	
	public override string Serialize () {
		System.Text.StringBuilder str = new System.Text.StringBuilder();
		
		for (int i = 0 ; i < 10 ; i++) {
			// bool.ToString writes True or False, which bool.TryParse reads back; the trailing
			// comma leaves an empty entry that Deserialize drops through RemoveEmptyEntries.
			str.Append( keyCodes[i].ToString() );
			str.Append( "," );
		}
		
		return str.ToString();
	}
	
	public override bool Deserialize ( string s, CraftSerializer rootSerializer ) {
		char[] delimiters = { ',' };
		
		string[] keys = s.Split( delimiters, System.StringSplitOptions.RemoveEmptyEntries );
		
		for (int i = 0 ; i < keys.Length ; i++) {
			// An entry that fails to parse sets that key to false.
			bool.TryParse( keys[i], out keyCodes[i] );
		}
		
		return true;
	}
}
