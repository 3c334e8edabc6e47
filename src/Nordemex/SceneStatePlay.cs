/*
 * Runs gameplay: entering switches the game to the in-game state. For a new session only, it also
 * clears the new-game flag, marks the game as animating, starts music if needed and asks
 * PlayManager to create the selected task. Progress saves arrive as the SaveUserProgress player
 * event. Offline they are written locally; online a two-step chain posts the user save JSON and
 * then the progress data, with nextActionAfterResponse recording which step follows each response.
 * The options button is blocked while isAnimating is set, and ExitToClientScene unloads the active
 * scene.
 */
using System;
using Newtonsoft.Json;
using Template.Client;
using Template.Helpers;
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Template.Nordemex
{
    public class SceneStatePlay : SceneStateAny
    {
        Transform settingsButton;

        bool useLocalSaves;
        Settings settings;
        GameManager gameManager;
        PlayManager playManager;
        AudioManager audioManager;
        LoginManager loginManager;
        TaskSelectionUI taskSelectionUI;
        /// <summary>
        /// Marks the online save chain's next step: "SaveProgressData" after the user save JSON
        /// post, "SaveProgressCompleted" after the progress post. It is left at the last value
        /// until the next SaveUserProgress.
        /// </summary>
        string nextActionAfterResponse = "none";

        [Inject]
        public SceneStatePlay(Settings settings, GameManager gameManager, AudioManager audioManager, PlayManager playManager, LoginManager loginManager, TaskSelectionUI taskSelectionUI)
        {
			this.settings = settings;
            this.gameManager = gameManager;
            this.audioManager = audioManager;
            this.playManager = playManager;
            this.loginManager = loginManager;
            this.taskSelectionUI = taskSelectionUI;
			
        }

        public override void OnStateEnter()
        {
            base.OnStateEnter();
            stateManager.SwitchState(GameState.inGame);
            
            InitMainPanelItems();
            // Because StartNewGame clears newGame, coming back from the options state does not
            // create the task again.
            if (gameManager.gameSession.newGame)
            {
                StartNewGame();
            }
        }

        void StartNewGame()
        {
            gameManager.gameSession.newGame = false;
            // Stays true until cleared elsewhere. While it is set, OptionsButtonClicked refuses to
            // open options; the options state's confirmed exit sets it back to false.
            gameManager.isAnimating = true;
            CheckMusic();
            StartPlaying();
        }

        void CheckMusic()
        {
            // Starts music only when it is enabled and not already playing, so a running track is
            // not restarted.
            if (helpersSettings.soundSettings.musicOn && !audioManager.musicSource.isPlaying)
            {
                audioManager.PlayMusic();
            }
        }

        void StartPlaying()
        {
            playManager.CreateSelectedTask();
        }

        public override void PlayerEvents(string eventDescription, params object[] values)
        {
            if (settings.debugOn)
            {
                // Logs only the first value, and only when it exists and is not null.
                Debug.Log(eventDescription + " " + (values != null && values.Length > 0 && values[0] != null ? values[0].ToString() : string.Empty));
            }
            switch (eventDescription)
            {
                case "SaveUserProgress":
                    SaveUserProgress();
                    break;
                default:
                    Debug.LogWarning("PlayerEvent: " + eventDescription + " not exist");
                    break;
            }
        }

        void SaveUserProgress()
        {
            // Offline without local saving, nothing is saved and SaveProgressCompleted is not
            // called.
            if (commManager.settings.offlineMode)
            {
                if (commManager.settings.localSaveData)
                {
                    //save local data
                    loginManager.SaveActiveUserData();
                    playManager.SaveProgressCompleted();
                }
            }
            else
            {
                // Online, the chain starts with the user save JSON. GetUserDataJson then posts the
                // progress data, and GetProgressDataResult finishes with SaveProgressCompleted.
                nextActionAfterResponse = "SaveProgressData";
                callAttempts = 0;
                ConnectionAttempt(PostUserDataJsonAttempt);
            }
        }

        void PostUserDataJsonAttempt()
        {
            // Gives up once ReachedMaxAttempts reports the limit. Each chain step resets
            // callAttempts to 0 before its first attempt.
            if (ReachedMaxAttempts())
                return;

            RootUserSaveJson rootUserSaveJson = new RootUserSaveJson(loginManager.activeUserData.userSaveJson);
            commManager.oAuthCalls.PostUserDataJsonAttempt(rootUserSaveJson, "POST_UserSaveJson", this, commManager.ReturnAccessToken());

            if (commManager.settings.debugOn)
            {
                Debug.Log("Call attempt: " + callAttempts);
            }
        }

        public override void GetUserDataJson(UserDataJson userDataJson)
        {
            // Treats a missing or empty response as having no saved data: a dummy save JSON is
            // loaded and posted instead.
            if (userDataJson == null || Tools.IsNullOrEmpty(userDataJson.dataText))
            {
                Debug.LogWarning("No userDataJson, Initializing new");
                InitUserSaveJson();
            }
            else
            {
                RootUserSaveJson rootUserSaveJson = Tools.LoadDataModelFromJsonText<RootUserSaveJson>(new RootUserSaveJson(), userDataJson.dataText);
                if (rootUserSaveJson == null)
                {
                    Debug.LogWarning("No userDataJson, Initializing new");
                    InitUserSaveJson();
                }
                else
                {
                    if (settings.debugOn)
                    {
                        Debug.Log("Loaded UserDataJson:\n" + JsonConvert.SerializeObject(rootUserSaveJson.userSaveJson, Formatting.Indented));
                    }

                    // If the parsed root has no userSaveJson, nothing else happens: the panels
                    // stay as they are and the chain stops.
                    if (rootUserSaveJson.userSaveJson != null)
                    {
                        loginManager.activeUserData.userSaveJson = rootUserSaveJson.userSaveJson;
                        ShowConnectingPanel(false);
                        ShowNetworkStatusPanel(false);

                        if (settings.debugOn)
                        {
                            Debug.Log("Next Action after Response: " + nextActionAfterResponse);
                        }
                        // With any other flag value, the response only replaces the user save JSON
                        // and hides the panels.
                        if (nextActionAfterResponse == "SaveProgressData")
                        {
                            nextActionAfterResponse = "SaveProgressCompleted";
                            callAttempts = 0;
                            ConnectionAttempt(PostProgressDataAttempt);
                        }
                    }
                }
            }
        }

        void InitUserSaveJson()
        {
            // Replaces the active user's save JSON with commManager's dummy and posts it.
            // callAttempts is not reset here, so this post continues the count of the calls before
            // it.
            commManager.LoadDummyUserSaveJson();
            loginManager.activeUserData.userSaveJson = commManager.userDataSet.userSaveJson;
            ConnectionAttempt(PostUserDataJsonAttempt);
        }

        void PostProgressDataAttempt()
        {
            if (ReachedMaxAttempts())
                return;

            RootProgressData rootProgressData = new RootProgressData(loginManager.activeUserData.progressData);
            commManager.oAuthCalls.PostProgressDataAttempt("POST_ProgressData", this, commManager.ReturnAccessToken(), rootProgressData);

            if (commManager.settings.debugOn)
            {
                Debug.Log("Call attempt: " + callAttempts);
            }
        }

        public override void GetProgressDataResult(ProgressData progressData)
        {
            // A null result leaves the stored progress data unchanged and does not complete the
            // save.
            if (progressData != null)
            {
                loginManager.activeUserData.progressData = progressData;
                if (nextActionAfterResponse == "SaveProgressCompleted")
                {
                    playManager.SaveProgressCompleted();
                }
            }
            else
            {
                Debug.LogWarning("No progressData");
            }
        }

        //Gui

        public void OptionsButtonClicked()
        {
            // Refuses while isAnimating is true, which StartNewGame sets.
            if (gameManager.isAnimating)
            {
                Debug.Log("Wait for the animation to complete to open the Settings panel");
                return;
            }
            ChangeSceneState(SceneStates.options);
        }

        public void ExitToClientScene()
        {
            // Unloads the active scene asynchronously. When runAlone is set, unused assets are
            // also released and the game exits.
            SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene());
            if (gameSettings.gameManagerSettings.runAlone)
            {
                Resources.UnloadUnusedAssets();
                menuManager.ExitGame();
            }
        }

        void InitMainPanelItems()
        {
            if (settingsButton == null)
            {
                // Found once on first entry, then cached.
                settingsButton = menuManager.ReturnMenuPanelItemComponent<Transform>(settingsButton, settings.mainPanel, settings.optionsButton);
            }
        }

        public override void OnStateExit(SceneStates newState)
        {
            base.OnStateExit(newState);
        }

        protected override MenuEvent ReturnMenuEventMethod(string description)
        {
            Debug.Log(description + " menu event");
            // Matches the network panel's retry, logout and retry-call buttons before the options
            // button; an unmatched description gives null.
            return
                description == settings.retryNetworkButton ? new MenuEvent(RetryNetworkButtonClicked) :
                description == settings.logoutNetworkButton ? new MenuEvent(LogoutNetworkButtonClicked) :
                description == settings.retryCallButton ? new MenuEvent(RetryCallButtonClicked) :
                //main
                description == settings.optionsButton ? new MenuEvent(OptionsButtonClicked) :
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
            public string playButton;
            public string optionsButton;
            public string popUpPoint;
            public float firstQuestionDelay;
            public float endGameDelay;
            public string retryNetworkButton;
            public string logoutNetworkButton;
			public string retryCallButton;
        }
    }
}
