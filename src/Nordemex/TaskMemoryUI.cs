/*
 * Runs a memory matching task. Each answer i of the data set gives match id i to two buttons, the
 * text side to memoryButtons[2i] and the image side to memoryButtons[2i+1], after which their
 * on-screen order can be shuffled. The first click leaves a button open; the second blocks input
 * and sends match feedback to both buttons. CheckRemainingMatches acts on every second call,
 * clearing the open pair and either unblocking input or, once every button is correct, stopping
 * the timer and reporting the full configured points to the TaskManager after endTaskDelay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;
using Template.Helpers;


namespace Template.Nordemex
{
    /// <summary>
    /// ReturnMemoryButtonCorrectSet picks the entry at a pair's match id, so entry 0 is used for
    /// pair 0, entry 1 for pair 1, and so on.
    /// </summary>
    [System.Serializable]
    public class MemoryButtonSet
    {
        public string name;
        public Sprite correctSprite;
    }

    [System.Serializable]
    public class AnswerFeedbackSettings
    {
        public float startDelay;
        public int flashTimes;
        public float flashInterval;
        public float endDelay;
        public List<GameState> activeGameStates;

        /// <summary>
        /// Defaults are six flashes 0.2 s apart, a 0.5 s end delay, no start delay, active only in
        /// the inGame state; Unity serialization replaces them with any values saved in the
        /// inspector.
        /// </summary>
        public AnswerFeedbackSettings()
        {
            flashTimes = 6;
            flashInterval = 0.2f;
            endDelay = 0.5f;
            this.activeGameStates = new List<GameState> { GameState.inGame };
        }
    }


    public class TaskMemoryUI : TaskGenericUI
    {
        [System.Serializable]
        public class Settings
        {
            public int totalCorrectPoints;
            public string defaultQuestionTxtLocaleKey;
            public bool shuffleItems;
            public float showMatchDelay;
            public float endTaskDelay;
            public Sprite memoryButtonClosed;
            public Sprite memoryButtonOpen;
            public Sprite memoryButtonCheck;
            public Sprite memoryButtonWrong;
            public AnswerFeedbackSettings answerFeedbackSettings = new AnswerFeedbackSettings();
            public List<MemoryButtonSet> memoryButtonCorrectSets = new List<MemoryButtonSet>();
        }

        public GameObject questionPanel;
        public TextMeshProUGUI questionTxt;
        public Transform answerParent;

        public List<MemoryButton> memoryButtons = new List<MemoryButton>();
        /// <summary>
        /// Replaced in Init by the TaskManager's shared memory settings.
        /// </summary>
        public Settings settings = new Settings();

        int totalMatchSets;
        /// <summary>
        /// Counts CheckRemainingMatches calls for the current pair; it is reset to 0 when a pair is
        /// done and more remain.
        /// </summary>
        int buttonsCompletedShow;
        /// <summary>
        /// openButton is the first button of the pending pair and selectedButton the latest click;
        /// both are cleared once the pair has been handled.
        /// </summary>
        MemoryButton selectedButton;
        MemoryButton openButton;

        MemorySet usedDataSet;

        ContentManager contentManager;
        Localization localization;
        AudioManager audioManager;
        AnimHelper animHelper;

        /// <summary>
        /// CheckReferences runs here, so answerParent must already be assigned when memoryButtons
        /// is empty.
        /// </summary>
        [Inject]
        public void Construct(ContentManager contentManager, Localization localization, AudioManager audioManager, AnimHelper animHelper)
        {
            this.contentManager = contentManager;
            this.audioManager = audioManager;
            this.localization = localization;
            this.animHelper = animHelper;
            CheckReferences();
        }

        public override void Init(TaskManager taskManager, Transform parentTransform)
        {
            this.taskManager = taskManager;
            settings = taskManager.settings.taskMemoryUISettings;
        }

        /// <summary>
        /// taskDataSet has to be a MemorySet, otherwise the cast gives null and the next lines
        /// fail; totalScore is the fixed configured total, however many pairs there are.
        /// </summary>
        public override void InitData(TaskGenericType taskDataSet, params object[] parameters)
        {
            var newDataSet = taskDataSet as MemorySet;
            usedDataSet = Tools.CloneJson(newDataSet);
            totalScore = settings.totalCorrectPoints;
            totalMatchSets = usedDataSet.answers.Count;
        }

        /// <summary>
        /// Builds the whole board in one call; the question text falls back to the localized
        /// default, and input is unblocked only after the buttons are set up.
        /// </summary>
        public override void CreateNextQuestion()
        {
            questionTxt.text = Tools.OrDefault(usedDataSet.questionText, localization.Txt(settings.defaultQuestionTxtLocaleKey));
            ResetPanelItems();
            UpdateAnswerButtons();
            SetBlocker(false);
        }

        /// <summary>
        /// Null entries in memoryButtons are skipped; every other button is re-initialized and
        /// reset to its starting value.
        /// </summary>
        void ResetPanelItems()
        {
            answerParent.gameObject.SetActive(true);
            questionPanel.SetActive(true);

            foreach (var button in memoryButtons)
            {
                if (button != null)
                {
                    button.Init(this, animHelper);
                    button.ResetValue();
                }
            }
            buttonsCompletedShow = 0;
        }

        void UpdateAnswerButtons()
        {
            // Every answer needs exactly two buttons, e.g. 4 answers need 8 buttons; on a mismatch
            // the task ends immediately with the current score and the buttons are left without
            // content.
            if (usedDataSet.answers.Count * 2 != memoryButtons.Count)
            {
                Debug.LogWarning("Memory answers and buttons mismatch");
                taskManager.TaskCompleted(currentScore, totalScore);
                return;
            }

            // For answer 2, buttons 4 and 5 both get match id 2; button 4 shows sideAText and
            // button 5 the sprite named by sideBImage.
            for (int i = 0; i < usedDataSet.answers.Count; i++)
            {
                memoryButtons[i * 2].UpdateMatchId(i);
                memoryButtons[i * 2 + 1].UpdateMatchId(i);
                memoryButtons[i * 2].UpdateContentText(usedDataSet.answers[i].sideAText);
                memoryButtons[i * 2 + 1].UpdateContentImage(contentManager.ReturnSprite(usedDataSet.answers[i].sideBImage));
            }

            // A separate list of transforms is shuffled, so the index pairing inside memoryButtons
            // stays as set above.
            if (settings.shuffleItems)
            {
                List<Transform> listToShuffle = memoryButtons.Select(item => item.transform).ToList();
                Tools.ShuffleSiblings(listToShuffle);
            }
        }

        /// <summary>
        /// The clicked button is always opened; a second click while one is already open checks the
        /// pair instead of replacing openButton.
        /// </summary>
        public override void AnswerClicked(params object[] parameters)
        {
            base.AnswerClicked(parameters);

            selectedButton = parameters[0] as MemoryButton;

            if (taskManager.settings.debugOn)
            {
                Debug.Log("Clicked button with matchId: " + selectedButton.matchId + ", txt: " + selectedButton.txt.text);
            }

            selectedButton.UpdateButtonState(MemoryButtonState.open);

            if (openButton == null)
            {
                if (taskManager.settings.debugOn)
                {
                    Debug.Log("Set as OpenButton");
                }
                openButton = selectedButton;
            }
            else
            {
                // Input stays blocked until CheckRemainingMatches has counted both buttons.
                SetBlocker(true);

                var isMatch = CheckMatch(openButton, selectedButton);

                if (taskManager.settings.debugOn)
                {
                    Debug.Log("Check OpenButton matchId: " + openButton.matchId + ", and SelectedButton matchId: " + selectedButton.matchId + ", " + isMatch);
                }
                selectedButton.AnswerFeedback(isMatch);
                openButton.AnswerFeedback(isMatch);
            }
        }

        bool CheckMatch(MemoryButton buttonA, MemoryButton buttonB)
        {
            return buttonA.matchId == buttonB.matchId;
        }

        /// <summary>
        /// Acts only on the second call for a pair, once both buttons have reported.
        /// </summary>
        public void CheckRemainingMatches()
        {
            if (++buttonsCompletedShow >= 2)
            {
                openButton = selectedButton = null;
                // The task continues while any button is not in the correct state; wrongly matched
                // buttons are still counted as remaining.
                var listRemaining = memoryButtons.Where(item => item.memoryButtonState != MemoryButtonState.correct).ToList();
                if (listRemaining.Any())
                {
                    buttonsCompletedShow = 0;
                    SetBlocker(false);
                }
                else
                {
                    // Sets the animating flag before the delayed end sequence starts.
                    taskManager.SetAnimating(true);
                    StartCoroutine(EndTaskSeq());
                }
            }
        }

        /// <summary>
        /// The timer stops before the delay, so the wait does not use up the remaining time.
        /// </summary>
        IEnumerator EndTaskSeq()
        {
            taskManager.StopTimer();
            yield return new WaitForSeconds(settings.endTaskDelay);
            EndTask();
        }

        void EndTask()
        {
            answerParent.gameObject.SetActive(false);
            questionPanel.SetActive(false);
            CalculateScore();
            taskManager.TaskCompleted(currentScore, totalScore);
        }

        /// <summary>
        /// Always the full configured points; wrong attempts do not lower the score.
        /// </summary>
        void CalculateScore()
        {
            currentScore = settings.totalCorrectPoints;
        }

        /// <summary>
        /// Open, closed and wrong states share one sprite each, the correct state uses the per-pair
        /// sprite, and any other state returns null.
        /// </summary>
        public Sprite ReturnMemoryButtonSprite(MemoryButtonState memoryButtonState, int matchId)
        {
            return memoryButtonState == MemoryButtonState.closed ? settings.memoryButtonClosed :
                memoryButtonState == MemoryButtonState.open ? settings.memoryButtonOpen :
                memoryButtonState == MemoryButtonState.wrong ? settings.memoryButtonWrong :
                memoryButtonState == MemoryButtonState.correct ? ReturnMemoryButtonCorrectSet(matchId) : null;
        }

        /// <summary>
        /// A match id beyond the configured sets returns null instead of a sprite.
        /// </summary>
        public Sprite ReturnMemoryButtonCorrectSet(int index)
        {
            MemoryButtonSet set = null;
            if (index < settings.memoryButtonCorrectSets.Count)
            {
                set = settings.memoryButtonCorrectSets[index];
            }
            return set != null ? set.correctSprite : null;
        }

        public override TaskGenericType ReturnUsedDataSet()
        {
            return usedDataSet;
        }

        public override void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }

        public class Factory : PlaceholderFactory<TaskMemoryUI> { }

        /// <summary>
        /// Fills memoryButtons from the MemoryButton components under answerParent when the list is
        /// null or empty.
        /// </summary>
        void CheckReferences()
        {
            if (memoryButtons == null || (memoryButtons != null && !memoryButtons.Any()))
            {
                memoryButtons = answerParent.GetComponentsInChildren<MemoryButton>().ToList();
            }
        }
    }
}
