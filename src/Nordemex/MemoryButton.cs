/*
 * Card of a pair-matching memory task: it shows text or an image while open, is clickable only
 * while closed, and takes its face sprite from TaskMemoryUI for its state and matchId. A click
 * sends the card to TaskMemoryUI.AnswerClicked. AnswerFeedback records whether the match was right
 * and starts a flash through AnimHelper, passing this object and the name FlashButtonCompleted as
 * completion target; that starts a coroutine which shows the right or wrong state, waits
 * showMatchDelay, then keeps the card open with the finished-pair sprite or closes it, and asks
 * the UI to check the remaining matches. Init must run first, with a TaskMemoryUI.
 */
using Template;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Template.Helpers;

namespace Template.Nordemex
{
    /*
     * manages the tasks memory buttons
     */
    public class MemoryButton : MonoBehaviour
    {
        public TextMeshProUGUI txt;
        public Button button;
        public Image resultImage;
        public Image contentImage;
        public int matchId;

        /// <summary>
        /// Set by AnswerFeedback and read only after the flash, when ShowMatchResultSeq picks the
        /// outcome.
        /// </summary>
        private bool correctMatch;
        public MemoryButtonState memoryButtonState;
        private AnswerFeedbackSettings answerFeedbackSettings;

        private TaskMemoryUI taskUI;
        private AnimHelper animHelper;

        //init
        public void Init(TaskGenericUI taskUI , AnimHelper animHelper)
        {
            this.taskUI = taskUI as TaskMemoryUI;
            this.animHelper = animHelper;

            // Read through the cast result, so Init needs a TaskMemoryUI or this line throws.
            answerFeedbackSettings = this.taskUI.settings.answerFeedbackSettings;
        }

        //reset values
        public void ResetValue()
        {
            UpdateContentText(string.Empty);
            UpdateContentImage(null);

            // Both are hidden directly because UpdateButtonState skips empty text and null
            // sprites, and both were just cleared.
            ShowContentText(false);
            ShowContentImage(false);

            UpdateButtonState(MemoryButtonState.closed);
        }

        //update values
        public void UpdateContentText(string text)
        {
            if (txt != null)
            {
                txt.UpdateText(text);
            }
        }

        public void UpdateContentImage(Sprite sprite)
        {
            if (contentImage != null)
            {
                contentImage.sprite = sprite;
            }
        }

        void ShowContentImage(bool enable)
        {
            if (contentImage != null)
            {
                contentImage.gameObject.SetActive(enable);
            }
        }

        void ShowContentText(bool enable)
        {
            if (txt != null)
            {
                txt.gameObject.SetActive(enable);
            }
        }

        public void UpdateMatchId(int matchId)
        {
            this.matchId = matchId;
        }

        //update button state
        public void UpdateButtonState(MemoryButtonState memoryButtonState)
        {
            this.memoryButtonState = memoryButtonState;

            // Any state but closed counts as open, e.g. correct and wrong both reveal the content
            // and lock the button.
            bool enable_content = memoryButtonState != MemoryButtonState.closed;
            //show content
            if (!Tools.IsNullOrEmpty(txt.text) )
            {
                ShowContentText(enable_content);
            }

            if (contentImage.sprite != null)
            {
                ShowContentImage(enable_content);
            }        

            //set button interactable
            button.interactable = !enable_content;

            //update button image
            UpdateButtonSprite(taskUI.ReturnMemoryButtonSprite(memoryButtonState, matchId));
        }

        //button clicked
        public void OnButtonClicked()
        {
            object[] coreData = { this };
            taskUI.AnswerClicked(coreData);
        }

        //match feedback 
        public void AnswerFeedback(bool correctMatch)
        {
            this.correctMatch = correctMatch;

            // Flashes settings.memoryButtonCheck over the button image, using delays, flash count,
            // interval and allowed game states from answerFeedbackSettings.
            animHelper.FlashSecondSprite( button.image, taskUI.settings.memoryButtonCheck, 
                                          answerFeedbackSettings.startDelay, 
                                          answerFeedbackSettings.flashTimes, answerFeedbackSettings.flashInterval, 
                                          answerFeedbackSettings.endDelay,
                                          answerFeedbackSettings.activeGameStates,
                                          gameObject, "FlashButtonCompleted");
        }

        //flash button completed
        public void FlashButtonCompleted()
        {
            // Uses the string form of StartCoroutine, which lets StopCoroutine stop it by the same
            // name.
            StartCoroutine("ShowMatchResultSeq");
        }

        IEnumerator ShowMatchResultSeq()
        {
            UpdateButtonState(correctMatch ? MemoryButtonState.correct : MemoryButtonState.wrong);

            yield return new WaitForSeconds(taskUI.settings.showMatchDelay);

            if (correctMatch)
            {
                // A right card stays open and locked but swaps to the sprite for a finished pair.
                UpdateButtonSprite(taskUI.ReturnMemoryButtonCorrectSet(matchId));
            }
            else
            {
                // A wrong card closes again, which hides its content and makes it clickable.
                UpdateButtonState(MemoryButtonState.closed);
            }

            // Runs after the delay in both cases, so the UI checks matches only once the card
            // shows its final look.
            taskUI.CheckRemainingMatches();
        }

        //show button
        public void ShowButton(bool enable)
        {
            gameObject.SetActive(enable);
        }

        // update image 
        public void UpdateButtonSprite(Sprite sprite)
        {
            if (button != null)
            {
                button.image.sprite = sprite;
            }
        }
    }
}
