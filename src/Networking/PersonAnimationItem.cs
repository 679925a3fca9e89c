using System.Collections.Generic;
using UnityEngine;

namespace Networking
{
    /// <summary>
    /// The player's animator state sent with each location update, so opponents play it back.
    /// </summary>
    [System.Serializable]
    public class PersonAnimationItem
    {
        public List<AnimatorParametrsItem> animParams = new List<AnimatorParametrsItem>();
        public float crouchWeight;
        public float runWeight;
    }
}
