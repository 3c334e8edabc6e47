/*
 * Keeps the list of menu panels and the one panel currently tracked as active. Injection first
 * fills the panel list from children when it is empty, then Init shows the manager and can open
 * the first panel. Panels are found by their description string (first match). When a panel opens,
 * the MenuSet with the same description configures it, and that set's menuDialog name selects the
 * dialog settings. MenuPanel.ClosePanel calls back PanelClosed, which clears the tracked panel and
 * hides the input blocker. UI sounds go through the injected AudioManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    public class MenuManager : MonoBehaviour
    {
        public GameObject menuBlocker;
        /// <summary>
        /// The one panel the manager treats as current. It is set by ActivatePanel and
        /// SetActivePanel, and cleared by PanelClosed or DeActivatePanel.
        /// </summary>
        private MenuPanel activePanel;
        private Settings settings;
        private AudioManager audioManager;
        public List<MenuPanel> menuPanels = new List<MenuPanel>();

        [Inject]
        public void Construct(Settings settings, AudioManager audioManager)
        {
            this.settings = settings;
            this.audioManager = audioManager;

            // CheckReferences must run before Init, because Init reads menuPanels[0].
            CheckReferences();

            Init();
        }

        public void Init()
        {
            gameObject.SetActive(true);

            // Opens the first listed panel without trying to close a previous one, since none is
            // tracked yet at start-up.
            if (settings.autoOpenFirstPanel && menuPanels.Any())
            {
                ActivatePanel(menuPanels[0].description, false, true);
            }
        }

        /// <summary>
        /// Closing the previous panel triggers PanelClosed, which hides the blocker and clears
        /// activePanel. The new panel is therefore assigned afterwards, and the blocker is shown
        /// again last. Reordering these steps would leave the blocker hidden.
        /// </summary>
        public void ActivatePanel(string description, bool closePreviousPanel = true, bool activateBlocker = true)
        {
            MenuPanel menuPanel = ReturnMenuPanel(description);
            if (menuPanel == null)
            {
                Debug.LogWarning(description + " MenuPanel not found");
                return;
            }

            // When closePreviousPanel is false, the old panel stays visible but is no longer
            // tracked.
            if (closePreviousPanel && activePanel != null)
            {
                activePanel.ClosePanel();
            }

            activePanel = menuPanel;

            InitMenuPanel(activePanel);
            if (activateBlocker)
            {
                ShowMenuBlocker(true);
            }            
        }

        /// <summary>
        /// Same flow as the string overload, but the panel is not looked up in menuPanels, so any
        /// panel reference is accepted.
        /// </summary>
        public void ActivatePanel(MenuPanel menuPanel, bool closePreviousPanel, bool activateBlocker)
        {
            if (menuPanel == null)
            {
                Debug.LogWarning("MenuPanel not found");
                return;
            }

            if (closePreviousPanel && activePanel != null)
            {
                activePanel.ClosePanel();
            }

            activePanel = menuPanel;

            InitMenuPanel(activePanel);
            if (activateBlocker)
            {
                ShowMenuBlocker(true);
            }
        }

        public bool IsPanelActive(string description)
        {
            MenuPanel menuPanel = ReturnMenuPanel(description);
            if (menuPanel == null)
            {
                Debug.LogWarning(description + " MenuPanel not found");
                return false;
            }

            // Uses activeInHierarchy, so this returns false when any parent is inactive, even if
            // the panel itself is set active.
            return menuPanel.gameObject.activeInHierarchy;
        }

        public bool IsPanelActive(MenuPanel menuPanel)
        {
            if (menuPanel == null)
            {
                Debug.LogWarning("MenuPanel not found");
                return false;
            }

            return menuPanel.gameObject.activeInHierarchy;
        }

        public void DeActivatePanel(string description)
        {
            MenuPanel menuPanel = ReturnMenuPanel(description);
            if (menuPanel == null)
            {
                Debug.LogWarning(description + " MenuPanel not found");
                return;
            }

            // Only a visible panel is closed here; the reference overload below closes without
            // that check.
            if (IsPanelActive(menuPanel))
            {
                menuPanel.ClosePanel();

                if (activePanel == menuPanel)
                {
                    activePanel = null;
                }
            }
        }

        public void DeActivatePanel(MenuPanel menuPanel)
        {
            if (menuPanel == null)
            {
                Debug.LogWarning("MenuPanel not found");
                return;
            }

            // ClosePanel reports back through PanelClosed, so closing this way also hides the
            // blocker.
            menuPanel.ClosePanel();

            if (activePanel == menuPanel)
            {
                activePanel = null;
            }
        }

        private void InitMenuPanel(MenuPanel menuPanel)
        {
            // The set is null when no MenuSet shares the panel's description. The panel is still
            // activated, with its content unchanged and no dialog.
            MenuPanel.MenuSet menuSet = settings.ReturnMenuSet(menuPanel.description);
            menuPanel.Init(menuSet);

            if (menuSet != null)
            {
                InitMenuDialog(menuPanel, menuSet);
            }
        }

        private void InitMenuDialog(MenuPanel menuPanel, MenuPanel.MenuSet menuSet)
        {
            // A dialog is started only if the set names one, a dialog settings entry with that
            // name exists, and it has at least one step.
            if (!string.IsNullOrEmpty(menuSet.menuDialog))
            {
                MenuDialog.Settings menuDialogSettings = settings.ReturnMenuDialogSettings(menuSet.menuDialog);
                if (menuDialogSettings != null)
                {
                    if (menuDialogSettings.dialogSteps.Any())
                    {
                        menuPanel.InitDialog(menuDialogSettings);
                    }
                }
            }
        }

        public void ClosePanel(string description)
        {
            MenuPanel menuPanel = ReturnMenuPanel(description);

            // An unknown description yields null, which the overload below ignores without a
            // warning.
            ClosePanel(menuPanel);
        }

        public void ClosePanel(MenuPanel menuPanel)
        {
            if (menuPanel != null)
            {
                menuPanel.ClosePanel();
            }
        }

        public void CloseActivePanel()
        {
            if (activePanel != null)
            {
                activePanel.ClosePanel();
            }
        }

        /// <summary>
        /// Called by MenuPanel.ClosePanel. It hides the blocker even when the closed panel was not
        /// the tracked one.
        /// </summary>
        public void PanelClosed(MenuPanel menuPanel)
        {
            if (activePanel == menuPanel)
            {
                activePanel = null;
            }

            ShowMenuBlocker(false);
        }

        /// <summary>
        /// Only changes tracking: it opens nothing and does not touch the blocker. Unknown
        /// descriptions are ignored.
        /// </summary>
        public void SetActivePanel(string description)
        {
            MenuPanel menuPanel = ReturnMenuPanel(description);
            if (menuPanel != null)
            {
                activePanel = menuPanel;
            }
        }

        public void ShowMenuBlocker(bool enable)
        {
            if (menuBlocker != null)
            {
                menuBlocker.SetActive(enable);
            }
        }

        public void PlayDefaultUIButtonSound()
        {
            PlaySound(settings.defaultButtonSound);
        }

        public void PlaySound(AudioClip audioClip)
        {
            if (audioManager != null && audioClip != null)
            {
                audioManager.PlayUIClip(audioClip, false);
            }
        }

        public MenuPanelItem ReturnMenuPanelItem(string menuDescription, string itemDescription)
        {
            MenuPanel menuPanel = ReturnMenuPanel(menuDescription);
            return menuPanel != null ? ReturnMenuPanelItem(menuPanel, itemDescription) : null;
        }

        public MenuPanelItem ReturnMenuPanelItem(MenuPanel menuPanel, string description)
        {
            // menuPanel must not be null. The first item whose description matches is returned, or
            // null if none does.
            return menuPanel.menuPanelItems.FirstOrDefault(item => item.description == description);
        }

        public MenuPanel ReturnMenuPanel(string description)
        {
            return menuPanels.FirstOrDefault(menuPanel => menuPanel.description == description);
        }

        public T ReturnMenuPanelItemComponent<T>(T component, string menuPanel, string menuItem)
        {
            MenuPanelItem menuPanelItem = ReturnMenuPanelItem(menuPanel, menuItem);
            // If the item is found, it returns the first T on the item or its children, including
            // inactive ones, even if that lookup finds nothing. Only a missing panel or item
            // returns the component that was passed in.
            return menuPanelItem != null ? menuPanelItem.GetComponentInChildren<T>(true) : component;
        }

        public void ExitGame()
        {
            Debug.Log("Application ending after " + Time.time + " seconds");
            Application.Quit();
        }

        private void CheckReferences()
        {
            // A list filled in the inspector is kept. Otherwise every MenuPanel under this object,
            // including inactive ones, is collected in hierarchy order, which decides which panel
            // Init opens first.
            if (!menuPanels.Any())
            {
                menuPanels = GetComponentsInChildren<MenuPanel>(true).ToList();
            }
        }

        [Serializable]
        public class Settings
        {
            public bool autoOpenFirstPanel;
            public Sprite defaultBackground;
            public AudioClip defaultButtonSound;
            public List<MenuPanel.MenuSet> menuSets = new List<MenuPanel.MenuSet>();
            public List<MenuDialog.Settings> menuDialogSets = new List<MenuDialog.Settings>();

            public MenuPanel.MenuSet ReturnMenuSet(string description)
            {
                return menuSets.FirstOrDefault(set => set.description == description);
            }

            public MenuDialog.Settings ReturnMenuDialogSettings(string description)
            {
                return menuDialogSets.FirstOrDefault(set => set.description == description);
            }
        }
    }
}
