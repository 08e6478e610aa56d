// The host's scene registry and the helpers the scene builders share.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public static class Scenes {
	// build order = build index (GameController.Restart reads index 4)
	public static readonly string[] Names = { "Menu", "Arcade", "Time", "Distance", "Multiplayer" };

	/// <summary>
	/// Program.Main calls this before Commands.Load, so every name Load can receive, including the
	/// default "Menu", must be added here under the same spelling as in Names.
	/// </summary>
	public static void RegisterAll() {
		Engine.AddScene("Menu", MenuScene.Build);
		Engine.AddScene("Arcade", GameScenes.Arcade);
		Engine.AddScene("Time", GameScenes.Time);
		Engine.AddScene("Distance", GameScenes.Distance);
		Engine.AddScene("Multiplayer", MultiplayerScene.Build);
	}

	// an object under parent at a local position
	public static GameObject Obj(string name, GameObject parent = null, Vector3 pos = default, string tag = null, int layer = 0) {
		var go = new GameObject(name);
		// Parent resets the local pose, so the position must be assigned after it or pos would be
		// lost.
		Parent(go, parent);
		go.transform.localPosition = pos;
		if (tag != null) go.tag = tag;
		// The layer is always written, so the default puts the object on layer 0; rings and arrow
		// tips pass 8 and 9.
		go.layer = layer;
		return go;
	}

	// puts go under parent with an identity local pose
	public static void Parent(GameObject go, GameObject parent) {
		// Position, rotation and scale are all reset, so an object moved under a new parent, like
		// the volume slider's panel, loses its earlier offset.
		go.transform.parent = parent == null ? null : parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
	}

	// adds a component and sets fields by name: Add<Arrow>(go, ("arrowLifeTime", 1f))
	public static T Add<T>(GameObject go, params (string name, object value)[] fields) where T : Component {
		T c = go.AddComponent<T>();
		// Fields are set in argument order after the component is added; an unknown name throws,
		// leaving the component on the object with only the earlier fields set.
		foreach (var f in fields) Set(c, f.name, f.value);
		return c;
	}

	// sets a field or property, public or not, declared on the type or a base
	public static T Set<T>(T obj, string name, object value) {
		Commands.SetM(Field(obj, name), obj, value);
		return obj;
	}

	public static object Get(object obj, string name) { return Commands.GetM(Field(obj, name), obj); }

	static MemberInfo Field(object obj, string name) {
		// Failing loudly here names both the field and the type, so a misspelt tuple in a scene
		// builder shows up at build time.
		return Commands.Member(obj.GetType(), name) ?? throw new Exception("no field " + name + " in " + obj.GetType().Name);
	}

	// turns a built hierarchy into a prefab: out of the scene, copied by Instantiate
	public static GameObject Prefab(GameObject go) { Engine.MakePrefab(go); return go; }

	public static BoxCollider Box(string name, GameObject parent, Vector3 pos, Vector3 size, string tag = null, int layer = 0) {
		var c = Obj(name, parent, pos, tag, layer).AddComponent<BoxCollider>();
		c.size = size;
		return c;
	}

	/// <summary>
	/// The length in samples is seconds × 44100, truncated: 2 seconds gives 88200 mono samples.
	/// </summary>
	public static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false); }

	public static Material Mat(string name) { return new Material(Shader.Find("Standard")) { name = name }; }

	public static Sprite Spr(string name) {
		// A blank 64×64 texture, pivot at its centre, at 100 pixels per unit makes a sprite 0.64
		// units wide.
		var s = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f), 100f);
		s.name = name;
		return s;
	}

	// UI: placeholders with a RectTransform
	public static GameObject UI(string name, GameObject parent, bool active = true) {
		var go = new GameObject(name);
		go.AddComponent<RectTransform>();
		Parent(go, parent);
		// The active flag is applied after parenting, so a child built inactive stays hidden
		// whatever its parent's state.
		go.SetActive(active);
		return go;
	}
	public static GameObject Canvas(string name, GameObject parent = null) {
		var go = UI(name, parent);
		var r = go.GetComponent<RectTransform>();
		// Gives the root canvas a portrait 1080×1920 size centred on its pivot.
		r.sizeDelta = new Vector2(1080, 1920);
		r.pivot = new Vector2(0.5f, 0.5f);
		return go;
	}
	public static TextMeshProUGUI Tmp(string name, GameObject parent, string text = "") {
		var t = UI(name, parent).AddComponent<TextMeshProUGUI>();
		t.text = text;
		return t;
	}
	public static Text Txt(string name, GameObject parent, string text = "") {
		var t = UI(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}
	public static Image Img(string name, GameObject parent, bool active = true) {
		var i = UI(name, parent, active).AddComponent<Image>();
		// Each image gets its own material named after it.
		i.material = Mat(name);
		return i;
	}
	public static Button Btn(string name, GameObject parent, string text = null) {
		var go = UI(name, parent);
		go.AddComponent<Image>();
		// A "Text" label child is made only when text is given; the Image goes on first.
		if (text != null) Tmp("Text", go, text);
		return go.AddComponent<Button>();
	}
	public static Slider Sld(string name, GameObject parent, float min, float max, float value) {
		var s = UI(name, parent).AddComponent<Slider>();
		// The range is set before the value, so the value is kept inside it: 1 lies within 0.5..2.
		s.minValue = min; s.maxValue = max; s.value = value;
		return s;
	}
	public static Toggle Tgl(string name, GameObject parent, bool on) {
		var t = UI(name, parent).AddComponent<Toggle>();
		t.isOn = on;
		return t;
	}
}
