/*
 * Fills the header of the play panel: the player's avatar sprite, a task's intro text, the
 * countdown and a localized score line. Each method updates its own widget independently, so
 * callers can refresh one part without touching the others. The score line is built from a
 * localized format string looked up by scoreVarLocaleKey.
 */
using System;
using Template.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Nordemex
{
    /// <summary>
    /// Header of the play panel: player avatar, the task's intro text, the countdown display and
    /// the running score.
    /// </summary>
    public class LevelGUI : MonoBehaviour
    {
        public Image playerImage;
        public TextMeshProUGUI introTxt;
        public TextMeshProUGUI scoreTxt;
        public TimerGUI timerGUI;

        public Settings settings = new Settings();
        [Serializable]
        public class Settings
        {
            public bool debugOn = false;
            public string scoreVarLocaleKey;
        }

        private Localization localization;

        [Inject]
        public void Construct(Settings settings, Localization localization)
        {
            this.settings = settings;
            this.localization = localization;
        }

        public void UpdatePlayerAvatar(Sprite avatar)
        {
            Tools.UpdateSprite(playerImage, avatar);
        }

        public void UpdateTexts(TaskGenericType task)
        {
            if (settings.debugOn)
                Debug.Log("Task: " + task.taskId + ", level: " + task.levelId + ", category: " + task.categoryId);

            Tools.UpdateText(introTxt, task.introText);
        }

        public void InitTimer(int seconds)
        {
            // The timer widget is optional; when it is not assigned, InitTimer does nothing.
            if (timerGUI != null)
                timerGUI.Init(seconds);
        }

        public void UpdateScore(int currentScore, int totalScore)
        {
            // The localized text is used as a composite format string, with {0} for the current
            // score and {1} for the total. For example, a format of "{0}/{1}" with 3 and 10 gives
            // "3/10". A format that refers to an index above 1 makes string.Format throw a
            // FormatException.
            Tools.UpdateText(scoreTxt, string.Format(localization.Txt(settings.scoreVarLocaleKey), currentScore, totalScore));
        }
    }
}
