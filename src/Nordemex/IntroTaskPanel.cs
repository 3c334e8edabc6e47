/*
 * Intro panel shown before a task: it displays the intro text and, when OK is pressed, plays the
 * click sound, hides itself and starts the play timer through the injected PlayManager, so the
 * timer starts only when the intro is dismissed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Template;
using Template.Helpers;
using Zenject;

namespace Template.Nordemex
{
    /*
     * manages the task ui intro panel
     */
    public class IntroTaskPanel : MonoBehaviour
    {
        public TextMeshProUGUI introTxt;
        public Button okButton;

        //Zenject
        private TaskManager taskManager;
        private PlayManager playManager;

        [Inject]
        public void Construct(TaskManager taskManager, PlayManager playManager)
        {
            this.taskManager = taskManager;
            this.playManager = playManager;
        }

        //show panel
        public void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }

        //update intro text
        public void UpdateIntroTxt(string introText)
        {
            // UpdateText is the shared text helper used by the other task panels.
            introTxt.UpdateText(introText);
        }

        //ok button clicked
        public void OkButtonClicked()
        {
            taskManager.PlayClickSfx();

            ShowPanel(false);

            playManager.StartTimer();
        }
    }
}
