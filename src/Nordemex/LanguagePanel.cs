/*
 * A language picker that rebuilds one LanguageItem for each entry of localization.languages every
 * time it is shown. When an item is clicked, the panel plays the click sound, selects that locale
 * and records the code in dataManager.settings.language. It then hides itself and raises the
 * "LanguageSelected" player event on the scene state manager.
 */
using System;
using System.Collections.Generic;
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Nordemex
{
    /// <summary>
    /// Language picker: one LanguageItem per language that Localization loaded. Choosing one
    /// selects its locale and the content's language, closes the panel and tells the scene state ("LanguageSelected").
    /// </summary>
    public class LanguagePanel : MonoBehaviour
    {
        public Transform itemParent;

        public List<LanguageItem> languageItems = new List<LanguageItem>();

        public Settings settings = new Settings();
        [Serializable]
        public class Settings
        {
            public bool debugOn = false;
            public GameObject itemPrefab;
            public string clickSfx;
        }

        private Localization localization;
        private AudioManager audioManager;
        private SceneStateManager sceneStateManager;
        private LanguageItem.Factory languageItemFactory;
        private DataManager dataManager;

        [Inject]
        public void Construct(Settings settings, Localization localization, AudioManager audioManager, SceneStateManager sceneStateManager, LanguageItem.Factory languageItemFactory, DataManager dataManager)
        {
            this.settings = settings;
            this.localization = localization;
            this.audioManager = audioManager;
            this.sceneStateManager = sceneStateManager;
            this.languageItemFactory = languageItemFactory;
            this.dataManager = dataManager;
        }

        /// <summary>
        /// Showing always destroys the previous rows before creating new ones, so showing twice
        /// never doubles the list. Hiding leaves the rows in place until the next show.
        /// </summary>
        public void ShowPanel(bool enable)
        {
            if (enable)
            {
                ClearItems();
                CreateItems();
            }
            gameObject.SetActive(enable);
        }

        public void CreateItems()
        {
            // Each dictionary key is passed to the item as its code and each value as the name it
            // shows. Rows follow the dictionary's enumeration order.
            foreach (KeyValuePair<string, string> language in localization.languages)
            {
                LanguageItem languageItem = languageItemFactory.Create();
                languageItem.transform.PositionToParent(itemParent);
                languageItem.UpdateItem(language.Key, language.Value);
                languageItems.Add(languageItem);
            }
        }

        public void ClearItems()
        {
            foreach (LanguageItem languageItem in languageItems)
            {
                // Unity's overloaded == treats a destroyed object as null, so a row already
                // destroyed elsewhere is skipped here rather than destroyed twice.
                if (languageItem != null)
                    Destroy(languageItem.gameObject);
            }
            // The list is emptied even of skipped null entries, so it only ever holds rows from
            // the latest CreateItems.
            languageItems.Clear();
        }

        public void LanguageClicked(LanguageItem languageItem)
        {
            if (settings.debugOn)
                Debug.Log("Selected language: " + languageItem.languageCode);

            audioManager.PlayEffectClip(0, settings.clickSfx);
            // The locale is switched before the panel hides and before the scene state hears
            // "LanguageSelected", so any handler of that event already sees the new language.
            localization.SelectLocale(languageItem.languageCode);
            dataManager.settings.language = languageItem.languageCode;
            ShowPanel(false);
            sceneStateManager.PlayerEvents("LanguageSelected");
        }
    }
}
