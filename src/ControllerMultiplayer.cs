/*
 * Runs a two-player, turn-based archery match. It listens to the static Arrow events, scores each
 * shot, animates a score popup and the per-round stat cells, and sends the local player's results
 * over Network.net. Each turn runs in a cycle: SwithToActivePlayer tweens the bows into place,
 * FinishedSwitch then spawns an arrow and sets `switched`, and a hit, fail or timeout ends the
 * shot and schedules the next switch by delayed Invoke calls. In this class, Hit and Fail only
 * score player 1; player 2's results arrive through the public ScoreWork and playerLostMove. The
 * shared fields currentRound, activePlayerID, switched and timer tie these steps together.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GameController))]
public class ControllerMultiplayer : MonoBehaviour
{
    /// <summary>
    /// Bow x position for round 0. It must be nonzero because Throw divides by it.
    /// </summary>
    public float startDistance;
    float bowsYPos = 5;
    private int difficulcy;
    public Shooter p1_shooter, p2_shooter;
    public GameObject p1_bow, p2_bow;
    /// <summary>
    /// Each round moves the shooting spot further along x; for example, round 4 puts activePos at
    /// startDistance + 6.
    /// </summary>
    float roundXStep = 1.5f;
    public GameObject gamePanel, startPanel, helpPanel, target, targetBlock;
    /// <summary>
    /// Holds 1 or 2. Only player 1 is timed, and only player 1's shots are sent to the network from
    /// here.
    /// </summary>
    public int activePlayerID;
    public bool specialCamera;
    //scoring
    public int p1_score, p2_score;
    public TextMeshProUGUI p1_scoreTxt, p2_scoreTxt;
    public TextMeshProUGUI p1_name, p2_name;
    public TextMeshProUGUI pop_t_targetScore, pop_t_playersMove;
    public GameObject UIdot;
    public Color[] colors;
    AudioSource thisAudio;
    int lastTargetID;
    public RectTransform canvasRect;
    public bool fpMode;
    //multiplayer
    public int currentRound;
    /// <summary>
    /// Counts finished shots of both players. currentRound is totalShots / 2, so shots 0 and 1 both
    /// belong to round 0.
    /// </summary>
    int totalShots;
    public float activePos;
    public Image p1_timerFill, p2_timerFill;
    public GameObject p1_stats_block, p2_stats_block;
    /// <summary>
    /// Indexed by round number, so each array needs at least gameRounds entries. Child 0 is the
    /// marker for a shot still pending, and child 1 shows that round's score.
    /// </summary>
    public GameObject[] p1_stats, p2_stats;
    /// <summary>
    /// Seconds spent in the current move. It is reset in FinishedSwitch, playerLostMove and
    /// ResetData.
    /// </summary>
    float timer;
    float moveTimeLimit = 60;
    /// <summary>
    /// True from FinishedSwitch until the shot ends or the move is lost. It gates the move timers
    /// and keeps ArrowCompleted from running twice for one shot.
    /// </summary>
    public bool switched;
    int gameRounds = 10;//total rounds in a game
    /// <summary>
    /// 0 means a draw; otherwise it holds the winner's id, set in GameOver.
    /// </summary>
    public int winnerPlayerID;
    #region events work

    void OnGUI()
    {
    }
    /// <summary>
    /// Arrow's events are static, so this subscription must be undone in OnDisable. Otherwise a
    /// disabled controller would still receive every hit, fail and throw.
    /// </summary>
    void OnEnable()
    {
        Arrow.OnHit += Hit;
        Arrow.OnFail += Fail;
        Arrow.OnThrow += Throw;
    }

    void OnDisable()
    {
        Arrow.OnHit -= Hit;
        Arrow.OnFail -= Fail;
        Arrow.OnThrow -= Throw;
    }

    #endregion

    void Awake()
    {
        // Both shooters use the same trajectory point count.
        p1_shooter.MaxTarjectoryPoints = p2_shooter.MaxTarjectoryPoints = 30;
    }

    void Start()
    {
        thisAudio = GetComponent<AudioSource>();
        gamePanel.SetActive(false);

        p1_shooter.RTM = p2_shooter.RTM = true;
    }

    void Update()
    {
        // Only player 1's move is timed, and it runs only while GameController reports play. When
        // the limit passes with no arrow shot, the move is forfeited locally and "lostMove" is
        // sent. playerLostMove clears switched and timer, so this fires once per move and not on
        // every later frame.
        if (switched&&activePlayerID == 1 && GameController.data != null && GameController.data.isPlaying)
        {
            timer += Time.deltaTime;
            // The bar drains from 1 to 0 over moveTimeLimit; for example, 15 s into a 60 s move it
            // shows 0.75. Image clamps the value, so overtime reads as empty.
            p1_timerFill.fillAmount = 1 - (timer / moveTimeLimit);
            if (timer >= moveTimeLimit)
            {
                if (!p1_shooter.isArrowShooted)
                {
                    playerLostMove(1);
                    Network.net.SendReliableMessage("lostMove");

                }

            }

        }
        // Player 2's bar only counts down on screen; this class never times it out.
        if (switched && activePlayerID == 2)
        {
            timer += Time.deltaTime;
            p2_timerFill.fillAmount = 1 - (timer / moveTimeLimit);
        }
    }

    /// <summary>
    /// Hides the idle arrow and that round's pending marker, then hands the turn over. It does not
    /// touch totalShots, so currentRound stays the same after a lost move.
    /// </summary>
    public void playerLostMove(int player_id)
    {
        Debug.Log("[Lorlevia] player losted is " + player_id);
        if (player_id == 1)
        {
            p1_shooter.currentArrow.SetActive(false);
            p1_stats[currentRound].transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            p2_shooter.currentArrow.SetActive(false);
            p2_stats[currentRound].transform.GetChild(0).gameObject.SetActive(false);
        }
        switched = false;
        activePlayerID = activePlayerID == 1 ? 2 : 1;
        Debug.Log("[Lorlevia] new active playe is " + activePlayerID);
        SwithToActivePlayer();
        timer = 0;
    }

    /// <summary>
    /// ResetData runs after GameController.StartPlay. Through SwithToActivePlayer it sets isPlaying
    /// false until the bows finish moving.
    /// </summary>
    public void StartPlay()
    {
        GameController.data.StartPlay();
        ResetData();
        startPanel.SetActive(false);
        gamePanel.SetActive(true);

    }

    void ShowStartPanel()
    {
        startPanel.SetActive(true);
    }

    public void toggleNoShowAgain()
    {
        // Flips the stored flag between 0 and 1. A missing key reads as 0, so the first call
        // stores 1.
        PlayerPrefs.SetInt("multiplayerHideHelp", PlayerPrefs.GetInt("multiplayerHideHelp", 0) == 1 ? 0 : 1);

    }

    //Shooting


    void Throw(bool specialArrow)
    {
        // First-person mode zooms the field of view to 45 over one second. Otherwise the camera is
        // resized by how far the shooting spot has moved; for example, startDistance 10 in round 2
        // gives a ratio of 13/10 = 1.3, so the call is (3.9, 1.3).
        if (fpMode)
        {
            Camera.main.DOFieldOfView(45, 1f);
        }
        else
        {
            AdaptiveCamera.instance.ResizeCamera(3 * (activePos / startDistance), activePos / startDistance);        
        }


        if (activePlayerID == 1)
        {
            p1_stats[currentRound].transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            p2_stats[currentRound].transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Every hit plays a sound, and scores above 8 use the bull's-eye sounds. Only player 1's hit
    /// is scored here and then sent as "targetScore;&lt;score&gt;;".
    /// </summary>
    void Hit(int targetScore, float distance, bool special)
    {
        //Play SFX
        if (targetScore > 8)
        {
            if (special)
                SoundController.data.playHitBullsEyeSpecial();

            else SoundController.data.playHitBullsEye();
        }
        else SoundController.data.playHitTarget();




        if (activePlayerID == 1)
        {
            ScoreWork(targetScore, activePlayerID);
            Debug.Log("[Lorlevia]Sent targetscore " + targetScore);
            string msg = "targetScore;";
            msg += "" + targetScore + ";";
            Network.net.SendReliableMessage(msg);
        }
    }

    void Fail()
    {
        // A miss uses the same message format with a score of 0. The immediate UpdateScore still
        // records the current round, because TargetComplete only advances currentRound 0.5 s
        // later.
        if (activePlayerID == 1)
        {
            ArrowCompleted();
            UpdateScore(0, activePlayerID, currentRound);
            Debug.Log("[Lorlevia]Sent fail ");
            string msg = "targetScore;";
            msg += "" + 0 + ";";

            Network.net.SendReliableMessage(msg);
        }
    }

    public void ScoreWork(int targetScore, int player_id)
    {
        // A zero score skips the popup and records "-" straight away.
        if (targetScore == 0)
        {
            ArrowCompleted();
            UpdateScore(0, player_id, currentRound);
            return;

        }



        // Colour bands: above 8 uses colors[0], 7–8 colors[1], 5–6 colors[2], 3–4 colors[3], and
        // anything lower colors[4]. A score of 7 therefore takes colors[1], and the array needs
        // five entries.
        Color _color = targetScore > 8 ? colors[0] : (targetScore > 6 ? colors[1] : (targetScore > 4 ? colors[2] : (targetScore > 2 ? colors[3] : colors[4])));
        pop_t_targetScore.color = _color;
        pop_t_targetScore.text = targetScore + "";
        pop_t_targetScore.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        // The popup starts at the canvas centre, turned nearly upside down. It spins and grows in
        // over 0.75 s, flies to this round's stat cell after 0.75 s, and shrinks away after 1 s.
        pop_t_targetScore.gameObject.transform.localRotation = Quaternion.Euler(0, 0, -179);



        pop_t_targetScore.gameObject.transform.DOScale(Vector3.one, .75f).SetEase(Ease.OutBack);
        pop_t_targetScore.gameObject.transform.DOLocalRotate(Vector3.zero, .75f).SetEase(Ease.OutBack);

        Vector3 statsPos = player_id == 1 ?
            p1_stats[currentRound].GetComponent<RectTransform>().position :
            p2_stats[currentRound].GetComponent<RectTransform>().position;


        pop_t_targetScore.gameObject.GetComponent<RectTransform>().DOMove(statsPos, .8f).SetDelay(.75f);
        pop_t_targetScore.gameObject.transform.DOScale(Vector3.zero, .75f).SetEase(Ease.InBack).SetDelay(1f);


        // The score is applied in OnComplete about 1.8 s later (1.3 s delay plus the 0.5 s punch).
        // By then TargetComplete (0.5 s) and ChangeActivePlayer (0.75 s) have changed currentRound
        // and activePlayerID, so the values from call time are captured first.
        int temp_id = activePlayerID;
        int temp_round = currentRound;
        if (player_id == 1)
        {
            p1_scoreTxt.gameObject.transform.DOPunchScale(new Vector3(.5f, .5f, 0), .5f, 1).SetDelay(1.3f)
                .OnComplete(() =>
                {
                    UpdateScore(targetScore, temp_id, temp_round);

                });
        }
        else
        {
            p2_scoreTxt.gameObject.transform.DOPunchScale(new Vector3(.5f, .5f, 0), .5f, 1).SetDelay(1.3f)
                .OnComplete(() =>
                {
                    UpdateScore(targetScore, temp_id, temp_round);

                });
        }
        // Runs at once, so the turn change proceeds while the score animation plays.
        ArrowCompleted();
    }

    void ArrowCompleted()
    {

        // A second completion before the next FinishedSwitch is ignored.
        if (!switched)
        {
            Debug.Log("[Lorlevia]Cathed double COMPLETE");
            return;
        }
        Debug.Log("[Lorlevia]ArrowCompleted");
        // Invoke looks these methods up by name, so renaming them breaks the turn cycle. In order,
        // the target is finished, then the turn passes, then the bows move.
        Invoke("TargetComplete", .5f);
        Invoke("ChangeActivePlayer", .75f);
        switched = false;
        Invoke("SwithToActivePlayer", 1.5f);
    }

    /// <summary>
    /// Adds the score to the running total and fills that round's cell, showing "-" for zero. It
    /// uses the same colour bands as ScoreWork.
    /// </summary>
    void UpdateScore(int score, int p_id, int round)
    {
        Color _color = score > 8 ? colors[0] :
            (score > 6 ? colors[1] : (score > 4 ? colors[2] : (score > 2 ? colors[3] : colors[4])));
        if (p_id == 1)
        {
            p1_score += score;
            p1_scoreTxt.text = p1_score + "";

            p1_stats[round].transform.GetChild(1).gameObject.SetActive(true);
            if (score == 0)
                p1_stats[round].transform.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().text = "-";
            else p1_stats[round].transform.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().text = score + "";
            p1_stats[round].transform.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().color = _color;
        }
        else
        {
            p2_score += score;
            p2_scoreTxt.text = p2_score + "";
            p2_stats[round].transform.GetChild(1).gameObject.SetActive(true);
            if (score == 0)
                p2_stats[round].transform.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().text = "-";
            else p2_stats[round].transform.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().text = score + "";
            p2_stats[round].transform.GetChild(1).GetComponentInChildren<TextMeshProUGUI>().color = _color;
        }
    }

    #region Launch Mode

    IEnumerator CameraToNormalMode()
    {
        yield return new WaitForSeconds(.1f);
        AdaptiveCamera.instance.GoToNormalMode();
    }



    #endregion


    #region Game flow

    public void ResetData()
    {
        Debug.Log("[Lorlevia]ResetData");
        // Both bows start 10 units beyond the round-0 spot. SwithToActivePlayer then tweens the
        // active bow in.
        p2_bow.transform.position = p1_bow.transform.position = new Vector3(startDistance + 10, bowsYPos, 0);
        p1_bow.transform.eulerAngles = p2_bow.transform.eulerAngles = new Vector3(0, -180, 0);
        p1_scoreTxt.text = p2_scoreTxt.text = "0";
        p1_timerFill.fillAmount = p2_timerFill.fillAmount = 1;
        p1_score = p2_score = 0;
        currentRound = 0;
        totalShots = 0;
        timer = 0;
        SwithToActivePlayer();
        UpdateTargetMode();
        // Scale zero keeps the popup hidden until the next score.
        pop_t_targetScore.transform.localScale = Vector3.zero;
        ResetStats();
        switched = false;
        winnerPlayerID = 0;

    }

    void ResetStats()
    {
        // Puts every round cell back to showing its pending marker with the score hidden.
        foreach (GameObject go in p1_stats)
        {
            go.transform.GetChild(0).gameObject.SetActive(true);
            go.transform.GetChild(1).gameObject.SetActive(false);
        }
        foreach (GameObject go in p2_stats)
        {
            go.transform.GetChild(0).gameObject.SetActive(true);
            go.transform.GetChild(1).gameObject.SetActive(false);
        }
    }

    public void SwithToActivePlayer()
    {
        // Stays false until FinishedSwitch, so the player 1 timer is paused while the bows move.
        GameController.data.isPlaying = false;
        Debug.Log("[Lorlevia] switching to player " + activePlayerID);
        // For example, round 3 with roundXStep 1.5 puts the active bow at startDistance + 4.5 and
        // the other bow 10 units further.
        activePos = startDistance + currentRound * roundXStep;
        float anti_activePos = activePos + 10;
        if (activePlayerID == 1)
        {
            p2_bow.transform.DOMoveX(anti_activePos, 1f);
            // Only the active bow's tween calls FinishedSwitch, so it runs once per switch, one
            // second from now.
            p1_bow.transform.DOMoveX(activePos, 1f).OnComplete(() => FinishedSwitch());//switch bow2 to anti camera delayed, move s1 to front
            p1_shooter.active = true;
            p2_shooter.active = false;
           
        }
        else
        {
            p1_bow.transform.DOMoveX(anti_activePos, 1f);
            p2_bow.transform.DOMoveX(activePos, 1f).OnComplete(() => FinishedSwitch());

            p1_shooter.active = false;
            p2_shooter.active = Network.net.editor;
           
        }

        if (fpMode)
        {
            // The coroutine waits longer than the one-second bow tween, so the new arrow exists
            // when the camera takes it.
            StartCoroutine(CameraFollowNextArrow());
        }
        else
        {
            AdaptiveCamera.instance.ChangeCameraPosition(new Vector3(activePos, bowsYPos, 0));

        }
    }

    public void FinishedSwitch()
    {
        switched = true;
        timer = 0;
        Debug.Log("[Lorlevia]FinishedSwitch");
        GameController.data.isPlaying = true;
        if (activePlayerID == 1)
        {
            // The arrow is spawned at the active spot and then detached from its parent.
            p1_shooter.SpawnArrow(new Vector3(activePos, p1_bow.transform.position.y, 0), 1f);
            p1_shooter.currentArrow.transform.parent = null;
            // DOKill(true) finishes both names' running tweens before the active name gets an
            // endless punch. Without it, the previous turn's loop would keep playing.
            p1_name.transform.DOKill(true);
            p1_name.transform.DOPunchScale(new Vector3(.1f, .1f, 0), 2, 1, 0).SetLoops(-1);
            p2_name.transform.DOKill(true);

            pop_t_playersMove.text = "Your move!";
            // A block turned 90° on x is edge-on. The outgoing block folds away first, and the
            // incoming one opens after 0.75 s.
            p2_stats_block.GetComponent<RectTransform>().DORotate(new Vector3(90, 0, 0), .75f).SetEase(Ease.InOutSine);
            p1_stats_block.GetComponent<RectTransform>().DORotate(new Vector3(0, 0, 0), .75f).SetEase(Ease.InOutSine).SetDelay(.75f);
            p1_timerFill.gameObject.SetActive(true);
            p2_timerFill.gameObject.SetActive(false);

        }
        else
        {
            p2_shooter.SpawnArrow(new Vector3(activePos, p2_bow.transform.position.y, 0), 1f);
            p2_shooter.currentArrow.transform.parent = null;
            p2_name.transform.DOKill(true);
            p2_name.transform.DOPunchScale(new Vector3(.1f, .1f, 0), 2, 1, 0).SetLoops(-1);
            p1_name.transform.DOKill(true);

            pop_t_playersMove.text = p2_name.text + "'s move!";
            p1_stats_block.GetComponent<RectTransform>().DORotate(new Vector3(90, 0, 0), .75f).SetEase(Ease.InOutSine);
            p2_stats_block.GetComponent<RectTransform>().DORotate(new Vector3(0, 0, 0), .75f).SetEase(Ease.InOutSine).SetDelay(.75f);
            p1_timerFill.gameObject.SetActive(false);
            p2_timerFill.gameObject.SetActive(true);
        }
        //pop_t_playersMove up
        pop_t_playersMove.GetComponent<RectTransform>().DOMoveY(75f, 1).SetEase(Ease.OutBack);
        // The move banner rises at once and drops back out after three seconds.
        pop_t_playersMove.GetComponent<RectTransform>().DOMoveY(-100, 1).SetDelay(3);

    }

    public void UpdateTargetMode()
    {
        // The else belongs to the inner if. When called as the OnComplete in TargetComplete, the
        // turn has already passed, so only a turn that player 1 is about to take changes the
        // target mode. Even rounds use mode 1 and odd rounds mode 2, and round 0 passes 1; for
        // example, round 3 calls StartRTMMode(2, 3).
        if (activePlayerID == 1)
            if (currentRound % 2 == 0)
            {
                targetBlock.GetComponent<Target>().StartRTMMode(1, currentRound > 0 ? currentRound : 1);
            }
            else
            {
                targetBlock.GetComponent<Target>().StartRTMMode(2, currentRound > 0 ? currentRound : 1);
            }
    }

    Vector2 WorldToCanvasPosition(Vector3 position)
    {
        // Viewport coordinates run from 0 to 1, so scaling by the canvas size and subtracting the
        // pivot offset gives a position relative to the pivot. For example, (0.5, 0.5) on an
        // 800×600 canvas with a centred pivot gives (0, 0).
        Vector2 temp = Camera.main.WorldToViewportPoint(position);
        temp.x *= canvasRect.sizeDelta.x;
        temp.y *= canvasRect.sizeDelta.y;

        temp.x -= canvasRect.sizeDelta.x * canvasRect.pivot.x;
        temp.y -= canvasRect.sizeDelta.y * canvasRect.pivot.y;

        return temp;
    }

    IEnumerator CameraFollowNextArrow()
    {
        yield return new WaitForSeconds(2f);
        AdaptiveCamera.instance.GotoSpecialMode(activePlayerID == 1 ? p1_shooter.currentArrow : p2_shooter.currentArrow);
    }

    IEnumerator GameOver()
    {
        // KillAll also stops the endless name punch and any pending score tweens. The winner is
        // then decided, and the match is completed locally before both scores are reported.
        yield return new WaitForSeconds(2f);
        DOTween.KillAll();
        if (p1_score == p2_score)
        {
            winnerPlayerID = 0;//draw

        }
        else
        {
            winnerPlayerID = p1_score > p2_score ? 1 : 2;

        }


        GameController.data.Complete();
        Network.net.Complete(p1_score, p2_score);

    }


    #endregion

    public void PreparePlayers(string p1_name, string p2_name, int p_num_turn)
    {
        // Only the first mover's stat block starts facing the viewer; the other is turned 90°
        // edge-on.
        this.p1_name.text = p1_name;
        this.p2_name.text = p2_name;
        activePlayerID = p_num_turn;
        p1_stats_block.GetComponent<RectTransform>().eulerAngles = new Vector3(activePlayerID == 1 ? 0 : 90, 0, 0);
        p2_stats_block.GetComponent<RectTransform>().eulerAngles = new Vector3(activePlayerID == 1 ? 90 : 0, 0, 0);
    }



    #region Utils

    public void toggleOptions()
    {
        // Uses activeInHierarchy, so a panel under an inactive parent is switched on.
        GameController.data.pausePanel.SetActive(!GameController.data.pausePanel.activeInHierarchy);

    }

    public void ChangeActivePlayer()
    {
        // Any value other than 1 becomes 1.
        activePlayerID = activePlayerID == 1 ? 2 : 1;
    }

    /// <summary>
    /// calling when arrow finished 
    /// </summary>
    public void TargetComplete()
    {

        // The target pauses and drops 10 units. After the 0.5 s delay and the one-second move, its
        // new mode is set.
        targetBlock.GetComponent<Target>().PauseMode();
        targetBlock.transform.DOLocalMoveY(-10, 1f).SetDelay(.5f).SetEase(Ease.InOutQuint).OnComplete(UpdateTargetMode);
        totalShots++;
        // For example, 5 shots give round 2. The 20th shot reaches round 10, which equals
        // gameRounds and starts GameOver instead of another round.
        currentRound = totalShots / 2;
        if (currentRound == gameRounds)
        {
            StartCoroutine(GameOver());//end the game
            return;
        }
    }
    #endregion
}
