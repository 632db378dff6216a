// Stand-in for Google Mobile Ads for Unity (GoogleMobileAds.Api.RewardBasedVideoAd): the one rewarded video
// ad of the app. No ad is ever filled unless a test made ads ready (EngineHost.MakeAdsReady): LoadAd answers
// OnAdFailedToLoad, and IsLoaded stays false. A ready ad loads at once (OnAdLoaded); Show then plays it to the
// end (OnAdOpening, OnAdStarted, OnAdRewarded, OnAdClosed). Events are raised inside the call.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd instance;
        bool loaded;

        RewardBasedVideoAd() { }

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null) instance = new RewardBasedVideoAd();
                return instance;
            }
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            if (EngineHost.adsReady)
            {
                loaded = true;
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            }
            else
            {
                loaded = false;
                if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill" });
            }
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
            if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "Reward", Amount = 1 });
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        // For EngineHost: forgets the instance, its handlers and its loaded ad.
        internal static void Reset() { instance = null; }
    }
}
