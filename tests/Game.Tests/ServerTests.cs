/*
 * Runs the client's online calls against a local GameServer started on a free port for each test.
 * The constructor points the loaded client settings at that server, builds a Zenject container the
 * way the client installers do, and resolves the CommManager. Each test first calls Login, which
 * checks the version, gets the password token and fetches the user details. Every call then goes
 * through Await, which clears the Recorder's call list, starts the call and runs engine frames
 * until the named callback arrives. The Recorder keeps the latest result of each callback, and the
 * assertions read it once Await returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Server;
using Template.Client;
using Template.Helpers;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    /// The client's online calls against the server stand-in, in the order and with the callbacks
    /// that SceneStateLogin, SceneStateLevelSelection and SceneStateMenu use.
    /// </summary>
    public class ServerTests : GameTest
    {
        /// <summary>
        /// With the 5 ms sleep in each pass, Await sleeps for at most about 2000 × 5 ms = 10 s,
        /// plus frame time, before it fails.
        /// </summary>
        const int FrameCap = 2000;
        /// <summary>
        /// Login checks this against the server's clientSafeVersion with Tools.IsVersionSafe.
        /// </summary>
        const string GameVersion = "1.0.0";

        readonly GameServer server;
        readonly CommManager commManager;
        /// <summary>
        /// One Recorder is shared by every call in a test, and only its call list is cleared
        /// between waits, so a result field is fresh only once Await has seen that field's
        /// callback.
        /// </summary>
        readonly Recorder recorder = new Recorder();

        public ServerTests()
        {
            // FreePort closes its listener before returning, so the port is only known to be free
            // at the moment it is checked.
            int port = FreePort();
            // The tests expect the users.json next to the test assembly to hold the users
            // info/12345 and ana/ana123.
            server = new GameServer(port, Path.Combine(AppContext.BaseDirectory, "users.json"));
            server.Start();

            // The shipped client settings, online, pointed at this test's server
            ProjectSettingsInstaller settingsInstaller = Resources.Load<ProjectSettingsInstaller>("Installers/Client/ProjectSettingsInstaller");
            // The settings asset loaded from Resources is changed in place; turning offlineMode
            // off makes CommManager go to the server.
            settingsInstaller.commManagerSettings.offlineMode = false;
            // Only the selected server set is pointed at this test's port, because that is the one
            // CommManager reads.
            ServerSet serverSet = settingsInstaller.commManagerSettings.ReturnSelectedServerSet();
            serverSet.baseUrl = "http://127.0.0.1:" + port + "/";
            serverSet.ip = "127.0.0.1";

            // The project container, as the Client ProjectInstaller and ProjectSettingsInstaller bind it
            DiContainer container = new DiContainer();
            // Each installer is injected with this container before its InstallBindings runs, so
            // its bindings land in this container.
            container.Inject(settingsInstaller);
            settingsInstaller.InstallBindings();
            Template.Client.ProjectInstaller projectInstaller = new GameObject("ProjectContext").AddComponent<Template.Client.ProjectInstaller>();
            container.Inject(projectInstaller);
            projectInstaller.InstallBindings();
            // ResolveRoots builds the non-lazy bindings before CommManager is resolved.
            container.ResolveRoots();

            commManager = container.Resolve<CommManager>();
            // SceneStateLogin.ResetLogin
            commManager.Init();
        }

        public override void Dispose()
        {
            // The server is stopped before the base class resets the engine world and deletes the
            // save folder.
            server.Dispose();
            base.Dispose();
        }

        [Fact]
        public void LogsInOnlineWithVersionCheckTokenAndUserDetails()
        {
            // Login itself asserts the version check, the token and the user details; this test
            // checks what CommManager kept.
            TokenInfo token = Login("info", "12345");

            Assert.False(string.IsNullOrEmpty(token.access_token));
            // The token CommManager returns is the same object that Login passed to
            // SetAccessToken.
            Assert.Same(token, commManager.ReturnAccessToken());
            UserDetails userDetails = commManager.ReturnUserDetails();
            Assert.Equal("info", userDetails.username);
            Assert.Equal(1001, userDetails.userId);
            Assert.Equal(1, userDetails.level);
            Assert.Equal("CLASS-A", userDetails.classCode);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            // A refused login still arrives through LoginUserResult, so waiting on that callback
            // succeeds and only the token tells the outcome.
            Await(() => commManager.GetAccessToken(recorder, AccessGrantType.Password, new Identification("info", "wrong")), "LoginUserResult");

            // SceneStateLogin.LoginUserResult shows the failed login panel for this
            Assert.Null(recorder.tokenInfo);
        }

        [Fact]
        public void NewUserSaveAndProgressAreSeededFromTheDummyJsonPostedAndReadBack()
        {
            // The test expects user ana to have neither a save nor progress on the server yet.
            TokenInfo token = Login("ana", "ana123");

            // SceneStateLevelSelection.GetDataOnline: no save on the server yet
            Await(() => commManager.oAuthCalls.GetUserDataJsonAttempt("GET_UserDataJson", recorder, commManager.ReturnAccessToken()), "GetUserDataJson");
            Assert.True(Tools.IsNullOrEmpty(recorder.userDataJson.dataText));

            // InitUserSaveJson: the dummy save, posted back; the answer holds what was posted
            commManager.LoadDummyUserSaveJson();
            UserSaveJson userSaveJson = commManager.userDataSet.userSaveJson;
            Assert.Equal(-1, userSaveJson.avatarId);
            // The server answers the post through the GetUserDataJson callback, so
            // recorder.userDataJson then holds the echoed save.
            Await(() => commManager.oAuthCalls.PostUserDataJsonAttempt(new RootUserSaveJson(userSaveJson), "POST_UserSaveJson", recorder, commManager.ReturnAccessToken()), "GetUserDataJson");
            RootUserSaveJson posted = Tools.LoadDataModelFromJsonText(new RootUserSaveJson(), recorder.userDataJson.dataText, true, true);
            // Both sides are serialised to JSON so that every field is compared, not object
            // identity.
            Assert.Equal(JsonConvert.SerializeObject(userSaveJson), JsonConvert.SerializeObject(posted.userSaveJson));

            // avatarId -1: the scene shows the avatar panel, then LoadProgressData; the server has no progress yet
            Await(() => commManager.oAuthCalls.GetProgressDataAttempt("GET_ProgressData", recorder, commManager.ReturnAccessToken()), "GetProgressDataResult");
            Assert.Null(recorder.progressData);

            commManager.LoadDummyProgressData();
            ProgressData progressData = commManager.ReturnProgressData();
            // The dummy progress holds nodes 101 and 102, in that order.
            Assert.Equal(new[] { 101, 102 }, progressData.nodes.Select(node => node.nodeId));
            // The post's answer arrives through GetProgressDataResult, replacing the null left by
            // the earlier read.
            Await(() => commManager.oAuthCalls.PostProgressDataAttempt("POST_ProgressData", recorder, commManager.ReturnAccessToken(), new RootProgressData(progressData)), "GetProgressDataResult");
            Assert.NotNull(recorder.progressData);

            // Read back, as the next visit to the level selection does
            Await(() => commManager.oAuthCalls.GetUserDataJsonAttempt("GET_UserDataJson", recorder, token), "GetUserDataJson");
            Assert.Equal(JsonConvert.SerializeObject(userSaveJson), JsonConvert.SerializeObject(JsonConvert.DeserializeObject<RootUserSaveJson>(recorder.userDataJson.dataText).userSaveJson));
            Await(() => commManager.oAuthCalls.GetProgressDataAttempt("GET_ProgressData", recorder, token), "GetProgressDataResult");
            Assert.Equal(JsonConvert.SerializeObject(progressData), JsonConvert.SerializeObject(recorder.progressData));
        }

        [Fact]
        public void LeaderboardIsFetchedForTheMenu()
        {
            Login("info", "12345");

            // SceneStateMenu.LeaderboardButtonClicked, online
            Await(() => commManager.oAuthCalls.GetLeaderboardDataAttempt("GET_LeaderboardData", recorder, commManager.ReturnAccessToken()), "GetLeaderboardDataResult");

            // Nothing played yet: the same board as the offline dummy
            Assert.Equal(new[] { "info", "ana", "ben" }, recorder.leaderboardData.users.Select(user => user.username));
            // Both boards are compared as serialised JSON: the server's untouched board must match
            // the offline dummy field for field.
            Assert.Equal(JsonConvert.SerializeObject(commManager.LoadDummyLeaderboardData()), JsonConvert.SerializeObject(recorder.leaderboardData));
        }

        [Fact]
        public void ReportIsPostedAndAnswered()
        {
            Login("info", "12345");

            // From 10:00:00 to 10:01:30 is 90 s, which matches totalDuration 90; the lesson id is
            // 11.
            Report report = new Report(11) { startDateTime = new DateTime(2025, 1, 2, 10, 0, 0), finishDateTime = new DateTime(2025, 1, 2, 10, 1, 30), completeCondition = "allCorrect", correct = 2, wrong = 1, totalDuration = 90 };
            report.items.Add(new ReportItem(1) { result = "correct", duration = 30, attempts = new List<Attempt> { new Attempt("4", "correct") } });
            Await(() => commManager.oAuthCalls.PostReportAttempt("POST_Report", recorder, commManager.ReturnAccessToken(), new RootReport(report), new RootReportResponse()), "PostReportResult");

            ReportResponse response = recorder.reportResponse;
            Assert.Equal(1001, response.userId);
            // The test expects id 1 for the only report it posts to this fresh server.
            Assert.Equal(1, response.reportId);
            Assert.Equal(11, response.lessonId);
            Assert.Equal(report.startDateTime, response.startDateTime);
            Assert.Equal(2, response.correct);
            // Single throws unless exactly one item with exactly one attempt comes back, so this
            // also checks the counts echoed.
            Assert.Equal("4", response.items.Single().attempts.Single().answer);
        }

        // SceneStateLogin, online with checkSafeVersion: versionInfo.json, the password token, then the user details
        TokenInfo Login(string username, string password)
        {
            // Login fails early unless the selected server set has checkSafeVersion on, because
            // the version step below assumes it.
            Assert.True(commManager.settings.ReturnSelectedServerSet().checkSafeVersion);
            // versionInfo.json comes back as raw text through StringJsonResult and is parsed here.
            Await(() => commManager.oAuthCalls.GetGenericJsonAttempt("versionInfo.json", recorder), "StringJsonResult");
            VersionInfo versionInfo = JsonConvert.DeserializeObject<VersionInfo>(recorder.stringJson);
            Assert.True(Tools.IsVersionSafe(GameVersion, versionInfo.clientSafeVersion));

            Await(() => commManager.GetAccessToken(recorder, AccessGrantType.Password, new Identification(username, password)), "LoginUserResult");
            TokenInfo tokenInfo = recorder.tokenInfo;
            // Both a null token and an empty access_token fail with the message "login refused".
            Assert.False(tokenInfo == null || Tools.IsNullOrEmpty(tokenInfo.access_token), "login refused");
            // The token is stored before the user-details call, because that call takes
            // ReturnAccessToken.
            commManager.SetAccessToken(tokenInfo);

            Assert.True(commManager.settings.onLineCallUserDetails);
            Await(() => commManager.oAuthCalls.GetUserDetailsAttempt("GET_UserDetails", recorder, commManager.ReturnAccessToken()), "GetUserDetailsResult");
            Assert.NotNull(recorder.userDetails);
            // Stored so that ReturnUserDetails gives these details, as the first test checks.
            commManager.SetUserDetails(recorder.userDetails);
            return tokenInfo;
        }

        // Starts a call and runs frames until the recorder gets the callback
        void Await(Action call, string callback)
        {
            // Clearing first keeps a callback left over from an earlier call from ending this
            // wait.
            recorder.calls.Clear();
            call();
            // Each pass sleeps, then runs one engine frame so that pending callbacks are
            // delivered; the loop stops on the callback or at FrameCap.
            for (int frame = 0; frame < FrameCap && !recorder.calls.Contains(callback); frame++)
            {
                Thread.Sleep(5);
                EngineLoop.Frame();
            }
            // The failure message lists what did arrive, for example "GetUserDataJson not called;
            // got: LoginUserResult".
            Assert.True(recorder.calls.Contains(callback), callback + " not called; got: " + string.Join(", ", recorder.calls));
        }

        sealed class Recorder : IReturnCommunication
        {
            /// <summary>
            /// Callback names in the order they arrived since the last Await.
            /// </summary>
            public readonly List<string> calls = new List<string>();
            public TokenInfo tokenInfo;
            public UserDetails userDetails;
            public ProgressData progressData;
            public UserDataJson userDataJson;
            public LeaderboardData leaderboardData;
            public ReportResponse reportResponse;
            public string stringJson;

            public void LoginUserResult(TokenInfo tokenInfo) { this.tokenInfo = tokenInfo; calls.Add("LoginUserResult"); }
            public void GetUserDetailsResult(UserDetails userDetails) { this.userDetails = userDetails; calls.Add("GetUserDetailsResult"); }
            public void GetProgressDataResult(ProgressData progressData) { this.progressData = progressData; calls.Add("GetProgressDataResult"); }
            /// <summary>
            /// Callbacks these tests never wait on only record their name.
            /// </summary>
            public void GetUserMetadataResult(UserMetadata userMetadata) { calls.Add("GetUserMetadataResult"); }
            public void GetLevelDataResult(LevelData levelData) { calls.Add("GetLevelDataResult"); }
            public void GetOrgSettingsResult(OrgSettings orgSettings) { calls.Add("GetOrgSettingsResult"); }
            public void PostReportResult(ReportResponse reportResponse) { this.reportResponse = reportResponse; calls.Add("PostReportResult"); }
            public void GetLessonDataResult(Lesson lesson) { calls.Add("GetLessonDataResult"); }
            public void GetUserDataJson(UserDataJson userDataJson) { this.userDataJson = userDataJson; calls.Add("GetUserDataJson"); }
            public void GetUserAvatarSettings(UserAvatarSettings userAvatarSettings) { calls.Add("GetUserAvatarSettings"); }
            public void GetUserClassCode(UserClassCode userClassCode) { calls.Add("GetUserClassCode"); }
            public void GetLeaderboardDataResult(LeaderboardData leaderboardData) { this.leaderboardData = leaderboardData; calls.Add("GetLeaderboardDataResult"); }
            public void StringJsonResult(string stringJson) { this.stringJson = stringJson; calls.Add("StringJsonResult"); }
            public void LoginOnline(bool success) { calls.Add("LoginOnline"); }
            public void NetStatusResult(PingResult pingResult) { calls.Add("NetStatusResult"); }
        }
    }
}
