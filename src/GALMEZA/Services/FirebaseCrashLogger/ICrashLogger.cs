
/*
 * Logs a crash message, either alone or with a separate cause string.
 */
namespace GALMEZA.Services.FirebaseCrashLogger
{
    public interface ICrashLogger
    {
        void LogCrash(string msg);
        void LogCrash(string msg, string cause);
    }
}
