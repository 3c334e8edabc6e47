/*
 * Runs the login and menu scene end to end through the SceneTest base, either offline or against a
 * GameServer on a free local port. Helpers type into the login panel's fields by item description,
 * press buttons through the scene state manager, and RunUntil pumps frames with short sleeps so
 * web requests can finish. Online is passed as the StartScene callback, switching the comm
 * settings out of offline mode and pointing the selected server set at the local server, and
 * Dispose stops that server before the base cleanup.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Host;
using Server;
using Template.Client;
using Template.Core;
using Template.Helpers;
using Template.Nordemex;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The login state and the menu, with the panels that the scene holds, offline and against the server stand-in
    public class LoginTests : SceneTest
    {
        /// <summary>
        /// Set only by Online; offline tests leave it null.
        /// </summary>
        GameServer server;

        CommManager.Settings Comm => host.clientSettingsInstaller.commManagerSettings;
        /// <summary>
        /// Panel activity is read from MenuManager by the panel's name.
        /// </summary>
        bool Active(string panel) => Get<MenuManager>().IsPanelActive(panel);
        bool ConnectingShown => Get<ConnectingPanel>().gameObject.activeSelf;
        NetStatusPanel NetStatus => Get<NetStatusPanel>();

        public override void Dispose()
        {
            // Null-conditional because offline tests never start a server.
            server?.Dispose();
            base.Dispose();
        }

        // The client pointed at a server stand-in on a free port of this machine
        void Online()
        {
            int port = FreePort();
            server = new GameServer(port, Path.Combine(AppContext.BaseDirectory, "users.json"));
            server.Start();
            Comm.offlineMode = false;
            // The selected server set's base URL is rewritten in place, so API calls built from
            // this set go to the local port.
            Comm.ReturnSelectedServerSet().baseUrl = "http://127.0.0.1:" + port + "/";
        }

        /// <summary>
        /// Single throws when no item, or more than one, carries the description, so a renamed or
        /// duplicated field fails the test.
        /// </summary>
        T Field<T>(MenuPanel panel, string item) where T : Component => panel.menuPanelItems.Single(menuItem => menuItem.description == item).GetComponent<T>();

        void Type(string item, string text)
        {
            Field<TMP_InputField>(loginPanel, item).text = text;
            // After setting the text, the state manager is told of the change under the same
            // description the field carries.
            States.InputFieldValueChanged(item);
        }

        void LogIn(string username, string password)
        {
            Type("usernameInput", username);
            Type("passwordInput", password);
            States.ButtonClicked("loginButton");
        }

        void RunUntil(Func<bool> done)
        {
            // At most 2000 frames with a 5 ms sleep each, about ten seconds in all; the sleep
            // gives the server time to answer between frames.
            for (int frame = 0; frame < 2000 && !done(); frame++)
            {
                Thread.Sleep(5);
                host.RunFrames(1);
            }
            // Checked once more so that running out of frames fails the test.
            Assert.True(done());
        }

        [Fact]
        public void OfflineLoginRefusesAWrongPasswordThenReachesTheMenuWithTheUserName()
        {
            StartScene();

            LogIn("info", "wrong");
            // The wrong password is refused without leaving the login state, and the failed-login
            // panel is closed with its OK button before the next attempt.
            Assert.True(Active("loginFailed"));
            Assert.Equal(SceneStates.login, States.CurrentState);

            States.ButtonClicked("failedLoginOkButton");
            LogIn("info", "12345");
            Assert.Equal(SceneStates.menu, States.CurrentState);
            Assert.Equal("info", Field<TextMeshProUGUI>(menuPanel, "userNameTxt").text);
        }

        [Fact]
        public void OnlineLoginChecksTheVersionGetsATokenAndTheUserDetails()
        {
            StartScene(h => Online());

            LogIn("info", "wrong");
            // Online, the refusal arrives only after the server answers, hence RunUntil instead of
            // an immediate assert.
            RunUntil(() => Active("loginFailed"));
            Assert.Equal(SceneStates.login, States.CurrentState);

            States.ButtonClicked("failedLoginOkButton");
            LogIn("info", "12345");
            RunUntil(() => States.CurrentState == SceneStates.menu);
            // The user details come back with id 1001, and the connecting panel is hidden again
            // once the calls end.
            Assert.Equal(1001, Get<CommManager>().ReturnUserDetails().userId);
            Assert.False(ConnectingShown);
        }

        [Fact]
        public void ANewUserNeedsAValidNewNameAndAnAvatarAndIsSaved()
        {
            StartScene(h => h.gameSettingsInstaller.gameSettings.loginManagerSettings.useUserList = true);
            NewUserPanel newUser = Get<NewUserPanel>();
            TMP_InputField name = newUser.usernameInputField;
            // Enter reopens the new user panel through its button and feeds it a name the way
            // typing would.
            void Enter(string text)
            {
                States.ButtonClicked("newUserButton");
                name.text = text;
                newUser.InputFieldValueChanged("username");
            }

            Enter("A");
            // A one-letter name fails the length rule and hides the OK button; a name with a
            // question mark fails the character rule.
            Assert.Equal(Get<Localization>().Txt("username-length"), newUser.feedbackTxt.text);
            Assert.False(newUser.okButton.gameObject.activeSelf);
            Enter("Ana?");
            Assert.Equal(Get<Localization>().Txt("username-not-valid"), newUser.feedbackTxt.text);

            Enter("Ana");
            newUser.OkButtonClicked();
            AvatarPanel avatars = Get<AvatarPanel>();
            // The second avatar item is saved as avatarId 2, so ids count from 1 while items count
            // from 0.
            avatars.avatarItems[1].ButtonClicked();
            avatars.OkButtonClicked();
            Assert.Equal(SceneStates.menu, States.CurrentState);
            Assert.Equal("Ana", Get<LoginManager>().ReturnActiveUserName());
            // Both the user list and the user's own file are written; spaces are stripped before
            // the search so JSON formatting does not matter.
            Assert.Contains("\"Ana\"", File.ReadAllText(Path.Combine(dataPath, "userList")));
            Assert.Contains("\"avatarId\":2", File.ReadAllText(Path.Combine(dataPath, "Ana")).Replace(" ", ""));

            States.ButtonClicked("logoutButton");
            // After logout, the name with a leading space is refused as a duplicate, while the
            // feedback still shows it untrimmed and the avatar panel is not reached.
            Enter(" Ana");
            newUser.OkButtonClicked();
            Assert.Equal("Username: " + " Ana" + " already exists", newUser.feedbackTxt.text);
            Assert.False(avatars.gameObject.activeSelf);
        }

        [Fact]
        public void WithoutTheLoginManagerInitGoesToTheMapAndSavesUnderTheSaveSettingsName()
        {
            StartScene(h => h.gameSettingsInstaller.gameSettings.gameManagerSettings.useLoginManager = false);
            // With the login manager off, init goes straight to level selection instead of login.
            Assert.Equal(SceneStates.levelSelection, States.CurrentState);

            // A new player: the avatar is picked first
            AvatarPanel avatars = Get<AvatarPanel>();
            avatars.avatarItems[1].ButtonClicked();
            avatars.OkButtonClicked();
            // The save lands in the userData file, not in a file named after a user, and reloading
            // through LoginManager reads the same avatar back.
            Assert.Contains("\"avatarId\":2", File.ReadAllText(Path.Combine(dataPath, "userData")).Replace(" ", ""));
            LoginManager login = Get<LoginManager>();
            login.LoadActiveUserData();
            Assert.Equal(2, login.activeUserData.userSaveJson.avatarId);
        }

        [Fact]
        public void TheMenusButtonsOpenHelpAndOptionsLogOutAndExitWhenConfirmed()
        {
            StartScene();
            LogIn("info", "12345");

            States.ButtonClicked("helpButton");
            Assert.True(Active("helpPanel"));
            States.ButtonClicked("closeHelpButton");
            Assert.False(Active("helpPanel"));

            States.ButtonClicked("optionsButton");
            Assert.Equal(SceneStates.options, States.CurrentState);
            States.ButtonClicked("resumeButton");
            Assert.Equal(SceneStates.menu, States.CurrentState);

            States.ButtonClicked("logoutButton");
            Assert.Equal(SceneStates.login, States.CurrentState);
            Assert.True(Active("login"));

            LogIn("info", "12345");
            States.ButtonClicked("exitButton");
            Assert.True(Active("confirmExitGame"));
            // Before confirming, a frame still runs and RunFrames reports one; after yes the host
            // runs no more frames, which is how quitting shows here.
            Assert.Equal(1, host.RunFrames(1));
            States.ButtonClicked("yesButton");
            Assert.Equal(0, host.RunFrames(1));
        }

        [Fact]
        public void WithNoPingReplyTheNetStatusPanelOffersRetryAndLogout()
        {
            StartScene(h =>
            {
                Online();
                ServerSet serverSet = Comm.ReturnSelectedServerSet();
                // Calls are preceded by a ping, and with the address emptied the ping gets no
                // answer, so the net status panel is the expected end.
                serverSet.pingBeforeCalls = true;
                // No address: no reply comes
                serverSet.ip = "";
            });

            LogIn("info", "12345");
            // The connecting panel shows at once, before any frame runs, and gives way to the net
            // status panel once the ping fails.
            Assert.True(ConnectingShown);
            RunUntil(() => NetStatus.gameObject.activeSelf);
            Assert.False(ConnectingShown);
            Assert.True(NetStatus.retryNetworkButton.interactable && NetStatus.logoutNetworkButton.interactable);

            // Retry shows the connecting panel again and, with the address still empty, ends back
            // on the net status panel.
            States.ButtonClicked("retryNetworkButton");
            Assert.True(ConnectingShown);
            RunUntil(() => !ConnectingShown);
            Assert.True(NetStatus.gameObject.activeSelf);

            // Logging out from the net status panel returns to login and hides both network
            // panels.
            States.ButtonClicked("logoutNetworkButton");
            Assert.Equal(SceneStates.login, States.CurrentState);
            Assert.False(NetStatus.gameObject.activeSelf || ConnectingShown);
            Assert.True(Active("login"));
        }

        [Fact]
        public void TheMenuRetriesAFailedCallAndLogsOutPastTheAllowedAttempts()
        {
            StartScene(h => Online());
            LogIn("info", "12345");
            RunUntil(() => States.CurrentState == SceneStates.menu);
            // Stopping the server after login makes the next call fail.
            server.Dispose();

            States.ButtonClicked("leaderboardButton");
            // The shipped server set allows three attempts: the first call and two retries
            for (int retry = 1; retry <= 3; retry++)
            {
                // Twenty frames per attempt let the failure show up while the state stays menu and
                // the connecting panel remains shown for the retry button.
                host.RunFrames(20);
                Assert.Equal(SceneStates.menu, States.CurrentState);
                Assert.True(ConnectingShown);
                States.ButtonClicked("retryCallButton");
            }
            // Clicks one and two start the two retries; the third click, with no attempt left,
            // logs out and hides the connecting panel.
            Assert.Equal(SceneStates.login, States.CurrentState);
            Assert.False(ConnectingShown);
        }
    }
}
