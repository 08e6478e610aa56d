// Stand-in of Unity's Object: fake null after destruction, Destroy, Instantiate (engine stand-in; see README)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		static int lastId;
		internal int id = ++lastId;     // creation order
		internal bool destroyed, pendingDestroy;
		string objName = "";

		public virtual string name { get => objName; set => objName = value; }
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override bool Equals(object o) => o == null ? destroyed : ReferenceEquals(this, o);
		public override int GetHashCode() => id;

		public static bool operator ==(Object a, Object b) {
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;

		public static void Destroy(Object obj) => Engine.ScheduleDestroy(obj, 0);
		public static void Destroy(Object obj, float t) => Engine.ScheduleDestroy(obj, t);
		[Obsolete("use Destroy")] public static void DestroyObject(Object obj) => Destroy(obj);
		[Obsolete("use Destroy")] public static void DestroyObject(Object obj, float t) => Destroy(obj, t);

		public static void DontDestroyOnLoad(Object obj) {
			GameObject g = obj as GameObject ?? (obj as Component)?.gameObject;
			if (g) g.transform.root.gameObject.kept = true;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type, bool includeInactive = false) {
			foreach (Component c in Engine.components)
				if (type.IsInstanceOfType(c) && !c.destroyed && (includeInactive || c.gameObject.activeInHierarchy)) return c;
			return null;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, false, (position, rotation));
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, false, (position, rotation));

		static Object Clone(Object original, Transform parent, bool stays, (Vector3 p, Quaternion r)? pose) {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) {
				var o = (Object)original.MemberwiseClone();
				o.id = ++lastId; o.name = original.name + "(Clone)";
				return o;
			}
			var map = new Dictionary<Object, Object>();
			bool building = Engine.building;
			Engine.building = true;     // no messages until the copy is complete
			GameObject root;
			try {
				root = CopyTree(src, null, map);
				foreach (var kv in map)
					if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
			} finally { Engine.building = building; }
			root.name = src.name + "(Clone)";
			Transform t = root.transform, st = src.transform;
			if (parent != null) t.SetParent(parent, stays);
			else if (st.parent != null) { t.position = st.position; t.rotation = st.rotation; }
			if (pose != null) { t.position = pose.Value.p; t.rotation = pose.Value.r; }
			if (!building && root.activeInHierarchy) Engine.Activate(root);
			return original is GameObject ? root : map[original];
		}

		static GameObject CopyTree(GameObject s, GameObject parent, Dictionary<Object, Object> map) {
			var g = new GameObject(s.name) { tag = s.tag, layer = s.layer };
			g.active = s.active;
			if (s.transform is RectTransform sr) {
				var r = g.UseRectTransform();
				r.sizeDelta = sr.sizeDelta; r.pivot = sr.pivot;
			}
			Transform t = g.transform, st = s.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			if (parent != null) { t.parentT = parent.transform; parent.transform.children.Add(t); }
			map[s] = g; map[st] = t;
			foreach (Component c in s.components) {
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)n).isEnabled = b.isEnabled;
				g.Attach(n);
				map[c] = n;
			}
			foreach (Transform ch in st.children) CopyTree(ch.gameObject, g, map);
			return g;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static void CopyFields(Component s, Component d, Dictionary<Object, Object> map) {
			Type type = s.GetType();
			if (!fieldCache.TryGetValue(type, out FieldInfo[] fields)) {
				var l = new List<FieldInfo>();
				// Copies every instance field declared below the engine base types that is not
				// readonly, [NonSerialized] or a delegate, private ones included; Unity copies
				// only serialized fields, so a private field without [SerializeField] starts at
				// its initializer value in a Unity clone but keeps the original's value here.
				for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) l.Add(f);
				fieldCache[type] = fields = l.ToArray();
			}
			foreach (FieldInfo f in fields) f.SetValue(d, Remap(f.GetValue(s), map));
		}

		/// <summary>
		/// A reference to a plain class, a dictionary or any other object that is not an Object, an
		/// array or a List&lt;T&gt; is returned as is, so original and clone share it; Unity
		/// deep-copies [Serializable] class fields.
		/// </summary>
		static object Remap(object v, Dictionary<Object, Object> map) {
			switch (v) {
			case Object o:
				return map.TryGetValue(o, out Object r) ? r : o;
			case Array a:
				var na = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
				return na;
			case IList l when l.GetType().IsGenericType && l.GetType().GetGenericTypeDefinition() == typeof(List<>):
				var nl = (IList)Activator.CreateInstance(l.GetType());
				foreach (object e in l) nl.Add(Remap(e, map));
				return nl;
			}
			return v;
		}
	}
}
