// Stand-in for Google Mobile Ads for Unity (GoogleMobileAds.Api.AdRequest and its Builder): the request an ad
// is loaded with; it carries the test device ids.
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        internal readonly List<string> TestDevices;

        AdRequest(Builder builder)
        {
            TestDevices = new List<string>(builder.testDevices);
        }

        public class Builder
        {
            internal readonly List<string> testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build() { return new AdRequest(this); }
        }
    }
}
