// Stand-in of the Android plug-in's SA.Common.Pattern.Singleton<T> (plug-in stand-in; see README), and the queue that delivers the stand-ins' answers on a later frame
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SA.Common.Pattern {
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
		static T instance;

		static Singleton() {
			Engine.ResetHook += () => instance = null;
		}

		// One instance a type: the live one, or a new GameObject holding it; kept across scene loads.
		public static T Instance {
			get {
				if (instance == null) {
					instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
					DontDestroyOnLoad(instance);
				}
				return instance;
			}
		}
	}
}

// The services answer asynchronously: what a stand-in raises in answer to a request runs in the next frame's Update.
class NativeQueue : SA.Common.Pattern.Singleton<NativeQueue> {
	static List<Action> pending = new List<Action>();

	static NativeQueue() {
		Engine.ResetHook += () => pending.Clear();
	}

	public static void Later(Action a) {
		_ = Instance;	// the object whose Update delivers them
		pending.Add(a);
	}

	void Update() {
		if (pending.Count == 0) return;
		List<Action> now = new List<Action>(pending);
		pending.Clear();
		foreach (Action a in now) a();
	}
}
