namespace MoreLinq {
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// MoreLINQ - Extensions to LINQ to Objects
    /// </summary>

    internal static class MoreEnumerable {
        /// <summary>
        /// Returns the maximal element of the sequence according to the
        /// given selector.
        /// </summary>
        /// <typeparam name="TSource">Sequence element type</typeparam>
        /// <typeparam name="TKey">key type for comparison</typeparam>
        /// <param name="source">Source sequence to evaluate MaxBy on</param>
        /// <param name="selector">Selector mapping the current element into
        /// a comparison key</param>
        /// <returns>
        /// Maximal element in the sequence for which the key is maximal
        /// </returns>
        /// <remarks>
        /// If more than one element was to be returned due to KeyComparer comparisons,
        /// only the first one is returned. However, because the library
        /// is using an enumerator based approach, if MaxBy is used in a
        /// Linq query with Take to select the top n items, all possible elements
        /// are evaluated, but only the first is returned
        /// </remarks>
        public static TSource MaxBy<TSource, TKey>(
                    this IEnumerable<TSource> source,
            Func<TSource, TKey> selector) {
            return MaxBy(source, selector, null);
        }

        /// <summary>
        /// Returns the maximal element of the sequence according to the
        /// given selector and comparer
        /// </summary>
        /// <typeparam name="TSource">Sequence element type</typeparam>
        /// <typeparam name="TKey">key type for comparison</typeparam>
        /// <param name="source">Source sequence to evaluate MaxBy on</param>
        /// <param name="selector">Selector mapping the current element into
        /// a comparison key</param>
        /// <param name="comparer">comparer to use in key comparison</param>
        /// <returns>
        /// Maximal element in the sequence for which the key is maximal
        /// </returns>
        /// <remarks>
        /// If more than one element was to be returned due to KeyComparer comparisons,
        /// only the first one is returned. However, because the library
        /// is using an enumerator based approach, if MaxBy is used in a
        /// Linq query with Take to select the top n items, all possible elements
        /// are evaluated, but only the first is returned
        /// </remarks>
        public static TSource MaxBy<TSource, TKey>(
                    this IEnumerable<TSource> source,
                    Func<TSource, TKey> selector,
                    IComparer<TKey> comparer) {
            if (source == null) throw new ArgumentNullException("source");
            if (selector == null) throw new ArgumentNullException("selector");
            comparer = comparer ?? Comparer<TKey>.Default;

            using (IEnumerator<TSource> sourceIterator = source.GetEnumerator()) {
                if (!sourceIterator.MoveNext()) {
                    throw new InvalidOperationException("Sequence contains no elements");
                }
                TSource max = sourceIterator.Current;
                TKey maxKey = selector(max);
                while (sourceIterator.MoveNext()) {
                    TSource candidate = sourceIterator.Current;
                    TKey candidateProjected = selector(candidate);
                    if (comparer.Compare(candidateProjected, maxKey) > 0) {
                        max = candidate;
                        maxKey = candidateProjected;
                    }
                }
                return max;
            }
        }

        /// <summary>
        /// For a source list of T, returns the minimal element of the
        /// sequence according to the selector.
        /// </summary>
        /// <typeparam name="TSource">Sequence element type</typeparam>
        /// <typeparam name="TKey">key type for comparison</typeparam>
        /// <param name="source">Source sequence to evaluate MinBy on</param>
        /// <param name="selector">Selector mapping the current element into
        /// a comparison key</param>
        /// <returns>
        /// Minimal element in the sequence for which the key is minimal
        /// </returns>
        /// <remarks>
        /// If more than one element was to be returned due to KeyComparer comparisons,
        /// only the first one is returned. However, because the library
        /// is using an enumerator based approach, if MinBy is used in a
        /// Linq query with Take to select the top n items, all possible elements
        /// are evaluated, but only the first is returned
        /// </remarks>
        public static TSource MinBy<TSource, TKey>(
                    this IEnumerable<TSource> source,
            Func<TSource, TKey> selector) {
            return MinBy(source, selector, null);
        }

        /// <summary>
        /// Returns the minimal element of the sequence according to the
        /// given selector and comparer
        /// </summary>
        /// <typeparam name="TSource">Sequence element type</typeparam>
        /// <typeparam name="TKey">key type for comparison</typeparam>
        /// <param name="source">Source sequence to evaluate MinBy on</param>
        /// <param name="selector">Selector mapping the current element into
        /// a comparison key</param>
        /// <param name="comparer">comparer to use in key comparison</param>
        /// <returns>
        /// Minimal element in the sequence for which the key is minimal
        /// </returns>
        /// <remarks>
        /// If more than one element was to be returned due to KeyComparer comparisons,
        /// only the first one is returned. However, because the library
        /// is using an enumerator based approach, if MinBy is used in a
        /// Linq query with Take to select the top n items, all possible elements
        /// are evaluated, but only the first is returned
        /// </remarks>
        public static TSource MinBy<TSource, TKey>(
                    this IEnumerable<TSource> source,
                    Func<TSource, TKey> selector,
                    IComparer<TKey> comparer) {
            if (source == null) throw new ArgumentNullException("source");
            if (selector == null) throw new ArgumentNullException("selector");
            comparer = comparer ?? Comparer<TKey>.Default;

            using (IEnumerator<TSource> sourceIterator = source.GetEnumerator()) {
                if (!sourceIterator.MoveNext()) {
                    throw new InvalidOperationException("Sequence contains no elements");
                }
                TSource min = sourceIterator.Current;
                TKey minKey = selector(min);
                while (sourceIterator.MoveNext()) {
                    TSource candidate = sourceIterator.Current;
                    TKey candidateProjected = selector(candidate);
                    if (comparer.Compare(candidateProjected, minKey) < 0) {
                        min = candidate;
                        minKey = candidateProjected;
                    }
                }
                return min;
            }
        }
    }
}
