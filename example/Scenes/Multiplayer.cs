// The Multiplayer scene: GameController, ControllerMultiplayer and Network; two shooters, the target, the lobby and match UI.
using UnityEngine;
using static Scenes;

public static class MultiplayerScene {
	// the bows stand at x = StartDistance + 1.5 a round, y 5, and shoot toward -x at the target
	public const float StartDistance = 20f;
	public static readonly Vector3 TargetPos = new Vector3(0f, 5f, 0f);

	public static void Build() {
		var c = Common.Build();
		var ui = c.canvas;

		// the range: target block, ground, two shooters (their bows are moved by the controller)
		Range.Ground();
		var target = Range.TargetBlock(TargetPos);
		var bowPos = new Vector3(StartDistance + 10f, 5f, 0f);
		var s1 = Range.Shooter("Shooter1", null, bowPos);
		var s2 = Range.Shooter("Shooter2", null, bowPos);
		var face = target.transform.GetChild(0).gameObject;
		Add<AdaptiveCamera>(c.camera.gameObject, ("target", face));

		// sceneries and the expensive objects the optimisation toggle hides
		var summer = Obj("Setting_summer");
		var autumn = Obj("Setting_autumn");
		var winter = Obj("Setting_winter");
		var trees = Obj("Trees", summer);

		// the start panel with the help; the lobby beside it (it stays up through the match and after it):
		// online and offline UI, the two players, VS and the winner's text, the start and invite buttons
		var start = UI("StartPanel", ui);
		var help = UI("HelpPanel", start);
		var hand = UI("TutHand", help).GetComponent<RectTransform>();
		var circle = Img("TutCircle", help);
		Tgl("NoShowAgainToggle", help, false);
		var offline = UI("OfflineUI", ui);
		Btn("SignInButton", offline, "Sign in");
		var online = UI("OnlineUI", ui);
		var startBtn = Btn("StartButton", online, "Find match");
		var inviteBtn = Btn("InviteButton", online, "Invite friends");
		Btn("MenuButton", online, "Menu");
		var p1 = UI("Player1Block", online);
		p1.GetComponent<RectTransform>().anchoredPosition = new Vector2(-300, 200);
		var p2 = UI("Player2Block", online);
		p2.GetComponent<RectTransform>().anchoredPosition = new Vector2(300, 200);
		var vs = Tmp("VS", online, "VS");
		var winner = Tmp("WinnerText", online, "Winner!");
		var loading = UI("Loading", online);

		// match UI (the game panel): the two names, totals, timers and ten round cells a player
		var game = UI("GamePanel", ui);
		GameObject[] Cells(GameObject block) {
			var cells = new GameObject[10];
			for (int i = 0; i < 10; i++) {
				cells[i] = UI("Round" + (i + 1), block);
				cells[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(-270 + 60 * i, 0);
				Img("Pending", cells[i]);
				var score = UI("Score", cells[i], false);
				Tmp("Text", score, "-");
			}
			return cells;
		}
		var b1 = UI("P1Stats", game);
		b1.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 800);
		var b2 = UI("P2Stats", game);
		b2.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 800);
		var cells1 = Cells(b1);
		var cells2 = Cells(b2);

		var pause = UI("PausePanel", ui);
		var complete = UI("CompletePanel", ui);
		var rate = UI("RateMeUI", ui);
		var stars = new GameObject[5];
		for (int i = 0; i < 5; i++) stars[i] = Img("Star" + i, rate).gameObject;
		var invite = UI("InvitePanel", ui, false);
		var inviteMsg = Tmp("InviteMessage", invite);
		Btn("AcceptButton", invite, "Accept");
		Btn("DeclineButton", invite, "Decline");
		var left = UI("PlayerLeftPanel", ui, false);
		Tmp("PlayerLeftText", left, "Your opponent left the match");
		var options = UI("OptionsPanel", pause);
		var sens = Sld("SensitivitySlider", options, 0.5f, 2f, 1f);
		var opt = Tgl("OptimizationToggle", options, false);
		Parent(c.sound.musicVolumeSlider.transform.parent.gameObject, options);

		var go = Obj("GameController");
		Add<GameController>(go, ("completePanel", complete), ("pausePanel", pause), ("shooter", s1),
			("RateMeUI", rate), ("rateStars", stars), ("Setting_summer", summer), ("Setting_autumn", autumn), ("Setting_winter", winter),
			("tut_hand", hand), ("tut_circle", circle), ("sensivitySlider", sens), ("optimizationToggle", opt),
			("expensiveObjects", new[] { trees }));
		go.AddComponent<AudioSource>();
		var cm = Add<ControllerMultiplayer>(go, ("startDistance", (object)StartDistance), ("p1_shooter", s1), ("p2_shooter", s2),
			("p1_bow", s1.Bow), ("p2_bow", s2.Bow), ("gamePanel", game), ("startPanel", start), ("helpPanel", help),
			("target", face), ("targetBlock", target.gameObject),
			("p1_scoreTxt", Tmp("P1Score", game, "0")), ("p2_scoreTxt", Tmp("P2Score", game, "0")),
			("p1_name", Tmp("P1Name", game)), ("p2_name", Tmp("P2Name", game)),
			("pop_t_targetScore", Tmp("PopTargetScore", game)), ("pop_t_playersMove", Tmp("PopPlayersMove", game)),
			("UIdot", UI("UIdot", game)), ("colors", new[] { Color.yellow, new Color(1f, 0f, 0f), new Color(0f, 0f, 1f), new Color(0f, 0f, 0f), Color.white }),
			("canvasRect", ui.GetComponent<RectTransform>()),
			("p1_timerFill", Img("P1Timer", game)), ("p2_timerFill", Img("P2Timer", game)),
			("p1_stats_block", b1), ("p2_stats_block", b2), ("p1_stats", cells1), ("p2_stats", cells2));

		Add<Network>(Obj("Network"), ("cm", cm), ("onlineUI", online), ("offlineUI", offline),
			("invitePanel", invite), ("inviteMessage", inviteMsg), ("player_2_block", p2), ("loading", loading),
			("playerLeftPanel", left), ("VS_Summary", vs.gameObject), ("winnerTxt", winner),
			("player_1_name", Tmp("Name", p1)), ("player_2_name", Tmp("Name", p2)),
			("player_1_status", Tmp("Status", p1)), ("player_2_status", Tmp("Status", p2)),
			("player_1_avatar", Img("Avatar", p1)), ("player_2_avatar", Img("Avatar", p2)),
			("startButton", startBtn), ("inviteButton", inviteBtn),
			("debug_connection_result", Tmp("DebugConnection", ui)), ("debug_room_status", Tmp("DebugRoom", ui)),
			("defaulttexture", new Texture2D(64, 64)));
	}
}
