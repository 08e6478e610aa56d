using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a scene as the example builds it, on a fresh data folder, and drives it with the host's
/// commands. The engine's state is static, so tests run one at a time.
/// </summary>
public static class Game {
	public static readonly List<string> Lines = new List<string>();
	public static string DataPath;

	public static string Www => "file://" + Path.Combine(Root(), "stubs", "www");

	static string Root () {
		string dir = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "stubs", "www"))) dir = Path.GetDirectoryName(dir);
		return dir;
	}

	// keepData starts a later launch on the same data folder.
	public static void Start (string scene, bool keepData = false, string www = null) {
		if (!keepData || DataPath == null) {
			DataPath = Path.Combine(Path.GetTempPath(), "archery-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataPath);
		}
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", DataPath);
		Environment.SetEnvironmentVariable("WWW_REDIRECT", www ?? Www);
		Lines.Clear();
		Engine.Output = line => Lines.Add(line);
		Engine.Reset();
		UnityEngine.Random.InitState(1);
		Scenes.RegisterAll();
		Engine.LoadScene(scene);
	}

	public static void Run (params string[] commands) {
		foreach (string c in commands) Commands.Execute(c);
	}

	public static bool Printed (string part) => Lines.Exists(l => l.Contains(part));

	public static T Live<T> () where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
}
