/*
 * Runs the login screen as one scene state. On entry it either logs in automatically from stored
 * identification data, or it shows a login panel that works in one of two modes chosen by
 * loginManager.settings.useUserList. In list mode a dropdown of local user names picks the active
 * user, and login goes straight to the menu state. In field mode a typed name and password become
 * an Identification that is sent for an access token, after an optional server version check
 * fetched as versionInfo.json. Server replies come back through the overridden result methods, and
 * button and input events arrive as description strings that ReturnMenuEventMethod matches against
 * the names in Settings.
 */
using Newtonsoft.Json;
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
    public class SceneStateLogin : SceneStateAny {
        /// <summary>
        /// These UI components are looked up in the main panel by InitMainPanelItems and stay null
        /// until it runs, so ShowLoginPanel and the click handlers rely on it having been called
        /// first.
        /// </summary>
        private CustomDropdownList loginDropDownList;
        private Button loginButton;
        private Button newUserButton;
        private Button exitButton;
        private TMP_InputField playerNameInputField;
        private TMP_InputField playerPasswordInputField;

        /// <summary>
        /// Set by StartState. When a logo scene is used, ResetLogin shows the login panel only once
        /// this is true; until then it waits for the intro-completed menu event.
        /// </summary>
        private bool introCompleted = false;
        /// <summary>
        /// Built from the trimmed input texts on a field-mode login, then read by LoginUserAttempt
        /// and LoginUserResult, so it must be set before the token request is made;
        /// ClearInputFields sets it back to null.
        /// </summary>
        private Identification identification;
        /// <summary>
        /// True only on the online stored-data path. It makes LoginUser go straight to the menu
        /// instead of requesting a token once the version check has passed; ResetLogin clears it.
        /// </summary>
        private bool autoLogin;

        private Settings settings;
        private AudioManager audioManager;
        private GameManager gameManager;
        private LoginManager loginManager;
        private NewUserPanel newUserPanel;
        private AvatarPanel avatarPanel;
        private UITabNavigator uiTabNavigator;
        private GameInfo gameInfo;
        private LanguagePanel languagePanel;

        /// <summary>
        /// Holds names of panels and panel items, used both to find components and to match
        /// incoming event descriptions, plus the minimum text lengths that enable the login button.
        /// </summary>
        [Serializable]
        public class Settings {
            public bool debugOn;
            public bool useLogoScene;
            public string introCompleted;
            public string mainPanel;
            public string loginDropDownList;
            public string loginButton;
            public string newUserButton;
            public string exitButton;
            public string confirmExitGamePanel;
            public string yesButton;
            public string noButton;
            public string playerNameInputField;
            public string playerPasswordInputField;
            public int minUsernameCharacters;
            public int minPasswordCharacters;
            public string loginProgressPanel;
            public string failedLoginOkButton;
            public string versionPanel;
            public string retryNetworkButton;
            public string logoutNetworkButton;
            public string retryCallButton;
            public string languageButton;
            public string musicClipName;
        }

        /// <summary>
        /// Zenject supplies every dependency; commManager is assigned to a field declared outside
        /// this class.
        /// </summary>
        [Inject]
        public SceneStateLogin(Settings settings, AudioManager audioManager, GameManager gameManager, LoginManager loginManager, NewUserPanel newUserPanel, AvatarPanel avatarPanel, UITabNavigator uiTabNavigator, CommManager commManager, GameInfo gameInfo, LanguagePanel languagePanel) {

            this.settings = settings;
            this.audioManager = audioManager;
            this.gameManager = gameManager;
            this.loginManager = loginManager;
            this.newUserPanel = newUserPanel;
            this.avatarPanel = avatarPanel;
            this.uiTabNavigator = uiTabNavigator;
            this.commManager = commManager;
            this.gameInfo = gameInfo;
            this.languagePanel = languagePanel;
        }

        /// <summary>
        /// Music is started only when nothing is already playing, so coming back to this state
        /// keeps any current track.
        /// </summary>
        public override void OnStateEnter() {
            stateManager.SwitchState(GameState.intro);
            if(!audioManager.musicSource.isPlaying) {
                audioManager.SelectAndStartMusic(false, settings.musicClipName);
            }
            CheckLoginStatus();
        }

        /// <summary>
        /// There are three outcomes. Stored data in offline mode goes straight to the menu. Stored
        /// data online sets autoLogin and optionally checks the server version first. With no
        /// stored data the login panel is prepared.
        /// </summary>
        private void CheckLoginStatus() {
            if(commManager.HasPlayerIdentificationData()) {
                if(commManager.settings.offlineMode) {
                    AutoLogin();
                } else {
                    autoLogin = true;
                    if(commManager.settings.ReturnSelectedServerSet().checkSafeVersion) {
                        ConnectionAttempt(CheckVersionAttempt);
                    } else {
                        LoginUser();
                    }
                }
            } else {
                ResetLogin();
            }
        }

        private void AutoLogin() {
            ChangeSceneState(SceneStates.menu);
        }

        /// <summary>
        /// The reply to this request arrives in StringJsonResult.
        /// </summary>
        private void CheckVersionAttempt() {
            commManager.oAuthCalls.GetGenericJsonAttempt("versionInfo.json", this);

        }

        /// <summary>
        /// Both an empty reply and a version that Tools.IsVersionSafe rejects open the version
        /// panel and stop the login here. Only an accepted version continues to LoginUser.
        /// </summary>
        public override void StringJsonResult(string json) {
            ShowConnectingPanel(false);
            ShowNetworkStatusPanel(false);

            if(Tools.IsNullOrEmpty(json)) {
                Debug.LogWarning("Server versionInfo empty");
                menuManager.ActivatePanel(settings.versionPanel, true, true);
            }else {
                VersionInfo versionInfo = JsonConvert.DeserializeObject<VersionInfo>(json);

                if(commManager.settings.debugOn) {
                    Debug.Log("Client Safe version: " + versionInfo.clientSafeVersion);
                }

                // Compares the client's own version entry from gameInfo with the clientSafeVersion
                // read from the server reply.
                if(Tools.IsVersionSafe(gameInfo.entries["version"], versionInfo.clientSafeVersion)) {
                    if(commManager.settings.debugOn) {
                        Debug.Log("Current version is safe");
                    }   
                    LoginUser();
                }else {
                    Debug.LogWarning("Current version not safe. Update to latest");
                    menuManager.ActivatePanel(settings.versionPanel, true, true);
                }
            }
        }

        /// <summary>
        /// Both the stored-data path and the button path end here. With autoLogin set no token is
        /// requested; otherwise the typed identification is sent through ConnectionAttempt.
        /// </summary>
        private void LoginUser() {
            if(autoLogin) {
                AutoLogin();
            }else {
                ConnectionAttempt(LoginUserAttempt);
            }
        }

        /// <summary>
        /// Prepares the panel for a manual login, clearing autoLogin and re-initialising
        /// commManager before the panel items are looked up.
        /// </summary>
        private void ResetLogin() {
            autoLogin = false;

            commManager.Init();
            InitMainPanelItems();

            if(!loginManager.settings.useUserList) {
                ClearInputFields();
                ActivateInputFields(true);
                LoginInputFieldCheck();
            }
            // Because && binds before ||, this reads as "no logo scene, or intro already
            // completed". For example, with a logo scene and the intro still running, nothing is
            // shown until the intro-completed event calls StartState.
            if(settings.useLogoScene && introCompleted || !settings.useLogoScene) {
                StartState();
            }
        }

        /// <summary>
        /// Also reached through the introCompleted event description. Without the login manager the
        /// login panel is skipped and the menu state is entered directly.
        /// </summary>
        public void StartState() {
            introCompleted = true;
            if(gameSettings.gameManagerSettings.useLoginManager) {
                InitMainPanelItems();
                ShowLoginPanel();
            }else {
                ChangeSceneState(SceneStates.menu);
            }
        }

        /// <summary>
        /// Visibility follows the mode: the dropdown is shown only in list mode, and both input
        /// fields only in field mode. The login button starts enabled in list mode and disabled in
        /// field mode until LoginInputFieldCheck finds enough characters.
        /// </summary>
        private void ShowLoginPanel() {
            menuManager.ActivatePanel(settings.mainPanel, true, false);
            SetButtonList(new List<Button> { loginButton, newUserButton, exitButton });

            loginDropDownList.gameObject.SetActive(loginManager.settings.useUserList);
            playerNameInputField.gameObject.SetActive(!loginManager.settings.useUserList);
            playerPasswordInputField.gameObject.SetActive(!loginManager.settings.useUserList);
            ActivateButton(loginButton, loginManager.settings.useUserList);

            if(loginManager.settings.useUserList) {
                InitUserList();
            }else {
                InitInputTexts();
            }
        }

        /// <summary>
        /// The stored names are loaded first, so the dropdown items and the active index come from
        /// the same list.
        /// </summary>
        private void InitUserList() {
            loginManager.LoadUserList();
            PopulateDropDownList(loginDropDownList, loginManager.ReturnActiveUserIndex());
        }

        /// <summary>
        /// The tab order is re-sorted before focus is placed on the name field, which happens only
        /// on non-mobile platforms.
        /// </summary>
        private void InitInputTexts() {
            ClearInputFields();
            uiTabNavigator.SortSelectables();

            if(!Tools.IsMobilePlatform(Application.platform)) {
                playerNameInputField.Select();
            }
        }

        /// <summary>
        /// Enables the button only when both lengths reach their minimums. With minimums of 3 and
        /// 4, "abc" and "1234" enable it, while "ab" and "1234" do not. Lengths are measured on the
        /// raw text, before the trimming done at login.
        /// </summary>
        private void LoginInputFieldCheck() {
            ActivateButton(loginButton, (playerNameInputField.text.Length >= settings.minUsernameCharacters && playerPasswordInputField.text.Length >= settings.minPasswordCharacters));
        }

        /// <summary>
        /// Enter-key handling runs only in field mode, where the text fields exist.
        /// </summary>
        public override void Update() {
            base.Update();
            if(!loginManager.settings.useUserList) {
                CheckKeyboardEnter();
            }
        }

        /// <summary>
        /// Enter triggers a login only while one of the two fields has focus and the button is
        /// interactable, so it obeys the same length rule as a click.
        /// </summary>
        private void CheckKeyboardEnter() {
            if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
                if(playerNameInputField.isFocused || playerPasswordInputField.isFocused) {
                    if(loginButton.interactable) {
                        LoginButtonClicked();
                    }
                }
            }
        }

        /// <summary>
        /// The null checks skip fields that have not been looked up yet.
        /// </summary>
        private void ActivateInputFields(bool enable) {
            if(playerNameInputField != null) {
                playerNameInputField.interactable = enable;
            }
            if(playerPasswordInputField != null) {
                playerPasswordInputField.interactable = enable;
            }
        }

        private void ClearInputFields() {
            if(playerNameInputField != null) {
                playerNameInputField.text = string.Empty;
            }
            if(playerPasswordInputField != null) {
                playerPasswordInputField.text = string.Empty;
            }
            identification = null;
        }

        /// <summary>
        /// Null or empty names are left out, so the dropdown holds only non-empty names. Old items
        /// are cleared before the new ones are added, and the given index is then selected through
        /// SelectUser.
        /// </summary>
        public void PopulateDropDownList(CustomDropdownList dropDownList, int selectedIndex) {
            List<CustomDropdownItem.Settings> itemsSettings = new List<CustomDropdownItem.Settings>();
            foreach(string s in loginManager.ReturnUserNames()) {
                if(!Tools.IsNullOrEmpty(s)) {
                    itemsSettings.Add(new CustomDropdownItem.Settings(s));
                }
            }
            dropDownList.ClearItems();
            dropDownList.AddItems(itemsSettings);
            SelectUser(selectedIndex);
        }

        /// <summary>
        /// ReturnMenuEventIntMethod also returns this method, so every integer event from the
        /// dropdown lands here. The name read back from the selected item and the index are both
        /// handed to loginManager as the active user.
        /// </summary>
        public void SelectUser(int usernameIndex) {
            if(loginDropDownList != null) {
                loginDropDownList.SelectItem(usernameIndex);
                string username = loginDropDownList.selectedItem.settings.text;
                if(settings.debugOn) {
                    Debug.Log("Selected user: " + username);
                }
                loginManager.SetActiveUser(username, usernameIndex);
            }
        }

        /// <summary>
        /// Starts the new-user chain. The new-user panel is given ShowAvatarPanel with false as its
        /// next action, and the avatar panel is then given NewUserCompleted carrying the same flag.
        /// </summary>
        public void NewUserButtonClicked() {
            newUserPanel.SetNextAction(new NextAction(ShowAvatarPanel, false), false);
            newUserPanel.ShowPanel(true, true);
        }

        public void ShowAvatarPanel(bool useNewUserTestData) {
            avatarPanel.SetNextAction(new NextAction(NewUserCompleted, useNewUserTestData), false);
            avatarPanel.CreateAvatars();
            avatarPanel.ShowPanel(true);
        }

        /// <summary>
        /// Only when AddUser accepts the typed name is the user's data loaded, the selection saved
        /// and the chosen avatar stored. The panels are then hidden and LoginButtonClicked runs as
        /// if login had been pressed. A rejected name only logs an error and leaves both panels
        /// open.
        /// </summary>
        public void NewUserCompleted(bool useNewUserTestData) {
            if(loginManager.AddUser(newUserPanel.usernameInputField.text, true)) {
                loginManager.LoadActiveUserData(useNewUserTestData);
                loginManager.SaveActiveUserSelection();
                loginManager.UpdateUserAvatar(avatarPanel.selectedAvatar.id, true);

                newUserPanel.ClearInputFields(true);
                newUserPanel.ShowPanel(false, true);
                avatarPanel.ShowPanel(false);

                LoginButtonClicked();
            }else {
                Debug.LogError("Error Add New User: " + newUserPanel.usernameInputField.text);
            }
        }

        /// <summary>
        /// In list mode login is local: it needs a non-empty active name, saves the selection,
        /// loads that user's data and enters the menu. In field mode the button and fields stay
        /// disabled until FailedLoginOkButtonClicked enables them again after a failed attempt.
        /// </summary>
        public void LoginButtonClicked() {
            if(loginManager.settings.useUserList) {
                if(!Tools.IsNullOrEmpty(loginManager.ReturnActiveUserName())) {
                    loginManager.SaveActiveUserSelection();
                    loginManager.LoadActiveUserData(false);
                    ChangeSceneState(SceneStates.menu);
                }else {
                    Debug.LogWarning("Missing selected User");
                }
            }else {
                ActivateButton(loginButton, false);
                ActivateInputFields(false);
                identification = new Identification(playerNameInputField.text.Trim(), playerPasswordInputField.text.Trim());

                // In offline mode a dummy token is requested with the same identification instead
                // of contacting the server.
                if(commManager.settings.offlineMode) {
                    commManager.GetDummyAccessToken(this, AccessGrantType.Password, identification);
                }else {
                    if(commManager.settings.ReturnSelectedServerSet().checkSafeVersion) {
                        ConnectionAttempt(CheckVersionAttempt);
                    }else {
                        LoginUser();
                    }
                }
            }
        }

        /// <summary>
        /// The main panel stays hidden while the language panel is open; the LanguageSelected
        /// player event shows it again.
        /// </summary>
        private void LanguageButonClicked() {
            menuManager.DeActivatePanel(settings.mainPanel);
            languagePanel.ShowPanel(true);
        }

        #region MenuEvents
        /// <summary>
        /// Only LanguageSelected is handled, and any other description logs a warning. The debug
        /// log prints just the first value, or nothing when there is none.
        /// </summary>
        public override void PlayerEvents(string eventDescription, params object[] values) {
            if(settings.debugOn) {
                Debug.Log(eventDescription + " " + (values != null && values.Length > 0 && values[0] != null ? values[0].ToString() : string.Empty));
            }

            switch(eventDescription) {
                case "LanguageSelected":
                    LanguageSelected();
                    break;
                default:
                    Debug.LogWarning("PlayerEvent: " + eventDescription + " not exist");
                    break;
            }
        }

        private void LanguageSelected() {
            menuManager.ActivatePanel(settings.mainPanel,false,false);
        }
        #endregion

        private void LoginUserAttempt() {
            commManager.GetAccessToken(this, AccessGrantType.Password, identification);
        }

        /// <summary>
        /// Success needs both a non-null result and a non-empty access_token. The active user name
        /// is then taken from the identification sent with the request. Any failure opens the
        /// failed-login panel.
        /// </summary>
        public override void LoginUserResult(TokenInfo tokenInfo) {
            if(tokenInfo != null && !Tools.IsNullOrEmpty(tokenInfo.access_token)) {
                loginManager.activeUsername = identification.username;
                if(commManager.settings.offlineMode) {
                    LoginOffile();
                }else {
                    LoginOnLine(tokenInfo);
                }
            }else {
                ShowFailedLoginPanel(true);
            }
        }

        /// <summary>
        /// The token is stored on commManager before user details are requested, because
        /// GetUserDetailAttempt reads it back through ReturnAccessToken. A null token logs the
        /// player out.
        /// </summary>
        private void LoginOnLine(TokenInfo tokenInfo) {
            if(tokenInfo != null) {
                commManager.SetAccessToken(tokenInfo);
                if(commManager.settings.onLineCallUserDetails) {
                    ConnectionAttempt(GetUserDetailAttempt);
                }else {
                    ChangeSceneState(SceneStates.menu);
                }
            }else {
                LogoutPlayer();
            }
        }

        private void GetUserDetailAttempt() {
            commManager.oAuthCalls.GetUserDetailsAttempt("GET_UserDetails", this, commManager.ReturnAccessToken());
        }

        /// <summary>
        /// Details are stored before the menu is entered; a null reply logs the player out instead.
        /// </summary>
        public override void GetUserDetailsResult(UserDetails userDetails) {
            if(userDetails != null) {
                commManager.SetUserDetails(userDetails);
                ChangeSceneState(SceneStates.menu);
            }else {
                LogoutPlayer();
            }
        }

        /// <summary>
        /// In offline mode the user is made active with index -1, and dummy details are loaded
        /// before the menu is entered.
        /// </summary>
        private void LoginOffile() {
            loginManager.SetActiveUser(identification.username, -1);
            commManager.LoadDummyUserDetails();
            ChangeSceneState(SceneStates.menu);
        }

        /// <summary>
        /// With false, the panel is closed only if it is currently active.
        /// </summary>
        private void ShowFailedLoginPanel(bool enable) {
            if(enable) {
                ShowConnectingPanel(false);
                ShowNetworkStatusPanel(false);
                menuManager.ActivatePanel(settings.loginProgressPanel, false, true);
            } else if(menuManager.IsPanelActive(settings.loginProgressPanel)) {
                menuManager.DeActivatePanel(settings.loginProgressPanel);
            }
        }

        public void ExitButtonClicked() {
            menuManager.ActivatePanel(settings.confirmExitGamePanel, false, true);
        }

        /// <summary>
        /// Re-enables the fields that LoginButtonClicked disabled and re-checks their lengths, so
        /// the button's state matches the text still in the fields.
        /// </summary>
        public void FailedLoginOkButtonClicked() {
            ShowFailedLoginPanel(false);
            uiTabNavigator.SortSelectables();
            ActivateInputFields(true);
            LoginInputFieldCheck();
            if(!Tools.IsMobilePlatform(Application.platform)) {
                playerNameInputField.Select();
            }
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

        /// <summary>
        /// The game exits only when it runs alone; otherwise this does nothing.
        /// </summary>
        public void ExitToClientScene() {
            if(gameSettings.gameManagerSettings.runAlone) {
                menuManager.ExitGame();
            }else {
            }
        }

        /// <summary>
        /// Buttons and the dropdown are looked up once and then kept, while both input fields are
        /// passed through the lookup on every call.
        /// </summary>
        private void InitMainPanelItems() {
            if(loginButton == null) {
                loginButton = menuManager.ReturnMenuPanelItemComponent<Button>(loginButton, settings.mainPanel, settings.loginButton);
            }
            if(newUserButton == null) {
                newUserButton = menuManager.ReturnMenuPanelItemComponent<Button>(newUserButton, settings.mainPanel, settings.newUserButton);
            }
            if(exitButton == null) {
                exitButton = menuManager.ReturnMenuPanelItemComponent<Button>(exitButton, settings.mainPanel, settings.exitButton);
            }

            if(loginDropDownList == null) {
                loginDropDownList = menuManager.ReturnMenuPanelItemComponent<CustomDropdownList>(loginDropDownList, settings.mainPanel, settings.loginDropDownList);
            }

            playerNameInputField = menuManager.ReturnMenuPanelItemComponent<TMP_InputField>(playerNameInputField, settings.mainPanel, settings.playerNameInputField);
            playerPasswordInputField = menuManager.ReturnMenuPanelItemComponent<TMP_InputField>(playerPasswordInputField, settings.mainPanel, settings.playerPasswordInputField);
        }

        /// <summary>
        /// The base exit handling runs before the main panel is hidden.
        /// </summary>
        public override void OnStateExit(SceneStates newState) {
            base.OnStateExit(newState);
            menuManager.DeActivatePanel(settings.mainPanel);
        }

        public override void GenericEvent(string description) {
            if(settings.debugOn) {
                Debug.Log(description + " Generic Event");
            }
            base.GenericEvent(description);
        }

        /// <summary>
        /// Conditions are checked top to bottom and the first match wins, so two Settings entries
        /// with the same string would only ever reach the earlier handler. Both input-field names
        /// map to LoginInputFieldCheck, which re-validates the button on every change. An unknown
        /// description gives null.
        /// </summary>
        protected override MenuEvent ReturnMenuEventMethod(string description) {
            if(settings.debugOn) {
                Debug.Log(description + " Menu Event");
            }

            return
                description == settings.introCompleted ? StartState :
                description == settings.languageButton ? LanguageButonClicked :
                description == settings.playerNameInputField ? LoginInputFieldCheck :
                description == settings.playerPasswordInputField ? LoginInputFieldCheck :
                description == settings.loginButton ? LoginButtonClicked :
                description == settings.failedLoginOkButton ? FailedLoginOkButtonClicked :
                description == settings.retryNetworkButton ? RetryNetworkButtonClicked :
                description == settings.logoutNetworkButton ? LogoutNetworkButtonClicked :
                description == settings.retryCallButton ? RetryCallButtonClicked :
                description == settings.newUserButton ? NewUserButtonClicked :
                description == settings.yesButton ? YesButtonClicked :
                description == settings.noButton ? NoButtonClicked :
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
        /// Every integer from the dropdown is routed to SelectUser, whatever its value.
        /// </summary>
        protected override MenuEventInt ReturnMenuEventIntMethod(int parameter) {
            if(settings.debugOn) {
                Debug.Log("Selected: " + parameter + " from DDList");
            }
            return SelectUser;
        }
    }
}
