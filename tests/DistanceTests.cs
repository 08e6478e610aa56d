using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;

public class DistanceTests {
	const string Miss = "drag 0.5 0.5 0.6 0.5";     // a weak flat shot: down before the target

	static ControllerDistance Started (int startDistance = 3) {
		Game.Start("Distance");
		Game.Run("wait 0.1", "set ControllerDistance.startDistance " + startDistance, "call ControllerDistance.StartPlay", "wait 0.5");
		return Game.Live<ControllerDistance>();
	}
	static float BowX => Play.Shooter.currentArrow.transform.position.x;

	[Fact]
	public void LivesDistanceMetresAndFirstPerson () {     // D1
		var c = Started();
		Assert.Equal((7, "3.0 M", 6f), (c.lifes, c.distanceTxt.text, BowX));
		Game.Run(Play.AimAt(6.5f), "wait 1");     // a bullseye: +2 lives, +1 m, the bow 1 m back, markers to 6 m
		Assert.Equal((9, "4.0 M", 8f), (c.lifes, c.distanceTxt.text, BowX));
		Assert.NotNull(GameObject.Find("metr_6"));
		Assert.Null(GameObject.Find("metr_7"));
		Game.Run(Miss, "wait 1.5");     // -1 life, no distance
		Assert.Equal((8, "4.0 M"), (c.lifes, c.distanceTxt.text));

		Game.Run("set ControllerDistance.distance 1400", Play.AimAt(6.5f), "wait 1.2");     // 15 m: first person
		Assert.Equal("15.0 M", c.distanceTxt.text);
		Assert.True(c.fpMode && Play.Shooter.fpMode);
		Assert.True(AdaptiveCamera.instance.specialMode);
		Assert.Equal(1500, IO.data.bs_distance);
		Game.Run("set ControllerDistance.lifes 1", Miss, "wait 2.5");     // the last life
		Assert.Equal(0, c.lifes);
		Assert.Equal(GameController.State.Complete, GameController.data.gameState);
		Assert.Equal("1500", c.GOScore.text);
	}

	[Fact]
	public void LivesCapAtThirteenAndDistanceFollowsTheRings () {
		var c = Started();
		Play.Rings(9, 7);     // 9: +1 life and 0.9 m; 7: 0.7 m
		Assert.Equal((8, 460), (c.lifes, c.distance));
		Play.Rings(10, 10, 10);     // at most 13 lives
		Game.Run("wait 1");
		Play.Rings(0);
		Assert.Equal((12, 760), (c.lifes, c.distance));
		Game.Run("wait 1");
		Assert.Equal(12, c.Hearts.Count(h => h.transform.localScale.x == 1f));
		Assert.Equal(9, Game.Live<ControllerDistance>().Lineika.childCount);     // markers to 2 m past 7.6 m
	}

	[Fact]
	public void TheTargetMovesFromFiveMetres () {
		var c = Started();
		Target t = Game.Live<Target>();
		Play.Rings(10);     // 4 m: still
		Game.Run("wait 1");
		Assert.False(DOTween.IsTweening(t.transform));
		Play.Rings(10);     // 5 m: it bobs
		Game.Run("wait 1");
		Assert.True(DOTween.IsTweening(t.transform));
		Assert.NotEqual(0f, t.transform.localPosition.y);
		Play.Rings(3);     // the next arrow settles it, the one after moves it again
		Game.Run("wait 1");
		Assert.False(DOTween.IsTweening(t.transform));
		Assert.Equal(0f, t.transform.localPosition.y, 3);
	}
}
