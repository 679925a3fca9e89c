namespace GALMEZA.Reusable
{
    using UnityEngine;

    /// <summary>
    ///     A value that is constrained within a range.
    /// </summary>
    [System.Serializable]
    public class RangedFloat
    {
        /// <summary>
        ///     The minimum value.
        /// </summary>
        public float MinValue;

        /// <summary>
        ///     The maximum value.
        /// </summary>
        public float MaxValue = float.PositiveInfinity;

        /// <summary>
        ///     Initializes a new instance of the <see cref="RangedFloat" /> class.
        /// </summary>
        public RangedFloat()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="RangedFloat" /> class.
        /// </summary>
        /// <param name="minValue">Minimum value.</param>
        /// <param name="maxValue">Maximum value.</param>
        public RangedFloat(float minValue, float maxValue)
        {
            this.MinValue = minValue;
            this.MaxValue = maxValue;
        }

        /// <summary>
        ///     Returns a random value between min and max.
        /// </summary>
        [ContextMenu("Get Random Value")]
        public float GetRandomValue()
        {
            var result = UnityEngine.Random.Range(this.MinValue, this.MaxValue);
            Debug.Log(result);
            return result;
        }
    }
}
