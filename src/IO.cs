/*
 * Keeps player settings and statistics in public fields on a singleton that survives scene loads,
 * mirrored as JSON in gameData.dat under persistentDataPath. Load copies the file into the fields
 * and falls back to Clear, which writes defaults and loads them back. Save writes the fields out,
 * and other classes change fields through IO.data and then call Save.
 */
using System;
using UnityEngine;
using System.IO;
using DG.Tweening;

public class IO : MonoBehaviour {
	public static IO data;

	#region Variables

	public float sensivity;
	public float music_volume;
	public float sound_volume;
	public bool optimization;
	public bool rateMeAsked;
	/// <summary>
	/// Neither ruLang nor rateMePeriod is in DataFile, so they are never written to the file.
	/// rateMePeriod keeps its serialized value.
	/// </summary>
	public bool ruLang;
	public int bs_arcade;
	public int bs_time;
	public int bs_distance;

	public int attempt;
	public int numLaunch;

	public int rateMePeriod = 3;

	#endregion



	// Use this for initialization
	private void Awake() {

		// Load runs before the singleton check, so a duplicate instance also reads the file before
		// it destroys itself.
		Load();

		if (data == null) {
			DontDestroyOnLoad (gameObject);
			data = this;
			// Only the first instance increments this. The new count reaches the file at the next
			// Save.
			numLaunch ++;
			// GPController.instance may still be null here, depending on which Awake runs first.
			if(GPController.instance) {
				GPController.instance.ConnectPlayServiceAtAppLaunch();
			}

		} else if (data != this) {
			Destroy (gameObject);
		}
	
	}

	private void OnApplicationQuit() {
		Save ();
	}
	

	public void Save() {
		DataFile data = new DataFile ();

		data.sensivity = sensivity;
		data.music_volume = music_volume;
		data.sound_volume = sound_volume;

		data.optimization = optimization;
		data.rateMeAsked = rateMeAsked;

		data.bs_arcade = bs_arcade;
		data.bs_time = bs_time;
		data.bs_distance = bs_distance;

		data.attempt = attempt;
		data.numLaunch = numLaunch;

		// Rewrites the whole file from the current fields each time.
		File.WriteAllText (Application.persistentDataPath + "/gameData.dat", JsonUtility.ToJson (data));
	}

	public void Load() {
		try{
			if (File.Exists (Application.persistentDataPath + "/gameData.dat")) {
				string json = File.ReadAllText (Application.persistentDataPath + "/gameData.dat");
				DataFile data = JsonUtility.FromJson<DataFile> (json);

				sensivity = data.sensivity;
				music_volume = data.music_volume;
				sound_volume = data.sound_volume;

				optimization = data.optimization;
				rateMeAsked = data.rateMeAsked;

				bs_arcade = data.bs_arcade;
				bs_time = data.bs_time;
				bs_distance = data.bs_distance;

				attempt = data.attempt;
				numLaunch = data.numLaunch;
			} else {
				Clear();
			}
		}catch (Exception e){
			// Any read or parse error resets the file to defaults, so all stored values are lost.
			Debug.Log(e.Message);
			Clear();
		}
	}

	public void Clear () {
		DataFile data = new DataFile ();

		data.sensivity = 1.0f;
		data.music_volume = 1.0f;
		data.sound_volume = 1.0f;
		data.optimization = false;
		data.rateMeAsked = false;

		data.bs_arcade = 0;
		data.bs_time = 0;
		data.bs_distance = 0;

		data.attempt = 0;
		data.numLaunch = 0;

		File.WriteAllText (Application.persistentDataPath + "/gameData.dat", JsonUtility.ToJson (data));
		// Reloads so the fields match the defaults just written: sensitivity and volumes at 1,
		// everything else zero or false.
		Load();
	}

	[Serializable]
	public class DataFile {
		public float sensivity;
		public float music_volume;
		public float sound_volume;
		public bool optimization;
		public bool rateMeAsked;


		public int bs_arcade;
		public int bs_distance;
		public int bs_time;
		public int attempt;

		public int numLaunch;
	}
}
