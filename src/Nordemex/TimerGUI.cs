/*
 * Holds the title and value labels of a countdown display and gets the shared timer and state
 * manager by injection. Init turns a whole-second duration into milliseconds and shows or hides
 * the value label, while Show toggles the whole display.
 */
using UnityEngine;
using TMPro;
using Template.Helpers;
using Zenject;

namespace Template.Nordemex
{
    public class TimerGUI : MonoBehaviour
    {
        public TextMeshProUGUI timerTitle;
        public TextMeshProUGUI timerValue;

        public bool showValueTxt = false;

        private float remainingTime;
        private int totalMiliSecs;
        private Timer timer;
        private StateManager stateManager;

        [Inject]
        public void Construct(Timer timer, StateManager stateManager)
        {
            this.timer = timer;
            this.stateManager = stateManager;
        }

        public void Init(int totalSecs)
        {
            // Stored in milliseconds, so 30 becomes 30000; any totalSecs above 2147483 overflows
            // int.
            totalMiliSecs = totalSecs * 1000;
            // timerValue must be assigned before Init runs, because it is dereferenced here
            // without a null check.
            timerValue.gameObject.SetActive(showValueTxt);
        }

        public void Show(bool enable)
        {
            gameObject.SetActive(enable);
        }

        void Update()
        {
            if (timerValue == null ||!stateManager.InGame() || !timer.running) return;
        }
    }
}
