/*
 * Runs the main menu. It exposes itself through the static data field and copies sensitivity and
 * optimization from IO.data into the UI. Each change is written back and saved. Escape quits the
 * app, and a quick run of SecretTap calls turns on a persistent tester flag and the debug canvas.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuController : MonoBehaviour {

	public GameObject panelSettings;

	public static MenuController data;

	public Slider sensivitySlider;

	public Toggle optimizationToggle;

	public GameObject DebugCanvas;

	private float secretTimer;

	private int secretTaps = 0;

	private void Start() {
		data = this; 
		panelSettings.SetActive( false );
		sensivitySlider.value = IO.data.sensivity;
		optimizationToggle.isOn = IO.data.optimization;
		if ( PlayerPrefs.GetInt( "tester" , 0 ) == 1 )
		{
			DebugCanvas.SetActive( true );
		}
	}

	public void UpdateSensivitySlider()
	{
		IO.data.sensivity = sensivitySlider.value;
		IO.data.Save(); 
	}

	public void SwitchOptToggle() {
		optimizationToggle.isOn = IO.data.optimization = !IO.data.optimization;
		IO.data.Save(); 
	}

	void Update()
	{
		if ( Input.GetKeyDown( KeyCode.Escape ) )
		{
            Application.Quit();
		}

		// The timer runs only while taps are pending; a gap over half a second resets the count.
		if (secretTaps > 0)
		{
			secretTimer+=Time.deltaTime;
			if ( secretTimer > .5f ){
				secretTaps = 0;
			}
		}
	}

	public void SecretTap()
	{	
		secretTimer = 0;
		secretTaps++;
		// The flag needs 21 taps, each under 0.5 s after the one before; the 21st makes secretTaps
		// 21, which is greater than 20.
		if (secretTaps > 20)
		{
			PlayerPrefs.SetInt( "tester" , 1 );
			DebugCanvas.SetActive( true );
		}
	}

	public void StartGame( string scene )	{
		SceneManager.LoadSceneAsync( scene );
	}

	public void switchSettings() {
		// Because activeInHierarchy is read, a panel under an inactive parent counts as off and
		// gets activated.
		panelSettings.SetActive( !panelSettings.activeInHierarchy );
	}

	public void OpenUrl( string url ) {
		Application.OpenURL( url );
	}

	public void ShareCommon() {
		AndroidSocialGate.StartShareIntent( "I reccomend", "I recommend this awesome game! https://play.google.com/store/apps/details?id=" + Application.identifier, string.Empty );
	}

	public void RateGame() {
		Application.OpenURL( "market://details?id=" + Application.identifier );
	}
}
