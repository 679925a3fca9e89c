using UnityEngine;

namespace Networking
{
    /// <summary>
    /// One animator parameter; bools are sent as 0 or 1 and ints as their float value.
    /// </summary>
    [System.Serializable]
    public class AnimatorParametrsItem
    {
        public string paramName;
        public AnimatorControllerParameterType paramType;
        public float paramValue;
    }
}
