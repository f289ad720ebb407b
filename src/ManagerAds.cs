/*
 * Wraps the Appodeal SDK for interstitials and rewarded videos, gating them on the user's ad flag
 * and two cooldown timers. One instance is kept in a static field; it starts the cross-promotion
 * timer and initializes Appodeal with itself as the listener. LoadGame routes scene loading
 * through an interstitial by storing the load as a callback that runs either at once or when the
 * ad closes. A finished rewarded video adds coins and reports analytics.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Analytics;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

public class ManagerAds : MonoBehaviour, IInterstitialAdListener, IRewardedVideoAdListener
{
    public static string PLACEMENT_MENU = "main_menu";

    public static string PLACEMENT_BEFORE_GAME = "before_game";

    public static float lastAdTime = 0;

    /// <summary>
    /// True when the interstitial cooldown has elapsed; it starts true so the first interstitial
    /// can show without waiting.
    /// </summary>
    private static bool interstitialTimeOut = true;

    public static ManagerAds instance;

    [Header("General Configuration")]
    private bool adsEnabled;
    public float interstitialTime = 0f;
    public float crossPromotionTime = 0f;

    [Header("Appodeal")]
    public string AndroidAppodealAppKey;
    public string iOSAppodealAppKey;
    public int videoReward = 100;

    //Private vars
    private static bool crossPromotionTimeOut = false;

    public MoreAppsButton moreApps;

	/// <summary>
	/// The pending scene load; it is static, so a later LoadGame replaces one still waiting for an
	/// ad to close.
	/// </summary>
	private static Action adCallback = null;

	#region LIFE_CYCLE

	void Awake()
	{
        Debug.Log("ManagerAds: pre awake");
		// Keeps the first instance and destroys later ones along with their game object; static
		// methods reach the kept one through instance.
		if (instance != null)
		{
            Debug.Log("ManagerAds: post awake (destroy)");
			Destroy(gameObject);
			return;
		}
		else {
			instance = this;
		}
        Debug.Log("ManagerAds: post awake");
	}

	void Start()
	{
        Debug.Log("ManagerAds: pre start");

        StartCoroutine(CrossPromotionTimer());

        Debug.Log("Init Appodeal start");

        Appodeal.setTesting(false);
        // Registers this object for both callback kinds before initializing, so events from the
        // first loads reach it.
        Appodeal.setInterstitialCallbacks(this);
        Appodeal.setRewardedVideoCallbacks(this);
        Appodeal.disableLocationPermissionCheck();
        Appodeal.initialize(AndroidAppodealAppKey, Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO, true);


        Debug.Log("Init Appodeal end");

        Debug.Log("ManagerAds: post start");
    }
	#endregion

	#region APPODEAL
	public void AppodealRewarded() {
        Debug.Log(Appodeal.show (Appodeal.REWARDED_VIDEO));
    }

    public void AppodealInterstitial() {
        Debug.Log(Appodeal.show (Appodeal.INTERSTITIAL));
    }
    #endregion

    #region TIMERS
    /// <summary>
    /// Blocks interstitials for interstitialTime seconds; with the default of 0, they are ready
    /// again almost at once.
    /// </summary>
    public IEnumerator InterstitialTimer()
    {
        interstitialTimeOut = false;
        yield return new WaitForSeconds(interstitialTime);
        interstitialTimeOut = true;
        Debug.LogWarning("Interstitial READY!");
    }


    /// <summary>
    /// Started from Start, and again by OpenMenu after each banner; until it finishes, OpenMenu
    /// shows no banner.
    /// </summary>
    public IEnumerator CrossPromotionTimer()
    {
        crossPromotionTimeOut = false;
        yield return new WaitForSeconds(crossPromotionTime);
        crossPromotionTimeOut = true;
        Debug.LogWarning("Cross Promotion READY!");
    }
    #endregion

    public static void OpenMenu()
    {
        Debug.LogWarning("ManagerAds: Open menu");
        moreAppsButtonActive(true);

        print("ManagerUser.UserInfo.Advertisment: " + ManagerUser.UserInfo.Advertisment);
        
        if (!ManagerUser.UserInfo.Advertisment)
            return;

        print("Not returned");

        // The banner shows at most once per crossPromotionTime, since showing it restarts the
        // timer; this needs a kept instance with moreApps assigned.
        if (crossPromotionTimeOut)
        {
            Debug.LogWarning("SHOW CROSS PROMOTION");
            instance.moreApps.ShowBanner();
            instance.StartCoroutine(instance.CrossPromotionTimer());
        }
    }

    public static bool IsInterstitialReady()
    {
        // All three must hold: ads on, cooldown over and an interstitial loaded.
        return ManagerUser.UserInfo.Advertisment && interstitialTimeOut && Appodeal.isLoaded (Appodeal.INTERSTITIAL);
    }

    public static bool ShowInterstitial(string placement = "default")
    {
        if (!ManagerUser.UserInfo.Advertisment)
            return false;
        
        //Analytics
        AnalyticsEvent.AdStart(false);

        //Appodeal
        Debug.Log("Gonna show Appodeal interstitial");
        bool shown = Appodeal.show (Appodeal.INTERSTITIAL, placement);
        Debug.Log(shown);

        // The cooldown restarts even when show returns false.
        instance.StartCoroutine(instance.InterstitialTimer());

        return shown;
    }

    public static bool IsRewardedVideoReady()
    {
        // Rewarded videos ignore the ad flag, so they stay available after ads are turned off.
        return Appodeal.isLoaded (Appodeal.REWARDED_VIDEO);
    }

    public static bool ShowRewardedVideo()
    {
        AnalyticsEvent.AdStart(true);

        //Appodeal
        return Appodeal.show (Appodeal.REWARDED_VIDEO);
    }

    public static void moreAppsButtonActive(bool b)
    {
		if (instance != null) {
			instance.moreApps.ShowButton (b);
		}
    }
    public static void LoadGame(string sceneName)
    {
        Debug.Log("LoadGame: " + sceneName);

        // Define callback and action
        adCallback = () => {
            loadGame(sceneName);
        };

        moreAppsButtonActive(false);

        // IsInterstitialReady already checks the ad flag; on every path, the load runs once,
        // either now or from onInterstitialClosed.
        if (ManagerUser.UserInfo.Advertisment && IsInterstitialReady())
        {
            // No close callback comes when the ad is not shown, so the scene loads now.
            if (!ShowInterstitial(PLACEMENT_BEFORE_GAME))
            {
                adCallback();
                adCallback = null;
            }
        } else
        {
            Debug.Log("Interstitial is not ready yet");
            print("ManagerUser.UserInfo.Advertisment: " + ManagerUser.UserInfo.Advertisment);
            print("ManagerAds.IsInterstitialReady(): " + IsInterstitialReady());

            // The callback was set just above, so this branch loads right away.
            if (adCallback != null)
            {
                adCallback();
                adCallback = null;
            }
        }
    }

    private static void loadGame(string sceneName)
    {
        Debug.Log("Loading: " + sceneName);
        Singleton<Transition>.Instance.GoToScene(sceneName);

        // Saving follows the call that starts the scene change.
        ManagerUser.DataSave();
    }

    #region INTERSTITIAL
    public void onInterstitialLoaded(bool isPrecache)
    {
        Debug.Log("Interstitial loaded");
    }

    public void onInterstitialFailedToLoad()
    {
        Debug.Log("Interstitial failed");
    }

    public void onInterstitialShown()
    {
        Debug.Log("Interstitial opened");
    }

    /// <summary>
    /// Runs the load stored by LoadGame and clears it, so a later close with nothing pending does
    /// nothing.
    /// </summary>
    public void onInterstitialClosed()
    {
        Debug.Log("Interstitial closed");

        AnalyticsEvent.AdComplete(false);
        if (adCallback != null)
        {
            adCallback();
            adCallback = null;
        }
    }

    public void onInterstitialClicked()
    {
        Debug.Log("Interstitial clicked");
    }

    public void onInterstitialExpired()
    {
        Debug.Log("Interstitial expired");
    }
#endregion

    #region REWARDED_VIDEO
    public void onRewardedVideoLoaded(bool precache)
    {
        Debug.Log("Video loaded");
    }

    public void onRewardedVideoFailedToLoad()
    {
        Debug.Log("Video failed");
    }

    public void onRewardedVideoShown()
    {
        Debug.Log("Video shown");
    }

    public void onRewardedVideoClosed(bool finished)
    {
        Debug.Log("Video closed, finished: " + finished);
    }

    public void onRewardedVideoFinished(double amount, string name)
    {
        // The SDK's amount is not used; the reward is always the inspector's videoReward.
        Debug.Log("Reward: " + videoReward + " - Name: " + name);

        GetReward();
        AnalyticsEvent.AdComplete(true);
    }

    public void onRewardedVideoExpired()
    {
        Debug.Log("Rewarded video expired");
    }
#endregion

    /// <summary>
    /// Shows the points on the wallet, then adds them to money, where the maximum caps them: with a
    /// maximum of 99 and 10 coins held, a reward of 100 leaves 99.
    /// </summary>
    void GetReward()
    {
        Wallet.instance.ScorePoints(videoReward, 0.0f);

        Debug.Log("Reward gained: " + videoReward);
        ManagerMoney.Add(videoReward);

        AnalyticsEvent.ItemAcquired (AcquisitionType.Soft, "Store", videoReward, "rewardedVideo", "idk_dude");
    }
}
