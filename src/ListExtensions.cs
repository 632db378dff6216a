/*
 * Adds an in-place Fisher–Yates shuffle for any IList, drawing from Unity's random generator.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class ListExtensions
{
    /// <summary>
    /// Helper to shuffle a list.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            // The int overload of Random.Range excludes its max, so k covers 0 to n inclusive.
            int k = Random.Range(0, n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}
