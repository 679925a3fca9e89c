/*
 * Keeps a float inside the range held by the RangedFloat base and raises events when the value
 * changes or lands on a bound.
 */
namespace GALMEZA.Reusable
{
    using System;
    using UnityEngine;
    using Random = UnityEngine.Random;

    [Serializable]
    public class RangedFloatValue : RangedFloat
    {
        [SerializeField] private float _currentValue;

        public RangedFloatValue()
        { }

        public RangedFloatValue(float minValue, float maxValue, float currentValue)
        {
            // The bounds are set before the value, so the clamp in CurrentValue uses the new
            // range.
            MinValue = minValue;
            MaxValue = maxValue;
            CurrentValue = currentValue;
        }

        public float CurrentValue
        {
            get { return _currentValue; }
            // The change event fires only when the clamped value differs, but a bound event fires
            // on every assignment that lands on a bound. With a range of 0..10, setting 12 twice
            // gives 10, one change event and two OnBecomeMax calls. Min is tested first, so when
            // both bounds are equal only OnBecomeMin fires.
            set
            {
                var newValue = Mathf.Clamp(value, MinValue, MaxValue);

                if (_currentValue != newValue)
                {
                    _currentValue = newValue;
                    OnValueChange(_currentValue);
                }

                if (_currentValue == MinValue)
                {
                    OnBecomeMin();
                }
                else if (_currentValue == MaxValue)
                {
                    OnBecomeMax();
                }
            }
        }

        /// <summary>
        /// The events start with empty handlers, so they can be raised without null checks.
        /// </summary>
        public event Action<float> OnValueChange = currentValue => { };
        public event Action OnBecomeMax = () => { };
        public event Action OnBecomeMin = () => { };


        public void SetValues(float minValue = 0, float maxValue = float.PositiveInfinity, float currentValue = 0f)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            CurrentValue = currentValue;
        }

        public float Percents
        {
            get { return (_currentValue - MinValue) / (MaxValue - MinValue); }
        }

        public void SetCurrentToMax()
        {
            // Writes the field directly, so no events fire.
            _currentValue = MaxValue;
        }
    }
}
