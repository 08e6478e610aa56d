/*
 * Drives whole scenes through Game.Start and command strings and checks the flow between them: the
 * menu starting each mode and coming back, the start panel, pause, restart and game over, the aim
 * bonus ending, the scenery turning by season, and when the rate-me dialog shows. State is read
 * back from GameController.data, IO.data, the active scene and the printed lines. Every test calls
 * Game.Start, which resets the engine and, unless keepData is set, makes a new data folder, so
 * saved attempts and settings never leak between tests.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameFlowTests {
	[Fact]
	public void MenuStartsEachMode () {     // M6
		Game.Start("Menu");
		// Multiplayer names no controller, so the loop stops once its scene is active; being last,
		// it is never sent back to the menu.
		foreach (var (mode, controller) in new[] { ("Arcade", "ControllerArcade"), ("Time", "ControllerTimeAttack"), ("Distance", "ControllerDistance"), ("Multiplayer", null) }) {
			Game.Run("call MenuController.StartGame " + mode, "wait 0.1");
			Assert.Equal(mode, SceneManager.GetActiveScene().name);
			if (controller == null) break;
			Assert.NotNull(Commands.Live(Commands.FindType(controller)));
			Game.Run("call GameController.loadMenu", "wait 0.1");
			Assert.Equal("Menu", SceneManager.GetActiveScene().name);
			// Back in the menu timeScale must read 1.5, the normal play speed these tests expect,
			// not Unity's default of 1.
			Assert.Equal(1.5f, Time.timeScale);
		}
	}

	[Fact]
	public void TheAimBonusEndsOnItsLastThrowAlsoWhenItMisses () {
		// Game.Start inside the loop gives each of the three modes a new engine and data folder
		// before the same throws.
		foreach (var (mode, controller) in new[] { ("Arcade", "ControllerArcade"), ("Time", "ControllerTimeAttack"), ("Distance", "ControllerDistance") }) {
			Game.Start(mode);
			Game.Run("wait 0.1", "call " + controller + ".StartPlay", "wait 0.5");
			Play.Rings(10, 10, 10, 10, 10);     // five hits in a row: the aim bonus, for three throws
			// The field's value comes back untyped and is cast to the UI type it holds.
			GameObject icon = ((UnityEngine.UI.Image)Commands.Get(controller + ".bonusAimImg")).gameObject;
			Assert.True(icon.activeSelf);
			// Three misses use up the bonus's three throws; the icon must hide and the first lamp
			// return to scale one although the last throw missed.
			Play.Rings(0, 0, 0);
			Game.Run("wait 1");
			Assert.False(icon.activeSelf);
			Assert.Equal(Vector3.one, ((UnityEngine.UI.Image[])Commands.Get(controller + ".aimLamps"))[0].transform.localScale);
		}
	}

	[Fact]
	public void StartPanelPlayPauseRestartAndComplete () {     // G1
		Game.Start("Arcade");
		// Escape before StartPlay must open no pause panel while the state is still StartUp.
		Game.Run("wait 0.1", "key Escape");
		GameController gc = GameController.data;
		GameObject help = Game.Live<ControllerArcade>().startPanel;
		Assert.True(help.activeSelf);
		Assert.Equal(GameController.State.StartUp, gc.gameState);     // no pause before play
		Assert.False(gc.pausePanel.activeSelf);
		// No-show-again is set before StartPlay so the help panel stays hidden after the restarts
		// below; StartPlay counts attempt 1.
		Game.Run("call ControllerArcade.toggleNoShowAgain", "call ControllerArcade.StartPlay", "wait 0.1");
		Assert.False(help.activeSelf);
		Assert.Equal(1, IO.data.attempt);
		// The bullseye is sent while paused, so the arrow must stay on the bow and timeScale at 0.
		Game.Run("key Escape", Play.Bullseye);
		Assert.True(gc.pausePanel.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(Play.Shooter.isArrowShooted);     // no shooting while paused
		Game.Run("key Escape");
		Assert.Equal(GameController.State.InGame, gc.gameState);
		Assert.Equal(1.5f, Time.timeScale);

		// Each restart, by key R or by GameController.Restart, adds one attempt: 2, then 3.
		Game.Run("key R", "wait 0.1");     // restart: the help stays hidden and play starts at once
		Assert.Equal(2, IO.data.attempt);
		Assert.False(Game.Live<ControllerArcade>().startPanel.activeSelf);
		Game.Run("call GameController.Restart", "wait 0.1");
		Assert.Equal(3, IO.data.attempt);
		// gc is read again after the restarts so the panels checked belong to the live scene.
		gc = GameController.data;
		Game.Run("wait 1");     // the sounds of the start are over
		// The leaderboard calls so far are counted so the check after Complete can demand exactly
		// one more.
		int loads = Game.Lines.Count(l => l.Contains("LoadPlayerCenteredScores"));
		// Escape after Complete must not pause: the state stays Complete.
		Game.Run("call GameController.Complete", "key Escape");     // what the mode calls at game over
		Assert.True(gc.completePanel.activeSelf);
		Assert.Equal(GameController.State.Complete, gc.gameState);
		Assert.True(SoundController.data.soundSource_1.isPlaying);     // the game-over sound
		Assert.Equal(loads + 1, Game.Lines.Count(l => l.Contains("LoadPlayerCenteredScores")));
		Assert.True(gc.RateMeUI.activeSelf);     // the third attempt
		// Spaces are removed from the saved JSON so its formatting cannot break the match.
		Assert.Contains("\"attempt\":3", System.IO.File.ReadAllText(System.IO.Path.Combine(Game.DataPath, "gameData.dat")).Replace(" ", ""));
		Game.Run("call GameController.loadMenu", "wait 0.1");
		Assert.Equal("Menu", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void SceneryMovesOneSeasonAStart () {     // G2
		Game.Start("Time");
		string[] seasons = { "Summer", "Autumn", "Winter" };
		var seen = new System.Collections.Generic.List<string>();
		for (int i = 0; i < 4; i++) {
			Game.Run("wait 0.05");
			// Found names are joined, so two seasons shown at once would give "Summer+Autumn" and
			// fail the match.
			seen.Add(string.Join("+", seasons.Where(s => GameObject.Find(s) != null)));
			Game.Run("key R");
		}
		// One season per start, wrapping back to Summer on the fourth.
		Assert.Equal(new[] { "Summer", "Autumn", "Winter", "Summer" }, seen);
		PlayerPrefs.SetString("lastSetting", "spring");     // any other stored value: none of them
		Game.Run("key R", "wait 0.05");
		Assert.DoesNotContain(seasons, s => GameObject.Find(s) != null);
	}

	[Fact]
	public void RateMeYesOpensTheStoreForGood () {     // G3
		Game.Start("Arcade");
		// Two key R restarts after the first StartPlay bring the attempt count to 3, where
		// Complete shows the dialog.
		Game.Run("wait 0.1", "call ControllerArcade.toggleNoShowAgain", "call ControllerArcade.StartPlay", "key R", "wait 0.1", "key R", "wait 0.1");
		Assert.Equal(3, IO.data.attempt);
		Game.Run("call GameController.Complete");
		GameController gc = GameController.data;
		Assert.True(gc.RateMeUI.activeSelf);
		Vector3 star = gc.rateStars[0].transform.localScale;
		Game.Run("wait 1.1");     // the stars punch from 1.5 s
		Assert.NotEqual(star, gc.rateStars[0].transform.localScale);
		Game.Run("call GameController.rateMeYes");
		Assert.False(gc.RateMeUI.activeSelf);
		Assert.True(Game.Printed("market://details?id="));
		Game.Start("Arcade", keepData: true);     // a later launch, the sixth attempt: asked no more
		Assert.True(IO.data.rateMeAsked);
		// Attempt 5 plus StartPlay gives 6, a multiple of three, so only the saved rateMeAsked can
		// keep the dialog hidden.
		Game.Run("wait 0.1", "set IO.attempt 5", "call ControllerArcade.StartPlay", "call GameController.Complete");
		Assert.False(GameController.data.RateMeUI.activeSelf);
	}

	[Fact]
	public void RateMeEveryThirdAttemptUntilAnswered () {
		Game.Start("Time");
		Game.Run("wait 0.1");
		GameController gc = GameController.data;
		var shown = new System.Collections.Generic.List<int>();
		for (int n = 1; n <= 10; n++) {
			// The attempt is set directly and Complete called, with no restarts in between.
			Game.Run("set IO.attempt " + n, "call GameController.Complete");
			if (gc.RateMeUI.activeSelf) shown.Add(n);
			Game.Run(n == 6 ? "call GameController.rateMeNo" : "call GameController.rateMeLater");
		}
		// 3 and 6 are the multiples of three; after rateMeNo at 6, attempt 9 must show nothing.
		Assert.Equal(new[] { 3, 6 }, shown);     // later asks again; no ends it
	}
}
