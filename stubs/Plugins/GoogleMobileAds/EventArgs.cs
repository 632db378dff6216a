// Stand-in for Google Mobile Ads for Unity (GoogleMobileAds.Api): the event arguments of the ad events:
// AdFailedToLoadEventArgs (why a load failed), Reward (what a rewarded video gives) and CustomNativeEventArgs
// (named by the game's own copy of the plug-in's client interfaces, src/GoogleMobileAds/Common/Clients.cs).
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }

        public double Amount { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs { }
}
