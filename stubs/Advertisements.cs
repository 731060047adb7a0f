// Stand-in for the Unity Ads network (UnityEngine.Advertisements): an ad is always ready, and
// Show plays a placeholder ad through and reports it finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId = null) => true;

        public static void Show(string placementId = null, ShowOptions showOptions = null)
        {
            Console.WriteLine("Ad shown: " + (placementId ?? "video"));
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
