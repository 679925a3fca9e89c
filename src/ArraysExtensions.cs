#region

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#endregion

/// <summary>
///     Helper class for picking a random item from collections.
/// </summary>
public static class ArraysExtensions
{
    /// <summary>
    ///     Returns a randomly picked item from the passed list.
    /// </summary>
    /// <typeparam name="T">Undefined list.</typeparam>
    /// <param name="list">The list to pick from.</param>
    /// <returns>Random item of the list.</returns>
    public static T PeekRandomItem<T>(this List<T> list)
    {
        if (list.IsNullOrEmpty())
        {
            return default(T);
        }

        return list[Random.Range(0, list.Count)];
    }

    /// <summary>
    ///     Returns a random item and removes it from the list.
    /// </summary>
    /// <typeparam name="T">Undefined list. </typeparam>
    /// <param name="list">The list to pick from.</param>
    /// <returns>Random item of the list.</returns>
    public static T PopRandomItem<T>(this List<T> list)
    {
        T item = list.PeekRandomItem();
        list.Remove(item);
        return item;
    }

    /// <summary>
    ///     Works like performing IsNullOrEmpty().
    /// </summary>
    /// <typeparam name="T">Undefined list.</typeparam>
    /// <param name="list">The list to check for.</param>
    /// <returns>Returns true in case the list is null or empty.</returns>
    public static bool IsNullOrEmpty<T>(this List<T> list)
    {
        return list == null || list.Count == 0;
    }

    /// <summary>
    ///     Pick a value between 0 and the amount of items in the collection.
    ///     Calls Count() and accesses the collection using the ElementAtOrDefault method.
    /// </summary>
    /// <typeparam name="T">Undefined list.</typeparam>
    /// <param name="collection">The list to select from.</param>
    /// <returns>Random item of the collection.</returns>
    public static T PeekRandomItem<T>(this IEnumerable<T> collection)
    {
        return collection.ElementAtOrDefault(Random.Range(0, collection.Count()));
    }
}
