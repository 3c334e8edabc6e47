/*
 * Base for the task panels, holding the continue button, the input blocker, the score fields and
 * the TaskManager reference. The taskManager reference is set by a subclass's Init, so Init must
 * run before any method that uses it. Most methods are empty defaults meant for subclasses to
 * override. QuestionCompleted raises the blocker and reports the score and correctness to the task
 * manager.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Template.Nordemex
{
    public class TaskGenericUI : MonoBehaviour, ITaskUI
    {
        public Button continueButton;
        public GameObject interactionBlocker;

        [HideInInspector]
        public int questionCounter;
        [HideInInspector]
        public bool isCorrect;

        [HideInInspector]
        public int currentScore, totalScore;

        protected TaskManager taskManager;

        /// <summary>
        /// Subclasses call this base first so every answer click plays the click sound.
        /// </summary>
        public virtual void AnswerClicked(params object[] parameters)
        {
            taskManager.PlayClickSfx();
        }

        public virtual void CreateNextQuestion()
        {

        }

        public virtual void Init(TaskManager taskManager, Transform parentTransform)
        {

        }

        public virtual void InitData(TaskGenericType taskDataSet, params object[] parameters)
        {

        }

        public virtual void ShowPanel(bool enable)
        {

        }

        public virtual void ShowResultInButtons(bool isCorrect)
        {

        }

        public virtual void QuestionCompleted()
        {
            SetBlocker(true);
            taskManager.PlayerAnswered(currentScore, totalScore, isCorrect);
        }

        public virtual void ShowContinueButton(bool enable)
        {
            if (continueButton != null)
            {
                continueButton.gameObject.SetActive(enable);
            }
        }

        /// <summary>
        /// Default flow goes straight to the next question; subclasses with an end condition
        /// replace it.
        /// </summary>
        public virtual void ContinueButtonClicked()
        {
            taskManager.PlayClickSfx();
            CreateNextQuestion();
        }

        public virtual void CheckNextQuestion()
        {
        }

        public virtual void Erase()
        {
            Destroy(gameObject);
        }

        public virtual void SetBlocker(bool enable)
        {
            if (interactionBlocker != null)
            {
                interactionBlocker.SetActive(enable);
            }
        }

        /// <summary>
        /// Returns an empty instance unless a subclass overrides it with its own data set.
        /// </summary>
        public virtual TaskGenericType ReturnUsedDataSet()
        {
            return new TaskGenericType() { };
        }
    }
}
