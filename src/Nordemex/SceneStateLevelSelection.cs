/*
 * Scene state for the level-selection screen. On entry it loads the active user's data: from the
 * login manager when offline, or through a chain of retried network calls when online. Online
 * responses arrive in GetUserDataJson and GetProgressDataResult, and the string field
 * nextActionAfterResponse decides which step follows each one. The usual path is avatar choice (if
 * none exists), then progress data, then the intro dialogue, then mentor selection, then the level
 * panel. From the panel, unit clicks open task selection with room dialogues or the final-room
 * boss flow, and PlayerEvents and ReturnMenuEventMethod route UI input into the same steps.
 */
using System.Linq;
using Template.Client;
using Template.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Template.MiniGames;

namespace Template.Nordemex
{
    public class SceneStateLevelSelection : SceneStateAny
    {
        /// <summary>
        /// The string fields are item names. mainPanel and the button names are looked up through
        /// menuManager, and the button names are also compared against incoming descriptions in
        /// ReturnMenuEventMethod.
        /// </summary>
        [System.Serializable]
        public class Settings
        {
            public bool debugOn = false;

            public string musicClip;

            //panels and buttons
            public string mainPanel;
            public string backButton;
            public string finalResultButton;

            //custom images
            public Sprite transitionBackground;

            public string retryNetworkButton;
            public string logoutNetworkButton;
            public string retryCallButton;
        }
        /// <summary>
        /// Both buttons stay null until InitMainPanelItems runs from ReadyToSelectLevel.
        /// CheckFinalResultButton dereferences finalResultButton, so that step must have run before
        /// any status update.
        /// </summary>
        Button backButton;
        Button finalResultButton;

        /// <summary>
        /// This is recomputed on each entry and passed to the login manager's update methods to
        /// tell them whether to persist locally.
        /// </summary>
        bool useLocalSaves = false;

        Settings settings;
        AudioManager audioManager;
        GameManager gameManager;
        LoginManager loginManager;
        ContentManager contentManager;
        LevelManager levelManager;
        TaskSelectionUI taskSelectionUI;
        PlayManager playManager;
        AvatarManager avatarManager;
        DialogueUI dialogueUI;
        DialogueManager dialogueManager;
        MentorSelectUI mentorSelectUI;
        MentorManager mentorManager;
        PlayerGUI playerGUI;
        TransitionPanel transitionPanel;
        FinalResultPanel finalResultPanel;
        Localization localization;
        AvatarPanel avatarPanel;

        /// <summary>
        /// Routes network responses to their follow-up step. It keeps its last value until another
        /// flow overwrites it. Each flow therefore sets it just before starting its call chain, and
        /// a response is handled according to whichever flow set it most recently.
        /// </summary>
        string nextActionAfterResponse = "none";

        /// <summary>
        /// Constructor injection. The TransitionPanel is resolved from the binding with Id
        /// "transitionPanel", so a plain TransitionPanel binding would not satisfy it.
        /// </summary>
        [Inject]
        public SceneStateLevelSelection(Settings settings, AudioManager audioManager, GameManager gameManager, LoginManager loginManager, ContentManager contentManager, LevelManager levelManager, TaskSelectionUI taskSelectionUI, PlayManager playManager, AvatarManager avatarManager, DialogueUI dialogueUI, DialogueManager dialogueManager, MentorSelectUI mentorSelectUI, MentorManager mentorManager, PlayerGUI playerGUI, [Inject(Id = "transitionPanel")] TransitionPanel transitionPanel, FinalResultPanel finalResultPanel, Localization localization, AvatarPanel avatarPanel)
        {
            this.settings = settings;
            this.audioManager = audioManager;
            this.gameManager = gameManager;
            this.loginManager = loginManager;
            this.contentManager = contentManager;
            this.levelManager = levelManager;
            this.taskSelectionUI = taskSelectionUI;
            this.playManager = playManager;
            this.avatarManager = avatarManager;
            this.dialogueUI = dialogueUI;
            this.dialogueManager = dialogueManager;
            this.mentorSelectUI = mentorSelectUI;
            this.mentorManager = mentorManager;
            this.playerGUI = playerGUI;
            this.transitionPanel = transitionPanel;
            this.finalResultPanel = finalResultPanel;
            this.localization = localization;
            this.avatarPanel = avatarPanel;
        }
        //---------------------------------------------------------------------------------------------------
        // PUBLIC
        //---------------------------------------------------------------------------------------------------
        #region PublicMethods
        //---------------------------------------------------------------------------------------------------
        public override void OnStateEnter()
        {
            // The game state is switched to menu before any data loading starts.
            stateManager.SwitchState(GameState.menu);
            useLocalSaves = commManager.settings.offlineMode && commManager.settings.localSaveData;

            if (commManager.settings.offlineMode) GetDataOffline();
            else GetDataOnline();
        }
        void GetDataOffline()
        {
            loginManager.LoadActiveUserData(false);

            // An avatarId of -1 means no avatar has been chosen. The avatar panel comes first and
            // its completion continues the load.
            if (loginManager.activeUserData.userSaveJson.avatarId == -1) ShowAvatarPanel(); 
            else LoadProgressDataOffLine();
        }
        /// <summary>
        /// Offline there is no progress fetch, so the flow goes directly to the home step.
        /// </summary>
        void LoadProgressDataOffLine()
        {
            ReadyToShowHome();
        }
        void GetDataOnline()
        {
            // callAttempts is reset before each new call chain so that ReachedMaxAttempts counts
            // only the retries of this chain.
            callAttempts = 0;
            // This value makes GetUserDataJson continue with the avatar check and the progress
            // load.
            nextActionAfterResponse = "LoadProgressData";
            ConnectionAttempt(GetUserDataJsonAttempt);
        }
        void GetUserDataJsonAttempt()
        {
            // Every retry re-enters here. Once ReachedMaxAttempts reports true, no further request
            // is sent.
            if (ReachedMaxAttempts()) return;
            commManager.oAuthCalls.GetUserDataJsonAttempt("GET_UserDataJson", this, commManager.ReturnAccessToken());
            if (commManager.settings.debugOn) Debug.Log("Call attempt: " + callAttempts);
        }
        /// <summary>
        /// Response to GET_UserDataJson. Empty text, or text that does not parse into a root, is
        /// replaced by default user data and posted. A parsed root carrying userSaveJson becomes
        /// the active user's save and is then routed by nextActionAfterResponse. The
        /// ReadyToSelectLevel, ShowFinalResultPanel, ShowFinalBossDialogue and ResetUserData
        /// branches match values set just before PostUserDataJsonAttempt chains elsewhere in this
        /// class.
        /// </summary>
        public override void GetUserDataJson(UserDataJson userDataJson)
        {
            if (Tools.IsNullOrEmpty(userDataJson.dataText))
            {
                Debug.LogWarning("No userDataJson, Initializing new");
                InitUserSaveJson();
            }
            else
            {
                RootUserSaveJson root = Tools.LoadDataModelFromJsonText(new RootUserSaveJson(), userDataJson.dataText, true, true);

                if (root == null)
                {
                    Debug.LogWarning("No userDataJson, Initializing new");
                    InitUserSaveJson();
                }
                else
                {
                    if (settings.debugOn) Debug.Log("Loaded UserDataJson:\n" + Newtonsoft.Json.JsonConvert.SerializeObject(root.userSaveJson, Newtonsoft.Json.Formatting.Indented));

                    // Only a root that actually carries userSaveJson continues the flow and closes
                    // the connecting and network-status panels.
                    if (root.userSaveJson != null)
                    {
                        loginManager.activeUserData.userSaveJson = root.userSaveJson;
                        ShowConnectingPanel(false);
                        ShowNetworkStatusPanel(false);

                        if (settings.debugOn) Debug.Log("Next Action after Response: " + nextActionAfterResponse);
                        if (nextActionAfterResponse == "LoadProgressData")
                        {
                            // Same avatar gate as the offline path: no avatar means the panel is
                            // shown before progress is loaded.
                            if (loginManager.activeUserData.userSaveJson.avatarId == -1) ShowAvatarPanel(); 
                            else LoadProgressData();
                        }
                        else if (nextActionAfterResponse == "ReadyToSelectLevel") ReadyToSelectLevel(true);
                        else if (nextActionAfterResponse == "ShowFinalResultPanel") ShowFinalResultPanel();
                        else if (nextActionAfterResponse == "ShowFinalBossDialogue") ShowFinalBossDialogue();
                        else if (nextActionAfterResponse == "ResetUserData")
                        {
                            // During a reset, the user save is followed by posting the progress
                            // data in a fresh chain. The ResetUserData branch in
                            // GetProgressDataResult then finishes the reset.
                            callAttempts = 0;
                            ConnectionAttempt(PostProgressDataAttempt);
                        }
                    }
                }
            }
        }
        void InitUserSaveJson()
        {
            // Dummy user data is loaded into commManager, copied to the active user, and posted so
            // the server holds a save from then on.
            commManager.LoadDummyUserSaveJson();
            loginManager.activeUserData.userSaveJson = commManager.userDataSet.userSaveJson;
            ConnectionAttempt(PostUserDataJsonAttempt);
        }
        void PostUserDataJsonAttempt()
        {//has a temporary root because global root hold a groupObj
            if (ReachedMaxAttempts()) return;

            // The root is built from the active user's current save at the moment of each attempt,
            // so a retry sends the latest values.
            RootUserSaveJson root = new RootUserSaveJson(loginManager.activeUserData.userSaveJson);
            commManager.oAuthCalls.PostUserDataJsonAttempt<RootUserSaveJson>(root, "POST_UserSaveJson", this, commManager.ReturnAccessToken());

            if (commManager.settings.debugOn) Debug.Log("Call attempt: " + callAttempts);
        }

        public void ShowAvatarPanel()
        {
            // The panel calls SelectAvatarCompleted when the player finishes choosing. The avatars
            // are created before the panel is shown.
            avatarPanel.SetNextAction(new NextAction(SelectAvatarCompleted, true), false);
            avatarPanel.CreateAvatars();
            avatarPanel.ShowPanel(true);
        }
        void SelectAvatarCompleted(bool ok)
        {
            // The chosen id is stored, with local persistence only when useLocalSaves is set. The
            // flow then resumes where the avatar check interrupted it, offline or online.
            loginManager.UpdateUserAvatar(avatarPanel.selectedAvatar.id, useLocalSaves);
            avatarPanel.ShowPanel(false);
            if (commManager.settings.offlineMode) LoadProgressDataOffLine();
            else LoadProgressData();
        }
        void LoadProgressData()
        {
            callAttempts = 0;
            ConnectionAttempt(GetProgressDataAttempt);
        }
        void GetProgressDataAttempt()
        {
            if (ReachedMaxAttempts()) return;
            commManager.oAuthCalls.GetProgressDataAttempt("GET_ProgressData", this, commManager.ReturnAccessToken());
            if (commManager.settings.debugOn) Debug.Log("Call attempt: " + callAttempts);
        }
        /// <summary>
        /// Response to GET_ProgressData. Non-null data replaces the active progress and is routed:
        /// LoadProgressData goes to the home step, SaveRoomDialogueCompleted only closes the status
        /// panels, and ResetUserData completes the reset. Null data is replaced by dummy progress,
        /// which is then posted.
        /// </summary>
        public override void GetProgressDataResult(ProgressData progressData)
        {
            if (progressData != null)
            {
                loginManager.activeUserData.progressData = progressData;

                if (settings.debugOn) Debug.Log("Next Action after Response: " + nextActionAfterResponse);
                if (nextActionAfterResponse == "LoadProgressData") ReadyToShowHome();
                else if (nextActionAfterResponse == "SaveRoomDialogueCompleted")
                {
                    ShowConnectingPanel(false);
                    ShowNetworkStatusPanel(false);
                }
                else if (nextActionAfterResponse == "ResetUserData") ResetUserDataCompleted();
            }
            else
            {
                Debug.LogWarning("No progressData, Initializing new");
                commManager.LoadDummyProgressData();
                loginManager.activeUserData.progressData = commManager.ReturnProgressData();
                ConnectionAttempt(PostProgressDataAttempt);
            }
        }
        void PostProgressDataAttempt()
        {//has a temporary root because global root hold a groupObj
            if (ReachedMaxAttempts()) return;

            // The progress data is wrapped in a new root per attempt, so each retry posts the
            // current progress.
            RootProgressData root = new RootProgressData(loginManager.activeUserData.progressData);
            commManager.oAuthCalls.PostProgressDataAttempt("POST_ProgressData", this, commManager.ReturnAccessToken(), root);

            if (commManager.settings.debugOn) Debug.Log("Call attempt: " + callAttempts);
        }
        void ReadyToShowHome()
        {
            ShowConnectingPanel(false);
            ShowNetworkStatusPanel(false);

            // The intro plays only when both the game setting and the user's own showIntro flag
            // are true; otherwise mentor selection comes next.
            if (gameManager.settings.showIntro && loginManager.activeUserData.userSaveJson.showIntro) ShowIntroDialogue();
            else ShowMentorSelection(false);
        }

        void ShowIntroDialogue()
        {
            if (settings.debugOn) Debug.Log("Show Intro dialogue");
            // The "game-intro" dialogue runs IntroCompleted when it finishes.
            dialogueUI.CreateDialogue("game-intro", new NextAction(IntroCompleted), true, false, true, true);
        }
        void ShowTransitionPanel(bool skip) //using the Dialogue instead
        {
            if (settings.debugOn) Debug.Log("Show Transition Panel");
            transitionPanel.Init(settings.transitionBackground, new NextAction(IntroCompleted), false, null, false, true);
        }

        public void IntroCompleted(bool skip)
        {
            // Passes false for the intro status, which ReadyToShowHome checks through
            // userSaveJson.showIntro before offering the intro.
            loginManager.UpdateShowIntroStatus(false, useLocalSaves);

            ShowMentorSelection(true);
        }

        public void ShowMentorSelection(bool introCompleted)
        {
            //called from level selects on Start() but also showdes intro dialogue first

            if (gameManager.settings.showMentorSelect)
            {
                // With mentor selection enabled, a user without a mentor gets the selection UI,
                // while a user with one has the saved mentor reselected by name. With it disabled,
                // a mentor is picked only if none exists, and the flow goes straight to level
                // selection.
                if (!loginManager.HasMentor())
                    mentorSelectUI.PrepareAndShow(new NextAction(MentorSelectCompleted, true));
                else
                {
                    mentorManager.SelectMentor(loginManager.ReturnMentorName());
                    ReadyToSelectLevel(false);
                }
            }
            else
            {
                if (!loginManager.HasMentor()) mentorManager.SelectMentor();
                ReadyToSelectLevel(false);
            }
        }

        void MentorSelectCompleted(bool newMentor)
        {
            //if data then save the user mentor selection
            loginManager.UpdateMentorName(mentorManager.ReturnCurrentMentorSet().name, useLocalSaves);

            // Offline continues at once. Online posts the user save first, and the
            // ReadyToSelectLevel response branch then opens the level panel.
            if (commManager.settings.offlineMode) ReadyToSelectLevel(true);
            else
            {
                nextActionAfterResponse = "ReadyToSelectLevel";
                callAttempts = 0;
                ConnectionAttempt(PostUserDataJsonAttempt);
            }
        }

        void ReadyToSelectLevel(bool selectedMentor)
        {
            // Button lookup has to happen before ShowLevelSelectionPanel and its status update use
            // the buttons. Task sets are loaded before any unit can be opened.
            ShowConnectingPanel(false);
            ShowNetworkStatusPanel(false);
            InitMainPanelItems();
            contentManager.LoadTaskSets();

            CheckMusic();
            ShowLevelSelectionPanel();
        }

        void ShowLevelSelectionPanel()
        {
            // Only the back button is put in the panel's button list; the final-result button is
            // toggled separately by CheckFinalResultButton.
            menuManager.ActivatePanel(settings.mainPanel);
            SetButtonList(new System.Collections.Generic.List<Button>() { backButton});
            ActivateButton(backButton, true);

            UpdatePlayerGUI();

            // levelManager.Init runs before UpdateUnits is called inside the status update.
            levelManager.Init();
            UpdateLevelSelectionSceneStatus();

            //if a unit was already active when entering from cover it returns to it
            if (playManager.currentUnit != null)
            {
                // Enum values are compared by their names through ToString. A normal unit reopens
                // its task selection. The special final unit is reopened only when the saved
                // lesson state is unlock, completed or completedPerfect; an "incomplete" state
                // opens nothing.
                if (playManager.currentUnit.settings.categoryId != levelManager.settings.specialCategoryId)
                    OpenSelectedUnit(playManager.currentUnit);
                else if (playManager.currentTaskSavedData.game.gameState == UnitStatus.unlock.ToString() || playManager.currentTaskSavedData.game.gameState == UnitStatus.completed.ToString() || playManager.currentTaskSavedData.game.gameState == UnitStatus.completedPerfect.ToString())
                    OpenFinalRoom(playManager.currentUnit);
            }
        }

        public void UpdateLevelSelectionSceneStatus()//from play scene when backing from
        {
            // Refreshes the score text, unit states and final-result button from the active user
            // data. It is also used when returning from play and after a completed-room dialogue.
            playerGUI.UpdateScore(loginManager.ReturnScoreTxt());
            levelManager.UpdateUnits(loginManager.activeUserData);
            CheckFinalResultButton();
        }

        public void UpdatePlayerGUI()
        {
            // The mentor's display name is localized through its nameLocaleKey, while the sprite
            // comes straight from the current mentor set.
            playerGUI.UpdateGUI(loginManager.ReturnActiveUserName(), avatarManager.ReturnCurrentAvatarSprite(), localization.Txt(mentorManager.ReturnCurrentMentorSet().nameLocaleKey), mentorManager.ReturnCurrentMentorSet().dialogueSprite);
        }

        void CheckMusic()
        {
            if (!Tools.IsNullOrEmpty(settings.musicClip))
            {
                // Music starts when nothing is playing or a different clip is playing. If the
                // configured clip is already playing it is left alone, so re-entering the state
                // does not restart it.
                if (!audioManager.musicSource.isPlaying || (audioManager.musicSource.isPlaying && audioManager.musicSource.clip != audioManager.soundSettings.ReturnMusicClip(settings.musicClip)))
                {
                    audioManager.SelectAndStartMusic(false, settings.musicClip);
                }
            }
        }

        /// <summary>
        /// The button is shown only when the user's gameStatus string equals the name of
        /// GameStatus.completed.
        /// </summary>
        void CheckFinalResultButton() => finalResultButton.gameObject.SetActive(loginManager.activeUserData.userSaveJson.gameStatus == GameStatus.completed.ToString());

        #endregion //endregion PublicMethods

        //---------------------------------------------------------------------------------------------------
        // EVENT HANDLERS
        //---------------------------------------------------------------------------------------------------
        #region EventHandlers

        //---------------------------------------------------------------------------------------------------
        // MENUS
        //---------------------------------------------------------------------------------------------------
        private void BackButtonClicked()
        {
            // Clearing the current unit stops ShowLevelSelectionPanel from reopening it the next
            // time this state is entered.
            playManager.currentUnit = null;

            ChangeSceneState( SceneStates.menu);
        }

        private void FinalResultButtonClicked()
        {
            // Results are updated before either path. In runAlone mode the panel shows at once;
            // otherwise the user save is posted first and the ShowFinalResultPanel response branch
            // opens the panel.
            finalResultPanel.UpdateResults(loginManager.activeUserData);

            if (gameManager.settings.runAlone) ShowFinalResultPanel();
            else
            {
                nextActionAfterResponse = "ShowFinalResultPanel";
                callAttempts = 0;
                ConnectionAttempt(PostUserDataJsonAttempt);
            }
        }

        void ShowFinalResultPanel()
        {
            finalResultPanel.ShowPanel();
        }

        #endregion

        //---------------------------------------------------------------------------------------------------
        // CUSTOM EVENTS
        //---------------------------------------------------------------------------------------------------
        #region CustomEventHandlers

        public override void PlayerEvents(string eventDescription, params System.Object[] values)
        {
            // The log line tolerates null or empty values by printing an empty string in that
            // case.
            if (settings.debugOn) Debug.Log("PlayerEvent: " + eventDescription + ", " + (values != null && values.Any() && values[0] != null ? values[0].ToString() : string.Empty));

            switch (eventDescription)
            {
                case "UnitClicked":
                    {
                       // Only an argument whose runtime type is exactly Unit is handled; a derived
                       // type fails the comparison.
                       if (values[0].GetType() == typeof(Unit)) UnitButtonClicked(values[0] as Unit);
                        break;
                    }
                case "PlaySelectedTask":
                    {
                        PlaySelectedTask();
                        break;
                    }
                case "ReturnToLevelSelect":
                    {
                        UpdateLevelSelectionSceneStatus();//from play scene when backing from
                        break;
                    }
                case "ResetUserData":
                    {
                        ResetUserData();
                        break;
                    }
                default:
                    {
                        // Unknown event names are only logged and change no state.
                        Debug.LogWarning("PlayerEvent not exist");
                        break;
                    }
            }
        }
        #endregion //endregion CustomEventHandlers

        //---------------------------------------------------------------------------------------------------
        // EVENT FUNCTIONS for Cutom Dispatching
        //---------------------------------------------------------------------------------------------------
        #region Events Functions
        public void UnitButtonClicked(Unit unit)
        {
            if (settings.debugOn) Debug.Log("Clicked Room: " + localization.Txt(levelManager.settings.ReturnUnitLocaleKey(unit.settings)) + ", level: " + unit.settings.level);

            menuManager.PlayDefaultUIButtonSound();

            // Units outside the special category open task selection; the special category leads
            // to the final room.
            if (unit.settings.categoryId != levelManager.settings.specialCategoryId)
                OpenSelectedUnit(unit);
            else OpenFinalRoom(unit);
        }
        void OpenSelectedUnit(Unit unit)
        {
            // Content is checked first, then the task panel is opened, and the room dialogue is
            // shown over it.
            LoadContentData(unit);
            OpenTaskSelectionPanel(unit);
            CheckDialogue(unit);
        }
        void LoadContentData(Unit unit)
        {
            // Only whether the task list is null is checked here. A non-null result resets the
            // game manager values; the list itself is not kept.
            System.Collections.Generic.List<TaskGenericType> tasks = contentManager.GetTasks(unit.settings.categoryId, unit.settings.level);

            if (tasks != null)
            {
                gameManager.ResetValues();
            }
            else Debug.LogWarning("Error loading content categoryId: " + unit.settings.categoryId + ", level: " + unit.settings.level);
        }

        void OpenTaskSelectionPanel(Unit unit)
        {
            // Recording the unit lets ShowLevelSelectionPanel reopen it after returning from play.
            playManager.currentUnit = unit;
            taskSelectionUI.OpenTaskSelectionUI(unit, loginManager.activeUserData.progressData.ReturnNodeById(unit.settings.unitId));
        }

        void CheckDialogue(Unit unit)
        {
            NodeProgress nodeProgress = loginManager.activeUserData.progressData.ReturnNodeById(unit.settings.unitId);

            // A unit with no saved node gets no dialogue and no state change.
            if (nodeProgress == null)
            {
                Debug.LogWarning("UnitSavedData for UnitId: " + unit.settings.unitId + " not found");
                return;
            }

            // An unlocked room shows its intro dialogue once and is then marked incomplete so that
            // later visits skip it. The change is saved locally offline when useLocalSaves is set,
            // or posted online with SaveRoomDialogueCompleted, whose response only closes the
            // status panels.
            if (nodeProgress.nodeState == UnitStatus.unlock.ToString())
            {
                dialogueUI.CreateDialogueSet(dialogueManager.ReturnUnitIntroDialogueSet(unit.settings.unitId.ToString(), mentorManager.ReturnCurrentMentorSet().name), null, false, true, true, true);
                nodeProgress.nodeState = UnitStatus.incomplete.ToString();

                if (commManager.settings.offlineMode)
                {
                    if (useLocalSaves) loginManager.SaveActiveUserData();
                }
                else
                {
                    nextActionAfterResponse = "SaveRoomDialogueCompleted";
                    callAttempts = 0;
                    ConnectionAttempt(PostProgressDataAttempt);
                }
            }
            else if (nodeProgress.nodeState == UnitStatus.completed.ToString())
            {
                // A completed room plays its completion dialogue, picked with the node's
                // bonusType, and then RoomCompleted. Other states show no dialogue.
                dialogueUI.CreateDialogueSet(dialogueManager.ReturnUnitCompletedDialogueSet(unit.settings.unitId.ToString(), nodeProgress.bonusType, mentorManager.ReturnCurrentMentorSet().name), new NextAction(RoomCompleted), false, true, true, true);
            }
        }

        void RoomCompleted(bool showRoom)
        {
            // Status is refreshed first so the panel reflects the finished room; the dialogue's
            // flag decides whether the task panel is shown.
            UpdateLevelSelectionSceneStatus();
            taskSelectionUI.ShowPanel(showRoom);
        }

        void PlaySelectedTask()
        {
            // Both panels are hidden before the switch to the play state.
            taskSelectionUI.ShowPanel(false);

            menuManager.DeActivatePanel(settings.mainPanel);
            ChangeSceneState(SceneStates.play);
        }

        void OpenFinalRoom(Unit unit)
        {
            NodeProgress nodeProgress = loginManager.activeUserData.progressData.ReturnNodeById(unit.settings.unitId);
            // The final room keeps its progress in the node's first lesson, so lessons must
            // contain at least one entry.
            LessonProgress lessonProgress = nodeProgress.ReturnLessonById(nodeProgress.lessons[0].lessonId); //one single lesson data for the boss lessons

            // An unlock or incomplete lesson starts the boss run: the mentor intro, then the boss
            // intro, then the play state. Any other state treats the room as finished and shows
            // the boss dialogue, in runAlone mode at once or otherwise after posting the user
            // save.
            if (lessonProgress.game.gameState == UnitStatus.unlock.ToString() || lessonProgress.game.gameState == UnitStatus.incomplete.ToString())
            {
                LoadContentData(unit);
                playManager.currentUnit = unit; //is the same as the room
                // Storing the lesson here is what the final-unit check in ShowLevelSelectionPanel
                // reads when returning to this state.
                playManager.currentTaskSavedData = lessonProgress;
                dialogueUI.CreateDialogue("final-intro-mentor", new NextAction(ShowFinalRoomBossIntroDialogue, true), false, false, true, true);
            }
            else
            {
                finalResultPanel.UpdateResults(loginManager.activeUserData); //update results before finishing because "Play Again" button can be enabled

                if (gameManager.settings.runAlone) ShowFinalBossDialogue();
                else
                {
                    nextActionAfterResponse = "ShowFinalBossDialogue";
                    callAttempts = 0;
                    ConnectionAttempt(PostUserDataJsonAttempt);
                }
            }
        }

        void ShowFinalRoomBossIntroDialogue(bool next)
        {
            // When the boss intro finishes, ShowFinalTask switches to the play state.
            dialogueUI.CreateDialogue("final-intro-boss", new NextAction(ShowFinalTask, true), false, true, false, true);
        }

        void ShowFinalTask(bool next)
        {
            ChangeSceneState(SceneStates.play);
        }

        void ShowFinalBossDialogue()
        {
            //we set it to final dialogue or confirmation 
            finalResultPanel.ShowBoss(false);
        }

        //ConfirmationPanel reset Panel
       void ResetUserData()
        {
            // The user data is reset first. Offline it is saved only with localSaveData and the
            // reset completes at once. Online it posts the user save, then the progress data, and
            // ends in ResetUserDataCompleted through the two response branches.
            loginManager.ResetUserData();

            if (commManager.settings.offlineMode)
            {
                if (commManager.settings.localSaveData) loginManager.SaveActiveUserData();
                ResetUserDataCompleted();
            }
            else
            {
                nextActionAfterResponse = "ResetUserData";
                callAttempts = 0;
                ConnectionAttempt(PostUserDataJsonAttempt);
            }
        }

        void ResetUserDataCompleted()
        {
            // Closes both result panels and clears the current unit and lesson so nothing is
            // reopened automatically, then returns to the menu.
            finalResultPanel.ShowConfirmPanel(false);
            finalResultPanel.ShowPanel(false);
            playManager.currentUnit = null;
            playManager.currentTaskSavedData = null;
            playManager.ReturnToMenu();
        }
        #endregion

        //---------------------------------------------------------------------------------------------------
        // HELPERS
        //---------------------------------------------------------------------------------------------------
        #region Helpers
        void InitMainPanelItems()
        {
            // Each button is looked up only while its field is null, so later entries reuse the
            // first lookup.
            if (backButton == null) backButton = menuManager.ReturnMenuPanelItemComponent<Button>(backButton, settings.mainPanel, settings.backButton);
            if (finalResultButton == null) finalResultButton = menuManager.ReturnMenuPanelItemComponent<Button>(finalResultButton, settings.mainPanel, settings.finalResultButton);
        }
        #endregion //endregion Helpers

        //---------------------------------------------------------------------------------------------------
        // EXIT
        //---------------------------------------------------------------------------------------------------
        #region ExitState
        public override void OnStateExit(SceneStates newState)
        {
            // The base exit runs before the main panel is hidden.
            base.OnStateExit(newState);
            menuManager.DeActivatePanel(settings.mainPanel);
        }
        #endregion

        //---------------------------------------------------------------------------------------------------
        // UI Button Dispatching Handlers
        //---------------------------------------------------------------------------------------------------
        #region MenuButtonHandlersFromStateManager
        protected override MenuEvent ReturnMenuEventMethod(string description)
        {
            if (settings.debugOn) Debug.Log(description + " menu event");
            // Descriptions are matched against the configured names in this order, so if two names
            // are equal the earlier one wins. An unmatched description yields default, which is
            // null.
            return description == settings.finalResultButton ? new MenuEvent(FinalResultButtonClicked)
                    : description == settings.retryNetworkButton ? new MenuEvent(RetryNetworkButtonClicked)
                    : description == settings.logoutNetworkButton ? new MenuEvent(LogoutNetworkButtonClicked)
                    : description == settings.retryCallButton ? new MenuEvent(RetryCallButtonClicked)
                    : description == settings.backButton ? new MenuEvent(BackButtonClicked)
                    : default;

        }

        /// <summary>
        /// The string, index and int lookups return null, so this state handles those menu events
        /// not at all.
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
        #endregion
    }
}
