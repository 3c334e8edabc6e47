/*
 * Shows the score when a task ends and can start a mentor dialogue chosen by score band. Its
 * settings field uses the namespace-level Settings class declared below, which holds the
 * localization key for the score text and the two band limits. UpdateScore formats the text and
 * then picks the "low", "medium" or "high" completed-task dialogue from DialogueManager.
 */
using UnityEngine;
using TMPro;
using Template.Helpers;
using Zenject;

namespace Template.Nordemex
{
    public class SavePanel : MonoBehaviour
    {        
        public TextMeshProUGUI pointsTxt;

        public Settings settings = new Settings();

        #region DEPENDENCIES

        Localization localization;
        DialogueUI dialogueUI;
        DialogueManager dialogueManager;

        [Inject]
        public void Construct(Localization localization, DialogueUI dialogueUI, DialogueManager dialogueManager)
        {
            this.localization = localization;
            this.dialogueUI = dialogueUI;
            this.dialogueManager = dialogueManager;
        }

        #endregion DEPENDENCIES

        #region Control

        #region UI

        public void ShowPanel(bool enabled) {
            this.gameObject.SetActive(enabled);
        }

        /// <summary>
        /// Update score text with localized string
        /// </summary>
        /// <param name="earnedScore"></param>
        /// <param name="totalScore"></param>
        public void UpdateScore(int earnedScore = 0, int totalScore = 10, bool showMentorDialogue = false) {
            // The localized format gets the earned score as {0} and the total as {1}. The defaults
            // are 0 and 10.
            Tools.UpdateText(pointsTxt, string.Format(localization.Txt(settings.scoreVarLocaleKey), earnedScore, totalScore));
            if (showMentorDialogue) {
                // The bands are inclusive upper limits checked in order. Example: with lowScore 3
                // and mediumScore 7, a score of 3 is low, 5 is medium and 8 is high.
                if (earnedScore <= settings.lowScore) {
                    dialogueUI.CreateDialogueSet(dialogueManager.ReturnTaskCompletedDialogueSet("low"), null , false, true, true, true);
                }
                else if (earnedScore <= settings.mediumScore) {
                    dialogueUI.CreateDialogueSet(dialogueManager.ReturnTaskCompletedDialogueSet("medium"), null , false, true, true, true);
                }
                else {
                    dialogueUI.CreateDialogueSet(dialogueManager.ReturnTaskCompletedDialogueSet("high"), null , false, true, true, true);
                }
            }
        }

        #endregion UI

        #endregion Control
    }

    #region Settings

    /// <summary>
    /// Serialized settings used by SavePanel: the localization key for the score text and the
    /// inclusive upper score limits for the low and medium dialogue bands.
    /// </summary>
    [System.Serializable]
    public class Settings
    {
        // dependencies
        public string scoreVarLocaleKey;
        // runtime vars
        public int lowScore;
        public int mediumScore;
    }

    #endregion
}
