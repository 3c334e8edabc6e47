/*
 * Moves UI focus between selectable controls with a key, going backward while Shift is held. At
 * Start it takes a snapshot of Selectable.allSelectables and sorts it into reading order: top rows
 * first, and left to right within a row. The list does not refresh on its own, so SortSelectables
 * must be called again after controls appear or disappear. On a key press, the current selection's
 * position in the list decides the next control; with nothing selected, focus goes to the first
 * one.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Zenject;

namespace Template.Helpers
{
    public class UITabNavigator : MonoBehaviour
    {
        public bool                 debugOn;
        public UpdateMethod         updateMethod;
        public bool                 wrapAround;
        public KeyCode[]            keyCodes;
        private List<Selectable>    orderedSelectables = new List<Selectable>();

        void Start()
        {
            SortSelectables();
        }

        void Update()
        {
            if (updateMethod == UpdateMethod.update)
            {
                CheckInputKeys();
            }
        }

        void FixedUpdate()
        {
            if (updateMethod == UpdateMethod.fixedUpdate)
            {
                CheckInputKeys();
            }
        }

        void CheckInputKeys()
        {
            if (Tools.AnyKeyCodeDown(keyCodes, debugOn))
            {
                HandleHotkeySelect(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift), wrapAround);
            }
        }

        public void SortSelectables()
        {
            // allSelectables holds only the active, enabled selectables present at the time of the
            // call.
            List<Selectable> selectables = Selectable.allSelectables;

            orderedSelectables = new List<Selectable>(selectables.Count);

            for (int i = 0; i < selectables.Count; i++)
            {
                Selectable selectableToSort = selectables[i];
                // This is an insertion sort: each control is placed among those already sorted, so
                // after step i the first i+1 entries are in order.
                orderedSelectables.Insert(FindSortedIndexForSelectable(i, selectableToSort), selectableToSort);
            }
        }

        public void ClearSelectables()
        {
            orderedSelectables.Clear();
        }

        void HandleHotkeySelect(bool isNavigateBackward, bool isWrapAround)
        {
            GameObject selectedGameObject = EventSystem.current.currentSelectedGameObject;

            // An absent or inactive current selection is treated as no selection.
            if (selectedGameObject != null && selectedGameObject.activeInHierarchy)
            {
                Selectable selectedSelectable = selectedGameObject.GetComponent<Selectable>();

                if (selectedSelectable != null)
                {
                    Selectable nextSelectable = FindNextSelectable(orderedSelectables.IndexOf(selectedSelectable), isNavigateBackward, isWrapAround);

                    if (nextSelectable != null)
                    {
                        nextSelectable.Select();
                    }
                }
                else
                {
                    // A selected object without a Selectable component also falls back to the
                    // first control.
                    SelectFirstSelectable();
                }
            }
            else
            {
                SelectFirstSelectable();
            }
        }

        void SelectFirstSelectable()
        {
            if (orderedSelectables.Any())
            {
                Selectable selectableToSelect = orderedSelectables[0];
                selectableToSelect.Select();
            }
        }

        Selectable FindNextSelectable(int currentSelectableIndex, bool isNavigateBackward, bool isWrapAround)
        {
            Selectable nextSelectable = null;

            int numOrderSelectable = orderedSelectables.Count;

            // With zero or one entry there is nowhere to move, so null is returned and focus stays
            // where it is.
            if (numOrderSelectable > 1)
            {
                if (isNavigateBackward)
                {
                    // A selection missing from the sorted list (index -1) counts as the first entry.
                    if (currentSelectableIndex <= 0)
                    {
                        // Without wrap-around, the ends return null and focus stays put.
                        nextSelectable = isWrapAround ? orderedSelectables[numOrderSelectable - 1] : null;
                    }
                    else
                    {
                        nextSelectable = orderedSelectables[currentSelectableIndex - 1];
                    }
                }
                else
                {
                    if (currentSelectableIndex == numOrderSelectable - 1)
                    {
                        nextSelectable = isWrapAround ? orderedSelectables[0] : null;
                    }
                    else
                    {
                        nextSelectable = orderedSelectables[currentSelectableIndex + 1];
                    }
                }
            }

            return nextSelectable;
        }

        /// <summary>
        /// Walks backward through the sorted part, one step per recursive call, while the new
        /// control belongs before the entry to its left; higher y comes first, and on equal y the
        /// smaller x comes first. Example: with [A at y 100] already sorted and B at y 200, A is
        /// lower than B, so the call recurses to index 0 and B is inserted before A, giving [B, A].
        /// Recursion depth grows with how far a control moves.
        /// </summary>
        int FindSortedIndexForSelectable(int selectableIndex, Selectable selectableToSort)
        {
            int sortedIndex = selectableIndex;

            if (selectableIndex > 0)
            {
                int prevSelectableIndex = selectableIndex - 1;
                Vector3 prevSelectablePosition = orderedSelectables[prevSelectableIndex].transform.position;
                Vector3 selectableToSortPosition = selectableToSort.transform.position;

                if (prevSelectablePosition.y < selectableToSortPosition.y ||
                    (prevSelectablePosition.y == selectableToSortPosition.y && prevSelectablePosition.x > selectableToSortPosition.x))
                {
                    sortedIndex = FindSortedIndexForSelectable(prevSelectableIndex, selectableToSort);
                }
            }

            return sortedIndex;
        }
    }
}
