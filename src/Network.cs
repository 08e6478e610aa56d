/*
 * Runs a two-player real-time match over Google Play Games for a Unity scene: it subscribes to
 * connection, room, invitation and message events, mirrors the room status into the lobby buttons
 * and labels, and hands match control to ControllerMultiplayer. Each side sends a reliable
 * "ready2play" text, and once both ready flags are set StartRTMMatch prepares the players, waits
 * 1.5 seconds and starts play. During play the local active player streams semicolon-separated
 * text packets unreliably, and OnGCDataReceived parses the opponent's packets into its shooter,
 * score and target block. CleanData resets the shared flags and lobby whenever the room is left,
 * focus changes or the connection drops, and Complete shows the result and arms a rematch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using System.Globalization;

public class Network : MonoBehaviour
{

    /// <summary>
    /// Match controller that receives player setup, start, the opponent's throw forces, scores and
    /// lost moves; its activePlayerID and switched values decide what Update streams.
    /// </summary>
    public ControllerMultiplayer cm;

    public GameObject onlineUI;
    public GameObject offlineUI;

    public GameObject invitePanel;
    public TextMeshProUGUI inviteMessage;

    public GameObject player_2_block;

    public GameObject loading;

    public GameObject playerLeftPanel;



    
    public GameObject VS_Summary;
    public TextMeshProUGUI winnerTxt;

    public TextMeshProUGUI player_1_name;
    public TextMeshProUGUI player_2_name;

    public TextMeshProUGUI player_1_status;
    public TextMeshProUGUI player_2_status;

    public Image player_1_avatar;
    public Image player_2_avatar;

    public Button startButton;
    public Button inviteButton;

    public bool online = false;


    public TextMeshProUGUI debug_connection_result;
    public TextMeshProUGUI debug_room_status;

    /// <summary>
    /// Set by FillParticipant so OnRoomUpdated fills in the opponent only on the first ACTIVE
    /// update of a room; CleanData clears it.
    /// </summary>
    bool enemy_found = false;

    /// <summary>
    /// True when the local player is not participants[1]; StartRTMMatch turns it into side 1 for
    /// the host and 2 otherwise.
    /// </summary>
    bool hoster = false;

    /// <summary>
    /// p1 is the local ready state and p2 the opponent's; the match starts only when both are true,
    /// and Complete and CleanData clear both for the next round.
    /// </summary>
    bool p1_ready2play = false;
    bool p2_ready2play = false;

    /// <summary>
    /// Gates the per-frame streaming in Update and keeps the delivery callback from starting a
    /// match that is already running.
    /// </summary>
    bool gameRunning = false;
    public Texture defaulttexture;

    private GP_RTM_RoomStatus lastStatus;


    /// <summary>
    /// Opponent chosen by FillParticipant; StartRTMMatch reads its DisplayName, so it must be
    /// filled before a match starts.
    /// </summary>
    public GP_Participant player_2;

    /// <summary>
    /// Static handle assigned in Start; it points at whichever instance ran Start last.
    /// </summary>
    public static Network net;

    /// <summary>
    /// When true the start button begins a local match with no room, and focus changes do not leave
    /// the room.
    /// </summary>
    public bool editor = false;

    /// <summary>
    /// Set by Complete so the ready messages use rematch wording; cleared by CleanData.
    /// </summary>
    public bool finished = false;
    private void OnGUI()
    {
    }

    

    /// <summary>
    /// Returns the scene to its pre-match lobby state and clears every match flag; it expects cm
    /// and GameController.data to exist already.
    /// </summary>
    private void CleanData()
    {
        VS_Summary.GetComponent<TextMeshProUGUI>().text = "VS";
        VS_Summary.SetActive(false);
        player_2_block.SetActive(false);
        ShowLoading(false);

        player_2_status.text = string.Empty;
        gameRunning = enemy_found = hoster = p1_ready2play = p2_ready2play = false;
        // A match start still waiting out its delay is dropped with the room.
        StopAllCoroutines();


        cm.startPanel.SetActive(true);
        cm.gamePanel.SetActive(false);

        finished = false;
        winnerTxt.gameObject.SetActive(false);
        GameController.data.pausePanel.SetActive(false);
    }

    /// <summary>
    /// Handlers are attached to static plugin events, so each one added here must be removed in
    /// OnDisable or the events keep calling a disabled or destroyed object.
    /// </summary>
    void OnEnable()
    {
        GooglePlayInvitationManager.ActionInvitationReceived += OnInvite;
        GooglePlayInvitationManager.ActionInvitationAccepted += ActionInvitationAccepted;

        GooglePlayRTM.ActionReliableMessageDelivered += OnReliableMessageDelivered;
        GooglePlayRTM.ActionRoomUpdated += OnRoomUpdated;
        GooglePlayRTM.ActionDisconnectedFromRoom += OnRoomDisconnected;
        GooglePlayRTM.ActionLeftRoom += OnRoomLeft;
        GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
        GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;

        GooglePlayConnection.ActionConnectionResultReceived += OnConnectionResult;
        GooglePlayRTM.ActionDataRecieved += OnGCDataReceived;


    }
    void OnDisable()
    {
        //Deregistration pattern for our events
        GooglePlayInvitationManager.ActionInvitationReceived -= OnInvite;
        GooglePlayInvitationManager.ActionInvitationAccepted -= ActionInvitationAccepted;

        GooglePlayRTM.ActionReliableMessageDelivered -= OnReliableMessageDelivered;
        GooglePlayRTM.ActionRoomUpdated -= OnRoomUpdated;
        GooglePlayRTM.ActionDisconnectedFromRoom -= OnRoomDisconnected;
        GooglePlayRTM.ActionLeftRoom -= OnRoomLeft;
        GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
        GooglePlayConnection.ActionPlayerDisconnected -= OnPlayerDisconnected;
        GooglePlayConnection.ActionConnectionResultReceived -= OnConnectionResult;

        GooglePlayRTM.ActionDataRecieved -= OnGCDataReceived;
    }

    /// <summary>
    /// Publishes the instance, resets the lobby, then applies the current connection state directly
    /// instead of waiting for a connection event.
    /// </summary>
    void Start()
    {
        net = this;
        CleanData();


        if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
        {
            OnPlayerConnected();
        }
        else
        {
            OnPlayerDisconnected();
        }
    }

    /// <summary>
    /// The focus value is not checked, so both losing and regaining focus leave the room and reset
    /// the lobby.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (editor)
        {
            return;
        }


        LeaveRoom();
        // Forcing the status to NONE locally means the next start-button press takes the
        // find-match branch right away.
        GooglePlayRTM.Instance.currentRoom.status = GP_RTM_RoomStatus.NONE;
        CleanData();
    }
    /// <summary>
    /// Streams only while a match runs and the local player (ID 1) is active; other turns send
    /// nothing.
    /// </summary>
    void Update()
    {

        if (gameRunning && cm.activePlayerID == 1)
        {
            if (cm.p1_shooter.isPressed)
            {
                // Sent every frame while held, e.g. ThrowForce (3.5, -1.25) becomes
                // "power;3.5;-1.25;"; the invariant culture keeps a '.' decimal point so the
                // receiver's invariant parse works on any device locale.
                string dataString = "power;";
                dataString += cm.p1_shooter.ThrowForce.x.ToString(CultureInfo.InvariantCulture) + ";";
                dataString += cm.p1_shooter.ThrowForce.y.ToString(CultureInfo.InvariantCulture) + ";";
                SendData(dataString);
            }
        }


        // Sends x;y;z;angle of the target block on every frame that cm.switched is true on the
        // local turn; the receiver needs all four fields or ignores the packet.
        if(gameRunning && cm.switched & cm.activePlayerID == 1){
            string dataString = "targetPosition;";
            dataString += cm.targetBlock.transform.position.x.ToString(CultureInfo.InvariantCulture) + ";";
            dataString += cm.targetBlock.transform.position.y.ToString(CultureInfo.InvariantCulture) + ";";
            dataString += cm.targetBlock.transform.position.z.ToString(CultureInfo.InvariantCulture) + ";";
            dataString += cm.targetBlock.transform.localEulerAngles.x.ToString(CultureInfo.InvariantCulture) + ";";
            SendData(dataString);
        }

    }
    /// <summary>
    /// Refreshes the debug room label on every physics step, including while offline.
    /// </summary>
    void FixedUpdate()
    {
       
        debug_room_status.text = "Room status:" + GooglePlayRTM.Instance.currentRoom.status.ToString();

        if (!online)
        {
            return;
        }


    }

    /// <summary>
    /// The outcome comes back through OnConnectionResult and OnPlayerConnected, which OnEnable
    /// subscribed.
    /// </summary>
    public void ConnectPlayService()
    {
        GooglePlayConnection.Instance.Connect();
    }
    //Events

    void OnPlayerConnected()
    {
        // Switches the lobby to online, replays the current room status through OnRoomUpdated so
        // the buttons match it, and starts listening for invitations.
        online = true;
        onlineUI.SetActive(true);
        offlineUI.SetActive(false);


        OnRoomUpdated(GooglePlayRTM.Instance.currentRoom);
        GooglePlayInvitationManager.Instance.RegisterInvitationListener();

        // The avatar texture is placed on the Image's material; without an icon the existing
        // texture stays.
        if(GooglePlayManager.Instance.player.icon != null){
            Debug.Log("[Lorlevia]Have icon!");
            player_1_avatar.material.mainTexture = GooglePlayManager.Instance.player.icon;
        }
        else{
            Debug.Log("[Lorlevia]Have no icon");
        }
        player_1_name.text = GooglePlayManager.Instance.player.name;

    }

    void OnPlayerDisconnected()
    {
        onlineUI.SetActive(false);
        offlineUI.SetActive(true);
        online = false;
        CleanData();
    }


    void OnConnectionResult(GooglePlayConnectionResult result)
    {
        debug_connection_result.text = "ConnectionResult:  " + result.code.ToString();
    }


    /// <summary>
    /// The result of leaving comes back through OnRoomLeft.
    /// </summary>
    public void LeaveRoom()
    {
        GooglePlayRTM.Instance.LeaveRoom();
    }

    #region match_buttons
    /// <summary>
    /// One button whose meaning follows the room status: NONE starts a quick match for exactly one
    /// opponent, ACTIVE marks the local player ready, and any other status (matching, connecting,
    /// inviting) leaves the room, which serves as the "Cancel search" action.
    /// </summary>
    public void startButtonAction()
    {

        if (editor)
        {
            StartRTM_EditorMatch();
            return;
        }


        switch (GooglePlayRTM.Instance.currentRoom.status)
            {


            case GP_RTM_RoomStatus.NONE:

                GooglePlayRTM.Instance.FindMatch(1,1);
                FirebaseAnalytics.LogEvent("Player started searching for match");
                startButton.GetComponentInChildren<TextMeshProUGUI>().text = "Cancel search";
                // Both buttons stay locked until OnRoomUpdated reports AUTO_MATCHING, which
                // re-enables the start button so the search can be cancelled.
                startButton.interactable = false;
                inviteButton.interactable = false;
                break;
            case GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE:


                // Repeated presses send the ready message only once per round, until Complete or
                // CleanData clear the flag.
                if (!p1_ready2play)
                {
                    p1_ready2play = true;
                    startButton.GetComponentInChildren<TextMeshProUGUI>().text = "Waiting opponent";
                    // Reliable so the opponent surely sees it; if the opponent was already ready,
                    // OnReliableMessageDelivered starts the match once delivery is confirmed.
                    SendReliableMessage("ready2play");

                    if (finished)
                    {
                        // Winner ID 1 is the local player, so the winner asks to play again and
                        // the loser for revenge; the receiving side inverts this.
                        player_1_status.text = cm.winnerPlayerID == 1 ? "I want play again!" : "I want revenge!";
                    }
                    else
                    {
                        player_1_status.text = "Ready to play!";
                    }


                    punchText(player_1_status);
                }


                break;

            default:

                GooglePlayRTM.Instance.LeaveRoom();
                startButton.interactable = false;
                break;

        }
    }


    public void inviteButtonAction()
    {
        // NONE opens the friend picker; in an ACTIVE room OnRoomUpdated has relabelled this button
        // "Leave match", so it leaves.
        switch (GooglePlayRTM.Instance.currentRoom.status)
        {
            case GP_RTM_RoomStatus.NONE:


               
                InviteFriends();
                inviteButton.GetComponentInChildren<TextMeshProUGUI>().text = "Inviting...";
                break;
            case GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE:

                LeaveRoom();

                break;

            default:

     
                break;
        }
    }
    #endregion



    #region connection_func

    /// <summary>
    /// Sending Stings is fine
    /// </summary>
    /// <param name="message">Message.</param>
    public void SendReliableMessage(string message)
    {
        // Messages are bare UTF-8 text with no header; the receiver compares the whole decoded
        // string, so "ready2play" must match exactly.
        UTF8Encoding encoding = new UTF8Encoding();
        byte[] bytesToSendLocal = encoding.GetBytes(message);
        GooglePlayRTM.Instance.SendDataToAll(bytesToSendLocal, GP_RTM_PackageType.NETWORK_TYPE_RELIABLE);
    }

    /// <summary>
    /// Second start path, for when the opponent's ready arrived before the local press;
    /// StartRTMMatch clears p2, so this and OnGCDataReceived cannot both start one match.
    /// </summary>
    void OnReliableMessageDelivered(GP_RTM_ReliableMessageDeliveredResult data)
    {
        Debug.Log("[Lorlevia]Message " + data + " delivered tokenid is " + data.MessageTokenId);

        if(p2_ready2play && p1_ready2play && !gameRunning){
            StartCoroutine(StartRTMMatch());
        }
    }



    public void SendData(string dataString)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        byte[] bytes = encoding.GetBytes(dataString);

        // Unreliable delivery may drop packets, which streaming tolerates since each packet
        // carries the full current value.
        GooglePlayRTM.Instance.SendDataToAll(bytes, GP_RTM_PackageType.NETWORK_TYPE_UNRELIABLE);
    }


    /// <summary>
    /// Decodes the whole buffer, checks exact command strings first, and otherwise splits on ';'
    /// and dispatches on the first field; packets with bad numbers are ignored.
    /// </summary>
    void OnGCDataReceived(GP_RTM_Network_Package package)
    {

        UTF8Encoding encoding = new UTF8Encoding();
        string str = encoding.GetString(package.buffer);





        switch (str)
        {

            case "ready2play":

                if (finished)
                {
                    // On this side winner ID 1 means the local player won, so the opponent is the
                    // one asking for revenge.
                    player_2_status.text = cm.winnerPlayerID == 1 ? "I want revenge!":"I want play again!";
                    
                }
                else
                {
                    player_2_status.text = "Ready to play!";
                    
                }
                p2_ready2play = true;
                punchText(player_2_status);
                // Starts at once if the local player is already ready; StartRTMMatch clears p2 so
                // the later delivery report does not start it again.
                if (p1_ready2play)
                {
                    StartCoroutine(StartRTMMatch());
                }
                break;

            case "lostMove":
                // Player ID 2 is always the remote opponent on this side.
                cm.playerLostMove(2);
                break;


            default:

                // "power;3.5;-1.25;" splits into "power", "3.5", "-1.25" and an empty last field,
                // which is never read.
                string[] data = str.Split(';');

                float f1, f2, f3, f4;

                if(data[0] == "power"){
                    if (TryReadFloat(data, 1, out f1) && TryReadFloat(data, 2, out f2))
                    {
                        cm.p2_shooter.ThrowForce = new Vector3(f1, f2, 0f);
                    }
                }

                // Force is applied, the shot fired, then the force zeroed so the opponent's
                // shooter holds no leftover aim.
                if (data[0] == "shoot")
                {
                    if (TryReadFloat(data, 1, out f1) && TryReadFloat(data, 2, out f2))
                    {
                        cm.p2_shooter.ThrowForce = new Vector3(f1, f2, 0f);
                        cm.p2_shooter.Shoot();
                        cm.p2_shooter.ThrowForce = new Vector3(0,0,0);
                    }
                }

                if(data[0] == "targetScore"){
                    int score;
                    // Credits the parsed integer to player 2; a missing or non-numeric field is
                    // skipped.
                    if (data.Length > 1 && int.TryParse(data[1], out score))
                    {
                        Debug.Log("[Lorlevia] Recieved target score "+score);
                        cm.ScoreWork(score,2);
                    }

                }
                if(data[0] == "targetPosition"){
                    if (TryReadFloat(data, 1, out f1) && TryReadFloat(data, 2, out f2) && TryReadFloat(data, 3, out f3) && TryReadFloat(data, 4, out f4))
                    {
                        cm.targetBlock.transform.position = new Vector3(f1, f2, f3);
                        // Only the x angle is carried; y and z are set to zero.
                        cm.targetBlock.transform.eulerAngles = new Vector3(f4, 0,0);
                    }

                }

                break;


        }
    



    }



    /// <summary>
    /// Returns false if the field is missing, unparsable, NaN or infinite, leaving value at 0; the
    /// invariant format with thousands separators reads "1,234.5" as 1234.5.
    /// </summary>
    private static bool TryReadFloat(string[] data, int index, out float value)
    {
        value = 0f;
        return index < data.Length
            && float.TryParse(data[index], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture.NumberFormat, out value)
            && !float.IsNaN(value) && !float.IsInfinity(value);
    }

    #endregion



    #region gui
    /// <summary>
    /// DOKill(true) completes any running spin before the rotation reset, so repeated calls do not
    /// stack tweens; the spin turns 180 degrees per second without end, and hiding only deactivates
    /// the object.
    /// </summary>
    public void ShowLoading(bool state)
    {

        if(state){
            loading.SetActive(true);
            loading.transform.DOKill(true);
            loading.transform.localRotation = Quaternion.identity;
            loading.transform.DORotate(new Vector3(0f,0f,-180),1f).SetLoops(-1,LoopType.Incremental).SetEase(Ease.Linear);
        }else{
            loading.SetActive(false);
        }
    }

        public void popVS()
        {
            // The label starts 350 times its size and shrinks to normal over one second with an
            // OutCirc ease.
            VS_Summary.SetActive(true);
            VS_Summary.transform.localScale = new Vector3(350f, 350f, 1f);
            VS_Summary.transform.DOScale(Vector3.one, 1).SetEase(Ease.OutCirc);
        }

        public void FillParticipant()
        {
            // Rooms hold two participants (quick match and invites both allow one opponent);
            // whichever entry is not the local player becomes the opponent, and the local player
            // hosts only when it is participants[0], e.g. local at index 1 gives hoster false.
            player_2 = GooglePlayRTM.Instance.currentRoom.participants[1];

            if(player_2.playerId == GooglePlayManager.Instance.player.playerId)
            {
                hoster = false;
                player_2 = GooglePlayRTM.Instance.currentRoom.participants[0];
                Debug.Log("[Lorlevia]Hoster - "+player_2.DisplayName);
            }else{
                hoster = true;
                Debug.Log("[Lorlevia]Hoster - " + GooglePlayManager.Instance.player.name);
            }

            player_2_name.text = player_2.DisplayName;


            enemy_found = true;

            popVS();

            player_2_block.SetActive(true);
           

        }

    private void punchText(TextMeshProUGUI text){
            // Punches the label to twice its size and back over 0.75 seconds with one vibration
            // and no elasticity.
            text.transform.DOPunchScale(new Vector3(2f,2f,1f), .75f, 1, 0f);
    }
    #endregion




    #region room_data
    /// <summary>
    /// Maps each room status to lobby UI; runs from the room event and directly from
    /// OnPlayerConnected.
    /// </summary>
    void OnRoomUpdated(GP_RTM_Room room)
        {

            if (room.status == GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE)
            {
                if (!enemy_found)
                {
                    ShowLoading(false);
                    FillParticipant();




                    startButton.GetComponentInChildren<TextMeshProUGUI>().text = "I'm ready to play";
                    inviteButton.interactable = true;
                    inviteButton.GetComponentInChildren<TextMeshProUGUI>().text = "Leave match";
                    player_1_status.text = "Connected to room";

                }


            }


        // Idle room: restores the find and invite labels and re-enables both buttons.
        if (room.status == GP_RTM_RoomStatus.NONE)
            {
                ShowLoading(false);
                VS_Summary.SetActive(false);
                player_2_block.SetActive(false);
                startButton.GetComponentInChildren<TextMeshProUGUI>().text = "Find match";
                inviteButton.GetComponentInChildren<TextMeshProUGUI>().text = "Invite friends";
                player_1_status.text = "Available";
                inviteButton.interactable = true;
                startButton.interactable = true;
            }

            if (room.status == GP_RTM_RoomStatus.ROOM_STATUS_AUTO_MATCHING)
            {
                player_1_status.text = "Auto matching";
                startButton.interactable = true;
                ShowLoading(true);
            }
            if (room.status == GP_RTM_RoomStatus.ROOM_STATUS_CONNECTING)
            {
                ShowLoading(true);
                player_1_status.text = "Connecting";
            }

            if (room.status == GP_RTM_RoomStatus.ROOM_STATUS_INVITING)
            {
                ShowLoading(true);
                player_1_status.text = "Inviting";
            }


            Debug.Log("[Lorlevia]Room updated to new status:" + room.status);
        }




        /// <summary>
        /// Shows the left panel and leaves the room; resetting the lobby is left to OnRoomLeft.
        /// </summary>
        void OnRoomDisconnected()
        {


            Debug.Log("[Lorlevia]OnRoomDisconnected");
           LeaveRoom();

            playerLeftPanel.SetActive(true);

        }

        void OnRoomLeft(GP_RTM_Result data)
        {

            Debug.Log("[Lorlevia]OnRoomLeft");

         
            LeaveRoom();

            playerLeftPanel.SetActive(true);
            // Resetting here also stops a match start still waiting out its delay.
            CleanData();

            FirebaseAnalytics.LogEvent("Match disconnected");
        }
    #endregion


    #region invite_system
    public  void InviteFriends()
    {

        int maxOpponents = 1;
        // Minimum and maximum opponents are both 1, keeping rooms to two players.
        GooglePlayRTM.Instance.OpenInvitationBoxUI(maxOpponents, maxOpponents);
    }

    /// <summary>
    /// Only the latest real-time invitation is kept; the accept and decline handlers act on it.
    /// </summary>
    private string inviteId;
    void OnInvite(GP_Invite invitation)
    {
        // Non real-time invitations are ignored and leave the stored ID unchanged.
        if (invitation.InvitationType != GP_InvitationType.RT_INVITATION)
        {
            return;
        }


        //sharing invitation ID we will use to lunch the room
        inviteId = invitation.Id;
        string inviterName = invitation.Participant.DisplayName;
        inviteMessage.text = inviterName + " invited you to play!";
        invitePanel.SetActive(true);
    }


    /// <summary>
    /// YES asks whether to accept the stored invitation; NO opens the invitation inbox instead.
    /// </summary>
    void OnInvDialogComplete(AndroidDialogResult result)
    {

        switch (result)
        {
            case AndroidDialogResult.YES:

                AndroidDialog dlg = AndroidDialog.Create("Manage Invite", "Would you like to accept this invite?", "Accept", "Decline");
                dlg.ActionComplete += OnInvManageDialogComplete;

                break;
            case AndroidDialogResult.NO:

                GooglePlayRTM.Instance.OpenInvitationInBoxUI();
                break;
        }
    }


    void OnInvManageDialogComplete(AndroidDialogResult result)
    {
        switch (result)
        {

            case AndroidDialogResult.YES:

                GooglePlayRTM.Instance.AcceptInvitation(inviteId);
                break;

            case AndroidDialogResult.NO:

                GooglePlayRTM.Instance.DeclineInvitation(inviteId);
                break;


        }
    }

    void ActionInvitationAccepted(GP_Invite invitation)
    {
        Debug.Log("ActionInvitationAccepted called");
        if (invitation.InvitationType != GP_InvitationType.RT_INVITATION)
        {
            return;
        }

        Debug.Log("Starting The Game");
        // Joining is reported back through the room events and OnRoomUpdated.
        GooglePlayRTM.Instance.AcceptInvitation(invitation.Id);

    }
    #endregion

    #region match_core

    public void GoToMainMenu()
    {
        // Status is forced to NONE locally before the menu loads.
        LeaveRoom();
        GooglePlayRTM.Instance.currentRoom.status = GP_RTM_RoomStatus.NONE;
        GameController.data.loadMenu();
    }


    IEnumerator StartRTMMatch()
    {
        // The opponent's ready is used up here, so a delivery report that lands during the delay
        // below does not start the match a second time.
        p2_ready2play = false;
        // Names go local first; the host takes side 1 and the guest side 2, so both devices agree
        // on the sides.
        cm.PreparePlayers(GooglePlayManager.Instance.player.name, player_2.DisplayName, hoster ? 1 : 2);    
        yield return new WaitForSeconds(1.5f);
        cm.StartPlay();
        // Set only after StartPlay, so Update streams nothing during the 1.5 second delay.
        gameRunning = true;
        Debug.Log("[Lorlevia]"+GooglePlayManager.Instance.player.name + " started match!");

        FirebaseAnalytics.LogEvent("Match started");

    }

    void StartRTM_EditorMatch()
    {


        // Local test match with fixed names on side 1 and no room or messages.
        cm.PreparePlayers("Player 1", "Player 2", 1);
        cm.StartPlay();
        gameRunning = true;
    }

       public void Complete(int p1_score,int p2_score)
        {
        FirebaseAnalytics.LogEvent("MatchCompleted");

        // The room stays ACTIVE, so clearing the ready flags lets the start button send ready
        // again for a rematch.
        p1_ready2play = p2_ready2play = false;
        finished = true;
        gameRunning = false;

        player_1_status.text = player_2_status.text =  string.Empty;
      
        // A winner ID of 0 gets the same "Play again!" label as a local win.
        startButton.GetComponentInChildren<TextMeshProUGUI>().text = cm.winnerPlayerID == 1 || cm.winnerPlayerID==0? "Play again!":"I want revenge!";

        winnerTxt.gameObject.SetActive(true);
        winnerTxt.transform.DOKill();
        winnerTxt.text = "Winner!";
        // Equal scores, e.g. 3 - 3, place "Draw!" 80 units above the score; otherwise "Winner!"
        // goes 80 units above the winner's avatar.
        if (p1_score == p2_score)
        {
            winnerTxt.text = "Draw!";
            winnerTxt.transform.position = VS_Summary.GetComponent<RectTransform>().position + new Vector3(0,80);
        }
        else if(cm.winnerPlayerID == 1)
        {
            winnerTxt.transform.position = player_1_avatar.GetComponent<RectTransform>().position + new Vector3(0, 80);
            
        }
        else
        {
            winnerTxt.transform.position = player_2_avatar.GetComponent<RectTransform>().position + new Vector3(0, 80);
        }

        // Loops without end; the DOKill above stops the previous loop before a new one starts.
        winnerTxt.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), .8f, 1, 0f).SetLoops(-1);
        VS_Summary.SetActive(true);
        VS_Summary.GetComponent<TextMeshProUGUI>().text = p1_score  + " - " + p2_score;
        }

        #endregion


        public void InviteAnswerDecline()
        {
            // Acts on the last invitation stored by OnInvite and hides the panel.
            GooglePlayRTM.Instance.DeclineInvitation(inviteId);
            invitePanel.SetActive(false);
        }
        public void InviteAnswerAccept()
        {
            GooglePlayRTM.Instance.AcceptInvitation(inviteId);
            invitePanel.SetActive(false);
        }
    }
