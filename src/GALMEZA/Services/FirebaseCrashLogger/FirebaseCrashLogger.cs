/*
 * Forwards Unity error and exception log messages, with their stack traces, to a crash logger
 * picked once for the running platform.
 */
namespace GALMEZA.Services.FirebaseCrashLogger
{
    using Platforms;
    using UnityEngine;




    public class FirebaseCrashLogger: SingletonMonoBehaviour<FirebaseCrashLogger>
    {
        private ICrashLogger _behavior;


        private void OnEnable()
        {
            // Subscribed only while enabled, so a disabled logger reports nothing.
            Application.logMessageReceived += Application_logMessageReceived;
        }

        private void OnDisable()
        {
            Application.logMessageReceived -= Application_logMessageReceived;
        }

        private void Application_logMessageReceived(string condition, string stackTrace, LogType type)
        {
            // Warnings, asserts and plain log messages are not forwarded.
            if (type == LogType.Error || type == LogType.Exception)
            {
                GetPlatformBehavior().LogCrash(condition, stackTrace);
            }
        }



        /// <summary>
        /// Created on first use and cached: an Android logger on Android, and the no-op
        /// DummyBehavior everywhere else.
        /// </summary>
        private ICrashLogger GetPlatformBehavior()
        {
            if (_behavior != null)
            {
                return _behavior;
            }

            if (Application.platform == RuntimePlatform.Android)
            {
                _behavior = new FBaseAndroidCrashLogger();
            }

            if (_behavior == null)
            {
                _behavior = new DummyBehavior();
            }

            return _behavior;
        }
    }
}
