// Stand-in for the Weighted_Randomizer library (IWeightedRandomizer<T>, Dynamic/StaticWeightedRandomizer<T>): draws keys in proportion to their weights.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Weighted_Randomizer
{
    public interface IWeightedRandomizer<TKey> : IEnumerable<TKey>
    {
        int Count { get; }
        long TotalWeight { get; }
        void Add(TKey key, int weight);
        bool Remove(TKey key);
        bool Contains(TKey key);
        void Clear();
        int GetWeight(TKey key);
        TKey NextWithReplacement();
        TKey NextWithRemoval();
    }

    /// <summary>Keys in the order added with integer weights; a draw uses UnityEngine.Random.</summary>
    public abstract class WeightedRandomizerBase<TKey> : IWeightedRandomizer<TKey>
    {
        readonly List<TKey> keys = new List<TKey>();
        readonly List<int> weights = new List<int>();
        long total;

        public int Count { get { return keys.Count; } }
        public long TotalWeight { get { return total; } }

        /// <summary>A weight of 0 keeps the key but never draws it; a negative weight or a repeated key throws.</summary>
        public void Add(TKey key, int weight)
        {
            if (weight < 0) throw new ArgumentOutOfRangeException("weight", weight, "Cannot add a negative weight");
            if (keys.Contains(key)) throw new ArgumentException("Key already in the randomizer: " + key);
            keys.Add(key);
            weights.Add(weight);
            total += weight;
        }

        public bool Remove(TKey key)
        {
            int i = keys.IndexOf(key);
            if (i < 0) return false;
            total -= weights[i];
            keys.RemoveAt(i);
            weights.RemoveAt(i);
            return true;
        }

        public bool Contains(TKey key) { return keys.Contains(key); }

        public void Clear()
        {
            keys.Clear();
            weights.Clear();
            total = 0;
        }

        public int GetWeight(TKey key)
        {
            int i = keys.IndexOf(key);
            if (i < 0) throw new KeyNotFoundException("Key not in the randomizer: " + key);
            return weights[i];
        }

        int Draw()
        {
            if (total <= 0) throw new InvalidOperationException("There are no items with weight in the randomizer");
            long r = total <= int.MaxValue
                ? UnityEngine.Random.Range(0, (int)total)
                : (long)(UnityEngine.Random.value * (total - 1));
            for (int i = 0; i < keys.Count; i++)
            {
                r -= weights[i];
                if (r < 0) return i;
            }
            return keys.Count - 1;
        }

        public TKey NextWithReplacement() { return keys[Draw()]; }

        public TKey NextWithRemoval()
        {
            var key = keys[Draw()];
            Remove(key);
            return key;
        }

        public IEnumerator<TKey> GetEnumerator() { return keys.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// Dynamic and Static share this one list scan here, while in the library they are separate
    /// implementations.
    /// </summary>
    public class DynamicWeightedRandomizer<TKey> : WeightedRandomizerBase<TKey> { }

    public class StaticWeightedRandomizer<TKey> : WeightedRandomizerBase<TKey> { }
}
