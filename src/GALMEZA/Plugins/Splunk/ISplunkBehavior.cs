/*
 * A crash-reporting plugin contract: start a session with an API key and a debug flag, log
 * exceptions, force a crash, and set a user ID.
 */
namespace GALMEZA.Plugins.Splunk
{
    public interface ISplunkBehavior
    {
        void InitAndStartSession(string apiKey, bool enableDebug);
        void LogException(string msg, string cause);
        void CreateCrash();
        void SetUserID(string info);
    }
}
