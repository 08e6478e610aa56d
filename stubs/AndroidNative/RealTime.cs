// Stand-ins of the Android plug-in's Google Play real-time multiplayer and invitations (plug-in stand-ins; see README)
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using SA.Common.Pattern;

public enum GP_RTM_RoomStatus { NONE, ROOM_STATUS_INVITING, ROOM_STATUS_CONNECTING, ROOM_STATUS_AUTO_MATCHING, ROOM_STATUS_ACTIVE }
public enum GP_RTM_PackageType { NETWORK_TYPE_RELIABLE, NETWORK_TYPE_UNRELIABLE }
public enum GP_InvitationType { RT_INVITATION }

public class GP_Participant {
	public string playerId, DisplayName;

	internal static GP_Participant Of(string name) {
		return new GP_Participant { playerId = "player_" + name.ToLowerInvariant(), DisplayName = name };
	}

	internal static GP_Participant Me() {
		GooglePlayerTemplate p = GooglePlayManager.Instance.player;
		return new GP_Participant { playerId = p.playerId, DisplayName = p.name };
	}
}

public class GP_RTM_Room {
	public GP_RTM_RoomStatus status = GP_RTM_RoomStatus.NONE;
	public List<GP_Participant> participants = new List<GP_Participant>();
}

public class GP_RTM_Result { }

public class GP_RTM_ReliableMessageDeliveredResult {
	public int MessageTokenId;
}

public class GP_RTM_Network_Package {
	public byte[] buffer;
}

public class GP_Invite {
	public string Id;
	public GP_InvitationType InvitationType;
	public GP_Participant Participant;
}

public class GooglePlayRTM : Singleton<GooglePlayRTM> {
	public static event Action<GP_RTM_ReliableMessageDeliveredResult> ActionReliableMessageDelivered;
	public static event Action<GP_RTM_Room> ActionRoomUpdated;
	public static event Action ActionDisconnectedFromRoom;
	public static event Action<GP_RTM_Result> ActionLeftRoom;
	public static event Action<GP_RTM_Network_Package> ActionDataRecieved;

	static GooglePlayRTM() {
		Engine.ResetHook += () => {
			ActionReliableMessageDelivered = null;
			ActionRoomUpdated = null;
			ActionDisconnectedFromRoom = null;
			ActionLeftRoom = null;
			ActionDataRecieved = null;
		};
	}

	public GP_RTM_Room currentRoom = new GP_RTM_Room();
	int token, changes;
	bool leaving;

	// Sets the room on the next frame (or now, for a host call); a change made since supersedes it.
	void SetRoom(GP_RTM_RoomStatus status, List<GP_Participant> people, bool now) {
		int n = ++changes;
		Action a = () => {
			if (n != changes) return;
			currentRoom.status = status;
			if (people != null) currentRoom.participants = people;
			ActionRoomUpdated?.Invoke(currentRoom);
		};
		if (now) a(); else NativeQueue.Later(a);
	}

	/// <summary>
	/// The room stays auto-matching until the host calls OpponentJoins, since nothing here matches
	/// opponents on its own, unlike Google Play.
	/// </summary>
	public void FindMatch(int minOpponents, int maxOpponents) {
		Engine.Log("[RTM] FindMatch " + minOpponents + " " + maxOpponents);
		SetRoom(GP_RTM_RoomStatus.ROOM_STATUS_AUTO_MATCHING, new List<GP_Participant> { GP_Participant.Me() }, false);
	}

	/// <summary>
	/// No player picker opens here; the room only moves to inviting with the local player in it.
	/// </summary>
	public void OpenInvitationBoxUI(int minOpponents, int maxOpponents) {
		Engine.Log("[RTM] OpenInvitationBoxUI " + minOpponents + " " + maxOpponents);
		SetRoom(GP_RTM_RoomStatus.ROOM_STATUS_INVITING, new List<GP_Participant> { GP_Participant.Me() }, false);
	}

	/// <summary>
	/// Only prints the request; no invitation inbox opens here.
	/// </summary>
	public void OpenInvitationInBoxUI() {
		Engine.Log("[RTM] OpenInvitationInBoxUI");
	}

	public void AcceptInvitation(string id) {
		GP_Invite inv = GooglePlayInvitationManager.Take(id);
		Engine.Log("[RTM] AcceptInvitation " + id + (inv == null ? " (no such invitation)" : ""));
		if (inv != null)
			SetRoom(GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE, new List<GP_Participant> { inv.Participant, GP_Participant.Me() }, false);
	}

	public void DeclineInvitation(string id) {
		GP_Invite inv = GooglePlayInvitationManager.Take(id);
		Engine.Log("[RTM] DeclineInvitation " + id + (inv == null ? " (no such invitation)" : ""));
	}

	/// <summary>
	/// The data reaches no one here: it is printed, and for a reliable send a delivery report with
	/// the next token follows a frame later, whereas Google Play sends it to the room's other
	/// participants.
	/// </summary>
	public void SendDataToAll(byte[] data, GP_RTM_PackageType type) {
		bool reliable = type == GP_RTM_PackageType.NETWORK_TYPE_RELIABLE;
		Engine.Log("[RTM] Send " + (reliable ? "reliable " : "unreliable ") + Encoding.UTF8.GetString(data));
		if (reliable) {
			int t = ++token;
			NativeQueue.Later(() => ActionReliableMessageDelivered?.Invoke(new GP_RTM_ReliableMessageDeliveredResult { MessageTokenId = t }));
		}
	}

	public void LeaveRoom() {
		Engine.Log("[RTM] LeaveRoom");
		if (currentRoom.status == GP_RTM_RoomStatus.NONE || leaving) return;
		leaving = true;
		NativeQueue.Later(() => {
			leaving = false;
			currentRoom.status = GP_RTM_RoomStatus.NONE;
			currentRoom.participants = new List<GP_Participant>();
			ActionRoomUpdated?.Invoke(currentRoom);
			ActionLeftRoom?.Invoke(new GP_RTM_Result());
		});
	}

	// Host: an opponent joins the player's room.
	public static void OpponentJoins(string name) {
		Engine.Log("[RTM] OpponentJoins " + name);
		Instance.SetRoom(GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE, new List<GP_Participant> { GP_Participant.Me(), GP_Participant.Of(name) }, true);
	}

	// Host: the opponent's message arrives, UTF-8 as the scripts send it.
	public static void Receive(string text) {
		Engine.Log("[RTM] Receive " + text);
		ActionDataRecieved?.Invoke(new GP_RTM_Network_Package { buffer = Encoding.UTF8.GetBytes(text) });
	}

	// Host: the connection to the room drops.
	public static void Disconnect() {
		Engine.Log("[RTM] Disconnect");
		ActionDisconnectedFromRoom?.Invoke();
	}
}

public class GooglePlayInvitationManager : Singleton<GooglePlayInvitationManager> {
	public static event Action<GP_Invite> ActionInvitationReceived, ActionInvitationAccepted;
	static readonly Dictionary<string, GP_Invite> pending = new Dictionary<string, GP_Invite>();
	static int count;

	static GooglePlayInvitationManager() {
		Engine.ResetHook += () => {
			ActionInvitationReceived = ActionInvitationAccepted = null;
			pending.Clear();
			count = 0;
		};
	}

	public void RegisterInvitationListener() {
		Engine.Log("[RTM] RegisterInvitationListener");
	}

	// Host: a real-time invitation from NAME arrives.
	public static void Invite(string name) {
		GP_Invite inv = new GP_Invite { Id = "invitation_" + (++count), InvitationType = GP_InvitationType.RT_INVITATION, Participant = GP_Participant.Of(name) };
		pending[inv.Id] = inv;
		Engine.Log("[RTM] Invite " + name + " " + inv.Id);
		ActionInvitationReceived?.Invoke(inv);
	}

	internal static GP_Invite Take(string id) {
		GP_Invite inv;
		if (id == null || !pending.TryGetValue(id, out inv)) return null;
		pending.Remove(id);
		return inv;
	}
}
