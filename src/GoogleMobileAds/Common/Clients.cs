using System;
using System.Collections.Generic;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Initialize takes the app id; the other members set app-wide audio and iOS background
    /// pausing.
    /// </summary>
    public interface IMobileAdsClient
    {

        /// <summary>
        /// Triggers the initialization of GoogleMobileAds.
        /// </summary>
        void Initialize(string appId);

        /// <summary>
        /// Sets the Application Volume
        /// </summary>
        void SetApplicationVolume(float volume);

        /// <summary>
        /// Sets whether or not the Application is muted.
        /// </summary>
        void SetApplicationMuted(bool muted);

        /// <summary>
        /// Sets whether or not the current App is paused
        /// when loosing focus.
        /// </summary>
        void SetiOSAppPauseOnBackground(bool pause);
    }

    /// <summary>
    /// LoadAd returns nothing; results arrive only through the two events.
    /// </summary>
    public interface IAdLoaderClient
    {

        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        void LoadAd(AdRequest request);
    }

    /// <summary>
    /// Assets are looked up by string key, and images are returned as raw bytes.
    /// </summary>
    public interface ICustomNativeTemplateClient
    {
        string GetTemplateId();

        byte[] GetImageByteArray(string key);

        List<string> GetAvailableAssetNames();

        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }
}
