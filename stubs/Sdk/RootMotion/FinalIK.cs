// Stand-in for RootMotion (Final IK): Singleton<T> and FullBodyBipedIK with its solver weight (kept, no IK is solved).
using UnityEngine;

namespace RootMotion
{
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        static T sInstance;

        public static T instance { get { return sInstance; } }

        protected virtual void Awake()
        {
            if (sInstance != null) Debug.LogError(name + " error: already initialized");
            sInstance = (T)this;
        }
    }
}

namespace RootMotion.FinalIK
{
    public class IKSolverFullBodyBiped
    {
        public float IKPositionWeight = 1f;
    }

    public class FullBodyBipedIK : MonoBehaviour
    {
        public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();
    }
}
