/*
 * Enumerations for where an advert sits on screen, a user's gender and a native advert's type, all
 * using default member values.
 */
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center
    };

    public enum Gender
    {
        Unknown, Male, Female
    };

    public enum NativeAdType
    {
        CustomTemplate
    };
}
