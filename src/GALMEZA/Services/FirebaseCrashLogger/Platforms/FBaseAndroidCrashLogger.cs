/*
 * Reports crashes to Firebase Crash on Android through JNI. It builds java.lang.Exception objects
 * and passes them to the static report method.
 */
namespace GALMEZA.Services.FirebaseCrashLogger.Platforms
{
    using UnityEngine;



    public class FBaseAndroidCrashLogger: ICrashLogger
    {
        public void LogCrash(string msg)
        {
            var firebaseCrashClass = GetLoggerClass();
            if (firebaseCrashClass == null)
            {
                return;
            }

            firebaseCrashClass.CallStatic("report", GetJavaExceptionObj(msg));
        }

        public void LogCrash(string msg, string cause)
        {
            var firebaseCrashClass = GetLoggerClass();
            if (firebaseCrashClass == null)
            {
                return;
            }

            // The cause string becomes the message of a java.lang.Throwable, which is set as the
            // exception's cause, so the stack trace passed in by FirebaseCrashLogger reaches the
            // report.
            firebaseCrashClass.CallStatic("report", GetJavaExceptionObj(msg, GetJavaThrowableObj(cause)));
        }



        private AndroidJavaClass GetLoggerClass()
        {
            // A new class proxy is created on every call; nothing is cached between reports.
            return new AndroidJavaClass("com.google.firebase.crash.FirebaseCrash");
        }

        private AndroidJavaObject GetJavaExceptionObj(string msg)
        {
            return new AndroidJavaObject("java.lang.Exception", msg);
        }

        private AndroidJavaObject GetJavaExceptionObj(string msg, AndroidJavaObject throwable)
        {
            return new AndroidJavaObject("java.lang.Exception", msg, throwable);
        }

        private AndroidJavaObject GetJavaThrowableObj(string cause)
        {
            return new AndroidJavaObject("java.lang.Throwable", cause);
        }
    }
}
