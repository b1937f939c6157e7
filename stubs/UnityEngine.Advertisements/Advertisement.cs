// Stand-in for UnityEngine.Advertisements (Unity Ads 2.x, the rewarded-video ad service), written for this
// project. It shows nothing: it is always initialized and ready, and Show "plays" an ad that finishes at once,
// reporting ShowResult.Finished to the caller's resultCallback; what that pays is the game server's answer.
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
        public static bool isInitialized { get { return true; } }

        public static bool IsReady() { return true; }
        public static bool IsReady(string placementId) { return true; }

        public static void Show() { Show(null, null); }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            if (showOptions != null && showOptions.resultCallback != null)
                showOptions.resultCallback(ShowResult.Finished);
        }
    }
}
