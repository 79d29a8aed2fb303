// Stand-in for the Unity Ads service (UnityEngine.Advertisements): there is no ad network here,
// so Show prints the placement and every video counts as watched.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Ad: " + placementId);
            options.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
