/*
 * Static extension helpers for lists and UI. For integer index lists they build and mirror
 * sequences; for any list they pick items at random or by weight, sample with removal, reorder and
 * shuffle with crypto-random bytes. Small UI helpers fade Graphics, scroll ScrollRects and measure
 * or copy RectTransforms. Several methods change the list they are given and return it, while Fill
 * and PreparePercentList ignore the incoming list and return a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Template.Helpers
{
    public static class ListExtensions
    {
        #region List<int>

        /// <summary>
        /// The list argument is discarded and never changed. The result holds 0 to count-1, so
        /// count 3 gives [0, 1, 2], and count 0 or less gives an empty list.
        /// </summary>
        public static List<int> Fill(this IList<int> list, int count)
        {
            list = new List<int>();

            for (int i = 0; i < count; i++)
            {
                list.Add(i);
            }

            return list.ToList();
        }

        /// <summary>
        /// Appends the mirror 2*maxCol-1-row of every value below maxCol to the same list; with
        /// maxCol 3, [0, 2] becomes [0, 2, 5, 3].
        /// </summary>
        public static List<int> SymmetryRow(this List<int> list, int maxCol)
        {
            List<int> symmetryRowList = new List<int>();

            foreach (var row in list)
            {
                if (row < maxCol)
                {
                    symmetryRowList.Add((maxCol * 2) - 1 - row);
                }
            }

            list.AddRange(symmetryRowList);

            return list;
        }

        /// <summary>
        /// Appends 2*maxCol-col for every value up to maxCol, mirroring around maxCol itself. With
        /// maxCol 2, [0, 2] becomes [0, 2, 4, 2], since maxCol maps onto itself.
        /// </summary>
        public static List<int> SymmetryCol(this List<int> list, int maxCol)
        {
            List<int> symmetryColList = new List<int>();

            foreach (var col in list)
            {
                if (col <= maxCol)
                {
                    symmetryColList.Add(maxCol + maxCol - col);
                }
            }

            list.AddRange(symmetryColList);

            return list;
        }

        #endregion

        #region List<T>

        /// <summary>
        /// Appends the list reversed without its last element, making a palindrome: [a, b, c]
        /// becomes [a, b, c, b, a]. Lists of zero or one item stay unchanged.
        /// </summary>
        public static List<T> SymmetryList<T>(this List<T> list)
        {
            List<T> symmetryList = new List<T>();

            for (int i = list.Count - 2; i >= 0; i--)
            {
                symmetryList.Add(list[i]);
            }

            list.AddRange(symmetryList);

            return list;
        }

        public static T RandomOption<T>(this IList<T> list)
        {
            // UnityEngine.Random's integer Range excludes its upper bound, so every index is
            // reachable. An empty list throws, because Range(0, 0) returns 0.
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        public static T RandomOptionPercentage<T>(this IList<T> list, params int[] percentage)
        {
            if (percentage.Length != list.Count)
                throw new System.Exception("percentage.Length != list.Count");
            if (percentage.Sum() != 100)
                throw new System.Exception("percentage.Sum != 100");

            // Draws 1 to 100 and walks the running total. With weights [20, 30, 50], a draw of 35
            // passes 20 and stops at 50, picking index 1. An entry with weight 0 is never picked.
            int random = UnityEngine.Random.Range(1, 101);
            int currentPercentage = 0;
            T newItem = list[0];

            for (int i = 0; i < percentage.Length; i++)
            {
                currentPercentage += percentage[i];
                if (currentPercentage >= random)
                {
                    newItem = list[i];
                    break;
                }
            }
            return newItem;
        }

        /// <summary>
        /// Builds an index pool in which each index appears as often as its weight, then draws from
        /// it. Ascending gives item i weight i+1 and descending gives Count-i, so three items get
        /// weights 1, 2, 3 or 3, 2, 1 out of 6.
        /// </summary>
        public static T RandomOptionPercentageAuto<T>(this IList<T> list, bool ascending)
        {
            List<int> indexList = new List<int>();

            if (ascending)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    for (int j = 0; j <= i; j++)
                    {
                        indexList.Add(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < list.Count; i++)
                {
                    for (int j = 0; j < list.Count - i; j++)
                    {
                        indexList.Add(i);
                    }
                }
            }

            return list[indexList[UnityEngine.Random.Range(0, indexList.Count)]];
        }

        /// <summary>
        /// Returns the first element equal to item by Equals, or default when none matches.
        /// </summary>
        public static T FindItem<T>(this IList<T> list, T item)
        {
            return list.FirstOrDefault(i => i.Equals(item));
        }

        /// <summary>
        /// Searches direct children only and returns the first whose name matches, or null.
        /// </summary>
        public static Transform FindChildNamed(Transform parent, string childName)
        {
            foreach (var child in parent)
            {
                if (((Transform)child).name == childName)
                {
                    return (Transform)child;
                }
            }
            return null;
        }

        /// <summary>
        /// An empty list yields default; otherwise index has to be in range.
        /// </summary>
        public static T GetItemWithIndex<T>(this IList<T> list, int index, bool remove = true)
        {
            lock (list)
            {
                if (list.Any())
                {
                    T item = list[index];
                    if (remove)
                    {
                        list.RemoveAt(index);
                    }
                    return item;
                }
                else
                {
                    return default(T);
                }
            }
        }

        public static T GetRandomItem<T>(this IList<T> list, bool remove = false)
        {
            lock (list)
            {
                int index = UnityEngine.Random.Range(0, list.Count);
                T item = list[index];
                if (remove)
                {
                    list.RemoveAt(index);
                }
                return item;
            }
        }

        /// <summary>
        /// amount is capped at the number of distinct values, because the loop redraws any item
        /// already returned. With remove, List.Remove drops the first equal element.
        /// </summary>
        public static List<T> GetRandomItems<T>(this IList<T> list, int amount, bool remove = false)
        {
            int distinctCount = list.Distinct().Count();
            if (amount > distinctCount)
            {
                amount = distinctCount;
            }

            List<T> returnList = new List<T>();

            bool isDup = false;
            T item = default(T);

            do
            {
                lock (list)
                {
                    do
                    {
                        item = list.GetRandomItem();
                        isDup = returnList.Contains(item);

                        if (!isDup)
                        {
                            returnList.Add(item);

                            if (remove)
                            {
                                list.Remove(item);
                            }
                        }
                    } while (isDup);
                }
            } while (returnList.Count < amount);

            return returnList;
        }

        /// <summary>
        /// Swaps item with the first element instead of shifting the rest: moving c in [a, b, c]
        /// gives [c, b, a]. A null list or item, or an item not in the list, only logs.
        /// </summary>
        public static void ReorderItemFirst<T>(this IList<T> list, T item)
        {
            if (list == null)
            {
                UnityEngine.Debug.LogWarning("null list");
                return;
            }

            if (item == null)
            {
                UnityEngine.Debug.LogWarning("null item for list: " + list);
                return;
            }

            lock (list)
            {
                if (!list.Contains(item))
                {
                    UnityEngine.Debug.Log("list: " + list + " does not contain item: " + item);
                    return;
                }
                var index = list.IndexOf(item);

                list[index] = list[0];
                list[0] = item;
            }
        }

        /// <summary>
        /// Fisher-Yates shuffle on cryptographic random bytes: each step picks an index below
        /// counter and swaps it into position counter-1, after the decrement.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            var provider = new System.Security.Cryptography.RNGCryptoServiceProvider();
            int counter = list.Count;

            while (counter > 1)
            {
                byte[] b = new byte[4];
                uint r;
                do
                {
                    provider.GetBytes(b);
                    r = BitConverter.ToUInt32(b, 0);
                } while (r >= (uint)counter * (UInt32.MaxValue / (uint)counter));

                // Draws at or above the largest multiple of counter that fits in a uint are
                // redrawn, so r % counter is unbiased; for counter 3 the cutoff is 3 *
                // (uint.MaxValue / 3).
                int index = (int)(r % (uint)counter);
                counter--;

                T value = list[index];
                list[index] = list[counter];
                list[counter] = value;
            }
        }

        /// <summary>
        /// The itemList argument is discarded, and each types[i] is repeated percentages[i] times,
        /// so types [a, b] with [2, 1] give [a, a, b]. percentages needs at least as many entries
        /// as types.
        /// </summary>
        public static List<T> PreparePercentList<T>(this List<T> itemList, IList<T> types, IList<int> percentages)
        {
            itemList = new List<T>();

            lock (itemList)
            {
                for (int i = 0; i < types.Count; i++)
                {
                    for (int j = 0; j < percentages[i]; j++)
                    {
                        itemList.Add(types[i]);
                    }
                }

                return itemList;
            }
        }

        /// <summary>
        /// Both branches remove the chosen items from the source, so it shrinks by the smaller of
        /// count and its length. A null list returns null.
        /// </summary>
        public static List<T> ReturnRandomSubList<T>(this List<T> list, int count, bool randomItems)
        {
            if (list != null)
            {
                int listCount = list.Count;
                List<T> returnList = new List<T>();

                int itemsToReturn = count <= listCount ? count : listCount;

                for (int i = 0; i < itemsToReturn; i++)
                {
                    T item;

                    if (randomItems)
                        item = list.GetRandomItem(true);
                    else
                        item = list.GetItemWithIndex(0);

                    returnList.Add(item);
                }

                return returnList;
            }

            return null;
        }

        public static T LastItem<T>(this IList<T> iList)
        {
            return iList != null && iList.Any() ? iList[iList.Count - 1] : default(T);
        }

        /// <summary>
        /// Wraps around, so the item after the last is the first. An item that is not found, or a
        /// null list, yields default.
        /// </summary>
        public static T NextItem<T>(this IList<T> iList, T item)
        {
            T nextItem = default(T);

            if (iList != null && iList.Contains(item))
            {
                nextItem = iList[(iList.IndexOf(item) + 1) % iList.Count];
            }

            return nextItem;
        }

        /// <summary>
        /// A null container counts as containing everything, so a missing filter lets every item
        /// through.
        /// </summary>
        public static bool ContainsOrTrue<T>(this IEnumerable<T> containerList, T checkItem)
        {
            return containerList != null ? containerList.Contains(checkItem) : true;
        }

        #endregion
    }

    public static class ExtensionMethod
    {
        /// <summary>
        /// CrossFadeAlpha scales the rendered alpha and cannot raise it past the Graphic's color
        /// alpha. So a fade to 1 first sets color alpha to 1 and drops the rendered alpha to 0
        /// instantly, and the fade starts from transparent.
        /// </summary>
        public static void CrossFadeAlphaFixed(this UnityEngine.UI.Graphic img, float alpha, float duration, bool ignoreTimeScale = false)
        {
            if (alpha == 1)
            {
                var color = img.color;
                color.a = 1;
                img.color = color;
                img.CrossFadeAlpha(0f, 0, true);
            }
            img.CrossFadeAlpha(alpha, duration, ignoreTimeScale);
        }
    }

    public static class ScrollRectExtensions
    {
        public static void ScrollToTop(this UnityEngine.UI.ScrollRect scrollRect)
        {
            // normalizedPosition (0, 1) is the top-left of the scroll range; ScrollToBottom's (0,
            // 0) is the bottom-left.
            scrollRect.normalizedPosition = new Vector2(0, 1);
        }

        public static void ScrollToBottom(this UnityEngine.UI.ScrollRect scrollRect)
        {
            scrollRect.normalizedPosition = new Vector2(0, 0);
        }
    }
    public static class RectTransofrmExtensions
    {
        /// <summary>
        /// Copies other's world position, scale and rect size, and finally assigns other's pivot to
        /// rt.
        /// </summary>
        public static void MatchOther(this RectTransform rt, RectTransform other)
        {
            var pivot = rt.pivot;
            pivot = other.pivot;
            rt.position = other.position;
            rt.localScale = other.localScale;
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, other.rect.width);
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, other.rect.height);
            rt.pivot = pivot;
        }

        /// <summary>
        /// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right. Width is therefore
        /// corner 3 minus corner 0 in x, and height is corner 1 minus corner 0 in y.
        /// </summary>
        public static float ReturnWorldWidth(this RectTransform rt)
        {
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);

            return corners[3].x - corners[0].x;
        }

        public static float ReturnWorldHeight(this RectTransform rt)
        {
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            return corners[1].y - corners[0].y;
        }
    }
}
