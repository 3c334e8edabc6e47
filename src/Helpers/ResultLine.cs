/*
 * Shows a label and value pair of text fields as one result line, turning the line and both texts
 * on or off and optionally fading the texts in. Show is the usual entry point: it toggles the
 * whole object, writes a new value when one is given, then leaves the per-text work to ShowTexts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Template.Helpers {
    public class ResultLine : MonoBehaviour {

        public string                       description;
        public TextMeshProUGUI              labelTxt;
        public TextMeshProUGUI              valueTxt;
        private List<TextMeshProUGUI>       texts;
        
        public void UpdateLabel(string txt)
        {
            Tools.UpdateText(labelTxt, txt);
        }

        public void UpdateValue(string txt)
        {
            Tools.UpdateText(valueTxt, txt);
        }

        /// <summary>
        /// A null value leaves the current value text as it is, so the line can be shown again
        /// without rewriting it.
        /// </summary>
        public void Show(bool enable, string value = null, bool fade = true, float alpha = 1f, float duration = 0.5f)
        {
            gameObject.SetActive(enable);
            if (value != null) { UpdateValue(value); }
            ShowTexts(enable, fade, alpha, duration);
        }

        public void ShowTexts(bool enable, bool fade = true, float alpha = 1f, float duration = 0.5f)
        {
            texts = new List<TextMeshProUGUI>() {
                labelTxt, valueTxt
            };
            foreach(var txt in texts)
            {
                if(txt != null)
                {
                    txt.gameObject.SetActive(enable);
                    if (fade)
                    {
                        // Snapping alpha to zero with no duration makes every call restart the
                        // fade from transparent, even when hiding; the true argument makes the
                        // fade ignore time scale.
                        txt.CrossFadeAlpha(0f, 0f, true);
                        txt.CrossFadeAlpha(alpha, duration, true);
                    }
                }
            }
        }
    }
}
