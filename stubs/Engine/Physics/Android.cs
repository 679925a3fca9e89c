// Stand-in for Unity's engine: AndroidJavaObject and AndroidJavaClass, as on a machine without Android (each Java call is logged and gives the default; a call answering a Java object gives a stand-in object named after the call).
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string m_Description;

        public AndroidJavaObject(string className, params object[] args) { m_Description = className + (args == null ? "" : Args(args)); }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(m_Description + "." + methodName + Args(args)); }

        protected static string Args(object[] args) { return "(" + string.Join(", ", args) + ")"; }
        protected static void Log(string call) { Debug.Log("[AndroidJava] " + call); }
        protected static T Answer<T>(string call) { Log(call); return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(call, null) : default(T); }
        public override string ToString() { return m_Description; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string m_ClassName;

        public AndroidJavaClass(string className) : base(className) { m_ClassName = className; }
        public void CallStatic(string methodName, params object[] args) { Log(m_ClassName + "." + methodName + Args(args)); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(m_ClassName + "." + methodName + Args(args)); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(m_ClassName + "." + fieldName); }
    }
}
