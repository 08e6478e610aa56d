/*
 * Starts the Menu scene, often twice on one data folder to prove that values were saved, and
 * checks its jobs through command strings and direct calls. These cover settings and volumes, the
 * shuffled music queue, which effect source plays, the secret tap count that unlocks the debug
 * canvas and its actions, links and quitting, the self-playing demo, Russian texts, screenshots
 * and the scenery scripts. Results are read from live objects, printed lines, PlayerPrefs and the
 * saved gameData.dat. RunUntil bounds the waits for things whose timing the game decides.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using TMPro;
using Xunit;

/// <summary>The Menu scene's jobs (M2 to M5, M7, M10 to M16) and the rules they rest on.</summary>
public class MenuTests {
	/// <summary>
	/// Inactive children are searched too, so texts on hidden panels are found; First throws if no
	/// text has the name.
	/// </summary>
	static TextMeshProUGUI Text (string name) => GameObject.Find("Canvas").GetComponentsInChildren<TextMeshProUGUI>(true).First(t => t.name == name);

	/// <summary>
	/// A fixed order, which the index-based checks below rely on.
	/// </summary>
	static AudioSource[] Effects (SoundController s) => new[] { s.soundSource_1, s.soundSource_2, s.soundSource_3 };

	// runs frames until done() holds, for at most the given seconds
	static bool RunUntil (Func<bool> done, float seconds) {
		// The check comes before each step, so a condition already true costs no frames; steps of
		// 0.05 s allow about 240 waits in 12 s, and the check after the loop covers the last one.
		for (float t = 0; t < seconds; t += 0.05f) {
			if (done()) return true;
			Game.Run("wait 0.05");
		}
		return done();
	}

	[Fact]
	public void SettingsPanelOpensClosesAndSavesItsControls () {
		Game.Start("Menu");
		Game.Run("wait 0.1", "call MenuController.switchSettings");
		Assert.True(MenuController.data.panelSettings.activeSelf);
		// The slider value is set first and its update method called after, as the UI's callback
		// would do.
		Game.Run("set MenuController.sensivitySlider.value 1.5", "call MenuController.UpdateSensivitySlider",
			"call MenuController.SwitchOptToggle", "call MenuController.switchSettings");
		Assert.False(MenuController.data.panelSettings.activeSelf);
		Assert.True(MenuController.data.optimizationToggle.isOn);

		// A second launch on the same data folder shows the values were saved, not only kept in
		// memory.
		Game.Start("Menu", keepData: true);
		Game.Run("wait 0.1");
		Assert.Equal(1.5f, MenuController.data.sensivitySlider.value);
		Assert.True(MenuController.data.optimizationToggle.isOn);
	}

	[Fact]
	public void MusicPlaysAndVolumeSlidersSaveAndSetEverySource () {
		Game.Start("Menu");
		Game.Run("wait 0.1");
		var s = SoundController.data;
		Assert.True(s.musicSource.isPlaying);
		Game.Run("set SoundController.musicVolumeSlider.value 0.4", "call SoundController.updateMusicVolume",
			"set SoundController.soundVolumeSlider.value 0.2", "call SoundController.updateSoundVolume");
		Assert.Equal(0.4f, s.musicSource.volume);
		Assert.All(Effects(s), a => Assert.Equal(0.2f, a.volume));
		// The saved file is read back into IO.DataFile to show that the volumes reached disk.
		var saved = JsonUtility.FromJson<IO.DataFile>(File.ReadAllText(Path.Combine(Game.DataPath, "gameData.dat")));
		Assert.Equal((0.4f, 0.2f), (saved.music_volume, saved.sound_volume));
	}

	[Fact]
	public void MutedSoundReachesAllThreeSourcesAtLaunch () {
		Game.Start("Menu");
		IO.data.sound_volume = 0;
		IO.data.Save();

		// The relaunch must apply the saved 0 both to the slider and to every effect source.
		Game.Start("Menu", keepData: true);
		Game.Run("wait 0.1");
		Assert.Equal(0f, SoundController.data.soundVolumeSlider.value);
		Assert.All(Effects(SoundController.data), a => Assert.Equal(0f, a.volume));
	}

	[Fact]
	public void TracksAreShuffledThenPlayedOneAfterAnotherButNotInAPausedGame () {
		Game.Start("Menu");
		// The tracks are copied before any frame runs, so the later comparison sees the order as
		// built.
		var built = SoundController.data.tracks.ToArray();
		UnityEngine.Random.InitState(2);   // a seed whose shuffle moves them
		Game.Run("wait 0.1");
		var s = SoundController.data;
		Assert.NotEqual(built, s.tracks);
		// Sorting both by name shows that the shuffle only reordered the same clips.
		Assert.Equal(built.OrderBy(c => c.name), s.tracks.OrderBy(c => c.name));
		for (int i = 0; i < 4; i++) {
			int at = Array.IndexOf(s.tracks, s.musicSource.clip);
			Game.Run("wait 0.1");
			Assert.Same(s.tracks[at], s.musicSource.clip);   // still playing: no skip
			s.musicSource.Stop();   // as when the track ends
			Game.Run("wait 0.05");
			// The next track follows, wrapping to index 0 after the last one.
			Assert.Same(s.tracks[(at + 1) % s.tracks.Length], s.musicSource.clip);
			Assert.True(s.musicSource.isPlaying);
		}

		Game.Start("Arcade");
		Game.Run("wait 0.1", "call GameController.StartPlay", "key Escape");
		var music = SoundController.data.musicSource;
		// In a paused game a stopped music source must stay stopped until play resumes.
		music.Stop();
		Game.Run("wait 0.2");
		Assert.False(music.isPlaying);
		Game.Run("key Escape", "wait 0.05");   // resumed
		Assert.True(music.isPlaying);
	}

	[Fact]
	public void AnEffectTakesTheFirstIdleSource () {
		Game.Start("Menu");
		Game.Run("wait 0.1");
		var s = SoundController.data;
		var src = Effects(s);
		foreach (var a in src) a.Stop();
		for (int n = 1; n <= 3; n++) {
			s.playGameOver();
			// With all three idle, each effect takes the first idle source: after two calls the
			// flags read true, true, false.
			Assert.Equal(Enumerable.Range(0, 3).Select(i => i < n), src.Select(a => a.isPlaying));
		}
		src[0].Stop();
		src[1].Stop();
		// Sources 0 and 1 are idle, so the effect takes 0 and source 1 stays idle.
		s.playButton();
		Assert.Equal(new[] { true, false, true }, src.Select(a => a.isPlaying));
	}

	[Fact]
	public void TwentyOneQuickTapsShowTheDebugCanvasForGood () {
		Game.Start("Menu");
		Game.Run("wait 0.1");
		// With no wait between them, all 21 taps fall well inside the half-second limit.
		for (int i = 0; i < 21; i++) Game.Run("call MenuController.SecretTap");
		Assert.True(MenuController.data.DebugCanvas.activeSelf);

		Game.Start("Menu", keepData: true);
		Game.Run("wait 0.1");
		// The canvas still shows after a relaunch on the same data, so the unlock was saved.
		Assert.True(MenuController.data.DebugCanvas.activeSelf);
	}

	[Fact]
	public void TapsCountOnlyWhileEachFollowsWithinHalfASecond () {
		Game.Start("Menu");
		Game.Run("wait 0.1");
		var debug = MenuController.data.DebugCanvas;
		for (int i = 0; i < 20; i++) Game.Run("call MenuController.SecretTap");
		Game.Run("wait 0.6", "call MenuController.SecretTap");   // a pause of 0.6 s: counting starts again
		Assert.False(debug.activeSelf);
		for (int i = 0; i < 10; i++) Game.Run("call MenuController.SecretTap");
		Game.Run("wait 0.4");   // 0.4 s keeps the count: 11 + 10 = 21
		// Nine more make 20, one short, so the canvas stays hidden until the next tap.
		for (int i = 0; i < 9; i++) Game.Run("call MenuController.SecretTap");
		Assert.False(debug.activeSelf);
		Game.Run("call MenuController.SecretTap");
		Assert.True(debug.activeSelf);
	}

	[Fact]
	public void DebugPanelActionsInTheMenuAndInAGame () {
		Game.Start("Menu");
		Game.Run("wait 0.1");
		for (int i = 0; i < 21; i++) Game.Run("call MenuController.SecretTap");
		// The debug panel is opened once the canvas is unlocked; the reset actions are checked
		// only by their printed lines.
		Game.Run("wait 0.1", "call DebugController.D_SwitchPanel", "call DebugController.D_ResetLBData", "call DebugController.D_ResetAchievements");
		var debug = Game.Live<DebugController>();
		Assert.True(debug.Panel.activeSelf);
		Assert.True(Game.Printed("ResetLeaderBoard"));
		Assert.True(Game.Printed("ResetAllAchievements"));

		// the canvas goes along into a game, where the other actions work on the GameController
		Game.Run("call MenuController.StartGame Arcade", "wait 0.1");
		var game = GameController.data;
		// debug as a bool uses Unity's destroyed-object check: the DebugController must survive
		// the change of scene.
		Assert.True(debug && game.Setting_summer.activeSelf);
		Game.Run("call DebugController.D_UpdateLevelSetting", "call DebugController.D_ShowRateMeUI", "call DebugController.D_RotateCamera");
		Assert.True(game.Setting_autumn.activeSelf);
		Assert.True(game.RateMeUI.activeSelf);
		// The camera's private angled field is read by its name.
		Assert.True((bool)Scenes.Get(AdaptiveCamera.instance, "angled"));
		Game.Run("call DebugController.D_FireComplete");
		Assert.True(game.completePanel.activeSelf);

		Game.Run("call DebugController.D_ClearData");
		Assert.Equal(0, PlayerPrefs.GetInt("tester", 0));
		// D_ClearData must empty PlayerPrefs and reset IO.data's counters.
		Assert.Equal(0, IO.data.numLaunch);
		Game.Run("call DebugController.D_ReloadScene", "wait 0.1");
		// Two "[scene] Arcade" lines: one from StartGame and one from the reload.
		Assert.Equal(2, Game.Lines.Count(l => l == "[scene] Arcade"));
		Assert.True(debug);
		Game.Run("call DebugController.D_CloseDubugUI", "wait 0.1");
		// After D_CloseDubugUI and a frame, the DebugController compares as destroyed.
		Assert.False(debug);
		Assert.False(Game.Printed("[error]"));
	}

	[Fact]
	public void MenuLinksAndEscapeQuits () {
		Game.Start("Menu");
		Game.Run("wait 0.1", "call MenuController.OpenUrl https://example.com/more", "call MenuController.ShareCommon",
			"call MenuController.RateGame");
		Assert.True(Game.Printed("[OpenURL] https://example.com/more"));
		// The share link is matched without its "[OpenURL]" prefix, only for the store address
		// with the app's identifier.
		Assert.True(Game.Printed("play.google.com/store/apps/details?id=" + Application.identifier));
		Assert.True(Game.Printed("[OpenURL] market://details?id=" + Application.identifier));
		Assert.False(Engine.QuitRequested);
		Game.Run("key Escape");
		// Escape in the menu quits; QuitRequested must be false until then.
		Assert.True(Engine.QuitRequested);
		Assert.True(Game.Printed("[Application.Quit]"));
	}

	[Fact]
	public void DemoShootsByItselfAndTheHitTargetComesBackMoving () {
		int throws = 0, hits = 0;
		Arrow.ThrowAction onThrow = _ => throws++;
		// The handlers are static, so the finally removes them and no later test counts into these
		// totals.
		Arrow.HitAction onHit = (a, b, c) => hits++;
		Arrow.OnThrow += onThrow;
		Arrow.OnHit += onHit;
		try {
			Game.Start("Menu");
			var target = Game.Live<Interactive>().target;
			float lowest = 0;
			// lowest keeps the target's smallest height while waiting up to 12 s for its a_time to
			// turn positive.
			Assert.True(RunUntil(() => { lowest = Math.Min(lowest, target.transform.localPosition.y); return target.a_time > 0; }, 12));
			Assert.Equal(1, throws);
			Assert.Equal(1, hits);
			Assert.True(lowest < -8f);   // dropped
			Assert.True(RunUntil(() => target.transform.localPosition.y > -1f, 2));   // and back up, in a movement by its speed
			Assert.InRange(target.targetSpeed, 1f, 3f);
		} finally {
			Arrow.OnThrow -= onThrow;
			Arrow.OnHit -= onHit;
		}
	}

	[Fact]
	public void DemoThrowsSometimesGoIntoSlowMotion () {
		Game.Start("Menu");
		float slowest = 1;
		// the speed comes back after the slow part
		Assert.True(RunUntil(() => (slowest = Math.Min(slowest, Time.timeScale)) < 0.35f && Time.timeScale > 1f, 20));
		Assert.Equal(0.3f, slowest, 2);
	}

	[Fact]
	public void RussianTextsTakeTheirVersionWithRuLang () {
		Game.Start("Menu");
		Game.Run("set IO.ruLang true");
		// Bold is set before the first frame, so the Russian version must also reset the style to
		// Normal.
		Text("SettingsTitle").fontStyle = FontStyles.Bold;
		Game.Run("wait 0.1");
		Assert.Equal("Настройки", Text("SettingsTitle").text);
		Assert.Equal(FontStyles.Normal, Text("SettingsTitle").fontStyle);
		Assert.Equal("Аркада", Text("ArcadeText").text);
		// The RussianText components are gone once they have been applied.
		Assert.Null(Game.Live<RussianText>());

		// A new start on a new data folder shows English again.
		Game.Start("Menu");
		Game.Run("wait 0.1");
		Assert.Equal("Settings", Text("SettingsTitle").text);
	}

	[Fact]
	public void KeyLWritesAScreenshot () {
		Game.Start("Menu");
		// The folder is relative to the working directory; files already there are excluded and
		// the new ones deleted in finally.
		var before = Directory.Exists("Screenshots") ? Directory.GetFiles("Screenshots") : new string[0];
		Game.Run("wait 0.1", "key L");
		var made = Directory.GetFiles("Screenshots").Except(before).ToArray();
		try {
			Assert.Single(made);
			// 1280x720 is Screen's fixed size, and the name ends in the capture time.
			Assert.Matches(@"screen_1280x720_\d{4}-\d\d-\d\d_\d\d-\d\d-\d\d\.png$", made[0]);
			// The first four bytes of the PNG signature.
			Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(made[0]).Take(4));
			Assert.True(Game.Printed("Screenshot saved: "));
		} finally {
			foreach (string f in made) File.Delete(f);
		}
	}

	[Fact]
	public void SplashLogoStartsAtHalfSize () {
		Game.Start("Menu");
		Game.Run("wait 0.1");
		Assert.Equal(new Vector3(0.5f, 0.5f, 1f), Game.Live<SplashScreen>().logo.transform.localScale);
	}

	[Fact]
	public void GrassPlanterFillsItsGridRowByRow () {
		Game.Start("Menu");
		Game.Run("wait 0.1");
		var p = Game.Live<GrassPlanter>();
		Assert.Equal(p.Xsize * p.Zsize, p.transform.childCount);
		for (int i = 0; i < p.transform.childCount; i++) {
			Transform g = p.transform.GetChild(i);
			// Row-major order: child i sits at column i % Xsize and row i / Xsize, step apart;
			// with Xsize 4, child 6 sits at (2·step, 0, step).
			Assert.True(new Vector3(p.step * (i % p.Xsize), 0f, p.step * (i / p.Xsize)) == g.position);
			// A dot product of 1 means forward points exactly along forward turned by -60° about
			// the y axis.
			Assert.Equal(1f, Vector3.Dot(g.forward, Quaternion.Euler(0f, -60f, 0f) * Vector3.forward), 4);
			Assert.Contains(g.GetComponent<SpriteRenderer>().sprite, p.Elements);
		}
	}

	[Fact]
	public void RotateAndLookOrbitsItsTargetFacingIt () {
		Game.Start("Menu");
		var bird = Game.Live<RotateAndLook>();
		Vector3 c = bird.target.position, start = bird.transform.position;
		Game.Run("wait 1");
		Vector3 p = bird.transform.position;
		Assert.Equal(start.y, p.y, 3);
		Assert.Equal(new Vector2(start.x - c.x, start.z - c.z).magnitude, new Vector2(p.x - c.x, p.z - c.z).magnitude, 3);
		double turned = (Math.Atan2(start.z - c.z, start.x - c.x) - Math.Atan2(p.z - c.z, p.x - c.x)) * 180 / Math.PI;
		// The angle turned from the start, measured as start minus now around the target, must
		// equal speed × Time.time in degrees, so the orbit runs from time 0.
		Assert.Equal(bird.speed * Time.time, turned, 1);
		Assert.Equal(1f, Vector3.Dot(bird.transform.forward, (c - p).normalized), 3);
	}

	[Fact]
	public void TimedDestructorRemovesTheHintAndKeepsItsDetachedChild () {
		Game.Start("Menu");
		var hint = Game.Live<UnityStandardAssets.Utility.TimedObjectDestructor>().gameObject;
		var arrow = GameObject.Find("HintArrow");
		// !hint uses Unity's destroyed-object check; the destruction must come between 4 and 4.2 s
		// of game time.
		Assert.True(RunUntil(() => !hint, 6));
		Assert.InRange(Time.time, 4f, 4.2f);   // its time-out, in game time
		Assert.True(arrow && arrow.transform.parent == null);
	}

	[Fact]
	public void TextAnimateFollowsItsPointGrowsThenShrinks () {
		Game.Start("Menu");
		var t = Game.Live<TextAnimate>();
		var rect = (RectTransform)t.transform;
		Game.Run("wait 0.3");   // camera and target still
		Vector3 v = Camera.main.WorldToViewportPoint(t.spawnPoint.position);
		// The viewport point, centred by subtracting 0.5 and scaled to 1080×1920: a v.x of 0.75
		// gives 270.
		Assert.Equal((v.x - 0.5f) * 1080f, rect.anchoredPosition.x, 2);
		Assert.Equal((v.y - 0.5f) * 1920f, rect.anchoredPosition.y, 2);
		// At 0.3 s the text must still be growing, between half and full size.
		Assert.InRange(rect.localScale.x, 0.5f, 0.99f);
		Game.Run("wait 1");
		Assert.True(rect.localScale.x > 0.99f);
		RunUntil(() => Time.time > 2.6f, 3);
		// By 2.6 s of game time it must have shrunk to almost nothing.
		Assert.True(rect.localScale.x < 0.05f);
	}
}
