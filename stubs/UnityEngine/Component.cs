// Stand-in of Unity's Component, Behaviour and MonoBehaviour (engine stand-in; see README)
using System;
using System.Collections;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go?.tr;
		public override string name { get => go?.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }
		/// <summary>
		/// Compares the tag text only; Unity also logs an error when the tag is not defined in the
		/// tag manager, which this stub never checks.
		/// </summary>
		public bool CompareTag(string t) => go.tag == t;
		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public void BroadcastMessage(string methodName) => go.BroadcastMessage(methodName);
	}

	public class Behaviour : Component {
		internal bool isEnabled = true;
		public bool enabled { get => isEnabled; set => Engine.SetEnabled(this, value); }
		public bool isActiveAndEnabled => isEnabled && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, onEnabled;

		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public Coroutine StartCoroutine(string methodName) {
			var m = Engine.FindMethod(GetType(), methodName, 0);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null));
		}
		public void StopAllCoroutines() => Engine.StopCoroutines(this);

		public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
	}
}
