/*
 * Toggle for a decision-tree task: it carries the DecisionTreeAnswer it stands for and, when
 * switched on, sends itself to TaskDecisionTreeUI.AnswerClicked. Awake fills missing toggle and
 * text references from children, InitData attaches the answer and Init stores the UI.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Template;
using Template.Helpers;

namespace Template.Nordemex
{
    /*
     * manages the tasks answer decisionTree toggle buttons
     */
    public class DecisionTreeToggle : MonoBehaviour
    {
        public Toggle toggle;
        public TextMeshProUGUI buttonTxt;

        public DecisionTreeAnswer decisionTreeAnswer;

        private TaskDecisionTreeUI taskUI;

        void Awake()
        {
            CheckRefences();
        }

        //init
        public void Init(TaskGenericUI taskUI)
        {
            // Precondition: the caller must pass a TaskDecisionTreeUI; any other TaskGenericUI
            // makes the as-cast store null, and a later switch to on would then throw at
            // AnswerClicked.
            this.taskUI = taskUI as TaskDecisionTreeUI;
        }

        //init data
        public void InitData(DecisionTreeAnswer decisionTreeAnswer)
        {
            this.decisionTreeAnswer = decisionTreeAnswer;
        }

        //reset values
        public void ResetValue()
        {
            toggle.isOn = false;
            Canvas.ForceUpdateCanvases();
        }

        //update values
        public void UpdateTxt(string answerTxt)
        {
            // UpdateText is the text helper the other task classes also use, rather than assigning
            // text directly.
            buttonTxt.UpdateText(answerTxt);
        }

        //toggle clicked
        public void OnToggleClicked(bool isOn)
        {
            // Only a switch to on reports, so ResetValue and unchecking never send a choice.
            if (toggle.isOn)
            {
                // The payload holds only this toggle; the receiver reaches the answer data through
                // its decisionTreeAnswer field.
                object[] coreData = { this };
                taskUI.AnswerClicked(coreData);
            }
        }

        //show button
        public void ShowButton(bool enable)
        {
            gameObject.SetActive(enable);
        }

        //check refereneces
        void CheckRefences()
        {
            if (toggle == null)
            {
                toggle = GetComponentInChildren<Toggle>();
            }

            if (buttonTxt == null)
            {
                buttonTxt = GetComponentInChildren<TextMeshProUGUI>();
            }
        }
    }
}
