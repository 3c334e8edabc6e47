/*
 * Draws a countdown bar and an optional number from a shared Timer while a game is in progress.
 * Init must run first to store the total time and fill the bar. After that, Update recomputes the
 * fill fraction, the text and, if enabled, the bar colour, but only while StateManager reports
 * in-game and the timer is running.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zenject;

namespace Template.Helpers
{
    public class TimerGUI : MonoBehaviour
    {
        public Image                timerBar;
        public TextMeshProUGUI      timerTitle;
        public TextMeshProUGUI      timerValue;

        public bool                 showValueTxt;
        public bool                 changeBarColor;
        public Color                fullColor;
        public Color                emptyColor;

        private float               timerBarValue;
        private int                 totalMiliSecs;
        private Timer               timer;
        private StateManager        stateManager;

        [Inject]
        public void Construct(Timer timer, StateManager stateManager)
        {
            this.timer          = timer;
            this.stateManager   = stateManager;
        }
        
        public void Init(int totalSecs)
        {
            totalMiliSecs      = totalSecs * 1000;
            timerBar.fillAmount = 1f;
            timerValue.gameObject.SetActive(showValueTxt);
        }

        public void Show(bool enable)
        {
            gameObject.SetActive(enable);
        }

        private void Update()
        {
            // A missing value text stops the bar updates as well, not just the number.
            if(timerValue == null || !stateManager.InGame() || !timer.running)
            {
                return;
            }

            UpdateTimerAmount();
            UpdateTimerTxt();
            if (changeBarColor) { UpdateColor(); }
        }

        private void UpdateTimerAmount()
        {
            // Remaining fraction of the total: with 30 seconds, stored as 30000, and 12000 passed,
            // the bar is at 0.6.
            timerBarValue = (float)(totalMiliSecs - timer.TimePassed(false)) / totalMiliSecs;
            timerBar.fillAmount = timerBarValue;
        }

        private void UpdateColor()
        {
            // The colour moves toward emptyColor as time runs out; at a fill of 0.6 the blend is
            // 0.4 of the way.
            timerBar.color = Color.Lerp(fullColor, emptyColor, 1- timerBarValue);
        }

        private void UpdateTimerTxt()
        {
            if (timerValue != null)
            {
                timerValue.text = timer.ReturnTimer().ToString();
            }
        }

        /// <summary>
        /// Reads back the number last written by UpdateTimerTxt rather than asking the timer, so it
        /// holds the value from the last frame in which the timer was running.
        /// </summary>
        public int ReturnRemainingTime()
        {
            return int.Parse(timerValue.text);
        }
    }
}
