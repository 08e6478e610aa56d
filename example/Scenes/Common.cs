// What every scene holds: GPController and its UI, IO, Service, SoundController, the main camera, an EventSystem.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using static Scenes;

/// <summary>
/// Holds the shared pieces that the scene builders keep using after Build: the canvas, the camera,
/// the GP controller and the sound controller.
/// </summary>
public class CommonParts {
	public GameObject canvas;
	public Camera camera;
	public GPController gp;
	public SoundController sound;
}

public static class Common {
	/// <summary>
	/// Builds, in a fixed order, the objects that every scene shares and returns the ones that
	/// callers go on to extend. The callers place their own UI under the returned canvas, and Menu
	/// and Multiplayer move the volume slider panel into their own settings panels.
	/// </summary>
	public static CommonParts Build() {
		var c = new CommonParts();
		c.canvas = Canvas("Canvas");
		c.gp = GP(c.canvas);    // before IO: IO's launch sign-in reaches it
		Add<IO>(Obj("IO"));
		Add<Service>(Obj("Service"));
		c.sound = Sound(c.canvas);
		var cam = Obj("Main Camera", null, new Vector3(15f, 6f, -25f), "MainCamera");
		c.camera = cam.AddComponent<Camera>();
		c.camera.fieldOfView = 45f;
		// Handles input for the UI.
		Obj("EventSystem").AddComponent<EventSystem>();
		return c;
	}

	/// <summary>
	/// Builds two sibling panels under the canvas, one for the signed-out state and one for the
	/// signed-in state. The signed-in panel holds the avatar, name, rank and a leaderboard with a
	/// loading view and a table of rows. All of these parts are then passed to the GPController by
	/// name.
	/// </summary>
	static GPController GP(GameObject canvas) {
		var off = UI("GP_Disconnected", canvas);
		Btn("SignInButton", off, "Sign in");
		var on = UI("GP_Connected", canvas);
		Btn("SignOutButton", on, "Sign out");
		var avatar = Img("Avatar", on);
		var name = Tmp("PlayerName", on, "Player");
		var rank = Tmp("PlayerRank", on);
		var lb = UI("Leaderboard", on);
		var loading = UI("Loading", lb);
		var table = UI("LBTable", lb);
		// There are seven rows, each placed 60 units below the previous one, so Row6 sits at y =
		// -360.
		var rows = new LBRow[7];
		for (int i = 0; i < rows.Length; i++) {
			var r = UI("Row" + i, table);
			r.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -60 * i);
			// Each row gets an LBRow together with its four texts and image, which are created as
			// children of that row.
			rows[i] = Add<LBRow>(r, ("rank", Tmp("Rank", r)), ("avatar", Img("Avatar", r)), ("nick", Tmp("Nick", r)), ("score", Tmp("Score", r)));
		}
		return Add<GPController>(Obj("GPController"),
			("DisconnectedUI", off), ("ConnectedUI", on), ("avatar", avatar), ("playerName", name), ("playerRank", rank),
			("Loading", loading), ("LBTable", table), ("rows", rows),
			("AllTimeButton", Btn("AllTimeButton", lb, "All time")), ("WeekButton", Btn("WeekButton", lb, "Week")), ("DayButton", Btn("DayButton", lb, "Day")));
	}

	/// <summary>
	/// Music plays from an AudioSource on the controller object itself. Three more sound sources
	/// sit on its child objects. Each clip is given a length, and the two volume sliders run from 0
	/// to 1 and start at 1.
	/// </summary>
	static SoundController Sound(GameObject canvas) {
		var go = Obj("SoundController");
		var music = go.AddComponent<AudioSource>();
		// Each call adds a child object named n under the controller and gives it its own
		// AudioSource.
		AudioSource Src(string n) { return Obj(n, go).AddComponent<AudioSource>(); }
		// Menu and Multiplayer reach this panel through musicVolumeSlider's parent and move it
		// into their settings.
		var sliders = UI("VolumeSliders", canvas);
		return Add<SoundController>(go,
			("musicSource", music), ("soundSource_1", Src("Sound1")), ("soundSource_2", Src("Sound2")), ("soundSource_3", Src("Sound3")),
			("UIButton", Clip("ui_button", 0.2f)),
			("ArrowShots", new[] { Clip("arrow_shot_1", 0.6f), Clip("arrow_shot_2", 0.6f), Clip("arrow_shot_3", 0.7f) }),
			("ArrowHitTarget", new[] { Clip("arrow_hit_target_1", 0.5f), Clip("arrow_hit_target_2", 0.5f), Clip("arrow_hit_target_3", 0.6f) }),
			("arrowHitTree", Clip("arrow_hit_tree", 0.5f)), ("arrowHitGround", Clip("arrow_hit_ground", 0.4f)),
			("arrowHitPole", Clip("arrow_hit_pole", 0.4f)), ("bowString", Clip("bow_string", 1.0f)),
			("arrowSpecialShot", Clip("arrow_special_shot", 1.2f)), ("spawntarget", Clip("spawn_target", 0.8f)),
			("hitTarget", Clip("hit_target", 0.6f)), ("hitBullsEye", Clip("hit_bullseye", 1.0f)),
			("hitBullsEyeSpecial", Clip("hit_bullseye_special", 1.5f)), ("bonusSector", Clip("bonus_sector", 1.2f)),
			("bonusTarget", Clip("bonus_target", 1.2f)), ("bonusAim", Clip("bonus_aim", 1.2f)),
			("bonusSpecial", Clip("bonus_special", 1.2f)), ("newRecord", Clip("new_record", 2.0f)),
			("gameOver", Clip("game_over", 2.5f)), ("timeWrap", Clip("time_wrap", 0.7f)), ("timeBackWrap", Clip("time_back_wrap", 0.7f)),
			("tracks", new[] { Clip("track_forest", 20f), Clip("track_meadow", 25f), Clip("track_hills", 30f) }),
			("musicVolumeSlider", Sld("MusicSlider", sliders, 0f, 1f, 1f)), ("soundVolumeSlider", Sld("SoundSlider", sliders, 0f, 1f, 1f)));
	}
}
