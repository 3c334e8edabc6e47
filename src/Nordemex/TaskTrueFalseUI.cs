/*
 * Runs a true/false quiz over a question set, using two fixed answer toggles labelled with the
 * localized "true" and "false" texts. After injection, Init and InitData run in that order. Each
 * CreateNextQuestion then picks an unused question, records it in a cloned set and refreshes the
 * toggles. AnswerClicked stores the chosen toggle, ContinueButtonClicked scores it and reports to
 * the task manager, ShowResultInButtons marks the choice, and CheckNextQuestion either asks again
 * or completes the task. The current question, selected toggle, isCorrect flag and running score
 * are shared across these steps, so the steps depend on that order.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using TMPro;
using Zenject;
using Template.Helpers;

namespace Template.Nordemex
{
    public class TaskTrueFalseUI : TaskGenericUI
    {
        public TextMeshProUGUI questionNumberTxt;
        public TextMeshProUGUI questionTxt;
        public Transform answerParent;
        public List<AnswerToggle> answerToggles = new List<AnswerToggle>();
        public ToggleGroup toggleGroup;
        /// <summary>
        /// Replaced in Init by the task manager's shared settings, so values set here only matter
        /// before Init runs.
        /// </summary>
        public Settings settings = new Settings();

        private int totalQuestions;
        /// <summary>
        /// Clone of the input set whose question list is rebuilt in the order questions are asked,
        /// with player answers filled in; ReturnUsedDataSet hands this object back.
        /// </summary>
        private TrueFalseSet usedDataSet;
        /// <summary>
        /// Working copy of the questions still available; CreateNextQuestion draws from it.
        /// </summary>
        private List<TrueFalseQuestion> remainingQuestions;
        private TrueFalseQuestion currentQuestion;
        private AnswerToggle selectedAnswer;

        private Localization localization;
        private AudioManager audioManager;
        private ResultPanel resultPanel;

        [Inject]
        public void Construct(Localization localization, AudioManager audioManager, ResultPanel resultPanel)
        {
            this.localization = localization;
            this.audioManager = audioManager;
            this.resultPanel = resultPanel;

            // Runs from injection, so the toggle group and toggles can be found among the children
            // before Init reaches answerToggles[0] and [1].
            CheckReferences();
        }

        public override void Init(TaskManager taskManager, Transform parentTransform)
        {
            this.taskManager = taskManager;

            settings = taskManager.settings.taskTrueFalseUISettings;

            // Starts at -1 because CreateNextQuestion increments before use, making the first
            // question index 0 and its displayed number 1.
            questionCounter = -1;

            InitAnswerButtons();
        }

        /// <summary>
        /// Only the first two toggles are used: index 0 is the "true" answer and index 1 the
        /// "false" answer, and UpdateAnswers relies on that order.
        /// </summary>
        private void InitAnswerButtons()
        {
            answerToggles[0].Init(this);
            answerToggles[1].Init(this);

            answerToggles[0].UpdateAnswer(localization.Txt("true"));
            answerToggles[1].UpdateAnswer(localization.Txt("false"));
        }

        public override void InitData(TaskGenericType taskDataSet, params object[] parameters)
        {
            TrueFalseSet taskTypeSet = taskDataSet as TrueFalseSet;

            // The clone keeps the set's other data but starts with an empty question list, while
            // the input's list is copied into remainingQuestions so drawing questions leaves that
            // list itself unchanged.
            usedDataSet = taskTypeSet.CloneJson();
            usedDataSet.questions.Clear();

            remainingQuestions = taskTypeSet.questions.ToList();
            totalQuestions = taskTypeSet.questions.Count;

            // Maximum score: for example, 5 questions at 10 correctPoints give 50.
            totalScore = totalQuestions * settings.correctPoints;
        }

        public override void CreateNextQuestion()
        {
            questionCounter += 1;

            // pick a question
            currentQuestion = remainingQuestions.GetRandomItem(true);
            // Appending here makes usedDataSet list the questions in the order they were shown.
            usedDataSet.questions.Add(currentQuestion);

            if (taskManager.settings.debugOn)
            {
                Debug.Log("Loaded Question:\n" + JsonConvert.SerializeObject(currentQuestion, Formatting.Indented));
            }

            ResetPanelItems();
            UpdateQuestion();
            UpdateAnswers();

            SetBlocker(false);
        }

        private void ResetPanelItems()
        {
            // allowSwitchOff is opened so the group lets every toggle be cleared, then closed
            // again so that once the player picks, one toggle stays on.
            toggleGroup.allowSwitchOff = true;

            foreach (var item in answerToggles)
            {
                if (item != null)
                {
                    item.ResetValue();
                    item.ShowButton(true);
                }
            }

            toggleGroup.allowSwitchOff = false;

            ShowContinueButton(false);
        }

        private void UpdateQuestion()
        {
            // The locale text is a format string taking the 1-based question number and the total;
            // for example, counter 0 with 5 questions gives 1 and 5.
            questionNumberTxt.text = string.Format(localization.Txt(settings.questionNumberVarLocaleKey), questionCounter + 1, totalQuestions);
            questionTxt.text = currentQuestion.questionText;
        }

        private void UpdateAnswers()
        {
            // Toggle 0 is correct when the statement is true and toggle 1 when it is false, so
            // exactly one of the two is correct.
            answerToggles[0].UpdateCorrect(currentQuestion.isCorrect);
            answerToggles[1].UpdateCorrect(!currentQuestion.isCorrect);
        }

        public override void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }

        public override void AnswerClicked(params object[] parameters)
        {
            base.AnswerClicked(parameters);

            selectedAnswer = parameters[0] as AnswerToggle;
            // A later click overwrites selectedAnswer and isCorrect, so only the last toggle
            // clicked before Continue is scored.
            isCorrect = selectedAnswer.isCorrect;

            if (taskManager.settings.debugOn)
            {
                Debug.Log("Clicked answer: " + selectedAnswer.buttonTxt.text);
            }

            ShowContinueButton(true);
        }

        public override void ContinueButtonClicked()
        {
            ShowContinueButton(false);
            ShowAnswers(false);

            // The player's answer is stored as the localized label of the chosen toggle, not as a
            // boolean.
            currentQuestion.playerAnswer = localization.Txt(selectedAnswer.buttonNameLocaleKey);
            currentQuestion.playerAnswerCorrect = isCorrect;

            // For example, with 10 correctPoints, three correct answers out of five leave
            // currentScore at 30 against a totalScore of 50.
            if (isCorrect)
            {
                currentScore += settings.correctPoints;
            }

            taskManager.PlayClickSfx();
            taskManager.PlayerAnswered(currentScore, totalScore, isCorrect);
        }

        public void ShowAnswers(bool enable)
        {
            foreach (var item in answerToggles)
            {
                if (item != null)
                {
                    item.ShowButton(enable);
                }
            }
        }

        public override void CheckNextQuestion()
        {
            // questionCounter is the 0-based index of the question just answered: with 3 questions
            // it is 2 after the third, 3 < 3 fails, and the task is completed.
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

        public override void ShowResultInButtons(bool isCorrect)
        {
            // Only the selected toggle shows the result; both the sprite and the sound effect are
            // looked up by the key "correct" or "wrong".
            selectedAnswer.ShowResult(true, taskManager.settings.ReturnSettingSprite(isCorrect ? "correct" : "wrong").sprite);
            audioManager.PlayEffectClip(0f, isCorrect ? "correct" : "wrong", false);

            QuestionCompleted();
        }

        private void CheckReferences()
        {
            if (toggleGroup == null)
            {
                toggleGroup = GetComponentInChildren<ToggleGroup>();
            }

            // Falls back to the toggles under answerParent when none were assigned; a null list
            // and an empty list are both treated as unassigned.
            if (answerToggles == null || answerToggles != null && !answerToggles.Any())
            {
                answerToggles = answerParent.GetComponentsInChildren<AnswerToggle>().ToList();
            }
        }

        [System.Serializable]
        public class Settings
        {
            public int correctPoints;
            /// <summary>
            /// Locale key of a format string with {0} for the question number and {1} for the
            /// total.
            /// </summary>
            public string questionNumberVarLocaleKey;
        }

        public class Factory : PlaceholderFactory<TaskTrueFalseUI> { }
    }
}
