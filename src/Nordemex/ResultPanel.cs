/*
 * Lists the per-question outcome of a finished task in a scrollable panel. ShowResults clears old
 * rows, shows the points and the mentor portrait, and then dispatches on the data set's exact
 * runtime type to one builder per task kind. Each builder calls CreateResultItem, which numbers
 * the question and formats the answer using localized format strings from the "trueFalse" string
 * set. The Settings sprite and string lists are looked up by description, both here and by
 * ResultItem to pick its correct or wrong icon.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Template.Helpers;
using Zenject;

namespace Template.Nordemex
{
    public class ResultPanel : MonoBehaviour
    {        
        public TextMeshProUGUI pointsTxt;
        public Transform restultItemParent;
        public ClearChildren clearChildren;
        public Image mentorImage;
        public ScrollRect scrollRect;
        TaskGenericType taskDataSet;

        #region DEPENDENCIES

        [System.Serializable]
        public class Settings
        {
            public bool debugOn;
            public GameObject resultItemPrefab;
            public List<SpriteSet> spriteSets = new List<SpriteSet>(); // array of sprites for resut button      

            public List<StringSets> stringSets = new List<StringSets>(); // true/false feedback

            /// <summary>
            /// Returns the first set whose description matches, or the default value when none
            /// does.
            /// </summary>
            public SpriteSet ReturnSpriteSet(string description) {
                return spriteSets.FirstOrDefault(item => item.description == description);
            }

            public StringSets ReturnStringSets(string description) {
                return stringSets.FirstOrDefault(item => item.description == description);
            }
        }
        public Settings settings = new Settings();

        Localization localization;
        TaskManager taskManager;

        ResultItem.Factory resultItemFactory;

        [Inject]
        public void Construct(Settings settings, Localization localization, TaskManager taskManager, ResultItem.Factory resultItemFactory)
        {
            this.settings = settings;
            this.localization = localization;
            this.taskManager = taskManager;
            this.resultItemFactory = resultItemFactory;
        }

        #endregion DEPENDENCIES

        #region ACTIONS

        /// <summary>
        /// Show panel with the results of the current task
        /// </summary>
        /// <param name="currentTaskUI"></param>
        /// <param name="mentorSet"></param>
        public void ShowResults(TaskGenericUI currentTaskUI, MentorSet mentorSet) {
            // Old rows are cleared before the new ones are built, so reopening the panel does not
            // duplicate them.
            ClearResults();
            ShowPanel(true);
            UpdatePoints(currentTaskUI.currentScore, currentTaskUI.totalScore);
            UpdateMentorImage(mentorSet.dialogueSprite);
            ShowResults(currentTaskUI.ReturnUsedDataSet());
        }

        public void ClearResults() {
            clearChildren.Clear();
        }

        public void ShowPanel(bool enabled) {
            this.gameObject.SetActive(enabled);
        }

        public void UpdatePoints(int earnedPoints, int totalPoints) {
            Tools.UpdateText(pointsTxt, string.Format(localization.Txt("points-earned-var"), earnedPoints, totalPoints));
        }

        public void UpdateMentorImage(Sprite sprite) {
            Tools.UpdateSprite(mentorImage, sprite);
        }

        /// <summary>
        /// depending on task type, run function to show results.
        /// </summary>
        /// <param name="taskGenericType"></param>
        public void ShowResults(TaskGenericType taskGenericType) {
            // Matching uses GetType() ==, so only these exact types are handled. A subclass, or
            // any other type, creates no rows but still gets the layout refresh and the scroll.
            taskDataSet = taskGenericType;
            // depending on task type, run function to show results.
            if (taskDataSet.GetType() == typeof(TrueFalseSet)) {
                ShowResultsTrueFalse(taskDataSet as TrueFalseSet);
            }
            else if (taskDataSet.GetType() == typeof(MultipleChoiceSet)) {
                ShowResultsMultipleChoice(taskDataSet as MultipleChoiceSet);
            }
            else if (taskDataSet.GetType() == typeof(DecisionTreeSet)) {
                ShowResultsDecisionTree(taskDataSet as DecisionTreeSet);
            }
            else if (taskDataSet.GetType() == typeof(MemorySet)) {
                ShowResultsMemory(taskDataSet as MemorySet);
            }
            else if (taskDataSet.GetType() == typeof(DragSet)) {
                ShowResultsDrag(taskDataSet as DragSet);
            }

            // The layout is rebuilt after the rows are added, so the scroll view's content size
            // includes them before it scrolls to the top.
            Canvas.ForceUpdateCanvases();
            scrollRect.ScrollToTop();
        }

        /// <summary>
        /// Show results from a true/false task
        /// </summary>
        /// <param name="dataSet"></param>
        private void ShowResultsTrueFalse(TrueFalseSet dataSet) {
            for (int i = 0; i < dataSet.questions.Count; i++) {
                var question = dataSet.questions[i];
                // A correct answer shows feedbackText. A wrong one shows feedbackTextWrong when
                // that is set, and otherwise falls back to feedbackText.
                CreateResultItem(question.questionText, question.playerAnswer, question.playerAnswerCorrect ? question.feedbackText : !Tools.IsNullOrEmpty(question.feedbackTextWrong) ? question.feedbackTextWrong : question.feedbackText, question.playerAnswerCorrect, i);
            }
        }

        /// <summary>
        /// Show results from a multiple choice task
        /// </summary>
        /// <param name="dataSet"></param>
        private void ShowResultsMultipleChoice(MultipleChoiceSet dataSet) {
            for (int i = 0; i < dataSet.questions.Count; i++) {
                var question = dataSet.questions[i];
                CreateResultItem(question.questionText, question.playerAnswer, question.feedbackText, question.playerAnswerCorrect, i);
            }
        }

        /// <summary>
        /// Show results from a descision tree
        /// </summary>
        /// <param name="dataSet"></param>
        private void ShowResultsDecisionTree(DecisionTreeSet dataSet) {
            if (!Tools.IsNullOrEmpty(dataSet.feedbackText)) {
                // Index -1 tells CreateResultItem to show the text without a question number. The
                // empty answer and feedback strings hide those lines.
                CreateResultItem(dataSet.feedbackText, string.Empty, string.Empty, true, -1); // index -1 to remove question count
            }
            else {
                // With no feedback to show, the results are closed straight away instead of
                // showing an empty panel.
                taskManager.CloseResultsButtonClicked();
            }
        }

        /// <summary>
        /// Show results from a memory task type
        /// </summary>
        /// <param name="dataSet"></param>
        private void ShowResultsMemory(MemorySet dataSet) {
            for (int i = 0; i < dataSet.answers.Count; i++) {
                // Each pair is shown as "sideA - sideB" and always marked correct, with no player
                // answer line.
                CreateResultItem(dataSet.answers[i].sideAText + " - " + dataSet.answers[i].sideBText, string.Empty, dataSet.answers[i].feedbackText, true, i);
            }
        }

        /// <summary>
        /// Show results from a drag task type
        /// </summary>
        /// <param name="dataSet"></param>
        private void ShowResultsDrag(DragSet dataSet) {
            for (int i = 0; i < dataSet.answers.Count; i++) {
                var answer = dataSet.answers[i];
                CreateResultItem(!Tools.IsNullOrEmpty(answer.sideBText) ? answer.sideBText : answer.sideAText, answer.playerAnswer, answer.feedbackText, answer.isCorrect, i); // sideBtxt == null ? use sideAtxt
            }
        }

        /// <summary>
        /// Create result question item
        /// </summary>
        /// <param name="questionText"></param>
        /// <param name="playerAnswer"></param>
        /// <param name="playerAnswerCorrect"></param>
        public void CreateResultItem(string questionText, string playerAnswer, string feedbackText, bool playerAnswerCorrect, int index) {
            ResultItem resultItem = resultItemFactory.Create();
            // SetParent keeps the world position by default, so the local position and scale are
            // reset afterwards to fit the row into the layout.
            resultItem.transform.SetParent(restultItemParent);
            resultItem.transform.localPosition = Vector3.zero;
            resultItem.transform.localScale = Vector3.one;
            resultItem.Init(this);
            // The question number is index + 1, so the first question reads 1. Only an exactly
            // empty answer skips formatting and stays hidden. Every task type uses the "trueFalse"
            // string set's question and answer formats.
            resultItem.UpdateContent(index == -1 ? questionText : PrepareQuestionTxt(index + 1, questionText, TextSet.trueFalse.ToString(), TextSetStyle.questionFormatKey.ToString()), playerAnswer == string.Empty ? string.Empty : PrepareAnswerTxt(playerAnswer, TextSet.trueFalse.ToString(), TextSetStyle.answerFormatKey.ToString()), feedbackText, playerAnswerCorrect);
        }

        private string PrepareQuestionTxt(int questionNumber, string questionText, string stringSetsDescription, string stringFormatLocalizationKey) {
            // Looks up the localization key in the named string set, localizes it, and fills {0}
            // with the number and {1} with the question text.
            return string.Format(localization.Txt(settings.ReturnStringSets(stringSetsDescription).ReturnStringSet(stringFormatLocalizationKey).value), questionNumber.ToString(), questionText);
        }

        private string PrepareAnswerTxt(string answerText, string stringSetsDescription, string stringFormatLocalizationKey) {
            return string.Format(localization.Txt(settings.ReturnStringSets(stringSetsDescription).ReturnStringSet(stringFormatLocalizationKey).value), answerText);
        }

        #endregion ACTIONS

        #region EVENTS

        public void OkButtonClicked() {
            taskManager.PlayClickSfx();
            // Closing goes through TaskManager, the same path the decision tree uses when it has
            // no feedback.
            taskManager.CloseResultsButtonClicked();
        }

        #endregion EVENTS
    }
}
