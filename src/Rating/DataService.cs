/*
 * A callback that receives rating info entries, plus rating categories numbered 1 to 4, which
 * leaves 0 unnamed.
 */
using UnityEngine;


namespace Rating
{
    public delegate void OnDataRecievedDelegate(GetRatingInfo[] info);

    public enum RatingType
    {
        VIP = 1,
        SURVIVAL = 2,
        HUNTERS = 3,
        RESOURCE = 4
    }
}
