/*
 * Validates a new username and hands it on once confirmed. Every input change reruns
 * CheckInputText, which shows the OK button only when the trimmed username meets the minimum
 * length and passes Tools.IsValidFilename, and otherwise writes a localized reason.
 * OkButtonClicked asks LoginManager whether the name is taken. A new name invokes the stored
 * NextAction with the test-data toggle in its boolValue, optionally closing the panel first; a
 * taken name shows a message and clears the fields.
 */
using System;
using System.Collections.Generic;
using Template.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Nordemex
{
    public class NewUserPanel : MonoBehaviour
    {
        public Button okButton, cancelButton;
        public Transform inputFieldParent;
        public TMPro.TMP_InputField usernameInputField;
        public Toggle testUserData;
        public TMPro.TextMeshProUGUI feedbackTxt;

        /// <summary>
        /// Every input field under inputFieldParent, filled at injection. ClearInputFields empties
        /// all of them, though only the username field is validated.
        /// </summary>
        private List<TMPro.TMP_InputField> inputFields = new List<TMPro.TMP_InputField>();
        private NextAction nextAction;
        /// <summary>
        /// When false, the panel stays open after a successful OK, and closing is left to the next
        /// action or another caller.
        /// </summary>
        private bool okButtonClosesPanel;

        public Settings settings = new Settings();

        private LoginManager loginManager;
        private AudioManager audioManager;
        private Localization localization;

        [Inject]
        public void Construct(Settings settings, LoginManager loginManager, AudioManager audioManager, Localization localization)
        {
            this.settings = settings;
            this.loginManager = loginManager;
            this.audioManager = audioManager;
            this.localization = localization;
            
            CheckReferences();
        }

        public void SetNextAction(NextAction nextAction, bool okButtonClosesPanel = true)
        {
            this.nextAction = nextAction;
            this.okButtonClosesPanel = okButtonClosesPanel;
        }

        public void ShowPanel(bool enable, bool clear = true)
        {
            gameObject.SetActive(enable);
            // With clear left true, hiding also empties the fields. The feedback is blanked after
            // the recheck, so the panel starts with no message.
            if (clear)
            {
                ClearInputFields();
                UpdateFeedbackText(string.Empty);
            }
        }

        public void ClearInputFields(bool checkInputTxt = true)
        {
            foreach (TMPro.TMP_InputField inputField in inputFields)
            {
                if (inputField != null)
                    inputField.text = string.Empty;
            }

            // The recheck hides the OK button for the now-empty username and leaves the feedback
            // as it was.
            if (checkInputTxt)
                CheckInputText();
        }

        public void InputFieldValueChanged(string description)
        {
            CheckInputText();
        }

        void CheckInputText()
        {
            string username = usernameInputField.text.Trim();

            bool txtOk = InputFieldLenghtOk(usernameInputField) && Tools.IsValidFilename(username);
            
            ShowOkButton(txtOk);

            // Feedback changes only for non-empty input, so an empty field hides OK silently. The
            // invalid-name message takes precedence over the length message: with a minimum of 3,
            // a two-character name that passes the filename check gets the length message.
            if (username.Length > 0)
                UpdateFeedbackText(txtOk ? string.Empty : localization.Txt(!Tools.IsValidFilename(username) ? settings.userNameNotValidLocale : settings.userNameLenthLocale));
        }

        bool CheckInputFields()
        {
            bool allOk = true;
            foreach (TMPro.TMP_InputField inputField in inputFields)
            {
                if (inputField != null && !InputFieldLenghtOk(inputField))
                {
                    allOk = false;
                    break;
                }
            }
            return allOk;
        }

        bool InputFieldLenghtOk(TMPro.TMP_InputField inputField)
        {
            // Length is measured after trimming, so spaces alone never count toward the minimum.
            return inputField.text.Trim().Length >= settings.inputFieldMinChars;
        }

        public void ShowOkButton(bool enable)
        {
            if (okButton != null)
                okButton.gameObject.SetActive(enable);
        }

        #region BUTTONS
        
        public void OkButtonClicked()
        {
            audioManager.PlayEffectClip(0, settings.clickSfx);

            // The existence check uses the trimmed name, while the warning below quotes the raw
            // field text.
            if (!loginManager.UserExists(usernameInputField.text.Trim()))
            {
                if (okButtonClosesPanel)
                    ShowPanel(false);

                if (nextAction != null)
                {
                    // The toggle state reaches the next action through boolValue just before the
                    // action is invoked.
                    nextAction.boolValue = testUserData.isOn;

                    nextAction.InvokeAction();
                }
            }
            else
            {
                string msg = "Username: " + usernameInputField.text + " already exists";
                Debug.LogWarning(msg);
                UpdateFeedbackText(msg);
                // Clearing reruns CheckInputText with an empty name, which hides OK but keeps the
                // message just written.
                ClearInputFields();
            }
        }

        public void CancelButtonClicked()
        {
            audioManager.PlayEffectClip(0, settings.clickSfx);
            
            ClearInputFields();

            ShowPanel(false);
        }

        #endregion

        public void UpdateFeedbackText(string txt)
        {
            if (feedbackTxt != null)
                feedbackTxt.text = txt;
        }

        void CheckReferences()
        {
            inputFields = inputFieldParent.ReturnChildListMonoBehaviour<TMPro.TMP_InputField>();
        }

        [Serializable]
        public class Settings
        {
            public bool debugOn = false;
            public int inputFieldMinChars;
            public string clickSfx;
            public string userNameNotValidLocale;
            public string userNameLenthLocale;
        }
    }
}
