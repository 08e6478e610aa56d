// Stand-in of Unity's GameObject (engine stand-in; see README)
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool active = true, kept, prefab;
		public string tag = "Untagged";
		/// <summary>
		/// A plain field with no range check; Unity accepts only layers 0 to 31 and logs an error
		/// otherwise.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			Engine.objects.Add(this);
			tr = new Transform();
			Attach(tr);
		}

		public Transform transform => tr;
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy {
			get {
				for (Transform t = tr; t != null; t = t.parentT) if (!t.go.active) return false;
				return true;
			}
		}
		public void SetActive(bool value) {
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			Engine.ActiveChanged(this, was);
		}
		public bool CompareTag(string t) => tag == t;

		internal void Attach(Component c) {
			c.go = this;
			components.Add(c);
			if (!prefab) Engine.AddLive(c);
		}
		internal RectTransform UseRectTransform() {
			if (tr is RectTransform r) return r;
			r = new RectTransform();
			r.go = this;
			r.CopyFrom(tr);
			components[0] = r;
			int i = Engine.components.IndexOf(tr);
			if (i >= 0) Engine.components[i] = r;
			tr.destroyed = true;
			tr = r;
			return r;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) {
			if (typeof(Transform).IsAssignableFrom(type)) return type == typeof(RectTransform) ? UseRectTransform() : tr;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour m && !prefab && !Engine.building && activeInHierarchy) Engine.Wake(m);
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) if (c is T t && !c.destroyed) return t;
			return default;
		}
		public Component GetComponent(Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) {
			var l = new List<T>();
			Collect(this, l, includeInactive, true);
			return l.Count > 0 ? l[0] : default;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			var l = new List<T>();
			Collect(this, l, includeInactive, false);
			return l.ToArray();
		}
		static bool Collect<T>(GameObject g, List<T> l, bool inactive, bool first) {
			if (!inactive && !g.activeInHierarchy) return false;
			foreach (Component c in g.components)
				if (c is T t && !c.destroyed) { l.Add(t); if (first) return true; }
			foreach (Transform ch in g.tr.children) if (Collect(ch.go, l, inactive, first)) return true;
			return false;
		}

		public void BroadcastMessage(string methodName) {
			var targets = new List<MonoBehaviour>();
			Targets(this, targets);
			bool found = false;
			foreach (MonoBehaviour m in targets)
				if (!m.destroyed) found |= Engine.Call(m, methodName);
			if (!found) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		static void Targets(GameObject g, List<MonoBehaviour> l) {
			if (!g.activeInHierarchy) return;
			foreach (Component c in g.components) if (c is MonoBehaviour m) l.Add(m);
			foreach (Transform ch in g.tr.children) Targets(ch.go, l);
		}

		/// <summary>
		/// Matches the whole name only; Unity treats a name containing '/' as a path through the
		/// hierarchy, which this stub does not.
		/// </summary>
		public static GameObject Find(string name) {
			foreach (GameObject g in Engine.objects) if (!g.destroyed && g.name == name && g.activeInHierarchy) return g;
			return null;
		}
	}
}
