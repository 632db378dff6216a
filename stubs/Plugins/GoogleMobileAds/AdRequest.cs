// Stand-in for Google Mobile Ads for Unity (GoogleMobileAds.Api.AdRequest and its Builder): the request an ad
// is loaded with. With no ad network, the test device ids it is given go nowhere.
namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        AdRequest() { }

        public class Builder
        {
            public Builder AddTestDevice(string deviceId) { return this; }

            public AdRequest Build() { return new AdRequest(); }
        }
    }
}
