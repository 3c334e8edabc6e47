/*
 * Shows a sequence of dialog steps inside a menu panel, one step per continue press, and closes
 * the panel after the last step. Each step updates the text, sprite and sound, and the continue
 * button stays disabled for contineButtonEnableDelay seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
    public class MenuDialog : MonoBehaviour
    {
        public MenuPanelItem dialogText;
        public Button continueButton;

        /// <summary>
        /// Starts at -1 so that the first ContinuePressed, made by Init, shows step 0. Init does
        /// not reset it.
        /// </summary>
        int stepCounter = -1;
        MenuPanel menuPanel;
        Settings settings;

        [Serializable]
        public class Settings : Info
        {
            public float contineButtonEnableDelay;
            public bool typeWriterEffect;
            public List<DialogStep> dialogSteps = new List<DialogStep>();
        }
        [Serializable]
        public class DialogStep
        {
            public string message;
            public AudioClip audioClip;
            public Sprite sprite;
        }

        public void Init(MenuPanel menuPanel, Settings settings)
        {
            this.settings = settings;
            this.menuPanel = menuPanel;
            // A null settings object stops here, so no step is shown.
            if (settings == null)
            {
                return;
            }
            ContinuePressed();
        }
        public void ContinuePressed()
        {
            // Increments before the check: with 3 steps, presses show indices 0, 1 and 2, and the
            // next press closes the panel.
            if (ListContinues(settings.dialogSteps, stepCounter += 1))
            {
                NextMessage();
            }
            else
            {
                menuPanel.ClosePanel();
            }
        }
        public void NextMessage()
        {
            continueButton.interactable = false;
            UpdateParts(settings.dialogSteps[stepCounter]);
            StartCoroutine(DelayButtonInteractionSeq(continueButton, settings.contineButtonEnableDelay));
        }
        void UpdateParts(DialogStep dialogStep)
        {
            dialogText.UpdateText(dialogStep.message, settings.typeWriterEffect);
            dialogText.UpdateSprite(dialogStep.sprite);
            PlaySound(dialogStep.audioClip);
        }
        public void PlaySound(AudioClip audioClip)
        {
            menuPanel.PlaySound(audioClip);
        }
        IEnumerator DelayButtonInteractionSeq(Button button, float delay)
        {
            yield return new WaitForSeconds(delay);
            button.interactable = true;
        }
        // HELPER METHODS
        bool ListContinues<T>(List<T> list, int currentIndex)
        {
            return currentIndex < list.Count;
        }
    }
}
