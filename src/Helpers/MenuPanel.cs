/*
 * Represents one menu screen. Injection stores the manager and collects child items and a dialog
 * if none were assigned. Init applies a MenuSet (background sprite and per-item settings matched
 * by item description) and then activates the panel. Closing deactivates it and reports back to
 * MenuManager. Item text can also be changed directly by item description, without changing the
 * item's settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Helpers
{
    public class MenuPanel : MonoBehaviour
    {
        public string description;
        public Image background;
        public MenuDialog menuDialog;
        public List<MenuPanelItem> menuPanelItems = new List<MenuPanelItem>();
        private MenuManager menuManager;
        /// <summary>
        /// Keeps the last non-null set; Init(null) leaves it and the panel's content as they were.
        /// </summary>
        private MenuSet menuSet;

        [Inject]
        public void Construct(MenuManager menuManager)
        {
            this.menuManager = menuManager;

            CheckReferences();
        }

        public void Init(MenuSet set)
        {
            if (set != null)
            {
                menuSet = set;

                UpdateParts();
            }

            // The panel is activated whether or not a set was given.
            gameObject.SetActive(true);
        }

        public void UpdateMenuItem(string description, string txt, bool typeWriterEffect)
        {
            MenuPanelItem menuPanelItem = ReturnMenuItem(description);
            if (menuPanelItem != null)
            {
                menuPanelItem.UpdateText(txt, typeWriterEffect);
            }
        }

        public string ReturnMenuItemTextstring(string description)
        {
            MenuPanelItem menuPanelItem = ReturnMenuItem(description);
            // Returns the text stored in the item's settings, not what is currently shown, so it
            // can differ after UpdateMenuItem. Returns null when no item matches.
            return menuPanelItem != null ? menuPanelItem.settings.text : null;
        }

        private MenuPanelItem ReturnMenuItem(string description)
        {
            return menuPanelItems.FirstOrDefault(item => item.description == description);
        }

        private void UpdateParts()
        {
            // A null sprite, or a missing background image, leaves the current background as it
            // is.
            UpdateImage(background, menuSet.background);

            UpdateTexts();
        }

        private void UpdateTexts()
        {
            foreach (MenuPanelItem menuPanelItem in menuPanelItems)
            {
                // Items with no matching settings in the set keep their current content.
                MenuPanelItem.Settings menuItemSettings = menuSet.ReturnMenuItemSettings(menuPanelItem.description);
                if (menuItemSettings != null)
                {
                    menuPanelItem.Init(menuItemSettings);
                }
            }
        }

        private void UpdateImage(Image image, Sprite sprite)
        {
            if (image != null && sprite != null)
            {
                image.sprite = sprite;
            }
        }

        public void InitDialog(MenuDialog.Settings menuDialogSettings)
        {
            if (menuDialog != null)
            {
                menuDialog.Init(this, menuDialogSettings);
            }
        }

        /// <summary>
        /// The panel is deactivated before the manager is told, and the manager then clears its
        /// tracking and hides the blocker.
        /// </summary>
        public void ClosePanel()
        {
            gameObject.SetActive(false);
            menuManager.PanelClosed(this);
        }

        public void PlaySound(AudioClip audioClip)
        {
            menuManager.PlaySound(audioClip);
        }

        private void CheckReferences()
        {
            // An item list filled in the inspector is kept; otherwise all child items, including
            // inactive ones, are collected.
            if (!menuPanelItems.Any())
            {
                menuPanelItems = GetComponentsInChildren<MenuPanelItem>(true).ToList();
            }

            if (menuDialog == null)
            {
                menuDialog = GetComponentInChildren<MenuDialog>(true);
            }
        }

        [Serializable]
        public class MenuSet : Info
        {
            public Sprite background;
            public string menuDialog;
            public AudioClip buttonSound;
            public List<MenuPanelItem.Settings> menuItemSettings = new List<MenuPanelItem.Settings>();

            public MenuPanelItem.Settings ReturnMenuItemSettings(string description)
            {
                return menuItemSettings.FirstOrDefault(set => set.description == description);
            }
        }
    }
}
