// Stand-in of Unity's SceneManager: loads the host's scene builders at the end of the frame (engine stand-in; see README)
using System;

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single, Additive }

	public struct Scene {
		public string name { get; }
		public int buildIndex { get; }
		internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
	}

	public static class SceneManager {
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static Scene GetActiveScene() => Engine.active;
		public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);
		public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(Engine.SceneName(sceneBuildIndex));
		public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.RequestLoad(sceneName);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.RequestLoad(Engine.SceneName(sceneBuildIndex));

		internal static void RaiseLoaded(Scene s) {
			if (sceneLoaded == null) return;
			foreach (Action<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList()) {
				// Each handler is told LoadSceneMode.Single, unlike Unity, which passes the mode
				// the scene was loaded with.
				try { h(s, LoadSceneMode.Single); } catch (Exception e) { Engine.LogException(e); }
			}
		}
		internal static void ClearEvents() => sceneLoaded = null;
	}
}
