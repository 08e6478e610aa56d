using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>S1-S5, M8, M9: ads, Google Play Games, the privacy dialog and the promo banner, then their error paths.</summary>
public class ServicesTests {
	static string EmptyWww () {
		string dir = Path.Combine(Path.GetTempPath(), "archery-www-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return "file://" + dir;
	}

	// the next launch of the Menu, on the same data, with the served files
	static void Relaunch () {
		Engine.Quit();
		Game.Start("Menu", keepData: true);
	}

	// M8: asked once, in the player's language; the answer is remembered, and only accept starts analytics
	[Theory]
	[InlineData(false, "YES", "[Dialog] Privacy Policy: This game shows ads", "accepted")]
	[InlineData(true, "NO", "[Dialog] Политика Конфиденциальности: Эта игра", "canceled")]
	public void PrivacyPolicyIsAskedOnceAndRemembered (bool ru, string answer, string dialog, string saved) {
		Game.Start("Menu");
		Game.Run("set IO.ruLang " + ru, "wait 2");
		Assert.False(Game.Printed("[Dialog]"));
		Game.Run("wait 4", "call AndroidDialog.Answer " + answer);   // the demo's slow motion stretches the 2.5 s
		Assert.True(Game.Printed(dialog));
		Assert.Equal(saved, PlayerPrefs.GetString("PP"));
		Assert.Equal(answer == "YES", Game.Printed("[Firebase] Init"));

		Relaunch();
		Game.Run("wait 6");
		Assert.False(Game.Printed("[Dialog]"));
		Assert.Equal(answer == "YES", Game.Printed("[Firebase] Init"));
	}

	// M9: the first other app is shown with its image; closing hides it for the launch, the next launch shows the next app
	[Fact]
	public void PromoBannerShowsTheFirstOtherAppUntilDismissed () {
		Game.Start("Menu");
		Game.Run("wait 1");
		var promo = Game.Live<LorleviaPromo>();
		Assert.Equal("com.example.otherapp1", promo.promo_app_id);
		Assert.StartsWith("Try our puzzle game", promo.promoText.text);
		Assert.True(promo.bannerContainer.activeSelf && promo.invPanel.activeSelf);
		Assert.Equal(64, promo.bannerImage.sprite.texture.width);   // banner.png is 64×32
		Game.Run("call LorleviaPromo.CloseBanner");
		UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
		Game.Run("wait 1");
		Assert.Null(Game.Live<LorleviaPromo>());

		Relaunch();
		Game.Run("wait 1", "call LorleviaPromo.GoPromoGame", "wait 0.1");
		Assert.True(Game.Printed("[OpenURL] market://details?id=com.example.otherapp2"));
		Assert.Null(Game.Live<LorleviaPromo>());
		Assert.Equal(1, PlayerPrefs.GetInt("com.example.otherapp2"));
	}

	// S3: signed in at launch; the switch signs out and is remembered at the next launch, then signs in again
	[Fact]
	public void SignInSwitchConnectsDisconnectsAndRemembers () {
		Game.Start("Menu");
		Game.Run("wait 0.1");
		var gp = GPController.instance;
		Assert.True(gp.GPActive && gp.ConnectedUI.activeSelf && !gp.DisconnectedUI.activeSelf);
		Game.Run("call GPController.switchPlayService", "wait 0.1");
		Assert.False(gp.GPActive || gp.ConnectedUI.activeSelf);
		Assert.True(gp.DisconnectedUI.activeSelf);

		Relaunch();
		Game.Run("wait 0.1");
		Assert.False(Game.Printed("[GooglePlay] Connect") || GPController.instance.GPActive);
		Game.Run("call GPController.switchPlayService", "wait 0.1");
		Assert.True(GPController.instance.GPActive);
		Assert.Equal(0, PlayerPrefs.GetInt("gp_cancelled"));
	}

	static ControllerArcade Arcade (string www = null) {
		Game.Start("Arcade", www: www);
		Game.Run("wait 0.5");
		return Game.Live<ControllerArcade>();
	}

	// with seed 1 this drag puts the first arrow on the target
	const string Shot = "drag 0.5 0.5 0.9 0.4";

	static int Count (string part) => Game.Lines.Count(l => l.Contains(part));

	// S1: the period (3) comes from the ads server; attempts 3 and 6 load an interstitial, shown at the complete screen or on restart
	[Fact]
	public void InterstitialsLoadOnEveryPeriodthAttemptAndShowAtCompleteOrRestart () {
		Arcade();
		Assert.Equal(3, Service.native.adPeriod);
		for (int attempt = 1; attempt <= 6; attempt++) {
			Game.Run("call ControllerArcade.StartPlay", "wait 0.1");
			Assert.Equal(attempt / 3, Count("[AdMob] LoadInterstitialAd"));
			if (attempt == 3) Game.Run("call GameController.Complete", "wait 0.1");
			Game.Run("call GameController.Restart", "wait 0.1");
			Assert.Equal(attempt / 3, Count("[AdMob] ShowInterstitialAd"));
		}
	}

	// S2: out of arrows, the video loads and enables the button; watched gives 5 arrows and a new one and loads again; no ends the game
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void RewardedVideoOfferedAtGameOver (bool watch) {
		Game.Start("Arcade");
		Game.Run("set ControllerArcade.startArrowsCount 1", "wait 0.5", "call ControllerArcade.StartPlay", "wait 0.5", "drag 0.5 0.5 0.7 0.3", "wait 5");
		var arcade = Game.Live<ControllerArcade>();
		Assert.True(arcade.RewardDialog.activeSelf && arcade.RewardPlayAdButton.interactable);
		Assert.Equal(1, Count("[AdMob] LoadRewardedVideo"));
		if (watch) {
			Assert.True(GameController.data.shooter.isArrowShooted);
			Game.Run("call ControllerArcade.RewardYes", "wait 0.1");
			Assert.Equal("5", arcade.arrowsCountTxt.text);
			Assert.False(GameController.data.shooter.isArrowShooted);   // a new arrow on the bow
			Assert.Equal(2, Count("[AdMob] LoadRewardedVideo"));   // closed: loads again
			Assert.True(arcade.RewardPlayAdButton.interactable);
		} else {
			Game.Run("call ControllerArcade.RewardNo", "wait 0.1");
			Assert.True(GameController.data.completePanel.activeSelf);
		}
		Assert.False(arcade.RewardDialog.activeSelf);
		Assert.False(Game.Printed("Exception"));
	}

	// S4: the arcade board gets the hit's score; after the complete screen the rows show it, the player highlighted
	[Fact]
	public void LeaderboardRowsShowThePlayersScoreAfterTheCompleteScreen () {
		Arcade();
		var gp = GPController.instance;
		Assert.Equal("Player", gp.playerName.text);
		Game.Run("call ControllerArcade.StartPlay", "wait 1", Shot, "wait 3", "call GameController.Complete");
		string score = Scenes.Get(Game.Live<ControllerArcade>(), "score").ToString();
		Assert.NotEqual("0", score);
		Assert.True(Game.Printed("[GooglePlay] SubmitScore CgkI9MiCmp4LEAIQAQ " + score));
		Assert.True(gp.Loading.activeSelf && !gp.LBTable.activeSelf);
		Game.Run("wait 1");
		Assert.True(gp.LBTable.activeSelf && !gp.Loading.activeSelf);
		Assert.Equal(new[] { "#1", "Player", score }, new[] { gp.rows[0].rank.text, gp.rows[0].nick.text, gp.rows[0].score.text });
		Assert.Equal(Color.yellow, gp.rows[0].nick.color);
		Assert.Equal("", gp.rows[1].rank.text);

		Game.Run("call GPController.SwitchTime week", "call GPController.SwitchCollection", "call GPController.showLeaderBoard");
		Assert.False(gp.WeekButton.interactable);
		Assert.True(Game.Printed("LoadPlayerCenteredScores CgkI9MiCmp4LEAIQAQ WEEK FRIENDS 10"));
		Assert.True(Game.Printed("[GooglePlay] ShowLeaderBoardById CgkI9MiCmp4LEAIQAQ"));
		Game.Run("call GPController.ResetBoard", "call GPController.LoadLBData", "wait 1");
		Assert.True(Game.Printed("No scores in List"));
	}

	// S5: a throw and a hit step the achievements; bullseyes step the eye ones and a streak of three unlocks; the sector bonus unlocks; native UI; reset
	[Fact]
	public void AchievementsStepAndUnlock () {
		Arcade();
		Game.Run("call ControllerArcade.StartPlay", "wait 1", Shot, "wait 3");
		Assert.True(Game.Printed("IncrementAchievement CgkI9MiCmp4LEAIQBA +1 = 1"));   // newbie archer: the throw
		Assert.True(Game.Printed("IncrementAchievement CgkI9MiCmp4LEAIQCw +1 = 1"));   // holey target: the hit
		// three bullseyes in a row, as Arrow.OnHit raises them
		Game.Run("call GPController.Hit 10 20 false", "call GPController.Hit 10 20 false", "call GPController.Hit 9 20 false",
			"call ControllerArcade.SetBonusState sectorBonus true");
		Assert.True(Game.Printed("IncrementAchievement CgkI9MiCmp4LEAIQEQ +1"));   // golden eye
		Assert.True(Game.Printed("UnlockAchievement CgkI9MiCmp4LEAIQEg"));   // bullseye
		Assert.True(Game.Printed("UnlockAchievement CgkI9MiCmp4LEAIQFQ"));   // magician
		Game.Run("call GPController.showAchievementsUI", "call GPController.ResetAllAchievements");
		Assert.True(Game.Printed("[GooglePlay] ShowAchievementsUI"));
		Assert.True(Game.Printed("[Popup] Reset Complete"));
	}

	// error paths

	// a failed download: no ad period, no dialog and no banner this launch; the policy is asked at the next
	[Fact]
	public void FailedDownloadsTakeTheErrorPathAndThePolicyIsAskedAgain () {
		Game.Start("Menu", www: EmptyWww());
		Game.Run("wait 6");
		Assert.True(Game.Printed("Couldn't open file"));
		Assert.Equal(0, Service.native.adPeriod);
		Assert.Null(Game.Live<LorleviaPromo>());
		Assert.Null(Game.Live<privacyDialog>());
		Assert.False(Game.Printed("[Dialog]"));
		Assert.Equal("", PlayerPrefs.GetString("PP"));

		Relaunch();
		Game.Run("wait 6");
		Assert.True(Game.Printed("[Dialog] Privacy Policy"));
	}

	// the promo list's record with too few fields (before the first other app) is skipped
	[Fact]
	public void PromoRecordWithTooFewFieldsIsSkipped () {
		Game.Start("Menu");
		Game.Run("wait 1");
		var promo = Game.Live<LorleviaPromo>();
		Assert.Equal(new[] { "com.example.archery", "com.example.otherapp1", "com.example.otherapp2" }, promo.PromoUnits.Select(u => u.app_id));
		Assert.Equal("com.example.otherapp1", promo.promo_app_id);
	}

	// the player closes the launch sign-in: remembered, so the next launch does not ask
	[Fact]
	public void CancelledSignInIsRememberedAtTheNextLaunch () {
		Game.Start("Menu");
		Game.Run("call GooglePlayConnection.CancelNextSignIn", "wait 0.1");
		Assert.True(Game.Printed("GP_ConnectionResultCode.CANCELED"));
		Assert.False(GPController.instance.GPActive);

		Relaunch();
		Game.Run("wait 0.1");
		Assert.False(Game.Printed("[GooglePlay] Connect"));
		Assert.True(GPController.instance.DisconnectedUI.activeSelf);
	}

	// an ad period not yet known (no answer from the ads server): no interstitial on the period's attempts
	[Fact]
	public void NoInterstitialWhileTheAdPeriodIsUnknown () {
		Arcade(EmptyWww());
		Game.Run("set IO.attempt 2", "call ControllerArcade.StartPlay", "wait 0.1", "call GameController.Complete", "call GameController.Restart", "wait 0.1");
		Assert.Equal(3, IO.data.attempt);
		Assert.True(Game.Printed("ShowAd: adperiod is 0"));
		Assert.False(Game.Printed("Interstitial"));
	}
}
