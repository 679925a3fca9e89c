/*
 * Crash logger that discards every message; it is chosen when not running on Android.
 */
namespace GALMEZA.Services.FirebaseCrashLogger
{


	public class DummyBehavior : ICrashLogger
	{
		public void LogCrash(string msg)
		{}

		public void LogCrash(string msg, string cause)
		{}
	}
}
