/*
 * Relays UI events from inspector-wired buttons, input fields, dropdowns and toggles to
 * SceneStateManager, playing the default button sound first. Each of these relays does nothing
 * when no SceneStateManager was injected. GenericEvent forwards without a sound, and
 * CloseMenuPanel goes to MenuManager instead. LogoutPlayer resets CommManager data and asks the
 * scene state to exit to login.
 */
using Template.Client;
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Nordemex
{
    public class MenuEvents : MonoBehaviour
    {
        private MenuManager menuManager;
        private SceneStateManager sceneStateManager;
        private CommManager commManager;

        [Inject]
        public void Construct(MenuManager menuManager, SceneStateManager sceneStateManager, CommManager commManager)
        {
            this.menuManager = menuManager;
            this.sceneStateManager = sceneStateManager;
            this.commManager = commManager;
        }

        public void GenericEvent(string description)
        {
            // Same target as ButtonClicked, but without the button sound.
            if (sceneStateManager != null)
                sceneStateManager.ButtonClicked(description);
        }

        public void ButtonClicked(string description)
        {
            if (sceneStateManager != null)
            {
                menuManager.PlayDefaultUIButtonSound();
                
                sceneStateManager.ButtonClicked(description);
            }
        }

        public void ButtonClickedParameterString(string description)
        {
            if (sceneStateManager != null)
            {
                menuManager.PlayDefaultUIButtonSound();

                sceneStateManager.ButtonClickedParameterString(description);
            }
        }

        public void ButtonClickedParameterInt(int parameter)
        {
            if (sceneStateManager != null)
            {
                menuManager.PlayDefaultUIButtonSound();

                sceneStateManager.ButtonClickedParameterInt(parameter);
            }
        }

        public void InputFieldValueChanged(string description)
        {
            if (sceneStateManager != null)
            {
                // The button sound plays on every value change of an input field wired here.
                menuManager.PlayDefaultUIButtonSound();
               
                sceneStateManager.InputFieldValueChanged(description);
            }
        }

        public void DropDownListItem(int value)
        {
            if (sceneStateManager != null)
            {
                menuManager.PlayDefaultUIButtonSound();

                sceneStateManager.DropDownListItem(value);
            }
        }

        public void CloseMenuPanel(string description)
        {
            // Unlike the other relays, this one has no SceneStateManager check; it needs only
            // MenuManager, which receives the description to choose the panel.
            menuManager.PlayDefaultUIButtonSound();

            menuManager.DeActivatePanel(description);
        }

        public void ToggleChanged(bool value)
        {
            if (sceneStateManager != null)
            {
                menuManager.PlayDefaultUIButtonSound();

                sceneStateManager.ToggleChanged(value);
            }
        }

        #region USER

        public void LogoutPlayer()
        {
            if (commManager.settings.debugOn)
                Debug.Log("Logout Player");

            // Data is reset before the state change is requested, so it is cleared whether or not
            // the exit attempt goes through.
            commManager.ResetData();

            sceneStateManager.StateExitAttempt(SceneStates.login);
        }

        #endregion
    }
}
