using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TimeAttackTests {
	static ControllerTimeAttack Started () {
		Game.Start("Time");
		Game.Run("wait 0.1", "call ControllerTimeAttack.StartPlay", "wait 0.5");
		return Game.Live<ControllerTimeAttack>();
	}

	[Fact]
	public void ClockRunsHitsRefillItAndTheLastArrowEnds () {     // T1
		var c = Started();
		Image bar = c.timeProgress;
		Assert.True(c.ClockSound.isPlaying);
		Game.Run(Play.Bullseye, "wait 1");
		Assert.Equal("10", c.scoreTxt.text);
		Assert.True(bar.fillAmount > 1f - 2.03f * 1.5f / 20f + 0.04f);     // drained for 2 s, refilled by 10 / 200
		Game.Run(Play.Bullseye, "wait 1");
		Assert.Equal("30", c.scoreTxt.text);     // the combo adds 20

		bar.fillAmount = 0.02f;
		Game.Run("wait 0.5");
		Assert.True(c.lastArrow);
		Assert.Equal(4.9f, c.ClockSound.pitch, 3);
		Assert.True(c.ClockSound.isPlaying);     // the clock ticks on, seconds after Play
		GameObject last = Play.Shooter.currentArrow;
		Game.Run(Play.Bullseye, "wait 0.6");
		Assert.True(Time.timeScale < 0.5f);     // the last arrow in slow motion
		Game.Run("wait 2.5");
		Assert.Equal(0f, bar.fillAmount);     // its hit adds no time and no new arrow comes
		Assert.Same(last, Play.Shooter.currentArrow);
		Assert.Equal(GameController.State.Complete, GameController.data.gameState);
		Assert.Equal("60", c.GOScore.text);
		Assert.Equal(60, IO.data.bs_time);
	}

	[Fact]
	public void TheBarDrainsBySpeedAndHitsRefillIt () {
		var c = Started();
		Image bar = c.timeProgress;
		c.gameSpeed = 2f;
		float at = bar.fillAmount;
		Game.Run("wait 1");
		Assert.Equal(at - 2f * 1.5f / 20f, bar.fillAmount, 3);     // gameSpeed × scaled time / 20
		Assert.Equal(0.9f + 0.2f / bar.fillAmount, c.ClockSound.pitch, 3);
		at = bar.fillAmount;
		Play.Rings(6);
		Game.Run("wait 0.3");     // gameSpeed × ring / 200, over 0.4 s
		Assert.InRange(bar.fillAmount - at, 0.045f, 0.06f);
		Game.Run("call GameController.togglePause");
		at = bar.fillAmount;
		Game.Run("wait 1");
		Assert.Equal(at, bar.fillAmount);     // not while paused
	}

	[Fact]
	public void ScoreRaisesDifficultyAndTheTargetMoves () {
		var c = Started();
		Target t = Game.Live<Target>();
		Play.Rings(10, 10, 10);     // 60, three bullseyes: the big target
		Game.Run("wait 1.5");
		Assert.Equal(1.5f, c.target.transform.localScale.x, 2);
		Assert.Null(t.sequence);     // difficulty 1: a still target
		Scenes.Set(c, "score", 140);
		Play.Rings(4);     // 174: difficulty 2, a wider spawn area and the random path
		Assert.Equal(16f, c.spawnCollider.size.x);
		Assert.True(t.sequence.IsPlaying());
		Play.Rings(0, 0, 0);     // the big target's three throws are used up
		Game.Run("wait 1.5");
		Assert.Equal(1f, c.target.transform.localScale.x, 2);
	}
}
