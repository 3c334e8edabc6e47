/*
 * Holds one answer button of a task: the task UI pushes text, an optional sprite and a correctness
 * flag into it, and a click reports the button and that flag back to TaskGenericUI.AnswerClicked
 * as an object array. Init must run before any click, because taskUI is set only there.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Template;
using Template.Helpers;

namespace Template.Nordemex
{
    /*
     * manages the tasks answer buttons
     */
    public class AnswerButton : MonoBehaviour
    {
        public TextMeshProUGUI buttonTxt;
        public Image answerImage;
        public Image resultImage;
        public bool isCorrect;

        private TaskGenericUI taskUI;

        //init
        public void Init(TaskGenericUI taskUI)
        {
            this.taskUI = taskUI;
        }

        //update values
        public void UpdateAnswer(string answerTxt, Sprite answerSprite = null)
        {
            if (answerImage != null)
            {
                // The image object is hidden when no sprite is given, so a text-only answer shows
                // no empty image box.
                answerImage.gameObject.SetActive(answerSprite != null);
                answerImage.sprite = answerSprite;
            }
            if (buttonTxt != null)
            {
                // The label is hidden for null or empty text, so an image-only answer shows no
                // blank label.
                buttonTxt.gameObject.SetActive(!Tools.IsNullOrEmpty(answerTxt));
                buttonTxt.text = answerTxt;
            }

        }

        //update correct answer
        public void UpdateCorrect(bool isCorrect)
        {
            this.isCorrect = isCorrect;

            if (resultImage != null)
            {
                // Setting correctness also hides any earlier result mark, so a reused button
                // starts the next question without feedback.
                resultImage.enabled = false;
            }
        }

        //button clicked
        public void OnButtonClicked()
        {
            // The receiver gets the button itself at index 0 and its isCorrect flag at index 1.
            object[] coreData = { this, isCorrect };

            taskUI.AnswerClicked(coreData);
        }

        //result image
        public void ShowResult(bool enable, Sprite resultSprite = null)
        {
            if (resultImage != null)
            {
                resultImage.sprite = resultSprite;
                resultImage.enabled = enable;
            }
        }

        //show button
        public void ShowButton(bool enable)
        {
            gameObject.SetActive(enable);
        }
    }
}
