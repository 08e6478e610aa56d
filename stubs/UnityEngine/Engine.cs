// Stand-in of Unity's player loop: the host's API (scenes, frames, input, focus, quit) and the message dispatch (engine stand-in; see README)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public static class Engine {
		public static Action<string> Output = Console.WriteLine;
		public static void Log(string line) => Output?.Invoke(line);
		public static event Action<float> TweenUpdate;
		public static event Action ResetHook;
		public static bool QuitRequested;

		internal static readonly List<GameObject> objects = new List<GameObject>();        // live objects in creation order (no prefabs)
		internal static readonly List<Component> components = new List<Component>();       // their components in creation order
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
		static readonly List<GameObject> prefabs = new List<GameObject>();
		static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		internal static bool building;     // lifecycle messages wait (scene builder, Instantiate)
		internal static Scene active = new Scene("", -1);
		static string pendingScene;
		static AsyncOperation pendingOp;
		static bool quitSent;

		// for the other stand-ins: a snapshot of the live components, in creation order
		internal static List<T> Components<T>() {
			var l = new List<T>();
			foreach (Component c in components) if (c is T t && !c.destroyed) l.Add(t);
			return l;
		}

		// ---- host API ----
		public static void AddScene(string name, Action build) {
			int i = scenes.FindIndex(s => s.name == name);
			if (i >= 0) scenes[i] = (name, build); else scenes.Add((name, build));
		}
		public static void LoadScene(string name) { pendingScene = null; DoLoad(name); }
		public static GameObject MakePrefab(GameObject go) {
			if (go.tr.parentT != null) { go.tr.parentT.children.Remove(go.tr); go.tr.parentT = null; }
			MarkPrefab(go);
			prefabs.Add(go);
			return go;
		}
		internal static void MarkPrefab(GameObject g) {
			g.prefab = true;
			objects.Remove(g);
			foreach (Component c in g.components) RemoveLive(c);
			foreach (Transform ch in g.tr.children) MarkPrefab(ch.go);
		}

		public static void Run(float seconds) {
			int n = (int)Math.Round(seconds * 60);
			for (int i = 0; i < n && !QuitRequested; i++) Frame(1f / 60);
		}

		public static void Frame(float unscaledDt) {
			Time.Advance(unscaledDt);
			Input.NextFrame();
			StartPass();
			Time.fixedAcc += Time.deltaTime;
			// At most 8 fixed steps run in one frame and the remaining accumulated time is
			// dropped; Unity limits fixed-step catch-up through Time.maximumDeltaTime instead.
			for (int steps = 0; Time.fixedAcc >= Time.fixedDeltaTime - 1e-6; steps++) {
				if (steps == 8) { Time.fixedAcc = 0; break; }
				Time.fixedAcc -= Time.fixedDeltaTime;
				Time.inFixed = true;
				try {
					Pass("FixedUpdate");
					Physics.Simulate(Time.fixedDeltaTime);
				} finally { Time.inFixed = false; }
			}
			StartPass();
			Pass("Update");
			CoroutinePass();
			InvokePass();
			try { TweenUpdate?.Invoke(Time.deltaTime); } catch (Exception e) { LogException(e); }
			Pass("LateUpdate");
			ProcessDestroys();
			if (pendingScene != null) {
				string s = pendingScene;
				pendingScene = null;
				DoLoad(s);
			}
		}

		public static void Reset() {
			pendingScene = null; pendingOp = null;
			foreach (GameObject g in objects.ToArray()) if (!g.destroyed && g.tr.parentT == null) DestroyNow(g);
			foreach (GameObject g in prefabs) DestroyNow(g);
			objects.Clear(); components.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); prefabs.Clear();
			building = false;
			active = new Scene("", -1);
			QuitRequested = quitSent = false;
			Time.Reset();
			Input.Reset();
			SceneManager.ClearEvents();
			ResetHook?.Invoke();
		}

		public static void SetFocus(bool focus) {
			foreach (MonoBehaviour m in behaviours.ToArray())
				if (m.awoken && !m.destroyed && m.go.activeInHierarchy) Call(m, "OnApplicationFocus", focus);
		}

		public static void Quit() {
			if (!quitSent) {
				quitSent = true;
				foreach (MonoBehaviour m in behaviours.ToArray())
					if (m.awoken && !m.destroyed) Call(m, "OnApplicationQuit");
				PlayerPrefs.Save();
			}
			QuitRequested = true;
		}

		public static void PressKey(KeyCode key) => Input.pending.Add(key);
		public static void SetMouse(Vector2 viewportPoint, bool held) { Input.nextMouse = viewportPoint; Input.nextHeld = held; }

		// ---- scenes ----
		internal static string SceneName(int index) => index >= 0 && index < scenes.Count ? scenes[index].name : "#" + index;
		internal static AsyncOperation RequestLoad(string name) {
			if (scenes.FindIndex(s => s.name == name) < 0) {
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			pendingScene = name;
			return pendingOp = new AsyncOperation();
		}
		static void DoLoad(string name) {
			int idx = scenes.FindIndex(s => s.name == name);
			if (idx < 0) throw new ArgumentException("no scene " + name);
			foreach (GameObject g in objects.ToArray()) if (!g.destroyed && g.tr.parentT == null && !g.kept) DestroyNow(g);
			destroys.RemoveAll(d => d.obj.destroyed);
			active = new Scene(name, idx);
			Log("[scene] " + name);
			building = true;
			try { scenes[idx].build(); } finally { building = false; }
			foreach (MonoBehaviour m in behaviours.ToArray())
				if (!m.awoken && !m.destroyed && m.go.activeInHierarchy) Wake(m);
			ProcessDestroys();
			if (pendingOp != null) { pendingOp.isDone = true; pendingOp = null; }
			SceneManager.RaiseLoaded(active);
		}

		// ---- lifecycle ----
		internal static void AddLive(Component c) {
			components.Add(c);
			if (c is MonoBehaviour m) behaviours.Add(m);
		}
		static void RemoveLive(Component c) {
			components.Remove(c);
			if (c is MonoBehaviour m) behaviours.Remove(m);
		}

		internal static void Wake(MonoBehaviour m) {
			if (m.destroyed || !m.go.activeInHierarchy) return;
			if (!m.awoken) { m.awoken = true; Call(m, "Awake"); }
			if (m.isEnabled && !m.onEnabled && !m.destroyed && m.go.activeInHierarchy) { m.onEnabled = true; Call(m, "OnEnable"); }
		}
		static void Disable(MonoBehaviour m) {
			if (!m.onEnabled) return;
			m.onEnabled = false;
			Call(m, "OnDisable");
		}

		internal static void Activate(GameObject g) {
			if (!g.activeInHierarchy || g.destroyed) return;
			foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour m) Wake(m);
			foreach (Transform ch in g.tr.children.ToArray()) Activate(ch.go);
		}
		static void Deactivate(GameObject g) {
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour m) { StopCoroutines(m); Disable(m); }
			foreach (Transform ch in g.tr.children.ToArray()) Deactivate(ch.go);
		}
		internal static void ActiveChanged(GameObject g, bool was) {
			if (g.tr.parentT != null && g.tr.parentT.go.prefab && !g.prefab) MarkPrefab(g);
			if (g.prefab || building || g.destroyed) return;
			bool now = g.activeInHierarchy;
			if (now && !was) Activate(g);
			else if (was && !now) Deactivate(g);
		}
		internal static void SetEnabled(Behaviour b, bool v) {
			if (b.isEnabled == v) return;
			b.isEnabled = v;
			if (b is MonoBehaviour m && !m.go.prefab && !building && !m.destroyed && m.go.activeInHierarchy) {
				if (v) Wake(m); else Disable(m);
			}
		}

		static bool Doomed(Component c) {
			if (c.pendingDestroy) return true;
			for (Transform t = c.go.tr; t != null; t = t.parentT) if (t.go.pendingDestroy) return true;
			return false;
		}
		static void StartPass() {
			foreach (MonoBehaviour m in behaviours.ToArray())
				if (!m.started && m.awoken && !m.destroyed && m.isActiveAndEnabled && !Doomed(m)) {
					m.started = true;
					Call(m, "Start");
				}
		}
		static void Pass(string message) {
			foreach (MonoBehaviour m in behaviours.ToArray())
				if (m.started && !m.destroyed && m.isActiveAndEnabled) Call(m, message);
		}

		// ---- destruction ----
		internal static void ScheduleDestroy(Object o, float t) {
			if (o == null) return;
			if (t <= 0) o.pendingDestroy = true;
			destroys.Add((o, Time.t + t));
		}
		static void ProcessDestroys() {
			for (int round = 0; round < 10; round++) {
				var due = destroys.FindAll(d => d.at <= Time.t);
				if (due.Count == 0) return;
				destroys.RemoveAll(d => d.at <= Time.t);
				foreach (var d in due) DestroyNow(d.obj);
			}
		}
		internal static void DestroyNow(Object o) {
			if ((object)o == null || o.destroyed) return;
			if (o is GameObject g) {
				var all = new List<GameObject>();
				Tree(g, all);
				foreach (GameObject x in all)
					foreach (Component c in x.components.ToArray()) if (c is MonoBehaviour m) { StopCoroutines(m); Disable(m); }
				foreach (GameObject x in all) {
					foreach (Component c in x.components.ToArray()) Kill(c);
					x.destroyed = true;
					objects.Remove(x);
				}
				if (g.tr.parentT != null) { g.tr.parentT.children.Remove(g.tr); g.tr.parentT = null; }
			} else if (o is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			} else if (o is Component c) {
				if (c is MonoBehaviour m) { StopCoroutines(m); Disable(m); }
				Kill(c);
				c.go.components.Remove(c);
			} else o.destroyed = true;
		}
		static void Tree(GameObject g, List<GameObject> l) {
			l.Add(g);
			foreach (Transform ch in g.tr.children) Tree(ch.go, l);
		}
		static void Kill(Component c) {
			if (c.destroyed) return;
			if (c is MonoBehaviour m) {
				invokes.RemoveAll(i => ReferenceEquals(i.owner, m));
				if (m.awoken) Call(m, "OnDestroy");
				StopCoroutines(m);
			}
			c.destroyed = true;
			RemoveLive(c);
		}

		// ---- messages ----
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, int argc) {
			var key = (type, name, argc);
			if (!methods.TryGetValue(key, out MethodInfo m)) {
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && mi.GetParameters().Length == argc) { m = mi; break; }
				methods[key] = m;
			}
			return m;
		}
		// calls a message method (any visibility) if the behaviour has it; exceptions are printed as the console would
		internal static bool Call(MonoBehaviour b, string name, params object[] args) {
			MethodInfo m = FindMethod(b.GetType(), name, args.Length);
			if (m == null && args.Length == 1) { m = FindMethod(b.GetType(), name, 0); args = null; }
			if (m == null) return false;
			try {
				object r = m.Invoke(b, args == null || args.Length == 0 ? null : args);
				if (r is IEnumerator e) StartCoroutine(b, e);
			} catch (TargetInvocationException e) {
				LogException(e.InnerException);
			} catch (Exception e) {
				LogException(e);
			}
			return true;
		}
		// sends a message to every behaviour of g (physics: OnTriggerEnter)
		internal static void Send(GameObject g, string name, params object[] args) {
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour m && !m.destroyed) Call(m, name, args);
		}
		internal static void LogException(Exception e) {
			string at = "";
			var st = new System.Diagnostics.StackTrace(e, false);
			for (int i = 0; i < st.FrameCount; i++) {
				MethodBase mb = st.GetFrame(i).GetMethod();	// the first frame in the scripts
				Type t = mb?.DeclaringType;
				if (t == null || t.Assembly == typeof(Engine).Assembly || t.Namespace != null && t.Namespace.StartsWith("System")) continue;
				string n = mb.Name;
				if (t.Name.StartsWith("<") && t.DeclaringType != null) { n = t.Name.Substring(1, t.Name.IndexOf('>') - 1); t = t.DeclaringType; }
				at = " (at " + t.Name + "." + n + ")";
				break;
			}
			// Prints one line with the exception type, message and first script frame; Unity's
			// console logs the full stack trace.
			Log(e.GetType().Name + ": " + e.Message + at);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			if (routine == null) return null;
			if (!owner.go.activeInHierarchy || owner.destroyed) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}
		static void Step(Coroutine c) {
			bool more;
			try { more = c.routine.MoveNext(); } catch (Exception e) { LogException(e); more = false; }
			if (!more || c.done) { c.done = true; return; }
			object y = c.routine.Current;
			c.frame = Time.frameCount;
			c.wait = y;
			if (y is WaitForSeconds w) c.until = Time.t + w.seconds;
			else if (y is IEnumerator e && !(y is CustomYieldInstruction)) c.wait = StartCoroutine(c.owner, e);
		}
		static bool Ready(Coroutine c) {
			if (c.frame >= Time.frameCount) return false;
			switch (c.wait) {
			case WaitForSeconds _: return Time.t >= c.until;
			case CustomYieldInstruction y: return !y.keepWaiting;
			case Coroutine k: return k.done;
			case AsyncOperation op: return op.isDone;
			default: return true;
			}
		}
		static void CoroutinePass() {
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done) continue;
				if (c.owner.destroyed) { c.done = true; continue; }
				if (Ready(c)) Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}
		internal static void StopCoroutines(MonoBehaviour owner) {
			foreach (Coroutine c in coroutines)
				if (ReferenceEquals(c.owner, owner)) c.done = true;
		}

		// ---- Invoke ----
		internal class Invocation {
			internal MonoBehaviour owner;
			internal string method;
			internal double at;
		}
		internal static void AddInvoke(MonoBehaviour owner, string method, float time) {
			if (FindMethod(owner.GetType(), method, 0) == null) {
				Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
				return;
			}
			invokes.Add(new Invocation { owner = owner, method = method, at = Time.t + time });
		}
		static void InvokePass() {
			foreach (Invocation i in invokes.ToArray()) {
				if (!invokes.Contains(i) || Time.t < i.at) continue;
				invokes.Remove(i);
				if (!i.owner.destroyed) Call(i.owner, i.method);
			}
		}
	}
}
