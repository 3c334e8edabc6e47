/*
 * Keeps a set of button captions and reports button presses as scene player events. Captions are
 * first stored by InitButtonTexts, matched by description, and only reach the TextMeshPro labels
 * when UpdateButtonTexts runs. That happens on an explicit call or automatically at the flow step
 * chosen in settings: Construct, Awake or OnEnable. Button and close clicks are forwarded to
 * SceneStateManager under the event names configured in Settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Nordemex
{
    public class ButtonSelectionPanel : MonoBehaviour
    {
        private Localization localization;
        private GameManager gameManager;
        private SceneStateManager sceneStateManager;
        private AudioManager audioManager;

        public List<SelectionButtonText> selectionButtons = new List<SelectionButtonText>();

        public Settings settings = new Settings();

        [Serializable]
        public class Settings
        {
            public bool debugOn = false;
            /// <summary>
            /// Chooses which of Construct, Awake or OnEnable refreshes the labels; any other value
            /// leaves the refresh to an explicit UpdateButtonTexts call.
            /// </summary>
            public FlowStep updateTextStep;
            public string playerEventButtonClick;
            public string playerEventCloseButtonClick;
        }


        [Inject]
        public void Construct(Localization localization, GameManager gameManager, SceneStateManager sceneStateManager, AudioManager audioManager)
        {
            this.localization = localization;
            this.gameManager = gameManager;
            this.sceneStateManager = sceneStateManager;
            this.audioManager = audioManager;

            // Construct runs on injection, so with this setting the labels are refreshed as soon
            // as dependencies arrive.
            if (settings.updateTextStep == FlowStep.Construct)
                UpdateButtonTexts();
        }

        public void Show(bool enable)
        {
            gameObject.SetActive(enable);
        }

        private void Awake()
        {
            if (settings.updateTextStep == FlowStep.Awake)
                UpdateButtonTexts();
        }

        private void OnEnable()
        {
            // With OnEnable chosen, labels refresh each time Show(true) activates the panel,
            // picking up captions stored since the last showing.
            if (settings.updateTextStep == FlowStep.OnEnable)
                UpdateButtonTexts();
        }

        /// <summary>
        /// Only the stored captionText changes here; visible labels keep their old text until
        /// UpdateButtonTexts runs. Null entries and descriptions with no matching button are
        /// skipped, and if several buttons share a description only the first in the list is
        /// updated.
        /// </summary>
        public void InitButtonTexts(List<TextDescription> textDescriptions)
        {
            foreach (TextDescription textDescription in textDescriptions)
            {
                if (textDescription != null)
                {
                    SelectionButtonText sbt = selectionButtons.FirstOrDefault(item => item.description == textDescription.description);
                    if (sbt != null)
                        sbt.captionText = textDescription.text;
                }
            }
        }

        public void UpdateButtonTexts()
        {
            foreach (SelectionButtonText sbt in selectionButtons)
            {
                if (sbt != null)
                    Tools.UpdateText(sbt.textMesh, sbt.captionText);
            }
        }

        public void ButtonClicked(string value)
        {
            if (settings.debugOn)
                Debug.Log("Selection button: " + value);

            // Without an injected SceneStateManager the click is only logged, and only when debug
            // is on.
            if (sceneStateManager != null)
                sceneStateManager.PlayerEvents(settings.playerEventButtonClick, value);
        }

        public void CloseButtonClicked()
        {
            if (settings.debugOn)
                Debug.Log("Button Selection Panel Close button clicked");

            if (sceneStateManager != null)
                sceneStateManager.PlayerEvents(settings.playerEventCloseButtonClick);
        }
    }

    [Serializable]
    public class SelectionButtonText
    {
        public TMPro.TextMeshProUGUI textMesh;
        public string description;
        public string textKey;
        public string captionText;
    }

    [Serializable]
    public class TextDescription
    {
        public string description;
        public string text;
        public TextDescription()
        {
        }
        public TextDescription(string description, string text)
        {
            this.description = description;
            this.text = text;
        }
    }
}
