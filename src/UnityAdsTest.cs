using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class UnityAdsTest : MonoBehaviour
{
    public static string iosGameId = "YOUR_ADMOB_IOS_APP_ID";
    public static string iosInterstitial = "YOUR_ADMOB_IOS_INTERSTITIAL_UNIT_ID";
    public static string iosRewarded = "YOUR_ADMOB_IOS_REWARDED_UNIT_ID";

    public static string androidGameId = "YOUR_ADMOB_ANDROID_APP_ID";
    public static string androidInterstitial = "YOUR_ADMOB_ANDROID_INTERSTITIAL_UNIT_ID";
    public static string androidRewarded = "YOUR_ADMOB_ANDROID_REWARDED_UNIT_ID";


    public enum ADPRIORITY
    {
        NONE,
        UNITY_ADS,
        ADMOB
    }
    public ADPRIORITY AdPriority;

    public string SettingWebPath = string.Empty;
    public string UnityIosGameId = "YOUR_UNITY_IOS_GAME_ID";
    public string UnityAndroidGameId = "YOUR_UNITY_ANDROID_GAME_ID";

    public static RewardBasedVideoAd rewardBasedVideo;
    public static InterstitialAd interstitialBasedVideo;
    protected string gameId;

    public static UnityAdsTest AdsInstance;

    public GameObject FenvilinAds;

    public UnityAdsTest()
    {

    }

    public void Awake()
    {
        AdsInstance = this;
        LoadSettings();
    }

    public void LoadSettings()
    {
        if (!string.IsNullOrEmpty(SettingWebPath))
        {
            StartCoroutine(LoadSettingsEnumerator());
        }
    }
    
    IEnumerator LoadSettingsEnumerator()
    {
        WWW www = new WWW(SettingWebPath);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            AdPriority = (ADPRIORITY)int.Parse(www.text);
        }
        www.Dispose();
    }

    void Start()
    {
        UnityInitAds();
        ADMOBInitAds();
    }

    void OnDestroy()
    {
        ADMOBDestroyAll();
    }

    #region ADMOB
    private void ADMOBInitAds()
    {
#if UNITY_ANDROID
        gameId = androidGameId;
#elif UNITY_IOS
        gameId = iosGameId;
#endif
        MobileAds.SetiOSAppPauseOnBackground(true);

        MobileAds.Initialize(gameId);
        ADMOBPrepareRewarded();
        ADMOBRequestInterstitialVideo(false);
        ADMOBRequestRewardBasedVideo(false);
    }

    void ADMOBDestroyAll()
    {
        if(rewardBasedVideo!=null)
        {
            rewardBasedVideo.OnAdLoaded -= ADMOBHandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad -= ADMOBHandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdOpening -= ADMOBHandleRewardBasedVideoOpened;
            rewardBasedVideo.OnAdStarted -= ADMOBHandleRewardBasedVideoStarted;
            rewardBasedVideo.OnAdRewarded -= ADMOBHandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed -= ADMOBHandleRewardBasedVideoClosed;
            rewardBasedVideo.OnAdLeavingApplication -= ADMOBHandleRewardBasedVideoLeftApplication;
	    }
        
        if(interstitialBasedVideo!=null)
        {
            DestroyInterstitial();
        }

    }

    protected static void ADMOBPrepareRewarded()
    {
        // Get singleton reward based video ad reference.
        rewardBasedVideo = RewardBasedVideoAd.Instance;

        // RewardBasedVideoAd is a singleton, so handlers should only be registered once.
        rewardBasedVideo.OnAdLoaded += ADMOBHandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad += ADMOBHandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening += ADMOBHandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted += ADMOBHandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdRewarded += ADMOBHandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += ADMOBHandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication += ADMOBHandleRewardBasedVideoLeftApplication;
    }

    protected static void ADMOBShowAd()
    {
        GameSetup gameSetup = GameObject.FindObjectOfType<GameSetup>();

        if (interstitialBasedVideo == null)
        {
            ADMOBRequestInterstitialVideo();
        }

        if (gameSetup!=null&&gameSetup.data.Settings.advertismentActivate && interstitialBasedVideo != null && interstitialBasedVideo.IsLoaded())
        {
            Singletons.LogEvent("ADS ADMOB", "Show Ad Type", "Normal");
            interstitialBasedVideo.Show();
        }
    }

    protected static void ADMOBShowRewardedAd()
    {
        GameSetup gameSetup = GameObject.FindObjectOfType<GameSetup>();

        if (rewardBasedVideo == null)
        {
            ADMOBPrepareRewarded();
        }

        if (gameSetup != null && rewardBasedVideo != null && rewardBasedVideo.IsLoaded())
        {
            Singletons.LogEvent("ADS ADMOB", "Show Ad Type", "Rewarded");
            rewardBasedVideo.Show();
        }
    }


    public IEnumerator ADMOBRequestInterstitialVideoEnum()
    {
        yield return new WaitForSeconds(5f);
        ADMOBRequestInterstitialVideo();
    }

    public static void ADMOBRequestInterstitialVideo(bool fail = false)
    {
        DestroyInterstitial();

        if (Application.internetReachability == NetworkReachability.NotReachable || fail)
        {
            AdsInstance.StartCoroutine(AdsInstance.ADMOBRequestInterstitialVideoEnum());
            return;
        }

#if UNITY_ANDROID
        string adUnitId = androidInterstitial;
#elif UNITY_IPHONE
        string adUnitId = iosInterstitial;
#else
        string adUnitId = "unexpected_platform";
#endif

		// Initialize an InterstitialAd.
		interstitialBasedVideo = new InterstitialAd(adUnitId);
        interstitialBasedVideo.OnAdLoaded += ADMOBInterstitial_OnAdLoaded;
        interstitialBasedVideo.OnAdClosed += ADMOBInterstitial_OnAdClosed;
        interstitialBasedVideo.OnAdFailedToLoad += ADMOBInterstitialBasedVideo_OnAdFailedToLoad;
        interstitialBasedVideo.OnAdLeavingApplication += ADMOBInterstitialBasedVideo_OnAdLeavingApplication;
        interstitialBasedVideo.OnAdOpening += ADMOBInterstitialBasedVideo_OnAdOpening;

        // Create an ad request.
        AdRequest request = new AdRequest.Builder().AddTestDevice("YOUR_TEST_DEVICE_ID").Build();

        // Load the interstitial with the request.
        interstitialBasedVideo.LoadAd(request);

    }

    static void ADMOBInterstitialBasedVideo_OnAdOpening(object sender, EventArgs e)
    {
        Singletons.LogEvent("ADS_ADMOB", "Interstitial", "Opened");
        print("InterstitialBasedVideo_OnAdOpening event received");
    }

    static void ADMOBInterstitialBasedVideo_OnAdLeavingApplication(object sender, EventArgs e)
    {
        Singletons.LogEvent("ADS_DMOB", "Interstitial", "LeavingApplication");
        print("InterstitialBasedVideo_OnAdLeavingApplication event received");
    }

    static void ADMOBInterstitialBasedVideo_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        Singletons.LogEvent("ADS_DMOB", "Interstitial", "Failed by Reason:" + e.Message);
        print("InterstitialBasedVideo_OnAdFailedToLoad event received");
        DestroyInterstitial();

        ADMOBRequestInterstitialVideo(true);
    }

    static void ADMOBInterstitial_OnAdLoaded(object sender, EventArgs e)
    {
        Singletons.LogEvent("ADS_DMOB", "Interstitial", "Loaded");
        print("InterstitialVideoLoaded event received");
    }

    static void ADMOBInterstitial_OnAdClosed(object sender, EventArgs e)
    {
        Singletons.LogEvent("ADS_DMOB", "Interstitial", "Closed");
        print("InterstitialVideoLoaded event closed");
        
        ADMOBRequestInterstitialVideo();
    }



    public static void DestroyInterstitial()
    {
        if (interstitialBasedVideo != null)
        {
            interstitialBasedVideo.OnAdLoaded -= ADMOBInterstitial_OnAdLoaded;
            interstitialBasedVideo.OnAdFailedToLoad -= ADMOBInterstitialBasedVideo_OnAdFailedToLoad;
            interstitialBasedVideo.OnAdLeavingApplication -= ADMOBInterstitialBasedVideo_OnAdLeavingApplication;
            interstitialBasedVideo.OnAdOpening -= ADMOBInterstitialBasedVideo_OnAdOpening;
            interstitialBasedVideo.OnAdClosed -= ADMOBInterstitial_OnAdClosed;

            interstitialBasedVideo.Destroy();
        }

        interstitialBasedVideo = null;
    }


    public IEnumerator ADMOBRequestRewardBasedVideoEnum()
    {
        yield return new WaitForSeconds(5f);
        ADMOBRequestRewardBasedVideo();
    }

    public static void ADMOBRequestRewardBasedVideo(bool fail = false)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable || fail)
        {
            AdsInstance.StartCoroutine(AdsInstance.ADMOBRequestRewardBasedVideoEnum());
            return;
        }

#if UNITY_ANDROID
        string adUnitId = androidRewarded;
#elif UNITY_IPHONE
        string adUnitId = iosRewarded;
#else
        string adUnitId = "unexpected_platform";
#endif

        // Create an ad request.
        AdRequest request = new AdRequest.Builder().AddTestDevice("YOUR_TEST_DEVICE_ID").Build();
        
        // Load the rewarded video ad with the request.
        rewardBasedVideo.LoadAd(request, adUnitId);
    }

    public static void ADMOBHandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        Singletons.LogEvent("ADS_DMOB", "Rewarded", "Loaded");
    }

    public static void ADMOBHandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Singletons.LogEvent("ADS_DMOB", "Rewarded", "Failed by Reason:" + args.Message);

        ADMOBRequestRewardBasedVideo(true);
    }

    public static void ADMOBHandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        Singletons.LogEvent("ADS_ADMOB", "Rewarded", "Opened");
        print("HandleRewardBasedVideoOpened event received");
    }

    public static void ADMOBHandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        Singletons.LogEvent("ADS_ADMOB", "Rewarded", "Started");
        print("HandleRewardBasedVideoStarted event received");
    }



    public static void ADMOBHandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        Singletons.LogEvent("ADS_ADMOB", "Rewarded", "Closed");
        print("HandleRewardBasedVideoClosed event received");
        
        ADMOBRequestRewardBasedVideo();
    }

    public static void ADMOBHandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        print("HandleRewardBasedVideoRewarded event received for "
                            + amount.ToString() + " " + type);

        GetCommonReward("ADMOB");
    }

    public static void GetCommonReward(string ID)
    {
        Singletons.LogEvent(ID + " ADS", "Rewarded", " Completed");
        UserInventory inventory = GameObject.FindObjectOfType<UserInventory>();

        if (inventory != null)
        {
            UnityShop shop = GameObject.FindObjectOfType<UnityShop>();

            ShopItem videoReward = shop.MyShopInventary.FindItem(new ShopItem("onShowVideo", "APPLICATION_SETTING", 0, string.Empty, string.Empty, 0, false));
            if (videoReward != null)
            {
                inventory.InventoryData.VirtualMoney += videoReward.Number;
            }
            else
            {
                inventory.InventoryData.VirtualMoney += 1;
            }

            MessageBox.SendEnumSMS(null, ENUMSMS_TYPE.VIBRATE_COINS);

            inventory.Save();
        }
    }

    public static void ADMOBHandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        Singletons.LogEvent("ADS_ADMOB", "Rewarded", "LeftApplication");
        print("HandleRewardBasedVideoLeftApplication event received");
    }
    #endregion

    #region UNITY
    private void UnityInitAds()
    {
#if UNITY_ANDROID
        gameId = UnityAndroidGameId;
#elif UNITY_IOS
        gameId = UnityIosGameId;
#endif

        Advertisement.Initialize(gameId, true);
    }

    protected static void UnityShowUnityAds()
    {
        GameSetup gameSetup = GameObject.FindObjectOfType<GameSetup>();

        if (gameSetup!=null && gameSetup.data.Settings.advertismentActivate && Advertisement.IsReady())
        {
            Singletons.LogEvent("UNITY ADS", "Show Ad Type", "Normal");
            ShowOptions options = new ShowOptions();
            options.resultCallback = UnityAdCallbackNonRewarded;
            
            Advertisement.Show(options);
        }
    }

    protected static void UnityShowUnityRewardedAds()
    {
		GameSetup gameSetup = GameObject.FindObjectOfType<GameSetup>();
		if (gameSetup != null && Advertisement.IsReady())
        {
            Singletons.LogEvent("UNITY ADS", "Show Ad Type", "Rewarded");
            Advertisement.Show(
                new ShowOptions()
                {
                    resultCallback = UnityAdCallback
                });
        }
    }

    public static void UnityAdCallbackNonRewarded(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Failed:
                Debug.Log("Failed");
                Singletons.LogEvent("UNITY ADS", "Normal", "Failed");
                break;
            case ShowResult.Skipped:
                Debug.Log("Skipped");
                Singletons.LogEvent("UNITY ADS", "Normal", "Skipped");
                break;
            case ShowResult.Finished:
                Singletons.LogEvent("UNITY ADS", "Normal", "Completed");
                break;
        }
    }

    public static void UnityAdCallback(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Failed:
                Debug.Log("Failed");
                Singletons.LogEvent("UNITY ADS", "Rewarded", "Failed");
                break;
            case ShowResult.Skipped:
                Debug.Log("Skipped");
                Singletons.LogEvent("UNITY ADS", "Rewarded", "Skipped");
                break;
            case ShowResult.Finished:
                GetCommonReward("UNITY");
                break;
        }
    }
    #endregion UNITY

    public static bool AreReadyRewardedAds()
    {
        bool admob = rewardBasedVideo != null && rewardBasedVideo.IsLoaded();
        bool unity = Advertisement.IsReady();

        return admob || unity;
    }

    public static void FenvilinReward(PubliPlayer player, PubliPlayer.STATUS status)
    {
        player.OnFinish -= FenvilinReward;

        switch (status)
        {
            case PubliPlayer.STATUS.Failed:                
                Debug.Log("Failed");
                Singletons.LogEvent("FENVILIN ADS", "Rewarded", "Failed");
                break;
            case PubliPlayer.STATUS.Skipped:
                Debug.Log("Skipped");
                Singletons.LogEvent("FENVILIN ADS", "Rewarded", "Skipped");
                break;
            case PubliPlayer.STATUS.Finished:
                GetCommonReward("FENVILIN");
                break;
        }
    }

    public static bool UseFenvilinAds()
    {
        UnityShop shop = GameObject.FindObjectOfType<UnityShop>();
        ShopItem fenvilinShare = shop.MyShopInventary.FindItem(new ShopItem("FenvilinAdPriority", "APPLICATION_SETTING", 0, string.Empty, string.Empty, 0, false));

        if(fenvilinShare != null && AdsInstance.FenvilinAds != null)
        {
            float roll = UnityEngine.Random.Range(0f, 1f);

            return roll < fenvilinShare.Prize;
        }

        return false;
    }

    public static void ShowRewardedAds()
    {
        AdsInstance.LoadSettings();

        if (UseFenvilinAds())
        {
            GameObject fenvilinAds = GameObject.Instantiate(AdsInstance.FenvilinAds);

            PubliPlayer player = fenvilinAds.GetComponent<PubliPlayer>();
            LocalizationMgr localization = GameObject.FindObjectOfType<LocalizationMgr>();

            if(localization != null)
            {
                player.publiWindow.SetDownloadButtonText(localization.GetLocalizatedKey("DownloadNow"));
            }

            player.OnFinish += FenvilinReward;
        }
        else
        {
            bool admob = rewardBasedVideo != null && rewardBasedVideo.IsLoaded();
            bool unity = Advertisement.IsReady();

            if (admob && unity)
            {
                if (admob && unity)
                {
                    switch (AdsInstance.AdPriority)
                    {
                        case ADPRIORITY.UNITY_ADS:
                            UnityShowUnityRewardedAds();
                            break;
                        case ADPRIORITY.ADMOB:
                            ADMOBShowRewardedAd();
                            break;
                        default:
                            int roll = UnityEngine.Random.Range(0, 2);
                            if (roll == 0)
                            {
                                ADMOBShowRewardedAd();
                            }
                            else
                            {
                                UnityShowUnityRewardedAds();
                            }
                            break;
                    }
                }
            }
            else if (admob)
            {
                ADMOBShowRewardedAd();
            }
            else if (unity)
            {
                UnityShowUnityRewardedAds();
            }
        }
    }

    public static void ShowAds()
    {
        GameSetup gameSetup = GameObject.FindObjectOfType<GameSetup>();
        AdsInstance.LoadSettings();

        if (UseFenvilinAds() && gameSetup != null && gameSetup.data.Settings.advertismentActivate)
        {
            GameObject fenvilinAds = GameObject.Instantiate(AdsInstance.FenvilinAds);

            PubliPlayer player = fenvilinAds.GetComponent<PubliPlayer>();
            LocalizationMgr localization = GameObject.FindObjectOfType<LocalizationMgr>();

            if (localization != null)
            {
                player.publiWindow.SetDownloadButtonText(localization.GetLocalizatedKey("DownloadNow"));
            }
        }
        else
        {
            bool admob = interstitialBasedVideo != null && interstitialBasedVideo.IsLoaded();
            bool unity = Advertisement.IsReady();

            if (admob && unity)
            {
                switch (AdsInstance.AdPriority)
                {
                    case ADPRIORITY.UNITY_ADS:
                        UnityShowUnityAds();
                        break;
                    case ADPRIORITY.ADMOB:
                        ADMOBShowAd();
                        break;
                    default:
                        int roll = UnityEngine.Random.Range(0, 2);
                        if (roll == 0)
                        {
                            ADMOBShowAd();
                        }
                        else
                        {
                            UnityShowUnityAds();
                        }
                        break;
                }
            }
            else if (admob)
            {
                ADMOBShowAd();
            }
            else if (unity)
            {
                UnityShowUnityAds();
            }
        }
    }
}
