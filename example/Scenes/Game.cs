// The single-player game scenes (Arcade, Time, Distance): GameController and the mode's controller with their panels and
// texts, the shooter, the adaptive camera, the target block with its rings, ground, pole, dead zone and the spawn box.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static Scenes;

public static class GameScenes {
	// the target's centre; Arcade and Time spawn the bow around SpawnPos (x ± half the spawn box's width, y fixed),
	// Distance at x = metres × UnitsPerMeter and a random height 3..7; the bow shoots toward -x in the plane z = 0
	public static readonly Vector3 TargetPos = new Vector3(0f, 6.5f, 0f);
	public static readonly Vector3 SpawnPos = new Vector3(25f, 5f, 0f);
	public const float UnitsPerMeter = 2f;

	public static void Arcade() {
		var p = new Parts();
		var ui = p.hud;
		var dialog = UI("RewardDialog", p.canvas, false);
		var play = Btn("PlayAdButton", dialog, "Loading...");
		play.interactable = false;
		Btn("YesButton", dialog, "Yes"); Btn("NoButton", dialog, "No");
		var sectors = new List<Image>();
		foreach (string s in new[] { "White", "Black", "Blue", "Red", "Yellow" }) sectors.Add(Img("Sector" + s, ui));
		var effect = Obj("SuperArrowEffect");
		effect.SetActive(false);
		Add<ControllerArcade>(p.controller, p.Shared().Concat(new (string, object)[] {
			("scoreTxt", Tmp("ScoreText", ui, "0")), ("bestScoreTxt", Tmp("BestScore", ui, "0")), ("pop_t_comboScore", Tmp("PopComboScore", ui)),
			("GOscoreTxt", Tmp("GOScore", p.complete, "0")), ("arrowsCountTxt", Tmp("ArrowsCount", ui, "10")), ("pop_t_arrow", Tmp("PopArrow", ui)),
			("superArrowIcon", Img("SuperArrowIcon", ui)), ("superArrowEffect", effect), ("arrowIcon", Img("ArrowIcon", ui).gameObject),
			("spawnCollider", p.SpawnBox()), ("RewardDialog", dialog), ("RewardPlayAdButton", play), ("RewardIndicator", Img("RewardIndicator", dialog)),
			("rewardLoading", Spr("reward_loading")), ("rewardReady", Spr("reward_ready")), ("sectorSprites", sectors) }).ToArray());
	}

	public static void Time() {
		var p = new Parts();
		var clock = p.controller.AddComponent<AudioSource>();
		clock.clip = Clip("clock_ticking", 2f);
		clock.loop = true;
		Add<ControllerTimeAttack>(p.controller, p.Shared().Concat(new (string, object)[] {
			("scoreTxt", Tmp("ScoreText", p.hud, "0")), ("bestScoreTxt", Tmp("BestScore", p.hud, "0")), ("pop_t_comboScore", Tmp("PopComboScore", p.hud)),
			("GOScore", Tmp("GOScore", p.complete, "0")), ("timeProgress", Img("TimeBar", p.hud)), ("ClockSound", clock), ("gameSpeed", 1f),
			("spawnCollider", p.SpawnBox()) }).ToArray());
	}

	public static void Distance() {
		var p = new Parts();
		var hearts = UI("Hearts", p.hud);
		var h = new GameObject[13];
		for (int i = 0; i < h.Length; i++) {
			h[i] = Img("Heart" + i, hearts).gameObject;
			h[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(40 * i, 0);
		}
		var metre = Obj("Metr");
		Obj("Number", metre, new Vector3(0f, 0.3f, -1f)).AddComponent<TextMeshPro>();
		var delta = UI("PopHearts", p.hud);
		Tmp("Text", delta);
		Add<ControllerDistance>(p.controller, p.Shared().Concat(new (string, object)[] {
			("unitsPerMeter", UnitsPerMeter), ("startDistance", 3), ("Hearts", h), ("MeterPrefab", Prefab(metre)), ("Lineika", Obj("Lineika").transform),
			("distanceTxt", Tmp("DistanceText", p.hud, "0 M")), ("bestDistanceTxt", Tmp("BestDistance", p.hud)), ("GOScore", Tmp("GOScore", p.complete, "0")),
			("pop_deltaHearts", delta) }).ToArray());
	}

	// what the three modes share
	class Parts {
		internal GameObject canvas, hud, complete, controller, start, target;
		internal Shooter shooter;
		internal Target block;

		internal Parts() {
			var c = Common.Build();
			canvas = c.canvas;
			hud = UI("HUD", canvas);

			// scenery: one season is on at a time; the expensive objects go with the optimisation toggle
			var seasons = new GameObject[3];
			string[] names = { "Summer", "Autumn", "Winter" };
			for (int i = 0; i < 3; i++) {
				seasons[i] = Obj(names[i]);
				Box("Tree", seasons[i], new Vector3(-10f, 4f, 12f), new Vector3(1f, 8f, 1f), "tree");
			}
			var expensive = new[] { Obj("Grass"), Obj("Clouds", null, new Vector3(0f, 25f, 40f)) };

			Range.Ground();
			block = Range.TargetBlock(TargetPos);
			target = block.transform.GetChild(0).gameObject;
			shooter = Range.Shooter("Shooter", null, SpawnPos);
			Add<AdaptiveCamera>(c.camera.gameObject, ("target", target));

			start = UI("StartPanel", canvas, false);
			Tmp("HelpText", start, "Drag back to draw the bow, release to shoot");
			Tgl("DontShowAgain", start, false);
			Btn("PlayButton", start, "Play");
			var tut = UI("Tutorial", start);
			var pause = UI("PausePanel", canvas);
			Btn("ResumeButton", pause, "Resume"); Btn("RestartButton", pause, "Restart"); Btn("MenuButton", pause, "Menu");
			complete = UI("CompletePanel", canvas);
			Btn("RestartButton", complete, "Restart"); Btn("MenuButton", complete, "Menu");
			var rate = UI("RateMeUI", canvas, false);
			var stars = new GameObject[5];
			for (int i = 0; i < 5; i++) stars[i] = Img("Star" + i, rate).gameObject;
			Btn("YesButton", rate, "Rate"); Btn("LaterButton", rate, "Later"); Btn("NoButton", rate, "No");

			controller = Obj("GameController");
			Add<GameController>(controller, ("completePanel", complete), ("pausePanel", pause), ("shooter", shooter),
				("RateMeUI", rate), ("rateStars", stars), ("Setting_summer", seasons[0]), ("Setting_autumn", seasons[1]), ("Setting_winter", seasons[2]),
				("tut_hand", Img("Hand", tut).GetComponent<RectTransform>()), ("tut_circle", Img("Circle", tut)),
				("sensivitySlider", Sld("SensitivitySlider", pause, 0.5f, 2f, 1f)), ("optimizationToggle", Tgl("OptimizationToggle", pause, false)),
				("expensiveObjects", expensive));
		}

		// the fields the three controllers share: shooter, panels, target, popups, bonus lamps and icons, the hit map
		internal (string, object)[] Shared() {
			var lamps = UI("Lamps", hud);
			Image[] Lamps(string n, int count) {
				var l = new Image[count];
				for (int i = 0; i < count; i++) { l[i] = Img(n + i, lamps); l[i].color = new Color(0.5f, 0.5f, 0.5f, 1f); }
				return l;
			}
			return new (string, object)[] {
				("shooter", shooter), ("startPanel", start), ("target", target), ("targetBlock", block.gameObject),
				("pop_t_targetScore", Tmp("PopTargetScore", hud)), ("pop_t_aim", Tmp("PopAim", hud, "Aim!")), ("pop_t_big_target", Tmp("PopBigTarget", hud, "Big target!")),
				("UIdot", UI("Dot", Img("HitMap", hud).gameObject)), ("colors", new[] { Color.yellow, new Color(1f, 0f, 0f, 1f), new Color(0f, 0f, 1f, 1f), new Color(0f, 0f, 0f, 1f), Color.white }),
				("aimLamps", Lamps("AimLamp", 5)), ("targetLamps", Lamps("TargetLamp", 3)),
				("bonusTargetImg", Img("BonusTargetIcon", hud, false)), ("bonusAimImg", Img("BonusAimIcon", hud, false)),
				("canvasRect", canvas.GetComponent<RectTransform>())
			};
		}

		// the spawn area: beside the flight plane (its centre at z 5), so that no arrow touches it; flat, so the bow's height is fixed
		internal BoxCollider SpawnBox() {
			var b = Box("SpawnArea", null, SpawnPos, new Vector3(10f, 0f, 1f));
			b.center = new Vector3(0f, 0f, 5f);
			return b;
		}
	}
}
