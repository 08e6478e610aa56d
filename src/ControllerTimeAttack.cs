/*
 * Runs the time-attack mode: a time bar that drains, arrows spawned at random points inside a
 * spawn box, combo scoring, and two temporary bonuses earned by streaks. While the component is
 * enabled it listens to the Arrow throw, hit and fail events. Hit and Fail update the combo and
 * bonus counters, then both call ArrowCompleted. ArrowCompleted recomputes difficulty, aim dots
 * and the spawn box, spawns the next arrow while time remains, and refreshes lamps and target
 * mode. Once the bar is empty, the next arrow is flagged as the last one, and its completion
 * schedules the game-over call.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

[RequireComponent(typeof(GameController))]
public class ControllerTimeAttack : MonoBehaviour {

	/// <summary>
	/// Set by UpdateDifficulcy. It is 1 below 150 points and 2 from 150 up, unless the debug value
	/// overrides it. It widens the spawn box and is passed to the target as its mode.
	/// </summary>
	private int difficulcy = 1;
	/// <summary>
	/// Number of consecutive centre hits (score above 8) that switches the target bonus on.
	/// </summary>
	public int bonusTargetCombo = 3;
	/// <summary>
	/// Number of consecutive hits of any score that switches the aim bonus on.
	/// </summary>
	public int bonusAimCombo = 5;
	/// <summary>
	/// Number of completed throws, hits or fails, that an active target bonus lasts.
	/// </summary>
	public int bonusTargetLife = 3;
	public int bonusAimLife = 3;
	/// <summary>
	/// Passed to every SpawnArrow call.
	/// </summary>
	private float arrowLifetime = 12;

	/// <summary>
	/// A value above zero replaces the score-based difficulty.
	/// </summary>
	public int debug_difficulcy = 0;
	/// <summary>
	/// A value above zero replaces difficulty as the mode id sent to the target.
	/// </summary>
	public int debug_target_mode_id = 0;

	public bool debugAim = false;

	public Shooter shooter;

	public GameObject startPanel;
	public GameObject target;

	/// <summary>
	/// Its fill amount, from 0 to 1, is the remaining time. Unity clamps it to that range, so the
	/// equality checks against 0 can match.
	/// </summary>
	public Image timeProgress;

	public bool specialCamera;

	public TextMeshProUGUI scoreTxt;

	//START PANEL DATATES
	public TextMeshProUGUI GOScore;
	public TextMeshProUGUI bestScoreTxt;

	//POPUP TEXT
	public TextMeshProUGUI pop_t_comboScore;
	public TextMeshProUGUI pop_t_targetScore;
	public TextMeshProUGUI pop_t_aim;
	public TextMeshProUGUI pop_t_big_target;
	public BoxCollider spawnCollider;

	public GameObject UIdot;

	/// <summary>
	/// Needs five entries, indexed by score band from highest to lowest.
	/// </summary>
	public Color[] colors;


	//BONUSES------------
	public Image[] aimLamps;
	public Image[] targetLamps;

	/// <summary>
	/// Taken from the first target lamp in Start and used as the unlit colour for both lamp rows.
	/// </summary>
	private Color lampDefColor;

	public Image bonusTargetImg;
	public Image bonusAimImg;

	public AudioSource ClockSound;

	//SCORING
	private int score;

	/// <summary>
	/// Running sum of target scores in the current hit streak; Fail resets it.
	/// </summary>
	private int comboScore;
	private int comboHits;
	private int comboYellowHits;//совпадение в центре
	//BONUS TARGET
	private int comboHits_bonusTarget;
	private bool bonusTargetActive;
	/// <summary>
	/// Throws counted while the target bonus is active. SetNormalTarget clears it.
	/// </summary>
	private int bonusTargetThrows;
	//BONUS AIM
	private int comboHits_bonusAim;
	private bool bonusAimActive;
	private int bonusAimThrows;

	/// <summary>
	/// Best score read in ResetData. When it is 0, beating it plays no record effect.
	/// </summary>
	private int lastRecord;
	/// <summary>
	/// Set by HitNewRecord, so the record effect plays only while this is false.
	/// </summary>
	private bool hitRecord;

	private int lastTargetID;


	/// <summary>
	/// Set once the bar is empty. The arrow it marks ends the round through GameOver.
	/// </summary>
	public bool lastArrow;

	/// <summary>
	/// Scales both the drain in Update and the refill in Hit.
	/// </summary>
	public float gameSpeed;

	public GameObject targetBlock;

	public RectTransform canvasRect;

	void OnGUI() {

	}

	void OnEnable() {
		Arrow.OnHit += Hit;
		Arrow.OnFail += Fail;
		Arrow.OnThrow += Throw;
	}
	
	void OnDisable() {
		Arrow.OnHit -= Hit;
		Arrow.OnFail -= Fail;
		Arrow.OnThrow -= Throw;
	}

	void Start() {
		lampDefColor = targetLamps[0].color;

		//Спавним первую стрелу
		shooter.SpawnArrow(GetRandomPosInCollider(), arrowLifetime);
		ResetData();
	}

	void Update() {
		if(GameController.data.gameState == GameController.State.InGame) {
			// The bar drops by gameSpeed/20 per second, so a full bar lasts 20 seconds at speed 1.
			timeProgress.fillAmount -= gameSpeed * Time.deltaTime / 20;
			if(timeProgress.fillAmount == 0 && !lastArrow) {
				lastArrow = true;
				ClockSound.DOFade(0.0f, 1.0f);
			}

			// The pitch rises as time runs out: 1.1 at a full bar, 1.3 at half. The 0.05 clamp
			// caps it at 4.9 and avoids dividing by zero.
			ClockSound.pitch = 0.9f + 0.2f / Mathf.Clamp(timeProgress.fillAmount, 0.05f, 1f);
		}

	}

	/// <summary>
	/// Difficulty is set before the target mode so the target starts in the matching mode.
	/// </summary>
	public void StartPlay() {
		UpdateDifficulcy();
		UpdateTargetMode();//суть в том, что в этом методе устанавливается и обновляется сложность таргета. Он сам обновляет себе, обновления сложности через отдельный метод ссложности вызывают сбрось всего движения
		AdaptiveCamera.instance.CamFocusArrow();
		GameController.data.StartPlay();
		HideStartPanel();
		ClockSound.Play();
	}

	private void ShowStartPanel() {
		// Shows the help panel unless the "timeHideHelp" preference is 1; otherwise play starts at
		// once.
		if(PlayerPrefs.GetInt("timeHideHelp", 0) == 0) {
			startPanel.SetActive(true);
		} else {
			StartPlay();
		}
	}

	public void toggleNoShowAgain() {
		// Flips the stored preference between 0 and 1.
		PlayerPrefs.SetInt("timeHideHelp", PlayerPrefs.GetInt("timeHideHelp", 0) == 1 ? 0 : 1);
	}

	private void HideStartPanel() {
		if(startPanel.activeInHierarchy) {
			startPanel.SetActive(false);
		}
	}

	private void Throw(bool specialArrow) {

		// The empty-bar check is repeated here, so a throw made after time ran out is flagged
		// before the slow-motion step.
		if(timeProgress.fillAmount == 0 && !lastArrow) {
			lastArrow = true;
			ClockSound.DOFade(0.0f, 2.0f);
		}

		if(lastArrow) {//LASTARROW
			// On the last arrow, time scale eases to 0.2 after a delay, then to 1.5 a little
			// later. Each change starts its time-warp sound.
			DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 0.2f, 0.25f).SetDelay(0.3f).OnStart(() => { SoundController.data.playTimeWrap(true); });
			DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1.5f, 0.25f).SetDelay(0.6f).OnStart(() => { SoundController.data.playTimeWrap(false); });
		}
	}

	private void Hit(int targetScore, float distance, bool special) {
		// Refill is gameSpeed*targetScore/200. A 10 at speed 1 adds 0.05, one second of drain. The
		// refill is skipped on the last arrow so the bar stays empty.
		if(!lastArrow) timeProgress.DOFillAmount(timeProgress.fillAmount + gameSpeed *targetScore/200, 0.4f);

		comboHits++;

		// Child of a child of the current arrow; its position anchors the popups.
		Transform collider = GameController.data.shooter.currentArrow.transform.GetChild(0).transform.GetChild(0);

		// The aim streak counts every hit. While the bonus is active, each hit uses up one of its
		// throws instead.
		if(!bonusAimActive) {
			comboHits_bonusAim++;
			if(comboHits_bonusAim == bonusAimCombo) {
				SetBonusState("aimBonus", true);
			}
		} else {
			bonusAimThrows++;
			if(bonusAimThrows == bonusAimLife) {
				SetBonusState("aimBonus", false);
			}
		}

		if(bonusTargetActive) {
			bonusTargetThrows++;
			if(bonusTargetThrows == bonusTargetLife) {
				SetBonusState("targetBonus", false);
			}
		}

		// Only scores above 8 count as centre hits. Any lower score resets the centre streak.
		if(targetScore > 8) {
			comboYellowHits++;
			if(!bonusTargetActive) {
				comboHits_bonusTarget++;
				if(comboHits_bonusTarget == bonusTargetCombo) {
					SetBonusState("targetBonus", true);
				}
			}
			if(special) {
				SoundController.data.playHitBullsEyeSpecial();
			} else {
				SoundController.data.playHitBullsEye();
			}
			
		} else {
			comboYellowHits = comboHits_bonusTarget = 0;
		}

		comboScore += targetScore;

		//Setting up colors
		pop_t_targetScore.color = targetScore > 8 ? colors[0] :
		targetScore > 6 ? colors[1] :
		targetScore > 4 ? colors[2] :
		targetScore > 2 ? colors[3] : colors[4];

		// The "+" prefix appears only from the second hit of a streak.
		pop_t_targetScore.text = comboHits > 1 ? "+" + targetScore.ToString("F0") : targetScore.ToString("F0");
		pop_t_targetScore.GetComponent<RectTransform>().anchoredPosition = WorldToCanvasPosition(collider.transform.position + new Vector3(0, 1f, 0));
		// The popup starts turned and bounces in to scale 1 and upright, then shrinks back to zero
		// after one second.
		pop_t_targetScore.gameObject.transform.localRotation = Quaternion.Euler(0, 0, -179);
		pop_t_targetScore.gameObject.transform.DOScale(Vector3.one, 0.75f).SetEase(Ease.OutBounce);
		pop_t_targetScore.gameObject.transform.DOLocalRotate(Vector3.zero, 0.75f).SetEase(Ease.OutBounce);
		pop_t_targetScore.gameObject.transform.DOScale(Vector3.zero, 0.75f).SetEase(Ease.OutBack).SetDelay(1.0f);


		// The combo total is shown only once the streak has at least two hits.
		if(comboHits > 1) {
			pop_t_comboScore.text = comboScore.ToString();
			pop_t_comboScore.GetComponent<RectTransform>().anchoredPosition = WorldToCanvasPosition(collider.transform.position - new Vector3(0, 0.5f, 0));

			pop_t_comboScore.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 179);

			pop_t_comboScore.gameObject.transform.DOScale(Vector3.one, 0.75f).SetEase(Ease.OutBounce);
			pop_t_comboScore.gameObject.transform.DOLocalRotate(Vector3.zero, 0.75f).SetEase(Ease.OutBounce);
			pop_t_comboScore.gameObject.transform.DOScale(Vector3.zero, 0.75f).SetEase(Ease.OutBack).SetDelay(1.0f);
		}

		// The whole streak sum is added on each hit, so hits of 10, 8 and 10 add 10, 18 and 28.
		AddScore(comboScore);
		// Reads the current arrow, so it runs before ArrowCompleted spawns the next one.
		UpdateUIDot();


		ArrowCompleted();
	}

	private void Fail() {
		Transform collider = GameController.data.shooter.currentArrow.transform.GetChild(0).transform.GetChild(0);//WALL HIT POSITION

		// A miss ends every streak, yet active bonuses still use up a throw.
		comboHits = comboYellowHits = comboHits_bonusTarget = comboHits_bonusAim = comboScore = 0;
		if(bonusAimActive) {
			bonusAimThrows ++;
			if(bonusAimThrows == bonusAimLife) {
				SetBonusState("aimBonus", false);
			}
		}

		if(bonusTargetActive) {
			bonusTargetThrows++;
			if(bonusTargetThrows == bonusTargetLife) {
				SetBonusState("targetBonus", false);
			}
		}

		ArrowCompleted();
	}

	private void ArrowCompleted() {

		// The round ends two seconds after the last arrow lands.
		if(lastArrow) {//LASTARROW
			StartCoroutine(GameOver());
		}

		UpdateDifficulcy();
		UpdateAimDotsNum();
		UpdateSpawnCollider();

		// A new arrow is spawned only while time remains.
		if(timeProgress.fillAmount > 0) {
			shooter.SpawnArrow(GetRandomPosInCollider(), arrowLifetime);
		}

		if(timeProgress.fillAmount == 0 && !lastArrow) {
			lastArrow = true;
			ClockSound.DOFade(0.0f, 1.0f);
		}


		// In special camera mode the camera returns to normal after 0.75 s instead of refocusing
		// now.
		if(AdaptiveCamera.instance.specialMode) {
			StartCoroutine(CameraToNormalMode());
		} else {
			AdaptiveCamera.instance.CamFocusArrow();
		}

		UpdateLamps();
		UpdateTargetMode();
	}


	/// <summary>
	/// Briefly reparents the hit collider under the camera target to read its position in the
	/// target's local space. Local z and x, times 50, become the dot's x and y. The original parent
	/// is then restored.
	/// </summary>
	private void UpdateUIDot() {
		GameObject col_parent = GameController.data.shooter.currentArrow.transform.GetChild(0).transform.GetChild(0).gameObject;//WALL HIT POSITION
		GameObject col = col_parent.transform.GetChild(0).gameObject;//COLLIDER

		col.transform.parent = AdaptiveCamera.instance.target.transform;
		float coord_x = col.transform.localPosition.z * 50;
		float coord_y = col.transform.localPosition.x * 50;
		UIdot.GetComponent<RectTransform>().anchoredPosition = new Vector2(coord_x, coord_y);
		col.transform.parent = col_parent.transform;
	}

	/// <summary>
	/// Lamps are lit green up to the streak count, counting from 1. A target streak of 2 lights the
	/// first two.
	/// </summary>
	private void UpdateLamps() {
		int id = 1;
		foreach(Image lamp in targetLamps) {
			if(comboHits_bonusTarget >= id) {
				lamp.color = Color.green;
			} else {
				lamp.color = lampDefColor;
			}
			id++;
		}

		id = 1;
		foreach(Image lamp in aimLamps) {
			if(comboHits_bonusAim >= id) {
				lamp.color = Color.green;
			} else {
				lamp.color = lampDefColor;
			}
			id++;
		}
		// The newest lit lamp pulses, but only while its bonus is inactive.
		if(comboHits_bonusTarget > 0 && !bonusTargetActive) {
			targetLamps[comboHits_bonusTarget - 1].transform.DOPunchScale(Vector3.one, 0.75f, 1, 0);
		}
		if(comboHits_bonusAim > 0 && !bonusAimActive) {
			aimLamps[comboHits_bonusAim - 1].transform.DOPunchScale(Vector3.one, 0.75f, 1, 0);
		}
	}

	/// <summary>
	/// Only "targetBonus" and "aimBonus" are handled; any other name does nothing.
	/// </summary>
	private void SetBonusState(string bonusName, bool on) {
		switch(bonusName) {
			#region TargetBonus

			case "targetBonus":
			if(on) {
				bonusTargetActive = true;
				bonusTargetImg.gameObject.SetActive(true);
				// DOKill(true) completes the old tweens before the looping rotate and pulse start.
				bonusTargetImg.transform.DOKill(true);
				bonusTargetImg.transform.DORotate(new Vector3(0f, 0f, -180f), 1f).SetLoops(-1, LoopType.Incremental).SetEase(Ease.InOutSine);
				bonusTargetImg.transform.DOScale(new Vector3(0.85f, 0.85f, 1f), 0.75f).SetLoops(-1, LoopType.Yoyo);
				pop_t_big_target.transform.DOScale(Vector3.one, 0.75f).SetEase(Ease.OutBounce);
				pop_t_big_target.transform.DOScale(Vector3.zero, 0.75f).SetEase(Ease.OutBack).SetDelay(1.75f);

				// The target scales to 1, then grows to 1.5 after 0.5 s.
				target.transform.DOScale(Vector3.one, 1.0f).SetEase(Ease.InOutQuad);
				target.transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 1.0f).SetEase(Ease.InOutQuad).SetDelay(0.5f);
				SoundController.data.playBonusTarget();

				foreach(Image lamp in targetLamps) {
					lamp.transform.DOScale(Vector3.zero, 0.75f);
				}
			} else {
				// The target bonus stays active for 0.5 s more, until SetNormalTarget clears the
				// flag and the throw count.
				comboHits_bonusTarget = 0;
				StartCoroutine(SetNormalTarget());

				bonusTargetImg.gameObject.SetActive(false);
				

				foreach(Image lamp in targetLamps) {
					lamp.transform.DOScale(Vector3.one, 0.75f);
				}
			}
			#endregion
			break;

			#region AimBonus
			case "aimBonus":
			if(on) {
				bonusAimActive = true;
				bonusAimImg.gameObject.SetActive(true);
				bonusAimImg.transform.DOKill(true);
				bonusAimImg.transform.DORotate(new Vector3(0f, 0f, -180f), 1f).SetLoops(-1, LoopType.Incremental).SetEase(Ease.InOutSine);
				bonusAimImg.transform.DOScale(new Vector3(0.85f, 0.85f, 1f), 0.75f).SetLoops(-1, LoopType.Yoyo);
				pop_t_aim.transform.DOScale(Vector3.one, 0.75f).SetEase(Ease.OutBounce);
				pop_t_aim.transform.DOScale(Vector3.zero, 0.75f).SetEase(Ease.OutBack).SetDelay(1.75f);
				SoundController.data.playBonusAim();

				foreach(Image lamp in aimLamps) {
					lamp.transform.DOScale(Vector3.zero, 0.75f);
				}
			} else {
				// The aim bonus clears its flag and counters at once.
				bonusAimThrows = comboHits_bonusAim = 0;
				bonusAimActive = false;
				bonusAimImg.gameObject.SetActive(false);

				foreach(Image lamp in aimLamps) {
					lamp.transform.DOScale(Vector3.one, 0.75f);
				}
			}
			#endregion
			break;
		}
	}


	private IEnumerator CameraToNormalMode() {
		yield return new WaitForSeconds(0.75f);
		AdaptiveCamera.instance.GoToNormalMode();
	}

	private IEnumerator SetNormalTarget() {
		yield return new WaitForSeconds(0.5f);
		bonusTargetActive = false;
		target.transform.DOScale(Vector3.one, 1.0f).SetEase(Ease.InOutQuad);
		bonusTargetThrows = 0;
	}

	/// <summary>
	/// The best score is saved each time it is beaten, and every score is submitted to the
	/// leaderboard.
	/// </summary>
	public void AddScore(int addScore) {
		score += addScore;
		scoreTxt.text = score.ToString();
		scoreTxt.gameObject.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0), 0.5f, 1, 1);


		if(score > IO.data.bs_time) {
			bestScoreTxt.text = score.ToString();
			IO.data.bs_time = score;
			IO.data.Save();

			// The record effect needs an earlier best above zero.
			if(lastRecord > 0 && !hitRecord) {
				HitNewRecord();
			}
		}
		//-------------------LEADERBOARD DATA SENDING--------------
		GPController.instance.submitScore(score);

		GOScore.text = score.ToString();
	}

	public void HitNewRecord() {
		VertexGradient vg = new VertexGradient();
		vg.topLeft = vg.topRight = Color.yellow;
		vg.bottomLeft = vg.bottomRight = Color.white;
		bestScoreTxt.colorGradient = vg;
		bestScoreTxt.gameObject.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0), 0.5f, 1, 1);
		SoundController.data.playNewRecord();
		hitRecord = true;
	}


	public void UpdateDifficulcy() {//Определяет и обнавлляет сложность мишени

		// The debug value wins when it is above zero.
		if(debug_difficulcy > 0) {
			difficulcy = debug_difficulcy;
			return;
		}

		//JOURNEY TASTE
			difficulcy = score < 150 ? 1 : 2;
	}

	public void UpdateAimDotsNum() {//Определяет и обнавлляет переменное число прицеливания
		// The aim distance is the current arrow's distance divided by 6.
		shooter.currentDistance = shooter.currentArrow.GetComponent<Arrow>().distance / 6;
		// The aim bonus or debugAim gives 10 trajectory points instead of 1.
		if(bonusAimActive || debugAim) {
			Shooter.TarjectoryPointsNum = 10;
		} else {
			Shooter.TarjectoryPointsNum = 1;
		}
	}

	public void UpdateSpawnCollider() {
		// Width is 10 + 6*(difficulty-1), so 10 or 16. Centre x is (width-10)/2, which keeps the
		// left edge at -5 and grows the box to the right.
		float targetX = 10 + (difficulcy - 1) * 6;
		Vector3 colliderSize = spawnCollider.size;
		colliderSize.x = targetX;
		spawnCollider.size = colliderSize;
		Vector3 colliderCenter = spawnCollider.center;
		colliderCenter.x = (targetX - 10)/2;
		spawnCollider.center = colliderCenter;
	}

	/// <summary>
	/// Clears score and the last-arrow flag, recomputes aim, difficulty and spawn box, and hides
	/// popups by scaling them to zero. It also loads the stored best score.
	/// </summary>
	public void ResetData() {
		lastArrow = false;

		score = 0;

		UpdateAimDotsNum();
		StartCoroutine(KostylCamera());//ебучий костыль ворнинг

		UpdateDifficulcy();
		UpdateSpawnCollider();

		scoreTxt.text = score.ToString();
		pop_t_targetScore.transform.localScale = pop_t_comboScore.transform.localScale = pop_t_big_target.transform.localScale = pop_t_aim.transform.localScale = Vector3.zero;
		
		lastRecord = IO.data.bs_time;
		bestScoreTxt.text = lastRecord.ToString();
	}

	/// <summary>
	/// Refocuses the camera on the arrow after a 0.5 s delay.
	/// </summary>
	private IEnumerator KostylCamera() {
		yield return new WaitForSeconds(0.5f);
		AdaptiveCamera.instance.CamFocusArrow();
	}



	/// <summary>
	/// Picks uniform x and y within the collider's world bounds, centred on the bounds' x and the
	/// object's y. z stays at the object's depth.
	/// </summary>
	private Vector3 GetRandomPosInCollider() {
		Vector3 colCenter = spawnCollider.gameObject.transform.position;
		colCenter.x = spawnCollider.bounds.center.x;
		// The random spread uses world-space bounds around the object's position shifted by the
		// collider center's x offset; z is left at the object's depth.
		Vector3 randPos = colCenter + new Vector3(Random.Range(-spawnCollider.bounds.size.x / 2, spawnCollider.bounds.size.x / 2), Random.Range(-spawnCollider.bounds.size.y / 2, spawnCollider.bounds.size.y / 2), 0);
		return randPos;
	}



	/// <summary>
	/// The debug mode id wins when it is above zero; otherwise difficulty is sent to
	/// Target.StartTimeMode.
	/// </summary>
	public void UpdateTargetMode() {
		//Отдельная функция для настройки сложности таргета, НО она вызывается в подсчете очков

		if(debug_target_mode_id > 0) {
			targetBlock.GetComponent<Target>().StartTimeMode(debug_target_mode_id);
		} else {
			targetBlock.GetComponent<Target>().StartTimeMode(difficulcy);
		}
	}

	/// <summary>
	/// Scales viewport 0–1 coordinates by the canvas size, then subtracts the pivot offset. On a
	/// 1080-wide canvas with pivot 0.5, viewport x 0.75 gives 810 - 540 = 270.
	/// </summary>
	private Vector2 WorldToCanvasPosition(Vector3 position) {
		Vector2 vpPos = Camera.main.WorldToViewportPoint(position);

		vpPos.x *= canvasRect.sizeDelta.x;
		vpPos.y *= canvasRect.sizeDelta.y;

		vpPos.x -= canvasRect.sizeDelta.x * canvasRect.pivot.x;
		vpPos.y -= canvasRect.sizeDelta.y * canvasRect.pivot.y;

		return vpPos;
	}
	#region GameOver
	IEnumerator GameOver() {
		yield return new WaitForSeconds(2);
		GameController.data.Complete();
	}
	#endregion
}
