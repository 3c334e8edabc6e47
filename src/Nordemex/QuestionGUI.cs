/*
 * Shows one question on an animated scroll. ShowNextQuestion sets the text while opening the
 * scroll, but the text is only enabled when ScrollToggled reports that the scroll is open. When
 * closing, the text is hidden at once. ToggleScrollImmediate skips the animation and shows or
 * hides the text straight away.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Template.Helpers;
using Zenject;

namespace Template.Nordemex
{
    public class QuestionGUI : MonoBehaviour
    {
        public TextMeshProUGUI questionTxt;
        public ScrollGUI scrollGUI;

        #region DEPENDENCIES

        [System.Serializable]
        public class Settings
        {
            public bool debugOn = false;
        }
        public Settings settings = new Settings();

        AudioManager audioManager;

        [Inject]
        public void Construct(Settings settings, AudioManager audioManager)
        {
            this.settings = settings;
            this.audioManager = audioManager;
        }

        #endregion DEPENDENCIES

        /// <summary>
        /// The "page" sound plays on every call, whether the scroll opens or closes.
        /// </summary>
        public void ShowNextQuestion(bool openScroll, string txt = null, int questionNumber = 0) {
            if (openScroll) {
                // The text is set here but stays hidden until ScrollToggled receives true.
                UpdateQuestionText(txt, questionNumber);
            }
            else {
                ShowQuestionText(false);
            }
            ToggleScroll(openScroll);
            audioManager.PlayEffectClip(0, "page", true);
        }

        public void ToggleScrollImmediate(bool enable) {
            if (scrollGUI != null) {
                scrollGUI.ToggleImmediate(enable);
            }
            ShowQuestionText(enable);
        }

        public void ToggleScroll(bool enable) {
            if (scrollGUI != null) {
                // The string passed here matches the name of the ScrollToggled method below.
                scrollGUI.Toggle(scrollGUI.settings.startDelay, enable, "ScrollToggled");
            }
        }

        public void ScrollToggled(bool isOpen) {
            if (settings.debugOn) {
                Debug.Log("Scroll IsOpen: " + isOpen);
            }
            // A close report does not hide anything here, because ShowNextQuestion has already
            // hidden the text before the close starts.
            if (isOpen) {
                ShowQuestionText(true);
            }
        }

        public void ShowQuestionText(bool enable) {
            questionTxt.enabled = enable;
        }

        public void UpdateQuestionText(string txt, int questionNumber) {
            if (settings.debugOn) {
                Debug.Log("Question: " + questionNumber + ". " + txt);
            }
            Tools.UpdateText(questionTxt, txt);
        }
    }
}
