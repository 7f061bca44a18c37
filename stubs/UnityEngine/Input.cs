// A plain stand-in for Unity's engine, not Unity: keyboard and mouse input as the host sets it,
// PlayerPrefs saved to one file, and layers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {

	public enum KeyCode {
		None, Backspace, Tab, Return, Escape, Space, Delete,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
		Mouse0, Mouse1, Mouse2
	}

	/// <summary>Input as the host gives it: held keys and buttons, the pointer and named axes.</summary>
	public static class Input {
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
		static readonly bool[] buttons = new bool[3], buttonsBefore = new bool[3];
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; set; }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !before.Contains(key); }
		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return buttons[button] && !buttonsBefore[button]; }
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }

		// The host's side.
		public static void SetKey(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }
		public static void SetMouseButton(int button, bool down) { buttons[button] = down; }
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void ResetAll() {
			held.Clear(); before.Clear(); axes.Clear();
			for (int i = 0; i < 3; i++) buttons[i] = buttonsBefore[i] = false;
		}

		internal static void EndFrame() {
			before.Clear();
			before.UnionWith(held);
			Array.Copy(buttons, buttonsBefore, 3);
		}
	}

	/// <summary>Kept in memory and written to one file on Save; the file is read at first use.</summary>
	public static class PlayerPrefs {
		/// <summary>The file the prefs live in; the host may point it elsewhere before first use.</summary>
		public static string path = "PlayerPrefs.json";
		static Dictionary<string, string[]> values;

		static Dictionary<string, string[]> Values {
			get {
				if (values == null) {
					values = File.Exists(path)
						? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path))
						: new Dictionary<string, string[]>();
				}
				return values;
			}
		}

		static string Get(string key, string type) {
			return Values.TryGetValue(key, out string[] v) && v[0] == type ? v[1] : null;
		}

		public static void SetFloat(string key, float value) { Values[key] = new[] { "float", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture) }; }
		public static void SetString(string key, string value) { Values[key] = new[] { "string", value }; }
		public static int GetInt(string key, int defaultValue) {
			string v = Get(key, "int");
			return v == null ? defaultValue : int.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) {
			string v = Get(key, "float");
			return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, "string") ?? defaultValue; }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void Save() { File.WriteAllText(path, JsonSerializer.Serialize(Values)); }
		/// <summary>Forgets what is in memory, so the next use reads the file again, as a new run would.</summary>
		public static void Reload() { values = null; }
	}

	public struct LayerMask {
		// Unity's built-in layers, then the game's own (its settings): Root, PlacedPart, Strut.
		static readonly string[] names = {
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Root", "PlacedPart", "Strut"
		};

		public int value;

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }

		public static int NameToLayer(string layerName) {
			if (string.IsNullOrEmpty(layerName)) return -1;
			return Array.IndexOf(names, layerName);
		}
		public static int GetMask(params string[] layerNames) {
			int mask = 0;
			foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
			return mask;
		}
	}
}
