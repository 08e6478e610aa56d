// Stand-in of Unity's PlayerPrefs, JsonUtility, Application, Screen and SleepTimeout (engine stand-in; see README)
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine {
	// kept as PlayerPrefs.json in the data folder; written on every change
	public static class PlayerPrefs {
		static Dictionary<string, object> prefs;
		static PlayerPrefs() { Engine.ResetHook += () => prefs = null; }

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static Dictionary<string, object> Prefs {
			get {
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath)) {
					try {
						foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
							prefs[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : (object)p.Value.GetString();
					} catch (Exception e) { Engine.Log("PlayerPrefs: " + e.Message); }
				}
				return prefs;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) { Prefs[key] = value; Save(); }
		public static void SetString(string key, string value) { Prefs[key] = value ?? ""; Save(); }
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }
		public static void Save() {
			if (prefs != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
		}
	}

	// public fields only, as Unity's serializer
	public static class JsonUtility {
		/// <summary>
		/// Private fields marked [SerializeField] are left out here, unlike Unity's JsonUtility,
		/// which writes and reads them.
		/// </summary>
		static readonly JsonSerializerOptions options = new JsonSerializerOptions {
			IncludeFields = true,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver {
				Modifiers = {
					ti => {
						if (ti.Kind != JsonTypeInfoKind.Object) return;
						for (int i = ti.Properties.Count - 1; i >= 0; i--)
							if (!(ti.Properties[i].AttributeProvider is FieldInfo)) ti.Properties.RemoveAt(i);
					}
				}
			}
		};
		public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);
		public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen {
		/// <summary>
		/// The size is fixed at 1280×720 here, unlike Unity, which reports the real window or
		/// display size.
		/// </summary>
		public static int width => 1280;
		public static int height => 720;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class Application {
		// env UNITY_DATA_PATH, else userdata/ under the current folder; read on each call
		public static string persistentDataPath {
			get {
				string p = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
				p = Path.GetFullPath(string.IsNullOrEmpty(p) ? "userdata" : p).TrimEnd('/', '\\');
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string identifier => "com.example.archery";
		/// <summary>
		/// Only logs the URL, unlike Unity, which hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) => Engine.Log("[OpenURL] " + url);
		public static void Quit() {
			Engine.Log("[Application.Quit]");
			Engine.Quit();
		}

		// writes a blank (black) PNG of the screen's size times superSize
		public static void CaptureScreenshot(string filename, int superSize = 1) {
			// The file is written at once here, while Unity writes it at the end of the frame.
			if (superSize < 1) superSize = 1;
			int w = Screen.width * superSize, h = Screen.height * superSize;
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true)) {
				var row = new byte[1 + w * 3];
				for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new byte[13];
			BE(ihdr, 0, w); BE(ihdr, 4, h);
			ihdr[8] = 8; ihdr[9] = 2;     // 8 bits, RGB
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			File.WriteAllBytes(filename, png.ToArray());
		}
		static void BE(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data) {
			var b = new byte[12 + data.Length];
			BE(b, 0, data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			data.CopyTo(b, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++) {
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
			}
			BE(b, 8 + data.Length, (int)~crc);
			s.Write(b, 0, b.Length);
		}
	}
}
