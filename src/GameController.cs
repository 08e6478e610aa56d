/*
 * Runs one play session: its State (StartUp, InGame, Paused, Complete), the pause toggle, and the
 * completion flow. Completion reloads the leaderboard, may show the rate prompt, and shows an ad.
 * Settings controls read and write IO.data and save at once. Each scene load shows the next season
 * backdrop in a summer–autumn–winter cycle and starts a looping tutorial hand animation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class GameController : MonoBehaviour {
	public static GameController data;

	public GameObject completePanel;
	public GameObject pausePanel;
    public Shooter shooter;

    public bool isPlaying;
    public State gameState;

	public GameObject RateMeUI;
	public GameObject[] rateStars;

	public GameObject Setting_summer;
	public GameObject Setting_autumn;
	public GameObject Setting_winter;

	public RectTransform tut_hand;
	public Image tut_circle;

	public Slider sensivitySlider;
	public Toggle optimizationToggle;
	public GameObject[] expensiveObjects;

	private void Awake () {
		data = this;
		// 1.5 is the normal game speed here. togglePause and loadMenu restore it, and a pause sets
		// it to 0.
		Time.timeScale = 1.5f;
	}
	// Use this for initialization
	void Start () {

        TutorialAnimation ();
		gameState = State.StartUp;
		pausePanel.SetActive (false);
		completePanel.SetActive (false);
		// BroadcastMessage calls ShowStartPanel on this object and all of its children.
		BroadcastMessage ("ShowStartPanel");
		
		sensivitySlider.value = IO.data.sensivity;
		optimizationToggle.isOn = IO.data.optimization;
		// This only switches the objects off at startup. SwitchOptToggle switches them back on.
		if(optimizationToggle.isOn) {
			foreach (GameObject x in expensiveObjects) {
				x.SetActive(false);
			}
		}

		UpdateSetting();

 	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			togglePause ();			
		}
		// GetKey is true every frame the key is held, so the scene reload is requested on each of
		// those frames.
		if (Input.GetKey(KeyCode.R)) {
			SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		}
	}

	public void UpdateSensivitySlider() {
		IO.data.sensivity = sensivitySlider.value;
		IO.data.Save();
	}

	public void SwitchOptToggle() {
		// Flips the stored flag and mirrors it to the toggle. The expensive objects stay active
		// only while optimization is off.
		optimizationToggle.isOn = IO.data.optimization = !IO.data.optimization;
		IO.data.Save();
		foreach (GameObject x in expensiveObjects) {
			x.SetActive(!optimizationToggle.isOn);
		}
	}

	public void UpdateSetting() {
		Setting_summer.SetActive(false);
		Setting_autumn.SetActive(false);
		Setting_winter.SetActive(false);

		// Advances one season per call. For example, a stored "autumn" shows winter and stores
		// "winter". An unknown stored value leaves all three backdrops hidden and stores nothing.
		string lastSeason = PlayerPrefs.GetString("lastSetting", "none");

		if(lastSeason == "none" || lastSeason == "winter") {
			Setting_summer.SetActive(true);
			PlayerPrefs.SetString("lastSetting", "summer");
		} else if (lastSeason == "summer") {
			Setting_autumn.SetActive(true);
			PlayerPrefs.SetString("lastSetting", "autumn");
		} else if (lastSeason == "autumn") {
			Setting_winter.SetActive(true);
			PlayerPrefs.SetString("lastSetting", "winter");
		}
	}

	public void StartPlay () {
		isPlaying = true;
		gameState = State.InGame;
		// Counts started rounds. Complete saves it and uses it for the rate prompt.
		IO.data.attempt ++;
		Service.native.LoadAd();
	}

	public void Complete () {
		completePanel.SetActive(true);
        isPlaying = false;
        gameState = State.Complete;
		SoundController.data.playGameOver();
		if(GPController.instance != null) {
			GPController.instance.LoadLBData();
		}
		// With rateMePeriod 3, the prompt shows after attempts 3, 6, 9 and so on, until the player
		// answers yes or no.
		if ((IO.data.attempt % IO.data.rateMePeriod == 0) && (!IO.data.rateMeAsked)) {
			ShowRateMeUI();
		}
		Service.native.ShowAd();
		IO.data.Save();
	}


	void OnApplicationFocus(bool focusStatus) {
		// On regaining focus after completion, for example after an ad, the leaderboard is
		// reloaded.
		if(focusStatus && gameState == State.Complete && GPController.instance != null) {
			GPController.instance.LoadLBData();
		}
	}



	public void Restart() {
		SceneManager.LoadScene (SceneManager.GetActiveScene().name);
		// LoadScene finishes on the next frame, so this still reads the build index of the scene
		// being reloaded. Index 4 gets no ad.
		if(SceneManager.GetActiveScene().buildIndex != 4) {
			Service.native.ShowAd();
		}
		
	}
	

	public void togglePause() {
        // Pausing works only from InGame or Paused.
        if (gameState == State.StartUp || gameState == State.Complete)
            return;
        isPlaying = !isPlaying;
		pausePanel.SetActive (!isPlaying);
		Time.timeScale = isPlaying ? 1.5f : 0f;
        gameState = isPlaying ? State.InGame : State.Paused;
	}

    public void loadMenu () {
		Time.timeScale = 1.5f;
        SceneManager.LoadScene("Menu");
    }



	public void TutorialAnimation() {
        // The loop shrinks the hand over 0.5s, then moves it while the circle fills to 0.7 over
        // 2.5s. It then resets scale and fill at once and returns the hand over 0.5s.
        tut_hand.anchoredPosition = new Vector2 (-185f, 0f);
        tut_circle.fillAmount = 0f;
        Sequence tut = DOTween.Sequence ();
        tut.Append (tut_hand.DOScale (new Vector2 (0.75f, 0.75f), 0.5f));
		tut.Append (tut_hand.DOAnchorPos (new Vector2 (-73f, -55f), 2.5f, false));
        tut.Join (tut_circle.DOFillAmount (0.7f, 2.5f));
		tut.Append (tut_hand.DOScale (new Vector2 (1f, 1f), 0.25f));
        tut.Join (tut_circle.DOFillAmount (0f, 0f));
		tut.Append (tut_hand.DOAnchorPos (new Vector2 (-185f, 0f), 0.5f, false));
        tut.SetLoops(-1, LoopType.Restart);
    }



		public void ShowRateMeUI() {
			RateMeUI.SetActive(true);
			//Play Animation
			float delay = 0;
			foreach (GameObject s in rateStars) {
				// Stars punch one after another, starting at 1.5s with 0.25s between them, so the
				// third star starts at 2.0s.
				s.transform.DOPunchScale (new Vector3(0.5f, 0.5f), 0.5f, 1, 1f).SetDelay(1.5f + delay);
				delay += 0.25f;
			}
		}

	public void rateMeNo() {
		RateMeUI.SetActive(false);
		IO.data.rateMeAsked = true;
		IO.data.Save();
	}

	public void rateMeYes() {
		RateMeUI.SetActive(false);
		IO.data.rateMeAsked = true;
		IO.data.Save();
		Application.OpenURL("market://details?id=" + Application.identifier);
	}

	public void rateMeLater() {
		// The flag stays unset, so the prompt returns at the next multiple of rateMePeriod.
		RateMeUI.SetActive(false);
	}

	public enum State {
		InGame,
		Paused,
		Complete,
		StartUp
	}
}
