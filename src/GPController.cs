/*
 * Connects the game to Google Play Games services. It tracks the connection to switch between the
 * connected and disconnected UI, submits scores, and shows a player-centered leaderboard for the
 * mode of the current scene. It also turns Arrow hit, fail and throw events into achievement
 * increments and unlocks. OnEnable subscribes every handler to the static connection, leaderboard
 * and Arrow events, and OnDisable removes them again. A leaderboard is loaded in two steps:
 * LoadLBData requests scores and starts a spinner, then ActionScoreRequestReceived reads the
 * cached board and schedules UpdateScoresDisplay, which fills the rows and hides the spinner.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using TMPro;

public class GPController : MonoBehaviour {

	/// <summary>
	/// Set in Awake by the last instance to wake. GameController and IO reach this component
	/// through it and check it for null first.
	/// </summary>
	public static GPController instance;

	/// <summary>
	/// True only between OnPlayerConnected and OnPlayerDisconnected. The two show-UI methods use it
	/// to choose between opening the service UI and starting a connection, and LoadLBData requests
	/// nothing while it is false.
	/// </summary>
	public bool GPActive;

	public GameObject DisconnectedUI;
	public GameObject ConnectedUI;

	private float timer;

	//avatar
	public UnityEngine.UI.Image avatar;

	//playerNick
	public TextMeshProUGUI playerName;
	public TextMeshProUGUI playerRank;

	/// <summary>
	/// Leaderboard id shared by every leaderboard call here. OnSceneLoaded sets it, so it is null
	/// until the first scene-loaded event after this component is enabled.
	/// </summary>
	string LEADERBOARD_CURRENT;
	private GPLeaderBoard loadedLeaderBoard;


	/// <summary>
	/// Starts at the enum's default value. SwitchCollection flips it, and together with displayTime
	/// it selects which score list is shown.
	/// </summary>
	private GPCollectionType displayCollection;
	private GPBoardTimeSpan displayTime = GPBoardTimeSpan.ALL_TIME;

	public GameObject Loading;
	public GameObject LBTable;
	public UnityEngine.UI.Button AllTimeButton;
	public UnityEngine.UI.Button WeekButton;
	public UnityEngine.UI.Button DayButton;
	/// <summary>
	/// One row per consecutive rank. The length of this array sets how many ranks
	/// UpdateScoresDisplay shows.
	/// </summary>
	public LBRow[] rows;


	const string achievement_newbie_archer = "CgkI9MiCmp4LEAIQBA";
	const string achievement_soldier_archer = "CgkI9MiCmp4LEAIQBQ";
	const string achievement_captain_archer = "CgkI9MiCmp4LEAIQBg";
	const string achievement_general_archer = "CgkI9MiCmp4LEAIQBw";
	const string achievement_marshal_archer = "CgkI9MiCmp4LEAIQCA";
	const string achievement_working_target = "CgkI9MiCmp4LEAIQCQ";
	const string achievement_veteran_target = "CgkI9MiCmp4LEAIQCg";
	const string achievement_holey_target = "CgkI9MiCmp4LEAIQCw";
	const string achievement_good_aim = "CgkI9MiCmp4LEAIQDA";
	const string achievement_skilled_aim = "CgkI9MiCmp4LEAIQDQ";
	const string achievement_pro_aim = "CgkI9MiCmp4LEAIQDg";
	const string achievement_master_eye = "CgkI9MiCmp4LEAIQDw";
	const string achievement_pro_eye = "CgkI9MiCmp4LEAIQEA";
	const string achievement_golden_eye = "CgkI9MiCmp4LEAIQEQ";
	const string achievement_bullseye = "CgkI9MiCmp4LEAIQEg";
	const string achievement_keen_eye = "CgkI9MiCmp4LEAIQEw";
	const string achievement_supreme_archer = "CgkI9MiCmp4LEAIQFA";
	const string achievement_magician = "CgkI9MiCmp4LEAIQFQ";

	const string leaderboard_arcade = "CgkI9MiCmp4LEAIQAQ";
	const string leaderboard_time = "CgkI9MiCmp4LEAIQAg";
	const string leaderboard_distance = "CgkI9MiCmp4LEAIQAw";
	 
	/// <summary>
	/// Hit streaks since the last Fail. comboYellowHits counts only hits scoring above 8, and other
	/// hits do not reset it.
	/// </summary>
	int comboHits;
	int comboYellowHits;


	void Awake ()
	{
		instance = this;	
	}


	/// <summary>
	/// It reads the active scene, not the scene parameter. Any name outside the three cases, such
	/// as "Menu", keeps the arcade default set on the line before.
	/// </summary>
	void OnSceneLoaded (Scene scene, LoadSceneMode mode) {
		LEADERBOARD_CURRENT = leaderboard_arcade;
		switch(SceneManager.GetActiveScene().name) {
            case "Arcade":
				LEADERBOARD_CURRENT = leaderboard_arcade;
				break;
			case "Time":
				LEADERBOARD_CURRENT = leaderboard_time;
				break;
			case "Distance":
				LEADERBOARD_CURRENT = leaderboard_distance;
				break;
		}	
   	}

	void OnEnable() {
		// Each subscription here has a matching removal in OnDisable, so a disabled controller
		// gets no further callbacks.
		GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
		GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;

		GooglePlayConnection.ActionConnectionResultReceived += OnConnectionResult;

		GooglePlayManager.ActionScoreSubmited +=OnScoreSubmited;

		GooglePlayManager.ActionScoresListLoaded += ActionScoreRequestReceived;

		//GPController
		Arrow.OnHit += Hit;
		Arrow.OnFail += Fail;
		Arrow.OnThrow += Throw;		
		SceneManager.sceneLoaded += OnSceneLoaded;
	}
	
	//Un-Subscribe from GooglePlayManager events
	void OnDisable() {
		GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
		GooglePlayConnection.ActionPlayerDisconnected -= OnPlayerDisconnected;
		
		GooglePlayConnection.ActionConnectionResultReceived -= OnConnectionResult;

		GooglePlayManager.ActionScoreSubmited -=OnScoreSubmited;

		GooglePlayManager.ActionScoresListLoaded -= ActionScoreRequestReceived;


		//GPController
		Arrow.OnHit -= Hit;
		Arrow.OnFail -= Fail;
		Arrow.OnThrow -= Throw;		
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	// Use this for initialization
	void Start () {
		// A connection may already exist before this scene loads, so Start syncs the UI once.
		// After that the connection events drive it.
		if(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) {
			OnPlayerConnected();
		} else {
			OnPlayerDisconnected();
		}
	}

    public void ConnectPlayServiceAtAppLaunch () {
		// "gp_cancelled" is set to 1 when sign-in is cancelled or the player disconnects through
		// switchPlayService. Only switchPlayService sets it back to 0, which is what re-enables
		// the automatic connection at launch.
		if(PlayerPrefs.GetInt ("gp_cancelled", 0) == 0) {
			ConnectPlayService();
		}
	}


	public void ConnectPlayService() {
		GooglePlayConnection.Instance.Connect();
	}


	public void DisconnectPlayService() {
		GooglePlayConnection.Instance.Disconnect();
	}

	public void switchPlayService() {
		// This stores the player's choice as well as connecting or disconnecting, so
		// ConnectPlayServiceAtAppLaunch honours it on the next launch.
		if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) {
			DisconnectPlayService();
			PlayerPrefs.SetInt ("gp_cancelled", 1);
		} else {
			ConnectPlayService();
			PlayerPrefs.SetInt ("gp_cancelled", 0);
		}
	}


	void OnPlayerConnected() {
		GPActive = true;
		ConnectedUI.SetActive(true);
		DisconnectedUI.SetActive(false);
		// In the menu only the connected and disconnected panels change. The avatar, name and
		// leaderboard exist for game scenes.
		if(SceneManager.GetActiveScene().name == "Menu") {
			return;
		}

		// When the icon is null, the avatar keeps whatever texture it already had.
		if(GooglePlayManager.Instance.player.icon != null) {
			avatar.material.mainTexture = GooglePlayManager.Instance.player.icon;
		}
		playerName.text = GooglePlayManager.Instance.player.name;
		LoadLBData();
	}

	void OnPlayerDisconnected() {
		ConnectedUI.SetActive(false);
		DisconnectedUI.SetActive(true);
		GPActive = false;
	}

	void OnConnectionResult(GooglePlayConnectionResult result) {
		// Storing a cancel stops ConnectPlayServiceAtAppLaunch from retrying at the next launch.
		if(result.code == GP_ConnectionResultCode.CANCELED) {
			PlayerPrefs.SetInt ("gp_cancelled", 1);
			Debug.Log("GP_ConnectionResultCode.CANCELED");
		}
	}



	// Leader Boards
	public void showAllLeaderBoardsUI() {
		if(GPActive) {
			GooglePlayManager.Instance.ShowLeaderBoardsUI();
		} else {
			ConnectPlayService();
		}
	}


	public void ResetBoard() {
		GooglePlayManager.Instance.ResetLeaderBoard(LEADERBOARD_CURRENT);
	}

	public void showLeaderBoard() {
		GooglePlayManager.Instance.ShowLeaderBoardById(LEADERBOARD_CURRENT);
	}

	public void submitScore(int score) {
		GooglePlayManager.Instance.SubmitScoreById(LEADERBOARD_CURRENT, score, string.Empty);
	}

	public void OnScoreSubmited(GP_LeaderboardResult result) {
		if(result.IsSucceeded) {
			// Logs the player's all-time global score as cached in the result, not the score that
			// was just sent.
			Debug.Log("Score Submited:  " + result.Message + " LeaderboardId: " + result.Leaderboard.Id + " LongScore: " +  result.Leaderboard.GetCurrentPlayerScore (GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).LongScore);	
		} else {
			Debug.Log("Score Submit Fail:  " + result.Message);
		}
	}





	public void LoadLBData (){
		if(SceneManager.GetActiveScene().name == "Menu") {
			return;
		}
		if(GPActive) {
			// The request is asynchronous. The reply arrives through ActionScoresListLoaded in
			// ActionScoreRequestReceived, which is where the rows are filled.
			GooglePlayManager.Instance.LoadPlayerCenteredScores(LEADERBOARD_CURRENT, displayTime, displayCollection, 10);
			foreach(LBRow b in rows) {
				b.Disable();
			}
			playerRank.text = string.Empty;
			Loading.SetActive(true);
			// DOKill(true) completes any running spin before the rotation is reset, so repeated
			// loads don't stack tweens. The new tween then adds -180° each second and loops
			// forever until UpdateScoresDisplay kills it.
			Loading.transform.DOKill(true);
			Loading.transform.localRotation = Quaternion.identity;
			Loading.transform.DORotate (new Vector3 (0f, 0f, -180f), 1f, RotateMode.Fast).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
			LBTable.SetActive(false);
		}
	}



	public void SwitchCollection() {
		// Only FRIENDS becomes GLOBAL; any other value, including the default, becomes FRIENDS.
		displayCollection = displayCollection == GPCollectionType.FRIENDS? GPCollectionType.GLOBAL: GPCollectionType.FRIENDS;
		LoadLBData();
	}

	public void SwitchTime(string code) {
		// All three buttons are enabled first and then the chosen one is disabled, so the button
		// for the active span is the one that can't be pressed. An unknown code keeps the current
		// span, leaves all buttons enabled, and still reloads.
		AllTimeButton.interactable = DayButton.interactable = WeekButton.interactable = true;
		switch (code) {
			case ("all"):
				displayTime = GPBoardTimeSpan.ALL_TIME;
				AllTimeButton.interactable = false;
				break;
			case ("week"):
				displayTime = GPBoardTimeSpan.WEEK;
				WeekButton.interactable = false;
				break;
			case ("day"):
				displayTime = GPBoardTimeSpan.TODAY;
				DayButton.interactable = false;
				break;
		}
		LoadLBData();
	}


	private void ActionScoreRequestReceived (GooglePlayResult obj) {
		// The result parameter is ignored. The board is read from the manager's cache by the
		// current id.
		loadedLeaderBoard = GooglePlayManager.Instance.GetLeaderBoard(LEADERBOARD_CURRENT);

		Debug.Log("ActionScoreRequestReceived");

		if(loadedLeaderBoard == null) {
			Debug.Log("No Leaderboard found");
			return;
		}

		// Emptiness is checked on the list of the span and collection shown. When it returns here
		// the spinner stays up and the table stays hidden.
		List<GPScore> scores = loadedLeaderBoard.GetScoresList(displayTime, displayCollection);
		if(scores.Count == 0) {
			Debug.Log("No scores in List");
			return;
		}

		// The display runs half a second later through Invoke by name, so renaming
		// UpdateScoresDisplay would stop it from running without a compile error.
		Invoke ("UpdateScoresDisplay", 0.5f);
	}

	private void UpdateScoresDisplay () {
		if(loadedLeaderBoard != null) {
			foreach(LBRow b in rows) {
				b.Disable();
			}
			// Picks the first rank to show so the player sits near the top of the rows.
			GPScore bestScore = loadedLeaderBoard.GetCurrentPlayerScore(displayTime, displayCollection);
			int rankID;	//Для минимизации рероллов при обновлении 
			if(bestScore == null) {
				rankID = 1;
			} else {
				playerRank.text = bestScore.Rank.ToString();
				// Starts two ranks above the player, but never below rank 1. Rank 7 starts at 5,
				// rank 2 gives Clamp(0,1,2)=1, and rank 1 gives 1. The while loop then moves
				// forward to the first rank that has a cached score.
				rankID = Mathf.Clamp (bestScore.Rank - 2, 1, bestScore.Rank);
				while (loadedLeaderBoard.GetScore(rankID, displayTime, displayCollection) == null) {
					rankID ++;
				}
			}

			// Each row takes the next rank. rankID still advances when a score is missing, so that
			// row stays disabled from the loop above.
			foreach(LBRow b in rows) {
				GPScore score = loadedLeaderBoard.GetScore(rankID, displayTime, displayCollection);

				if(score != null) {
					// The current player's row is yellow and every other row is white.
					if(GooglePlayManager.Instance.player.playerId == score.PlayerId) {
						b.nick.color = b.score.color = b.rank.color = Color.yellow;
					} else {
						b.nick.color = b.score.color = b.rank.color = Color.white;
					}
						
					b.rank.text = "#" + rankID.ToString();
					b.score.text = score.LongScore.ToString();
					GooglePlayerTemplate p = GooglePlayManager.Instance.GetPlayerById(score.PlayerId);
					if(p != null) {
						b.nick.text = p.name;
						//avatar
						b.avatar.GetComponent<UnityEngine.UI.Image>().enabled = true;
						// This compares against the literal text "null", not a null reference.
						if(p.iconImageUrl != "null") {
							b.avatar.GetComponent<UnityEngine.UI.Image>().material.mainTexture = p.icon;
						}

					} else {
						b.nick.text = "--";
						b.avatar.GetComponent<UnityEngine.UI.Image>().material.mainTexture = null;
					} 
				} 
				rankID ++;
			}
			LBTable.SetActive(true);
			// Without the complete flag, the spinner stops wherever it is before it is hidden.
			Loading.transform.DOKill();
			Loading.SetActive(false);



		} else {
			Debug.Log("loadedLeaderBoard is null");
		}
	
	}










//Achievements

	private void Hit (int targetScore, float distance, bool special) {
		if(SceneManager.GetActiveScene().name == "Menu") {
			return;
		}
		comboHits ++;
		// A score above 8, so 9 or more, counts as a yellow hit.
		if (targetScore > 8) { // Yellow
			comboYellowHits ++;
			incrementAchievement (achievement_master_eye);
			incrementAchievement (achievement_pro_eye);
			incrementAchievement (achievement_golden_eye);
		}
		incrementAchievement (achievement_working_target);
		incrementAchievement (achievement_veteran_target);
		incrementAchievement (achievement_holey_target);
		// Unlocks fire only on the exact count. For example, the 10th hit of a streak unlocks
		// good_aim, and a streak rebuilt after a Fail sends the same unlock again.
		if (comboHits == 10) {
			UnlockAchievement (achievement_good_aim);
		} else if (comboHits == 30) {
			UnlockAchievement (achievement_skilled_aim);
		} else if (comboHits == 50) {
			UnlockAchievement (achievement_pro_aim);
		}
		// Counts only yellow hits since the last Fail. For example, the third one unlocks
		// bullseye.
		if (comboYellowHits == 3) {
			UnlockAchievement (achievement_bullseye);
		} else if (comboYellowHits == 5) {
			UnlockAchievement (achievement_keen_eye);
		} else if (comboYellowHits == 10) {
			UnlockAchievement (achievement_supreme_archer);
		}
	}

	/// <summary>
	/// Unlike Hit and Throw, this runs in the menu too.
	/// </summary>
	private void Fail () {
		comboHits = comboYellowHits = 0;
	}

	private void Throw (bool specialArrow) {
		if(SceneManager.GetActiveScene().name == "Menu") {
			return;
		}
		// Each throw adds one step to all five progressive achievements. No thresholds are kept
		// here.
		incrementAchievement (achievement_newbie_archer);
		incrementAchievement (achievement_soldier_archer);
		incrementAchievement (achievement_captain_archer);
		incrementAchievement (achievement_general_archer);
		incrementAchievement (achievement_marshal_archer);
	}

	/// <summary>
	/// Not driven by Arrow events. Other code has to call it.
	/// </summary>
	public void UnlockAchievementMagican () {
		UnlockAchievement (achievement_magician);
	}

	

	void incrementAchievement(string id) {
		GooglePlayManager.Instance.IncrementAchievementById(id, 1);
	}

	void UnlockAchievement(string id) {
		GooglePlayManager.Instance.UnlockAchievementById(id);
	}

	public void ResetAllAchievements() {
		GooglePlayManager.Instance.ResetAllAchievements();
		// The service resets at once, but the cached achievement data refreshes only on the next
		// achievement call.
		AN_PoupsProxy.showMessage("Reset Complete: ", "Reset Complete, but since this is feature for testing only, achievement data cache will be updated after next interaction with acheivment");
	}

	public void showAchievementsUI() {
		if(GPActive) {
			GooglePlayManager.Instance.ShowAchievementsUI();
		} else {
			ConnectPlayService();
		}
	}

}
