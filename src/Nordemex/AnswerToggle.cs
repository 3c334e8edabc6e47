/*
 * Toggle version of an answer button: the task UI fills it with text, sprite, correctness and a
 * target question id, and when the toggle turns on it reports itself and its correctness to
 * TaskGenericUI.AnswerClicked. Awake fills missing toggle and text references from child
 * components. Init must set the task UI before any toggle change can report.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Template;
using Template.Helpers;

namespace Template.Nordemex
{
    /*
     * manages the tasks answer Togglebuttons
     */
    public class AnswerToggle : MonoBehaviour
    {
        public Toggle toggle;
        public TextMeshProUGUI buttonTxt;
        public Image answerImage;
        public Image resultImage;
        public string buttonNameLocaleKey;
        public bool isCorrect;

        /// <summary>
        /// Set only through UpdateTargetQuestionId or the Inspector; this class never reads it.
        /// </summary>
        public int targetQuestionId;

        private TaskGenericUI taskUI;

        void Awake()
        {
            CheckRefences();
        }

        //init
        public void Init(TaskGenericUI taskUI)
        {
            this.taskUI = taskUI;
        }

        //reset values
        public void ResetValue()
        {
            // If OnToggleClicked is wired to the toggle's change event, this raises it, and that
            // method's isOn check keeps the reset from counting as an answer.
            toggle.isOn = false;
            ShowResult(false);
            // Rebuilds canvases at once so the cleared state is laid out without waiting for the
            // end-of-frame update.
            Canvas.ForceUpdateCanvases();
        }

        //update values
        public void UpdateAnswer(string answerTxt, Sprite answerSprite = null)
        {
            if (answerImage != null)
            {
                answerImage.gameObject.SetActive(answerSprite != null);
                answerImage.sprite = answerSprite;
            }
            if (buttonTxt != null)
            {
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
                resultImage.enabled = false;
            }
        }

        //update target question id
        public void UpdateTargetQuestionId(int targetQuestionId)
        {
            this.targetQuestionId = targetQuestionId;
        }

        //toggle clicked
        public void OnToggleClicked(bool isOn)
        {
            // Reads toggle.isOn rather than the argument; only a switch to on reports, so
            // unchecking or a reset never sends an answer.
            if(toggle.isOn)
            {
                // Index 0 is this toggle and index 1 its isCorrect flag, the same shape
                // AnswerButton sends.
                object[] coreData = { this, isCorrect };
                taskUI.AnswerClicked(coreData);
            } 
        }

        //show result image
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

        //check refereneces
        void CheckRefences()
        {
            if (toggle == null)
            {
                // GetComponentInChildren checks this object first and then its children, so the
                // Inspector slot may stay empty.
                toggle = GetComponentInChildren<Toggle>();
            }

            if (buttonTxt == null)
            {
                buttonTxt = GetComponentInChildren<TextMeshProUGUI>();
            }
        }
    }
}
