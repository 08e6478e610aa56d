/*
 * Keeps one object alive across scene loads that sets up the AdMob controller and decides when ads
 * load and show. Awake keeps the first instance and keeps the screen awake. Start registers the ad
 * unit IDs and callbacks, then fetches adPeriod from a server. LoadAd and ShowAd act only when the
 * attempt count is a multiple of adPeriod. Rewarded-video callbacks are passed on to the
 * ControllerArcade on GameController.data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SA.Common.Pattern;
using DG.Tweening;
public class Service : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run; later copies destroy themselves.
    /// </summary>
    public static Service native; 

    private string AppIdentifier = "ca-app-pub-0000000000000000~0000000000";
    private string AdUnitID = "ca-app-pub-0000000000000000/0000000000";
    private string RewardUnitID = "ca-app-pub-0000000000000000/0000000001";

    private bool IsInterstisialsAdReady;
    private bool IsRewardedAdReady;

    /// <summary>
    /// Stays 0 until the server replies, and 0 turns interstitials off; with 3, attempts 3, 6, 9
    /// qualify.
    /// </summary>
    public int adPeriod;

    void Awake()
    {
        if(native == null)
        {
            DontDestroyOnLoad(gameObject);
            native = this;
        }
        else if(native != this)
        {
            // Destroy is deferred, so the rest of Awake still runs on the duplicate.
            Destroy(gameObject);
        }
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Singleton<ImmersiveMode>.Instance.EnableImmersiveMode();

    }
    void Start()
    {

        initAdmob();
    }
    void initAdmob()
    {
        Singleton<AndroidAdMobController>.Instance.Init(AppIdentifier);
        Singleton<AndroidAdMobController>.Instance.AddTestDevice("TEST_DEVICE_ID_1");
        Singleton<AndroidAdMobController>.Instance.AddTestDevice("TEST_DEVICE_ID_2");
        Singleton<AndroidAdMobController>.Instance.SetInterstisialsUnitID(AdUnitID);
        Singleton<AndroidAdMobController>.Instance.SetRewardedVideoAdUnitID(RewardUnitID);
        Singleton<AndroidAdMobController>.Instance.OnInterstitialLoaded += OnInterstisialsLoaded;
        Singleton<AndroidAdMobController>.Instance.OnInterstitialOpened += OnInterstisialsOpen;
        Singleton<AndroidAdMobController>.Instance.OnRewardedVideoLoaded += OnRewardedVideoLoaded;
        Singleton<AndroidAdMobController>.Instance.OnRewardedVideoAdClosed += OnRewardedVideoAdClosed;
        Singleton<AndroidAdMobController>.Instance.OnRewarded += OnRewarded;
        // Started by name, so renaming GetAdPeriod silently breaks this call.
        StartCoroutine("GetAdPeriod");
       }

    IEnumerator GetAdPeriod()
    {
        WWWForm form = new WWWForm();
        form.AddField("game", "archerysniper");
        WWW www = new WWW("http://www.lorlevia.com/rpc/ads.php", form);

        yield return www;
        // On failure adPeriod keeps its current value, so interstitials stay off.
        if (www.error != null && www.error.ToString() != string.Empty)
        {
            print(www.error.ToString());
            yield break;
        }
        else
        {
            // The body must be plain integer text, such as "4".
            adPeriod = int.Parse(www.text);
        }
    }

    public void LoadAd()
    {
        // The zero check runs first so the modulo never divides by zero; with attempt 8 and period
        // 4 the remainder is 0 and it goes on, with attempt 7 it returns.
        if (adPeriod == 0 || IO.data.attempt % adPeriod != 0)
            return;

        // Skips the request when a loaded ad is still unshown.
        if (!IsInterstisialsAdReady)
            Singleton<AndroidAdMobController>.Instance.LoadInterstitialAd();
    }

    public void ShowAd()
    {
        Debug.Log("ShowAd: adperiod is " + adPeriod + ", currentPer is" + (adPeriod == 0 ? 0 : IO.data.attempt % adPeriod).ToString() + "Is ad ready "+IsInterstisialsAdReady);

        if (adPeriod == 0 || IO.data.attempt % adPeriod != 0)
            return;

        // Shows only after OnInterstisialsLoaded has fired.
        if (IsInterstisialsAdReady)
            Singleton<AndroidAdMobController>.Instance.ShowInterstitialAd();
    }

    void OnInterstisialsLoaded()
    {
        IsInterstisialsAdReady = true;
    }

    void OnInterstisialsOpen()
    {
        // Cleared on open so the next qualifying attempt loads a fresh ad.
        IsInterstisialsAdReady = false;
    }

    

    public void LoadRewardedVideoAd()
    {
        Singleton<AndroidAdMobController>.Instance.LoadRewardedVideo();
    }

    public void ShowRewardedVideoAd()
    {
        Singleton<AndroidAdMobController>.Instance.ShowRewardedVideo();
    }

    void OnRewardedVideoAdClosed()
    {
        Debug.Log("OnRewardedVideoAdClosed");
        // Looks up ControllerArcade on each callback, so GameController.data must exist by then.
        GameController.data.gameObject.GetComponent<ControllerArcade>().RewardClosed();
        IsRewardedAdReady = false;
    }

    void OnRewardedVideoLoaded()
    {
        IsRewardedAdReady = true;
        GameController.data.gameObject.GetComponent<ControllerArcade>().EnableRewardPLayButton();
    }

    void OnRewarded(string rewardType, int rewardAmount)
    {
        IsRewardedAdReady = false;
        GameController.data.gameObject.GetComponent<ControllerArcade>().RewardWatched();
        Debug.Log("OnRewarded");
    }



}
