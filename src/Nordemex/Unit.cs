/*
 * One level tile: it shows a localized unit name, a status sprite, an optional label sprite and a
 * badge, all looked up in LevelManager's shared Settings. LevelManager calls InitGUI during Init
 * and UpdateUnit when saved progress arrives. UpdateUnit copies the node's state and bonus into
 * settings.status and settings.badge before redrawing. A click goes back to
 * LevelManager.UnitClicked, which ignores locked units.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Template.Helpers;
using UnityEngine.UI;
using Template.Client;

namespace Template.Nordemex
{
    public class Unit : MonoBehaviour
    {
        private LevelManager levelManager;
        private Localization localization;

        /// <summary>
        /// LevelManager sets this false for units outside the demo list.
        /// </summary>
        public bool enable = false;
        public bool updateLabelPanel = false;

        public TMPro.TextMeshProUGUI unitTxt; 

        public Image statusImage, labelPanel, badgeImage;
        public Button button;

        [Serializable]
        public class Settings
        {
            public int unitId;
            public int categoryId;
            public int level;
            /// <summary>
            /// Text taken from the saved node state and compared with UnitStatus enum names.
            /// </summary>
            public string status;
            public string badge;
            public List<int> taskIds = new List<int>();
        }

        [HideInInspector]
        public string categoryName;

        public Settings settings = new Settings();

        [Inject]
        public void Construct(LevelManager levelManager, Localization localization)
        {
            this.levelManager = levelManager;
            this.localization = localization;
        }

        public void InitGUI()
        {
            UpdateRoomAndCategoryTxt();
            UpdateStatus();
        }

        public void UpdateUnit(NodeProgress unitSavedData, bool updateGUI = true)
        {
            settings.status = unitSavedData.nodeState;
            settings.badge = unitSavedData.bonusType;
            // Passing false only stores the data; the tile keeps its old look until InitGUI runs.
            if (updateGUI)
                InitGUI();
        }

        public void UpdateRoomAndCategoryTxt()
        {
            unitTxt.text = localization.Txt(levelManager.settings.ReturnUnitLocaleKey(settings));
            // The category name is only stored here and is not written to any label.
            categoryName = localization.Txt(levelManager.settings.ReturnCategoryLocaleKey(settings));
        }

        public void UpdateStatus()
        {
            if (button != null)
                button.interactable = settings.status != UnitStatus.locked.ToString();
            
            // Sprite key example: with useDifferentLevelSprites on, unitId 4 and status "open",
            // the key is "unit-4_open"; with it off, the key is just "open".
            SpriteSet ss = levelManager.settings.ReturnSpriteSet((levelManager.settings.useDifferentLevelSprites ? "unit-" + settings.unitId + "_" : string.Empty) + settings.status.ToString());
            
            if (updateLabelPanel)
            {
                // Label sprites use one key per status, such as "unit-label_locked", whatever the
                // per-level sprite setting is.
                SpriteSet ls = levelManager.settings.ReturnSpriteSet("unit-label_" + settings.status);
                if (ls != null)
                    Tools.UpdateSprite(labelPanel, ls.sprite);
            }
            
            if (levelManager.settings.useInactiveTextColor)
                unitTxt.color = settings.status != UnitStatus.locked.ToString() ? levelManager.settings.activeUnitTextColor : levelManager.settings.inActiveUnitTextColor;
            
            if (ss != null)
                Tools.UpdateSprite(statusImage, ss.sprite);
            else
                Debug.LogWarning("SpriteSet: unit-" + settings.unitId + "_" + settings.status + " not exists");

            // The badge image is shown only for a non-empty badge, and the badge string itself is
            // the sprite set key.
            badgeImage.gameObject.SetActive(!Tools.IsNullOrEmpty(settings.badge));
            if (!Tools.IsNullOrEmpty(settings.badge))
            {
                SpriteSet bs = levelManager.settings.ReturnSpriteSet(settings.badge);
                // When no sprite set exists for the key, the badge stays visible with its previous
                // sprite.
                if (bs != null)
                    Tools.UpdateSprite(badgeImage, bs.sprite);
                else
                    Debug.LogWarning("SpriteSet: " + settings.badge + " not exists");
            }
            
        }

        public void ButtonClicked() { levelManager.UnitClicked(this); }

        void UpdateLabelPanel(Sprite sprite)
        {
            if (labelPanel != null)
                labelPanel.sprite = sprite;
        }
    }
}
