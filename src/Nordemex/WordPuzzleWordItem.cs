/*
 * One entry of the word list, showing a word's text and a sprite chosen by the name of its
 * WordItemState; the task sets it hidden and later found. Init must come before UpdateState,
 * because the sprite lookup goes through the task's settings.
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
    public class WordPuzzleWordItem : MonoBehaviour
    {
        public Image wordPanel;
        public TextMeshProUGUI txt;

        /// <summary>
        /// Read by the task to match attempts only against hidden words and to count found words
        /// for the score.
        /// </summary>
        public WordItemState state;

        private TaskWordPuzzleUI taskWordPuzzleUI;

        public void Init(TaskWordPuzzleUI taskWordPuzzleUI)
        {
            this.taskWordPuzzleUI = taskWordPuzzleUI;

            CheckReferences();
        }

        public void UpdateText(string text)
        {
            txt.UpdateText(text);
        }

        public void UpdateState(WordItemState state)
        {
            this.state = state;
            UpdateSprite();
        }

        public void UpdateSprite()
        {
            // wordPanel is optional; without it the state still changes but no sprite is set.
            if (wordPanel != null)
            {
                wordPanel.UpdateSprite(taskWordPuzzleUI.settings.wordSprites.ReturnSpriteSet(state.ToString()).sprite);
            }
        }

        private void CheckReferences()
        {
            if (txt == null)
            {
                txt = GetComponentInChildren<TextMeshProUGUI>();
            }
        }

        public void Remove()
        {
            Destroy(gameObject);
        }

        public class Factory : PlaceholderFactory<WordPuzzleWordItem> { }
    }
}
