using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ArcadeTests {
	static ControllerArcade Started () {
		Game.Start("Arcade");
		Game.Run("wait 0.1", "call ControllerArcade.StartPlay", "wait 0.5");
		return Game.Live<ControllerArcade>();
	}
	static int Get (ControllerArcade c, string field) => (int)Scenes.Get(c, field);

	[Fact]
	public void ArrowsScoreBestAndOneAdOfferAtGameOver () {     // A1
		var c = Started();
		Assert.Equal("10", c.arrowsCountTxt.text);
		Game.Run(Play.Bullseye, "wait 2.5");     // +2 arrows, counted once the popup arrives
		Assert.Equal("12", c.arrowsCountTxt.text);
		Assert.Equal("10", c.scoreTxt.text);
		Assert.Equal(10, IO.data.bs_arcade);
		Game.Run(Play.Pole, "wait 2");     // -1
		Assert.Equal("11", c.arrowsCountTxt.text);

		Game.Run("set ControllerArcade.currentArrowsCount 1", Play.Pole, "wait 0.6");
		Assert.True(Time.timeScale < 0.5f);     // the last arrow in slow motion
		Game.Run("wait 2");
		Assert.Equal(1.5f, Time.timeScale);
		Assert.True(c.RewardDialog.activeSelf);     // the offer
		Game.Run("call ControllerArcade.RewardYes", "wait 0.1");
		Assert.Equal(5, Get(c, "currentArrowsCount"));
		Assert.False(Play.Shooter.isArrowShooted);     // a new arrow on the bow
		Game.Run("set ControllerArcade.currentArrowsCount 1", Play.Pole, "wait 2.6");
		Assert.False(c.RewardDialog.activeSelf);     // no second offer: game over
		Assert.Equal(GameController.State.Complete, GameController.data.gameState);
		Assert.Equal("10", c.GOscoreTxt.text);
	}

	[Fact]
	public void CombosAndBonusesCount () {
		var c = Started();
		Play.Rings(10, 10, 10);     // the combo adds 10, 20, 30; three bullseyes give the big target
		Assert.Equal(60, Get(c, "score"));
		Assert.True(c.bonusTargetImg.gameObject.activeSelf);
		Play.Rings(9, 4);     // a 9 adds one arrow; a 4 ends the bullseye run, not the combo; five hits give the aim dots
		Assert.Equal(60 + 39 + 43, Get(c, "score"));
		Assert.Equal(10 + 2 + 2 + 2 + 1, Get(c, "currentArrowsCount"));
		Assert.Equal(10, Shooter.TarjectoryPointsNum);
		Play.Rings(0, 5);     // a miss ends the combo and costs an arrow; the big target's three throws are used up
		Assert.Equal(142 + 5, Get(c, "score"));
		Assert.Equal(16, Get(c, "currentArrowsCount"));
		Assert.False(c.bonusTargetImg.gameObject.activeSelf);
		Assert.Equal(10, Shooter.TarjectoryPointsNum);
		Play.Rings(6);     // the third throw with the dots
		Assert.Equal(1, Shooter.TarjectoryPointsNum);
	}

	[Fact]
	public void SectorsAndTheSuperArrow () {
		var c = Started();
		Play.Rings(10, 7, 5, 3, 1);     // all five sectors: +5 arrows
		Assert.Equal(10 + 2 + 5, Get(c, "currentArrowsCount"));
		Assert.True(Game.Printed("MAGICAN UNLOCKED!"));
		Play.Rings(2, 3);     // a sector hit again starts a new set
		Assert.Equal(2, c.Sectors.Count(s => s == "done"));

		Play.Rings(10, 10, 10, 10, 10, 10, 10);     // 100 points of rings make the next arrow special
		Arrow a = Play.Arrow;
		Assert.True(a.special);
		Assert.True(Play.Shooter.fpMode);
		Assert.Same(a.transform, c.superArrowEffect.transform.parent);
		Game.Run("wait 1.5");
		Assert.True(AdaptiveCamera.instance.specialMode);     // it follows the special arrow
		int score = Get(c, "score"), combo = Get(c, "comboScore");
		Play.Rings(10);     // its hit adds the ring squared
		Assert.Equal(score + combo + 100 + 10, Get(c, "score"));
		Assert.False(c.superArrowEffect.activeSelf);
		Game.Run("wait 0.6");
		Assert.False(AdaptiveCamera.instance.specialMode);
		Assert.False(Play.Shooter.fpMode);
	}

	[Fact]
	public void DifficultyFollowsScoreAndChoosesTargets () {
		var c = Started();
		foreach (var (score, level, ids) in new[] { (24, 1, "1"), (25, 2, "12"), (150, 3, "123"), (300, 4, "1234"), (600, 5, "12345") }) {
			Scenes.Set(c, "score", score);
			c.UpdateDifficulcy();
			c.UpdateSpawnCollider();
			Assert.Equal(level, Get(c, "difficulcy"));
			Assert.Equal(10 + 6 * (level - 1), c.spawnCollider.size.x);     // the bow comes farther
			Assert.Equal(ids, string.Concat(Enumerable.Range(0, 300).Select(i => c.GetNewTargetID(level)).Distinct().OrderBy(i => i)));
		}
		var seen = new List<int>();
		for (int i = 0; i < 30; i++) { c.SpawnTarget(); seen.Add(Get(c, "lastTargetID")); }
		Assert.True(seen.Zip(seen.Skip(1), (x, y) => x != y).All(d => d));     // from level 3 never the same twice
		Assert.Equal(seen.Max(), Game.Live<Target>().targetSpeed);     // the target's speed only rises
	}
}
