// Stand-in for Unity's engine: AndroidJavaObject and AndroidJavaClass, as on a machine without Android (each Java call is logged and gives the default).
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string m_Description;

        public AndroidJavaObject(string className, params object[] args) { m_Description = className + Args(args); }
        public T Call<T>(string methodName, params object[] args) { Log(m_Description + "." + methodName + Args(args)); return default(T); }

        protected static string Args(object[] args) { return "(" + string.Join(", ", args) + ")"; }
        protected static void Log(string call) { Debug.Log("[AndroidJava] " + call); }
        public override string ToString() { return m_Description; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string m_ClassName;

        public AndroidJavaClass(string className) : base(className) { m_ClassName = className; }
        public void CallStatic(string methodName, params object[] args) { Log(m_ClassName + "." + methodName + Args(args)); }
        public T CallStatic<T>(string methodName, params object[] args) { Log(m_ClassName + "." + methodName + Args(args)); return default(T); }
        public T GetStatic<T>(string fieldName) { Log(m_ClassName + "." + fieldName); return default(T); }
    }
}
