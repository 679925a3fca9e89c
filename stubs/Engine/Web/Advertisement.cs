// Stand-in for the Unity Ads package (UnityEngine.Advertisements): ads show at once with the result the host chose.
namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public static class Advertisement
    {
        /// <summary>Host-facing (not Unity API): the result every shown ad reports. Default Finished.</summary>
        public static ShowResult NextResult = ShowResult.Finished;

        static void Reset() { NextResult = ShowResult.Finished; }

        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }
        public static string gameId { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            Advertisement.gameId = gameId;
            isInitialized = true;
        }

        public static bool IsReady(string placementId) { return isInitialized; }

        // The ad is shown at once; its result is logged and handed to the options' callback.
        public static void Show(string placementId)
        {
            Show(placementId, null);
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("Advertisement.Show(" + placementId + "): " + NextResult);
            if (showOptions != null && showOptions.resultCallback != null)
                showOptions.resultCallback(NextResult);
        }
    }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback { get; set; }
    }
}
