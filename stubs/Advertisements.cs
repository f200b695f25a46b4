// Stand-in for Unity Ads (UnityEngine.Advertisements). No ad can be shown here, so Show answers
// Failed; only a test's own call sets another result.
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
        public static bool isSupported => true;
        /// <summary>What Show answers.</summary>
        public static ShowResult result = ShowResult.Failed;

        public static void Initialize(string gameId, bool testMode) { }

        public static void Show(string placementId, ShowOptions showOptions) => showOptions?.resultCallback?.Invoke(result);
    }
}
