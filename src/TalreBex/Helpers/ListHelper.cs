using System;
using System.Collections;
using System.Collections.Generic;

namespace TalreBex.Helpers
{
    /// <summary>
    /// Search and copy helpers for lists, arrays and dictionaries. A miss gives default(T) (null
    /// for classes) or -1, never an exception.
    /// </summary>
    public static class ListHelper
    {
        /// <summary>
        /// The first element from startIndex on that matches; a null list finds nothing.
        /// </summary>
        public static T FindElement<T>(this IList<T> list, Func<T, bool> match, int startIndex = 0)
        {
            if (list == null)
            {
                return default(T);
            }
            for (int i = startIndex; i < list.Count; i++)
            {
                if (match(list[i]))
                {
                    return list[i];
                }
            }
            return default(T);
        }

        public static List<T> FindElements<T>(this IList<T> list, Func<T, bool> match)
        {
            var result = new List<T>();
            if (list == null)
            {
                return result;
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (match(list[i]))
                {
                    result.Add(list[i]);
                }
            }
            return result;
        }

        public static int FindElementIndex<T>(this IList<T> list, Func<T, bool> match)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (match(list[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same as FindElement from the start.
        /// </summary>
        public static T GetFirstByMatch<T>(this IList<T> list, Func<T, bool> match)
        {
            return list.FindElement(match);
        }

        /// <summary>
        /// default(T) for an index outside the list.
        /// </summary>
        public static T GetByIndex<T>(this IList<T> list, int index)
        {
            if (list == null || index < 0 || index >= list.Count)
            {
                return default(T);
            }
            return list[index];
        }

        /// <summary>
        /// Index of value among the items from "from" up to, not including, "to"; -1 if absent.
        /// For example balls {5, 7, 9}, value 9, from 0, to 2 gives -1.
        /// </summary>
        public static int GetIndexOfValue<T>(IList<T> list, T value, int from, int to)
        {
            var comparer = EqualityComparer<T>.Default;
            for (int i = from; i < to && i < list.Count; i++)
            {
                if (comparer.Equals(list[i], value))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// A new list holding the same items cast to TOut; null stays null.
        /// </summary>
        public static List<TOut> CastList<TOut>(this IList list)
        {
            if (list == null)
            {
                return null;
            }
            var result = new List<TOut>(list.Count);
            foreach (var item in list)
            {
                result.Add((TOut)item);
            }
            return result;
        }

        /// <summary>
        /// Copies every pair of source into target, a key already in target taking the source
        /// value, and returns target itself.
        /// </summary>
        public static Dictionary<TKey, TValue> AppendDictionary<TKey, TValue>(this Dictionary<TKey, TValue> target, Dictionary<TKey, TValue> source)
        {
            if (source != null)
            {
                foreach (var pair in source)
                {
                    target[pair.Key] = pair.Value;
                }
            }
            return target;
        }

        /// <summary>
        /// A new dictionary with the same keys and the same value objects (the values are shared,
        /// not copied); null stays null.
        /// </summary>
        public static Dictionary<TKey, TValue> CloneDictionaryNonCloningValues<TKey, TValue>(Dictionary<TKey, TValue> dictionary)
        {
            if (dictionary == null)
            {
                return null;
            }
            return new Dictionary<TKey, TValue>(dictionary);
        }
    }
}
