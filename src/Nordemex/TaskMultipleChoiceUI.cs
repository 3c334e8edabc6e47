/*
 * Runs a multiple-choice task one question at a time. InitData clones the set but empties the
 * clone's question list, keeping the original questions as the pool; each CreateNextQuestion draws
 * a random question from that pool, appends it to the clone and fills the toggles with its
 * shuffled answers. Selecting a toggle records it and shows the continue button; continuing stores
 * the player's answer on the question, adds points when correct and reports to the TaskManager,
 * whose delayed call to CheckNextQuestion either shows the next question or completes the task
 * once totalQuestions have been asked.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Zenject;
using Template.Helpers;


namespace Template.Nordemex
{
    public class TaskMultipleChoiceUI : TaskGenericUI
    {
        [System.Serializable]
        public class Settings
        {
            /// <summary>
            /// Points per correct answer; finalTaskCorrectPoints replaces them for tasks in the
            /// level's special category.
            /// </summary>
            public int correctPoints;
            public int finalTaskCorrectPoints;
            /// <summary>
            /// Locale key of a format text that receives the one-based question number and the
            /// total count.
            /// </summary>
            public string questionNumberVarLocaleKey;
        }

        public TextMeshProUGUI questionNumberTxt;
        public TextMeshProUGUI questionTxt;
        public Image questionImage;
        public GameObject questionImagePanel;
        public Transform answerParent;
        public ToggleGroup toggleGroup;
        public List<AnswerToggle> answerToggles = new List<AnswerToggle>();
        public Settings settings = new Settings();

        int totalQuestions;
        MultipleChoiceSet usedDataSet;
        /// <summary>
        /// Pool of questions drawn from, taken from the set passed to InitData rather than from the
        /// clone.
        /// </summary>
        List<MultipleChoiceQuestion> remainingQuestions;
        MultipleChoiceQuestion currentQuestion;
        AnswerToggle selectedAnswer;
        int correctPoints;

        ContentManager contentManager;
        Localization localization;
        AudioManager audioManager;
        LevelManager levelManager;

        [Inject]
        public void Construct(ContentManager contentManager, Localization localization, AudioManager audioManager, LevelManager levelManager)
        {
            this.contentManager = contentManager;
            this.audioManager = audioManager;
            this.localization = localization;
            this.levelManager = levelManager;
            CheckReferences();
        }

        /// <summary>
        /// Resets the score and counter so the same UI instance starts clean for a new task.
        /// </summary>
        public override void Init(TaskManager taskManager, Transform parentTransform)
        {
            this.taskManager = taskManager;
            settings = taskManager.settings.taskMultipleChoiceSettings;
            currentScore = 0;
            // Starts at -1 because CreateNextQuestion increments first, so the first question is
            // number 0 and is shown as 1.
            questionCounter = -1;
            InitAnswerButtons();
        }

        void InitAnswerButtons()
        {
            for (int i = 0; i < answerToggles.Count; i++)
            {
                answerToggles[i].Init(this);
            }
        }

        /// <summary>
        /// taskDataSet has to be a MultipleChoiceSet; the clone's questions are cleared so it ends
        /// up holding only the asked questions, in the order asked, with the player's answers.
        /// </summary>
        public override void InitData(TaskGenericType taskDataSet, params object[] parameters)
        {
            var newDataSet = taskDataSet as MultipleChoiceSet;
            usedDataSet = Tools.CloneJson(newDataSet);
            usedDataSet.questions.Clear();
            remainingQuestions = newDataSet.questions.ToList();
            totalQuestions = newDataSet.questions.Count;
            // With 5 questions and correctPoints 10 outside the special category, totalScore is 5
            // × 10 = 50.
            correctPoints = usedDataSet.categoryId != levelManager.settings.specialCategoryId ? settings.correctPoints : settings.finalTaskCorrectPoints;
            totalScore = totalQuestions * correctPoints;
        }

        public override void CreateNextQuestion()
        {
            questionCounter++;

            // The drawn question is added to the clone, so ContinueButtonClicked's answer fields
            // end up in the set returned by ReturnUsedDataSet.
            currentQuestion = remainingQuestions.GetRandomItem(true);
            usedDataSet.questions.Add(currentQuestion);

            if (taskManager.settings.debugOn)
            {
                Debug.Log("Loaded Question:\n" + JsonConvert.SerializeObject(currentQuestion, Newtonsoft.Json.Formatting.Indented));
            }

            ResetPanelItems();
            UpdateQuestion();
            UpdateAnswers();
            SetBlocker(false);
        }

        /// <summary>
        /// Switch-off is allowed only while resetting, so every toggle can be turned off; disabling
        /// it again keeps the group from being left with nothing selected once the player has
        /// chosen.
        /// </summary>
        void ResetPanelItems()
        {
            toggleGroup.allowSwitchOff = true;

            foreach (var toggle in answerToggles)
            {
                if (toggle != null)
                {
                    toggle.ResetValue();
                    toggle.ShowButton(true);
                }
            }

            toggleGroup.allowSwitchOff = false;

            ShowContinueButton(false);
        }

        void UpdateQuestion()
        {
            questionNumberTxt.text = string.Format(localization.Txt(settings.questionNumberVarLocaleKey), (questionCounter + 1), totalQuestions);
            questionTxt.text = currentQuestion.questionText;
            if (!Tools.IsNullOrEmpty(currentQuestion.questionImage))
            {
                questionImage.sprite = contentManager.ReturnSprite(currentQuestion.questionImage);
            }
            questionImagePanel.SetActive(!Tools.IsNullOrEmpty(currentQuestion.questionImage));
        }

        /// <summary>
        /// Works on a shuffled copy of the answers; toggles beyond the answer count are hidden, and
        /// answers beyond the toggle count are not shown.
        /// </summary>
        void UpdateAnswers()
        {
            List<MultipleChoiceAnswer> answerList = currentQuestion.answers.ToList();
            answerList.Shuffle();

            for (int i = 0; i < answerToggles.Count; i++)
            {
                if (answerList.Count > i)
                {
                    answerToggles[i].Init(this);
                    answerToggles[i].UpdateCorrect(answerList[i].isCorrect);
                    answerToggles[i].UpdateAnswer(answerList[i].answerText, null);
                    answerToggles[i].ShowButton(true);
                }
                else
                {
                    answerToggles[i].ShowButton(false);
                }
            }
        }

        public override void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }

        /// <summary>
        /// Only records the choice and its correctness; scoring waits for the continue button, so
        /// the player can still change the selection.
        /// </summary>
        public override void AnswerClicked(params object[] parameters)
        {
            base.AnswerClicked(parameters);

            selectedAnswer = parameters[0] as AnswerToggle;
            isCorrect = selectedAnswer.isCorrect;

            if (taskManager.settings.debugOn)
            {
                Debug.Log("Clicked answer: " + selectedAnswer.buttonTxt.text);
            }
            ShowContinueButton(true);
        }

        /// <summary>
        /// The player's answer is stored as the selected toggle's label text.
        /// </summary>
        public override void ContinueButtonClicked()
        {
            ShowContinueButton(false);
            ShowAnswers(false);

            currentQuestion.playerAnswer = selectedAnswer.buttonTxt.text;
            currentQuestion.playerAnswerCorrect = isCorrect;

            if (isCorrect)
            {
                currentScore += correctPoints;
            }

            taskManager.PlayClickSfx();
            taskManager.PlayerAnswered(currentScore, totalScore, isCorrect);
        }

        public void ShowAnswers(bool enable)
        {
            foreach (var answerToggle in answerToggles)
            {
                if (answerToggle != null)
                {
                    answerToggle.ShowButton(enable);
                }
            }
        }

        /// <summary>
        /// With 5 questions, after the fifth one the counter is 4, 4 + 1 &lt; 5 is false, and the
        /// task completes.
        /// </summary>
        public override void CheckNextQuestion()
        {
            if (questionCounter + 1 < totalQuestions)
            {
                CreateNextQuestion();
            }
            else
            {
                taskManager.TaskCompleted(currentScore, totalScore);
            }
        }

        public override TaskGenericType ReturnUsedDataSet()
        {
            return usedDataSet;
        }

        /// <summary>
        /// The settings need sprite entries described as correct and wrong; the audio clip uses the
        /// same name.
        /// </summary>
        public override void ShowResultInButtons(bool isCorrect)
        {
            selectedAnswer.ShowResult(true, taskManager.settings.ReturnSettingSprite(isCorrect ? "correct" : "wrong").sprite);
            audioManager.PlayEffectClip(0f, isCorrect ? "correct" : "wrong", false);
            QuestionCompleted();
        }

        public class Factory : PlaceholderFactory<TaskMultipleChoiceUI> { }

        /// <summary>
        /// Fills missing references from children: the first ToggleGroup found, and every
        /// AnswerToggle under answerParent when the list is null or empty.
        /// </summary>
        void CheckReferences()
        {
            if (toggleGroup == null)
            {
                toggleGroup = GetComponentInChildren<ToggleGroup>();
            }
            if (answerToggles == null || (answerToggles != null && !answerToggles.Any()))
            {
                answerToggles = answerParent.GetComponentsInChildren<AnswerToggle>().ToList();
            }
        }
    }
}
