// The shooting range shared by the Menu demo and the game scenes: shooter and bow, arrow prefab, target block, ground.
using UnityEngine;
using static Scenes;

public static class Range {
	public const int RingLayer = 8, ArrowLayer = 9;
	// the demo's bow spot is (30, 5, 0) and it shoots toward -x (Interactive); its arrows cross x = 0 at y 6.3 to 8.6
	public static readonly Vector3 TargetPos = new Vector3(0f, 7.45f, 0f);

	// Arrow, Rigidbody, AudioSource, Renderer on the root; child 0 "Body" holds the tip (child 0, whose child 0 holds
	// the tip's BoxCollider), the shaft (child 1) and the nock (child 2). The arrow points along its local +z.
	// The tip is on the arrows' layer, which the project's collision matrix keeps from touching itself.
	public static GameObject ArrowPrefab(string name = "Arrow") {
		Physics.IgnoreLayerCollision(ArrowLayer, ArrowLayer);
		var a = Obj(name);
		var body = Obj("Body", a);
		var tip = Obj("Tip", body, new Vector3(0f, 0f, 0.5f));
		Box("TipCollider", tip, Vector3.zero, new Vector3(0.04f, 0.04f, 0.12f), null, ArrowLayer);
		Obj("Shaft", body);
		Obj("Nock", body, new Vector3(0f, 0f, -0.5f));
		var rb = a.AddComponent<Rigidbody>();
		rb.mass = 1f;
		rb.isKinematic = true;
		a.AddComponent<AudioSource>();
		Material std = Mat("arrow"), fade = Mat("arrow_fade");
		a.AddComponent<MeshRenderer>().material = std;
		Add<Arrow>(a, ("standardMaterial", std), ("fadeMaterial", fade), ("body", body), ("thisRigidbody", rb));
		return Prefab(a);
	}

	public static GameObject PointPrefab() {
		var p = Obj("TrajectoryPoint");
		p.AddComponent<SpriteRenderer>().sprite = Spr("dot");
		return Prefab(p);
	}

	// a Shooter with its bow (two limbs with HingeJoints, string ends at the tips), string, crosshair and prefabs
	public static Shooter Shooter(string name = "Shooter", GameObject parent = null, Vector3 bowPos = default) {
		var go = Obj(name, parent);
		var bow = Obj("Bow", go, bowPos);
		var top = Obj("LimbTop", bow, new Vector3(0f, 0.15f, 0f));
		top.AddComponent<HingeJoint>();
		var bottom = Obj("LimbBottom", bow, new Vector3(0f, -0.15f, 0f));
		bottom.AddComponent<HingeJoint>();
		var start = Obj("StringStart", top, new Vector3(-0.15f, 0.6f, 0f));
		var end = Obj("StringEnd", bottom, new Vector3(-0.15f, -0.6f, 0f));
		var line = Obj("String", go).AddComponent<LineRenderer>();
		line.positionCount = 3;
		var cross = Obj("CrossHair", go);
		Obj("CrossHairSprite", cross).AddComponent<SpriteRenderer>().sprite = Spr("crosshair");
		cross.SetActive(false);
		return Add<Shooter>(go, ("Bow", bow), ("ArrowPrefab", ArrowPrefab()), ("TrajectoryPointPrefab", PointPrefab()),
			("CrossHair", cross), ("bowString", line), ("bowStringStart", start), ("bowStringEnd", end));
	}

	// holder at pos > block (Target) > "target" (turned 90° about z: its local x is up, local y faces +x) > rings "10".."1";
	// the block also holds the pole. Rings: BoxColliders on layer 8 tagged "target", inner ones first, overlapping.
	public static Target TargetBlock(Vector3 pos, GameObject parent = null, float ringStep = 0.12f) {
		var holder = Obj("TargetHolder", parent, pos);
		var block = Obj("TargetBlock", holder);
		var face = Obj("target", block);
		face.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
		for (int s = 10; s >= 1; s--) {
			float d = 2f * ringStep * (11 - s);
			Box(s.ToString(), face, Vector3.zero, new Vector3(d, 0.2f, d), "target", RingLayer);
		}
		float bottom = ringStep * 10f, h = pos.y - bottom;
		if (h > 0f) Box("Pole", block, new Vector3(-0.25f, -bottom - h / 2f, 0f), new Vector3(0.2f, h, 0.2f), "pole");
		return block.AddComponent<Target>();
	}

	// ground (top at y 0) from x = -5 toward the shooter, dead zone under the ground behind the target
	public static void Ground(GameObject parent = null) {
		Box("Ground", parent, new Vector3(45f, -0.5f, 0f), new Vector3(100f, 1f, 200f), "ground");
		Box("DeadZone", parent, new Vector3(-60f, -10f, 0f), new Vector3(110f, 19f, 200f), "deadZone");
	}
}
