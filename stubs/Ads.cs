// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad network here. An ad "plays" at once and ends
// Finished; only a test sets nextResult to make the next one end otherwise.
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
        public static ShowResult nextResult = ShowResult.Finished;
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId) => isInitialized = true;

        public static bool IsReady(string placementId) => isInitialized;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            var result = nextResult;
            nextResult = ShowResult.Finished;
            Debug.Log("[ad] " + placementId + " played: " + result);
            showOptions?.resultCallback?.Invoke(result);
        }
    }
}
