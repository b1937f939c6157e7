// Stand-in for UnityEngine.Advertisements (Unity Ads 2.x, the rewarded-video ad service), written for this
// project. It is an ad service stand-in that shows nothing and pays nothing: it is always initialized and ready,
// and Show "plays" an ad that finishes at once, reporting ShowResult.Finished to the caller's resultCallback.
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
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get { return true; } }
        public static bool isShowing { get { return false; } }
        public static bool testMode { get; set; }

        public static void Initialize(string gameId) { }
        public static void Initialize(string gameId, bool testMode) { Advertisement.testMode = testMode; }

        public static bool IsReady() { return true; }
        public static bool IsReady(string placementId) { return true; }

        public static void Show() { Show(null, null); }
        public static void Show(string placementId) { Show(placementId, null); }
        public static void Show(ShowOptions showOptions) { Show(null, showOptions); }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            if (showOptions != null && showOptions.resultCallback != null)
                showOptions.resultCallback(ShowResult.Finished);
        }
    }
}
