/*
 * Debug actions on an object that survives scene loads. They toggle a panel, wipe PlayerPrefs and
 * IO data, reload the active scene, and forward calls to the game, leaderboard and camera
 * singletons only when those exist.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DebugController : MonoBehaviour {

	public GameObject Panel;

	void Awake () {
		DontDestroyOnLoad(this.gameObject);
	}

	public void D_SwitchPanel() {
		Panel.SetActive(!Panel.activeInHierarchy);
	}

	public void D_ClearData() {
		PlayerPrefs.DeleteAll();
		IO.data.Clear();
	}

	public void D_ReloadScene() {
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	public void D_UpdateLevelSetting() {
		if(GameController.data != null) {
			GameController.data.UpdateSetting();
		}
	}

	public void D_FireComplete() {
		if(GameController.data != null) {
			GameController.data.Complete();
		}
	}

	public void D_ShowRateMeUI() {
		if(GameController.data != null) {
			GameController.data.ShowRateMeUI();
		}
	}

	public void D_ResetLBData() {
		if(GPController.instance != null) {
			GPController.instance.ResetBoard();
		}
	}

	public void D_ResetAchievements() {
		if(GPController.instance != null) {
			GPController.instance.ResetAllAchievements();
		}
	}


	public void D_RotateCamera() {
		if(AdaptiveCamera.instance != null) {
			AdaptiveCamera.instance.SwitchCameraView();
		}
	}

	/// <summary>
	/// Destroying the object removes the persistent debug UI until it is created again.
	/// </summary>
	public void D_CloseDubugUI() {
		Destroy(gameObject);
	}
}
