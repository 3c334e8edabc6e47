using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Template.Helpers;
using Zenject;

namespace Template.Nordemex
{
    public class ResultItem : MonoBehaviour
    {
        public TextMeshProUGUI questionTxt;
        public TextMeshProUGUI answerTxt;
        public TextMeshProUGUI feedbackTxt;
        public Image resultImage; // correct = true, wrong = false

        #region DEPENDENCIES

        ResultPanel resultPanel;

        [Inject]
        public void Construct() { }

        public void Init(ResultPanel resultPanel) {
            this.resultPanel = resultPanel;
        }

        #endregion DEPENDENCIES

        #region CONTROL

        /// <summary>
        /// Updates content 
        /// </summary>
        /// <param name="questionText">Question Text. Should be null if not used.</param>
        /// <param name="answerText">Answer Text. Should be null if not used.</param>
        /// <param name="feedbackText">Feedback Text. Should be null if not used.</param>
        /// <param name="isCorrect">If player answer was correct</param>
        public void UpdateContent(string questionText, string answerText, string feedbackText, bool isCorrect) {
            // if no question text, disable it
            questionTxt.gameObject.SetActive(!Tools.IsNullOrEmpty(questionText));
            // update question
            Tools.UpdateText(questionTxt, questionText);

            // if no answer text, disable it
            answerTxt.gameObject.SetActive(!Tools.IsNullOrEmpty(answerText));
            // update answer
            Tools.UpdateText(answerTxt, answerText);
            
            // if no feedback text, disable it
            feedbackTxt.gameObject.SetActive(!Tools.IsNullOrEmpty(feedbackText));
            // update feedback
            Tools.UpdateText(feedbackTxt, feedbackText);

            // update image
            UpdateCorrect(isCorrect);
        }

        /// <summary>
        /// update result image
        /// </summary>
        /// <param name="isCorrect"></param>
        public void UpdateCorrect(bool isCorrect) {
            Tools.UpdateSprite(resultImage, resultPanel.settings.ReturnSpriteSet(isCorrect ? "correct" : "wrong").sprite);
        }

        #endregion CONTROL

        public class Factory : PlaceholderFactory<ResultItem>
        {
        }
    }
}
