/*
 * Tests the client layer: how API call URLs are built from the selected server set, how a server
 * response fills a model, and how offline progress updates move users along the level map. The URL
 * test reads settings straight from the shipped installer resource, while the offline tests share
 * OfflineProgress, which builds a host and loads CommManager's dummy data before ProgressManager
 * is handed that progress.
 */
using System;
using System.IO;
using System.Threading;
using Host;
using Server;
using Template.Client;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Game.Tests
{
    public class ClientTests : GameTest
    {
        /// <summary>
        /// Loads the CommManager settings from the shipped installer resource without building a
        /// host, so the URL test sees the server sets the game ships with.
        /// </summary>
        static CommManager.Settings ShippedCommSettings()
        {
            return Resources.Load<ProjectSettingsInstaller>("Installers/Client/ProjectSettingsInstaller").commManagerSettings;
        }

        // The game started offline, with CommManager holding the dummy user, level map and progress, and
        // ProgressManager given that progress
        static (CommManager, ProgressManager) OfflineProgress(Action<GameHost> configure = null)
        {
            GameHost host = Scene.Build(configure);
            CommManager commManager = host.projectContainer.Resolve<CommManager>();
            // Order matters here: ProgressManager is handed whatever ReturnProgressData holds at
            // that moment, so the dummy progress has to be loaded before it.
            commManager.Init();
            commManager.LoadDummyUserDetails();
            commManager.LoadDummyLevelData();
            commManager.LoadDummyProgressData();
            ProgressManager progressManager = host.projectContainer.Resolve<ProgressManager>();
            progressManager.LoadProgressData(commManager.ReturnProgressData());
            return (commManager, progressManager);
        }

        [Fact]
        public void ApiCallUrlJoinsTheSelectedServerAndTheOverrideWins()
        {
            CommManager.Settings settings = ShippedCommSettings();
            // oAuthData is initialised with the selected server set before any call is looked up;
            // the test then expects the set's base URL joined to the call's uri.
            settings.oAuthData.Init(settings.ReturnSelectedServerSet());

            ApiCall token = settings.oAuthData.ReturnApiCallByDescription("POST_UserAccessToken");
            Assert.Equal("http://127.0.0.1:5080/" + token.uri, token.ReturnFullUrl());

            // SetFullUrl is called again after the override is set, and the assertion expects the
            // override back instead of the base URL passed in.
            token.overrideUrl = "http://127.0.0.1:9/token";
            token.SetFullUrl(settings.ReturnSelectedServerSet().baseUrl);
            Assert.Equal("http://127.0.0.1:9/token", token.ReturnFullUrl());
        }

        [Fact]
        public void ConvertedResponseFillsTheCallersModel()
        {
            // The server reads its users from users.json next to the test assembly, on a free
            // local port.
            int port = FreePort();
            using (GameServer server = new GameServer(port, Path.Combine(AppContext.BaseDirectory, "users.json")))
            {
                server.Start();
                UnityWebRequest uwr = UnityWebRequest.Get("http://127.0.0.1:" + port + "/versionInfo.json");
                uwr.SendWebRequest();
                // SendWebRequest is not awaited, so the test spins on isDone for up to ten seconds
                // and fails on a false result instead of hanging.
                Assert.True(SpinWait.SpinUntil(() => uwr.isDone, 10000));

                VersionInfo versionInfo = new VersionInfo();
                // The assertion only checks that clientSafeVersion was filled from the response
                // body.
                versionInfo.ConvertResponseData(uwr, false);
                Assert.False(string.IsNullOrEmpty(versionInfo.clientSafeVersion));
            }
        }

        [Fact]
        public void CompletingANodeOfflineMovesTheUserNotYetOnTheMapToTheNextNode()
        {
            (CommManager commManager, ProgressManager progressManager) = OfflineProgress();
            LevelData levelData = commManager.ReturnLevelData();
            // Removing user 1001 from the first node leaves a user who is not yet on the map; the
            // update is then expected to make that user the only player on the second node.
            levelData.nodes[0].players.RemoveAll(player => player.userId == 1001);

            progressManager.UpdateProgressFromScore(101, 112, 3);

            Assert.Equal(1001, Assert.Single(levelData.nodes[1].players).userId);
        }

        [Fact]
        public void AStopNodePastTheLastNodeEndsAtTheLastNode()
        {
            (CommManager commManager, ProgressManager progressManager) = OfflineProgress(host =>
            {
                // The stop node is switched on with index 3, which the test name places past the
                // last node of the dummy level data.
                host.clientSettingsInstaller.progressManagerSettings.useStopNode = true;
                host.clientSettingsInstaller.progressManagerSettings.stopNodeIndex = 3;
            });

            progressManager.UpdateProgressFromScore(102, 21, 3);

            // Results are read back through CommManager, which shows the update reached the
            // progress data CommManager holds.
            ProgressData progressData = commManager.ReturnProgressData();
            Assert.Equal("complete", progressData.ReturnNodeById(102).nodeState);
            Assert.Equal(101, progressData.currentNodeId);
        }
    }
}
