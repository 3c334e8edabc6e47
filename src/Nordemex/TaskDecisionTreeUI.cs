/*
 * Runs a branching question task: InitData sets up the set, stores as totalScore the highest
 * single answer score across all questions, and starts at the id of the first question in the
 * list. CreateNextQuestion looks up the question for nextQuestionId, resets the answer toggles and
 * fills them with that question's answers in shuffled order. Picking an answer in AnswerClicked
 * sets nextQuestionId to that answer's target. ContinueButtonClicked then loads the target
 * question when the id is positive, or otherwise ends the run, showing the chosen answer's
 * feedback first if it has any. The final score is the score of the last chosen answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Template.Helpers;
using Zenject;
using TMPro;
using UnityEngine.UI;
using MoreLinq;

namespace Template.Nordemex
{
    public class TaskDecisionTreeUI : TaskGenericUI
    {
        public TextMeshProUGUI questionTxt;
        public Button endTaskButton;
        public Transform answerParent;
        public ToggleGroup toggleGroup;

        int nextQuestionId;
        int totalQuestions;
        DecisionTreeSet usedDataSet;
        DecisionTreeQuestion currentQuestion;
        List<DecisionTreeAnswer> answers;
        DecisionTreeAnswer selectedAnswer;
        ContentManager contentManager;
        Template.Helpers.Localization localization;
        Template.Helpers.AudioManager audioManager;

        public List<DecisionTreeToggle> answerToggles = new List<DecisionTreeToggle>();

        public Settings settings = new Settings();

        [Serializable]
        public class Settings
        {

        }

        /// <summary>
        /// Zenject factory that creates instances of this panel.
        /// </summary>
        public class Factory : PlaceholderFactory<TaskDecisionTreeUI>
        {

        }

        /// <summary>
        /// Called by Zenject at injection time, before Init, so toggles are looked up as soon as
        /// the object exists.
        /// </summary>
        [Inject]
        public void Construct(ContentManager contentManager, Template.Helpers.Localization localization,
            Template.Helpers.AudioManager audioManager)
        {
            this.contentManager = contentManager;
            this.audioManager = audioManager;
            this.localization = localization;
            CheckReferences();
        }

        public override void Init(TaskManager taskManager, Transform parentTransform)
        {
            this.taskManager = taskManager;
            // Replaces the inspector Settings with the shared settings held by the task manager.
            settings = taskManager.settings.taskDecisionTreeUISettings;
        }


        /// <summary>
        /// Requires taskDataSet to be a DecisionTreeSet with at least one question, and every
        /// question needs at least one answer for the max lookup. ReturnUsedDataSet hands back the
        /// set stored here.
        /// </summary>
        public override void InitData(TaskGenericType taskDataSet, params object[] parameters)
        {
            DecisionTreeSet newDataSet = taskDataSet as DecisionTreeSet;
            usedDataSet = newDataSet.CloneJson();
            totalQuestions = newDataSet.questions.Count;
            //get highest possible score for one run through the set
            totalScore = usedDataSet.questions.Max(item => item.answers.MaxBy(ans => ans.answerScore).answerScore);
            nextQuestionId = usedDataSet.questions[0].questionId;
        }

        public override void CreateNextQuestion()
        {
            // Returns null when no question has this id; the panel then keeps whatever it was
            // showing and only logs a warning.
            currentQuestion = ReturnQuestionById(nextQuestionId);
            if (currentQuestion != null)
            {
                questionTxt.text = currentQuestion.questionText;
                if (taskManager.settings.debugOn)
                {
                    Debug.Log("Loaded Question:\n" + Newtonsoft.Json.JsonConvert.SerializeObject(currentQuestion, Newtonsoft.Json.Formatting.Indented));
                }
                ResetPanelItems();
                InitAnswerButtons();
                UpdateAnswers();
                SetBlocker(false);
            }
            else
            {
                Debug.LogWarning("Question Id not found");
            }
        }

        void ResetPanelItems()
        {
            // The group is allowed to have no toggle on while resetting, so every toggle can be
            // turned off. It is then locked again so that, once a choice is made, the player can
            // switch to another answer but cannot clear it.
            toggleGroup.allowSwitchOff = true;
            foreach (DecisionTreeToggle toggle in answerToggles)
            {
                if (toggle != null)
                {
                    toggle.ResetValue();
                    toggle.ShowButton(true);
                }
            }
            toggleGroup.allowSwitchOff = false;
            ShowContinueButton(false);
            ShowEndTaskButton(false);
        }

        /// <summary>
        /// Hides every toggle and turns it off; UpdateAnswers, called right after, shows only the
        /// ones that receive an answer.
        /// </summary>
        void InitAnswerButtons()
        {
            for (int i = 0; i < answerToggles.Count; i++)
            {
                answerToggles[i].ShowButton(false);
                answerToggles[i].toggle.isOn = false;
            }
        }

        void UpdateAnswers()
        {
            // The answers are copied into a new list before shuffling, so only the display order
            // changes and currentQuestion.answers keeps its stored order.
            answers = currentQuestion.answers.ToList();
            answers.Shuffle();
            // Toggles pair with answers by index: with 4 toggles and 3 answers, toggles 0 to 2 are
            // filled and toggle 3 is hidden. Any answers beyond the toggle count are never shown.
            for (int i = 0; i < answerToggles.Count; i++)
            {
                if (i < answers.Count)
                {
                    answerToggles[i].Init(this);
                    answerToggles[i].InitData(answers[i]);
                    answerToggles[i].UpdateTxt(answers[i].answerText);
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
        /// Expects parameters[0] to be the DecisionTreeToggle that was selected. Only the most
        /// recent selection counts, because each call overwrites selectedAnswer and nextQuestionId.
        /// </summary>
        public override void AnswerClicked(params object[] parameters)
        {
            base.AnswerClicked(parameters);
            DecisionTreeToggle tempToggle = parameters[0] as DecisionTreeToggle;
            selectedAnswer = tempToggle.decisionTreeAnswer;
            nextQuestionId = selectedAnswer.targetQuestionId;
            if (taskManager.settings.debugOn)
            {
                Debug.Log("Select answer with targetQuestionId: " + nextQuestionId);
            }
            ShowContinueButton(true);
        }

        public override void ContinueButtonClicked()
        {
            taskManager.PlayClickSfx();
            ShowContinueButton(false);
            // A positive target id continues the tree; zero or a negative id marks the answer as
            // terminal and ends the run.
            if (nextQuestionId > 0)
            {
                CreateNextQuestion();
            }
            else
            {
                // The timer stops before the feedback is shown, so time spent reading it is not
                // counted.
                taskManager.StopTimer();
                answerParent.gameObject.SetActive(false);
                //Tampilkan feedback jika ada atau langsung keluar ke popup end task
                if (selectedAnswer.feedbackText.IsNullOrEmpty())
                {
                    EndTask();
                }
                else
                {
                    ShowFeedbackText();
                    ShowEndTaskButton(true);
                }
            }
        }

        public void ShowFeedbackText()
        {
            questionTxt.text = selectedAnswer.feedbackText;
        }

        void ShowEndTaskButton(bool enable)
        {
            if (endTaskButton != null)
            {
                endTaskButton.gameObject.SetActive(enable);
            }
        }

        /// <summary>
        /// Reached from the end-task button, which is only shown when the terminal answer has
        /// feedback text.
        /// </summary>
        public void EndTaskButtonClicked()
        {
            taskManager.PlayClickSfx();
            EndTask();
        }

        void EndTask()
        {
            if (taskManager.settings.debugOn)
            {
                Debug.Log("Answer score: " + selectedAnswer.answerScore);
            }
            // The score is overwritten rather than added to, so answers chosen earlier on the path
            // do not count toward it.
            currentScore = selectedAnswer.answerScore;
            taskManager.TaskCompleted(currentScore, totalScore);
        }

        DecisionTreeQuestion ReturnQuestionById(int questionId)
        {
            return usedDataSet.questions.FirstOrDefault(item => item.questionId == questionId);
        }

        public override TaskGenericType ReturnUsedDataSet()
        {
            return usedDataSet;
        }

        /// <summary>
        /// Fills in the toggle group and the answer toggles from the hierarchy only when they were
        /// not assigned in the inspector.
        /// </summary>
        void CheckReferences()
        {
            if (toggleGroup == null)
            {
                toggleGroup = GetComponentInChildren<ToggleGroup>();
            }
            if (!answerToggles.Any())
            {
                answerToggles = answerParent.GetComponentsInChildren<DecisionTreeToggle>().ToList();
            }
        }

    }
}
