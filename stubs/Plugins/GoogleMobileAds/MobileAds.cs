// Stand-in for Google Mobile Ads for Unity (GoogleMobileAds.Api.MobileAds): SDK start-up settings. There is
// no ad network to start, so both calls only accept their values.
namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { }

        public static void SetiOSAppPauseOnBackground(bool pause) { }
    }
}
