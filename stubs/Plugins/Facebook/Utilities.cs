// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the ToStringNullOk extension that the game calls
// on a result.
namespace Facebook.Unity
{
    public static class Utilities
    {
        // The object's text, or "null" for a null reference.
        public static string ToStringNullOk(this object obj)
        {
            return obj == null ? "null" : obj.ToString();
        }
    }
}
