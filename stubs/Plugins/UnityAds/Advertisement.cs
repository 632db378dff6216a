// Stand-in for Unity Ads (UnityEngine.Advertisements): Advertisement, ShowOptions and ShowResult. No ad is
// ever ready unless a test made ads ready (EngineHost.MakeAdsReady). A ready ad is watched to the end
// (ShowResult.Finished); showing when none is ready answers ShowResult.Failed. The result callback is called
// inside Show.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static void Initialize(string gameId, bool testMode) { }

        public static bool IsReady() { return EngineHost.adsReady; }

        public static void Show(ShowOptions showOptions)
        {
            ShowResult result = IsReady() ? ShowResult.Finished : ShowResult.Failed;
            if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(result);
        }
    }
}
