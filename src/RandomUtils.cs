/*
 * Random pick, d100 roll and in-place shuffle helpers built on UnityEngine.Random, whose integer
 * Range excludes its max.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Random utilities that used to struggle with repetitive patterns inside Random library.
/// </summary>
public static class RandomUtils
{
    public static T Choice <T>( T[] array )
    {
        // An empty array has no valid index, so this access throws.
        return array[ Random.Range( 0, array.Length ) ];
    }
    
    public static T Choice <T>( IList<T> array )
    {
        return array[ Random.Range( 0, array.Count ) ];
    }

    public static int D100()
    {
        // The max of 101 is exclusive, so rolls run 1 to 100.
        return Random.Range( 1, 101 );  
    }
    
    public static void Shuffle<T>(IList<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            // Fisher–Yates step: k spans 0..n inclusive, so position n may keep its element or
            // take any earlier one, which gives every ordering equal odds.
            int k = Random.Range(0, n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    public static void Shuffle<T>(T[] list)
    {
        int n = list.Length;
        while (n > 1)
        {
            n--;
            int k = Random.Range(0, n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}
