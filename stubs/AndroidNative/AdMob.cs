// Stand-in of the Android plug-in's AdMob controller (plug-in stand-in; see README): prints each request, answers on the next frame
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidAdMobController : MonoBehaviour {
	public event Action OnInterstitialLoaded, OnInterstitialOpened, OnRewardedVideoLoaded, OnRewardedVideoAdClosed;
	public event Action<string, int> OnRewarded;

	string appId, interstitialId, rewardedId;
	readonly List<string> testDevices = new List<string>();

	public void Init(string id) { appId = id; Engine.Log("[AdMob] Init " + id); }
	public void AddTestDevice(string id) { testDevices.Add(id); Engine.Log("[AdMob] AddTestDevice " + id); }
	public void SetInterstisialsUnitID(string id) { interstitialId = id; Engine.Log("[AdMob] SetInterstisialsUnitID " + id); }
	public void SetRewardedVideoAdUnitID(string id) { rewardedId = id; Engine.Log("[AdMob] SetRewardedVideoAdUnitID " + id); }

	/// <summary>
	/// Each load or show answers with success a frame later and no ad appears, while AdMob loads
	/// over the network and can fail.
	/// </summary>
	public void LoadInterstitialAd() {
		Engine.Log("[AdMob] LoadInterstitialAd");
		NativeQueue.Later(() => OnInterstitialLoaded?.Invoke());
	}

	public void ShowInterstitialAd() {
		Engine.Log("[AdMob] ShowInterstitialAd");
		NativeQueue.Later(() => OnInterstitialOpened?.Invoke());
	}

	public void LoadRewardedVideo() {
		Engine.Log("[AdMob] LoadRewardedVideo");
		NativeQueue.Later(() => OnRewardedVideoLoaded?.Invoke());
	}

	public void ShowRewardedVideo() {
		Engine.Log("[AdMob] ShowRewardedVideo");
		NativeQueue.Later(() => {
			OnRewarded?.Invoke("reward", 1);
			OnRewardedVideoAdClosed?.Invoke();
		});
	}
}
