/*
 * Pauses the game and shows the options panel: on entry it finds the exit button, opens the main
 * panel, fills in the game version and switches the game state to paused. ReturnMenuEventMethod
 * routes menu buttons by matching their description string to a handler. Resume and a confirmed
 * exit both store the music and effects volumes first. Resume then returns to the menu for a new
 * game or to play otherwise. A confirmed exit resets the play screen and reports the current task
 * as not completed.
 */
using System;
using Template.Helpers;
using UnityEngine;
using Zenject;
using UnityEngine.UI;
    
namespace Template.Nordemex
{
    public class SceneStateOptions : SceneStateAny
    {
        Button exitButton;
        Settings settings;
        AudioManager audioManager;
        GameManager gameManager;
        GameInfo gameInfo;
        PlayManager playManager;
        OptionsGUI optionsGUI;
        SaveUtillity saveUtillity;
        GameSavedSettings gameSavedSettings;
        LevelManager levelManager;

        [Inject]
        public void Construct(Settings settings, AudioManager audioManager, GameManager gameManager, GameInfo gameInfo, PlayManager playManager, OptionsGUI optionsGUI, SaveUtillity saveUtillity, GameSavedSettings gameSavedSettings, LevelManager levelManager)
        {
            this.settings = settings;
            this.audioManager = audioManager;
            this.gameManager = gameManager;
            this.gameInfo = gameInfo;
            this.playManager = playManager;
            this.optionsGUI = optionsGUI;
            this.saveUtillity = saveUtillity;
            this.gameSavedSettings = gameSavedSettings;
            this.levelManager = levelManager;
        }

        public override void OnStateEnter()
        {
            base.OnStateEnter();
            InitMainPanelItems();
            ShowMainPanel();
            UpdateGameVersion();
            stateManager.SwitchState(GameState.paused);
        }

        public void ShowMainPanel()
        {
            menuManager.ActivatePanel(settings.mainPanel, false, true);
        }

        void UpdateGameVersion()
        {
            gameInfo.LoadInfoFiles();

            if (gameInfo.HasLoaded())
            {
                // Updates the version text only when the info files loaded; otherwise the previous
                // text stays.
                optionsGUI.UpdateVersionTxt(gameInfo.entries["version"]);
            }
        }

        /// <summary>
        /// A session still flagged as a new game goes to the menu state instead of play.
        /// </summary>
        public void ResumeButtonClicked()
        {
            //backend
            SaveOptionsChanges();
            //change state
            ChangeSceneState(gameManager.gameSession.newGame ? SceneStates.menu : SceneStates.play);
        }

        public void ExitButtonClicked()
        {
            menuManager.ActivatePanel(settings.confirmExitLevelPanel, false, true);
        }

        /// <summary>
        /// Confirmed exit: saves the options and closes the confirmation. It clears isAnimating so
        /// the play state's options button works again, hides the play panel with interaction
        /// restored, and finally calls TaskCompleted(false).
        /// </summary>
        public void YesButtonClicked()
        {
            //backend
            SaveOptionsChanges();
            //gui
            menuManager.ClosePanel(settings.confirmExitLevelPanel);
            gameManager.isAnimating = false;
            playManager.ShowPlayPanel(false);
            playManager.SetInteraction(true);
            //option to exit from final special game unit
            if (playManager.currentUnit.settings.categoryId == levelManager.settings.specialCategoryId)
            {
                // currentUnit is cleared before TaskCompleted runs, so that call sees no unit when
                // leaving a special-category unit.
                playManager.currentUnit = null;
            }
            playManager.TaskCompleted(false);
        }

        void SaveOptionsChanges()
        {
            gameSavedSettings.UpdateSetting("music-volume", helpersSettings.soundSettings.musicVolume);
            gameSavedSettings.UpdateSetting("sfx-volume", helpersSettings.soundSettings.effectsVolume);
            // Volumes always go into gameSavedSettings in memory; only offline mode with local
            // saving also writes them to the settings save file.
            if (commManager.settings.offlineMode && commManager.settings.localSaveData)
            {
                saveUtillity.Save<GameSavedSettings.SettingsDictionaries>(gameSavedSettings.settingsDictionaries, SaveFileType.settings, gameSettings.gameManagerSettings.debugOn);
            }
        }

        public void NoButtonClicked()
        {
            //gui
            menuManager.ClosePanel(settings.confirmExitLevelPanel);
            // Makes the main options panel the active one again after the confirmation closes.
            menuManager.SetActivePanel(settings.mainPanel);
        }

        void InitMainPanelItems()
        {
            if (exitButton == null)
            {
                // Looked up only once, then cached for later entries into this state.
                exitButton = menuManager.ReturnMenuPanelItemComponent<Button>(exitButton, settings.mainPanel, settings.exitButton);
            }
            // Shown only when the session is not a new game.
            exitButton.gameObject.SetActive(!gameManager.gameSession.newGame);
        }

        public override void OnStateExit(SceneStates newState)
        {
            base.OnStateExit(newState);

            menuManager.DeActivatePanel(settings.mainPanel);
        }

        protected override MenuEvent ReturnMenuEventMethod(string description)
        {
            Debug.Log(description + " menu event");
            // The first matching setting name wins, and an unknown description yields null.
            return
                //main
                description == settings.resumeButton ? new MenuEvent(ResumeButtonClicked) :
                description == settings.yesButton ? new MenuEvent(YesButtonClicked) :
                description == settings.noButton ? new MenuEvent(NoButtonClicked) :
                description == settings.exitButton ? new MenuEvent(ExitButtonClicked) :
                null;
        }

        /// <summary>
        /// This state defines no string, index or int menu events.
        /// </summary>
        protected override MenuEventString ReturnMenuEventStringMethod(string description)
        {
            return null;
        }

        protected override MenuEvent ReturnMenuEventIndexMethod(int index)
        {
            return null;
        }

        protected override MenuEventInt ReturnMenuEventIntMethod(int parameter)
        {
            return null;
        }

        [Serializable]
        public class Settings
        {
            public string mainPanel;
            public string sfxToggle;
            public string musicToggle;
            public string resumeButton;
            public string exitButton;
            public string versionTxt;

            public string confirmExitLevelPanel;
            public string yesButton;
            public string noButton;
        }
    }
}
