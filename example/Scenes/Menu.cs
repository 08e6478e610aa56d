// The Menu scene: menu UI and settings, debug canvas, privacy dialog, promo banner, splash logo and the shooting demo.
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Utility;
using static Scenes;

public static class MenuScene {
	public static void Build() {
		var c = Common.Build();
		var ui = c.canvas;
		// the sign-in buttons' texts are the first live texts, so `print TextMeshProUGUI.text` shows the language
		foreach (var t in ui.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true))
			if (t.text == "Sign in" || t.text == "Sign out") RuText(t, t.text == "Sign in" ? "Войти" : "Выйти");

		// menu buttons (their handlers are reached with `call MenuController.StartGame Arcade` etc.)
		var buttons = UI("ModeButtons", ui);
		RuText(Tmp("ArcadeText", Btn("ArcadeButton", buttons).gameObject, "Arcade"), "Аркада");
		RuText(Tmp("TimeText", Btn("TimeButton", buttons).gameObject, "Time attack"), "На время");
		RuText(Tmp("DistanceText", Btn("DistanceButton", buttons).gameObject, "Distance"), "Дистанция");
		RuText(Tmp("MultiplayerText", Btn("MultiplayerButton", buttons).gameObject, "Multiplayer"), "Дуэль");
		Btn("SettingsButton", ui, "Settings");
		Btn("SecretTapArea", ui);

		// settings panel with sensitivity, optimisation and the volume sliders
		var settings = UI("SettingsPanel", ui);
		RuText(Tmp("SettingsTitle", settings, "Settings"), "Настройки");
		var sens = Sld("SensitivitySlider", settings, 0.5f, 2f, 1f);
		var opt = Tgl("OptimizationToggle", settings, false);
		Parent(c.sound.musicVolumeSlider.transform.parent.gameObject, settings);

		// tester tools: a root canvas, hidden until the secret taps
		var debug = Canvas("DebugCanvas");
		var panel = UI("Panel", debug, false);
		foreach (string b in new[] { "ClearData", "Reload", "NextScenery", "Complete", "RateMe", "ResetLB", "ResetAchievements", "RotateCamera", "Close" })
			Btn(b, panel, b);
		Btn("DebugButton", debug, "Debug");
		Add<DebugController>(debug, ("Panel", panel));
		debug.SetActive(false);

		Add<MenuController>(Obj("MenuController"), ("panelSettings", settings), ("sensivitySlider", sens),
			("optimizationToggle", opt), ("DebugCanvas", debug));

		Obj("PrivacyDialog").AddComponent<privacyDialog>();

		// promo banner: the panels appear once the banner image is loaded
		var promo = UI("LorleviaPromo", ui);
		var inv = UI("PromoInvPanel", promo, false);
		var container = UI("BannerContainer", promo, false);
		var banner = Img("BannerImage", container);
		var text = Txt("PromoText", container);
		Btn("CloseButton", container, "X");
		Btn("GoButton", container, "Play");
		Add<LorleviaPromo>(promo, ("bannerImage", banner), ("promoText", text), ("invPanel", inv), ("bannerContainer", container),
			("PromoUnits", new System.Collections.Generic.List<LorleviaPromo.PromoUnit>()));

		var splash = UI("SplashScreen", ui);
		Add<SplashScreen>(splash, ("logo", Img("Logo", splash).gameObject));

		// a hint that goes away by itself; its arrow stays
		var hint = UI("TapHint", ui);
		RuText(Tmp("HintText", hint, "Tap to start"), "Нажми, чтобы начать");
		Img("HintArrow", hint);
		Add<TimedObjectDestructor>(hint, ("m_TimeOut", 4f), ("m_DetachChildren", true));

		// the demo: the bow shoots by itself from (30, 5, 0) at the target
		Range.Ground();
		var target = Range.TargetBlock(Range.TargetPos);
		var shooter = Range.Shooter("Shooter", null, new Vector3(30f, 5f, 0f));
		Add<Interactive>(Obj("Interactive"), ("shooter", shooter), ("sceneCamera", c.camera), ("target", target),
			("delayBetweenThrows", 3f), ("aimingTime", 1.2f),
			("camPos_0", new Vector3(16f, 7f, -60f)), ("camPos_1", new Vector3(26f, 6f, -22f)));

		// a score text that follows the target
		var follow = Tmp("TargetLabel", ui, "10");
		follow.transform.localScale = Vector3.zero;
		Add<TextAnimate>(follow.gameObject, ("CanvasRect", ui.GetComponent<RectTransform>()), ("spawnPoint", target.transform), ("rotate", true));

		Add<GrassPlanter>(Obj("Grass", null, new Vector3(4f, 0f, -6f)), ("Elements", new[] { Spr("grass_1"), Spr("grass_2"), Spr("flower") }),
			("step", 1.5f), ("Xsize", 8), ("Zsize", 3));
		Add<RotateAndLook>(Obj("Bird", null, new Vector3(0f, 16f, 12f)), ("target", target.transform.parent), ("speed", 10f));
		Add<TakeScreenshot>(Obj("Screenshots"), ("scale", 1));
	}

	static void RuText(TMPro.TextMeshProUGUI t, string ru) { Add<RussianText>(t.gameObject, ("ruText", ru)); }
}
