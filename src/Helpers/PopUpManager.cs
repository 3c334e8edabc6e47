/*
 * Creates collectible pop-ups through the Zenject factory. Each new pop-up is placed at the center
 * of a target transform, scaled, given the default pop-up settings, and filled with text and the
 * sprite configured for its collectible type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Zenject;

// Used for handling the collectible pop ups
namespace Template.Helpers
{
    public class PopUpManager
    {
        private CollectiblePopUp.Factory collectiblePopUpFactory;
        public Settings settings = new Settings();

        [Inject]
        public void Construct(Settings settings, CollectiblePopUp.Factory collectiblePopUpFactory)
        {
            this.settings = settings;
            this.collectiblePopUpFactory = collectiblePopUpFactory;
        }

        public CollectiblePopUp CreatePopUpAndReturn(Transform targetPoint, CollectibleType type, int value)
        {
            CollectiblePopUp collectiblePopUp = collectiblePopUpFactory.Create();
            collectiblePopUp.transform.SetParent(targetPoint);
            collectiblePopUp.transform.localPosition = Vector3.zero;
            collectiblePopUp.transform.localScale = Vector3.one * settings.sizeMultiplier;
            // The pop-up reads these settings in its Start, so they are supplied here right after
            // creation, before Start can run.
            collectiblePopUp.UpdateSettings(settings.defaultSettings);

            // The first configured item for this collectible type supplies the sprite, prefix and
            // suffix.
            CollectiblePopUpItem item = settings.ReturnItem(type);
            // Text is the prefix, then a sign, then the absolute value, then the suffix. Prefix
            // and suffix each go through Tools.OrDefault with the default settings' values. Value
            // 5 gives "+5", value -5 gives "-5", and zero counts as positive, so it gives "+0".
            collectiblePopUp.Init(Tools.OrDefault(item.prefix, settings.defaultSettings.prefix) + (value >= 0 ? "+" : "-") + Mathf.Abs(value) + Tools.OrDefault(item.suffix, settings.defaultSettings.suffix), item.sprite);

            return collectiblePopUp;
        }

        [Serializable]
        public class Settings
        {
            public GameObject popUpPrefab;
            public float sizeMultiplier = 1;
            public CollectiblePopUp.Settings defaultSettings = new CollectiblePopUp.Settings();
            public List<CollectiblePopUpItem> popUpItems = new List<CollectiblePopUpItem>();

            public CollectiblePopUpItem ReturnItem(CollectibleType collectibleType)
            {
                return popUpItems.FirstOrDefault(item => item.collectibleType == collectibleType);
            }
        }

        [Serializable]
        public class CollectiblePopUpItem
        {
            public CollectibleType collectibleType;
            public Sprite sprite;
            public AudioClip collectSound;
            public string prefix;
            public string suffix;
        }
    }
}
