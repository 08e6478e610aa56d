/*
 * Drives the Multiplayer scene through scripted commands in Game.Run and plays the opponent's side
 * by calling GooglePlayRTM.OpponentJoins, Disconnect and Receive with its messages. Each test then
 * asserts on the Network lobby UI, on the ControllerMultiplayer game state, or on the printed
 * "[RTM] Send" lines. Lobby and Match bring a test to a known point. Lobby only starts the scene.
 * Match also joins an opponent and exchanges the ready messages.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MultiplayerTests {
	/// <summary>
	/// Cm, Net and Room look up the live objects again on every read, so they stay current after
	/// each Game.Start.
	/// </summary>
	static ControllerMultiplayer Cm => Game.Live<ControllerMultiplayer>();
	static Network Net => Network.net;
	static GP_RTM_RoomStatus Room => GooglePlayRTM.Instance.currentRoom.status;
	static string Label (Button b) => b.GetComponentInChildren<TextMeshProUGUI>().text;
	/// <summary>
	/// Round indices start at 0, so Cell(cells, 9) reads the tenth round. The score text sits under
	/// the cell's second child.
	/// </summary>
	static string Cell (GameObject[] cells, int round) => cells[round].transform.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().text;
	const string Hit = "drag 0.5 0.5 0.75 0.42";	// from the first bow spot this arrow lands in the 10 ring

	static void Lobby () {
		Game.Start("Multiplayer");
		Game.Run("wait 1");
	}

	// an opponent found by auto matching, or a friend's invitation accepted; both ready; the first move can be made
	static void Match (bool invited = false) {
		Lobby();
		// An accepted invitation joins the friend without OpponentJoins. Auto matching needs the
		// joining opponent to be simulated.
		if (invited) Game.Run("call GooglePlayInvitationManager.Invite Friend", "call Network.InviteAnswerAccept", "wait 0.1");
		else Game.Run("call Network.startButtonAction", "wait 0.1", "call GooglePlayRTM.OpponentJoins Rival");
		// our ready is delivered before theirs arrives
		Game.Run("call Network.startButtonAction", "wait 0.1", "call GooglePlayRTM.Receive ready2play", "wait 3");
	}

	[Fact]
	public void N1_Room () {
		Lobby();
		Assert.True(Net.onlineUI.activeSelf);
		// The same button starts the search, and a second press cancels it, which puts the room
		// status back to NONE.
		Game.Run("call Network.startButtonAction", "wait 0.1");
		Assert.Equal("Auto matching", Net.player_1_status.text);
		Assert.Equal("Cancel search", Label(Net.startButton));
		Game.Run("call Network.startButtonAction", "wait 0.1");
		Assert.Equal(GP_RTM_RoomStatus.NONE, Room);
		Assert.Equal("Find match", Label(Net.startButton));

		// The panel is hidden first, so that seeing it active after the disconnect proves the
		// leave reopened it.
		Game.Run("call Network.playerLeftPanel.SetActive false", "call Network.inviteButtonAction", "wait 0.1");
		Assert.Equal("Inviting", Net.player_1_status.text);
		Game.Run("call GooglePlayRTM.OpponentJoins Buddy");
		Assert.True(Net.VS_Summary.activeSelf);
		Assert.Equal("Buddy", Net.player_2_name.text);
		Assert.Equal("Leave match", Label(Net.inviteButton));
		Game.Run("call GooglePlayRTM.Disconnect", "wait 0.1");
		Assert.True(Net.playerLeftPanel.activeSelf);
		Assert.False(Net.player_2_block.activeSelf);
		Assert.Equal(GP_RTM_RoomStatus.NONE, Room);

		Game.Run("call GooglePlayInvitationManager.Invite Friend");
		Assert.Equal("Friend invited you to play!", Net.inviteMessage.text);
		Game.Run("call Network.InviteAnswerDecline", "wait 0.1");
		Assert.False(Net.invitePanel.activeSelf);
		Assert.Equal(GP_RTM_RoomStatus.NONE, Room);

		Game.Run("call GPController.switchPlayService", "wait 0.1");
		Assert.True(Net.offlineUI.activeSelf);
		Assert.False(Net.onlineUI.activeSelf);
	}

	[Fact]
	public void N2_Ready () {
		Lobby();
		// The second press marks us ready. The game panel stays hidden until the opponent's
		// ready2play arrives.
		Game.Run("call Network.startButtonAction", "wait 0.1", "call GooglePlayRTM.OpponentJoins Rival", "call Network.startButtonAction", "wait 0.1");
		Assert.Equal("Waiting opponent", Label(Net.startButton));
		Assert.False(Cm.gamePanel.activeSelf);
		Game.Run("call GooglePlayRTM.Receive ready2play", "wait 2");
		Assert.True(Cm.gamePanel.activeSelf);
		Assert.Equal("Rival", Cm.p2_name.text);

		Cm.winnerPlayerID = 1;
		Net.Complete(12, 5);	// as the match's end calls it
		Game.Run("call Network.startButtonAction", "call GooglePlayRTM.Receive ready2play");     // theirs before our delivery report
		// With player 1 set as the winner, our request reads as play again and the opponent's as
		// revenge.
		Assert.Equal("I want play again!", Net.player_1_status.text);
		Assert.Equal("I want revenge!", Net.player_2_status.text);
		Game.Run("wait 2");
		// The rematch sets switched, resets the score and prints "started match!" a second time.
		Assert.True(Cm.switched);
		Assert.Equal(0, Cm.p1_score);
		Assert.Equal(2, Game.Lines.Count(l => l.EndsWith("started match!")));     // once for each match
	}

	[Fact]
	public void N3_Match () {
		Match();
		Game.Run(Hit, "wait 3");
		// Only the prefixes of power and targetPosition are checked, while shoot and targetScore
		// carry fixed values. After the move the turn passes to player 2.
		Assert.True(Game.Printed("[RTM] Send unreliable power;"));
		Assert.True(Game.Printed("[RTM] Send unreliable targetPosition;"));
		Assert.True(Game.Printed("[RTM] Send reliable shoot;-25;4.8"));
		Assert.True(Game.Printed("[RTM] Send reliable targetScore;10;"));
		Assert.Equal(2, Cm.activePlayerID);

		Game.Run("call GooglePlayRTM.Receive power;-20;3;", "wait 0.2");
		Assert.Equal(new Vector3(-20f, 3f, 0f), Cm.p2_shooter.ThrowForce);
		Game.Run("call GooglePlayRTM.Receive shoot;-30;4.5;", "wait 1");
		Assert.True(Cm.p2_shooter.isArrowShooted);
		// The opponent's score closes round 0, and the bow advances to 20 + 1.5 × 1 = 21.5.
		Game.Run("call GooglePlayRTM.Receive targetScore;7;", "wait 3");
		Assert.Equal("10", Cell(Cm.p1_stats, 0));
		Assert.Equal("7", Cell(Cm.p2_stats, 0));
		Assert.Equal(1, Cm.currentRound);
		Assert.Equal(1, Cm.activePlayerID);
		Assert.Equal(21.5f, Cm.p1_bow.transform.position.x, 3);
	}

	[Fact]
	public void N4_EditorMatch () {
		Game.Start("Multiplayer");
		// In editor mode no RTM room is made. The second side is "Player 2", and the next Hit
		// shoots its arrow.
		Game.Run("set Network.editor true", "wait 1", "call Network.startButtonAction", "wait 2");
		Assert.Equal(GP_RTM_RoomStatus.NONE, Room);
		Assert.Equal("Player 2", Cm.p2_name.text);
		Game.Run(Hit, "wait 3");
		Assert.Equal(10, Cm.p1_score);
		Assert.Equal(2, Cm.activePlayerID);
		Game.Run(Hit, "wait 0.2");
		Assert.True(Cm.p2_shooter.isArrowShooted);
		// Losing the window focus must not close the game panel.
		Engine.SetFocus(false);
		Assert.True(Cm.gamePanel.activeSelf);
	}

	[Fact]
	public void MessagesWithBadOrMissingNumbersAreDropped () {
		Match(invited: true);	// the friend moves first: the messages drive player 2
		Vector3 target = Cm.targetBlock.transform.position;
		// Each message is dropped because of a non-number, a missing field, NaN, a float overflow
		// or an unknown tag. targetPosition needs four numbers.
		foreach (string m in new[] { "power;abc;3;", "power;-20;", "shoot;NaN;3;", "shoot;1e40;3;", "shoot;-30",
			"targetScore;seven;", "targetScore", "targetPosition;1;x;3;4;", "targetPosition;1;2;3;", "hello;1;2;" })
			Game.Run("call GooglePlayRTM.Receive " + m);
		Game.Run("wait 2");
		Assert.Equal(Vector3.zero, Cm.p2_shooter.ThrowForce);
		Assert.False(Cm.p2_shooter.isArrowShooted);
		Assert.Equal(0, Cm.p2_score);
		Assert.Equal(target, Cm.targetBlock.transform.position);

		// Four numbers become position (1.5, 6, 0) and a rotation of 10 degrees about x.
		Game.Run("call GooglePlayRTM.Receive targetPosition;1.5;6;0;10;");
		Assert.Equal(new Vector3(1.5f, 6f, 0f), Cm.targetBlock.transform.position);
		Assert.Equal(10f, Cm.targetBlock.transform.eulerAngles.x, 3);
		Game.Run("call GooglePlayRTM.Receive power;-1,020.5;3;");	// thousands separators are allowed
		Assert.Equal(-1020.5f, Cm.p2_shooter.ThrowForce.x);
		Game.Run("call GooglePlayRTM.Receive shoot;-30;4.5;");
		Assert.True(Cm.p2_shooter.isArrowShooted);
		// Shooting clears the received ThrowForce back to zero.
		Assert.Equal(Vector3.zero, Cm.p2_shooter.ThrowForce);
	}

	[Theory]
	[InlineData(false, 1, "Your move!")]
	[InlineData(true, 2, "Friend's move!")]
	public void WhoFoundTheOpponentMovesFirst (bool invited, int first, string shown) {
		Match(invited);
		Assert.Equal(first, Cm.activePlayerID);
		Assert.Equal(shown, Cm.pop_t_playersMove.text);
		Assert.Equal(first == 1, Cm.p1_shooter.active);
	}

	[Theory]
	[InlineData(5, 0, "Play again!")]
	[InlineData(7, 2, "I want revenge!")]
	public void TenRoundsEndWithTheWinnerOrADraw (int p2Score, int winner, string button) {
		// Each round reports a 5 for our arrow, then sends the opponent's score. After ten rounds
		// the totals are 50 and 10 × score, so 5 gives a 50-50 draw and 7 gives 50-70, a win for
		// player 2.
		void Rounds (int score) {
			for (int r = 0; r < 10; r++) {
				Assert.Equal(r, Cm.currentRound);
				Assert.Equal(1, Cm.activePlayerID);
				Assert.Equal(20f + 1.5f * r, Cm.p1_bow.transform.position.x, 3);
				Cm.p1_shooter.currentArrow.GetComponent<Arrow>().SetHited(5);	// what the 5 ring's trigger does
				Game.Run("wait 1.8");
				Assert.Equal(2, Cm.activePlayerID);
				Game.Run("call GooglePlayRTM.Receive targetScore;" + score + ";", "wait 1.8");
			}
			Game.Run("wait 1");
		}
		Match();
		if (winner != 0) {	// a draw first, then the rematch in the same launch
			Rounds(5);
			Assert.Equal("Draw!", Net.winnerTxt.text);
			Game.Run("call Network.startButtonAction", "wait 0.1", "call GooglePlayRTM.Receive ready2play", "wait 3");
		}
		Rounds(p2Score);
		Assert.Equal("5", Cell(Cm.p1_stats, 9));
		Assert.Equal(p2Score.ToString(), Cell(Cm.p2_stats, 9));
		Assert.Equal(winner, Cm.winnerPlayerID);
		Assert.True(GameController.data.completePanel.activeSelf);
		Assert.Equal("50 - " + 10 * p2Score, Net.VS_Summary.GetComponent<TextMeshProUGUI>().text);
		Assert.Equal(button, Label(Net.startButton));
		Assert.Equal(winner == 0 ? "Draw!" : "Winner!", Net.winnerTxt.text);
		// The result text sits 80 units above the summary for a draw, or above player 2's avatar
		// when player 2 wins.
		Transform over = winner == 0 ? Net.VS_Summary.transform : Net.player_2_avatar.transform;
		Assert.Equal(over.position + new Vector3(0f, 80f, 0f), Net.winnerTxt.transform.position);
	}

	[Fact]
	public void AMoveNotMadeInSixtySecondsIsLost () {
		Match();
		Game.Run("wait 38");	// the move began 2 s of game time ago; now 59 s at the game's time scale of 1.5
		Assert.Equal(1, Cm.activePlayerID);
		// At 59 of 60 s the fill is about 1/60, roughly 0.017.
		Assert.InRange(Cm.p1_timerFill.fillAmount, 0.001f, 0.05f);
		Game.Run("wait 1");
		// One more second sends lostMove and passes the turn, and the first round's cell does not
		// show its first child.
		Assert.True(Game.Printed("[RTM] Send reliable lostMove"));
		Assert.Equal(2, Cm.activePlayerID);
		Assert.False(Cm.p1_stats[0].transform.GetChild(0).gameObject.activeSelf);
		Game.Run("wait 1.5", "call GooglePlayRTM.Receive lostMove", "wait 2");	// the opponent's timeout
		Assert.Equal(1, Cm.activePlayerID);
		Assert.Equal(0, Cm.currentRound);
	}
}
