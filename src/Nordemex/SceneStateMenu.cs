/*
 * Runs the main menu scene state. On entry it hides the connection and play panels, finds its
 * buttons and name text in the main panel, shows that panel, and makes sure the menus music is
 * playing. Its buttons lead to level selection, options, help, a leaderboard, and logout or exit,
 * with clicks arriving as description strings that ReturnMenuEventMethod maps to handlers. The
 * leaderboard comes from dummy data offline, or from a server call whose reply returns through
 * GetLeaderboardDataResult.
 */
using System;
using System.Collections.Generic;
using Template;
using Template.Client;
using Template.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Nordemex {
    public class SceneStateMenu : SceneStateAny {
        private Button playButton;
        private Button logoutButton;
        private Button exitButton;
        private TextMeshProUGUI teamNameTxt;

        /// <summary>
        /// Holds the last leaderboard loaded or received; it is passed straight on to the
        /// leaderboard panel.
        /// </summary>
        private LeaderboardData leaderboardData;

        private Settings settings;
        private AudioManager audioManager;
        private GameManager gameManager;
        private LoginManager loginManager;
        private PlayManager playManager;
        private LeaderboardPanel leaderboardPanel;

        [Serializable]
        public class Settings {
            public bool debugOn;
            public string mainPanel;
            public string titleText;
            public string userNameTxt;
            public string playButton;
            public string logoutButton;
            public string exitButton;
            public string optionsButton;
            public string versionTxt;
            public string testPanel;
            public string helpPanel;
            public string helpButton;
            public string closeHelpButton;
            public string confirmExitGamePanel;
            public string yesButton;
            public string noButton;
            public string leaderboardButton;
            public string retryNetworkButton;
            public string logoutNetworkButton;
            public string retryCallButton;
        }

        [Inject]
        public SceneStateMenu(Settings settings, AudioManager audioManager, GameManager gameManager, LoginManager loginManager, PlayManager playManager, LeaderboardPanel leaderboardPanel) {

            this.settings = settings;
            this.audioManager = audioManager;
            this.gameManager = gameManager;
            this.loginManager = loginManager;
            this.playManager = playManager;
            this.leaderboardPanel = leaderboardPanel;
        }

        /// <summary>
        /// InitMainPanelItems must run before ShowIntroPanel, which uses the buttons and name text
        /// that it finds.
        /// </summary>
        public override void OnStateEnter() {
            stateManager.SwitchState(GameState.menu);
            ShowConnectingPanel(false);
            ShowNetworkStatusPanel(false);
            playManager.ShowPlayPanel(false);

            InitMainPanelItems();
            ShowIntroPanel();

            CheckMusic();
        }

        /// <summary>
        /// Play and exit are enabled on every entry, undoing any ActivateButtons(false) from an
        /// earlier play or exit click. The logout button is visible only when the login manager is
        /// used, and isAnimating is reset so that options can open.
        /// </summary>
        private void ShowIntroPanel() {
            menuManager.ActivatePanel(settings.mainPanel, true, true);
            SetButtonList(new List<Button> { playButton, exitButton });
            ActivateButton(exitButton, true);
            ActivateButton(playButton, true);

            logoutButton.gameObject.SetActive(gameSettings.gameManagerSettings.useLoginManager);

            gameManager.isAnimating = false;
            UpdateSelectedTeam();
        }

        /// <summary>
        /// Shows the active user's name when the login manager is used, otherwise the configured
        /// default name. ForceUpdateCanvases rebuilds the canvas layout at once for the new text.
        /// </summary>
        public void UpdateSelectedTeam() {
            teamNameTxt.text = gameSettings.gameManagerSettings.useLoginManager ? loginManager.ReturnActiveUserName() : gameSettings.gameManagerSettings.defaultUserName;
            Canvas.ForceUpdateCanvases();
        }

        /// <summary>
        /// Starts the menus clip only when music is enabled and either nothing is playing or a
        /// different clip is playing, so re-entering the menu keeps a running menus track.
        /// </summary>
        private void CheckMusic() {
            if(helpersSettings.soundSettings.musicOn) {
                if(!audioManager.musicSource.isPlaying || audioManager.musicSource.isPlaying && !audioManager.IsMusicPlaying("menus")) {
                    audioManager.SelectAndStartMusic(false, "menus");
                }
            }
        }

        /// <summary>
        /// Player data is reset before switching to the login state.
        /// </summary>
        public void LogoutButtonClicked() {
            commManager.userDataSet.playerData.ResetData();
            ChangeSceneState(SceneStates.login);
        }

        public void PlayButtonClicked() {
            ActivateButtons(false);
            ChangeSceneState(SceneStates.levelSelection);
        }
        /// <summary>
        /// The click is ignored with a log message while gameManager.isAnimating is set.
        /// </summary>
        public void OptionsButtonClicked() {
            if(gameManager.isAnimating) {
                Debug.Log("Wait for the animation to complete to open the Settings panel");
                return;
            }
            ChangeSceneState(SceneStates.options);
        }

        private void HelpButtonClicked() {
            menuManager.ActivatePanel(settings.helpPanel, false, true);
        }

        private void CloseHelpButtonClicked() {
            menuManager.ClosePanel(settings.helpPanel);
            menuManager.SetActivePanel(settings.mainPanel);
        }

        /// <summary>
        /// Online, the attempt counter is reset to zero for each new request chain, so retries of
        /// GetLeaderboardDataAttempt count from a fresh start.
        /// </summary>
        public void LeaderboardButtonClicked() {
            if(commManager.settings.offlineMode) {
                leaderboardData = commManager.LoadDummyLeaderboardData();
                ShowLeaderBoardPanel(leaderboardData);
            }else {
                callAttempts = 0;
                ConnectionAttempt(GetLeaderboardDataAttempt);
            }
        }

        /// <summary>
        /// Returns without sending a request once ReachedMaxAttempts reports that the limit has
        /// been reached.
        /// </summary>
        private void GetLeaderboardDataAttempt() {
            if(ReachedMaxAttempts()) {
                return;
            }
            commManager.oAuthCalls.GetLeaderboardDataAttempt("GET_LeaderboardData", this, commManager.ReturnAccessToken());
            if(commManager.settings.debugOn) {
                Debug.Log("Call attempt: " + callAttempts);
            }
        }

        /// <summary>
        /// A null reply only logs a warning and leaves the connecting and network panels as they
        /// were.
        /// </summary>
        public override void GetLeaderboardDataResult(LeaderboardData leaderboardData) {
            if(leaderboardData != null) {
                this.leaderboardData = leaderboardData;
                ShowLeaderBoardPanel(leaderboardData);
                ShowConnectingPanel(false);
                ShowNetworkStatusPanel(false);
            }else {
                Debug.LogWarning("No LeaderboardData");
            }
        }

        private void ShowLeaderBoardPanel(LeaderboardData leaderboardData) {
            leaderboardPanel.CreateItems(leaderboardData, true);
            leaderboardPanel.ShowPanel(true);
        }

        public void ExitButtonClicked() {
            menuManager.ActivatePanel(settings.confirmExitGamePanel, false, true);
        }


        public void YesButtonClicked() {
            menuManager.ClosePanel(settings.confirmExitGamePanel);
            ActivateButtons(false);
            ExitToClientScene();
        }

        public void NoButtonClicked() {
            menuManager.ClosePanel(settings.confirmExitGamePanel);
            menuManager.SetActivePanel(settings.mainPanel);
        }

        public void ExitToClientScene() {
            if(gameSettings.gameManagerSettings.runAlone) {
                menuManager.ExitGame();
            }else {
            }
        }

        private void InitMainPanelItems() {
            if(playButton == null) {
                playButton = menuManager.ReturnMenuPanelItemComponent<Button>(playButton, settings.mainPanel, settings.playButton);
            }
            if(exitButton == null) {
                exitButton = menuManager.ReturnMenuPanelItemComponent<Button>(exitButton, settings.mainPanel, settings.exitButton);
            }
            if(logoutButton == null) {
                logoutButton = menuManager.ReturnMenuPanelItemComponent<Button>(logoutButton, settings.mainPanel, settings.logoutButton);
            }
            if(teamNameTxt == null) {
                teamNameTxt = menuManager.ReturnMenuPanelItemComponent<TextMeshProUGUI>(teamNameTxt, settings.mainPanel, settings.userNameTxt);
            }

        }

        /// <summary>
        /// The main panel is hidden only when leaving for level selection; for any other target it
        /// stays as it is. The test panel is hidden whenever the test UI is enabled.
        /// </summary>
        public override void OnStateExit(SceneStates newState) {
            base.OnStateExit(newState);

            if(newState == SceneStates.levelSelection) {
                menuManager.DeActivatePanel(settings.mainPanel);
            }
            if(gameSettings.gameManagerSettings.enableTestUI) {
                menuManager.DeActivatePanel(settings.testPanel);
            }
        }

        /// <summary>
        /// Conditions are checked top to bottom and the first matching name wins; the result is
        /// null when no name matches.
        /// </summary>
        protected override MenuEvent ReturnMenuEventMethod(string description) {
            if(settings.debugOn) {
                Debug.Log(description + " menu event");
            }

            return
                description == settings.playButton ? PlayButtonClicked :
                description == settings.logoutButton ? LogoutButtonClicked :
                description == settings.helpButton ? HelpButtonClicked :
                description == settings.closeHelpButton ? CloseHelpButtonClicked :
                description == settings.optionsButton ? OptionsButtonClicked :
                description == settings.yesButton ? YesButtonClicked :
                description == settings.noButton ? NoButtonClicked :
                description == settings.leaderboardButton ? LeaderboardButtonClicked :
                description == settings.retryNetworkButton ? RetryNetworkButtonClicked :
                description == settings.logoutNetworkButton ? LogoutNetworkButtonClicked :
                description == settings.retryCallButton ? RetryCallButtonClicked :
                description == settings.exitButton ? ExitButtonClicked :
                (MenuEvent)null;
        }

        protected override MenuEventString ReturnMenuEventStringMethod(string description) {
            return null;
        }

        protected override MenuEvent ReturnMenuEventIndexMethod(int index) {
            return null;
        }

        /// <summary>
        /// This state handles no integer events.
        /// </summary>
        protected override MenuEventInt ReturnMenuEventIntMethod(int parameter) {
            return null;
        }
    }
}
