/*
 * Represents one answer choice: a button with a text label that also records whether it is the
 * correct answer. Show fades the button image and label in or out, and when hiding it switches the
 * object off once the fade time has passed. SetInteraction toggles clicks, and UpdateAnswer sets
 * the text and the correctness flag together. Start fills any missing references from child
 * components.
 */
using Template.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Nordemex
{
    public class AnswerItem : MonoBehaviour
    {
        public Button answerButton;
        public TextMeshProUGUI answerTxt;
        /// <summary>
        /// Set only at runtime through UpdateAnswer, so it is hidden from the Inspector.
        /// </summary>
        [HideInInspector]
        public bool isCorrect;
        AnimHelper animHelper;

        [Inject]
        public void Construct(AnimHelper animHelper)
        {
            this.animHelper = animHelper;
        }

        void Start()
        {
            CheckReferences();
        }

        public void Show(bool enable, float fadeDuration = 0f)
        {
            if (enable)
            {
                // Cancels a DeActivate still pending from an earlier hide; otherwise an item shown
                // during a fade-out would be switched off when that timer fired.
                CancelInvoke("DeActivate");
                gameObject.SetActive(enable);
                if (answerButton != null)
                {
                    ExtensionMethod.CrossFadeAlphaFixed(answerButton.image, 1f, fadeDuration, true);
                }
                if (answerTxt != null)
                {
                    ExtensionMethod.CrossFadeAlphaFixed(answerTxt, 1f, fadeDuration, true);
                }
            }
            else
            {
                if (answerButton != null)
                {
                    ExtensionMethod.CrossFadeAlphaFixed(answerButton.image, 0f, fadeDuration, true);
                }
                if (answerTxt != null)
                {
                    ExtensionMethod.CrossFadeAlphaFixed(answerTxt, 0f, fadeDuration, true);
                }
                // Unity's Invoke calls DeActivate by name after fadeDuration seconds, so the
                // object stays active while it fades out.
                Invoke("DeActivate", fadeDuration);
            }
        }

        public void DeActivate()
        {
            gameObject.SetActive(false);
        }

        public void SetInteraction(bool enable)
        {
            if (answerButton != null)
            {
                answerButton.interactable = enable;
            }
        }

        public void UpdateAnswer(string txt, bool isCorrect)
        {
            Tools.UpdateText(answerTxt, txt);
            this.isCorrect = isCorrect;
        }

        public override string ToString()
        {
            return answerTxt.text;
        }

        void CheckReferences()
        {
            if (answerButton == null)
            {
                // Fills only references left empty in the Inspector, taking the first matching
                // component on this object or its children.
                answerButton = GetComponentInChildren<Button>();
            }
            if (answerTxt == null)
            {
                answerTxt = GetComponentInChildren<TextMeshProUGUI>();
            }
        }
    }
}
