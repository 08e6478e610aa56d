// Stand-ins of the Android plug-in's Google Play Games sign-in, player, leaderboards and achievements (plug-in stand-ins; see README)
using System;
using System.Collections.Generic;
using UnityEngine;
using SA.Common.Pattern;

public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }
public enum GP_ConnectionResultCode { SUCCESS, CANCELED }
public enum GPBoardTimeSpan { ALL_TIME, WEEK, TODAY }
public enum GPCollectionType { GLOBAL, FRIENDS }

public class GooglePlayResult {
	public bool IsSucceeded = true;
	public string Message = "OK";
}

public class GooglePlayConnectionResult {
	public GP_ConnectionResultCode code;
}

public class GP_LeaderboardResult : GooglePlayResult {
	public GPLeaderBoard Leaderboard;
}

public class GooglePlayerTemplate {
	public string playerId, name;
	public string iconImageUrl = "null";	// no icon
	public Texture2D icon;
}

public class GPScore {
	public int Rank;
	public long LongScore;
	public string PlayerId;
}

// Holds only the stand-in player's best: the same row for every time span and collection.
public class GPLeaderBoard {
	public string Id;
	internal GPScore best;

	public List<GPScore> GetScoresList(GPBoardTimeSpan span, GPCollectionType collection) {
		List<GPScore> list = new List<GPScore>();
		if (best != null) list.Add(best);
		return list;
	}

	public GPScore GetCurrentPlayerScore(GPBoardTimeSpan span, GPCollectionType collection) {
		return best;
	}

	public GPScore GetScore(int rank, GPBoardTimeSpan span, GPCollectionType collection) {
		return best != null && best.Rank == rank ? best : null;
	}
}

public class GooglePlayConnection : Singleton<GooglePlayConnection> {
	public static event Action ActionPlayerConnected, ActionPlayerDisconnected;
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;
	public static GPConnectionState State { get; private set; }
	static bool cancelNext;

	static GooglePlayConnection() {
		Engine.ResetHook += () => {
			State = GPConnectionState.STATE_DISCONNECTED;
			cancelNext = false;
			ActionPlayerConnected = ActionPlayerDisconnected = null;
			ActionConnectionResultReceived = null;
		};
	}

	// Host: the player closes the next sign-in to answer (one already asked for, as at launch, or the next one).
	public static void CancelNextSignIn() {
		cancelNext = true;
		Engine.Log("[GooglePlay] CancelNextSignIn");
	}

	public void Connect() {
		Engine.Log("[GooglePlay] Connect");
		NativeQueue.Later(() => {
			if (cancelNext) {
				cancelNext = false;
				Engine.Log("[GooglePlay] sign-in canceled");
				ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult { code = GP_ConnectionResultCode.CANCELED });
			} else if (State != GPConnectionState.STATE_CONNECTED) {
				State = GPConnectionState.STATE_CONNECTED;
				ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult { code = GP_ConnectionResultCode.SUCCESS });
				ActionPlayerConnected?.Invoke();
			}
		});
	}

	public void Disconnect() {
		Engine.Log("[GooglePlay] Disconnect");
		NativeQueue.Later(() => {
			if (State == GPConnectionState.STATE_DISCONNECTED) return;
			State = GPConnectionState.STATE_DISCONNECTED;
			ActionPlayerDisconnected?.Invoke();
		});
	}
}

public class GooglePlayManager : Singleton<GooglePlayManager> {
	public static event Action<GP_LeaderboardResult> ActionScoreSubmited;
	public static event Action<GooglePlayResult> ActionScoresListLoaded;

	static GooglePlayManager() {
		Engine.ResetHook += () => { ActionScoreSubmited = null; ActionScoresListLoaded = null; };
	}

	public GooglePlayerTemplate player = new GooglePlayerTemplate { playerId = "player_1", name = "Player" };
	readonly Dictionary<string, GPLeaderBoard> boards = new Dictionary<string, GPLeaderBoard>();
	readonly Dictionary<string, int> steps = new Dictionary<string, int>();
	readonly HashSet<string> unlocked = new HashSet<string>();

	public GPLeaderBoard GetLeaderBoard(string id) {
		GPLeaderBoard b;
		if (!boards.TryGetValue(id, out b)) boards[id] = b = new GPLeaderBoard { Id = id };
		return b;
	}

	public GooglePlayerTemplate GetPlayerById(string id) {
		return id == player.playerId ? player : null;
	}

	public void SubmitScoreById(string id, long score, string tag) {
		GPLeaderBoard b = GetLeaderBoard(id);
		// Only the local player's best is kept, always at rank 1, whereas a Google Play
		// leaderboard ranks the scores of all its players.
		if (b.best == null || score > b.best.LongScore) b.best = new GPScore { Rank = 1, LongScore = score, PlayerId = player.playerId };
		Engine.Log("[GooglePlay] SubmitScore " + id + " " + score + " best " + b.best.LongScore);
		NativeQueue.Later(() => ActionScoreSubmited?.Invoke(new GP_LeaderboardResult { Message = "Score submitted", Leaderboard = b }));
	}

	public void LoadPlayerCenteredScores(string id, GPBoardTimeSpan span, GPCollectionType collection, int max) {
		Engine.Log("[GooglePlay] LoadPlayerCenteredScores " + id + " " + span + " " + collection + " " + max);
		NativeQueue.Later(() => ActionScoresListLoaded?.Invoke(new GP_LeaderboardResult { Leaderboard = GetLeaderBoard(id) }));
	}

	public void ResetLeaderBoard(string id) {
		GetLeaderBoard(id).best = null;
		Engine.Log("[GooglePlay] ResetLeaderBoard " + id);
	}

	/// <summary>
	/// These only print the request; no Google Play screen opens here, unlike the plug-in.
	/// </summary>
	public void ShowLeaderBoardsUI() { Engine.Log("[GooglePlay] ShowLeaderBoardsUI"); }
	public void ShowLeaderBoardById(string id) { Engine.Log("[GooglePlay] ShowLeaderBoardById " + id); }
	public void ShowAchievementsUI() { Engine.Log("[GooglePlay] ShowAchievementsUI"); }

	/// <summary>
	/// Steps are only summed here and never unlock the achievement, while Google Play unlocks an
	/// incremental achievement once its steps reach the total.
	/// </summary>
	public void IncrementAchievementById(string id, int n) {
		int s;
		steps.TryGetValue(id, out s);
		steps[id] = s += n;
		Engine.Log("[GooglePlay] IncrementAchievement " + id + " +" + n + " = " + s);
	}

	public void UnlockAchievementById(string id) {
		unlocked.Add(id);
		Engine.Log("[GooglePlay] UnlockAchievement " + id);
	}

	public void ResetAllAchievements() {
		steps.Clear();
		unlocked.Clear();
		Engine.Log("[GooglePlay] ResetAllAchievements");
	}
}
