// Stand-in of FirebaseAnalytics (plug-in stand-in; see README): events are printed once Init has started collection, dropped before
using UnityEngine;

public static class FirebaseAnalytics {
	static bool started;

	static FirebaseAnalytics() {
		Engine.ResetHook += () => started = false;
	}

	public static void Init() {
		started = true;
		Engine.Log("[Firebase] Init");
	}

	public static void LogEvent(string name) {
		if (started) Engine.Log("[Firebase] event " + name);
	}
}
