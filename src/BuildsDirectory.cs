using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The saved builds: their names, kept in PlayerPrefs across runs, and each build's craft text
/// under a key of its own.
/// </summary>
public class BuildsDirectory : MonoBehaviour {

	public static BuildsDirectory Instance;

	public CraftSerializer craft;
	public List<string> builds = new List<string>();

	private const string listKey = "builds";
	private const char separator = '\n';

	private void Awake() {
		Instance = this;
		builds = new List<string>(PlayerPrefs.GetString(listKey).Split(new char[] { separator }, System.StringSplitOptions.RemoveEmptyEntries));
	}

	/// <summary>
	/// Prefixed, so no build name can reach "currentCraft" or "savedCraft".
	/// </summary>
	private static string BuildKey(string name) {
		return "build/" + name;
	}

	/// <summary>
	/// Saving under a name that is already listed replaces its data and lists it once.
	/// </summary>
	public void SaveBuild(string name) {
		craft.SerializeCraft(BuildKey(name));
		if (!builds.Contains(name)) {
			builds.Add(name);
			SaveList();
		}
	}

	public void LoadBuild(string name) {
		craft.ClearAllChildren();
		craft.DeSerializeCraft(BuildKey(name));
	}

	public void DeleteBuild(string name) {
		builds.Remove(name);
		PlayerPrefs.DeleteKey(BuildKey(name));
		SaveList();
	}

	private void SaveList() {
		PlayerPrefs.SetString(listKey, string.Join(separator.ToString(), builds.ToArray()));
		PlayerPrefs.Save();
	}
}
