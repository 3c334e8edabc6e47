/*
 * Extension methods for running actions on objects given as unconstrained type parameters, which
 * are named IModular, IAction and TAction. TakeAction logs a warning and returns when either
 * argument is null, and otherwise runs the action on the object when it is an IAction. Iterate
 * walks a list while holding a lock on it, skips null entries with a warning, and calls
 * TakeAction on each entry when condition returns true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Template.Helpers
{
    // Class to extend IModular classes (ie. TakeAction on IModularClass
    public static class IModularExtentions
    {
        public static void TakeAction<IModular, IAction>(this IModular modularClass, Action<IAction> action)
        {
            if (modularClass == null || action == null)
            {
                Debug.LogWarning("ModularCLass.TakeAction null parameter");
                return;
            }
            if (modularClass is IAction actionClass)
                action(actionClass);
        }

        // Iterate through list of IModular components, if condition is true, take following action
        public static void Iterate<IModular, TAction>(this IList<IModular> list, Func<bool> condition, Action<TAction> taction)
        {
            // The lock is taken on the list object itself, so other code that locks the same list
            // waits until the whole pass ends.
            lock (list)
            {
                if (list == null)
                {
                    Debug.LogWarning("null list");
                    return;
                }

                // When the list is a List<T>, changing it from inside the action ends the loop
                // with an InvalidOperationException.
                foreach (IModular item in list)
                {
                    if (item == null)
                    {
                        Debug.LogWarning("null item for list: " + list.ToString());
                        continue;
                    }

                    // The condition takes no arguments and is evaluated again for each non-null
                    // item, so it cannot inspect the item but may change its answer partway
                    // through the list.
                    if (condition.Invoke())
                        TakeAction(item, taction);
                }
            }
        }
    }
}
