// Stand-in for the Unity Ads package (UnityEngine.Advertisements): ads show at once with the result the host chose.
namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public static class Advertisement
    {
        /// <summary>Host-facing (not Unity API): the result every shown ad reports. Default Finished.</summary>
        public static ShowResult NextResult = ShowResult.Finished;

        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }
        public static string gameId { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            Advertisement.gameId = gameId;
            isInitialized = true;
        }

        public static bool IsReady(string placementId) { return isInitialized; }

        // The game calls Show without a callback: the ad is shown at once and its result is only logged.
        public static void Show(string placementId)
        {
            Debug.Log("Advertisement.Show(" + placementId + "): " + NextResult);
        }
    }
}
