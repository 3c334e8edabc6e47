/*
 * Drives the play screen of a single task: CreateSelectedTask looks up the task named by
 * currentTaskSavedData, fills the level GUI, arms the timer and builds the task UI before showing
 * the panel. The timer is configured by SetTimer, which calls ResetTimer, while StartTimer is
 * called separately once play begins. Player actions are forwarded as named events to
 * sceneStateManager, and finishing or leaving a task clears the current task before moving to
 * level selection or login.
 */
using UnityEngine;
using UnityEngine.UI;
using Template.Client;
using Template.Helpers;
using Zenject;
using System.Linq;
using Newtonsoft.Json;
using System;

namespace Template.Nordemex
{
    public class PlayManager : MonoBehaviour
    {

        #region external settings

        public GameObject playPanel;
        public Image interactionBlocker;

        //particle target on timer icon, when timer is on particles move from timer to this target.
        public Transform timerParticleTarget;
        #endregion

        [HideInInspector] public Unit currentUnit;
        /// <summary>
        /// Must be set before CreateSelectedTask; its lessonId selects the task to load.
        /// </summary>
        [HideInInspector] public LessonProgress currentTaskSavedData;
        [System.Serializable]
        public class Settings
        {
            public bool debugOn;
        }
        [HideInInspector] public GameManager gameManager;

        /// <summary>
        /// Kept so ResetTimer can re-initialise the GUI with the same limit.
        /// </summary>
        private int  timerDuration;

        public Settings settings = new Settings();
        TaskManager taskManager;
        SceneStateManager sceneStateManager;
        HelpersSettings helpersSettings;
        Timer timer;
        LevelGUI levelGUI;
        LoginManager loginManager;
        ContentManager contentManager;
        AvatarManager avatarManager;

        #region Construct
        /// <summary>
        /// Zenject method injection; a MonoBehaviour gets no constructor arguments, so its
        /// dependencies arrive here.
        /// </summary>
        [Inject]
        public void Construct(PlayManager.Settings settings, TaskManager taskManager, SceneStateManager sceneStateManager, GameManager gameManager, HelpersSettings helpersSettings, Timer timer, LevelGUI levelGUI, LoginManager loginManager, ContentManager contentManager, AvatarManager avatarManager)
        {
            this.settings = settings;
            this.taskManager = taskManager;
            this.sceneStateManager = sceneStateManager;
            this.gameManager = gameManager;
            this.helpersSettings = helpersSettings;
            this.timer = timer;
            this.levelGUI = levelGUI;
            this.loginManager = loginManager;
            this.contentManager = contentManager;
            this.avatarManager = avatarManager;
        }
        #endregion

        public void CreateSelectedTask()
        {
            var task = contentManager.ReturnTaskByTaskId(currentTaskSavedData.lessonId);
            // A missing task stops here, before any GUI, timer or panel change.
            if(task == null)
            {
                Debug.LogWarning("Missing task with lessonId: "+ currentTaskSavedData.lessonId);
                return;
            }

            if(settings.debugOn) Debug.Log("Loaded task:\n" + JsonConvert.SerializeObject(task, Formatting.Indented));

            //update UI with current info
            levelGUI.UpdatePlayerAvatar(avatarManager.ReturnCurrentAvatarSprite());

            levelGUI.UpdateTexts(task);

            //init timer
            SetTimer(task.timeLimit);

            //now create task
            taskManager.CreateTaskUI(task);

            //show play panel
            ShowPlayPanel(true);
        }

        public void ShowPlayPanel(bool enable)
        {
            playPanel.gameObject.SetActive(enable);
        }

        public void SetInteraction(bool enable)
        {
            // Inverted: the blocker is shown when interaction is disabled and hidden when it is
            // enabled.
            interactionBlocker.gameObject.SetActive(!enable);
        }

        public void SetTimer(int timerVal)
        {
            timerDuration = timerVal;
            // The limit is scaled by 1000 for the timer; e.g. a limit of 30 sets totalTime to
            // 30000.
            timer.totalTime = timerDuration * 1000;
            ResetTimer();
        }

        public void ResetTimer()
        {
            timer.Reset();
            // Activation follows helpersSettings.timerSettings.timerOn, not the task; the GUI is
            // then reset to the full limit.
            timer.Activate(helpersSettings.timerSettings.timerOn);

            //reset timer
            levelGUI.InitTimer(timerDuration);
        }

        public void StartTimer()
        {
            timer.StartTimer();
            gameManager.isAnimating = false;
        }

        public void PauseTimer(bool paused)
        {
            timer.Pause(paused);
        }

        public void StopTimer()
        {
            timer.Stop();
        }

        public int RemainingTimer()
        {
            return timer.ReturnTimer();
        }

        public void SelectAnswer(AnswerItem answerItem)
        {
            // Passed to the current scene state by event name, so these strings must match what
            // that state's PlayerEvents handles.
            sceneStateManager.PlayerEvents("SelectAnswer", answerItem);
        }

        public void AnswerFeedbackCompleted(AnswerItem answerItem)
        {
            sceneStateManager.PlayerEvents("AnswerFeedbackCompleted", answerItem);
        }

        /// <summary>
        /// The new-game flag, time-up panel and current task are all reset before either branch
        /// below runs.
        /// </summary>
        public void TaskCompleted(bool saveProgress = false)
        {
            //reset new game flag
            gameManager.gameSession.newGame = true;

            //hide timeup panel
            taskManager.timeUpPanel.gameObject.SetActive(false);

            //clear active task
            taskManager.ClearCurrentTask();
            // With saving, this only raises SaveUserProgress and does not change state itself;
            // without it, level selection opens at once.
            if (saveProgress)
            {
                sceneStateManager.PlayerEvents("SaveUserProgress");
            }
            else
                SaveProgressCompleted();
        }

        public void SaveProgressCompleted()
        {
            sceneStateManager.ChangeState(SceneStates.levelSelection);
        }

        public void TimeUp()
        {
            if (settings.debugOn)
                Debug.Log("Time up");

            // Marking time up also clears perfectLevel, so this session no longer counts as
            // perfect.
            gameManager.gameSession.timeUp = true;
            gameManager.gameSession.perfectLevel = false;
            taskManager.timeUpPanel.gameObject.SetActive(true);
        }

        public void ResetUserData()
        {
            sceneStateManager.PlayerEvents("ResetUserData");
        }

        public void ReturnToMenu()
        {
            // The task is cleared before returning to login; unlike TaskCompleted, the session
            // flags are left unchanged.
            taskManager.ClearCurrentTask();
            sceneStateManager.ChangeState(SceneStates.login);
        }

    }
}
