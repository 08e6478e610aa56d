/*
 * Runs the distance mode of an archery game, where each arrow either moves the player farther from
 * the target or costs a life. It listens to the static Arrow events for the whole time it is
 * enabled. Hit and Fail update the combo counters and the two timed bonuses, then both call
 * ArrowCompleted. ArrowCompleted adds the points to the distance, spawns the next arrow, saves a
 * new best and refreshes hearts, lamps, aim dots, target mode and meter markers. StartPlay,
 * through ResetData, has to run before any arrow finishes, because ResetData creates the Meters
 * list that RebuildMetres fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

[RequireComponent(typeof(GameController))]
public class ControllerDistance : MonoBehaviour
{
    [Header("Debug")]
    public int debug_difficulcy;
    public int debug_target_mode_id;
    /// <summary>
    /// World units per meter, used both for the arrow spawn x and for placing each meter marker.
    /// </summary>
    public float unitsPerMeter;

    /// <summary>
    /// Starting distance in whole meters; ResetData turns it into hundredths for distance.
    /// </summary>
    public int startDistance;
    /// <summary>
    /// UpdateHearts clamps this to 0..13, so no more than 13 lives count.
    /// </summary>
    public int lifes = 7;
    /// <summary>
    /// Stored in hundredths of a meter, so 250 means 2.5 m; distanceMeters is always distance /
    /// 100.
    /// </summary>
    public int distance;
    public float distanceMeters;

    //bonuses
    public int bonusTargetCombo = 3;
    /// <summary>
    /// Consecutive hits that switch the aim bonus on; the Life fields give how many throws an
    /// active bonus lasts.
    /// </summary>
    public int bonusAimCombo = 5;

    public int bonusTargetLife = 3;
    public int bonusAimLife = 3;

    //fp mode
    public bool debugAim;
    public bool fpMode;
    /// <summary>
    /// Meter threshold at which first-person mode switches on; no code here sets fpMode back to
    /// false.
    /// </summary>
    public int distance_fpMode = 15;

    public GameObject[] Hearts;
    public GameObject MeterPrefab;
    /// <summary>
    /// Assigned only in ResetMetres, which RebuildMetres relies on having run.
    /// </summary>
    private List<GameObject> Meters;

    //Аим
    public Shooter shooter;

    //Обучение
    public GameObject startPanel;

    //Цель
    public GameObject target;
    public bool specialCamera;

    //Попап-сообщения
    public TextMeshProUGUI distanceTxt;
    public TextMeshProUGUI GOScore;

    public TextMeshProUGUI bestDistanceTxt;
    public GameObject pop_deltaHearts;
    public TextMeshProUGUI pop_t_targetScore;
    public TextMeshProUGUI pop_t_aim;
    public TextMeshProUGUI pop_t_big_target;
    public GameObject UIdot;

    public Color[] colors;
    public Image[] aimLamps;
    public Image[] targetLamps;

    public Image bonusTargetImg;
    public Image bonusAimImg;

    /// <summary>
    /// Taken from the first target lamp in Start and used as the colour of an unlit lamp.
    /// </summary>
    private Color lampDefColor;

    AudioSource thisAudio;

    /// <summary>
    /// 1 below 5 m and 2 from 5 m on, unless debug_difficulcy overrides it.
    /// </summary>
    int difficulcy = 1;
    int comboHits;
    int comboYellowHits;
    int comboHits_bonusTarget;
    bool bonusTargetActive;
    /// <summary>
    /// Throws made while the target bonus is active; the bonus ends when this reaches
    /// bonusTargetLife.
    /// </summary>
    int bonusTargetThrows;

    int comboHits_bonusAim;
    bool bonusAimActive;
    int bonusAimThrows;

    /// <summary>
    /// Best distance loaded at reset; together with hitRecord it makes the new-record effect play
    /// only when an earlier record existed, and only once.
    /// </summary>
    int lastRecord;
    bool hitRecord;
    int lastTargetID;
    public Transform Lineika;

    public GameObject targetBlock;
    public RectTransform canvasRect;

    private void OnGUI()
    {
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps a disabled controller from reacting to
    /// arrow events.
    /// </summary>
    private void OnEnable()
    {
        Arrow.OnHit += Hit;
        Arrow.OnFail += Fail;
        Arrow.OnThrow += Throw;
    }
    private void OnDisable()
    {
        Arrow.OnHit -= Hit;
        Arrow.OnFail -= Fail;
        Arrow.OnThrow -= Throw;
    }

    void Awake()
    {
        // Matches the upper bound of 30 that UpdateAimDotsNum clamps to.
        shooter.MaxTarjectoryPoints = 30;
    }

    void Start()
    {
        thisAudio = GetComponent<AudioSource>();
        // Needs at least one target lamp in the array.
        lampDefColor = targetLamps[0].color;
    }

    public void StartPlay()
    {
        ResetData();
        AdaptiveCamera.instance.CamFocusArrow();
        GameController.data.StartPlay();
        HideStartPanel();
    }

    void ShowStartPanel()
    {
        // The help panel shows unless the pref is 1; otherwise play starts right away.
        if (PlayerPrefs.GetInt("distanceHideHelp", 0) == 0)
        {
            startPanel.SetActive(true);
        }
        else
        {
            StartPlay();
        }
    }
    public void toggleNoShowAgain()
    {
        // Flips the stored flag between 0 and 1 each call.
        PlayerPrefs.SetInt("distanceHideHelp", PlayerPrefs.GetInt("distanceHideHelp", 0) == 1 ? 0 : 1);
    }

    void HideStartPanel()
    {
        if (startPanel.activeInHierarchy)
        {
            startPanel.SetActive(false);
        }

    }

    void Throw(bool specialArrow)
    {
        if (fpMode)
        {
            // In first-person mode each throw zooms the main camera to a 45° field of view over
            // one second.
            Camera.main.DOFieldOfView(45, 1f);
        }
    }

    /// <summary>
    /// Ring score targetScore becomes targetScore * 10 hundredths of a meter, so a 9 adds 0.9 m.
    /// The distance parameter is not read, and special only picks the bullseye sound.
    /// </summary>
    void Hit(int targetScore, float distance, bool special)
    {
        comboHits++;
        Transform arrowCenter = GameController.data.shooter.currentArrow.transform.GetChild(0).transform.GetChild(0);

        //POP SCORE

        if (!bonusAimActive)
        {
            // The aim combo grows only while the bonus is off. While it is on, each hit counts
            // toward its expiry instead.
            comboHits_bonusAim++;
            //Bonuses
            if (comboHits_bonusAim == bonusAimCombo)
            {
                SetBonusState("aimBonus", true);
            }
        }
        else
        {
            bonusAimThrows++;
            if (bonusAimThrows == bonusAimLife)
            {
                SetBonusState("aimBonus", false);
            }
        }

        if (bonusTargetActive)
        {
            bonusTargetThrows++;
            if (bonusTargetThrows == bonusTargetLife)
            {
                SetBonusState("targetBonus", false);
            }
        }


        if (targetScore > 8)
        {
            // Scores above 8 are bullseyes: a 9 gives one life and anything higher gives two.
            int delta_lifes = targetScore == 9 ? 1 : 2;
            this.lifes += delta_lifes;
            popUpDeltaHeart(delta_lifes);

            comboYellowHits++;
            if (!bonusTargetActive)
            {
                comboHits_bonusTarget++;
                if (comboHits_bonusTarget == bonusTargetCombo)
                {
                    SetBonusState("targetBonus", true);
                }
            }


            if (special)
            {
                SoundController.data.playHitBullsEyeSpecial();
            }
            else
            {
                SoundController.data.playHitBullsEye();
            }
        }
        else
        {
            // A non-bullseye hit breaks the yellow and target-bonus combos but keeps the aim
            // combo.
            comboYellowHits = comboHits_bonusTarget = 0;
            SoundController.data.playHitTarget();
        }


        // Colour buckets by score: 9+ uses colors[0], 7–8 colors[1], 5–6 colors[2], 3–4 colors[3],
        // lower colors[4], so the array needs five entries.
        pop_t_targetScore.color = targetScore > 8 ? colors[0] : (targetScore > 6 ? colors[1] : (targetScore > 4 ? colors[2] : (targetScore > 2 ? colors[3] : colors[4])));
        // Score shown in meters: 7 / 10f gives "+0.7 M".
        pop_t_targetScore.text = "+" + targetScore / 10f + " M";
        pop_t_targetScore.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;

        // The popup spins in from -179° while growing for 0.75 s. It flies to the distance text
        // after 0.75 s, shrinks from 1 s, and the distance text punches at 1.3 s, about when it
        // arrives.
        pop_t_targetScore.gameObject.transform.localRotation = Quaternion.Euler(0, 0, -179);
        pop_t_targetScore.gameObject.transform.DOScale(Vector3.one, .75f).SetEase(Ease.OutSine);
        pop_t_targetScore.gameObject.transform.DOLocalRotate(Vector3.zero, .75f, RotateMode.Fast).SetEase(Ease.OutSine);

        pop_t_targetScore.gameObject.GetComponent<RectTransform>().DOMove(
            distanceTxt.GetComponent<RectTransform>().position,
            .8f).SetDelay(.75f);
        pop_t_targetScore.gameObject.transform.DOScale(Vector3.zero, .75f).SetEase(Ease.InSine).SetDelay(1f);

        distanceTxt.gameObject.transform.DOPunchScale(new Vector3(.5f, .5f, 0), .5f, 1, 1).SetDelay(1.3f);

        //POP SCORE

        UpdateUIDot();
        // Sends the gain in hundredths so the distance units stay the same.
        ArrowCompleted(targetScore * 10);
    }
    void popUpDeltaHeart(int delta)
    {
        // The text is the sign followed by the absolute value, so -1 shows "-1".
        pop_deltaHearts.GetComponentInChildren<TextMeshProUGUI>().text = delta > 0 ? "+" : "-";
        pop_deltaHearts.GetComponentInChildren<TextMeshProUGUI>().text += Mathf.Abs(delta).ToString();

        pop_deltaHearts.transform.localRotation = Quaternion.Euler(0, 0, -179);
        pop_deltaHearts.transform.DOScale(Vector3.one, .75f).SetEase(Ease.OutSine);
        pop_deltaHearts.transform.DOLocalRotate(Vector3.zero, .75f, RotateMode.Fast).SetEase(Ease.OutSine);

        pop_deltaHearts.transform.DOScale(Vector3.zero, .75f).SetEase(Ease.InSine).SetDelay(1f);
    }
    void Fail()
    {
        // A miss costs one life and clears every combo, the aim combo included, yet still ages any
        // active bonus below.
        lifes--;
        popUpDeltaHeart(-1);

        Transform arrowCenter = GameController.data.shooter.currentArrow.transform.GetChild(0).transform.GetChild(0);

        comboHits = comboYellowHits = comboHits_bonusTarget = comboHits_bonusAim = 0;

        if (bonusAimActive)
        {
            bonusAimThrows++;
            if (bonusAimThrows == bonusAimLife)
            {
                SetBonusState("aimBonus", false);
            }
        }

        if (bonusTargetActive)
        {
            bonusTargetThrows++;
            if (bonusTargetThrows == bonusTargetLife)
            {
                SetBonusState("targetBonus", false);
            }
        }

        // A miss adds no distance but still runs the full arrow-completion refresh.
        ArrowCompleted(0);
    }

    void ArrowCompleted(int deltaDistance)
    {
        // Clamped to at least 1. For example, 1999 + 90 = 2089 gives 20.89 m, shown as "20.9 M".
        distance += deltaDistance;
        distance = Mathf.Clamp(distance, 1, 9999999);
        distanceMeters = distance / 100f;
        distanceTxt.text = distanceMeters.ToString("0.0") + " M";
        float newX = distanceMeters * unitsPerMeter;
        Vector3 newShootPos = new Vector3(newX, UnityEngine.Random.Range(3f, 7f), 0);
        shooter.currentDistance = distanceMeters;

        // The next arrow spawns only while lives remain. Its height is random between 3 and 7.
        if (lifes > 0)
            shooter.SpawnArrow(newShootPos);

        // Once the distance reaches the threshold, first-person mode turns on for this controller
        // and the shooter.
        if (distanceMeters >= distance_fpMode)
        {
            fpMode = shooter.fpMode = true;
        }

        if (fpMode)
        {
            // In first-person mode the camera follows the new arrow after 0.8 s; otherwise it
            // refocuses at once.
            StartCoroutine(CameraFollowNextArrow());
        }
        else
        {
            AdaptiveCamera.instance.CamFocusArrow();
        }

        // Compared in hundredths. The best label shows distanceMeters without fixed formatting, so
        // 20.89 shows as "20.89 M".
        if (distance > IO.data.bs_distance)
        {
            bestDistanceTxt.text = distanceMeters + " M";
            IO.data.bs_distance = distance;
            IO.data.Save();
            if (lastRecord > 0 && !hitRecord)
            {
                HitNewRecord();
            }
        }
        // The score is submitted after every arrow, not only at game over.
        GPController.instance.submitScore(distance);

        GOScore.text = distance.ToString();

        if (lifes <= 0)
        {
            // The game-over screen comes two seconds later, after the last UI updates below.
            StartCoroutine(GameOver());
        }

        UpdateHearts();
        UpdateDifficulcy();
        UpdateAimDotsNum();
        UpdateLamps();
        UpdateTargetMode();
        RebuildMetres();
    }

    public void UpdateHearts()
    {
        // Hearts fill in array order: the first lifes entries are shown and the rest hidden. A
        // heart is tweened only when its current scale is on the wrong side, so tweens already
        // running are not restarted.
        lifes = Mathf.Clamp(lifes, 0, 13);
        int id = 1;
        foreach (GameObject heart in Hearts)
        {
            if (id <= lifes)
            {
                if (Mathf.Abs(heart.transform.localScale.x) < 1)
                {
                    heart.gameObject.transform.DOScale(Vector3.one, .75f).SetEase(Ease.OutSine);
                }
            }
            else
            {
                if (Mathf.Abs(heart.transform.localScale.x) > 0)
                {
                    heart.gameObject.transform.DOScale(Vector3.zero, .75f).SetEase(Ease.InSine);
                }
            }
            id++;
        }
    }

    void UpdateUIDot()
    {
        // Reparents the hit spot under the camera target long enough to read its local position
        // there. It maps local z to x and local x to y, scaled by 50, for the UI dot, then
        // restores the original parent.
        GameObject arrowCenter = GameController.data.shooter.currentArrow.transform.GetChild(0).transform.GetChild(0).gameObject;
        GameObject ArrowSpot = arrowCenter.transform.GetChild(0).gameObject;
        ArrowSpot.transform.parent = AdaptiveCamera.instance.target.transform;
        float x = ArrowSpot.transform.localPosition.z * 50;
        float y = ArrowSpot.transform.localPosition.x * 50;
        UIdot.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        ArrowSpot.transform.parent = arrowCenter.transform;
    }

    /// <summary>
    /// Lamps light up to the current combo count. For an aim combo of 2 the first two are green and
    /// the second gets a punch, which is skipped while that bonus is active.
    /// </summary>
    void UpdateLamps()
    {
        int id = 1;
        foreach (Image imgLamp in targetLamps)
        {
            if (comboHits_bonusTarget >= id)
            {
                imgLamp.color = Color.green;
            }
            else
            {
                imgLamp.color = lampDefColor;
            }
            id++;
        }

        id = 1;
        foreach (Image imgLamp in aimLamps)
        {
            if (comboHits_bonusAim >= id)
            {
                imgLamp.color = Color.green;
            }
            else
            {
                imgLamp.color = lampDefColor;
            }
            id++;
        }
        if (comboHits_bonusTarget > 0 && !bonusTargetActive)
        {
            targetLamps[comboHits_bonusTarget - 1].transform.DOPunchScale(Vector3.one, .75f, 1, 0);
        }
        if (comboHits_bonusAim > 0 && !bonusAimActive)
        {
            aimLamps[comboHits_bonusAim - 1].transform.DOPunchScale(Vector3.one, .75f, 1, 0);
        }
    }

    /// <summary>
    /// Picks the bonus by its string name. Target bonus: when on, it spins and pulses the icon,
    /// shows the big-target popup, grows the target to 1.5 and hides the lamps. When off, it resets
    /// its combo, hides the icon and brings the lamps back.
    /// </summary>
    void SetBonusState(string bonusName, bool on)
    {
        if (bonusName == "targetBonus")
        {
            if (on)
            {
                bonusTargetActive = true;
                bonusTargetImg.gameObject.SetActive(true);
                // DOKill(true) finishes the old loops, which run on hidden after the bonus ends, so a
                // new activation does not stack them.
                bonusTargetImg.transform.DOKill(true);
                bonusTargetImg.transform.DORotate(new Vector3(0, 0, -180), 1f, RotateMode.Fast).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
                bonusTargetImg.transform.DOScale(new Vector3(.85f, .85f, 1f), .75f).SetLoops(-1, LoopType.Yoyo);

                pop_t_big_target.transform.DOScale(Vector3.one, .75f).SetEase(Ease.OutSine);
                pop_t_big_target.transform.DOScale(Vector3.zero, .75f).SetEase(Ease.InSine).SetDelay(1.75f);

                target.transform.DOScale(Vector3.one, 1).SetEase(Ease.InOutSine);

                target.transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 1f).SetEase(Ease.InOutSine).SetDelay(.5f);

                SoundController.data.playBonusTarget();
                foreach (Image imgLamp in targetLamps)
                {
                    imgLamp.transform.DOScale(Vector3.zero, .75f);
                }
            }
            else
            {
                comboHits_bonusTarget = 0;
                // The target bonus flag and its throw count are cleared only after
                // SetNormalTarget's 0.5 s delay. Hits within that window still count toward its
                // life.
                StartCoroutine(SetNormalTarget());
                bonusTargetImg.gameObject.SetActive(false);
                foreach (Image imgLamp in targetLamps)
                {
                    imgLamp.transform.DOScale(Vector3.one, .75f);
                }
            }
        }

        if (bonusName == "aimBonus")
        {
            if (on)
            {
                bonusAimActive = true;
                bonusAimImg.gameObject.SetActive(true);
                bonusAimImg.transform.DOKill(true);
                bonusAimImg.transform.DORotate(new Vector3(0, 0, -180), 1f, RotateMode.Fast).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
                bonusAimImg.transform.DOScale(new Vector3(.85f, .85f, 1f), .75f).SetLoops(-1, LoopType.Yoyo);

                pop_t_aim.transform.DOScale(Vector3.one, .75f).SetEase(Ease.OutSine);
                pop_t_aim.transform.DOScale(Vector3.zero, .75f).SetEase(Ease.InSine).SetDelay(1.75f);

                SoundController.data.playBonusAim();
                foreach (Image imgLamp in aimLamps)
                {
                    imgLamp.transform.DOScale(Vector3.zero, .75f);
                }
            }
            else
            {
                // The aim bonus, unlike the target bonus, clears its state at once.
                bonusAimThrows = comboHits_bonusAim = 0;
                bonusAimActive = false;
                bonusAimImg.gameObject.SetActive(false);
                foreach (Image imgLamp in aimLamps)
                {
                    imgLamp.transform.DOScale(Vector3.one, .75f);
                }
            }
        }
    }
    IEnumerator CameraToNormalMode()
    {
        yield return new WaitForSeconds(.1f);
        AdaptiveCamera.instance.GoToNormalMode();
    }

    IEnumerator CameraFollowNextArrow()
    {
        yield return new WaitForSeconds(.8f);
        // Hands the camera the arrow that is current when the delay ends.
        AdaptiveCamera.instance.GotoSpecialMode(shooter.currentArrow);
    }

    IEnumerator SetNormalTarget()
    {
        yield return new WaitForSeconds(.5f);
        // Clears the bonus, shrinks the target back to scale 1 and resets the throw count, all
        // after half a second.
        bonusTargetActive = false;
        target.transform.DOScale(Vector3.one, 1).SetEase(Ease.InOutSine);
        bonusTargetThrows = 0;
    }

    public void HitNewRecord()
    {
        // Gives the best-distance text a yellow-to-white vertical gradient as the record
        // highlight.
        VertexGradient gradient = new VertexGradient();
        gradient.topLeft = gradient.topRight = Color.yellow;
        gradient.bottomLeft = gradient.bottomRight = Color.white;
        bestDistanceTxt.colorGradient = gradient;
        bestDistanceTxt.gameObject.transform.DOPunchScale(new Vector3(.3f, .3f, 0), .5f, 1, 1);
        SoundController.data.playNewRecord();
        hitRecord = true;
    }

    public void UpdateDifficulcy()
    {
        // A positive debug value overrides the distance-based difficulty.
        if (debug_difficulcy > 0)
        {
            difficulcy = debug_difficulcy;
            return;
        }
        difficulcy = distanceMeters < 5 ? 1 : 2;
    }

    public void UpdateAimDotsNum()
    {
        if (bonusAimActive || debugAim)
        {
            // Uses the distance in hundredths doubled and clamped to 10..30, so from 0.15 m on it
            // is always 30 points. Without the bonus or debugAim only one trajectory point shows.
            Shooter.TarjectoryPointsNum = Mathf.Clamp(distance * 2, 10, 30);
        }
        else
        {
            Shooter.TarjectoryPointsNum = 1;
        }
    }

    public void ResetData()
    {
        // Sets the distance from startDistance: 12 gives 12 m and 1200 hundredths.
        distanceMeters = startDistance;
        distance = startDistance * 100;
        // Starting at or beyond the threshold turns first-person mode on before the first arrow.
        if (startDistance >= distance_fpMode)
        {
            fpMode = shooter.fpMode = true;
            StartCoroutine(CameraFollowNextArrow());
        }
        shooter.currentDistance = startDistance;
        shooter.SpawnArrow(new Vector3(startDistance * unitsPerMeter, UnityEngine.Random.Range(3f, 7f), 0));
        distanceTxt.text = (distance / 100f).ToString("0.0") + " M";

        // Run after the distance is set, since aim dots and difficulty read it and target mode
        // reads the difficulty.
        UpdateAimDotsNum();

        UpdateDifficulcy();

        UpdateTargetMode();

        // Zero scale hides all popups, so their first grow tween starts from nothing.
        pop_deltaHearts.transform.localScale = pop_t_targetScore.transform.localScale = pop_t_big_target.transform.localScale = pop_t_aim.transform.localScale =  Vector3.zero;

        // Saved for the once-only record check in ArrowCompleted.
        lastRecord = IO.data.bs_distance;
        if (lastRecord > 0)
        {
            bestDistanceTxt.text = (lastRecord / 100f).ToString() + " M";
        }
        int id = 1;
        // Sets hearts directly, without tweens, from the current lifes value.
        foreach (GameObject heart in Hearts)
        {
            if (id <= lifes)
            {
                heart.transform.localScale = Vector3.one;
            }
            else
            {
                heart.transform.localScale = Vector3.zero;
            }
            id++;
        }
        ResetMetres();
    }

    public void RebuildMetres()
    {
        // Only ever appends, making markers 1 through floor(meters) + 2 exist. At 4.7 m that means
        // markers up to 6. Marker i sits at x = unitsPerMeter * i, just above the ground.
        for (int i = 1; i <= ((int)distanceMeters) + 2; i++)
        {
            if (Meters.Count < i)
            {
                GameObject meter = Instantiate(MeterPrefab);
                meter.transform.position = new Vector3(unitsPerMeter * i, 0.01f, 0);
                meter.name = "metr_" + i;
                meter.GetComponentInChildren<TextMeshPro>().text = i.ToString();
                meter.transform.parent = Lineika;
                Meters.Add(meter);
            }
        }
    }

    public void ResetMetres()
    {
        Meters = new List<GameObject>();
        // Creates a fresh list with startDistance + 2 markers, parented under Lineika.
        for (int i = 1; i <= startDistance + 2; i++)
        {
            GameObject meter = Instantiate(MeterPrefab);
            meter.transform.position = new Vector3(unitsPerMeter * i, 0.01f, 0);
            meter.name = "metr_" + i;
            meter.GetComponentInChildren<TextMeshPro>().text = i.ToString();
            meter.transform.parent = Lineika;
            Meters.Add(meter);
        }
    }

    public void UpdateTargetMode()
    {
        // A positive debug id forces a timed target mode; otherwise the target follows the
        // distance difficulty.
        if (debug_target_mode_id > 0)
        {
            targetBlock.GetComponent<Target>().StartTimeMode(debug_target_mode_id);
        }
        else
        {
            targetBlock.GetComponent<Target>().StartDistanceMode(difficulcy);
        }

    }

    private Vector2 WorldToCanvasPosition(Vector3 position)
    {
        // Scales the 0..1 viewport coordinates by the canvas size, then shifts them by the pivot.
        // For example, the viewport centre on a 1000×500 canvas with pivot 0.5 maps to (0, 0).
        Vector2 viewportPosition = Camera.main.WorldToViewportPoint(position);

        viewportPosition.x *= canvasRect.sizeDelta.x;
        viewportPosition.y *= canvasRect.sizeDelta.y;

        viewportPosition.x -= canvasRect.sizeDelta.x * canvasRect.pivot.x;
        viewportPosition.y -= canvasRect.sizeDelta.y * canvasRect.pivot.y;

        return viewportPosition;
    }

    IEnumerator GameOver()
    {
        // The two-second delay lets the last popups and heart tweens play before completion.
        yield return new WaitForSeconds(2f);
        GameController.data.Complete();
    }
}
