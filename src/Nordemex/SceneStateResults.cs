/*
 * Shows the result of a finished game. On entry it switches to the results game state, finds the
 * replay and OK buttons, and decides win or loss from the report's completion condition. It then
 * opens the results panel, logs the report as JSON, adds its coins to the user's score and saves,
 * enables the buttons and plays a finish sound. OK closes the panel and, after a loss, returns to
 * level selection. PlayerEvents can move to level selection or to the collection, switching to
 * menu music first.
 */
using System;
using System.Collections.Generic;
using Template.Helpers;
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using Newtonsoft.Json;

namespace Template.Nordemex
{
    public class SceneStateResults : SceneStateAny
    {
        Button replayButton;
        Button okButton;

        /// <summary>
        /// True unless the report's completeCondition equals the name of
        /// CompleteCondition.incomplete, compared as strings.
        /// </summary>
        bool win;
        Settings settings;
        AudioManager audioManager;
        GameManager gameManager;
        LoginManager loginManager;
        ContentManager contentManager;
        Localization localization;

        [Inject]
        public SceneStateResults(Settings settings, AudioManager audioManager, GameManager gameManager, LoginManager loginManager, ContentManager contentManager, Localization localization)
        {
            this.settings = settings;
            this.audioManager = audioManager;
            this.gameManager = gameManager;
            this.loginManager = loginManager;
            this.contentManager = contentManager;
            this.localization = localization;
        }

        public override void OnStateEnter()
        {
            stateManager.SwitchState(GameState.results);
            InitMainPanelItems();
            SetButtonList(new List<Button>{replayButton, okButton});
            // Must be set before PlayFinishSfx, which picks its clip from it.
            win = gameManager.report.completeCondition != CompleteCondition.incomplete.ToString();
            ShowMainPanel();
            UpdateResults();
            SaveReport();
            ActivateButtons(true);
            PlayFinishSfx();
        }

        public void ShowMainPanel()
        {
            menuManager.ActivatePanel(settings.mainPanel, false, true);
        }

        void UpdateResults()
        {
        }

        /// <summary>
        /// Logs the result report and adds its coins to the user's score
        /// </summary>
        void SaveReport()
        {
            // Runs on every entry into this state, and each run adds the report's coins to the
            // active user's score and saves the user data.
            Report report = gameManager.report;
            RootReport rootReport = new RootReport(report);
            string reportString = JsonConvert.SerializeObject(rootReport);
            Debug.Log("Report:\n" + reportString);

            loginManager.activeUserData.userSaveJson.score += report.coins;
            loginManager.SaveActiveUserData();
        }

        void PlayFinishSfx()
        {            
            // Picks clips named after UnitStatus values: a perfect win plays completedPerfect, any
            // other win plays completed, and a loss plays unlock.
            audioManager.PlayEffectClip(0, win ? (gameManager.gameSession.perfectLevel ? UnitStatus.completedPerfect.ToString() : UnitStatus.completed.ToString()) : UnitStatus.unlock.ToString());
        }

        void PlayResultMusic()
        {
            if (audioManager.soundSettings.musicOn)
            {
                audioManager.SelectAndStartMusic(false, gameManager.report.completeCondition.ToString());
            }
        }

        void OkButtonClicked()
        {
            menuManager.DeActivatePanel(settings.mainPanel);
            // After a win, OK only closes the panel; the state changes for that case are the ones
            // handled in PlayerEvents.
            if (!win)
            {
                ToLevelSelection();
            }
        }

        public override void PlayerEvents(string eventDescription, params object[] values)
        {
            if (settings.debugOn)
            {
                // Appends the first value when at least one is given.
                Debug.Log(eventDescription + (values != null && values.Length > 0 ? values[0].ToString() : string.Empty));
            }
            switch (eventDescription)
            {
                case "ToLevelSelection":
                    ToLevelSelection();
                    break;
                case "CompletedCollectionForFirstTime":
                    CompletedCollectionForFirstTime();
                    break;
                default:
                    Debug.LogWarning("PlayerEvent: " + eventDescription + " not exist");
                    break;
            }
        }

        void ToLevelSelection()
        {
            if (audioManager.soundSettings.musicOn)
            {
                // Switches to the menus track only when music is on; the state change happens
                // either way.
                audioManager.SelectAndStartMusic(false, "menus");
            }
            
            ChangeSceneState(SceneStates.levelSelection);
        }

        void CompletedCollectionForFirstTime()
        {
            if (audioManager.soundSettings.musicOn)
            {
                audioManager.SelectAndStartMusic(false, "menus");
            }
            ChangeSceneState(SceneStates.collection);
        }

        public override void OnStateExit(SceneStates newState)
        {
            base.OnStateExit(newState);
        }

        void InitMainPanelItems()
        {
            if (replayButton == null)
            {
                // Each button is looked up once and cached for later entries.
                replayButton = menuManager.ReturnMenuPanelItemComponent<Button>(replayButton, settings.mainPanel, settings.replayButton);
            }
            if (okButton == null)
            {
                okButton = menuManager.ReturnMenuPanelItemComponent<Button>(okButton, settings.mainPanel, settings.okButton);
            }
        }

        protected override MenuEvent ReturnMenuEventMethod(string description)
        {
            Debug.Log(description + " menu event");
            // Only the OK button has a handler here; other descriptions give null.
            return
                //main
                description == settings.okButton ? new MenuEvent(OkButtonClicked) :
                null;
        }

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
            public bool debugOn;
            public string mainPanel;
            public string replayButton;
            public string okButton;
        }
    }
}
