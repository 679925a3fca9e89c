namespace GALMEZA.Reusable
{
    using System;
    using UnityEngine;

    /// <summary>
    ///     Редактирует значения в пределах минимальной и максимальной границ.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Field)]
    public class MinMaxRange : PropertyAttribute
    {

        /// <summary>
        ///     Минимальное значение внутри границы.
        /// </summary>
        public float MinValue;

        /// <summary>
        ///     Максимальное значение внутри границы.
        /// </summary>
        public float MaxValue;

        /// <summary>
        ///     Инициализирует экземпляр класса для редактирования между переданными границами.
        /// </summary>
        /// <param name="min">Минимальная граница.</param>
        /// <param name="max">Максимальная граница.</param>
        public MinMaxRange(float min, float max)
        {
            this.MaxValue = max;
            this.MinValue = min;
        }

        /// <summary>
        ///     Возвращает случайное значение в пределах границ.
        /// </summary>
        /// <returns>Случайное число в рамках границ.</returns>
        public float GetRandomValue()
        {
            return UnityEngine.Random.Range(this.MinValue, this.MaxValue);
        }

        /// <summary>
        ///     Временный вывод значений.
        /// </summary>
        /// <returns>Временный вывод.</returns>
        public override string ToString()
        {
            return string.Format("MinMaxRange: [MinValue = {0}; MaxValue = {1}]", this.MinValue, this.MaxValue);
        }
    }       
}
