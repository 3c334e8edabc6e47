/*
 * One cell of the word-search grid, which forwards Unity pointer and drag events to its
 * TaskWordPuzzleUI while active is true. It shows a sprite chosen by the name of its tempState.
 * state holds the lasting result, such as found, while tempState is what is shown during an
 * attempt, and UpdateTempState never lets idle hide a found letter. Init must run before any event
 * or state update, because those read taskWordPuzzleUI.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using TMPro;
using Zenject;
using Template.Helpers;

namespace Template.Nordemex
{
    public class WordPuzzleLetterItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler,
        IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public Image panel;
        public TextMeshProUGUI txt;

        public int rowIndex;
        public int columnIndex;
        /// <summary>
        /// Set while a drag is over this cell; DraggingPointerExitLetter reads it to tell whether
        /// the pointer went back onto an earlier selected letter.
        /// </summary>
        public bool hover;

        public WordLetterState state;
        public WordLetterState tempState;
        /// <summary>
        /// When false, each pointer handler returns early, except that OnEndDrag still logs; the
        /// task creates letters with this false and enables them once the whole grid is built.
        /// </summary>
        public bool active = true;

        public TaskWordPuzzleUI taskWordPuzzleUI;

        public void Init(TaskWordPuzzleUI taskWordPuzzleUI)
        {
            this.taskWordPuzzleUI = taskWordPuzzleUI;

            Debug.Log(gameObject.name + " assigned " + taskWordPuzzleUI.ToString());

            CheckReferences();
        }

        public void UpdateText(string text)
        {
            txt.text = text;
        }

        public void SetTextColor(Color color)
        {
            txt.color = color;
        }

        public void UpdateIndex(int rowIndex, int columnIndex)
        {
            this.rowIndex = rowIndex;
            this.columnIndex = columnIndex;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!active)
            {
                return;
            }

            // Only the left button starts a selection.
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                if (taskWordPuzzleUI.settings.debugOn)
                {
                    Debug.Log("OnPointerDown " + gameObject.name);
                }

                taskWordPuzzleUI.StartAttempt(this);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!active)
            {
                return;
            }

            if (eventData.button == PointerEventData.InputButton.Left
                && taskWordPuzzleUI.settings.debugOn)
            {
                Debug.Log("BeginDrag " + gameObject.name);
            }
        }

        /// <summary>
        /// Kept although empty, because Unity's EventSystem only sends begin-drag and end-drag
        /// events to an object that also handles drag.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (!active)
            {
                return;
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!active)
            {
                return;
            }

            if (taskWordPuzzleUI.settings.debugOn)
            {
                Debug.Log("OnPointerEnter " + gameObject.name);
            }

            // Entering only counts while dragging, so moving over cells with the button up neither
            // sets hover nor extends the selection.
            if (eventData.dragging)
            {
                hover = true;
                taskWordPuzzleUI.DraggingPointerEnterLetter(this);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!active)
            {
                return;
            }

            if (taskWordPuzzleUI.settings.debugOn)
            {
                Debug.Log("OnPointerExit " + gameObject.name);
            }

            if (eventData.dragging)
            {
                hover = false;
                taskWordPuzzleUI.DraggingPointerExitLetter(this);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!active)
            {
                return;
            }

            if (taskWordPuzzleUI.settings.debugOn)
            {
                Debug.Log("OnPointerUp " + gameObject.name);
            }

            // hover is cleared on release, whether or not a drag took place.
            hover = false;
            taskWordPuzzleUI.PointerUpOnLetter(this);
        }

        public void UpdateTempState(WordLetterState newState)
        {
            if (taskWordPuzzleUI.settings.debugOn)
            {
                Debug.Log(gameObject.name.ToString() + " UpateTempState: " + newState.ToString());
            }

            // A found letter asked to go idle shows found again; for example, a letter shared by
            // two words keeps its found look after a wrong attempt crosses it.
            if (newState == WordLetterState.idle && state == WordLetterState.found)
            {
                tempState = state;
            }
            else
            {
                tempState = newState;
            }

            UpdateSprite();
        }

        public void SetState(WordLetterState state)
        {
            Debug.Log(gameObject.name.ToString() + " SetState: " + state.ToString());

            // Sets both the lasting state and the shown state, unlike UpdateTempState.
            tempState = this.state = state;
            UpdateSprite();
        }

        public void UpdateSprite()
        {
            // The sprite key is the state name; for example, tempState attempt looks up the set
            // named "attempt".
            panel.UpdateSprite(taskWordPuzzleUI.settings.letterSprites.ReturnSpriteSet(tempState.ToString()).sprite);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (taskWordPuzzleUI.settings.debugOn)
            {
                Debug.Log("EndDrag " + gameObject.name);
            }

            if(!active)
            {
                return;
            }

            // Unity sends end drag to the object where the drag began, so the first letter of the
            // selection is the one that ends the attempt.
            taskWordPuzzleUI.EndAttempt();
        }

        public void Remove()
        {
            Destroy(gameObject);
        }

        private void CheckReferences()
        {
            if (txt == null)
            {
                txt = GetComponentInChildren<TextMeshProUGUI>();
            }
        }

        public class Factory : PlaceholderFactory<WordPuzzleLetterItem> { }
    }
}
