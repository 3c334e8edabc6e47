/*
 * Runs one task at a time for the current unit. CreateTaskUI picks a UI factory from the runtime
 * type of the task data, places the new UI under taskParent, initializes it and shows its first
 * question, then either opens the intro panel or starts the play timer. The task UI reports back
 * through PlayerAnswered, which after a delay asks it to advance unless time is up, and through
 * TaskCompleted, which stops the timer, keeps the earned score and opens the save panel. The save,
 * discard, time-up and close-results handlers then record the unit status through the login
 * manager and hand control back to the play manager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using Template.Helpers;

namespace Template.Nordemex
{
    public class TaskManager : MonoBehaviour
    {
        /// <summary>
        /// Configuration shared with the task UIs: the memory and multiple-choice UIs copy their
        /// own sub-settings from here in Init, so values set on their prefabs are replaced by
        /// these.
        /// </summary>
        [System.Serializable]
        public class Settings
        {
            public bool debugOn;
            /// <summary>
            /// When true, PlayerAnswered pushes the running score to the level GUI after every
            /// answer.
            /// </summary>
            public bool updateScorePoints;
            public int defaultTotalTaskScore;
            public string clickSfx;

            public TaskEffects taskEffects = new TaskEffects();
            public List<SettingGameObject> questionPrefabs = new List<SettingGameObject>();
            public List<SettingSprite> settingSprites = new List<SettingSprite>();
            public TaskTrueFalseUI.Settings taskTrueFalseUISettings = new TaskTrueFalseUI.Settings();
            public TaskMultipleChoiceUI.Settings taskMultipleChoiceSettings = new TaskMultipleChoiceUI.Settings();
            public TaskDecisionTreeUI.Settings taskDecisionTreeUISettings = new TaskDecisionTreeUI.Settings();
            public TaskMemoryUI.Settings taskMemoryUISettings = new TaskMemoryUI.Settings();
            public TaskDragUI.Settings taskDragUISettings = new TaskDragUI.Settings();
            public TaskWordPuzzleUI.Settings taskWordPuzzleUISettings = new TaskWordPuzzleUI.Settings();

            [System.Serializable]
            public class TaskEffects
            {
                /// <summary>
                /// Seconds NextQuestionSeq waits after an answer before the current UI is asked to
                /// advance.
                /// </summary>
                public float nextQuestionDelay;
            }

            /// <summary>
            /// Returns the first entry whose description equals the argument exactly, or null when
            /// none does; with duplicate descriptions only the first entry is reachable.
            /// </summary>
            public SettingGameObject ReturnTaskPrefab(string description)
            {
                return questionPrefabs.FirstOrDefault(item => item.description == description);
            }

            /// <summary>
            /// Same lookup for sprites; callers that read .sprite on the result need a matching
            /// entry to exist, or they get a null reference.
            /// </summary>
            public SettingSprite ReturnSettingSprite(string description)
            {
                return settingSprites.FirstOrDefault(item => item.description == description);
            }
        }
        [System.Serializable]
        public class SettingGameObject
        {
            public string description;
            public GameObject gameObject;
        }

        [System.Serializable]
        public class SettingSprite
        {
            public string description;
            public Sprite sprite;
        }

        /// <summary>
        /// Replaced by the injected instance in Construct.
        /// </summary>
        public Settings settings = new Settings();
        public Transform taskParent;

        public GameObject timeUpPanel;

        /// <summary>
        /// Per-task state: currentTask and currentTaskUI are set by CreateTaskUI, currentTaskScore
        /// by TaskCompleted, and ClearCurrentTask resets the task, result and score but only erases
        /// the UI without dropping the reference.
        /// </summary>
        TaskGenericUI currentTaskUI;
        bool currentQuestionResult;
        int currentTaskScore;
        List<TaskGenericType> taskSets = new List<TaskGenericType>();
        TaskGenericType currentTask;

        Localization localization;
        ContentManager contentManager;
        LoginManager loginManager;

        PlayManager playManager;
        GameManager gameManager;
        AudioManager audioManager;
        LevelGUI levelGUI;
        LevelManager levelManager;
        MentorManager mentorManager;
        SavePanel savePanel;
        ResultPanel resultPanel;
        IntroTaskPanel introTaskPanel;

        TaskTrueFalseUI.Factory taskTrueFalseUIFactory;
        TaskMultipleChoiceUI.Factory taskMultipleChoiceUIFactory;
        TaskDecisionTreeUI.Factory taskDecisionTreeUIFactory;
        TaskMemoryUI.Factory taskMemoryUIFactory;
        TaskDragUI.Factory taskDragUIFactory;
        TaskWordPuzzleUI.Factory taskWordPuzzleUIFactory;

        /// <summary>
        /// Zenject calls this before the component is used; every other method reads these fields
        /// and fails on a null reference if injection has not happened.
        /// </summary>
        [Inject]
        public void Construct(Settings settings, Localization localization, ContentManager contentManager, LoginManager loginManager, PlayManager playManager, GameManager gameManager, AudioManager audioManager,
            LevelGUI levelGUI, LevelManager levelManager, MentorManager mentorManager, SavePanel savePanel, ResultPanel resultPanel, IntroTaskPanel introTaskPanel,
            TaskTrueFalseUI.Factory taskTrueFalseUIFactory, TaskMultipleChoiceUI.Factory taskMultipleChoiceUIFactory, TaskDecisionTreeUI.Factory taskDecisionTreeUIFactory,
            TaskMemoryUI.Factory taskMemoryUIFactory, TaskDragUI.Factory taskDragUIFactory, TaskWordPuzzleUI.Factory taskWordPuzzleUIFactory)
        {
            this.settings = settings;
            this.localization = localization;
            this.contentManager = contentManager;
            this.loginManager = loginManager;

            this.playManager = playManager;
            this.gameManager = gameManager;
            this.audioManager = audioManager;

            this.levelGUI = levelGUI;
            this.levelManager = levelManager;
            this.savePanel = savePanel;
            this.resultPanel = resultPanel;
            this.savePanel = savePanel;
            this.mentorManager = mentorManager;
            this.introTaskPanel = introTaskPanel;

            this.taskTrueFalseUIFactory = taskTrueFalseUIFactory;
            this.taskMultipleChoiceUIFactory = taskMultipleChoiceUIFactory;
            this.taskDecisionTreeUIFactory = taskDecisionTreeUIFactory;
            this.taskMemoryUIFactory = taskMemoryUIFactory;
            this.taskDragUIFactory = taskDragUIFactory;
            this.taskWordPuzzleUIFactory = taskWordPuzzleUIFactory;
        }

        /// <summary>
        /// The timer is set to 0 as part of the reset; the UI is erased only if one was created.
        /// </summary>
        public void ClearCurrentTask()
        {
            currentTask = null;
            currentQuestionResult = false;
            currentTaskScore = 0;
            playManager.SetTimer(0);

            if (currentTaskUI != null)
            {
                currentTaskUI.Erase();
            }
        }

        /// <summary>
        /// Order matters: the UI is created, parented, given this manager, fed its data and only
        /// then asked for its first question.
        /// </summary>
        public void CreateTaskUI(TaskGenericType taskGenericType)
        {
            currentQuestionResult = false;

            currentTask = taskGenericType;
            CreateTaskSwitch(currentTask);

            // SetParent keeps the world transform by default, so scale and local position are
            // reset afterwards to place the UI at the parent's origin at unit scale.
            currentTaskUI.transform.SetParent(taskParent);
            currentTaskUI.transform.localScale = Vector3.one;
            currentTaskUI.transform.localPosition = Vector3.zero;
            // Init has to run before InitData because the UIs copy their settings from this
            // manager in Init, and the multiple-choice InitData reads those settings to pick its
            // points per answer.
            currentTaskUI.Init(this, taskParent);
            currentTaskUI.InitData(currentTask);
            currentTaskUI.CreateNextQuestion();

            // The timer is started here only when there is no intro text.
            if (!Tools.IsNullOrEmpty(currentTask.introText))
            {
                ShowIntroTxt(currentTask.introText);
            }
            else
            {
                playManager.StartTimer();
            }
        }

        /// <summary>
        /// Matches the exact runtime type, so a subclass of one of these sets matches none of them;
        /// when nothing matches, currentTaskUI keeps whatever value it already had.
        /// </summary>
        void CreateTaskSwitch(TaskGenericType taskGenericType)
        {
            var type = taskGenericType.GetType();

            currentTaskUI = type == typeof(TrueFalseSet) ? taskTrueFalseUIFactory.Create() :
                type == typeof(MultipleChoiceSet) ? taskMultipleChoiceUIFactory.Create() :
                type == typeof(DecisionTreeSet) ? taskDecisionTreeUIFactory.Create() :
                type == typeof(MemorySet) ? taskMemoryUIFactory.Create() :
                type == typeof(DragSet) ? taskDragUIFactory.Create() :
                type == typeof(WordPuzzleSet) ? taskWordPuzzleUIFactory.Create() : currentTaskUI;
        }

        void ShowIntroTxt(string txt)
        {
            introTaskPanel.UpdateIntroTxt(txt);
            introTaskPanel.ShowPanel(true);
        }

        /// <summary>
        /// Called by a UI after each answer; the score is shown only when updateScorePoints is on,
        /// and advancing is always deferred to NextQuestionSeq, which is started by name.
        /// </summary>
        public void PlayerAnswered(int currentScore, int totalScore, bool isCorrect = false)
        {
            currentQuestionResult = isCorrect;

            if (settings.debugOn)
            {
                Debug.Log((isCorrect ? "Correct" : "Wrong") + ", score: " + currentScore + "/" + totalScore);
            }
            if (settings.updateScorePoints)
            {
                levelGUI.UpdateScore(currentScore, totalScore);
            }
            StartCoroutine("NextQuestionSeq");
        }

        /// <summary>
        /// After the delay, the UI is asked for its next question only if it still exists and the
        /// session's time has not run out, so an answer given just before time-up does not advance
        /// the task.
        /// </summary>
        IEnumerator NextQuestionSeq()
        {
            yield return new WaitForSeconds(settings.taskEffects.nextQuestionDelay);
            if (currentTaskUI != null && !gameManager.gameSession.timeUp)
            {
                currentTaskUI.CheckNextQuestion();
            }
        }

        /// <summary>
        /// Called by a UI when it finishes; stores earnedScore for UpdateUnitStatus and swaps the
        /// task panel for the save panel.
        /// </summary>
        public void TaskCompleted(int earnedScore, int totalScore)
        {
            playManager.StopTimer();

            currentTaskScore = earnedScore;

            if (settings.debugOn)
            {
                Debug.Log("TaskId: " + currentTask.taskId + " completed, earned points: " + currentTaskScore);
            }
            currentTaskUI.ShowPanel(false);
            // The third argument is true for every category except the level's special category.
            savePanel.UpdateScore(earnedScore, totalScore, currentTask.categoryId != levelManager.settings.specialCategoryId);
            savePanel.ShowPanel(true);
        }

        public void StopTimer()
        {
            playManager.StopTimer();
        }

        public void PauseTimer(bool paused)
        {
            playManager.PauseTimer(paused);
        }

        public int RemainingTime()
        {
            return playManager.RemainingTimer();
        }

        public bool IsOutOfTime()
        {
            return gameManager.gameSession.timeUp;
        }

        /// <summary>
        /// Only moves on to the results panel; the completed status is recorded later, when the
        /// results are closed.
        /// </summary>
        public void SaveButtonClicked()
        {
            PlayClickSfx();

            savePanel.ShowPanel(false);
            resultPanel.ShowResults(currentTaskUI, mentorManager.ReturnCurrentMentorSet());
        }

        /// <summary>
        /// Records the unit as incomplete and reports the task to the play manager as not
        /// completed.
        /// </summary>
        public void DiscardButtonClicked()
        {
            UpdateUnitStatus(UnitStatus.incomplete);

            PlayClickSfx();

            savePanel.ShowPanel(false);
            playManager.TaskCompleted(false);
        }

        /// <summary>
        /// Same outcome as discarding, reached from the time-up panel.
        /// </summary>
        public void TimeUpOkButtonClicked()
        {
            UpdateUnitStatus(UnitStatus.incomplete);

            timeUpPanel.gameObject.SetActive(false);
            playManager.TaskCompleted(false);
        }

        public void CloseResultsButtonClicked()
        {
            UpdateUnitStatus(UnitStatus.completed);

            resultPanel.ShowPanel(false);
            currentTaskUI.ShowPanel(false);
            playManager.TaskCompleted(true);
        }

        /// <summary>
        /// Needs currentTask to be set, so it cannot run after ClearCurrentTask; the score sent is
        /// currentTaskScore, which is 0 unless TaskCompleted ran for this task.
        /// </summary>
        public void UpdateUnitStatus(UnitStatus newStatus)
        {
            loginManager.UpdateUserDataLevels(playManager.currentUnit.settings.unitId, currentTask.taskId, currentTaskScore, newStatus, false);
            loginManager.UpdateScore(false);
        }

        public int RemainingQuestions()
        {
            return taskSets.Count;
        }

        /// <summary>
        /// Does nothing when no click clip name is configured.
        /// </summary>
        public void PlayClickSfx()
        {
            if (!Tools.IsNullOrEmpty(settings.clickSfx))
            {
                audioManager.PlayEffectClip(0f, settings.clickSfx, true);
            }
        }

        /// <summary>
        /// Writes the animating flag on the game manager reached through the play manager.
        /// </summary>
        public void SetAnimating(bool enable)
        {
            playManager.gameManager.isAnimating = enable;
        }
    }
}
