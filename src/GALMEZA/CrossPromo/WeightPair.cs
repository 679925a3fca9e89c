using System.Collections.Generic;
using System.Linq;

namespace GALMEZA.CrossPromo
{
    /// <summary>
    /// An item and its weight (chance to be picked).
    /// </summary>
    public class WeightPair<T>
    {
        public T Key;
        public float Weight;

        public WeightPair(T key, float weight)
        {
            Key = key;
            Weight = weight;
        }
    }

    public static class WeightPairExtensions
    {
        public static void Add<T>(this List<WeightPair<T>> pairs, T key, float weight)
        {
            pairs.Add(new WeightPair<T>(key, weight));
        }

        /// <summary>
        /// The heaviest first.
        /// </summary>
        public static void SortByWeights<T>(this List<WeightPair<T>> pairs)
        {
            pairs.Sort((a, b) => b.Weight.CompareTo(a.Weight));
        }

        /// <summary>
        /// A key picked at random by the weights; default(T) for an empty list.
        /// </summary>
        public static T PeekRandomKey<T>(this List<WeightPair<T>> pairs)
        {
            return pairs.Select(x => x.Key).ToArray().PickRandomWithPercents(pairs.Select(x => x.Weight).ToArray());
        }
    }
}
