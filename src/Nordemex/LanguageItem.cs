/*
 * A language button that keeps a language code and shows that language's name. LanguagePanel
 * creates it through the nested Factory and fills it with UpdateItem. ButtonClicked then passes
 * the item itself back to the injected LanguagePanel, which reads languageCode from it, so
 * UpdateItem must run before any click.
 */
using Template.Helpers;
using TMPro;
using UnityEngine;
using Zenject;

namespace Template.Nordemex
{
    /// <summary>
    /// One language button of the LanguagePanel: shows the language name, reports its code when clicked.
    /// </summary>
    public class LanguageItem : MonoBehaviour
    {
        public TextMeshProUGUI languageTxt;

        /// <summary>
        /// Hidden from the inspector because it is set only at runtime, by UpdateItem.
        /// </summary>
        [HideInInspector]
        public string languageCode;

        private LanguagePanel languagePanel;

        [Inject]
        public void Construct(LanguagePanel languagePanel)
        {
            this.languagePanel = languagePanel;
        }

        public void UpdateItem(string languageCode, string languageName)
        {
            this.languageCode = languageCode;
            Tools.UpdateText(languageTxt, languageName);
        }

        public void ButtonClicked()
        {
            languagePanel.LanguageClicked(this);
        }

        public class Factory : PlaceholderFactory<LanguageItem>
        {
        }
    }
}
