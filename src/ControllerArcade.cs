/*
 * Runs the arcade mode of an archery game. It listens to Arrow's static throw, hit and fail events
 * and turns each outcome into changes to score, arrow count and bonus state, then prepares the
 * next shot. Hit and Fail both end in ArrowCompleted, which recomputes difficulty from the score,
 * resizes the spawn box, spawns the next arrow while arrows remain and picks a camera mode. Bonus
 * counters (big target, aim dots, five-sector sweep, super arrow) are shared by Hit, Fail,
 * SetBonusState and UpdateLamps. When arrows run out, GameOver offers one rewarded ad for five
 * more arrows before completing the game, and many text updates wait for DOTween delays or
 * callbacks.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using System.Linq;

/// <summary>
/// Unity adds a GameController when this component is added; the code itself reaches it through the
/// static GameController.data.
/// </summary>
[RequireComponent(typeof(GameController))]
public class ControllerArcade : MonoBehaviour
{
	/// <summary>
	/// When above zero, UpdateDifficulcy uses this value and skips the score-based level.
	/// </summary>
	public int debug_difficulcy = 0;
	/// <summary>
	/// When above zero, SpawnTarget passes this id straight to StartArcadeMode instead of picking
	/// one at random.
	/// </summary>
	public int debug_target_mode_id = 0;
	/// <summary>
	/// Level from 1 to 5, derived from score; it drives which target is spawned and how wide the
	/// spawn box is.
	/// </summary>
	int difficulcy = 1;
	/// <summary>
	/// The combo values are the counts that switch a bonus on, and the life values count throws,
	/// hit or missed, before that bonus switches off again.
	/// </summary>
	public int startArrowsCount = 10, startAimCount = 10,
	bonusTargetCombo = 3, bonusAimCombo = 5,
	bonusTargetLife = 3, bonusAimLife = 3;
	/// <summary>
	/// Forces ten trajectory points in UpdateAimDotsNum even without the aim bonus.
	/// </summary>
	public bool debugAim = false;
	public Shooter shooter;
	public GameObject startPanel;
	public GameObject target;
	public TextMeshProUGUI arrowsCountTxt, scoreTxt, GOscoreTxt, bestScoreTxt,
	pop_t_comboScore, pop_t_targetScore, pop_t_arrow, pop_t_aim, pop_t_big_target;
	public UnityEngine.UI.Image superArrowIcon;
	public GameObject superArrowEffect;
	public GameObject arrowIcon;//powerup icons on arrow - ?
	public BoxCollider spawnCollider;
	public GameObject UIdot;
	public Color[] colors;
	public Image[] aimLamps, targetLamps;
	public Image bonusTargetImg, bonusAimImg;
	/// <summary>
	/// Taken from the first target lamp in ResetData and given back to every lamp that is not lit.
	/// </summary>
	Color lampDefColor;
	/// <summary>
	/// comboHits and comboScore run from the last fail. comboYellowHits and comboHits_bonusTarget
	/// also restart on any hit scoring 8 or less, and comboHits_bonusAim restarts only on a fail or
	/// when the aim bonus ends.
	/// </summary>
	int currentArrowsCount, score, comboScore,
	comboHits, comboYellowHits, comboHits_bonusTarget, bonusTargetThrows, comboHits_bonusAim, bonusAimThrows;
	bool bonusTargetActive, bonusAimActive, bonusSuperArrowActive;
	/// <summary>
	/// Grows by targetScore/400 per hit and arms the super arrow at 0.25, so it takes hits
	/// totalling 100 points, such as ten hits of 10.
	/// </summary>
	float superArrowProgress;
	/// <summary>
	/// Best score read at reset; the new-record effect plays only if this was above zero.
	/// </summary>
	int lastRecord;
	/// <summary>
	/// hitRecord keeps the record effect to one play per run; rewarded marks that the ad offer has
	/// already been shown.
	/// </summary>
	bool hitRecord, rewarded;
	/// <summary>
	/// Read only from difficulty 3 up, to stop the same target id coming twice in a row.
	/// </summary>
	int lastTargetID;

	public GameObject RewardDialog;
	public UnityEngine.UI.Button RewardPlayAdButton;
	public UnityEngine.UI.Image RewardIndicator;

	public Sprite rewardLoading, rewardReady;

	/// <summary>
	/// Five entries indexed from the lowest score band (0) to bull's-eye (4); an entry reads "done"
	/// once its band has been hit in the current sweep.
	/// </summary>
	public List<string> Sectors;
	public List<Image> sectorSprites;
	public GameObject targetBlock;
	public RectTransform canvasRect;

	private void OnGUI()
	{
	}

	/// <summary>
	/// Arrow's events are static, so they hold a reference to this component until OnDisable
	/// removes it.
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

	// Use this for initialization
	void Start()
	{
		ResetData();
	}


	void Update()
	{
		// Pressing K switches the target bonus on and grows the target to 1.5 at once, without
		// waiting for the next SpawnTarget.
		if (Input.GetKeyDown(KeyCode.K))
		{
			SetBonusState("targetBonus", true);
			target.transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 1).SetEase(Ease.OutElastic).SetDelay(0.5f);
			SoundController.data.playBonusTarget();
		}
	}

	public void StartPlay()
	{
		SpawnTarget();
		GameController.data.StartPlay();
		HideStartPanel();
	}

	void ShowStartPanel()
	{
		// A stored flag of 0, the default, shows the help panel; any other value starts play
		// straight away.
		if (PlayerPrefs.GetInt("arcadeHideHelp", 0) == 0)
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
		// Flips the stored flag between 0 and 1.
		PlayerPrefs.SetInt("arcadeHideHelp", PlayerPrefs.GetInt("arcadeHideHelp", 0) == 1 ? 0 : 1);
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
		// The last arrow gets slow motion: time scale eases to 0.2 after 0.3 seconds, then to 1.5
		// after 0.6 seconds, each with its own sound.
		if (currentArrowsCount == 1)
		{
			//last arrow effect
			DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 0.2f, 0.25f).SetDelay(0.3f).OnStart(() => SoundController.data.playTimeWrap(true));
			DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1.5f, 0.25f).SetDelay(0.6f).OnStart(() => SoundController.data.playTimeWrap(false));
		}
		AdaptiveCamera.instance.ResizeCamera();
	}

	void Hit(int targetScore, float distance, bool special)
	{
		// Extra arrows won by this hit: 1 for a 9, 2 for a 10, and 5 when the sector sweep
		// completes, which replaces the other values.
		int arrowBonus = 0;
		comboHits++;
		superArrowProgress += targetScore / 400f;

		// The grandchild of the current arrow is the world point that places the popups and the UI
		// dot.
		Transform arrowBlock = GameController.data.shooter.currentArrow.transform.GetChild(0).transform.GetChild(0);

		//aim dots bonus
		if (!bonusAimActive)
		{
			//not using aim dots
			comboHits_bonusAim++;
			// The equality check fires once, when the streak reaches bonusAimCombo, because the
			// counter stops growing while the bonus is active.
			if (comboHits_bonusAim == bonusAimCombo)
			{
				SetBonusState("aimBonus", true);
			}
		}
		else
		{
			// While the aim bonus runs, each hit uses one throw of its life.
			bonusAimThrows++;
			if (bonusAimThrows == bonusAimLife)
			{
				SetBonusState("aimBonus", false);
			}
		}
		//big target bonus
		if (bonusTargetActive)
		{
			bonusTargetThrows++;
			if (bonusTargetThrows == bonusTargetLife)
			{
				SetBonusState("targetBonus", false);
			}
		}
		//bulls-eye
		if (targetScore > 8)
		{
			// A score above 9 gives 2 arrows and a 9 gives 1.
			arrowBonus = targetScore > 9 ? 2 : 1;
			comboYellowHits++;
			//target not active
			if (!bonusTargetActive)
			{
				comboHits_bonusTarget++;
				if (comboHits_bonusTarget == bonusTargetCombo)
				{
					SetBonusState("targetBonus", true);
				}
			}
			if (!special) SoundController.data.playHitBullsEye();
			else SoundController.data.playHitBullsEyeSpecial();
		}
		else
		{
			// Any hit of 8 or less breaks the bull's-eye streak that leads to the target bonus.
			comboYellowHits = comboHits_bonusTarget = 0;
		}
		//Sectors bonus
		if (targetScore > 8)
		{
			// Bands are above 8, above 6, above 4, above 2 and the rest. Hitting a band already
			// marked restarts the sweep before marking it, so two 10s in a row leave only index 4
			// marked.
			if (Sectors[4] == "done")
			{ ResetSectors(); }
			Sectors[4] = "done";
			HitSectorSprite(sectorSprites[4]);
		}
		else if (targetScore > 6)
		{
			if (Sectors[3] == "done")
			{ ResetSectors(); }
			Sectors[3] = "done";
			HitSectorSprite(sectorSprites[3]);
		}
		else if (targetScore > 4)
		{
			if (Sectors[2] == "done")
			{ ResetSectors(); }
			Sectors[2] = "done";
			HitSectorSprite(sectorSprites[2]);
		}
		else if (targetScore > 2)
		{
			if (Sectors[1] == "done")
			{ ResetSectors(); }
			Sectors[1] = "done";
			HitSectorSprite(sectorSprites[1]);
		}
		else
		{
			if (Sectors[0] == "done")
			{ ResetSectors(); }
			Sectors[0] = "done";
			HitSectorSprite(sectorSprites[0]);
		}
		//sector bonus handle
		int bonusScopeNum = 0;
		foreach (string item in Sectors)
		{
			if (item == "done") bonusScopeNum++;
		}
		// All five bands marked without a repeat or a fail completes the sweep and awards 5
		// arrows.
		if (bonusScopeNum == 5)
		{
			SetBonusState("sectorBonus", true);
			arrowBonus = 5;
		}

		//Super arrow bonus check
		if (bonusSuperArrowActive)
		{
			// An armed super arrow adds the square of its score to the combo, for example 81 for a
			// 9, on top of the normal 9 added below.
			int superComboScore = targetScore * targetScore;
			comboScore += superComboScore;
			superArrowProgress = 0;
			bonusSuperArrowActive = false;
			superArrowEffect.SetActive(false);
		}
		else
		{
			//check for super arrow bonus
			if (superArrowProgress >= 1f / 4f)
			{
				// The next arrow is made special in ArrowCompleted; the progress only resets once
				// that arrow hits or fails.
				bonusSuperArrowActive = true;
				SoundController.data.playBonusSpecial();
			}
		}

		//================combo score==============
		comboScore += targetScore;
		#region POP TEXT SCORE
		//score popUp
		pop_t_targetScore.color = targetScore > 8 ? colors[0] : targetScore > 6 ? colors[1] : targetScore > 4 ? colors[2] : targetScore > 2 ? colors[3] : colors[4];
		// The first hit after a fail shows the bare score, and later hits show it with a plus
		// sign.
		pop_t_targetScore.text = comboHits > 1 ? "+" + targetScore.ToString("F0") : targetScore.ToString("F0");//(-combo-)+score
		pop_t_targetScore.GetComponent<RectTransform>().anchoredPosition = WorldToCanvasPosition(arrowBlock.position + new Vector3(0, 1f, 0));
		pop_t_targetScore.gameObject.transform.localRotation = Quaternion.Euler(0, 0, -179);
		pop_t_targetScore.gameObject.transform.DOScale(Vector3.one, 0.75f).SetEase(Ease.OutBack);
		pop_t_targetScore.gameObject.transform.DOLocalRotate(Vector3.zero, 0.75f).SetEase(Ease.OutBack);
		// Only the first hit's popup drifts up to (0, 250); later hits show the combo popup
		// instead.
		if (comboHits == 1)
		{
			pop_t_targetScore.gameObject.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 250), 0.8f).SetDelay(0.75f);
		}
		pop_t_targetScore.gameObject.transform.DOScale(Vector3.zero, 0.75f).SetEase(Ease.InBack).SetDelay(1f);

		//combo score popUp
		if (comboHits > 1)
		{
			// Shows the running combo total, not this hit's score.
			pop_t_comboScore.text = "+" + comboScore.ToString();
			pop_t_comboScore.GetComponent<RectTransform>().anchoredPosition = WorldToCanvasPosition(arrowBlock.position + new Vector3(0, -0.5f, 0));
			pop_t_comboScore.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 179);
			pop_t_comboScore.gameObject.transform.DOScale(Vector3.one, 0.75f).SetEase(Ease.OutBack);
			pop_t_comboScore.gameObject.transform.DOLocalRotate(Vector3.zero, 0.75f).SetEase(Ease.OutBack);
			pop_t_comboScore.gameObject.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 250), 0.8f).SetDelay(0.75f);
			pop_t_comboScore.gameObject.transform.DOScale(Vector3.zero, 0.75f).SetEase(Ease.InBack).SetDelay(1f);
		}
		//arrow popUp
		if (arrowBonus > 0)
		{
			// The count changes now, but the text waits for the punch callback 1.3 seconds later
			// so it changes when the popup arrives.
			UpdateArrowsCount(arrowBonus);
			pop_t_arrow.text = "+" + arrowBonus;
			pop_t_arrow.GetComponent<RectTransform>().anchoredPosition = WorldToCanvasPosition(arrowBlock.position - new Vector3(-0.5f, 0f, 0));
			pop_t_arrow.gameObject.transform.DOScale(Vector3.one, 0.75f).SetEase(Ease.OutBack);
			//move to panel text
			pop_t_arrow.gameObject.GetComponent<RectTransform>().DOMove(arrowsCountTxt.GetComponent<RectTransform>().position, 1).SetDelay(0.75f);
			pop_t_arrow.gameObject.transform.DOScale(Vector3.zero, 0.75f).SetEase(Ease.InBack).SetDelay(1f);
			//update arrowsCountTxt after popup arrived
			arrowsCountTxt.gameObject.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0), 0.5f, 1, 1).OnComplete(UpdateArrowsCountTxt).SetDelay(1.3f);

		}
		#endregion
		// AddScore adds the whole running combo each hit, so hits of 5, 7 and 10 without a fail
		// add 5, 12 and 22, which is 39 in all.
		scoreTxt.gameObject.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0), 0.5f, 1, 1).OnComplete(AddScoreTxt).SetDelay(1.3f);
		AddScore(comboScore);

		UpdateUIDot();
		// The target pauses and sinks, and SpawnTarget runs when that tween ends, while
		// ArrowCompleted sets up the next arrow right away.
		targetBlock.GetComponent<Target>().PauseMode();
		targetBlock.transform.DOLocalMoveY(-10, 1f).OnComplete(SpawnTarget).SetEase(Ease.InBack).SetDelay(0.5f);
		ArrowCompleted();
	}

	void Fail()
	{
		// Losing the arrow here may start GameOver before the popup has finished.
		UpdateArrowsCount(-1);

		Transform arrowBlock = GameController.data.shooter.currentArrow.transform.GetChild(0).transform.GetChild(0);
		comboHits = 0;
		comboYellowHits = 0;
		// A miss clears every streak and the combo total, so the next hit scores from zero.
		comboHits_bonusTarget = comboHits_bonusAim = comboScore = 0;

		#region POP TEXT SCORE
		pop_t_arrow.text = "-1";
		pop_t_arrow.GetComponent<RectTransform>().anchoredPosition = WorldToCanvasPosition(arrowBlock.position + new Vector3(0, 0.5f, 0));
		pop_t_arrow.gameObject.transform.DOScale(Vector3.one, 0.75f).SetEase(Ease.OutBack);
		//move to panel text
		pop_t_arrow.gameObject.GetComponent<RectTransform>().DOMove(arrowsCountTxt.GetComponent<RectTransform>().position, 1).SetDelay(0.75f).OnComplete(UpdateArrowsCountTxt);
		pop_t_arrow.gameObject.transform.DOScale(Vector3.zero, 0.75f).SetEase(Ease.InBack).SetDelay(1f);
		#endregion

		// Misses still use up the throws of any active bonus.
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
		// An armed super arrow is lost on a miss, and its progress starts over.
		if (bonusSuperArrowActive)
		{
			superArrowProgress = 0;
			bonusSuperArrowActive = false;
			superArrowEffect.SetActive(false);
		}
		ResetSectors();

		ArrowCompleted();
	}

	void ArrowCompleted()
	{
		// Difficulty must be recomputed first because UpdateSpawnCollider reads it to size the box
		// for the next spawn.
		UpdateDifficulcy();
		// The icon fill starts at 0.75 and is full when progress reaches 0.25; a progress of 0.1
		// fills it to 0.85.
		superArrowIcon.DOFillAmount(0.75f + superArrowProgress, 0.5f);
		UpdateAimDotsNum();
		UpdateSpawnCollider();
		GOscoreTxt.text = score.ToString();
		//spawn new arrow
		if (currentArrowsCount > 0) shooter.SpawnArrow(GetRandomPosInCollider(), 1);
		//pan cam to arrow
		if (bonusSuperArrowActive)
		{
			// Switches to first person and makes the camera follow the new arrow after 2 seconds.
			shooter.fpMode = true;
			StartCoroutine(CameraFollowNextArrow());
			MakeArrowSpecial();
		}
		else if (AdaptiveCamera.instance.specialMode)
		{
			// A camera still in special mode from the last super arrow returns to normal after
			// 0.75 seconds.
			StartCoroutine(CameraToNormalMode());
		}
		else
		{
			AdaptiveCamera.instance.CamFocusArrow();
		}

		UpdateLamps();
	}

	void MakeArrowSpecial()
	{
		// The effect is reparented onto the arrow so that it travels with it.
		superArrowEffect.transform.parent = shooter.currentArrow.transform;
		superArrowEffect.transform.localPosition = Vector3.zero;
		superArrowEffect.SetActive(true);
		shooter.currentArrow.GetComponent<Arrow>().special = true;
	}

	void UpdateUIDot()
	{
		//target dot
		GameObject arrowBlock = GameController.data.shooter.currentArrow.transform.GetChild(0).transform.GetChild(0).gameObject;
		// The dot is moved under the camera target for a moment so that its local position is read
		// relative to it, then scaled by 50 into canvas units (z to x, x to y) and put back.
		GameObject targetDot = arrowBlock.transform.GetChild(0).gameObject;
		targetDot.transform.parent = AdaptiveCamera.instance.target.transform;
		float dotScreenPosZ = targetDot.transform.localPosition.z * 50;
		float dotScreenPosY = targetDot.transform.localPosition.x * 50;
		UIdot.GetComponent<RectTransform>().anchoredPosition = new Vector2(dotScreenPosZ, dotScreenPosY);
		targetDot.transform.parent = arrowBlock.transform;
	}

	void UpdateLamps()
	{
		// Lamps count from 1, so a streak of 2 lights the first two lamps.
		int id = 1;
		foreach (Image lamp in targetLamps)
		{
			if (comboHits_bonusTarget >= id)
			{
				lamp.color = Color.green;
			}
			else
			{
				lamp.color = lampDefColor;
			}
			id++;
		}
		id = 1;
		foreach (Image lamp in aimLamps)
		{
			if (comboHits_bonusAim >= id)
			{
				lamp.color = Color.green;
			}
			else
			{
				lamp.color = lampDefColor;
			}
			id++;
		}
		// Punches the newest lit lamp; the index is the streak minus one and so stays within the
		// lamp array only while the streak does not exceed its length.
		if (comboHits_bonusTarget > 0 && !bonusTargetActive)
		{
			targetLamps[comboHits_bonusTarget - 1].transform.DOPunchScale(Vector3.one, 0.75f, 1, 0);
		}
		if (comboHits_bonusAim > 0 && !bonusAimActive)
		{
			aimLamps[comboHits_bonusAim - 1].transform.DOPunchScale(Vector3.one, 0.75f, 1, 0);
		}
	}

	void SetBonusState(string bonusName, bool on)
	{
		// Unknown names match no case and do nothing.
		switch (bonusName)
		{
			case "targetBonus":
				if (on)
				{
					//ActivateBonus timer
					bonusTargetActive = true;
					bonusTargetImg.gameObject.SetActive(true);
					// Completing running tweens first keeps the looping spin and pulse from
					// stacking when the bonus is switched on again.
					bonusTargetImg.transform.DOKill(true);
					bonusTargetImg.transform.localRotation = Quaternion.identity;
					bonusTargetImg.transform.localScale = Vector3.one;
					bonusTargetImg.transform.DORotate(new Vector3(0, 0, -180), 1).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
					bonusTargetImg.transform.DOScale(new Vector3(0.85f, 0.85f, 1f), 0.75f).SetLoops(-1, LoopType.Yoyo);
					//bonus notification
					pop_t_big_target.transform.DOScale(Vector3.one, 0.75f).SetEase(Ease.OutBack);
					pop_t_big_target.transform.DOScale(Vector3.zero, 0.75f).SetEase(Ease.InBack).SetDelay(1.75f);
					//mark lamps as complete
					foreach (UnityEngine.UI.Image img in targetLamps)
					{
						img.transform.DOScale(Vector3.zero, 0.75f);
					}
				}
				else
				{
					// The streak resets at once, but the flag clears only after SetNormalTarget's
					// half-second wait.
					comboHits_bonusTarget = 0;
					StartCoroutine(SetNormalTarget());
					bonusTargetImg.gameObject.SetActive(false);
					//mark lamps as complete
					foreach (UnityEngine.UI.Image img in targetLamps)
					{
						img.transform.DOScale(Vector3.one, 0.75f);
					}
				}
				break;
			case "aimBonus":
				if (on)
				{
					bonusAimActive = true;
					bonusAimImg.gameObject.SetActive(true);
					bonusAimImg.transform.DOKill(true);
					bonusAimImg.transform.localRotation = Quaternion.identity;
					bonusAimImg.transform.localScale = Vector3.one;
					bonusAimImg.transform.DORotate(new Vector3(0, 0, -180), 1).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
					bonusAimImg.transform.DOScale(new Vector3(0.85f, 0.85f, 1f), 0.75f).SetLoops(-1, LoopType.Yoyo);
					//bonus notification
					pop_t_aim.transform.DOScale(Vector3.one, 0.75f).SetEase(Ease.OutBack);
					pop_t_aim.transform.DOScale(Vector3.zero, 0.75f).SetEase(Ease.InBack).SetDelay(1.75f);
					SoundController.data.playBonusAim();
					//mark lamps as complete
					foreach (UnityEngine.UI.Image img in aimLamps)
					{
						img.transform.DOScale(Vector3.zero, 0.75f);
					}
				}
				else
				{
					bonusAimThrows = comboHits_bonusAim = 0;
					bonusAimActive = false;
					bonusAimImg.gameObject.SetActive(false);
					//mark lamps as complete
					foreach (UnityEngine.UI.Image img in aimLamps)
					{
						img.transform.DOScale(Vector3.one, 0.75f);
					}
				}
				break;
			// Each sector sprite punches in turn, 0.3 seconds apart, and the sectors reset after
			// 1.75 seconds.
			case "sectorBonus":
				for (int i = 0; i <= 4; i++)
				{
					sectorSprites[i].transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0), 0.6f, 2, 1).SetDelay(0.25f + i * 0.3f);
				}
				// Invoke finds the method by name, so this string must match ResetSectors.
				Invoke("ResetSectors", 1.75f);
				GPController.instance.UnlockAchievementMagican();
				Debug.Log("MAGICAN UNLOCKED!");
				SoundController.data.playBonusSector();
				break;
		}
	}

	void HitSectorSprite(Image sprite)
	{
		sprite.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 1), 0.3f, 1, 0.5f);
		sprite.DOFade(1, 0.5f);
	}

	void ResetSectors()
	{
		// Replaces the list with five entries that are not "done" and dims every sprite to a
		// quarter of full alpha.
		Sectors = new List<string> { "white", "black", "blue", "red", "yellow" };
		foreach (Image sprite in sectorSprites)
		{
			sprite.DOFade(0.25f, 0.3f);
		}
	}

	IEnumerator CameraToNormalMode()
	{
		yield return new WaitForSeconds(0.75f);
		shooter.fpMode = false;
		AdaptiveCamera.instance.GoToNormalMode();
	}

	IEnumerator CameraFollowNextArrow()
	{
		yield return new WaitForSeconds(2f);
		AdaptiveCamera.instance.GotoSpecialMode(shooter.currentArrow);
	}

	IEnumerator SetNormalTarget()
	{
		// The target shrinks back to its normal size half a second after the bonus ends.
		yield return new WaitForSeconds(0.5f);
		bonusTargetActive = false;
		target.transform.DOScale(Vector3.one, 1).SetEase(Ease.OutElastic);
		bonusTargetThrows = 0;
	}

	public void AddScore(int score)
	{
		this.score += score;
		// The running total is submitted on every hit, not only at game over.
		GPController.instance.submitScore(this.score);
	}

	public void AddScoreTxt()
	{
		scoreTxt.text = score.ToString();
		// Runs from the punch callback, so the best score is saved only after the score text
		// changes.
		if (score > IO.data.bs_arcade)
		{
			bestScoreTxt.text = score.ToString();
			IO.data.bs_arcade = score;
			IO.data.Save();
			// A first-ever best score (lastRecord of 0) is saved without the record effect.
			if (lastRecord > 0 && !hitRecord)
			{
				HitNewRecord();
			}
		}
	}

	public void HitNewRecord()
	{
		#region GRADIENT CREATE
		VertexGradient gradient = new VertexGradient();
		gradient.topLeft = gradient.topRight = Color.yellow;
		gradient.bottomLeft = gradient.bottomRight = Color.white;
		#endregion
		bestScoreTxt.colorGradient = gradient;
		bestScoreTxt.gameObject.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0), 0.5f, 1, 1);
		SoundController.data.playNewRecord();
		hitRecord = true;
	}

	void UpdateArrowsCount(int bonus)
	{
		currentArrowsCount += bonus;
		// Any count below one, after a change of any size, starts GameOver.
		if (currentArrowsCount < 1)
			StartCoroutine(GameOver());
	}

	void UpdateArrowsCountTxt()
	{
		arrowsCountTxt.text = currentArrowsCount.ToString();
	}

	public void UpdateAimDotsNum()
	{
		// The current arrow's distance is divided by 6 before being passed to the shooter.
		shooter.currentDistance = shooter.currentArrow.GetComponent<Arrow>().distance / 6;
		// One trajectory point normally, ten with the aim bonus or debugAim.
		if (bonusAimActive || debugAim) Shooter.TarjectoryPointsNum = 10; else Shooter.TarjectoryPointsNum = 1;
	}

	public void UpdateSpawnCollider()
	{
		// The box grows by 6 per level while its left edge stays at -5: level 1 gives size 10 and
		// centre 0, and level 3 gives size 22 and centre 6.
		float distanceToTarget = 10 + (difficulcy - 1) * 6;
		Vector3 size = spawnCollider.size; size.x = distanceToTarget;
		spawnCollider.size = size;
		Vector3 center = spawnCollider.center; center.x = (distanceToTarget - 10) / 2;
		spawnCollider.center = center;
	}

	public void ResetData()
	{
		currentArrowsCount = startArrowsCount;
		UpdateArrowsCountTxt();
		// First() needs at least one target lamp.
		lampDefColor = targetLamps.First().color;
		score = 0;
		superArrowIcon.fillAmount = 0.75f;
		shooter.SpawnArrow(GetRandomPosInCollider(), 1);
		AdaptiveCamera.instance.CamFocusArrow();
		StartCoroutine(KostylCamera());
		ResetSectors();
		// A change of zero only checks the count, so a start count below one goes straight to
		// GameOver.
		UpdateArrowsCount(0);
		UpdateAimDotsNum();
		UpdateDifficulcy();
		UpdateSpawnCollider();
		scoreTxt.text = score.ToString();
		// Every popup is hidden by scaling it to zero until a tween shows it.
		pop_t_arrow.gameObject.transform.localScale = pop_t_targetScore.gameObject.transform.localScale = pop_t_comboScore.gameObject.transform.localScale =
	pop_t_big_target.gameObject.transform.localScale = pop_t_aim.gameObject.transform.localScale = Vector3.zero;
		lastRecord = IO.data.bs_arcade;
		bestScoreTxt.text = lastRecord.ToString();

	}

	IEnumerator KostylCamera()
	{
		// The arrow is focused a second time half a second after the reset.
		yield return new WaitForSeconds(0.5f);
		AdaptiveCamera.instance.CamFocusArrow();
	}

	Vector3 GetRandomPosInCollider()
	{
		Vector3 _origin = spawnCollider.gameObject.transform.position;
		_origin.x = spawnCollider.bounds.center.x;
		// Only x and y are randomized, around the object position with the center's x shift set
		// above. z stays at the object's depth.
		Vector3 randomPoint = _origin + new Vector3(Random.Range(-spawnCollider.bounds.size.x / 2, spawnCollider.bounds.size.x / 2), Random.Range(-spawnCollider.bounds.size.y / 2, spawnCollider.bounds.size.y / 2), 0);
		return randomPoint;
	}

	public void SpawnTarget()
	{
		if (debug_target_mode_id > 0)
		{
			targetBlock.GetComponent<Target>().StartArcadeMode(debug_target_mode_id);
		}
		else
		{
			int id;
			// Levels 1 and 2 may repeat a target. From level 3 there are several ids to choose
			// from, so the reroll loop ends.
			if (difficulcy < 3)
			{
				id = GetNewTargetID(difficulcy);
			}
			else
			{//3-5 - no repeat
				do
				{
					id = GetNewTargetID(difficulcy);
				} while (id == lastTargetID);
				lastTargetID = id;
			}
			targetBlock.GetComponent<Target>().StartArcadeMode(id);
		}
		// The bonus growth is applied only on the first spawn after the bonus starts, while no
		// throws have been counted.
		if (bonusTargetActive && bonusTargetThrows == 0)
		{
			target.transform.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 1).SetEase(Ease.OutElastic).SetDelay(0.5f);
			SoundController.data.playBonusTarget();
		}
		SoundController.data.playSpawnTarget();
	}

	public int GetNewTargetID(int difficulcy)
	{
		//getting target by difficulcy
		int id;
		// r falls between 0 and 100. At level 4, an r of 42 passes the 5 and 20 checks and stops
		// at 50, which gives id 3.
		int r = (int)Random.Range(0f, 100f);
		switch (difficulcy)
		{
			case 1:
				id = 1;
				break;
			case 2:
				//2:20% circular; 80% rect\cross
				id = r < 20 ? 1 : 2;
				break;
			case 3:
				//3:10% - circular; 20% - rect\cross; 70% move
				id = r < 10 ? 1 : r < 30 ? 2 : 3;
				break;
			case 4:
				//4:5% circular; 15% rect\cross; 30% move; 50% flip
				id = r < 5 ? 1 : r < 20 ? 2 : r < 50 ? 3 : 4;
				break;
			case 5:
				//5:3% circular; 7% rect\cross; 20% move; 35% flip; 35% half
				id = r < 3 ? 1 : r < 10 ? 2 : r < 30 ? 3 : r < 65 ? 4 : 5;
				break;
			default:
				id = 1;
				break;
		}
		return id;
	}

	public void UpdateDifficulcy()
	{

		if (debug_difficulcy > 0) { difficulcy = debug_difficulcy; return; }

		//should be above 0
		difficulcy = score < 25 ? 1 : score < 150 ? 2 : score < 300 ? 3 : score < 600 ? 4 : 5;
	}

	Vector2 WorldToCanvasPosition(Vector3 position)
	{
		// Viewport coordinates from 0 to 1 are scaled by the canvas size, then shifted by the
		// pivot; the screen centre on a canvas with its pivot at 0.5 maps to (0, 0).
		Vector2 temp = Camera.main.WorldToViewportPoint(position);
		temp.x *= canvasRect.sizeDelta.x;
		temp.y *= canvasRect.sizeDelta.y;

		temp.x -= canvasRect.sizeDelta.x * canvasRect.pivot.x;
		temp.y -= canvasRect.sizeDelta.y * canvasRect.pivot.y;

		return temp;
	}

	IEnumerator GameOver()
	{
		// The 2-second wait lets the last popups finish.
		yield return new WaitForSeconds(2);

		// The ad is offered only on the first game over of a run; the second one completes the
		// game.
		if (rewarded)
		{
			GameController.data.Complete();
		}
		else
		{
			Service.native.LoadRewardedVideoAd();
			rewarded = true;

			RewardDialog.SetActive(true);
			RewardIndicator.sprite = rewardLoading;
			RewardIndicator.transform.DOKill(true);
			RewardIndicator.transform.localRotation = Quaternion.identity;
			RewardIndicator.transform.DORotate(new Vector3(0, 0, -180), 1).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);

		}
	}

	public void EnableRewardPLayButton()
	{
		// Switches the dialog to its ready state: an active button and a still indicator with the
		// ready sprite.
		RewardPlayAdButton.interactable = true;
		RewardPlayAdButton.gameObject.GetComponentInChildren<TextMeshProUGUI>(true).text = "Watch Ad";
		RewardIndicator.transform.DOKill(true);
		RewardIndicator.transform.localRotation = Quaternion.identity;
		RewardIndicator.sprite = rewardReady;
	}

	public void RewardWatched()
	{
		RewardDialog.SetActive(false);
		// The count is at most zero here, so the player goes on with five or fewer arrows, and a
		// new arrow is spawned because ArrowCompleted did not spawn one.
		UpdateArrowsCount(5);
		UpdateArrowsCountTxt();
		shooter.SpawnArrow(GetRandomPosInCollider(), 1);
		AdaptiveCamera.instance.CamFocusArrow();
	}

	public void RewardClosed()
	{
		// Puts the dialog back into its loading state and asks for another ad.
		RewardPlayAdButton.interactable = false;
		RewardPlayAdButton.gameObject.GetComponentInChildren<TextMeshProUGUI>(true).text = "Loading...";
		Service.native.LoadRewardedVideoAd();
		RewardIndicator.sprite = rewardLoading;
		RewardIndicator.transform.DOKill(true);
		RewardIndicator.transform.localRotation = Quaternion.identity;
		RewardIndicator.transform.DORotate(new Vector3(0, 0, -180), 1).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
	}

	public void RewardYes()
	{
		Service.native.ShowRewardedVideoAd();
	}

	public void RewardNo()
	{
		RewardDialog.SetActive(false);
		// Declining closes the dialog and completes the game without another arrow.
		GameController.data.Complete();
	}
}
