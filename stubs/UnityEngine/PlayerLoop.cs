// A plain stand-in for Unity's engine, not Unity: the player loop that the host drives (scenes,
// messages, coroutines, Invoke, destroys), and Application and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	/// <summary>The host's side of the engine: register scenes, load one, step frames.</summary>
	public static class PlayerLoop {
		internal struct PendingInvoke {
			public MonoBehaviour target;
			public string method;
			public float due;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static bool building;
		static int pendingScene = -1;

		internal static int loadedLevel = -1;
		internal static string loadedLevelName = "";

		/// <summary>True once Application.Quit has been called; the host's loop ends.</summary>
		public static bool quitRequested;
		/// <summary>Exceptions thrown by the game's messages, logged and counted as Unity would.</summary>
		public static int exceptionCount;

		/// <summary>Adds a scene by name; its index is the order of registration.</summary>
		public static void RegisterScene(string name, Action build) {
			int i = scenes.FindIndex(s => s.Key == name);
			if (i >= 0) scenes[i] = new KeyValuePair<string, Action>(name, build);
			else scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		internal static int SceneIndex(string name) { return scenes.FindIndex(s => s.Key == name); }
		internal static void RequestLoad(int index) {
			if (index < 0 || index >= scenes.Count) { Debug.LogError("Scene " + index + " couldn't be loaded"); return; }
			pendingScene = index;
		}

		public static void LoadScene(string name) { LoadScene(SceneIndex(name)); }

		/// <summary>Unloads the current scene and loads another at once, as at the end of a frame.</summary>
		public static void LoadScene(int index) {
			pendingScene = -1;
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && (object)g.transform.parent == null) DestroyNow(g);
			destroyQueue.Clear();
			invokes.Clear();
			loadedLevel = index;
			loadedLevelName = scenes[index].Key;
			building = true;
			try { scenes[index].Value(); }
			finally { building = false; }
			foreach (GameObject g in objects.ToArray())
				if ((object)g.transform.parent == null) HierarchyCreated(g);
		}

		/// <summary>Makes a GameObject hierarchy a prefab asset: outside every scene, never sent messages.</summary>
		public static GameObject MakeAsset(GameObject root) {
			foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) {
				t.gameObject.isAsset = true;
				objects.Remove(t.gameObject);
				foreach (Component c in t.gameObject.components) components.Remove(c);
			}
			return root;
		}

		/// <summary>Runs frames until the count is reached or the game quits.</summary>
		public static void Run(int frames) {
			for (int i = 0; i < frames && !quitRequested; i++) Step();
		}

		/// <summary>One frame: Start, FixedUpdate, physics and its messages, Update, coroutines, Invoke,
		/// destroys, a pending scene load and the input edges.</summary>
		public static void Step() {
			Time.frameCount++;
			RunStarts();
			// FixedUpdate runs exactly once per frame here, with fixedDeltaTime tied to deltaTime,
			// whereas Unity runs it zero or more times per frame to keep pace with fixed time.
			Broadcast("FixedUpdate");
			Physics.Simulate(Time.fixedDeltaTime);
			RunStarts();
			Broadcast("Update");
			Broadcast("LateUpdate");
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour m && m.coroutines.Count > 0 && !m.destroyed && m.gameObject.activeInHierarchy) {
					foreach (Coroutine co in m.coroutines.ToArray())
						if (!co.done && co.startFrame != Time.frameCount) Advance(m, co);
				}
			}
			float now = Time.time;
			foreach (PendingInvoke inv in invokes.ToArray()) {
				if (inv.due <= now + 1e-5f) {
					invokes.Remove(inv);
					if (!inv.target.destroyed) Send(inv.target, inv.method, null);
				}
			}
			foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
			destroyQueue.Clear();
			if (pendingScene >= 0) LoadScene(pendingScene);
			Input.EndFrame();
			Time.time += Time.deltaTime;
		}

		static void RunStarts() {
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour b && b.awoken && !b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) {
					b.started = true;
					Send(b, "Start", null);
				}
			}
		}

		static void Broadcast(string message) {
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour b && b.started && b.enabled && !b.destroyed && !b.destroyQueued && b.gameObject.activeInHierarchy)
					Send(b, message, null);
		}

		internal static void Advance(MonoBehaviour owner, Coroutine co) {
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { LogException(e); more = false; }
			if (!more) {
				co.done = true;
				owner.coroutines.Remove(co);
			}
		}

		internal static bool Send(Component target, string message, object arg) {
			MethodInfo m = FindMethod(target.GetType(), message);
			if (m == null) return false;
			try { m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { arg }); }
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			return true;
		}

		static void LogException(Exception e) {
			exceptionCount++;
			Console.Error.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		static MethodInfo FindMethod(Type type, string name) {
			if (!methodCache.TryGetValue(type, out Dictionary<string, MethodInfo> byName))
				methodCache[type] = byName = new Dictionary<string, MethodInfo>();
			if (byName.TryGetValue(name, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
				}
				if (found != null) break;
			}
			byName[name] = found;
			return found;
		}

		static bool Live(GameObject g) { return !building && !g.isAsset; }

		internal static void ComponentAdded(Component c) {
			if (c.gameObject.isAsset) return;
			components.Add(c);
			if (Live(c.gameObject) && c.gameObject.activeInHierarchy) Wake(c);
		}

		/// <summary>Registers a new hierarchy's components; once live, sends Awake and OnEnable.</summary>
		internal static void HierarchyCreated(GameObject root) {
			List<Component> added = new List<Component>();
			foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
				foreach (Component c in t.gameObject.components)
					if (!components.Contains(c)) { components.Add(c); }
			if (building) return;
			foreach (Transform t in root.GetComponentsInChildren<Transform>(false))
				foreach (Component c in t.gameObject.components.ToArray()) added.Add(c);
			foreach (Component c in added) if (!c.destroyed && c.gameObject.activeInHierarchy) Wake(c);
		}

		static void Wake(Component c) {
			if (c is Behaviour b) {
				if (b.awoken) return;
				b.awoken = true;
				if (b is MonoBehaviour) {
					Send(b, "Awake", null);
					if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) SendEnable(b);
					return;
				}
			}
			c.EngineAwake();
		}

		internal static void SendEnable(Behaviour b) {
			if (b.enableSent || !(b is MonoBehaviour)) return;
			b.enableSent = true;
			Send(b, "OnEnable", null);
		}

		internal static void SendDisable(Behaviour b) {
			if (!b.enableSent) return;
			b.enableSent = false;
			Send(b, "OnDisable", null);
		}

		internal static void ActiveChanged(GameObject g, bool nowActive) {
			if (!Live(g)) return;
			foreach (Transform t in g.GetComponentsInChildren<Transform>(true)) {
				foreach (Component c in t.gameObject.components.ToArray()) {
					if (nowActive && t.gameObject.activeInHierarchy) {
						if (c is Behaviour b && b.awoken) { if (b.enabled) SendEnable(b); }
						else Wake(c);
					} else if (!nowActive && c is MonoBehaviour m) {
						SendDisable(m);
						m.StopAllCoroutines();
					}
				}
			}
		}

		/// <summary>Until the end of the frame the object stays, but gets no more Update or FixedUpdate.</summary>
		internal static void QueueDestroy(Object o) {
			if (!destroyQueue.Contains(o)) destroyQueue.Add(o);
			o.destroyQueued = true;
			if (o is GameObject g)
				foreach (Component c in g.GetComponentsInChildren<Component>(true)) c.destroyQueued = true;
		}

		internal static void DestroyNow(Object o) {
			if (o.destroyed) return;
			if (o is GameObject g) {
				Transform[] all = g.GetComponentsInChildren<Transform>(true);
				foreach (Transform t in all)
					foreach (Component c in t.gameObject.components.ToArray())
						if (c is MonoBehaviour m) SendDisable(m);
				foreach (Transform t in all)
					foreach (Component c in t.gameObject.components.ToArray())
						if (c is MonoBehaviour m && m.awoken) Send(m, "OnDestroy", null);
				if ((object)g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
				foreach (Transform t in all) {
					foreach (Component c in t.gameObject.components) Forget(c);
					t.gameObject.destroyed = true;
					objects.Remove(t.gameObject);
				}
			} else if (o is Component c) {
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				if (c is MonoBehaviour m && m.awoken) {
					SendDisable(m);
					Send(m, "OnDestroy", null);
				}
				Forget(c);
				c.gameObject.components.Remove(c);
			} else {
				o.destroyed = true;
			}
		}

		static void Forget(Component c) {
			c.destroyed = true;
			components.Remove(c);
			if (c is MonoBehaviour m) {
				m.StopAllCoroutines();
				invokes.RemoveAll(i => i.target == (object)m);
			}
		}

		internal static void Quit() {
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour m && m.awoken) Send(m, "OnApplicationQuit", null);
			quitRequested = true;
		}
	}

	public static class Application {
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		public static int loadedLevel { get { return PlayerLoop.loadedLevel; } }
		public static string loadedLevelName { get { return PlayerLoop.loadedLevelName; } }

		/// <summary>Loads the scene at the end of the frame, destroying the current one.</summary>
		public static void LoadLevel(string name) {
			int i = PlayerLoop.SceneIndex(name);
			if (i < 0) Debug.LogError("Level '" + name + "' couldn't be loaded");
			else PlayerLoop.RequestLoad(i);
		}
		public static void LoadLevel(int index) { PlayerLoop.RequestLoad(index); }
		public static void Quit() { PlayerLoop.Quit(); }
	}

	public static class Time {
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		/// <summary>A fixed frame time, so runs repeat.</summary>
		public static float deltaTime = 0.02f;
		public static float fixedDeltaTime { get { return deltaTime; } set { deltaTime = value; } }
		public static float time;
		public static int frameCount;
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class Resources {
		/// <summary>
		/// This does nothing here, unlike Unity, which frees assets that nothing references.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	public static class Screen {
		/// <summary>
		/// These are fixed values that any code may assign, whereas Unity's Screen.width and
		/// Screen.height are read-only and report the real window size.
		/// </summary>
		public static int width = 1024;
		public static int height = 768;
	}
}
