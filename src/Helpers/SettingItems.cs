/*
 * Lists of preset values for game settings, each with a selected index chosen in the interface and
 * a way to read the selected or a random entry. SettingItem carries the shared text, selected
 * index and out-of-range warning, and ItemCount lets UISelectorItem size its slider without
 * knowing the value type. Each subclass logs a warning and returns its type's default, 0 or false,
 * when the index is past the end of its list. The min-max variants return a random value inside
 * the chosen range instead of a stored one.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Template.Helpers
{
    [Serializable]
    public class SettingItem
    {
        public string               description;
        public string               text;
        public int                  selectedItemIndex;

        /// <summary>
        /// The base count is zero; each subclass overrides it with its list size.
        /// </summary>
        public virtual int ItemCount()
        {
            return 0;
        }

        public virtual void Debuger(int index, int listCount)
        {
            Debug.LogWarning("Index " + index + " out of list range: " + listCount);
        }
    }

    [Serializable]
    public class SettingInt : SettingItem
    {
        public List<int>             items = new List<int>();
        
        /// <summary>
        /// Only the upper bound is checked; an index equal to or past Count logs and returns 0.
        /// </summary>
        public virtual int ReturnItem(int index)
        {
            if (index < items.Count)
            {
                return items[index];
            }
            else
            {
                Debuger(index, items.Count);
                return 0;
            }
        }

        public virtual int ReturnSelected()
        {
            return ReturnItem(selectedItemIndex);
        }

        /// <summary>
        /// Random.Range with ints excludes the upper bound, so the index stays below Count; an
        /// empty list gives Range(0, 0), which is 0, so the call logs and returns 0.
        /// </summary>
        public virtual int ReturnRandom()
        {
            return ReturnItem(UnityEngine.Random.Range(0, items.Count));
        }

        public override int ItemCount()
        {
            return items.Count;
        }
    }

    [Serializable]
    public class SettingIntMinMax : SettingItem
    {
        public List<IntMinMax>       items = new List<IntMinMax>();

        public int ReturnItem(int index)
        {
            if (index < items.Count)
            {
                // The int overload of Random.Range excludes max, so a range with min 3 and max 6
                // yields 3, 4 or 5, never 6.
                return UnityEngine.Random.Range(items[index].min, items[index].max);
            }
            else
            {
                Debuger(index, items.Count);
                return 0;
            }
        }

        public virtual int ReturnSelected()
        {
            return ReturnItem(selectedItemIndex);
        }

        public virtual int ReturnRandom()
        {
            return ReturnItem(UnityEngine.Random.Range(0, items.Count));
        }

        public override int ItemCount()
        {
            return items.Count;
        }
    }

    [Serializable]
    public class SettingFloat : SettingItem
    {
        public List<float>           items = new List<float>();

        public virtual float ReturnItem(int index)
        {
            if (index < items.Count)
            {
                return items[index];
            }
            else
            {
                Debuger(index);
                return 0;
            }
        }

        public virtual float ReturnSelected()
        {
            return ReturnItem(selectedItemIndex);
        }

        public virtual float ReturnRandom()
        {
            return ReturnItem(UnityEngine.Random.Range(0, items.Count));
        }

        /// <summary>
        /// A separate one-argument overload that reads items.Count itself; the inherited
        /// two-argument Debuger is still available.
        /// </summary>
        public virtual void Debuger(int index)
        {
            Debug.LogWarning("Index " + index + " out of list range: " + items.Count);
        }

        public override int ItemCount()
        {
            return items.Count;
        }
    }

    [Serializable]
    public class SettingFloatMinMax : SettingItem
    {
        public List<FloatMinMax>     items = new List<FloatMinMax>();

        public float ReturnItem(int index)
        {
            if (index < items.Count)
            {
                // The float overload of Random.Range includes both ends, so max itself can be
                // returned.
                return UnityEngine.Random.Range(items[index].min, items[index].max);
            }
            else
            {
                Debuger(index, items.Count);
                return 0;
            }
        }

        public virtual float ReturnSelected()
        {
            return ReturnItem(selectedItemIndex);
        }

        public virtual float ReturnRandom()
        {
            return ReturnItem(UnityEngine.Random.Range(0, items.Count));
        }

        public override int ItemCount()
        {
            return items.Count;
        }
    }

    [Serializable]
    public class SettingBool : SettingItem
    {
        public List<bool>            items = new List<bool>();

        public virtual bool ReturnItem(int index)
        {
            if (index < items.Count)
            {
                return items[index];
            }
            else
            {
                Debuger(index, items.Count);
                return false;
            }
        }

        public virtual bool ReturnSelected()
        {
            return ReturnItem(selectedItemIndex);
        }

        public virtual bool ReturnRandom()
        {
            return ReturnItem(UnityEngine.Random.Range(0, items.Count));
        }

        public override int ItemCount()
        {
            return items.Count;
        }
    }
}
