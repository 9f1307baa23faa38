/*
 * Copies arrays, lists, dictionaries and hash sets into new containers of the same kind. Each
 * element, and each dictionary key, that implements ICloneable is cloned, and any other element is
 * copied as it is, so how deep the copy goes depends on each element's Clone. A null input gives
 * null, or default for the single-value overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.Utilities;

public static class CloneHelper
{
    public static T Clone<T>(T input) where T : ICloneable
    {
        if (input == null)
            return default(T);

        return (T) input.Clone();
    }

    public static T[] Clone<T>(T[] input)
    {
        if (input == null)
            return null;

        var clone = new T[input.Length];
        for (int i = 0; i < input.Length; i++)
            clone[i] = (input[i] is ICloneable cloneable) ? (T)cloneable.Clone() : input[i];
        return clone;
    }

    public static List<T> Clone<T>(List<T> input)
    {
        if (input == null)
            return null;

        var clone = new List<T>(input.Count);
        for (int i = 0; i < input.Count; i++)
            clone.Add((input[i] is ICloneable cloneable) ? (T)cloneable.Clone() : input[i]);
        return clone;
    }

    public static Dictionary<T, U> Clone<T, U>(Dictionary<T, U> input)
    {
        if (input == null)
            return null;

        // The source comparer is kept so keys match the same way. The indexer is used instead of
        // Add, so if two cloned keys compare equal, the later one replaces the earlier instead of
        // throwing.
        var clone = new Dictionary<T, U>(input.Count, input.Comparer);
        foreach (var kvp in input)
        {
            T key = (kvp.Key is ICloneable cloneable1) ? (T)cloneable1.Clone() : kvp.Key;
            U value = (kvp.Value is ICloneable cloneable2) ? (U)cloneable2.Clone() : kvp.Value;
            clone[key] = value;
        }
        return clone;
    }

    public static HashSet<T> Clone<T>(HashSet<T> input)
    {
        if (input == null)
            return null;

        // The source comparer is kept. Add ignores duplicates, so the copy has fewer items if two
        // cloned values compare equal.
        var clone = new HashSet<T>(input.Comparer);
        foreach (T value in input)
        {
            var cloneValue = (value is ICloneable cloneable) ? (T)cloneable.Clone() : value;
            clone.Add(cloneValue);
        }
        return clone;
    }
}
